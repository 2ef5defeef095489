/*
 * Holds function-enable entries as a JSON list; SetFunctionEnable either changes the matching
 * entry or appends a new one.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BRIREREL
{
    public class BRIRERELFunctionEnableParamValue: BRIRERELParamValue
    {
        public BRIRERELFunctionEnableParamValue()
        {
            list = new List<BRIRERELFunctionEnableInfo>();
        }

        [JsonProperty]
        public List<BRIRERELFunctionEnableInfo> list { get; set; }

        public void SetFunctionEnable(BRIRERELRmEnableFunctionType function, bool enable)
        {
            // Only the first entry with a matching id is changed before returning; any later
            // duplicates stay as they were.
            foreach(BRIRERELFunctionEnableInfo info in list){
                if(info.id == function){
                    info.enable = enable;
                    return;
                }
            }

            // No entry matched, so one is appended; used alone, this method keeps each id at most
            // once.
            BRIRERELFunctionEnableInfo newInfo = new BRIRERELFunctionEnableInfo();
            newInfo.id = function;
            newInfo.enable = enable;
            list.Add(newInfo);
        }
    }

}
