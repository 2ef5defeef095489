/*
 * Holds an addressing step and a one-byte ID as a parameter payload; these two are the members
 * JSON encoding writes and decoding fills.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELAddressingParamValue : BRIRERELParamValue
    {
        public BRIRERELAddressingParamValue() {}

        public BRIRERELAddressingParamValue
                (BRIRERELExternalAccessoryType type, BRIRERELAddressingStep step, byte id) {
            Step = step;
            ID = id;
        }

        [JsonProperty]
        public BRIRERELAddressingStep Step { get; set; }
        [JsonProperty]
        public byte ID { get; set; }
    }
}
