/*
 * Carries one integer speed for each chassis wheel as a JSON parameter payload. The constructor
 * starts all four at zero until a caller or deserialization sets them.
 */
using Newtonsoft.Json;
using BRIREREL;
public class BRIRERELChassisWheelSpeedParamValue : BRIRERELParamValue {
    public BRIRERELChassisWheelSpeedParamValue() {
        wheelSpeedRightFront = 0;
        wheelSpeedLeftRear = 0;
        wheelSpeedRightRear = 0;
        wheelSpeedLeftFront = 0;
    }

    [JsonProperty]
    public int wheelSpeedRightFront;

    [JsonProperty]
    public int wheelSpeedLeftFront;

    [JsonProperty]
    public int wheelSpeedLeftRear;

    [JsonProperty]
    public int wheelSpeedRightRear;
}
