/*
 * Holds one debug rectangle that Newtonsoft.Json writes and reads. Each property carries
 * [JsonProperty]: a float position and size, a color as four bytes, and a rect type.
 */
using Newtonsoft.Json;
namespace BRIREREL
{
    public class BRIRERELVisionDebugRectParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public float X { get; set; }
        [JsonProperty]
        public float Y { get; set; }
        [JsonProperty]
        public float Width { get; set; }
        [JsonProperty]
        public float Height { get; set; }
        /// <summary>
        /// R, G, B and A are bytes, so each color channel is limited to 0–255.
        /// </summary>
        [JsonProperty]
        public byte R { get; set; }
        [JsonProperty]
        public byte G { get; set; }
        [JsonProperty]
        public byte B { get; set; }
        [JsonProperty]
        public byte A { get; set; }
        [JsonProperty]
        public BRIRERELVisionDebugRectType RectType { get; set; }
        
    }
}
