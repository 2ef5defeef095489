using System;

namespace BRIREREL
{
    // ReSharper disable InconsistentNaming

    public enum DJILEDControlMode
    {
        /// <summary>
        /// Modes are sent to the robot as numbers, so keep each value fixed.
        /// </summary>
        Normal = 0,
        Dead = 1,
        AttackByWaterBullet = 2,
        AttackByInfread = 3,
        AttackByHand = 4,
        SendInfread = 5,
        ArmorSetting = 6,
        Dynamic = 7,
        DJILEDControlMode_Both = 8
    }

    public enum DJILEDFlashMode
    {
        AlwaysOff = 0,
        AlwaysOn = 1,
        Breath = 2,
        Flash = 3,
        DJILEDFlashMode_Off = AlwaysOff,
        DJILEDFlashMode_ON = AlwaysOn,
        DJILEDFlashMode_Marquee = 4
    }

    public enum DJILEDLightEffect
    {
        /// <summary>
        /// Effect codes are sparse; keep the listed numbers rather than renumbering.
        /// </summary>
        EGameStart = 102,
        EReviver = 106,
        ESetHP = 114,
        ESendInfread = 115,
        EDead = 116,
        EWarning1 = 117,
        EEnergy = 118,
        EByAttack = 119,
        EAutoMode = 120,
        EBaseStationSetHP = 121
    }

    public enum BRIRERELLocalAblumKeys
    {
        Path = 0,
        ThumbnailPath = 1,
        StartRecording = 2,
        StopRecording = 3,
        StartTakePhoto = 4,
        LoadOriginal = 5,
        FileUpdates = 6,
        RecordTime = 7,
        FetchThumbnailSuceed = 8,
        FetchOriginPhotoSucceed = 9,
        FetchOriginPhotoFailed = 10,
        CreateThumbnail = 11
    }

    public enum BRIRERELNativeFunctionKeys
    {
        /// <summary>
        /// Each key is a function index understood by the native layer; append new entries and
        /// never reuse a number.
        /// </summary>
        WiFiSSID = 0,
        WiFiBSSID = 1,
        PlaySystemSound = 2,
        BuildVersion = 3,
        CountryCodeFromSIM = 4,
        IsSurports5G = 5,
        ShareFile = 6,
        SaveToLocalAlbum = 7,
        APPStatus = 8,
        UserAgent = 9,
        OpenSettingsView = 10,
        EnableAccelerometerInfoPush = 11,
        AcceleromaterInfoPush = 12,
        MemoryAllocError = 13,
        RefreshWiFiList = 14,
        GetWiFiList = 15,
        WLANWiFiSelection = 16,
        EthernetConnectivity = 17,
        EnableLog = 18,
        NotchHeight = 19,
        GetBrightness = 20,
        SetBrightness = 21,
        ShowWindow = 22,
        HideWindow = 23,
        ShowOpenFileDialog = 24,
        ShowSaveFileDialog = 25,
        GetLocationServiceEnabled = 26,
        GetMicroPhoneEnabled = 27,
        RequestMicroPhonePermission = 28,
        RequestLocationPermission = 29,
        ListenUserTakeScreenshot = 30,
        OpenAppSettingsView = 31
    }

    public enum BRIRERELParamValueType
    {
        String = 0,
        Number = 1,
        Struct = 2,
        Other = 3
    }

    public enum BRIRERELPlaySoundMode
    {
        Stop = 0,
        Interrupt = 1,
        Fuse = 2,
        Ignore = 3,
        // The names the voice-message panel gives these: a play from its list, and the stop.
        ListMode = Interrupt,
        SingleMode = Stop
    }

    public enum BRIRERELProductCategory
    {
        Unknown = 0,
        Aircraft = 1,
        Handheld = 2,
        Education = 3,
        Agriculture = 4,
        // A product the person picked, not one a robot reported.
        Custom = 5
    }

