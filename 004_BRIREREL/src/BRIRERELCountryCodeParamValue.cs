/*
 * Carries a country code string and whether 5G is supported, as a JSON parameter payload.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELCountryCodeParamValue : BRIRERELParamValue
    {
        public BRIRERELCountryCodeParamValue() {}

        [JsonProperty]
        public string countryCode { get; set; }
        [JsonProperty]
        public bool isSupport5G { get; set; }
    }
}
