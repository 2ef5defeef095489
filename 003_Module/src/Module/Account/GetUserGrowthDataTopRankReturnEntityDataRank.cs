/*
 * Parses a top-rank reply: the status goes into the inherited result, and the "data" object fills
 * user rank, score type, timestamp and one rank entry per element of its "ranks" array. Parse
 * errors are logged, not thrown, and any fields already read keep their values.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Module.Account
{
    /// <summary>
    /// One leaderboard row, copied from an element of "ranks".
    /// </summary>
    public class GetUserGrowthDataTopRankReturnEntityDataRank
    {
        public string account;
        public string country;
        public long rank;
        public long score;
    }

    public class GetUserGrowthDataTopRankReturnEntityData : UserGrowthDataReturnEntityBase
    {
        public long userRank;
        public string scoreType;
        public long timestamp;
        /// <summary>
        /// Starts empty, and stays empty if parsing stops before the loop.
        /// </summary>
        public List<GetUserGrowthDataTopRankReturnEntityDataRank> ranks = new List<GetUserGrowthDataTopRankReturnEntityDataRank>();

    }

    public class GetUserGrowthDataTopRankReturnEntity : UserGrowthDataReturnEntityBase
    {
        public GetUserGrowthDataTopRankReturnEntityData data = new GetUserGrowthDataTopRankReturnEntityData();

        public GetUserGrowthDataTopRankReturnEntity(string dataStr)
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
                        data.userRank = (long)json["data"]["userRank"];
                        data.scoreType = (string)json["data"]["scoreType"];
                        data.timestamp = (long)json["data"]["timestamp"];
                        // Children() keeps array order, so ranks matches the JSON order; a missing
                        // "ranks" key throws here, after userRank, scoreType and timestamp are
                        // already set.
                        foreach (JToken e in json["data"]["ranks"].Children())
                        {
                            var rank = new GetUserGrowthDataTopRankReturnEntityDataRank();
                            rank.account = (string)e["account"];
                            rank.country = (string)e["country"];
                            rank.rank = (long)e["rank"];
                            rank.score = (long)e["score"];
                            // A row that fails to convert is not added, but rows before it stay in
                            // the list.
                            data.ranks.Add(rank);
                        }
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