    public enum BRIRERELProductType
    {
        Unknown = 0,
        RoboMaster_S1 = 1,
        RoboMaster_S1_EDU = 2,
        // Other names the app's parts give these two, and a product of its own.
        RMEDU = RoboMaster_S1_EDU,
        BRIRERELProductType_Game1 = RoboMaster_S1,
        BRIRERELProductType_Game4 = RoboMaster_S1_EDU,
        Air3S = 3,
        // Products of their own that the camera control tells apart.
        Brirerel_KanKanAdmiral = 4,
        Brirerel_KanKanUmbriel = 5,
        Brirerel_KanKanAdolf = 6,
        // The robot with the arm and gripper, as the product picker and the images name it.
        EP = RoboMaster_S1_EDU,
        Robomaster_EP = RoboMaster_S1_EDU,
        Robomaster_S1 = RoboMaster_S1
    }

    public enum BRIRERELRmEnableFunctionType
    {
        /// <summary>
        /// Numbering starts at 2, so zero is not a valid function type.
        /// </summary>
        Blooded = 2,
        MovementControl = 3,
        GunControl = 4,
        OffControlFunction = 5,
        ConnectStatusToApp = 6,
        RmFunctionTypeUAV2HostDetection = 7
    }

    public enum BRIRERELRobotDeviceType
    {
        /// <summary>
        /// Device identifiers are sparse and grouped; numbered sets such as ESC0 to ESC3, TOF1 to
        /// TOF4 and the armor plates run consecutively.
        /// </summary>
        ImageTransmission = 256,
        Camera = 260,
        Chassis = 768,
        Battery = 778,
        ESC0 = 788,
        ESC1 = 789,
        ESC2 = 790,
        ESC3 = 791,
        Servo1 = 792,
        Servo2 = 793,
        Servo3 = 794,
        Servo4 = 795,
        Arm = 798,
        Claw = 799,
        Gimbal = 1024,
        TOF1 = 4609,
        TOF2 = 4610,
        TOF3 = 4611,
        TOF4 = 4612,
        SensorAdapter1 = 5633,
        SensorAdapter2 = 5634,
        SensorAdapter3 = 5635,
        SensorAdapter4 = 5636,
        SensorAdapter5 = 5637,
        SensorAdapter6 = 5638,
        WaterGun = 5888,
        InfraredGun = 5889,
        BackArmor = 6145,
        FrontArmor = 6146,
        LeftArmor = 6147,
        RightArmor = 6148,
        LeftHeadArmor = 6149,
        RightHeadArmor = 6150,
        // Devices the app's parts name that have no id above: ids of their own (0x2000 on), each
        // once, since the controller keeps one entry per value.
        ESC = 8192,
        Gripper = 8193,
        LEDStrip = 8194,
        AI = 8195,
        RMVision1 = 8196,
        RMVision2 = 8197,
        Beast = 8198,
        BeastMotor = 8199,
        Firmware = 8200,
        MOBILEAPP = 8201,
        GIMBAL_SMART_CONTROL = 1025,
        // The indexes of the robot's working-device list (SystemWorkingDevices), as the app's
        // controller reads them: ids of their own, each once, since the controller keeps one
        // entry per value.
        BRIREREL_System_ID_AllDevice = 65535,
        BRIREREL_System_ID_MainControllerIndex = 8448,
        BRIREREL_System_ID_GimbalIndex = 8449,
        BRIREREL_System_ID_MainGimbalIndex = 8450,
        BRIREREL_System_ID_ArmorIndex = 8451,
        BRIREREL_System_ID_MainArmorIndex = 8452,
        BRIREREL_System_ID_TofIndex = 8453,
        BRIREREL_System_ID_RoboticArmMainGimbalIndex = 8454,
        BRIREREL_System_ID_RMCMainIndex = 8455,
        BRIREREL_System_ID_RMCServoIndex = 8456,
        BRIREREL_System_ID_RoboticArmGimbalServoIndex = 8457,
        BRIREREL_System_ID_RoboticArmServoIndex = 8458,
        BRIREREL_System_ID_RoboticArmTofIndex = 8459,
        BRIREREL_System_ID_SensorAdapterMainIndex = 8460,
        BRIREREL_System_ID_SensorAdapterAirMachineIndex = 8461,
        BRIREREL_System_ID_SensorAdapterHumidityIndex = 8462,
        BRIREREL_System_ID_SensorAdapterTempIndex = 8463,
        BRIREREL_System_ID_SensorAdapterUVIndex = 8464,
        BRIREREL_System_ID_SensorAdapterLightIndex = 8465
    }

