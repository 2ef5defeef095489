/*
 * Carries a float setting's default, minimum and maximum values as JSON.
 */
using Newtonsoft.Json;
using BRIREREL;

public class DJIMCConfigParamValue : BRIRERELParamValue {
    [JsonProperty]
    public float defaultValue;

    [JsonProperty]
    public float minValue;

    [JsonProperty]
    public float maxValue;
}
