/*
 * Holds integer sight-bead screen positions for the zoomed-in and zoomed-out views, each as an X
 * and Y pair in a JSON payload.
 */
using Newtonsoft.Json;
namespace BRIREREL
{
    public class BRIRERELSightBeadPositionParamValue : BRIRERELParamValue
    {
        public BRIRERELSightBeadPositionParamValue() {}

        [JsonProperty]
        public int zoomInSightBeadPositionX { get; set; }
        [JsonProperty]
        public int zoomInSightBeadPositionY { get; set; }
        [JsonProperty]
        public int zoomOutSightBeadPositionX { get; set; }
        [JsonProperty]
        public int zoomOutSightBeadPositionY { get; set; }
    }
}
