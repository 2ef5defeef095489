/*
 * Builds a self-rank reply from a JSON string: the "result" status goes into the inherited result,
 * and the "data" object's score type, account, country and rank go into data. Exceptions are
 * caught and logged, so a bad string yields a half-filled object.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Module.Account
{
    public class GetUserGrowthDataSelfRankReturnEntity : UserGrowthDataReturnEntityBase
    {
        /// <summary>
        /// Created up front so callers get a non-null object even when parsing fails.
        /// </summary>
        public GetUserGrowthDataSelfRankReturnEntityData data = new GetUserGrowthDataSelfRankReturnEntityData();

        public GetUserGrowthDataSelfRankReturnEntity(string dataStr)
        {
            JObject json = null;
            try
            {
                json = (JObject)JsonConvert.DeserializeObject(dataStr);
                if (json != null)
                {
                    result.code = (int)json["result"]["code"];
                    result.message = (string)json["result"]["message"];
                    {
                        data.scoreType = (string)json["data"]["scoreType"];
                        data.account = (string)json["data"]["account"];
                        data.country = (string)json["data"]["country"];
                        data.rank = (long)json["data"]["rank"];
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(" Parse Error: " + e.Message);
            }
        }
    }

}
