/*
 * Defines the ConfigurationType enum that ConfigurationManager uses to pick a settings branch, and
 * two static classes of mutable global values. GlobeValue holds app-wide flags, counters, two
 * colour tables, and display and rule settings. GlobeTestValue holds switches and values for test
 * and lab features. All fields are public, static and writable, so any code can read or change
 * them without synchronization, and the values here are only their starting state.
 */
using UnityEngine;
using LOGIC;

namespace COMMON
{
    /// <summary>
    /// The numeric values matter when ints are cast to this type: SinglePlayer is fixed at 0, so
    /// MultiPlayer is 1 and LAB is 2. GetConfigurationTable maps each value to its own branch,
    /// while GetConfigurationJudgeTable maps LAB to the single-player branch.
    /// </summary>
    public enum ConfigurationType
    {
        SinglePlayer = 0,
        MultiPlayer,
        LAB,
    }

    /// <summary>
    /// CommonRobotColors has 11 entries. Colours built from three components get an alpha of 1, and
    /// the last entry is fully transparent black. CommonPlayerUIColors has 8 entries. The
    /// documented range of 1 to 11 for DefaultScrollSensitivity is not enforced here.
    /// </summary>
    public static class GlobeValue
    {
        /// <summary>
        /// 版本比较号（-1：当前版本比服务器旧，0：当前版本与服务器一致，1：当前版本和服务器不一致，需要从服务器同步数据）
        /// </summary>
        public static int VersionComparison = 0;

        /// <summary>
        /// 是否已经连上车(记录第一次使用蓝牙连接成功，使用多小车模式时不会重置)
        /// </summary>
        public static bool IsConnectRobot = false;

        /// <summary>
        /// 是否已经连上车(记录连接蓝牙成功次数，如果是初赛使用多小车模式，连接第二台小车时重置为false)
        /// </summary>
        public static int ConnectRobotCount = 0;


        /// <summary>
        /// 是否进入模拟器模式(true为模拟器)
        /// </summary>
        public static bool IsSimulator = false;

        /// <summary>
        /// 是否正在能装机
        /// </summary>
        public static bool IsDeviceActivating = false;
        /// <summary>
        /// 是否正在IP地址
        /// </summary>
        public static bool IsMotorAddressing = false;

        /// <summary>
        /// 是否正在添加引导状态
        /// </summary>
        public static bool IsInGuidanceState = false;

        /// <summary>
        /// 是否正在升级中
        /// </summary>
        public static bool IsInUpgrading = false;

        /// <summary>
        /// 通用机器人颜色列表
        /// </summary>
        public static Color[] CommonRobotColors =
        {
            new Color(0xc8 / 255.0f , 0x00 , 0x00) ,
            new Color(0x00 , 0xee / 255.0f , 0x8b / 255.0f),
            new Color(0xff / 255.0f , 0x1e / 255.0f , 0x00 ) ,
            new Color(0x28 / 255.0f , 0x8c / 255.0f , 0x00 ),
            new Color(0x00 , 0x00 , 0xff / 255.0f) ,
            new Color(0xbe / 255.0f , 0x00 , 0xff / 255.0f),
            new Color(0xff / 255.0f , 0x5f / 255.0f, 0x00),
            new Color(0xff / 255.0f, 0x0f / 255.0f, 0x50 / 255.0f),
            new Color(0x14/255.0f, 0x93/255.0f, 0xf3/255.0f, 1),
            new Color(0xf1/255.0f, 0x34/255.0f, 0x02/255.0f, 1),
            new Color(0, 0, 0, 0)
        };

        /// <summary>
        /// 通用玩家界面颜色列表
        /// </summary>
        public static Color[] CommonPlayerUIColors =
        {
            new Color(0xff / 255.0f , 0x01 / 255.0f , 0x00) ,
            new Color(0x14 / 255.0f , 0xff / 255.0f , 0xf7 / 255.0f),
            new Color(0xff / 255.0f , 0x7e / 255.0f , 0x00 ) ,
            new Color(0x26 / 255.0f , 0xe2 / 255.0f , 0x56 / 255.0f ),
            new Color(0x00 / 255.0f , 0x55 / 255.0f , 0xff / 255.0f) ,
            new Color(0xbe / 255.0f , 0x3c / 255.0f , 0xff / 255.0f),
            new Color(0xff / 255.0f , 0xdc / 255.0f, 0x00 / 255.0f),
            new Color(0xff / 255.0f , 0x25 / 255.0f, 0x78 / 255.0f)
        };

        /// <summary>
        /// 刘海屏高度
        /// </summary>
        public static int NotchHeight = 0;

        /// <summary>
        /// 游戏规则版本号
        /// </summary>
        public static int BattleVersion = 1;

        /// <summary>
        /// 设置 -- 默认滚动灵敏度 (1～11)
        /// </summary>
        public static int DefaultScrollSensitivity = 6;
    }

    /// <summary>
    /// 配置测试参数
    /// </summary>
    public static class GlobeTestValue
    {
        /// <summary>
        /// 升级 -- 是否升级至初等机
        /// </summary>
        public static bool isUpgrade00Test = false;
        /// <summary>
        /// 升级 -- 是否升级至低电量限制版 true
        /// </summary>
        public static bool isUpgradeLowBatteryLimitTest = false;
        /// <summary>
        /// 实验室 -- 是否调为测试服务器
        /// </summary>
        public static bool isLabServerTest = false;
        /// <summary>
        /// 实验室 -- 是否调为多语言界面
        /// </summary>
        public static bool isLabI18nTest = false;
        /// <summary>
        /// 实验室 -- 是否调出包含测试页面的工具展示栏
        /// </summary>
        public static bool isLabToolTest = false;
        /// <summary>
        /// 设置 -- 已驾驶里程数
        /// </summary>
        public static long SettingPageTestMileage = 0;
        /// <summary>
        /// 设置 -- 已驾驶时长
        /// </summary>
        public static long SettingPageTestDrivingTime = 0;
        /// <summary>
        /// 实验室自定义链接
        /// </summary>
        public static string LabCustomUrlCode = "https://www.vendor.example";
        /// <summary>
        /// Starts with the same value as LabCustomUrlCode, but each field can be changed
        /// independently at runtime.
        /// </summary>
        public static string LabCustomUrlCourse = "https://www.vendor.example";
    }
}
