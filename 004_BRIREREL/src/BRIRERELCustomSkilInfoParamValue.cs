/*
 * Wraps a list of custom skill entries as a JSON payload; the constructor starts the list empty
 * rather than null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace BRIREREL
{
    public class BRIRERELCustomSkilInfoParamValue : BRIRERELParamValue
    {
        public BRIRERELCustomSkilInfoParamValue()
        {
            list = new List<BRIRERELCustomSkillInfo>();
        }

        [JsonProperty]
        public List<BRIRERELCustomSkillInfo> list { get; set; }

    }

}
