/*
 * Wraps a single chassis mode as the JSON payload of a parameter.
 */
using Newtonsoft.Json;
using BRIREREL;

public class BRIRERELChassisModeParamValue : BRIRERELParamValue {
    [JsonProperty]
    public ChassisMode current_mode;
}
