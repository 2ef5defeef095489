/*
 * Reports mouse movement and button bytes, plus a list of pressed key codes, as a JSON payload.
 * keyCodeNum is a separate field, and nothing here keeps it equal to the list's count.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELKeyboardMouseInfoParamValue : BRIRERELParamValue
    {
        public BRIRERELKeyboardMouseInfoParamValue() {
            keyCodeList = new List<ushort>();
        }

        [JsonProperty]
        public byte mouseX { get; set; }
        [JsonProperty]
        public byte mouseY { get; set; }
        [JsonProperty]
        public byte mouseRight { get; set; }
        [JsonProperty]
        public byte mouseLeft { get; set; }
        [JsonProperty]
        public byte keyCodeNum { get; set; }

        [JsonProperty]
        public List<ushort> keyCodeList { get; set; }
    }

}
