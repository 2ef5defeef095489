/*
 * Holds the nineteen battle tuning values (timings, scores, overheat settings and item switches)
 * and moves them between the ConfigurationManager store and a comma-separated string. The
 * constructor fills every field from the "BattleParamConfigurationData"/"battleParam" section.
 * SaveToCache writes the fields back under the same keys, and SaveToCacheAndFile then persists
 * them to XML. GetSeriData flattens the values into a string in a fixed order, and ParseSeriData
 * reads that same order back. GetEntityFromData chains construction and parsing, so the index
 * order in GetSeriData and ParseSeriData must match exactly.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace COMMON
{
    public class BattleParamEntity
    {
        /// <summary>
        /// Must equal the number of values GetSeriData writes: 19 values joined by 18 commas split
        /// into 19 parts. Adding a field means updating this constant, the constructor,
        /// SaveToCache, GetSeriData and ParseSeriData together.
        /// </summary>
        private const int ParamsNum = 19;
        
        // 干扰道具随机使用CD时间
        public float RadomSkillCd = 3f;
        // 眩晕时间
        public float VertigoTime = 1.5f;
        // 致盲时间
        public float BlindnessTime = 1.5f;
        // 加速时间
        public float SpeedUpTime = 2f;
        // 无敌时间
        public float InvincibleTime = 2f;
        // 受伤CD时间
        public float DeadToInjured = 3f;
        // 复活无敌时间
        public float ReviveGodTime = 5f;
        // 子弹速率
        public int GunSpeed = 8;
        // 混乱速率
        public int ChaosModeSpeed = 2;
        // 击毁战机得分
        public int KillScore = 100;
        // 击中战机得分
        public int HitScore = 10;
        // 被击毁得分（扣除）
        public int DeadScore = -50;
        // 每次开枪增加的过热值
        public int OverheatIncrease = 200;
        // 卡顿过热冷却时间
        public int OverheatCool1 = 3000;
        // 普通过热冷却时间
        public int OverheatCool2 = 1500;
        // 眩晕道具生效开关
        public int VertigoEnable = 1;
        // 致盲道具生效开关  
        public int BlindnessEnable = 1;
        // 加速道具生效开关
        public int SpeedUpEnable = 1;
        // 无敌道具生效开关
        public int InvincibleEnable = 1;

        /// <summary>
        /// Every field is reassigned here, so the initializer literals above are always
        /// overwritten. A constructed entity reflects whatever the configuration store returns for
        /// each key, not those defaults.
        /// </summary>
        public BattleParamEntity()
        {
            RadomSkillCd = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam","RadomSkillCd");
            VertigoTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam","VertigoTime");
            BlindnessTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam","BlindnessTime");
            SpeedUpTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam","SpeedUpTime");
            InvincibleTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam","InvincibleTime");
            DeadToInjured = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam","DeadToInjured");
            ReviveGodTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam","ReviveGodTime");
            GunSpeed = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","GunSpeed");
            ChaosModeSpeed = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","ChaosModeSpeed");
            KillScore = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","KillScore");
            HitScore = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","HitScore");
            DeadScore = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","DeadScore");
            OverheatIncrease = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","OverheatIncrease");
            OverheatCool1 = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","OverheatCool1");
            OverheatCool2 = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","OverheatCool2");
            VertigoEnable = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","VertigoEnable");
            BlindnessEnable = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","BlindnessEnable");
            SpeedUpEnable = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","SpeedUpEnable");
            InvincibleEnable = ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam","InvincibleEnable");
        }
        
        /// <summary>
        /// Uses the same section and key names as the constructor, one call per field, so each
        /// value goes back to the slot it was read from.
        /// </summary>
        public void SaveToCache()
        {
            ConfigurationManager.SetValue(RadomSkillCd, "BattleParamConfigurationData", "battleParam","RadomSkillCd");
            ConfigurationManager.SetValue(VertigoTime, "BattleParamConfigurationData", "battleParam","VertigoTime");
            ConfigurationManager.SetValue(BlindnessTime, "BattleParamConfigurationData", "battleParam","BlindnessTime");
            ConfigurationManager.SetValue(SpeedUpTime, "BattleParamConfigurationData", "battleParam","SpeedUpTime");
            ConfigurationManager.SetValue(InvincibleTime, "BattleParamConfigurationData", "battleParam","InvincibleTime");
            ConfigurationManager.SetValue(DeadToInjured, "BattleParamConfigurationData", "battleParam","DeadToInjured");
            ConfigurationManager.SetValue(ReviveGodTime, "BattleParamConfigurationData", "battleParam","ReviveGodTime");
            ConfigurationManager.SetValue(GunSpeed, "BattleParamConfigurationData", "battleParam","GunSpeed");
            ConfigurationManager.SetValue(ChaosModeSpeed, "BattleParamConfigurationData", "battleParam","ChaosModeSpeed");
            ConfigurationManager.SetValue(KillScore, "BattleParamConfigurationData", "battleParam","KillScore");
            ConfigurationManager.SetValue(HitScore, "BattleParamConfigurationData", "battleParam","HitScore");
            ConfigurationManager.SetValue(DeadScore, "BattleParamConfigurationData", "battleParam","DeadScore");
            ConfigurationManager.SetValue(OverheatIncrease, "BattleParamConfigurationData", "battleParam","OverheatIncrease");
            ConfigurationManager.SetValue(OverheatCool1, "BattleParamConfigurationData", "battleParam","OverheatCool1");
            ConfigurationManager.SetValue(OverheatCool2, "BattleParamConfigurationData", "battleParam","OverheatCool2");
            ConfigurationManager.SetValue(VertigoEnable, "BattleParamConfigurationData", "battleParam","VertigoEnable");
            ConfigurationManager.SetValue(BlindnessEnable, "BattleParamConfigurationData", "battleParam","BlindnessEnable");
            ConfigurationManager.SetValue(SpeedUpEnable, "BattleParamConfigurationData", "battleParam","SpeedUpEnable");
            ConfigurationManager.SetValue(InvincibleEnable, "BattleParamConfigurationData", "battleParam","InvincibleEnable");
        }
        
        /// <summary>
        /// SaveToCache must run first because the XML save takes no arguments, so it can only write
        /// what the store already holds.
        /// </summary>
        public void SaveToCacheAndFile()
        {
            SaveToCache();
            // 保存到xml文件里
            ConfigurationManager.SaveBattleParamSettingToXml();
        }
        
        /// <summary>
        /// Floats use the invariant culture so a value like 1.5 is written as "1.5" and never
        /// "1,5", which would add a comma and break the part count. With the initializer values the
        /// result is "3,1.5,1.5,2,2,3,5,8,2,100,10,-50,200,3000,1500,1,1,1,1".
        /// </summary>
        public string GetSeriData()
        {
            StringBuilder data = new StringBuilder();
            data.Append(RadomSkillCd.ToString(CultureInfo.InvariantCulture) + ",");
            data.Append(VertigoTime.ToString(CultureInfo.InvariantCulture) + ",");
            data.Append(BlindnessTime.ToString(CultureInfo.InvariantCulture) + ",");
            data.Append(SpeedUpTime.ToString(CultureInfo.InvariantCulture) + ",");
            data.Append(InvincibleTime.ToString(CultureInfo.InvariantCulture) + ",");
            data.Append(DeadToInjured.ToString(CultureInfo.InvariantCulture) + ",");
            data.Append(ReviveGodTime.ToString(CultureInfo.InvariantCulture) + ",");
            data.Append(GunSpeed + ",");
            data.Append(ChaosModeSpeed + ",");
            data.Append(KillScore + ",");
            data.Append(HitScore + ",");
            data.Append(DeadScore + ",");
            data.Append(OverheatIncrease + ",");
            data.Append(OverheatCool1 + ",");
            data.Append(OverheatCool2 + ",");
            data.Append(VertigoEnable + ",");
            data.Append(BlindnessEnable + ",");
            data.Append(SpeedUpEnable + ",");
            // The last value gets no trailing comma; one there would make Split return 20 parts
            // and fail the length check in ParseSeriData.
            data.Append(InvincibleEnable);
            return data.ToString();
        }

        /**
             * 解析指令序列
             * 
             * @param data 指令序列
             */
        public void ParseSeriData(string data)
        {
            try
            {
                // A null string throws here; the catch logs it and rethrows. GetSeriData and this
                // parse both use the invariant culture for floats, so the decimal separator is
                // always a dot and never splits a value.
                string[] res = data.Split(',');
                // A wrong part count does not throw: it only logs, and every field keeps its
                // previous value. For example, "1,2,3" splits into 3 parts, logs a length of 3,
                // and leaves the entity unchanged.
                if (res.Length == ParamsNum)
                {
                    // Fields are assigned one by one, so if a later part fails to parse (say
                    // res[9] is "abc"), the earlier fields already hold their new values when the
                    // exception leaves the method.
                    RadomSkillCd = float.Parse(res[0], CultureInfo.InvariantCulture);
                    VertigoTime = float.Parse(res[1], CultureInfo.InvariantCulture);
                    BlindnessTime = float.Parse(res[2], CultureInfo.InvariantCulture);
                    SpeedUpTime = float.Parse(res[3], CultureInfo.InvariantCulture);
                    InvincibleTime = float.Parse(res[4], CultureInfo.InvariantCulture);
                    DeadToInjured = float.Parse(res[5], CultureInfo.InvariantCulture);
                    ReviveGodTime = float.Parse(res[6], CultureInfo.InvariantCulture);
                    // Index 11 (DeadScore) is normally negative, such as "-50", and int.Parse
                    // accepts the leading minus sign. A decimal value like "8.5" in any of these
                    // int slots throws FormatException.
                    GunSpeed = int.Parse(res[7]);
                    ChaosModeSpeed = int.Parse(res[8]);
                    KillScore = int.Parse(res[9]);
                    HitScore = int.Parse(res[10]);
                    DeadScore = int.Parse(res[11]);
                    OverheatIncrease = int.Parse(res[12]);
                    OverheatCool1 = int.Parse(res[13]);
                    OverheatCool2 = int.Parse(res[14]);
                    VertigoEnable = int.Parse(res[15]);
                    BlindnessEnable= int.Parse(res[16]);
                    SpeedUpEnable= int.Parse(res[17]);
                    InvincibleEnable= int.Parse(res[18]);
                }
                else
                {
                    Debug.LogError("BattleParamEntity----->:ParseSeriData长度不对，长度为:" + res.Length);
                }
            }
            catch (Exception e)
            {
                // A bare throw rethrows after logging and keeps the original stack trace, so
                // callers such as GetEntityFromData receive the original FormatException or
                // NullReferenceException.
                Debug.LogError("BattleParamEntity----->ParseSeriData Exception:" + e);
                throw;
            }
        }
        
        /// <summary>
        /// The constructor loads the configuration values first, and parsing then overwrites them.
        /// If the string has the wrong part count, the returned entity silently carries the
        /// configuration values. A null string or an unparsable number throws out of this method
        /// instead.
        /// </summary>
        public static BattleParamEntity GetEntityFromData(string data)
        {
            BattleParamEntity entity = new BattleParamEntity();
            entity.ParseSeriData(data);
            return entity;
        }
    }
}
