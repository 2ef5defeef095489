/*
 * Event IDs shared across the app, grouped into numbered bands: general and robot events from 0,
 * logic events from 1000, UI events from 2000 and effect events from 3000. Every value is
 * explicit, and C# accepts two members with the same value without error, so a new entry must take
 * an unused number in its band, or two events become indistinguishable.
 */
namespace COMMON
{
    public enum CommonEventID
    {
        // ===== 基础事件 ===================================================
        Event_Common = 0,                           // 常规事件起始位
        /// <summary>
        /// This band runs without gaps from 1 to 59, so the next general event takes 60.
        /// </summary>
        Event_Robot = 1,                            // 机器人状态给机器人发数据的回调事件
        Event_GetRobotVideo = 2,                            // 获取Robot视频成功
        Event_SetRobotCameraMode = 3,                            // 切换Robot摄像头
        Event_RobotBeHited = 4,                            // Robot被击中
        Event_RobotFire = 5,                            // Robot开枪
        Event_RobotIsConnect = 6,                            // Robot连接状态改变
        Event_GamePadIsConnect = 7,                            // GamePad连接状态改变
        Event_GetRobotIsConnect = 8,                            // RobotVideo是否连接成功
        Event_SignalQuality = 9,                            // 信号质量
        Event_RobotCameraDigitalZoom = 10,                           // 相机令变焦倍率更改
        Event_RobotInfraredRay = 11,                           // 发射红外线
        Event_RobotTrackingAutoLock = 12,                           // 开启追踪锁定功能
        Event_RobotDigitalZoomFator = 13,                           // 视频模式数码相机倍率更改
        Event_RobotInfraredRayHited = 14,                           // 红外线命中
        Event_RobotInterference = 15,                           // 被干扰
        Event_RobotCustomSkill = 16,                           // 自定义技能
        Event_RobotTrackingRect = 17,                           // 转发机器人追踪目标的坐标
        Event_RobotLaserPosition = 18,                           // 激光位置
        Event_RobotTakePhoto = 19,                           // 获取照片
        Event_RobotVoice = 20,                           // 获取声音
        Event_RobotRecordVideo = 21,                           // 获取视频
        Event_RecordVideoTimeUpdate = 22,                           // 录像时间变更
        Event_FetchThumbnailSuceed = 23,                           // 缩略图加载成功
        Event_RobotClawConnect = 24,                           // 机械爪连接成功
        Event_RobotArmConnect = 25,                           // 机械臂连接成功
        Event_RobotGimbalConnect = 26,                           // 云台连接成功
        Event_RobotWaterGunConnect = 27,                           // 水弹枪连接成功
        Event_RobotDeviceCfg = 28,                           // 设备配置信息:备弹量|单发量|备弹补时(s)|枪枢热量(击/分)

        Event_RobotInfraredRaySkillCD = 29,                           // 红外枪技能发射频率
        Event_RobotOverheatCoolDown = 30,                           // 水弹枪枪枢热降温
        Event_RobotHPChange = 31,                           // 血量变化
        Event_RobotCatchMarker = 32,                           // 机械爪夹子稳定框
        Event_RobotSDCardExist = 33,                        
        Event_RobotSDCardHasError = 34,
        Event_RobotSDCardAvailablePhotoCount = 35,
        Event_RobotSDCardAvailableRecordingTimeInSeconds = 36,
        Event_RobotLockControl = 37,
        Event_RobotEnterFPV = 38,
        Event_RobotLockHP = 39,
        Event_RobotLockGun = 40,
        /// <summary>
        /// GamePad input events fill 41 to 46; a new button placed here would collide with 47, so
        /// it belongs after 59 instead.
        /// </summary>
        Event_GamePadMouseLeftButton = 41,
        Event_GamePadMouseRightButton = 42,
        Event_GamePadC1 = 43,
        Event_GamePadC2 = 44,
        Event_GamePadFire = 45,
        Event_GamePadFn = 46,
        Event_MessageCenterBlackList = 47,
        Event_ResetTutorial = 48,
        Event_PrivicayRequest = 49,
        Event_CheckHasQuestionnaire = 50,
        Event_TryShowQuestionnairePanel = 51,
        Event_CheckFunctionVersionIsVaild = 52,
        Event_PlayRecordAudio = 53,
        Event_StartRecordAudio = 54,
        Event_StopRecordAudio = 55,
        Event_RecordAudio_OpenMsgPanel = 56,
        Event_RoboticArmControlPanel = 57,
        Event_RoboticArmControlMode = 58,
        /// <summary>
        /// Last general event; values 60 to 999 are free.
        /// </summary>
        Event_LoadNotification = 59,
        // ===== 逻辑相关事件 ===============================================
        // (LogicSystem)
        Event_Logic = 1000,                         // 逻辑相关起始位
        /// <summary>
        /// Logic events run from 1001 to 1014 after the 1000 start marker, which is itself a member
        /// value.
        /// </summary>
        Event_Logic_LoginSucess = 1001,                         // 登录成功
        Event_Logic_Logout = 1002,                         // 注销
        Event_Logic_TokenInvalid = 1003,                         // 通过接口获取的token失效
        Event_Logic_Guidance = 1004,                         // 新手引导
        Event_Logic_EnterGuidance = 1005,                         // 开始新手引导
        Event_Logic_FirmwareUpgrade = 1006,                         // 固件升级，N/A
        Event_Logic_VersionComparison = 1007,                         // 固件升级 (比较固件版本)
        Event_Logic_VersionComparisonInfoShow = 1008,                         // 固件升级 (比较固件版本的结果显示)
        Event_Logic_EnterFirmwareUpgrade = 1009,                         // 进入固件升级，N/A
        Event_Logic_EnterMenu = 1010,                         // 进入游戏主菜单
        Event_Logic_EnterModule = 1011,                         // 进入子程序，N/A
        Event_Logic_WebViewHide = 1012,                         // 隐藏本地公告通知，, targ
        Event_Logic_StateEnter = 1013,                         // 状态机进入，N/A
        /// <summary>
        /// Last logic event; values 1015 to 1999 are free.
        /// </summary>
        Event_Logic_ProductTypeChange = 1014,                         // 产品型号发生变化,targ

