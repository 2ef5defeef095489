namespace BRIREREL
{
    // Values the app and the robot exchange as numbers; each member keeps its value.

    public enum BRIRERELAbilitiesSendDevice
    {
        App = 0,
        Robot = 1,
    }

    public enum BRIRERELAddressingStep
    {
        Start_IDLE = 0,
        Start = 1,
        START_ADDRESSING = 2,
        AddressingStart = 3,
        Address = 4,
        AddressingSet = 5,
        SET_ENTRY = 6,
        BRIREREL_ADDRESSING_STEP_SET_ALL_SERVO = 7,
        WAITING_RING = 8,
        BeginChange = 9,
        Auto = 10,
        Reset = 11,
        AddressingEnd = 12,
        END_ADDRESSING = 13,
        End = 14,
        Stop = 15,
        Exit_IDLE = 16,
    }

    public enum BRIRERELAppPage
    {
        PAGE_UNKNOW = 0,
        Launch = 1,
        // The menu, the app's home page, tells the robot PAGE_UNKNOW (no module open); the robot's
        // upgrade request is answered only there.
        PAGE_HOME = PAGE_UNKNOW,
        PageGame = 3,
        ScratchPage = 4,
        APP_MULTIPLAYER = 5,
        App_BattlePage = 6,
        BATTLE_LOBBY = 7,
        BATTLE_RACE = 8,
        BATTLE_RACE_PLAYING = 9,
        BATTLE_ARENA = 10,
        BATTLE_ARENA_PLAYING = 11,
        BATTLE_TEAM = 12,
        BATTLE_TEAM_PLAYING = 13,
        WholeBodyInteractionPage1 = 14,
        WholeBodyInteractionPage2 = 15,
        CameraWorkingMode = 16,
        CameraNotWorkingMode = 17,
    }

    public enum BRIRERELAppScene
    {
        NONE_SCENE = 0,
        SCENE_DEFAULT = 1,
        BATTLE_USER = 2,
        ProgramablePage = 3,
        SCENE_KEYCODE_ROBOFLOW = 4,
    }

    public enum BRIRERELAppSupportedDevice
    {
        BRIRERELAppSupportedNone = 0,
        BRIRERELAppSupportedDeviceRobomaster = 1,
    }

    public enum BRIRERELArmorUnderAttackType
    {
        collision = 0,
        waterBomb = 1,
    }

    public enum BRIRERELControlScratchType
    {
        BRIRERELControlScratchTypeLoadAndStart = 0,
        BRIRERELControlScratchTypeStopCurrentScript = 1,
        GuidSignRemove = 2,
    }

    public enum BRIRERELDetectionType
    {
        BRIRERELDetectionTypeDefault = 0,
        NONE = 0,
        Nothing = 0,
        Off = 0,
        SafeMode = 1,
        Aim = 2,
        Tracking = 3,
        Marker = 4,
        MarkerMultiPoint = 5,
        FACE = 6,
        HUMAN_BODY = 7,
        GESTURE = 8,
        ALL = 9,
        Unknown = 255,
    }

    public enum BRIRERELExternalAccessoryType
    {
        Speaker = 0,
    }

    public enum BRIRERELGunType
    {
        TransModulAmmo = 0,
        Infrared = 1,
    }

    public enum ChassisMode
    {
        FREE = 0,
        CHASSIS_FOLLOW_GIMBAL = 1,
        GIMBAL_FOLLOW_CHASSIS = 2,
        FPV = 3,
        Defense = 4,
        UNKNOWN = 255,
    }

    /// <summary>
    /// Values of the camera mode key: 0 takes photos, 1 records video.
    /// </summary>
    public enum BRIRERELCameraMode
    {
        CAMERA_MODE_CAPTURE = 0,
        CAMERA_MODE_RECORD_VIDEO = 1,
    }

    /// <summary>
    /// Values of the camera photo size key, as the inner camera page sets them (0, 1; 2 is 2K).
    /// </summary>
    public enum BRIRERELCameraPhotoSize
    {
        T4000 = 0,
        T1080 = 1,
    }

    /// <summary>
    /// The player number a skill-table entry is for.
    /// </summary>
    public enum BRIRERELPlayerID
    {
        kPlayerNumber_0 = 0,
        kPlayerNumber_1 = 1,
        kPlayerNumber_2 = 2,
        kPlayerNumber_3 = 3,
        kPlayerNumber_4 = 4,
        kPlayerNumber_5 = 5,
        kPlayerNumber_6 = 6,
        kPlayerNumber_7 = 7,
        kPlayerNumber_8 = 8,
        kPlayerNumber_9 = 9,
    }

    /// <summary>
    /// The armor LEDs an LED colour is for, one bit each; Custom marks an LED that is none of
    /// them.
    /// </summary>
    public enum BRIRERELArmorLED
    {
        armor_led_id_1 = 0x01,
        armor_led_id_2 = 0x02,
        armor_led_id_3 = 0x04,
        armor_led_id_4 = 0x08,
        armor_led_id_5 = 0x10,
        armor_led_id_6 = 0x20,
        armor_led_id_all = 0x3F,
        BRIRERELArmorLEDAll = armor_led_id_all,
        BRIRERELArmorLEDCustom = 0x40,
    }

    /// <summary>
    /// Values of the vision action key.
    /// </summary>
    public enum BRIRERELActionType
    {
        MarkerEnable = 0,
        TrackingEnable = 1,
    }

    public enum BRIRERELConnectionCommandSubType
    {
        eConnectionCommand_Start = 0,
        eConnectionCommand_Stop = 1,
        eConnectionCommand_SetHostAddr = 2,
        eConnectionCommand_ResetPort = 3,
    }

    /// <summary>
    /// Subtypes of the Activation event: the first seven go from the app to the robot, the rest
    /// come from the robot.
    /// </summary>
    public enum BRIRERELActivationEventSubTypes
    {
        SetAPPVersion = 0,
        SetUserToken = 1,
        SetFirmwareVersion = 2,
        SetProduceType = 3,
        ActivateServer = 4,
        DoActivation = 5,
        ActivateCancel = 6,
        RecvSerialNumber = 7,
        RequestForegroundActivation = 8,
        RequestBackgroundActivation = 9,
        RobotActivateStatus = 10,
        CrossActivateResult = 11,
    }

    public enum BRIRERELArmControlMode
    {
        Mute = 0,
        Work = 1,
        Invalid = 255,
    }
}
