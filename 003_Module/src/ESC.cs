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

// The server URL list (BRIRERELServerURL) is the one in 001_BRIRERELBaseService/src/BRIRERELServer.cs,
// which the URL manager reads; the copy that stood here is joined into it.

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