    public enum DJISDRBandwidth
    {
        /// <summary>
        /// The 20 MHz setting is zero, so a default value selects it.
        /// </summary>
        Bandwidth20M = 0,
        Bandwidth10M = 1
    }

    public enum DJISDRChannelSelectionMode
    {
        Manual = 0,
        Auto = 1
    }

    public enum DJISDRFreqBand
    {
        /// <summary>
        /// Dual band is zero, so an unset value means dual band, not unknown.
        /// </summary>
        Freq_Dual = 0,
        Freq_2_4_G = 1,
        Freq_5_8_G = 2,
        Freq_Unknown = 3
    }

    public enum BRIRERELScratExecuteStatusLogLevel
    {
        Info = 0,
        Warning = 1,
        Fatal = 2
    }

    public enum BRIRERELScratchInfoLevel
    {
        None = 0,
        Info = 1,
        Debug = 2,
        Error = 3,
        Fatal = 4
    }

    public enum BRIRERELScratchInfoType
    {
        Debug = 1,
        UserOutput = 2
    }

    public enum BRIRERELScratchResult
    {
        Success = 0,
        Fail = 1,
        Timeout = 2,
        InstallSkillSucceed = 3,
        InstallSkillFailed = 4,
        InstallSkillTimeout = 5,
        UninstallSkillSucceed = 6,
        UninstallSkillFailed = 7,
        UninstallSkillTimeout = 8,
        // The names the upload system gives these, and the upload failures it tells apart.
        SUCCESS = Success,
        APMSUCCESS = InstallSkillSucceed,
        APMFAIL = InstallSkillFailed,
        FTPAIL = 9,
        MD5FAIL = 10,
        APPFAIL = 11
    }

    public enum BRIRERELScratchState
    {
        // The names the LAB pages give these states, and the two states only they tell apart.
        Complete = Idle, COMMAND_IDLE = Idle, Stop = Idle, SCRATCHSTATE_STOPPED = Idle,
        Uploading = Downloading, COMMAND_READY = Downloading,
        Running = Executing, COMMAND_UPLOADING = Executing,
        ONLINE_MODULE_EXECUTION = CustomSkillRunning,
        OFFLINE_MODULE_EXECUTION = OfflineSkillRunning,
        Stopping = 6, PRETREATMENT = 7,
        Idle = 0,
        Downloading = 1,
        Executing = 2,
        CustomSkillRunning = 3,
        OfflineSkillRunning = 4,
        Error = 5,
        CCSRUNNING = Executing,
        CCSRUNNING_CUSTOM = CustomSkillRunning,
        CCSFINISHED = Idle
    }

    public enum BRIRERELShareResult
    {
        NoPermission = 0,
        Failed = 1,
        SaveToFile = 2,
        SaveToCameraRoll = 3,
        AirDrop = 4,
        Others = 5
    }

    public enum BRIRERELSkillID
    {
        /// <summary>
        /// Skill identifiers are protocol values, not a contiguous range.
        /// </summary>
        MagneticStorm = 1108,
        ReverseOperation = 1109,
        BulletInvalid = 1117,
        Dazzled = 1119,
        kInvincible = 1101,
        kDamageMultiplied = 1102
    }

    public enum BRIRERELSystemGameEndType
    {
        Lose = 0,
        Win = 1,
        Draw = 2
    }

    public enum BRIRERELSystemSafeMode
    {
        ShootForbidden = 0,
        ShootWithCondition = 1,
        ShootNoRestriction = 2
    }

