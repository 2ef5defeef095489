using BRIREREL;
using LOGIC;
using UnityEngine;

/// <summary>
/// FPV is 0, so an uninitialised ControlMode reads as FPV.
/// </summary>
public enum ControlMode
{
    FPV,
    SDK,
}

// <summary>
// 服务器URL列表
// </summary>
public enum BRIRERELServerURL
{
    /// <summary>
    /// Values are implicit, starting at 0 in declaration order. Inserting a member shifts the
    /// number of every member after it, which matters if these values are stored or compared as
    /// integers.
    /// </summary>
    RobotActivation,            // 车载激活服务
    GamePadActivation,          // 遥控器激活服务
    ActivationTermOfUse,        // 激活用户协议
    CountryCode,                // 服务器地域ID
    FirmwareAddress,            // 固件升级服务
    UserCenterLogin,            // 账号登录
    UserCenterLoginByPhone,     // 使用手机号登录
    UserCenterLoginByEmail,     // 使用邮箱登录
    UserCenterLogout,           // 账户退出登录
    UserCenterRegisterByPhone,          // 使用手机号注册
    UserCenterRegisterByEmail,          // 使用邮箱注册
    UserCenterResetPasswordByPhone,     // 手机号找回密码
    UserCenterResetPasswordByEmail,     // 邮箱找回密码
    UserCenterCheckWeakPassword,        // 检查弱密码
    UserCenterGetVerifyCode,            // 获取验证码信息
    UserCenterSendVerifyCode,           // 发送验证码
    UserCenterSendRandomCode,           // 发送随机密钥 token
    UserCenterValidateToken,            // 验证token
    UserCenterGetUserInfo,              // 获取用户信息
    UserCenterUpdateUserInfo,           // 更新用户信息
    UserCenterTermOfUse,                // 用户协议
    UserCenterPrivacyPolicy,            // 隐私协议
    CloudeControl,              // 云台接口信息
    RoboAcademyVideoCourses,        // 教程 视频
    RoboAcademyVideoCourses_EDU,    // 教程 视频
    RoboAcademyBlockGuide,          // 教程 图文
    RoboAcademyBlockGuide_EDU,      // 教程 图文
    RoboAcademyPythonAPIDoc,        // 教程 Python API
    AfterSaleProductSupport,        // 售后服务 产品说明书URL
    AfterSaleProductSupport_EDU,    // 售后服务 产品说明书URL
    AfterSaleFixSupport,            // 售后服务 产品服务简介
    AfterSaleFixSupport_EDU,        // 售后服务 产品服务简介
    AfterSaleInstruction,           // 售后服务 产品维修保养手册
    AfterSaleInstruction_EDU,       // 售后服务 产品维修保养手册
    AfterSaleMarkerDownload,        // 售后服务 靶纸下载URL
    AfterSaleMarkerDownload_EDU,    // 售后服务 靶纸下载URL
    AfterSaleOnlineService,         // 售后服务 在线客服页面URL
    AfterSaleOnlineService_EDU,     // 售后服务 在线客服页面URL
    AfterSaleTeachingVideos,        // 售后服务 教程视频页面URL
    AfterSaleTeachingVideos_EDU,    // 售后服务 教程视频页面URL
    AfterSaleForum,                 // 售后服务 论坛页面URL
    AfterSaleForum_EDU,             // 售后服务 论坛页面URL
    Questionnaire,                  // 调查问卷
    BRIRERELServiceUserUpdateScore,      // 上传成绩
    BRIRERELServiceUserGetScore,         // 获取分数
    BRIRERELServiceUserGetRank,          // 获取排名
    BRIRERELServiceUserGetTopRank,       // 获取最高排名
    BRIRERELServiceUserDeleteScore,      // 删除分数
}

// <summary>
// 云台相关枚举定义
// </summary>
public enum UnderpanMode
{
    /// <summary>
    /// UnderpanModeNone is declared last, so it is 5. default(UnderpanMode) is YawFollow, not None.
    /// </summary>
    UnderpanModeYawFollow,
    UnderpanModeTank,
    UnderpanModeFPV,
    UnderpanModeAngularVelocity,
    UnderpanModeWayPoint,
    UnderpanModeNone,
}
/// <summary>
/// No unit is stated for these angles. A default struct has all three set to zero.
/// </summary>
public struct GimbalAttitude
{
    public float Pitch;
    public float Yaw;
    public float YawOpposite;
}

// <summary>
// 控制相关的参数类型
// </summary>
public enum NumType
{
    /// <summary>
    /// FLOAT is 0 and is the default.
    /// </summary>
    FLOAT,
    INT,
    PERCENT,
}


/// <summary>
/// 机器人受伤状态
/// </summary>
public enum RobotState
{
    /// <summary>
    /// Dead is 0, so a zero-initialised RobotState reads as Dead.
    /// </summary>
    Dead,                       // 完全失血
    Revive,                     // 失血->满血，无敌恢复
    ReviveWithWudi,             // 从死亡状态满血恢复，恢复无敌
    BadInjured,                 // 严重受伤(进入闪烁进度)
}

public enum ChallengerEvent
{
    /// <summary>
    /// Only member, value 0.
    /// </summary>
    ChallengerEventID_Target,   // 数据推送
}
