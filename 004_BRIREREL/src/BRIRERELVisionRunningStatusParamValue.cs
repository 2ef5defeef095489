/*
 * Reports a vision running status with an exception code and a list of detected rectangles, as a
 * parameter value serialized with Newtonsoft.Json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace BRIREREL
{
    public class BRIRERELVisionRunningStatusParamValue : BRIRERELParamValue
    {
        [JsonProperty]
        public BRIRERELVisionRunningStatus Status { get; set; }
        [JsonProperty]
        public int ExceptionCode { get; set; }
        [JsonProperty]
        public List<BRIRERELVisionRect> Rects { get; set; }
        
        public BRIRERELVisionRunningStatusParamValue()
        {
            // After plain construction Rects is an empty list, not null, so callers can iterate
            // over it or add to it at once.
            Rects = new List<BRIRERELVisionRect>();
        }
    }
}
