/*
 * Keeps the game's mode settings in one in-memory tree and stores three of its branches as
 * encrypted XML files. LoadConfigurationFormXml builds the root and fills the single-player,
 * multi-player, battle-parameter and LAB branches with built-in defaults. It then overlays values
 * read from each file that exists and deletes any file that fails to load. Callers read and write
 * leaves by key path through GetValue, SetValue and GetSettingData, store branches with the Save
 * methods, or rebuild a branch from defaults with the Reset methods, while GetConfigurationTable
 * and GetConfigurationJudgeTable flatten a branch into comma-separated integer strings. Every
 * public member except the two load methods dereferences the root, so one of those load methods
 * must run first.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Base.TOOL;
using LOGIC;
using UnityEngine;

namespace COMMON
{
    public static class ConfigurationManager
    {
        /// <summary>
        /// Tree node type for the whole configuration: it gets Key, Value, Children and the child
        /// lookup, creation and deletion calls from Base.TOOL.BaseData, and adds nothing of its
        /// own.
        /// </summary>
        class ConfigurationData : Base.TOOL.BaseData<ConfigurationData> { }

        /// <summary>
        /// These paths are built once, when the class is first initialized, from Common.DataPath,
        /// so all three files share one directory for the running platform.
        /// </summary>
        private static string mSinglePlayerFilePath = Common.DataPath + "/SinglePlayerConfiguration.xml";
        private static string mMultiPlayerFilePath = Common.DataPath + "/MultiPlayerConfiguration.xml";
        private static string mBattleParamFilePath = Common.DataPath + "/BattleParamConfiguration.xml";
        /// <summary>
        /// Root of the settings tree; it stays null until a load method creates it, and every other
        /// method assumes it is set.
        /// </summary>
        private static ConfigurationData mRootData = null;


        /// <summary>
        /// Rebuilds only the multi-player branch from defaults and writes its file. The
        /// single-player, battle-parameter and LAB branches keep their current in-memory values.
        /// </summary>
        public static void ResetAllConfiguration() 
        {
            // 复位多人配置
            mRootData.DeleteChildData("MultiPlayerConfigurationData");
            var multiPlayerData = mRootData.CreatChildData("MultiPlayerConfigurationData", Application.version);
            CreateMultiPlayerConfiguration(multiPlayerData);
            SaveMultiPlayerSettingToXml();
        }

        /// <summary>
        /// Builds three groups under rootData. A group node holds 0, and each entry node holds its
        /// numeric ID. The entry's children hold the setting: "cd" for buffs; "cd", "buffNum" and
        /// "buffID" for skills; "value" for judge entries. The single-player judge group has 13
        /// entries and no MaxSpeed (1006) entry. The node passed in is returned after it is filled.
        /// </summary>
        private static ConfigurationData CreateSinglePlayerConfiguration(ConfigurationData rootData)
        {
            var buffConfigurationData = rootData.CreatChildData("buffConfiguration",0);
            var buffVertigoData = buffConfigurationData.CreatChildData("Vertigo", 1501);
            buffVertigoData.CreatChildData("cd", 1500);
            var buffBlindnessData = buffConfigurationData.CreatChildData("Blindness", 1502);
            buffBlindnessData.CreatChildData("cd", 2500);
            var buffInvincibleData = buffConfigurationData.CreatChildData("Invincible", 1503);
            buffInvincibleData.CreatChildData("cd", 3000);
            var buffSpeedUpData = buffConfigurationData.CreatChildData("SpeedUp", 1504);
            buffSpeedUpData.CreatChildData("cd", 3000);
            var buffCustomSkillData = buffConfigurationData.CreatChildData("CustomSkill", 1600);
            // 60*1000*1000 is 60,000,000, which is still within int range.
            buffCustomSkillData.CreatChildData("cd", 60*1000*1000);

            var skillConfigurationData = rootData.CreatChildData("SkillConfiguration",0);
            var skillBlindnessData = skillConfigurationData.CreatChildData("Blindness", 1101);
            skillBlindnessData.CreatChildData("cd", 30000);
            skillBlindnessData.CreatChildData("buffNum", 1);
            // This reads the buff node's own value, its ID 1502, not its cd, so each skill's
            // buffID follows the buff ID set above.
            skillBlindnessData.CreatChildData("buffID", buffBlindnessData.GetValue<int>());

            var skillVertigoData = skillConfigurationData.CreatChildData("Vertigo", 1102);
            skillVertigoData.CreatChildData("cd", 10000);
            skillVertigoData.CreatChildData("buffNum", 1);
            skillVertigoData.CreatChildData("buffID", buffVertigoData.GetValue<int>());

            var skillInvincibleData = skillConfigurationData.CreatChildData("Invincible", 1103);
            skillInvincibleData.CreatChildData("cd", 30000);
            skillInvincibleData.CreatChildData("buffNum", 1);
            skillInvincibleData.CreatChildData("buffID", buffInvincibleData.GetValue<int>());

            var skillSpeedUpData = skillConfigurationData.CreatChildData("SpeedUp", 1104);
            skillSpeedUpData.CreatChildData("cd", 10000);
            skillSpeedUpData.CreatChildData("buffNum", 1);
            skillSpeedUpData.CreatChildData("buffID", buffSpeedUpData.GetValue<int>());

            var skillCustomSkilldData = skillConfigurationData.CreatChildData("CustomSkill", 1200);
            skillCustomSkilldData.CreatChildData("cd", 0);
            skillCustomSkilldData.CreatChildData("buffNum", 1);
            skillCustomSkilldData.CreatChildData("buffID", buffCustomSkillData.GetValue<int>());

            // Entries are appended in this order, and GetConfigurationTable emits them in child
            // order, so reordering or adding entries changes the string it produces.
            var JudgeConfigurationData = rootData.CreatChildData("JudgeConfiguration",0);
            var JudgeModeConfigurationData = JudgeConfigurationData.CreatChildData("Mode", 1001);
            JudgeModeConfigurationData.CreatChildData("value", 0);
            var JudgeGunConfigurationData = JudgeConfigurationData.CreatChildData("Gun", 1002);
            JudgeGunConfigurationData.CreatChildData("value", 1);
            var JudgeTimeConfigurationData = JudgeConfigurationData.CreatChildData("Time", 1003);
            JudgeTimeConfigurationData.CreatChildData("value", 180000);
            var JudgeHealthPointConfigurationData = JudgeConfigurationData.CreatChildData("MaxHP", 1004);
            JudgeHealthPointConfigurationData.CreatChildData("value", 1200);
            var JudgeHitConfigurationData = JudgeConfigurationData.CreatChildData("Hit", 1005);
            JudgeHitConfigurationData.CreatChildData("value", 100);
           
            var JudgeShootingFrequencyConfigurationData = JudgeConfigurationData.CreatChildData("ShootingFrequency", 1007);
            JudgeShootingFrequencyConfigurationData.CreatChildData("value", 10);
            var JudgeOverheatIncreaseConfigurationData = JudgeConfigurationData.CreatChildData("OverheatIncrease", 1008);
            JudgeOverheatIncreaseConfigurationData.CreatChildData("value", 0);
            var JudgeOverheatCoolOneConfigurationData = JudgeConfigurationData.CreatChildData("OverheatCool1", 1009);
            JudgeOverheatCoolOneConfigurationData.CreatChildData("value", 3000);
            var JudgeOverheatCoolTwoConfigurationData = JudgeConfigurationData.CreatChildData("OverheatCool2", 1010);
            JudgeOverheatCoolTwoConfigurationData.CreatChildData("value", 1500);
            var JudgeIrEnableData = JudgeConfigurationData.CreatChildData("IrEnable", 1030);
            JudgeIrEnableData.CreatChildData("value", 1);
            var JudgeArmorEnableData = JudgeConfigurationData.CreatChildData("ArmorEnable", 1031);
            JudgeArmorEnableData.CreatChildData("value", 0);
            var JudgeBloodCalcEnableData = JudgeConfigurationData.CreatChildData("BloodCalcEnable", 1032);
            JudgeBloodCalcEnableData.CreatChildData("value", 1);
            var JudgeStickEnableData = JudgeConfigurationData.CreatChildData("StickEnable", 1033);
            JudgeStickEnableData.CreatChildData("value", 1);

            return rootData;
        }

        /// <summary>
        /// Same layout as the single-player builder with different numbers, plus a MaxSpeed (1006)
        /// entry, which gives 14 judge entries. The first four buff cds are all 1500, and the
        /// custom skill's cd is 10000 instead of 0.
        /// </summary>
        private static ConfigurationData CreateMultiPlayerConfiguration(ConfigurationData rootData)
        {
            var buffConfigurationData = rootData.CreatChildData("buffConfiguration", 0);
            var buffVertigoData = buffConfigurationData.CreatChildData("Vertigo", 1501);
            buffVertigoData.CreatChildData("cd", 1500);
            var buffBlindnessData = buffConfigurationData.CreatChildData("Blindness", 1502);
            buffBlindnessData.CreatChildData("cd", 1500);
            var buffInvincibleData = buffConfigurationData.CreatChildData("Invincible", 1503);
            buffInvincibleData.CreatChildData("cd", 1500);
            var buffSpeedUpData = buffConfigurationData.CreatChildData("SpeedUp", 1504);
            buffSpeedUpData.CreatChildData("cd", 1500);
            var buffCustomSillData = buffConfigurationData.CreatChildData("CustomSkill", 1600);
            buffCustomSillData.CreatChildData("cd", 60 * 1000 * 1000);

            var skillConfigurationData = rootData.CreatChildData("SkillConfiguration", 0);
            var skillBlindnessData = skillConfigurationData.CreatChildData("Blindness", 1101);
            skillBlindnessData.CreatChildData("cd", 30000);
            skillBlindnessData.CreatChildData("buffNum", 1);
            skillBlindnessData.CreatChildData("buffID", buffBlindnessData.GetValue<int>());

            var skillVertigoData = skillConfigurationData.CreatChildData("Vertigo", 1102);
            skillVertigoData.CreatChildData("cd", 10000);
            skillVertigoData.CreatChildData("buffNum", 1);
            skillVertigoData.CreatChildData("buffID", buffVertigoData.GetValue<int>());

            var skillInvincibleData = skillConfigurationData.CreatChildData("Invincible", 1103);
            skillInvincibleData.CreatChildData("cd", 30000);
            skillInvincibleData.CreatChildData("buffNum", 1);
            skillInvincibleData.CreatChildData("buffID", buffInvincibleData.GetValue<int>());

            var skillSpeedUpData = skillConfigurationData.CreatChildData("SpeedUp", 1104);
            skillSpeedUpData.CreatChildData("cd", 10000);
            skillSpeedUpData.CreatChildData("buffNum", 1);
            skillSpeedUpData.CreatChildData("buffID", buffSpeedUpData.GetValue<int>());

            var skillCustomSkilldData = skillConfigurationData.CreatChildData("CustomSkill", 1200);
            skillCustomSkilldData.CreatChildData("cd", 10000);
            skillCustomSkilldData.CreatChildData("buffNum", 1);
            skillCustomSkilldData.CreatChildData("buffID", buffCustomSillData.GetValue<int>());

            var JudgeConfigurationData = rootData.CreatChildData("JudgeConfiguration", 0);
            var JudgeModeConfigurationData = JudgeConfigurationData.CreatChildData("Mode", 1001);
            JudgeModeConfigurationData.CreatChildData("value", 0);
            var JudgeGunConfigurationData = JudgeConfigurationData.CreatChildData("Gun", 1002);
            JudgeGunConfigurationData.CreatChildData("value", 1);
            var JudgeTimeConfigurationData = JudgeConfigurationData.CreatChildData("Time", 1003);
            JudgeTimeConfigurationData.CreatChildData("value", 180000);
            var JudgeHealthPointConfigurationData = JudgeConfigurationData.CreatChildData("MaxHP", 1004);
            JudgeHealthPointConfigurationData.CreatChildData("value", 1200);
            var JudgeHitConfigurationData = JudgeConfigurationData.CreatChildData("Hit", 1005);
            JudgeHitConfigurationData.CreatChildData("value", 100);
            var JudgeSpeedConfigurationData = JudgeConfigurationData.CreatChildData("MaxSpeed", 1006);
            JudgeSpeedConfigurationData.CreatChildData("value", 2);
            var JudgeShootingFrequencyConfigurationData = JudgeConfigurationData.CreatChildData("ShootingFrequency", 1007);
            JudgeShootingFrequencyConfigurationData.CreatChildData("value", 8);
            var JudgeOverheatIncreaseConfigurationData = JudgeConfigurationData.CreatChildData("OverheatIncrease", 1008);
            JudgeOverheatIncreaseConfigurationData.CreatChildData("value", 130);
            var JudgeOverheatCoolOneConfigurationData = JudgeConfigurationData.CreatChildData("OverheatCool1", 1009);
            JudgeOverheatCoolOneConfigurationData.CreatChildData("value", 2000);
            var JudgeOverheatCoolTwoConfigurationData = JudgeConfigurationData.CreatChildData("OverheatCool2", 1010);
            JudgeOverheatCoolTwoConfigurationData.CreatChildData("value", 1500);
            var JudgeIrEnableData = JudgeConfigurationData.CreatChildData("IrEnable", 1030);
            JudgeIrEnableData.CreatChildData("value", 1);
            var JudgeArmorEnableData = JudgeConfigurationData.CreatChildData("ArmorEnable", 1031);
            JudgeArmorEnableData.CreatChildData("value", 0);
            var JudgeBloodCalcEnableData = JudgeConfigurationData.CreatChildData("BloodCalcEnable", 1032);
            JudgeBloodCalcEnableData.CreatChildData("value", 0);
            var JudgeStickEnableData = JudgeConfigurationData.CreatChildData("StickEnable", 1033);
            JudgeStickEnableData.CreatChildData("value", 1);

            return rootData;
        }

        /// <summary>
        /// Holds a flat list of named parameters under one "battleParam" node, mixing float values
        /// (3f, 1.5f, 2.5f) with ints, including a negative DeadScore. These nodes carry no numeric
        /// ID, and GetConfigurationTable does not read them.
        /// </summary>
        private static ConfigurationData CreateBattleParamConfiguration(ConfigurationData rootData)
        {
            var battleParamData = rootData.CreatChildData("battleParam", 0);
            battleParamData.CreatChildData("RadomSkillCd", 3f);
            battleParamData.CreatChildData("VertigoTime", 1.5f);
            battleParamData.CreatChildData("BlindnessTime", 2.5f);
            battleParamData.CreatChildData("SpeedUpTime", 3f);
            battleParamData.CreatChildData("InvincibleTime", 3f);
            battleParamData.CreatChildData("DeadToInjured", 3f);
            battleParamData.CreatChildData("ReviveGodTime", 3f);
            battleParamData.CreatChildData("GunSpeed", 6);
            battleParamData.CreatChildData("ChaosModeSpeed", 2);
            battleParamData.CreatChildData("KillScore", 100);
            battleParamData.CreatChildData("HitScore", 10);
            battleParamData.CreatChildData("DeadScore", -50);
            battleParamData.CreatChildData("OverheatIncrease", 130);
            battleParamData.CreatChildData("OverheatCool1", 2000);
            battleParamData.CreatChildData("OverheatCool2", 1000);
            battleParamData.CreatChildData("VertigoEnable", 1);
            battleParamData.CreatChildData("BlindnessEnable", 1);
            battleParamData.CreatChildData("SpeedUpEnable", 1);
            battleParamData.CreatChildData("InvincibleEnable", 1);

            return rootData;
        }

        /// <summary>
        /// Creates the buff and skill groups with no entries, plus five judge entries. The empty
        /// groups still make GetConfigurationTable emit a "0," count for each group instead of
        /// logging an error. No file is loaded or saved for this branch, so it holds these defaults
        /// unless SetValue changes them in memory.
        /// </summary>
        private static ConfigurationData CreateLABConfiguration(ConfigurationData rootData)
        {
            //防止LAB功能打开主程序时报错
            var buffConfigurationData = rootData.CreatChildData("buffConfiguration", 0);
            var skillConfigurationData = rootData.CreatChildData("SkillConfiguration", 0);

            var JudgeConfigurationData = rootData.CreatChildData("JudgeConfiguration", 0);
            var JudgeGunConfigurationData = JudgeConfigurationData.CreatChildData("Gun", 1002);
            JudgeGunConfigurationData.CreatChildData("value", 0);
            var JudgeShootingFrequencyConfigurationData = JudgeConfigurationData.CreatChildData("ShootingFrequency", 1007);
            JudgeShootingFrequencyConfigurationData.CreatChildData("value", 10);
            var JudgeOverheatIncreaseConfigurationData = JudgeConfigurationData.CreatChildData("OverheatIncrease", 1008);
            JudgeOverheatIncreaseConfigurationData.CreatChildData("value", 0);
            var JudgeOverheatCoolOneConfigurationData = JudgeConfigurationData.CreatChildData("OverheatCool1", 1009);
            JudgeOverheatCoolOneConfigurationData.CreatChildData("value", 3000);
            var JudgeOverheatCoolTwoConfigurationData = JudgeConfigurationData.CreatChildData("OverheatCool2", 1010);
            JudgeOverheatCoolTwoConfigurationData.CreatChildData("value", 1500);

            return rootData;
        }

        /// <summary>
        /// Defaults are built only when the root is null, so a second call keeps the in-memory
        /// values and just overlays the files again. If LoadBattleParamConfigurationFromXml ran
        /// first, the root already exists with only the battle-parameter branch, and this method
        /// does not add the other three.
        /// </summary>
        public static void LoadConfigurationFormXml()
        {
            if (mRootData == null)
            {
                mRootData = new ConfigurationData();
                mRootData.Key = "ConfigurationData";
                mRootData.Value = Application.version;
                CreateSinglePlayerConfiguration(mRootData.CreatChildData("SinglePlayerConfigurationData", Application.version));
                CreateMultiPlayerConfiguration(mRootData.CreatChildData("MultiPlayerConfigurationData", Application.version));
                CreateBattleParamConfiguration(mRootData.CreatChildData("BattleParamConfigurationData", Application.version));
                CreateLABConfiguration(mRootData.CreatChildData("LABConfigurationData", Application.version));
            }

            // Each file is loaded into a temporary tree, and only values whose keys exist in the
            // defaults are copied across; keys absent from the file keep their defaults.
            if(File.Exists(mSinglePlayerFilePath))
            {
                // The temporary root's Key and Value are placeholders, since only its children are
                // matched against the defaults.
                ConfigurationData settingLocalData = new ConfigurationData();
                settingLocalData.Key = "SettingData";
                settingLocalData.Value = "SettingData";
                try
                {
                    XmlTool.DecryptLoadData(ref settingLocalData, mSinglePlayerFilePath);
                    CopySettingData(mRootData.FindChild("SinglePlayerConfigurationData"), settingLocalData);
                }catch
                {
                    // Any exception from decrypting, parsing or copying lands here. The file is
                    // deleted, and the branch keeps its defaults plus any values copied before the
                    // failure; the next save of that branch writes a new file.
                    File.Delete(mSinglePlayerFilePath);
                    Debug.LogError("SinglePlayerConfiguration.xml文件未加密，已将该文件删除");
                }
            }

            if (File.Exists(mMultiPlayerFilePath))
            {
                ConfigurationData settingLocalData = new ConfigurationData();
                settingLocalData.Key = "SettingData";
                settingLocalData.Value = "SettingData";
                try
                {
                    XmlTool.DecryptLoadData(ref settingLocalData, mMultiPlayerFilePath);
                    CopySettingData(mRootData.FindChild("MultiPlayerConfigurationData"), settingLocalData);
                }
                catch
                {
                    File.Delete(mMultiPlayerFilePath);
                    Debug.LogError("MultiPlayerConfiguration.xml文件未加密，已将该文件删除");

                }
            }

            if(File.Exists(mBattleParamFilePath))
            {
                ConfigurationData settingLocalData = new ConfigurationData();
                settingLocalData.Key = "SettingData";
                settingLocalData.Value = "SettingData";
                try
                {
                    XmlTool.DecryptLoadData(ref settingLocalData, mBattleParamFilePath);
                    CopySettingData(mRootData.FindChild("BattleParamConfigurationData"), settingLocalData);
                }
                catch
                {
                    File.Delete(mBattleParamFilePath);
                    Debug.LogError("BattleParamConfiguration.xml文件未加密，已将该文件删除");

                }
            }
        }

        /// <summary>
        /// Saves every mode's file, each by its own method below.
        /// </summary>
        public static void SaveSettingToXml()
        {
            // Writes the single-player, multi-player and battle-parameter files in that order, and
            // an exception from one stops the rest.
            SaveSinglePlayerSettingToXml();
            SaveMultiPlayerSettingToXml();
            SaveBattleParamSettingToXml();
        }

        public static void SaveSinglePlayerSettingToXml()
        {
            // XmlTool encrypts the branch found under the root by key, and the load methods expect
            // that same format when reading it back.
            XmlTool.EncryptSaveData(mRootData.FindChild("SinglePlayerConfigurationData"), mSinglePlayerFilePath);
            Debug.Log("Save setting data to path [" + mSinglePlayerFilePath + "]");
        }

        public static void SaveMultiPlayerSettingToXml()
        {
            XmlTool.EncryptSaveData(mRootData.FindChild("MultiPlayerConfigurationData"), mMultiPlayerFilePath);
            Debug.Log("Save setting data to path [" + mMultiPlayerFilePath + "]");
        }

        public static void SaveBattleParamSettingToXml()
        {
            XmlTool.EncryptSaveData(mRootData.FindChild("BattleParamConfigurationData"), mBattleParamFilePath);
            Debug.Log("Save setting data to path [" + mBattleParamFilePath + "]");
        }

        /// <summary>
        /// Like ResetAllConfiguration, but for the battle-parameter branch: defaults replace the
        /// current values both in memory and on disk.
        /// </summary>
        public static void ResetBattleParamConfiguration()
        {
            mRootData.DeleteChildData("BattleParamConfigurationData");
            
            var battleParamData = mRootData.CreatChildData("BattleParamConfigurationData", Application.version);
            CreateBattleParamConfiguration(battleParamData);
            SaveBattleParamSettingToXml();
        }

        /// <summary>
        /// A lighter load that builds and overlays only the battle-parameter branch. On an existing
        /// root it only re-reads the file. If the root is built here, the other three branches are
        /// absent, so lookups into them return null.
        /// </summary>
        public static void LoadBattleParamConfigurationFromXml()
        {
            if (mRootData == null)
            {
                mRootData = new ConfigurationData();
                mRootData.Key = "ConfigurationData";
                mRootData.Value = Application.version;
                CreateBattleParamConfiguration(mRootData.CreatChildData("BattleParamConfigurationData", Application.version));
            }

            if (File.Exists(mBattleParamFilePath))
            {
                ConfigurationData settingLocalData = new ConfigurationData();
                settingLocalData.Key = "SettingData";
                settingLocalData.Value = "SettingData";
                try
                {
                    XmlTool.DecryptLoadData(ref settingLocalData, mBattleParamFilePath);
                    CopySettingData(mRootData.FindChild("BattleParamConfigurationData"), settingLocalData);
                }
                catch
                {
                    File.Delete(mBattleParamFilePath);
                    Debug.LogError("BattleParamConfiguration.xml文件未加密，已将该文件删除");

                }
            }
        }

        public static T GetValue<T>(params string[] key) {
            // A missing path makes FindChild return null, so this throws; the same holds for
            // SetValue. The path is given as keys or as one "a/b/c" string.
            return mRootData.FindChild(string.Join("/", key).Split('/')).GetValue<T>();
        }

        /// <summary>
        /// Uses the same path handling as GetValue. Value is replaced with the object exactly as
        /// given, without comparing its type to the default's, and nothing reaches disk until a
        /// Save method runs.
        /// </summary>
        public static void SetValue(object value, params string[] key) {
            mRootData.FindChild(string.Join("/", key).Split('/')).Value = value;
        }

        /// <summary>
        /// Unlike GetValue, the keys go straight to FindChild, so "a/b" is looked up as one key.
        /// The node itself is returned, or whatever FindChild gives for a missing path.
        /// </summary>
        public static IDataNode GetSettingData(params string[] key) {
            return mRootData.FindChild(key);
        }

        /// <summary>
        /// Walks the defaults, not the file. For each target child whose key exists in source, the
        /// value is copied and the walk recurses into both. Keys found only in the file are ignored
        /// and vanish on the next save. Example: a file holding battleParam/KillScore = 200 and an
        /// extra key Foo sets KillScore to 200 and discards Foo.
        /// </summary>
        private static void CopySettingData(ConfigurationData target,ConfigurationData source) 
        {
            for(var i = 0;i< target.Children.Count;++i) 
            {
                var data = target.Children[i];
                var localData = source.FindChild(data.Key);
                if(localData != null) 
                {
                    data.Value = localData.Value;
                    CopySettingData(data, localData);
                }
            }
        }

        #region 相关数据获取接口
        /// <summary>
        /// 获取用于发送的配置文件字符串
        /// </summary>
        public static string GetConfigurationTable(ConfigurationType type)
        {
            // Builds one flat string from three groups in fixed order: judge, buff, skill. Each
            // group writes its child count, then for each entry its ID and setting values, with
            // every number followed by a comma. Example for LAB:
            // "5,1002,0,1007,10,1008,0,1009,3000,1010,1500,0,0," gives five judge pairs, then 0
            // buffs and 0 skills.
            StringBuilder sb = new StringBuilder();

            ConfigurationData data;
            // Any value other than the three named types falls back to the single-player branch.
            if(type == ConfigurationType.SinglePlayer)
            {
                data = mRootData.FindChild("SinglePlayerConfigurationData");
            }else if (type == ConfigurationType.MultiPlayer)
            {
                data = mRootData.FindChild("MultiPlayerConfigurationData");
            }else if(type == ConfigurationType.LAB)
            {
                data = mRootData.FindChild("LABConfigurationData");
            }
            else
            {
                data = mRootData.FindChild("SinglePlayerConfigurationData");
            }

            //检查
            ConfigurationData judgeData = data.FindChild("JudgeConfiguration");
            // A missing group is logged and its whole segment is left out, so the string then
            // lacks that group's count as well.
            if (judgeData != null)
            {
                List<ConfigurationData> judgeLists = judgeData.Children;
                sb.Append(judgeLists.Count + ",");
                foreach (ConfigurationData temp in judgeLists)
                {
                    // Each judge entry needs a "value" child; otherwise FindChild returns null and
                    // this line throws.
                    sb.Append(temp.GetValue<int>() + "," + temp.FindChild("value").GetValue<int>() + ",");
                }
            }
            else
            {
                Debug.LogError("ConfigurationManager----->JudgeConfiguration不能为空");
            }

            ConfigurationData buffData = data.FindChild("buffConfiguration");
            if (buffData != null)
            {
                List<ConfigurationData> judgeLists = buffData.Children;
                sb.Append(judgeLists.Count + ",");
                foreach (ConfigurationData temp in judgeLists)
                {
                    // Each buff entry contributes its ID and cd. Skill entries below add buffNum
                    // and buffID, four numbers each.
                    sb.Append(temp.GetValue<int>() + "," + temp.FindChild("cd").GetValue<int>() + ",");
                }
            }
            else
            {
                Debug.LogError("ConfigurationManager----->buffConfiguration不能为空");
            }

            ConfigurationData skillData = data.FindChild("SkillConfiguration");
            if (skillData != null)
            {
                List<ConfigurationData> judgeLists = skillData.Children;
                sb.Append(judgeLists.Count + ",");
                foreach (ConfigurationData temp in judgeLists)
                {
                    sb.Append(temp.GetValue<int>() + "," + temp.FindChild("cd").GetValue<int>() + "," + temp.FindChild("buffNum").GetValue<int>() + "," + temp.FindChild("buffID").GetValue<int>() + ",");
                }
            }
            else
            {
                Debug.LogError("ConfigurationManager----->SkillConfiguration不能为空");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes the number of keys, then the ID and value of each named judge entry in the order
        /// given. Example: SinglePlayer with keys "Gun" and "Time" gives "2,1002,1,1003,180000,".
        /// LAB and any other type use the single-player branch here. Every key must name an
        /// existing judge entry, or temp is null and the lookup throws.
        /// </summary>
        public static string GetConfigurationJudgeTable(ConfigurationType type, params string[] keys)
        {
            ConfigurationData judgeData;
            switch (type)
            {
                case ConfigurationType.SinglePlayer:
                {
                    judgeData = mRootData.FindChild("SinglePlayerConfigurationData", "JudgeConfiguration");
                    break;
                }
                case ConfigurationType.MultiPlayer:
                {
                    judgeData = mRootData.FindChild("MultiPlayerConfigurationData", "JudgeConfiguration");
                    break;
                }
                default:
                {
                    judgeData = mRootData.FindChild("SinglePlayerConfigurationData", "JudgeConfiguration");
                    break;
                }
            }

            string judgeTable;
            judgeTable = keys.Length + ",";
            foreach (string judgeIndex in keys)
            {
                ConfigurationData temp = judgeData.FindChild(judgeIndex);
                judgeTable += temp.GetValue<int>() + "," + temp.FindChild("value").GetValue<int>() + ",";
            }

            return judgeTable;
        }
        #endregion
    }
}
