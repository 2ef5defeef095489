/*
 * Describes one custom skill by index, GUID and name, all held as strings for JSON exchange.
 */
using Newtonsoft.Json;
namespace BRIREREL
{
    public class BRIRERELCustomSkillInfo
    {
        public BRIRERELCustomSkillInfo() { }

        [JsonProperty]
        public string skillIndex { get; set; }
        [JsonProperty]
        public string skillGuid { get; set; }
        [JsonProperty]
        public string skillName { get; set; }
    }
}