    public enum DJITOFLED
    {
        TOF1 = 1,
        TOF2 = 2,
        TOF3 = 3,
        TOF4 = 4
    }

    public enum BRIRERELTaskStatus
    {
        /// <summary>
        /// Zero means still running; only Success and Fail are final.
        /// </summary>
        Runing = 0,
        Success = 1,
        Fail = 2,
        BRIRERELTaskStatus_Begin = Runing,
        Cancelled = 3
    }

    public enum BRIRERELTaskType
    {
        ChassisPosition = 1,
        GimbalReset = 2,
        GimbalAngle = 3,
        BRIREREL_TASK_TYPE_POSITION = ChassisPosition,
        MoveAction = ChassisPosition
    }

    public enum BRIRERELVideoKeys
    {
        RenderNextFrame = 0
    }

    public enum BRIRERELVisionColor
    {
        ERed = 1,
        EGreen = 2,
        EBlue = 3
    }

    public enum BRIRERELVisionDebugRectType
    {
        Square = 0,
        Circle = 1,
        Ellipse = 2
    }

    public enum BRIRERELVisionRunningStatus
    {
        Exist = 0,
        Initializing = 1,
        WaitingConfirm = 2,
        Running = 3
    }

    public enum BRIRERELWaterGunFireMode
    {
        Single = 1,
        Multiple = 2,
        Continuous = 3
    }

    /// <summary>
    /// Auto is zero here but one in the radio link channel mode; do not cast between the two enums.
    /// </summary>
    public enum BRIRERELWiFiChannelSelectionMode
    {
        Auto = 0,
        Manual = 1
    }

    public enum BRIRERELWiFiInterfere
    {
        Normal = 0,
        BadEnvironment = 1,
        BadDownLink = 2,
        BadUpLink = 3,
        WeakSignal = 4
    }

    public enum BRIRERELWiFiMode
    {
        /// <summary>
        /// Station is 2; no value 1 is defined.
        /// </summary>
        AP = 0,
        Station = 2
    }

    public enum BRIRERELYawFollowMode
    {
        Follow = 0,
        Free = 1
    }

    public enum DspCodeType
    {
        Scratch = 0,
        Python = 1,
        // The names the LAB pages give these.
        Block = Scratch, BLOCK = Scratch, PythonCode = Python
    }

    public enum GimbalCalibrationStatus
    {
        IDLE = 0,
        IN_PROGRESS = 1,
        /// <summary>
        /// No status is defined for 2, and 65535 marks an unknown state.
        /// </summary>
        FAILED = 3,
        UNKNOWN = 65535
    }

    public enum IMUCalibrationCurrSide
    {
        /// <summary>
        /// Sides are single bits, so they can be combined into a mask of sides already done.
        /// </summary>
        HORIZONTAL = 1,
        FRONT = 2,
        LEFT = 4,
        BACK = 8,
        RIGHT = 16
    }

    public enum IMUCalibrationStatus
    {
        /// <summary>
        /// Status values are sparse protocol codes; FINISH is 81 and FAIL is 255.
        /// </summary>
        WAIT = 0,
        IN_PROGRESS = 3,
        FINISH = 81,
        FAIL = 255
    }

    /// <summary>
    /// Values are bit flags; for example Read plus Write is 3 and all three are 7.
    /// </summary>
    [Flags]
    public enum KeyAccessType
    {
        AccessType_None = 0,
        AccessType_Read = 1,
        AccessType_Write = 2,
        AccessType_Action = 4
    }

    /// <summary>
    /// Values of the camera's video resolution and frame-rate key.
    /// </summary>
    public enum BRIRERELCameraVideoFormat
    {
        VIDEO_RESOLUTION_720_30FPS = 0,
        VIDEO_RESOLUTION_720_60FPS = 1,
    }

    /// <summary>
    /// Values of the camera's anti-flicker key.
    /// </summary>
    public enum BRIRERELCameraAntiFlickerType
    {
    }
}
