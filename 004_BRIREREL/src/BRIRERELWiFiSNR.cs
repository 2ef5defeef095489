/*
 * Pairs a Wi-Fi channel number with its integer SNR value, as one entry of a list.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELWiFiSNR
    {
        public BRIRERELWiFiSNR() { }

        [JsonProperty]
        public int channel { get; set; }
        [JsonProperty]
        public int value { get; set; }
    }

}
