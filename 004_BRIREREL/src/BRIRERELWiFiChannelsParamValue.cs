/*
 * Lists Wi-Fi channel numbers as integers in a JSON payload; the list starts empty rather than
 * null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BRIREREL
{
    public class BRIRERELWiFiChannelsParamValue : BRIRERELParamValue
    {

        public BRIRERELWiFiChannelsParamValue() {
            channels = new List<int>();
        }

        [JsonProperty]
        public List<int> channels { get; set; }
    }

}
