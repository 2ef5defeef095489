/*
 * Describes one buff as a JSON payload: its ID and the player and skill it came from, each a
 * 16-bit value.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELBuffInfoParamValue : BRIRERELParamValue
    {
        public BRIRERELBuffInfoParamValue() {}

        [JsonProperty]
        public ushort buffID { get; set; }
        [JsonProperty]
        public ushort fromPlayer { get; set; }
        [JsonProperty]
        public ushort fromSkill { get; set; }
    }
}
