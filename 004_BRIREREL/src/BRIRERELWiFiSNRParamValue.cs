/*
 * Holds per-channel SNR entries as a JSON payload; the constructor starts the list empty rather
 * than null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BRIREREL
{
    public class BRIRERELWiFiSNRParamValue : BRIRERELParamValue
    {
        public BRIRERELWiFiSNRParamValue() {
            channels = new List<BRIRERELWiFiSNR>();
        }

        [JsonProperty]
        public List<BRIRERELWiFiSNR> channels { get; set; }
    }

}
