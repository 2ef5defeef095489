/*
 * Reports one task's type, its progress percent and its status as a JSON payload.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELTaskStatusParamValue : BRIRERELParamValue
    {
        public BRIRERELTaskStatusParamValue() {}

        [JsonProperty]
        public BRIRERELTaskType taskId { get; set; }
        [JsonProperty]
        public int percent { get; set; }
        [JsonProperty]
        public BRIRERELTaskStatus status { get; set; }
    }
}
