/*
 * Pairs a function type with its enabled flag, as one entry of a function-enable list.
 */
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELFunctionEnableInfo
    {
        public BRIRERELFunctionEnableInfo() { }

        [JsonProperty]
        public BRIRERELRmEnableFunctionType id;

        [JsonProperty]
        public bool enable;
    }
}
