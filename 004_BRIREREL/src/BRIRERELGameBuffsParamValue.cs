/*
 * Holds a list of buff entries as a JSON payload; the list stays null until it is set or
 * deserialized.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BRIREREL
{
    public class BRIRERELGameBuffsParamValue : BRIRERELParamValue
    {
        public BRIRERELGameBuffsParamValue() { }

        [JsonProperty]
        public List<BRIRERELBuffInfoParamValue> Buffs { get; set; }
    }

}
