using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELPlaySoundStatusParamValue : BRIRERELParamValue
    {
        public BRIRERELPlaySoundStatusParamValue() {}

        [JsonProperty]
        public uint SoundID { get; set; }
        [JsonProperty]
        public uint PlayProgress { get; set; }
        [JsonProperty]
        public bool IsPlaying { get; set; }
    }
}
