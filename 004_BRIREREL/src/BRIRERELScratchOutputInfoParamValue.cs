/*
 * Carries one output message, with its type, level and text content, as a JSON payload.
 */
using Newtonsoft.Json;
namespace BRIREREL
{
    public class BRIRERELScratchOutputInfoParamValue : BRIRERELParamValue
    {
        public BRIRERELScratchOutputInfoParamValue() { }

        [JsonProperty]
        public BRIRERELScratchInfoType infoType { get; set; }
        [JsonProperty]
        public BRIRERELScratchInfoLevel infoLevel { get; set; }
        [JsonProperty]
        public string infoContent { get; set; }
    }
}
