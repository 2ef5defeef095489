using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELPlaySoundCtrlParamValue : BRIRERELParamValue
    {
        public BRIRERELPlaySoundCtrlParamValue() {}

        [JsonProperty]
        public uint SoundID { get; set; }
        [JsonProperty]
        public BRIRERELPlaySoundMode PlayMode { get; set; }
        [JsonProperty]
        public uint PlayInterval { get; set; }
        [JsonProperty]
        public uint PlayTimes { get; set; }
    }
}
