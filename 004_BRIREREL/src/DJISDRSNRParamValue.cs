/*
 * Holds a list of integer SNR values as JSON; the constructor starts the list empty rather than
 * null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BRIREREL
{
    public class DJISDRSNRParamValue : BRIRERELParamValue
    {
        public DJISDRSNRParamValue() {
            value = new List<int>();
        }

        [JsonProperty]
        public List<int> value { get; set; }
    }

}
