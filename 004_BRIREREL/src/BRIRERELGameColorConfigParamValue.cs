/*
 * Carries a colour as separate integer R, G and B values in a JSON payload.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELGameColorConfigParamValue : BRIRERELParamValue
    {
        public BRIRERELGameColorConfigParamValue() {}

        [JsonProperty]
        public int R { get; set; }
        [JsonProperty]
        public int G { get; set; }
        [JsonProperty]
        public int B { get; set; }
    }
}
