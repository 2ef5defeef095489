/*
 * Wraps a list of skill ID and cooldown entries as JSON; the constructor starts the list empty
 * rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELSkillStatusParamValue : BRIRERELParamValue
    {
        public BRIRERELSkillStatusParamValue()
        {
            skillStatus = new List<BRIRERELSkillInfo>();
        }

        [JsonProperty]
        public List<BRIRERELSkillInfo> skillStatus { get; set; }
    }

}
