/*
 * Pairs a skill ID with its cooldown value, as one entry of a skill-status list.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELSkillInfo
    {
        public BRIRERELSkillInfo() { }

        [JsonProperty]
        public int skillID { get; set; }
        [JsonProperty]
        public int skillCD { get; set; }

    }

}
