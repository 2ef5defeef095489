/*
 * Carries the mobile device's gyro rotation rate as three float axes, X, Y and Z, in a JSON
 * payload.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELMobileGyroRotationRateParamValue : BRIRERELParamValue
    {
        public BRIRERELMobileGyroRotationRateParamValue() {}

        [JsonProperty]
        public float X { get; set; }
        [JsonProperty]
        public float Y { get; set; }
        [JsonProperty]
        public float Z { get; set; }
    }
}
