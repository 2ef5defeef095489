/*
 * Sets an LED's colour and flashing as JSON: a device ID, the flash and control modes, 8-bit R, G
 * and B values, a loop count and two 16-bit time values.
 */
using Newtonsoft.Json;
namespace BRIREREL
{
    public class DJILEDColorParamValue : BRIRERELParamValue
    {
        public DJILEDColorParamValue() {}

        [JsonProperty]
        public int deviceID { get; set; }
        [JsonProperty]
        public DJILEDFlashMode flashMode { get; set; }
        [JsonProperty]
        public DJILEDControlMode controlMode { get; set; }
        [JsonProperty]
        public byte R { get; set; }
        [JsonProperty]
        public byte G { get; set; }
        [JsonProperty]
        public byte B { get; set; }
        [JsonProperty]
        public byte loopCount { get; set; }
        [JsonProperty]
        public ushort time1 { get; set; }
        [JsonProperty]
        public ushort time2 { get; set; }
    }
}
