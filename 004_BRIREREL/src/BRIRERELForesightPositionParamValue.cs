/*
 * Holds two 16-bit screen positions, one for the zoomed-in view and one for the zoomed-out view,
 * each as an X and Y pair in a JSON payload.
 */
using Newtonsoft.Json;
namespace BRIREREL
{
    public class BRIRERELForesightPositionParamValue : BRIRERELParamValue
    {
        public BRIRERELForesightPositionParamValue() {}

        [JsonProperty]
        public ushort zoomInPositionX { get; set; }
        [JsonProperty]
        public ushort zoomInPositionY { get; set; }
        [JsonProperty]
        public ushort zoomOutPositionX { get; set; }
        [JsonProperty]
        public ushort zoomOutPositionY { get; set; }
    }
}
