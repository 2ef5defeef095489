/*
 * Carries the mobile device's gyro attitude angles as three float axes, X, Y and Z, in a JSON
 * payload.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELMobileGyroAttitudeAngleParamValue : BRIRERELParamValue
    {
        public BRIRERELMobileGyroAttitudeAngleParamValue() {}

        [JsonProperty]
        public float X { get; set; }
        [JsonProperty]
        public float Y { get; set; }
        [JsonProperty]
        public float Z { get; set; }
    }
}
