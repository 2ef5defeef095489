/*
 * Selects a light effect and carries its percent and an enable value, both unsigned integers, as
 * JSON.
 */
using Newtonsoft.Json;
namespace BRIREREL
{
    public class DJILEDLightEffectParamValue : BRIRERELParamValue
    {

        public DJILEDLightEffectParamValue() { }

        [JsonProperty]
        public DJILEDLightEffect EffectID;
        [JsonProperty]
        public uint Percent;
        [JsonProperty]
        public uint EffectEnable;
    }
}
