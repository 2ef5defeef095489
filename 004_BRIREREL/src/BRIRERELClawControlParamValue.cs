/*
 * Packs two 16-bit claw commands into one number instead of JSON. The constructor selects Number
 * encoding, and EncodeNumber puts UpAndDown in bits 16–31 and OpenAndClose in bits 0–15.
 */
using Newtonsoft.Json;
using BRIREREL;

public class BRIRERELClawControlParamValue : BRIRERELParamValue {
    public BRIRERELClawControlParamValue() {
        EncodeType = BRIRERELParamValueType.Number;
    }

    public override ulong EncodeNumber() {
        // Example: UpAndDown 2 and OpenAndClose 5 give 131072 + 5 = 131077.
        return ((ulong) UpAndDown << 16) | OpenAndClose;
    }

    [JsonProperty]
    public ushort OpenAndClose;

    [JsonProperty]
    public ushort UpAndDown;
}
