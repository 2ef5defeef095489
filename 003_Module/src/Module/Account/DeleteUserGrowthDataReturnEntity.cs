/*
 * Parses a delete reply's JSON, copying its "result" object's code and message into the inherited
 * result field, and logs instead of throwing on bad input.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Module.Account
{
    public class DeleteUserGrowthDataReturnEntity : UserGrowthDataReturnEntityBase
    {
        public DeleteUserGrowthDataReturnEntity(string dataStr)
        {
            JObject json = null;
            try
            {
                json = (JObject)JsonConvert.DeserializeObject(dataStr);
                if (json != null)
                {
                    // A missing "result" key throws here, so nothing is set before the log.
                    result.code = (int)json["result"]["code"];
                    result.message = (string)json["result"]["message"];
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(" Parse Error: " + e.Message);
            }
        }
    }

}
