/*
 * Reports the app's current page, scene and device type as a JSON parameter payload. The
 * one-argument constructor sets only the device, so page and scene keep their enum defaults.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace BRIREREL
{
    public class BRIRERELAppStatusParamValue : BRIRERELParamValue
    {
        public BRIRERELAppStatusParamValue() {}

        public BRIRERELAppStatusParamValue(BRIRERELAppSupportedDevice deviceType) {
            deviceName = deviceType;
        }

        [JsonProperty]
        public BRIRERELAppPage currentPage { get; set; }
        [JsonProperty]
        public BRIRERELAppSupportedDevice deviceName { get; set; }
        [JsonProperty]
        public BRIRERELAppScene currentScene { get; set; }
    }
}
