/*
 * Pairs a file path with a 32-bit file ID as a JSON parameter payload.
 */
using System;
using Newtonsoft.Json;
namespace BRIREREL
{
    public class BRIRERELFileInfoParamValue : BRIRERELParamValue
    {
        public BRIRERELFileInfoParamValue() { }

        [JsonProperty]
        public string FilePath { get; set; }

        [JsonProperty]
        public UInt32 FileID { get; set; }
    }
}
