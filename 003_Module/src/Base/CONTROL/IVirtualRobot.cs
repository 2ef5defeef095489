/*
 * Defines how a robot is reached, the camera view and link mode, and the contract a controllable
 * robot implements. IVirtualRobot pairs health, ammunition, role and team state with commands for
 * motion, gimbal, LEDs, infrared fire, buffs and zoom, and it exposes a RobotListener for incoming
 * commands. ConnectMode folds many caller names onto three values, so code should compare mode
 * values rather than names.
 */
using UnityEngine;
using BRIREREL;


namespace Base.CONTROL
{
    /// <summary>
    /// None is 0, Real is 1 and UnReal is 2; every other member is an alias of Real or UnReal, so a
    /// switch can hold only one case label per value, and ToString on an aliased value may return
    /// any of its names.
    /// </summary>
    public enum ConnectMode
    {
        None,
        Real,
        UnReal,   
        // The other names callers give the two modes (as in "IsSimulator ? <simulator> : <robot>").
        CONNECT_GLOBAL_VIRTUAL = UnReal, Comm = UnReal, Controller_Simulator = UnReal,
        D1000 = UnReal, EMulator = UnReal, Emulator = UnReal, LocalSimulator = UnReal,
        MODE_MOCK = UnReal, MQTT = UnReal, Mode_Analog = UnReal, NativeSDK = UnReal,
        RosBridge = UnReal, SIM = UnReal, SIMULATE = UnReal, SIMULATION = UnReal,
        SIMULATOR = UnReal, Simulate = UnReal, Simulation = UnReal, Simulator = UnReal,
        SimulatorHandKeyboard = UnReal, SimulatorRobot = UnReal, TCP = UnReal,
        TCP_CONTROLLER = UnReal, VIRTUAL = UnReal, Virtual = UnReal, WIFI = UnReal,
        kConnectModeSimulator = UnReal,
        APKApp = Real, BLUETOOTH_CONTROLLER = Real, Bluetooth = Real, CONNECT_GLOBAL_NATIVE = Real,
        Client = Real, Controller_Robot = Real, Core = Real, D2000 = Real, DJISDK = Real,
        Debugger = Real, Direct = Real, ERobot = Real, FPV = Real, Feature = Real,
        HandKeyboard = Real, LIVE = Real, MODE_UDP = Real, Mode_WIFI = Real, NORMAL = Real,
        ORC = Real, Product = Real, REAL = Real, REAL_CONTROL = Real, RFCOMM = Real, ROBOT = Real,
        Reality = Real, Regular = Real, Robomaster = Real, Robot = Real, SERIAL = Real,
        Serial = Real, SerialPort = Real, Single = Real, Telnet = Real, UART = Real, UDP = Real,
        USB = Real, USE = Real, Usb = Real, Wirelss = Real, kConnectModePhysical = Real,
    }

    /// <summary>
    /// FPV is 0, TPV 1 and Fix 2; None comes last at 3, so a zero-initialised field reads as FPV,
    /// not None.
    /// </summary>
    public enum CameraMode
    {
        FPV,            // 第一视角
        TPV,            // 第三视角
        Fix,            // 固定视角
        None,           // 错误视角
    }

    public enum LinkMode
    {
        AP,             // AP模式
        SDR,            // 胶狗模式
        Station,        // Station模式
        /// <summary>
        /// Value 3 has no member, so casting 3 to LinkMode yields an unnamed value that matches
        /// none of the named cases.
        /// </summary>
        None = 4,       // 删除的枚举值，兼容下私武
    }

    public interface IVirtualRobot
    {
        bool IsControlSelf { get; set; }

        /// <summary>
        /// The interface keeps HP within no range of its own; any bound against MaxHP is up to the
        /// implementation.
        /// </summary>
        float HP { get; set; }

        float MaxHP { get; set; }

        /// <summary>
        /// 弹药
        /// </summary>
        ushort Bullets { get; set; }

        /// <summary>
        /// 最大弹药
        /// </summary>
        ushort MaxBullets { get; set; }

        /// <summary>
        /// 角色ID
        /// </summary>
        int RoleID { get; set; }

        int TeamNum { get; set; }                          // 队伍数

        /// <summary>
        /// Read-only here, unlike TeamNum, so callers cannot assign the team ID through this
        /// interface.
        /// </summary>
        int TeamID { get; }                                 // 队伍id

        /// <summary>
        /// Get-only; colours are changed through SendRobotColor or SendLEDColor instead.
        /// </summary>
        Color LEDColor { get; }                             // 装甲灯光

        /// <summary>
        /// 发送移动控制命令
        /// </summary>
        void Move(float throttle, float roll, float pitch, float yaw, UnderpanMode underpanMode);

        /// <summary>
        /// 发送停止云台控制命令
        /// </summary>
        void StopGimbal();

        /// <summary>
        /// 云台回中
        /// </summary>
        void ResetGimbal();

        /// <summary>
        /// 停止底盘移动
        /// </summary>
        void StopUnderpan(); 

        /// <summary>
        /// 发送红外命令
        /// </summary>
        void SendInfraredRay(int abilities, int device);

        /// <summary>
        /// 被红外枪击中
        /// </summary>
        void InfraredRayTrigger(int abilities, int device);

        /// <summary>
        /// 发送Buff
        /// </summary>
        void SendBuffActive(int senderID, int abilities);

        /// <summary>
        /// 发送垂直拉伸比
        /// </summary>
        void SendCameraDigitalZoom(long zoom, bool isSmooth);

        /// <summary>
        /// 击中
        /// </summary>
        void Fire(int value);

        /// <summary>
        /// 击中模拟
        /// </summary>
        void ArmorBeHited(int ID, int value, int attackID);

        /// <summary>
        /// 设置机器人颜色（所有LED）
        /// </summary>
        void SendRobotColor(Color color);

        /// <summary>
        /// 设置某个LED的颜色或呼吸
        /// </summary>
        void SendLEDColor(BRIREREL.BRIRERELArmorLED deviceID, ushort time, Color color);

        // 关LED灯
        void SendLEDClose(BRIREREL.BRIRERELArmorLED deviceID);

        // 恢复LED灯
        void SendLEDReset();

        // 训练开始（用于初始化各个装甲板的颜色及配置）
        void BattleBegin(int teamCount, int playerID);

        /// <summary>
        /// Get-only, so callers cannot replace the listener through this interface.
        /// </summary>
        RobotListener Listener { get; }       // 机器人指令监听
    }
}