        // ===== UI相关事件 ===============================================
        // (UIRoot)
        Event_UI = 2000,                    // UI相关起始位
        /// <summary>
        /// UI events run from 2001 to 2013 after the 2000 marker.
        /// </summary>
        Event_UIView_Open = 2001,                    // 打开view
        Event_UIView_Close = 2002,                    // 关闭view，targ
        Event_UIView_Loading = 2003,                    // 测试Loading，可删除
        Event_UIView_InfoShow = 2004,                    // View信息显示事件
        Event_UIView_Toast = 2005,                    // Toast栏，testarg
        Event_UIView_Watting = 2006,                    // 等待事件
        Event_UIView_Drawrect = 2007,                    // 在指定区域绘制矩形，targ
        Event_UIView_Pointrect = 2008,                    // 在指定中绘制一个矩形，无arg
        Event_UIFPVTools_Type = 2009,                    // FPVTools类型
        Event_UIView_MarkerDebugrect = 2010,                    // 靶纸测试模块用Rect，targ
        Event_UIView_DrawMarkerRect = 2011,                    // 靶纸绘制矩形坐标
        Event_UIView_DrawRectFinish = 2012,                    // 靶纸绘制结束
        /// <summary>
        /// Last UI value; the next UI event takes 2014.
        /// </summary>
        Event_UIView_DeviceRequestUpgrade = 2013,

        // ===== 特效相关事件 ===============================================
        // (EffectRoot)
        Event_Effect = 3000,                        // Effect相关起始位
        /// <summary>
        /// Entries from 3002 on share this band's numbering, so any check that treats 3000 to 3999
        /// as effect events also covers them.
        /// </summary>
        Event_Effect_FPVFnuzzy = 3001,                        // Fnuzzy_off_Game_fullVideos_Recording

        EventID_InBackground = 3002,                        // APP 切换到后台/前台
        EventID_WifiSSIDChange = 3003,                        // Wifi名字变化
        Event_ModuleTutorial = 3004,                        // Module Tutorial
        Event_Guidance = 3005,                        // Guidance
        Event_ReticleTypeChange = 3006,                        // Reticle类型切换
        Event_GuidanceStep = 3007,                        // 触发了Guidance的第多少步

        Event_NeedDeviceAction = 3008,                        // 需要做什么操作（放什么、摆什么姿态等）
        Event_Exception = 3009,                             //车载连接状态通知(视频、控制命令超时等)
        /// <summary>
        /// The three analytics events fill 3010 to 3012; 3013 is the next free value in this band.
        /// </summary>
        Event_Analytic = 3010,                             // 数据统计
        Event_AnalyticEventWithDict = 3011,                             // 数据统计自定义事件
        /// <summary>
        /// Highest value in the enum.
        /// </summary>
        Event_AnalyticEventBeginOrEnd = 3012,
    }
}
