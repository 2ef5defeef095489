/*
 * Turns low-power mode on or off and carries an integer time with it, as JSON.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELLowPowerConsumptionParamValue : BRIRERELParamValue
    {
        public BRIRERELLowPowerConsumptionParamValue() {}

        [JsonProperty]
        public bool enable { get; set; }
        [JsonProperty]
        public int time { get; set; }
    }
}
