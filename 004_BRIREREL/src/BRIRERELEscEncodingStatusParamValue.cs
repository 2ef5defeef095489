/*
 * Reports an encoding state and its progress percent as two integers in a JSON payload.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELEscEncodingStatusParamValue : BRIRERELParamValue
    {
        public BRIRERELEscEncodingStatusParamValue() {}

        [JsonProperty]
        public int state { get; set; }
        [JsonProperty]
        public int percent { get; set; }
    }
}
