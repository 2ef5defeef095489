/*
 * Carries one accelerometer reading from the mobile device as three float axes, X, Y and Z, in a
 * JSON payload.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELMobileAcceleratorInfoParamValue : BRIRERELParamValue
    {
        public BRIRERELMobileAcceleratorInfoParamValue() {}

        [JsonProperty]
        public float X { get; set; }
        [JsonProperty]
        public float Y { get; set; }
        [JsonProperty]
        public float Z { get; set; }
    }
}
