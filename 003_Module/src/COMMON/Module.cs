/*
 * Identifiers for app modules, analytics statistic kinds and prompt styles. ModuleType numbers
 * utility modules implicitly from MT_Logo at 0 to MT_Notification at 33, then jumps to 100 for the
 * play modes, leaving 34 to 99 free for new utility modules.
 */
namespace COMMON
{
    public enum ModuleType
    {
        /// <summary>
        /// Numbering is implicit, so inserting a member before MT_Notification shifts it and every
        /// later utility module up by one.
        /// </summary>
        MT_Logo = 0,
        MT_Menu,                           // 菜单
        MT_Loading,                        // 加载界面
        MT_InfoShow,                       // 信息提示
        MT_Setting,                        // 设置
        MT_Waitting,                       // 等待
        MT_RMConnection,                   // 对轮服务
        MT_LoginAndRegister,               // DJI登录注册管理器
        MT_Account,                        // 账户管理
        MT_Drama,                          // 隐藏彩蛋
        MT_MessageCenter,                  // 消息中心
        MT_Toast,                          // Toast
        MT_MediaLibrary,                   // 媒体库
        MT_DeviceActivation,               // 设备激活
        MT_FirmwareUpgrade,                // 固件升级
        MT_FPVTool,                        // FPVTool
        MT_GamePadStatus,                  // 遥控器状态
        MT_MotorAddress,                   // 电机逐个添加
        MT_FeedBack,                       // 反馈中心
        MT_ArmorAddress,                   // 赛马装甲板连接
        MT_Guidance,                       // 引导
        MT_GimbalChassisCalibrate,         // 云台底盘校准
        MT_Bulletin,                       // 公告
        MT_Tutorial,                       // 教程
        MT_Support,                        // 售后
        MT_Questionnaire,                  // 机器人评价调查问卷
        MT_ServoAddress,                   // 舵机逐个添加
        MT_TOFAddress,                     // 深度传感器添加
        MT_SensorAdapterAddress,           // 拓展模组ID配置
        MT_RoboticArmInstall,              // 机械臂套机
        MT_GripperInstall,                 // 机械爪套机
        MT_RoboticArmUnInstall,            // 机械臂拆机
        MT_RoboticArmCalibrate,            // 机械臂重新定位
        /// <summary>
        /// Value 33, the last implicit utility value; new utility modules go after it so that
        /// earlier values keep their numbers.
        /// </summary>
        MT_Notification,                   // 本地公告通知页

        /// <summary>
        /// The explicit 100 makes MT_Battle 101 and MT_LAB 102, however many utility modules come
        /// before.
        /// </summary>
        MT_SinglePlayer = 100,             // 单人体验
        MT_Battle,                         // 对战模式
        MT_LAB,                            // 实验室
    }

    /// <summary>
    /// Statistic kinds are implicit, from GuidanceStep at 0 to AudioRecordClickGuide at 23, so
    /// inserting one renumbers everything after it.
    /// </summary>
    public enum StatisticType
    {
        GuidanceStep,                      //新手引导步骤
        EnterSinglePlayer,                 //进入单人运动
        SinglePlayerNotConnected,          //未连接进入单人运动
        SinglePlayerConnected,             //连接机器人进入单人运动
        SingleMoveAndControl,              //进入单人运动的移动与云台
        SingleShootInfrared,               //进入单人运动的红外枪
        SingleShootWaterGun,               //进入单人运动的水弹枪
        SingleTracking,                    //进入单人运动的机器人追踪挑战
        SingleCustomSkill,                 //进入单人运动的自定义剑技能挑战
        SingleRoboticArmControl,           //进入单人运动的机械爪控制
        SingleChallengeShootGuide,          //进入单人运动的射击挑战引导
        SingleChallengeRaceGuide,           //进入单人运动的竞速挑战引导
        BattleRaceGuide,                    //进入战斗竞速关卡引导
        BattleArenaGuide,                   //进入战斗竞技场关卡引导
        BattleTeamGuide,                    //进入战斗团队乱战关卡引导
        GamePadConnect,                    //连接Gamepad
        EnterBattle,                       //进入战斗
        EnterLab,                          //进入实验室
        EnterMenuPatch,                    //进入菜单贴片
        PrivacyRequest,                    //隐私协议
        ResetNoviceGuide,                  //重置新手教程
        ResetNoviceProgram,                //重置新手程序
        AudioRecordLongPressGuide,          //语音播报长按引导
        AudioRecordClickGuide,              //语音播报点击引导
    }

    /// <summary>
    /// Normal is 0 and so is the default for an unset field; Select is 1 and MultiSelect is 2.
    /// </summary>
    public enum PromptType
    {
        Normal,                             //只有提示消息
        Select,
        MultiSelect,
    }
}
