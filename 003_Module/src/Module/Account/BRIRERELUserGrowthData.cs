using System;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Module.Account
{
    //用户数据类型接口
    public enum UserGrowthDataType
    {
        /// <summary>
        /// Member names are sent as scoreType and used inside PlayerPrefs keys, so renaming one
        /// breaks both the server mapping and the stored values. The first five are in the order of
        /// the account view's rank-type picker, whose row is cast to this type (DrivingMileage is 0).
        /// </summary>
        DrivingMileage, //驾驶里程
        DrivingDuration,//驾驶时长
        WriteCodeLineNumber,//代码编写行数
        CodeDuration,//代码编写时长(秒)
        ChallengeTargetPracticeScore,//挑战（靶击练习）分数
        MasterRoadCompleteLevel, //大师路线（关卡）完成进度
        MasterRoadDuration,//大师路线时长(秒)
        EnvelopeRainDuration,//红包大作战时长(秒)
        /// <summary>
        /// The upload loop sends every member, including ones that nothing in this manager
        /// increments, but only when the pending value is above 0.
        /// </summary>
        EnvelopeRainFreeCount,//红包大作战开启(每日希望三球)
        EnvelopeRainLevel,//红包大作战数(每日希望三球)
        ChallengeTargetPracticeDuration,//靶击练习时长(秒)
        ChallengeTargetPracticeWinCount,//靶击练习获胜次数
        ChallengeTargetPracticeMakeCircleCount,//靶击练习打中靶心个数
        ChallengeTargetPracticeFreeCount,//靶击练习(每日希望三球)
        ChallengeBulletsConsume,//靶击练习弹药消耗(颗)

    }

    //更新和获取数据返回字段结构体
    public class UserGrowthDataReturnEntityResult {
        /// <summary>
        /// These fields stay at 0 and null when parsing fails.
        /// </summary>
        public int code;
        public string message;
    }
    public class UserGrowthDataReturnEntityBase {
        public UserGrowthDataReturnEntityResult result = new UserGrowthDataReturnEntityResult();
    }

    //数据更新，accountId，scoreType，score
    internal class UpdateUserGrowthDataTypeEntity
    {
        //用户成长数据类型
        public string scoreType;
        //数据是否进行覆盖操作，true为覆盖，false为增量
        public bool cover;

        /// <summary>
        /// This is a delta when cover is false and a replacement value when cover is true.
        /// </summary>
        public long score;

        public UpdateUserGrowthDataTypeEntity(string type, bool cover, long s)
        {
            this.scoreType = type;
            this.cover = cover;
            score = s;
        }
    }
    public class UpdateUserGrowthDataReturnEntityData
    {
        //用户成长数据类型
        public string scoreType;
        public long score;
    }

    //用户更新成长数据返回数据
    public class UpdateOrGetUserGrowthDataReturnEntity : UserGrowthDataReturnEntityBase
    {
        public List<UpdateUserGrowthDataReturnEntityData> data = new List<UpdateUserGrowthDataReturnEntityData>();

        /// <summary>
        /// Any parse error is logged and swallowed, which leaves data empty (or partly filled up to
        /// the failing item) rather than throwing to the caller. The JObject cast also throws for a
        /// top-level JSON array, and that is caught here too.
        /// </summary>
        public UpdateOrGetUserGrowthDataReturnEntity(string dataStr)
        {
            JObject jsonData = null;
            try {
                jsonData =  (JObject)(JsonConvert.DeserializeObject(dataStr));
                if (jsonData != null)
                {
                    result.code = (int)jsonData["result"]["code"];
                    result.message = (string)jsonData["result"]["message"];
                    // Expects "data" to be an array of objects with scoreType and score. A missing
                    // "data" throws and is caught below.
                    foreach (JToken dataItem in jsonData["data"].Children())
                    {
                        UpdateUserGrowthDataReturnEntityData entityData = new UpdateUserGrowthDataReturnEntityData();
                        entityData.scoreType = (string)dataItem["scoreType"];
                        entityData.score = (long)dataItem["score"];
                        data.Add(entityData);
                    }
                }
            }
            catch(Exception ex)
            {
                Debug.LogError("Parse Error: " + ex.Message);
            }
        }
    }

    //拿到所有排名
    //拿到个人的排名（上下新排名）
    public  class GetUserGrowthDataSelfRankReturnEntityData
    {
        //用户成长数据类型
        public string scoreType;
        //昵称
        public string account;
        //国家
        public string country;
        //排名
        public long rank;
    }
}
