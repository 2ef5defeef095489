/*
 * Carries marker data as a parameter value for Newtonsoft.Json. Each marker has an integer color
 * and id, a float box given as position and size, and an attitude given as three coordinates plus
 * pitch, roll and yaw. Every property is marked with [JsonProperty].
 */
using Newtonsoft.Json;
namespace BRIREREL
{
    public class BRIRERELVisionMarkerInfoParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public int Color { get; set; }
        [JsonProperty]
        public int Id { get; set; }
        [JsonProperty]
        public float BoxX { get; set; }
        [JsonProperty]
        public float BoxY { get; set; }
        [JsonProperty]
        public float BoxWidth { get; set; }
        [JsonProperty]
        public float BoxHeight { get; set; }
        [JsonProperty]
        public float AttitudeX { get; set; }
        [JsonProperty]
        public float AttitudeY { get; set; }
        [JsonProperty]
        public float AttitudeZ { get; set; }
        [JsonProperty]
        public float AttitudePitch { get; set; }
        [JsonProperty]
        public float AttitudeRoll { get; set; }
        [JsonProperty]
        public float AttitudeYaw { get; set; }
        
        /// <summary>
        /// Because the parameterless constructor is private, other classes cannot create instances
        /// with new; the values are filled in through the property setters.
        /// </summary>
        private BRIRERELVisionMarkerInfoParamValue()
        {
        }
    }
}
