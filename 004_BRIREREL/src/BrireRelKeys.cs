/*
 * Declares the key set a caller uses to name one readable, writable or invokable item on the
 * connected robot, such as a camera setting, a chassis command or a firmware version string. Each
 * real key carries a KeyProperty attribute with three facts: a numeric id, the value type its
 * payload uses (void when there is none), and its access flags. The enum's own numeric values run
 * from 0 for BRIRERELKeyNone through 436 for the last key, so BRIRERELKeysCount comes out as 437.
 * After it comes a long block of extra names, each set equal to an existing member. These add
 * names but no new numeric values.
 */
namespace BRIREREL
{
/// <summary>
/// Enum representing various configuration keys used within the robotics management tool.  
/// </summary>
public enum BRIRERELKeys
{
    /// <summary>
    /// Members after this one take implicit sequential values, so the enum's numeric value is
    /// declaration order, not the wire id. Inserting or reordering a member shifts every later
    /// value and BRIRERELKeysCount. New keys therefore belong just before BRIRERELKeysCount if
    /// anything stores or indexes by the enum value.
    /// </summary>
    BRIRERELKeyNone = 0,
    /// <summary>
    /// This is the first real key, with numeric value 1 and id 0x01. It is write-only with a long
    /// payload. The key declared after it, id 0x02 and value 2, is read-only and uses its own
    /// product value type instead of a long. Three of the extra names near the end of the enum also
    /// resolve to value 2.
    /// </summary>
    [KeyProperty(0x01u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELProductTest,
    /// <summary>
    /// The first two keys have ids 0x01 and 0x02, with nothing in the high byte. Every other key
    /// has a non-zero high byte, so these two ids cannot collide with any grouped id further down.
    /// </summary>
    [KeyProperty(0x02u, typeof(BRIRERELProductParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELProductType,

    /// <summary>
    /// In the first run of camera keys, numeric value is 2 plus the low part of the id. For
    /// example, 0x01000001 gives 3 and 0x0100001f gives 33. The relation holds only while nothing
    /// is inserted or removed above this point. Two extra names, Camera_IsConnected among them,
    /// also equal 3.
    /// </summary>
    [KeyProperty(0x01000001u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELCameraConnection,
    [KeyProperty(0x01000002u, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELCameraFirmwareVersion,
    /// <summary>
    /// A payload type of void marks an action that sends no value. Compare the camera switch action
    /// at 0x0100000e, which carries a long. The read-only bool at 0x01000004 (value 6) comes next,
    /// and the TakePhoto name near the end equals that read key, not this action.
    /// </summary>
    [KeyProperty(0x01000003u, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELCameraStartShootPhoto,
    [KeyProperty(0x01000004u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELCameraIsShootingPhoto,
    /// <summary>
    /// The access flags are combined with |, so KeyAccessType works as a bit set and one key can be
    /// both read and written. In this enum, AccessType_Action is never combined with another flag.
    /// Every action key carries that single flag alone.
    /// </summary>
    [KeyProperty(0x01000005u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELCameraPhotoSize,
    /// <summary>
    /// Start (value 8) and stop (value 9) are two separate void actions. The read-only bool at
    /// 0x01000008 (value 10) sits right after them. The RecordingState and RecordVideo names near
    /// the end both equal that value 10 key, not either action.
    /// </summary>
    [KeyProperty(0x01000006u, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELCameraStartRecordVideo,
    [KeyProperty(0x01000007u, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELCameraStopRecordVideo,
    [KeyProperty(0x01000008u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELCameraIsRecording,
    /// <summary>
    /// This is a read-only long with value 11. The extra name BRIRERELCameraRecordingTimeInSeconds
    /// equals it. The SD card key at 0x0100001a (value 28) is a different read-only long, so the
    /// two must not be swapped when you pick a key by name.
    /// </summary>
    [KeyProperty(0x01000009u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELCameraCurrentRecordingTimeInSeconds,
    [KeyProperty(0x0100000au, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELCameraVideoFormat,
    [KeyProperty(0x0100000bu, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELCameraMode,
    /// <summary>
    /// Zoom uses a long payload, not a float, and is both readable and writable. Three extra names
    /// near the end (BATTLE_CAMERA_ZOOM, BRIRERELCameraDigitalZoomLevel and
    /// RobomasterCameraDigitalZoom) all equal this member's value, 14.
    /// </summary>
    [KeyProperty(0x0100000cu, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELCameraDigitalZoomFactor,
    [KeyProperty(0x0100000du, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELCameraAntiFlicker,
    /// <summary>
    /// This action carries a long, unlike the void camera actions around it. The read-only long at
    /// 0x0100000f (value 17) is declared next. BRIRERELCameraAction_KeySwitchCamera equals this
    /// action's value, 16.
    /// </summary>
    [KeyProperty(0x0100000eu, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELCameraSwitch,
    [KeyProperty(0x0100000fu, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraCurrentCameraIndex,
    [KeyProperty(0x01000010u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraHasMainCamera,
    [KeyProperty(0x01000011u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraHasSecondaryCamera,
    /// <summary>
    /// This is a void action with value 20. The read-only bools from 0x01000013 to 0x01000016
    /// (values 21 to 24) follow it, then three read-only longs for space and counts.
    /// BRIRERELCameraSDCardFormat equals the action.
    /// </summary>
    [KeyProperty(0x01000012u, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELCameraFormatSDCard,
    [KeyProperty(0x01000013u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraSDCardIsFormatting,
    [KeyProperty(0x01000014u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraSDCardIsFull,
    [KeyProperty(0x01000015u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraSDCardHasError,
    [KeyProperty(0x01000016u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraSDCardIsInserted,
    [KeyProperty(0x01000017u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraSDCardTotalSpaceInMB,
    [KeyProperty(0x01000018u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraSDCardRemaingSpaceInMB,
    [KeyProperty(0x01000019u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraSDCardAvailablePhotoCount,
    [KeyProperty(0x0100001au, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraSDCardAvailableRecordingTimeInSeconds,
    [KeyProperty(0x0100001bu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELCameraIsTimeSynced,
    /// <summary>
    /// Date is readable and writable and uses its own camera date value type, not a string or long.
    /// The read-only bool at 0x0100001b (value 29) comes right before it.
    /// </summary>
    [KeyProperty(0x0100001cu, typeof(BRIRERELCameraDateParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELCameraDate,
    /// <summary>
    /// This is a write-only float with value 31. It cannot be read back through this key.
    /// BRIRERELCameraRecordBitRate equals it, and VideoTransferSpeed further down is a separate
    /// read-only string key with id 0x0100002D and value 355.
    /// </summary>
    [KeyProperty(0x0100001du, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELCameraVideoTransRate,
    [KeyProperty(0x0100001eu, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELCameraRequestIFrame,
    [KeyProperty(0x0100001fu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELCameraAntiLarsenAlgorithmEnable,

    /// <summary>
    /// The ids from here on have no u suffix. Every id in this enum is below 0x80000000, so as C#
    /// hex literals they keep the same numeric value with or without the suffix. In this first run
    /// of main controller keys, numeric value is 33 plus the low id, so 0x02000001 gives 34.
    /// </summary>
    [KeyProperty(0x02000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELMainControllerConnection,
    [KeyProperty(0x02000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELMainControllerFirmwareVersion,
    [KeyProperty(0x02000003, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELMainControllerLoaderVersion,
    /// <summary>
    /// This action carries a real-control payload and has value 37. It is followed by a key at
    /// 0x02000005 that is readable and writable but typed as long, not bool.
    /// BRIRERELRobomasterSystemChannelsControl near the end equals this action.
    /// </summary>
    [KeyProperty(0x02000004, typeof(BRIRERELRealControlParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELMainControllerVirtualStick,
    [KeyProperty(0x02000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerVirtualStickEnabled,
    /// <summary>
    /// Speed mode, follow mode and car control mode are three write-only longs with values 39 to
    /// 41. They have no read counterpart among these ids. MC_ChassisCarControlMode near the end
    /// equals the third of them.
    /// </summary>
    [KeyProperty(0x02000006, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerChassisSpeedMode,
    [KeyProperty(0x02000007, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerChassisFollowMode,
    [KeyProperty(0x02000008, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerChassisCarControlMode,
    [KeyProperty(0x02000009, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELMainControllerRecordState,
    /// <summary>
    /// The Get and Set keys are separate ids. Get at 0x0a (value 43) is read-only, while Set at
    /// 0x0b (value 44) is readable and writable. The play-record pair at 0x0d and 0x0e repeats the
    /// same split, so reading a setting must go through the Get id.
    /// </summary>
    [KeyProperty(0x0200000a, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELMainControllerGetRecordSetting,
    [KeyProperty(0x0200000b, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELMainControllerSetRecordSetting,
    [KeyProperty(0x0200000c, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELMainControllerPlayRecordAttr,
    [KeyProperty(0x0200000d, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELMainControllerGetPlayRecordSetting,
    [KeyProperty(0x0200000e, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELMainControllerSetPlayRecordSetting,
    /// <summary>
    /// These seven float keys, from 0x0f to 0x15, are readable and writable. Each one has a
    /// config-typed counterpart whose id is 7 higher. For example, forward speed 0x0f pairs with
    /// 0x16, and slope break X 0x15 pairs with 0x1c.
    /// </summary>
    [KeyProperty(0x0200000f, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerMaxSpeedForward,
    [KeyProperty(0x02000010, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerMaxSpeedBackward,
    [KeyProperty(0x02000011, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerMaxSpeedLateral,
    [KeyProperty(0x02000012, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELMainControllerSlopeY,
    [KeyProperty(0x02000013, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELMainControllerSlopeX,
    [KeyProperty(0x02000014, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerSlopeBreakY,
    [KeyProperty(0x02000015, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELMainControllerSlopeBreakX,
    /// <summary>
    /// The config keys from 0x16 to 0x1c keep the same order as the float keys 0x0f to 0x15:
    /// forward, backward, lateral, slope Y, slope X, break Y, break X. Their numeric values run
    /// from 55 to 61.
    /// </summary>
    [KeyProperty(0x02000016, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerMaxSpeedForwardConfig,
    [KeyProperty(0x02000017, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerMaxSpeedBackwardConfig,
    [KeyProperty(0x02000018, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerMaxSpeedLateralConfig,
    [KeyProperty(0x02000019, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerSlopSpeedYConfig,
    [KeyProperty(0x0200001a, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerSlopSpeedXConfig,
    [KeyProperty(0x0200001b, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerSlopBreakYConfig,
    [KeyProperty(0x0200001c, typeof(DJIMCConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerSlopBreakXConfig,
    /// <summary>
    /// Chassis position is an action with its own position payload and value 62. Wheel speed (value
    /// 63) is write-only, with a per-wheel payload. An extra name near the end equals each of them.
    /// </summary>
    [KeyProperty(0x0200001d, typeof(BRIRERELChassisPositionParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELMainControllerChassisPosition,
    [KeyProperty(0x0200001e, typeof(BRIRERELChassisWheelSpeedParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerWheelSpeed,
    /// <summary>
    /// The encoding status (value 64) is read-only and has its own value type. The encode flag at
    /// 0x20 (value 65) is write-only and typed long. Three extra names near the end equal the
    /// status key, and one equals the flag.
    /// </summary>
    [KeyProperty(0x0200001f, typeof(BRIRERELEscEncodingStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterMainControllerEscEncodingStatus,
    [KeyProperty(0x02000020, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterMainControllerEscEncodeFlag,
    /// <summary>
    /// IMU calibration uses a void start action at 0x21 (value 66) and five read-only keys from
    /// 0x22 to 0x26 (values 67 to 71) for state, side, progress, fail code and finish flag. A void
    /// stop action at 0x27 (value 72) follows. BRIRERELRobomasterOpenCalibration and
    /// CloseCalibration equal 66 and 72.
    /// </summary>
    [KeyProperty(0x02000021, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterMainControllerStartIMUCalibration,
    [KeyProperty(0x02000022, typeof(DJIIMUCalibrateStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterMainControllerIMUCalibrationState,
    [KeyProperty(0x02000023, typeof(DJIIMUCalibrateCurrSideParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterMainControllerIMUCalibrationCurrSide,
    [KeyProperty(0x02000024, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterMainControllerIMUCalibrationProgress,
    [KeyProperty(0x02000025, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterMainControllerIMUCalibrationFailCode,
    [KeyProperty(0x02000026, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag,
    [KeyProperty(0x02000027, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterMainControllerStopIMUCalibration,
    /// <summary>
    /// Chassis mode (value 73) and chassis speed (value 74) are read-only, each with its own value
    /// type. Two extra names equal each. The speed updates fed by the action pair that follows do
    /// not change the speed key's access, which stays read-only.
    /// </summary>
    [KeyProperty(0x02000028, typeof(BRIRERELChassisModeParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterChassisMode,
    [KeyProperty(0x02000029, typeof(RMRobomasterChassisSpeedParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterChassisSpeed,
    /// <summary>
    /// Speed updates are switched on and off by a pair of actions, opened and then closed.
    /// BRIRERELRobomasterChassisSpeed is the value those updates feed.
    /// </summary>
    [KeyProperty(0x0200002a, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterOpenChassisSpeedUpdates,
    [KeyProperty(0x0200002b, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterCloseChassisSpeedUpdates,
    /// <summary>
    /// Relative position is a read-only three-component float vector with value 77. No extra name
    /// equals it.
    /// </summary>
    [KeyProperty(0x0200002c, typeof(BRIRERELVector3DFloatParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterMainControllerRelativePosition,
    /// <summary>
    /// Arm servo id has value 78 and is readable and writable. Five extra names, from ARM_SERVOS_ID
    /// to DJIKEY_ARM_SERVO_ID, equal it. A switch statement can hold only one of these six names as
    /// a case label, because they share one value.
    /// </summary>
    [KeyProperty(0x0200002d, typeof(BRIRERELArmServoIDParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELMainControllerArmServoID,
    /// <summary>
    /// This addressing action (value 79) uses the same payload type as the system addressing action
    /// at 0x05000059 (value 178). The two are still different keys with different ids.
    /// </summary>
    [KeyProperty(0x0200002e, typeof(BRIRERELAddressingParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELMainControllerServoAddressing,

    /// <summary>
    /// In the first run, the remote controller group has only this read-only bool, with value 80.
    /// Four more of its ids, 0x03000002 to 0x03000005, are declared much later with values 362 to
    /// 365.
    /// </summary>
    [KeyProperty(0x03000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRemoteControllerConnection,

    /// <summary>
    /// In the first run of gimbal keys, numeric value is 80 plus the low id, so 0x04000001 gives 81
    /// and 0x04000013 gives 99. GimbalConnection near the end equals 81.
    /// </summary>
    [KeyProperty(0x04000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELGimbalConnection,
    [KeyProperty(0x04000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELGimbalESCFirmwareVersion,
    [KeyProperty(0x04000003, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELGimbalFirmwareVersion,
    /// <summary>
    /// Work mode (value 84) and control mode (value 85) are both readable and writable longs.
    /// GimbalMode near the end equals the work mode key, and GimbalControlMode equals the control
    /// mode key.
    /// </summary>
    [KeyProperty(0x04000004, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELGimbalWorkMode,
    [KeyProperty(0x04000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELGimbalControlMode,
    /// <summary>
    /// The reset is triggered by an action. Its progress is read through the separate
    /// BRIRERELGimbalResetPositionState key, not returned by the action itself.
    /// </summary>
    [KeyProperty(0x04000006, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELGimbalResetPosition,
    /// <summary>
    /// This read-only long has value 87. BRIRERELMainControllerGimbalReset and ResetGimbal near the
    /// end equal the reset action (value 86), not this state key.
    /// </summary>
    [KeyProperty(0x04000007, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELGimbalResetPositionState,
    /// <summary>
    /// This calibration action carries a long and has value 88. The auto-calibrate action at 0x0f
    /// (value 95) carries nothing. Status at 0x10 and progress at 0x11 are read-only.
    /// StartGimbalCalibration equals 88, and GimbalStartAutoCalibration equals 95.
    /// </summary>
    [KeyProperty(0x04000008, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELGimbalCalibration,
    /// <summary>
    /// Speed rotation (value 89) is an action. The flag after it, with value 90, is a write-only
    /// bool and cannot be read back.
    /// </summary>
    [KeyProperty(0x04000009, typeof(BRIRERELGimbalSpeedRotationParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELGimbalSpeedRotation,
    [KeyProperty(0x0400000a, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELGimbalSpeedRotationEnabled,
    /// <summary>
    /// The three angle actions from 0x0b to 0x0d share one angle payload type. Each has a
    /// MainController-named extra name near the end that equals it. Those names map to increment,
    /// front yaw and front pitch in that order, with values 91 to 93.
    /// </summary>
    [KeyProperty(0x0400000b, typeof(BRIRERELGimbalAngleRotationParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELGimbalAngleIncrementRotation,
    [KeyProperty(0x0400000c, typeof(BRIRERELGimbalAngleRotationParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELGimbalAngleFrontYawRotation,
    [KeyProperty(0x0400000d, typeof(BRIRERELGimbalAngleRotationParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELGimbalAngleFrontPitchRotation,
    /// <summary>
    /// Attitude is read-only with value 94. Six extra names, from BATTLE_GIMBAL_INFO to
    /// SDK_FPV_Gimbal_Attitude, equal it. The void actions at 0x12 and 0x13 (values 98 and 99) open
    /// and close the updates for it.
    /// </summary>
    [KeyProperty(0x0400000e, typeof(BRIRERELGimbalAttitudeParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELGimbalAttitude,
    [KeyProperty(0x0400000f, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELGimbalAutoCalibrate,
    [KeyProperty(0x04000010, typeof(BRIRERELGimbalCalibrateStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELGimbalCalibrationStatus,
    [KeyProperty(0x04000011, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELGimbalCalibrationProgress,
    [KeyProperty(0x04000012, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELGimbalOpenAttitudeUpdates,
    [KeyProperty(0x04000013, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELGimbalCloseAttitudeUpdates,

    /// <summary>
    /// In the first run of system keys, numeric value is 99 plus the low id. This connection key
    /// therefore has value 100, the value most shared in the enum: 22 extra names from Connect to
    /// SystemConnection equal it.
    /// </summary>
    [KeyProperty(0x05000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemConnection,
    [KeyProperty(0x05000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemFirmwareVersion,
    [KeyProperty(0x05000003, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemCANFirmwareVersion,
    [KeyProperty(0x05000004, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemScratchFirmwareVersion,
    [KeyProperty(0x05000005, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemSerialNumber,
    /// <summary>
    /// The attack action at 0x06 and the readable, writable key at 0x07 use the same abilities
    /// payload type. Four extra names near the end equal the read/write key (value 106), and only
    /// SenderSystemAbilitiesAttack equals the action (value 105).
    /// </summary>
    [KeyProperty(0x05000006, typeof(BRIRERELAbilitiesAttackParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemAbilitiesAttack,
    [KeyProperty(0x05000007, typeof(BRIRERELAbilitiesAttackParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemUnderAbilitiesAttack,
    /// <summary>
    /// Kill is a void action with value 107. Revive, next, carries a long and has value 108. Die
    /// and ResetHp near the end equal these two in that order.
    /// </summary>
    [KeyProperty(0x05000008, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemKill,
    [KeyProperty(0x05000009, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemRevive,
    /// <summary>
    /// These three read-only link ack strings have ids 0x0a to 0x0c, all under the 0x05 high byte.
    /// Two are named for the main controller and the gimbal, but the id prefix follows the group
    /// they are declared in, not the name.
    /// </summary>
    [KeyProperty(0x0500000a, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemGet1860LinkAck,
    [KeyProperty(0x0500000b, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELMainControllerGetLinkAck,
    [KeyProperty(0x0500000c, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELGimbalGetLinkAck,
    [KeyProperty(0x0500000d, typeof(BRIRERELGameRoleConfigParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemGameRoleConfig,
    [KeyProperty(0x0500000e, typeof(BRIRERELGameColorConfigParamValue),  KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemGameColorConfig,
    /// <summary>
    /// Game start is a void action (value 114). Game end carries a long (value 115), and
    /// BRIRERELRobomasterSystemGameResult equals game end.
    /// </summary>
    [KeyProperty(0x0500000f, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemGameStart,
    [KeyProperty(0x05000010, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemGameEnd,
    [KeyProperty(0x05000011, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemDebugLog,
    [KeyProperty(0x05000012, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemSoundEnabled,
    [KeyProperty(0x05000013, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemLeftHeadlightBrightness,
    [KeyProperty(0x05000014, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemRightHeadlightBrightness,
    /// <summary>
    /// This LED color key is write-only with value 120. Its color payload type is also used by the
    /// TOF, servo and sensor adapter LED keys further down, each of which has its own id and value.
    /// </summary>
    [KeyProperty(0x05000015, typeof(DJILEDColorParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemLEDColor,
    [KeyProperty(0x05000016, typeof(BRIRERELUploadScratchParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemUploadScratch,
    [KeyProperty(0x05000017, typeof(BRIRERELUploadScratchByFTPParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemUploadScratchByFTP,
    /// <summary>
    /// Uninstall carries a long and install carries its own payload type, although both are
    /// actions. Control_UninstallProgramableSkill and Control_InstallScratchSkill near the end
    /// equal them.
    /// </summary>
    [KeyProperty(0x05000018, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemUninstallScratchSkill,
    [KeyProperty(0x05000019, typeof(BRIRERELInstallScratchSkillParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemInstallScratchSkill,
    /// <summary>
    /// All four MD5 keys, the two Ack keys included, are write-only. Each has its own payload type.
    /// Only the two non-Ack keys have extra names near the end.
    /// </summary>
    [KeyProperty(0x0500001a, typeof(BRIRERELInquiryDspMd5ParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemInquiryDspMd5,
    [KeyProperty(0x0500001b, typeof(BRIRERELInquiryDspMd5AckParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemInquiryDspMd5Ack,
    [KeyProperty(0x0500001c, typeof(BRIRERELInquiryDspResourceMd5ParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemInquiryDspResourceMd5,
    [KeyProperty(0x0500001d, typeof(BRIRERELInquiryDspResourceMd5AckParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemInquiryDspResourceMd5Ack,
    [KeyProperty(0x0500001e, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemLaunchSinglePlayerCustomSkill,
    [KeyProperty(0x0500001f, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemStopSinglePlayerCustomSkill,
    /// <summary>
    /// Scratch control is an action (value 131). State (value 132) and callback (value 133) are
    /// read-only with their own types. Three extra names equal the state key.
    /// </summary>
    [KeyProperty(0x05000020, typeof(BRIRERELControlScratchParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemControlScratch,
    [KeyProperty(0x05000021, typeof(BRIRERELScratchStateParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemScratchState,
    [KeyProperty(0x05000022, typeof(BRIRERELScratchCallbackParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemScratchCallback,
    [KeyProperty(0x05000023, typeof(BRIRERELForesightPositionParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemForesightPosition,
    /// <summary>
    /// Current HP and total HP are readable and writable floats with values 135 and 136. Current
    /// and total bullets are longs with values 137 and 138. Two of the current bullets names near
    /// the end equal 137.
    /// </summary>
    [KeyProperty(0x05000024, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemCurrentHP,
    [KeyProperty(0x05000025, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemTotalHP,
    [KeyProperty(0x05000026, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemCurrentBullets,
    [KeyProperty(0x05000027, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemTotalBullets,
    /// <summary>
    /// Equipment is read through a generic list payload. The same list type is used by several
    /// keys, both read-only and write-only, so the value type alone does not tell which key a list
    /// belongs to.
    /// </summary>
    [KeyProperty(0x05000028, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemEquipments,
    [KeyProperty(0x05000029, typeof(BRIRERELGameBuffsParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemBuffs,
    [KeyProperty(0x0500002a, typeof(BRIRERELSkillStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemSkillStatus,
    [KeyProperty(0x0500002b, typeof(BRIRERELLongParamValue),  KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSystemGunCoolDown,
    /// <summary>
    /// Game config list (value 143) and car-and-skill id (value 144) are write-only lists. The
    /// skill table at 0x31 (value 148) is write-only too, with its own table type.
    /// </summary>
    [KeyProperty(0x0500002c, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterSystemGameConfigList,
    [KeyProperty(0x0500002d, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterSystemCarAndSkillID,
    [KeyProperty(0x0500002e, typeof(BRIRERELAppStatusParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemAppStatus,
    [KeyProperty(0x0500002f, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterSystemLaunchMultiPlayerSkill,
    [KeyProperty(0x05000030, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemStopMultiPlayerSkill,
    [KeyProperty(0x05000031, typeof(BRIRERELSkillTableParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterSystemConfigSkillTable,
    /// <summary>
    /// Working devices (value 149) and exceptions (value 150) are read-only lists. Four and three
    /// extra names equal them. The later key at 0x05000061 (value 384) is a separate read-only list
    /// with its own id.
    /// </summary>
    [KeyProperty(0x05000032, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemWorkingDevices,
    [KeyProperty(0x05000033, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemExceptions,
    [KeyProperty(0x05000034, typeof(BRIRERELTaskStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemTaskStatus,
    /// <summary>
    /// The return, safe mode, sight bead, language, volume and speed level keys from 0x35 to 0x3c
    /// are all readable and writable. The bead key uses its own position type, and the rest are
    /// bool or long.
    /// </summary>
    [KeyProperty(0x05000035, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterSystemReturnEnabled,
    [KeyProperty(0x05000036, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterSystemSafeMode,
    [KeyProperty(0x05000037, typeof(BRIRERELScratchExecuteStateParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSystemScratchExecuteState,
    [KeyProperty(0x05000038, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSystemAttitudeInfo,
    [KeyProperty(0x05000039, typeof(BRIRERELSightBeadPositionParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterSystemSightBeadPosition,
    [KeyProperty(0x0500003a, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterSystemSpeakerLanguage,
    [KeyProperty(0x0500003b, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterSystemSpeakerVolumn,
    [KeyProperty(0x0500003c, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterSystemChassisSpeedLevel,
    [KeyProperty(0x0500003d, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemIsEncryptedFirmware,
    [KeyProperty(0x0500003e, typeof(BRIRERELScratchErrorInfoParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemScratchErrorInfo,
    [KeyProperty(0x0500003f, typeof(BRIRERELScratchOutputInfoParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemScratchOutputInfo,
    [KeyProperty(0x05000040, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemBarrelCoolDown,
    [KeyProperty(0x05000041, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemResetBarrelOverheat,
    /// <summary>
    /// Three write-only sensor payloads, at 0x42 to 0x44, are matched by three readable, writable
    /// enable flags at 0x45 to 0x47. Their order differs: attitude at 0x43 pairs with 0x47, and
    /// rotation rate at 0x44 pairs with 0x46.
    /// </summary>
    [KeyProperty(0x05000042, typeof(BRIRERELMobileAcceleratorInfoParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemMobileAccelerInfo,
    [KeyProperty(0x05000043, typeof(BRIRERELMobileGyroAttitudeAngleParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemMobileGyroAttitudeAngleInfo,
    [KeyProperty(0x05000044, typeof(BRIRERELMobileGyroRotationRateParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemMobileGyroRotationRateInfo,
    [KeyProperty(0x05000045, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemEnableAcceleratorSubscribe,
    [KeyProperty(0x05000046, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemEnableGyroRotationRateSubscribe,
    [KeyProperty(0x05000047, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe,
    /// <summary>
    /// Deactivate is a void action (value 168). Function enable is an action with its own payload
    /// (value 170). The two read-only bools between them and after them, 0x4a and 0x4b, report
    /// running and activation state.
    /// </summary>
    [KeyProperty(0x05000048, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemDeactivate,
    [KeyProperty(0x05000049, typeof(BRIRERELFunctionEnableParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemFunctionEnable,
    [KeyProperty(0x0500004a, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemIsGameRunning,
    [KeyProperty(0x0500004b, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemIsActivated,
    /// <summary>
    /// This readable, writable key with value 175 is a different key from the read-only bool at
    /// 0x4f (value 178). Near the end, the name LowPowerConsumption equals 175, while
    /// LowerPowerConsumption equals 178.
    /// </summary>
    [KeyProperty(0x0500004c, typeof(BRIRERELLowPowerConsumptionParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterSystemLowPowerConsumption,
    /// <summary>
    /// Entering and leaving the low-power state are separate argument-free actions. The current
    /// state is read through BRIRERELRobomasterSystemIsLowPowerConsumption.
    /// </summary>
    [KeyProperty(0x0500004d, typeof(void), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterSystemEnterLowPowerConsumption,
	[KeyProperty(0x0500004e, typeof(void), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterSystemExitLowPowerConsumption,
	[KeyProperty(0x0500004f, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSystemIsLowPowerConsumption,
	/// <summary>
	/// Push file, play sound and custom UI function event are actions with their own payload types.
	/// Play sound status and custom UI attribute are read-only. Three MediaFilePlayback names near
	/// the end equal these keys.
	/// </summary>
	[KeyProperty(0x05000050, typeof(BRIRERELFileInfoParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterSystemPushFile,
	[KeyProperty(0x05000051, typeof(BRIRERELPlaySoundCtrlParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterSystemPlaySound,
	[KeyProperty(0x05000052, typeof(BRIRERELPlaySoundStatusParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSystemPlaySoundStatus,
	[KeyProperty(0x05000053, typeof(BRIRERELCustomUIAttributeInfoParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSystemCustomUIAttribute,
	[KeyProperty(0x05000054, typeof(BRIRERELCustomUIFunctionEventInfoParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterSystemCustomUIFunctionEvent,
    /// <summary>
    /// Mileage (value 184) and driving time (value 185) are read-only longs. Each has one
    /// upper-case extra name near the end.
    /// </summary>
    [KeyProperty(0x05000055, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemTotalMileage,
    [KeyProperty(0x05000056, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemTotalDrivingTime,
    [KeyProperty(0x05000057, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemSetPlayMode,
    [KeyProperty(0x05000058, typeof(BRIRERELCustomSkilInfoParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemCustomSkillInfo,
    /// <summary>
    /// This addressing action has value 178 + 0 = 178? No: it has id 0x59 and value 188, and shares
    /// its payload type with the main controller addressing key. Two extra names near the end equal
    /// it.
    /// </summary>
    [KeyProperty(0x05000059, typeof(BRIRERELAddressingParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemAddressing,
    [KeyProperty(0x0500005a, typeof(DJILEDLightEffectParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemLEDLightEffect,
    /// <summary>
    /// Opening and closing image transmission are void actions with values 190 and 191. Value 191
    /// is the last one in the system group's first run.
    /// </summary>
    [KeyProperty(0x0500005b, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemOpenImageTransmission,
    [KeyProperty(0x0500005c, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemCloseImageTransmission,

    /// <summary>
    /// In the first run of vision keys, numeric value is 191 plus the low id. Ids here switch to
    /// upper-case hex digits from 0x0600000A onward, which does not change their values.
    /// </summary>
    [KeyProperty(0x06000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionFirmwareVersion,
    [KeyProperty(0x06000002, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELVisionTrackingAutoLockTarget,
    /// <summary>
    /// This key's value type is object, and it is the only one in the enum with that type. It is
    /// read-only and has value 194.
    /// </summary>
    [KeyProperty(0x06000003, typeof(object), KeyAccessType.AccessType_Read)]
    BRIRERELVisionARParameters,
    [KeyProperty(0x06000004, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionARTagEnabled,
    [KeyProperty(0x06000005, typeof(BRIRERELVisionDebugRectParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionDebugRect,
    [KeyProperty(0x06000006, typeof(BRIRERELLaserPositionParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionLaserPosition,
    /// <summary>
    /// Detection enable is readable and writable with its own type, and has value 198.
    /// BRIRERELVisionAlgorithmDetectionEnable and VisionSetting equal it.
    /// </summary>
    [KeyProperty(0x06000007, typeof(BRIRERELDetectionEnableParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELVisionDetectionEnable,
    /// <summary>
    /// These five read-only keys, from 0x08 to 0x0C, share the running status type. Four later
    /// vision keys, from 0x06000013 to 0x06000016, use the same type, so that type alone does not
    /// identify the key.
    /// </summary>
    [KeyProperty(0x06000008, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionMarkerRunningStatus,
    [KeyProperty(0x06000009, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionTrackingRunningStatus,
    [KeyProperty(0x0600000A, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionAimbotRunningStatus,
    [KeyProperty(0x0600000B, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionHeadAndShoulderStatus,
    [KeyProperty(0x0600000C, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionHumanDetectionRunningStatus,
    /// <summary>
    /// Confirm and cancel are actions carrying a long. The four keys after them, from 0x0F to 0x12,
    /// are write-only. Two extra names equal the tracking rect key (value 206).
    /// </summary>
    [KeyProperty(0x0600000D, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELVisionUserConfirm,
    [KeyProperty(0x0600000E, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELVisionUserCancel,
    [KeyProperty(0x0600000F, typeof(BRIRERELTrackingRectParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELVisionUserTrackingRect,
    [KeyProperty(0x06000010, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELVisionTrackingDistance,
    [KeyProperty(0x06000011, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELVisionLineColor,
    [KeyProperty(0x06000012, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELVisionMarkerColor,

    /// <summary>
    /// The perception keys here have values 210 to 212. A fourth perception id, 0x0B000004, comes
    /// much later with value 411.
    /// </summary>
    [KeyProperty(0x0B000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELPerceptionFirmwareVersion,
    [KeyProperty(0x0B000002, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELPerceptionMarkerEnable,
    [KeyProperty(0x0B000003, typeof(BRIRERELPerceptionMarkerResultParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELPerceptionMarkerResult,

    /// <summary>
    /// The 0x0C ids are declared before the 0x08 and 0x07 groups, so declaration order does not
    /// follow id order. These eight keys take values 213 to 220: four version strings and then four
    /// motor info reads.
    /// </summary>
    [KeyProperty(0x0C000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    DJIESCFirmwareVersion1,
    [KeyProperty(0x0C000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    DJIESCFirmwareVersion2,
    [KeyProperty(0x0C000003, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    DJIESCFirmwareVersion3,
    [KeyProperty(0x0C000004, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    DJIESCFirmwareVersion4,
    [KeyProperty(0x0C000005, typeof(BRIRERELChassisEscParamValue), KeyAccessType.AccessType_Read)]
    DJIESCMotorInfomation1,
    [KeyProperty(0x0C000006, typeof(BRIRERELChassisEscParamValue), KeyAccessType.AccessType_Read)]
    DJIESCMotorInfomation2,
    [KeyProperty(0x0C000007, typeof(BRIRERELChassisEscParamValue), KeyAccessType.AccessType_Read)]
    DJIESCMotorInfomation3,
    [KeyProperty(0x0C000008, typeof(BRIRERELChassisEscParamValue), KeyAccessType.AccessType_Read)]
    DJIESCMotorInfomation4,

    /// <summary>
    /// WiFi numeric value is 220 plus the low id, so 0x08000001 gives 221 and 0x0800000D gives 233.
    /// Five more WiFi ids, 0x0E to 0x12, are declared later with values 406 to 410.
    /// </summary>
    [KeyProperty(0x08000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELWiFiLinkFirmwareVersion,
    [KeyProperty(0x08000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELWiFiLinkDebugInfo,
    [KeyProperty(0x08000003, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELWiFiLinkMode,
    /// <summary>
    /// SSID (value 224) and password (value 225) are readable and writable strings. Four extra
    /// names near the end equal each of them.
    /// </summary>
    [KeyProperty(0x08000004, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELWiFiLinkSSID,
    [KeyProperty(0x08000005, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELWiFiLinkPassword,
    /// <summary>
    /// The available channels key uses its own type and is read-only. The current channel is a
    /// readable, writable long with value 227.
    /// </summary>
    [KeyProperty(0x08000006, typeof(BRIRERELWiFiChannelsParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELWiFiLinkAvailableChannelNumbers,
    [KeyProperty(0x08000007, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELWiFiLinkCurrentChannelNumber,
    /// <summary>
    /// SNR is read-only with its own type (value 228). The push flag after it, value 229, is
    /// write-only, and two extra names equal it.
    /// </summary>
    [KeyProperty(0x08000008, typeof(BRIRERELWiFiSNRParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELWiFiLinkSNR,
    [KeyProperty(0x08000009, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELWiFiLinkSNRPushEnabled,
    [KeyProperty(0x0800000A, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELWiFiLinkReboot,
    [KeyProperty(0x0800000B, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELWiFiLinkChannelSelectionMode,
    [KeyProperty(0x0800000C, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELWiFiLinkInterference,
    [KeyProperty(0x0800000D, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELWiFiLinkDeleteNetworkConfig,

    /// <summary>
    /// The 0x10 ids take values 234 to 240. Two more, 0x10000008 and 0x10000009, are declared later
    /// with values 415 and 416. Five Sdr-prefixed extra names near the end equal keys in this first
    /// run.
    /// </summary>
    [KeyProperty(0x10000001, typeof(DJISDRSNRParamValue), KeyAccessType.AccessType_Read)]
    DJISDRLinkSNR,
    [KeyProperty(0x10000002, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    DJISDRLinkBandwidth,
    [KeyProperty(0x10000003, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    DJISDRLinkChannelSelectionMode,
    [KeyProperty(0x10000004, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    DJISDRLinkCurrentFreqPoint,
    [KeyProperty(0x10000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    DJISDRLinkCurrentFreqBand,
    [KeyProperty(0x10000006, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    DJISDRLinkIsDualFreqSupported,
    [KeyProperty(0x10000007, typeof(void), KeyAccessType.AccessType_Action)]
    DJISDRLinkUpdateConfigs,

    /// <summary>
    /// The 0x07 keys take values 241 to 244. WirelessLinkChannelAutomaticSelectEnabled, the first
    /// extra name after the count, equals this connection key's value, 241.
    /// </summary>
    [KeyProperty(0x07000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELAirLinkConnection,
    /// <summary>
    /// Signal quality is read-only with value 242. Five extra names, from AirLinkSignalQuality to
    /// WifiSignalQuality, equal it. Two of them differ only in the case of one letter.
    /// </summary>
    [KeyProperty(0x07000002, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELAirLinkSignalQuality,
    /// <summary>
    /// The country code is write-only. Whether it took effect is read back through
    /// BRIRERELAirLinkCountryCodeUpdated.
    /// </summary>
    [KeyProperty(0x07000003, typeof(BRIRERELCountryCodeParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELAirLinkCountryCode,
    [KeyProperty(0x07000004, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELAirLinkCountryCodeUpdated,

    /// <summary>
    /// Armor numeric value is 244 plus the low id. The six version strings take values 245 to 250.
    /// ArmorFirmwareVersion1 to 6 near the end equal them in the same order.
    /// </summary>
    [KeyProperty(0x09000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELArmorFirmwareVersion1,
    [KeyProperty(0x09000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELArmorFirmwareVersion2,
    [KeyProperty(0x09000003, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELArmorFirmwareVersion3,
    [KeyProperty(0x09000004, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELArmorFirmwareVersion4,
    [KeyProperty(0x09000005, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELArmorFirmwareVersion5,
    [KeyProperty(0x09000006, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELArmorFirmwareVersion6,
    /// <summary>
    /// Under attack is read-only with its own type and has value 251. Five extra names equal it.
    /// One of them matches the value type's class name, which is legal, because the enum member is
    /// always qualified as BRIRERELKeys.X.
    /// </summary>
    [KeyProperty(0x09000007, typeof(BRIRERELArmorUnderAttackParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELArmorUnderAttack,
    /// <summary>
    /// Enter, cancel and skip are argument-free actions. Their outcome is read through
    /// BRIRERELArmorResetStatus.
    /// </summary>
    [KeyProperty(0x09000008, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELArmorEnterResetID,
    /// <summary>
    /// Enter (value 252), cancel (value 253) and skip (value 254) are void actions. Status (value
    /// 255) is a read-only long, and ARMORRESETIDNEXT near the end equals that status key.
    /// </summary>
    [KeyProperty(0x09000009, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELArmorCancelResetID,
    [KeyProperty(0x0900000A, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELArmorSkipCurrentID,
    [KeyProperty(0x0900000B, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELArmorResetStatus,

    /// <summary>
    /// Water gun values run from 256 to 260. Fire is an action carrying a bool, while
    /// fire-with-times carries a long. Speed is a read-only float and frequency a read-only long.
    /// </summary>
    [KeyProperty(0x0A000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterWaterGunFirmwareVersion,
    [KeyProperty(0x0A000002, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterWaterGunWaterGunFire,
    [KeyProperty(0x0A000003, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterWaterGunWaterGunFireWithTimes,
    [KeyProperty(0x0A000004, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterWaterGunShootSpeed,
    [KeyProperty(0x0A000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterWaterGunShootFrequency,

    /// <summary>
    /// Infrared gun values run from 261 to 264. InfraredShoot near the end equals the fire action
    /// (263). The shot count at 0x12000005 comes later with value 420.
    /// </summary>
    [KeyProperty(0x12000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterInfraredGunConnection,
    [KeyProperty(0x12000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterInfraredGunFirmwareVersion,
    [KeyProperty(0x12000003, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterInfraredGunInfraredGunFire,
    [KeyProperty(0x12000004, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterInfraredGunShootFrequency,

    /// <summary>
    /// Battery numeric value is 264 plus the low id. Power percent has value 266, and eight extra
    /// names equal it, including LOWBATTERY, which is declared away from the others among the
    /// gamepad names.
    /// </summary>
    [KeyProperty(0x0D000001, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterBatteryFirmwareVersion,
    [KeyProperty(0x0D000002, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterBatteryPowerPercent,
    [KeyProperty(0x0D000003, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterBatteryVoltage,
    [KeyProperty(0x0D000004, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterBatteryTemperature,
    [KeyProperty(0x0D000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterBatteryCurrent,
    /// <summary>
    /// Shutdown (value 270) and reboot (value 271) are void actions. The extra names
    /// BRIRERELRobomasterSystemShutdown and BRIRERELRobomasterEnumsRebootDevice equal them.
    /// </summary>
    [KeyProperty(0x0D000006, typeof(void), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterBatteryShutdown,
    [KeyProperty(0x0D000007, typeof(void), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterBatteryReboot,

	/// <summary>
	/// Gamepad numeric value is 271 plus the low id, so this connection key has value 272 and the
	/// last gamepad key, at 0x18, has value 295. Four extra names equal the connection key.
	/// </summary>
	[KeyProperty(0x0E000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadConnection,
    [KeyProperty(0x0E000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadFirmwareVersion,
    [KeyProperty(0x0E000003, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadHasMouse,
    [KeyProperty(0x0E000004, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadHasKeyboard,
	/// <summary>
	/// The eight sensitivity keys, from 0x05 to 0x0C, are write-only floats and cannot be read back
	/// through these ids. GamePad_YawRotationRatio equals yaw (value 278), and
	/// GamePad_AltitudeLinearRatio equals pitch (value 281).
	/// </summary>
	[KeyProperty(0x0E000005, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterGamePadCtrlSensitivityX,
	[KeyProperty(0x0E000006, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterGamePadCtrlSensitivityY,
	[KeyProperty(0x0E000007, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterGamePadCtrlSensitivityYaw,
	[KeyProperty(0x0E000008, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterGamePadCtrlSensitivityYawSlop,
	[KeyProperty(0x0E000009, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterGamePadCtrlSensitivityYawDeadZone,
	[KeyProperty(0x0E00000A, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterGamePadCtrlSensitivityPitch,
	[KeyProperty(0x0E00000B, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterGamePadCtrlSensitivityPitchSlop,
	[KeyProperty(0x0E00000C, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterGamePadCtrlSensitivityPitchDeadZone,
	/// <summary>
	/// The button and status keys from 0x0D to 0x15 are read-only bools with values 284 to 292.
	/// Each of them has one upper-case GAMEPAD_ extra name near the end.
	/// </summary>
	[KeyProperty(0x0E00000D, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadMouseLeftButton,
	[KeyProperty(0x0E00000E, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadMouseRightButton,
	[KeyProperty(0x0E00000F, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadC1,
	[KeyProperty(0x0E000010, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadC2,
	[KeyProperty(0x0E000011, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadFire,
	[KeyProperty(0x0E000012, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadFn,
	[KeyProperty(0x0E000013, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadNoCalibrate,
	[KeyProperty(0x0E000014, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadNotAtMiddle,
	[KeyProperty(0x0E000015, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadBatteryWarning,
	/// <summary>
	/// Battery percent is a read-only long with value 293. Four extra names equal it.
	/// GAMEPAD_BATTERYWARNING equals the separate bool key before it, with value 292.
	/// </summary>
	[KeyProperty(0x0E000016, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterGamePadBatteryPercent,
    /// <summary>
    /// Activation settings (value 294) is readable and writable with its own type. Control enabled
    /// (value 295) is write-only.
    /// </summary>
    [KeyProperty(0x0E000017, typeof(BRIRERELGamePadActivationSettingsParamValue), KeyAccessType.AccessType_Read|KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterGamePadActivationSettings,
    [KeyProperty(0x0E000018, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterGamePadControlEnabled,

	/// <summary>
	/// Claw values run from 296 to 301 in this run. Five extra names equal this connection key. The
	/// ids 0x07 to 0x09 come later with values 412 to 414.
	/// </summary>
	[KeyProperty(0x0F000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterClawConnection,
    [KeyProperty(0x0F000002, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterClawFirmwareVersion,
	/// <summary>
	/// The claw control action (value 298) has its own payload. Status (value 299) is read-only.
	/// BRIRERELRobomasterClawControl equals the action.
	/// </summary>
	[KeyProperty(0x0F000003, typeof(BRIRERELClawControlParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterClawCtrl,
	[KeyProperty(0x0F000004, typeof(BRIRERELClawStatusParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterClawStatus,
	[KeyProperty(0x0F000005, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterClawInfoSubscribe,
	/// <summary>
	/// This subscription is enabled by an action with a bool payload. The data itself arrives
	/// through the read key BRIRERELRobomasterClawInfoSubscribe. The arm, TOF, servo and sensor
	/// adapter groups follow the same pattern.
	/// </summary>
	[KeyProperty(0x0F000006, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterEnableClawInfoSubscribe,

	/// <summary>
	/// Arm numeric value is 301 plus the low id. The connection key has value 302, and seven extra
	/// names equal it, the most of any arm key.
	/// </summary>
	[KeyProperty(0x11000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterArmConnection,
	[KeyProperty(0x11000002, typeof(BRIRERELArmControlParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterArmCtrl,
	/// <summary>
	/// BRIRERELRobomasterArmCtrlMode is an action key. BRIRERELRobomasterArmControlMode, further
	/// down, is a separate readable and writable key with its own id.
	/// </summary>
	[KeyProperty(0x11000003, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterArmCtrlMode,
	[KeyProperty(0x11000004, typeof(void), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterArmCalibration,
	[KeyProperty(0x11000005, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterArmBlockedFlag,
	/// <summary>
	/// Position is a read-only two-component int vector with value 307. The reach-limit bools for X
	/// and Y have values 308 and 309. Two names equal the position key, and one upper-case name
	/// equals each limit key.
	/// </summary>
	[KeyProperty(0x11000006, typeof(BRIRERELVector2DIntParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterArmPositionSubscribe,
	[KeyProperty(0x11000007, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterArmReachLimitX,
	[KeyProperty(0x11000008, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterArmReachLimitY,
	[KeyProperty(0x11000009, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterEnableArmInfoSubscribe,
	[KeyProperty(0x1100000A, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterArmControlMode,

	/// <summary>
	/// TOF numeric value is 311 plus the low id. Its subscribe read (value 315) carries a distance
	/// type, not a list. The online modules list is value 314.
	/// </summary>
	[KeyProperty(0x13000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterTOFConnection,
	[KeyProperty(0x13000002, typeof(DJILEDColorParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterTOFLEDColor,
	[KeyProperty(0x13000003, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterTOFOnlineModules,
	[KeyProperty(0x13000004, typeof(DJITOFDistanceParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterTOFInfoSubscribe,
	[KeyProperty(0x13000005, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterEnableTOFInfoSubscribe,
    /// <summary>
    /// The four TOF version strings have values 317 to 320. The four later TOF device name strings,
    /// from 0x1300000A to 0x1300000D, have values 421 to 424.
    /// </summary>
    [KeyProperty(0x13000006, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterTOFFirmwareVersion1,
    [KeyProperty(0x13000007, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterTOFFirmwareVersion2,
    [KeyProperty(0x13000008, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterTOFFirmwareVersion3,
    [KeyProperty(0x13000009, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterTOFFirmwareVersion4,

	/// <summary>
	/// Servo numeric value is 320 plus the low id. Speed at 0x03 is write-only with its own type.
	/// Online modules (value 324) has four extra names.
	/// </summary>
	[KeyProperty(0x14000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterServoConnection,
	[KeyProperty(0x14000002, typeof(DJILEDColorParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterServoLEDColor,
	[KeyProperty(0x14000003, typeof(BRIRERELServoSpeedParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterServoSpeed,
	[KeyProperty(0x14000004, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterServoOnlineModules,
	[KeyProperty(0x14000005, typeof(BRIRERELServoInfoSubscribeParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterServoInfoSubscribe,
	[KeyProperty(0x14000006, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterEnableServoInfoSubscribe,
    /// <summary>
    /// The four servo version strings have values 327 to 330. The later servo device name strings,
    /// from 0x1400000B to 0x1400000D, are three keys with values 426 to 428.
    /// </summary>
    [KeyProperty(0x14000007, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterServoFirmwareVersion1,
    [KeyProperty(0x14000008, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterServoFirmwareVersion2,
    [KeyProperty(0x14000009, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterServoFirmwareVersion3,
    [KeyProperty(0x1400000A, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterServoFirmwareVersion4,
    
	/// <summary>
	/// Sensor adapter numeric value is 330 plus the low id. The subscribe read (value 333) has its
	/// own data type, and two extra names equal it.
	/// </summary>
	[KeyProperty(0x15000001, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSensorAdapterConnection,
	[KeyProperty(0x15000002, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSensorAdapterOnlineModules,
	[KeyProperty(0x15000003, typeof(BRIRERELSensorAdapterDataSubscribeParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSensorAdapterInfoSubscribe,
	[KeyProperty(0x15000004, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
	BRIRERELRobomasterEnableSensorAdapterInfoSubscribe,
    /// <summary>
    /// The six version strings from 0x05 to 0x0A have values 335 to 340. The six later device name
    /// strings, from 0x1500000C to 0x15000011, have values 430 to 435.
    /// </summary>
    [KeyProperty(0x15000005, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSensorAdapterFirmwareVersion1,
    [KeyProperty(0x15000006, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSensorAdapterFirmwareVersion2,
    [KeyProperty(0x15000007, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSensorAdapterFirmwareVersion3,
    [KeyProperty(0x15000008, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSensorAdapterFirmwareVersion4,
    [KeyProperty(0x15000009, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSensorAdapterFirmwareVersion5,
    [KeyProperty(0x1500000A, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
	BRIRERELRobomasterSensorAdapterFirmwareVersion6,
	/// <summary>
	/// This write-only LED color key has value 341, the last value in the first run.
	/// BRIRERELRobomasterSystemSensorAdapterLEDColor equals it, although the id is under 0x15, not
	/// 0x05.
	/// </summary>
	[KeyProperty(0x1500000B, typeof(DJILEDColorParamValue), KeyAccessType.AccessType_Write)]
	BRIRERELRobomasterSensorAdapterLEDColor,

    /// <summary>
    /// Keys added after the first list, grouped by module byte. Each takes the next free index in
    /// its module, and they stay just before BRIRERELKeysCount so the earlier values keep their
    /// place.
    /// </summary>
    [KeyProperty(0x01000020u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELCameraExposureMode,
    /// <summary>
    /// From here, the second run of camera keys has numeric value 310 plus the low id. For example,
    /// 0x01000021 gives 343 and 0x0100002D gives 355.
    /// </summary>
    [KeyProperty(0x01000021u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELCameraAudio,
    [KeyProperty(0x01000022u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELCameraSoundOnApp,
    [KeyProperty(0x01000023u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELCameraSoundOnSD,
    /// <summary>
    /// The four keys from 0x24 to 0x27 are write-only longs. The two read-only longs before them,
    /// 0x22 and 0x23, do not share ids with them, so writing one of these does not use the id of a
    /// read key.
    /// </summary>
    [KeyProperty(0x01000024u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELCameraSoundOnAppState,
    [KeyProperty(0x01000025u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELCameraSoundOnSDEffect,
    [KeyProperty(0x01000026u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELCameraSoundOnSDStart,
    [KeyProperty(0x01000027u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELCameraSoundOnSDState,
    [KeyProperty(0x01000028u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELCameraTestID,
    [KeyProperty(0x01000029u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELCameraTestSwitchSounEnable,
    [KeyProperty(0x0100002Au, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    BRIRERELCameraVideoSize,
    [KeyProperty(0x0100002Bu, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELCamera_SSD_File_Num,
    /// <summary>
    /// This is a write-only bool with value 352. No extra name near the end equals it.
    /// </summary>
    [KeyProperty(0x0100002Cu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Write)]
    AUDIO_ROAR_ALGORITHM_ON,
    [KeyProperty(0x0100002Du, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    VideoTransferSpeed,
    /// <summary>
    /// The second run of main controller keys has numeric value 309 plus the low id, so 0x2F gives
    /// 356. MCLog at 0x34 gets 361, and FlightControllerLog equals it.
    /// </summary>
    [KeyProperty(0x0200002Fu, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELMainControllerControlGimbal,
    [KeyProperty(0x02000030u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELMainControllerSpeedTypeDegree,
    [KeyProperty(0x02000031u, typeof(BRIRERELVector2DIntParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterMainControllerArmGimbalAttitude,
    /// <summary>
    /// Both speed update keys are actions carrying a long, with values 359 and 360. They do not
    /// share an id with the chassis speed read key at 0x02000029.
    /// </summary>
    [KeyProperty(0x02000032u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    MC_ChassisSetting_UpdateSpeed,
    [KeyProperty(0x02000033u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    MC_ChassisSetting_UpdateSpeed_FPV,
    [KeyProperty(0x02000034u, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    MCLog,
    /// <summary>
    /// The later remote controller keys have values 362 to 365. Button values come as a bool at
    /// 0x02 and as a long at 0x03.
    /// </summary>
    [KeyProperty(0x03000002u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELController5ButtonValue,
    [KeyProperty(0x03000003u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELController12ButtonValue,
    [KeyProperty(0x03000004u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    RemoteControllerIsNormalMode,
    [KeyProperty(0x03000005u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    RemoteControllerPower,
    /// <summary>
    /// This read-only string has value 366. It is the only gimbal key declared after the first run.
    /// </summary>
    [KeyProperty(0x04000014u, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    GimbalLog,
    /// <summary>
    /// The second run of system keys has numeric value 274 plus the low id, so 0x5D gives 367 and
    /// 0x7E gives 400.
    /// </summary>
    [KeyProperty(0x0500005Du, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemWarning,
    [KeyProperty(0x0500005Eu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemBattleStart,
    [KeyProperty(0x0500005Fu, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemStopMotion,
    [KeyProperty(0x05000060u, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemDefaultState,
    [KeyProperty(0x05000061u, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemWorkingDevicesState,
    /// <summary>
    /// The keys from 0x62 to 0x66 are long-payload actions except 0x65, which is a write-only long.
    /// RobomasterFire near the end equals the fire action at 0x66, value 371.
    /// </summary>
    [KeyProperty(0x05000062u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemChassisMoveSpeed,
    [KeyProperty(0x05000063u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemChassisVelocitySpeed,
    [KeyProperty(0x05000064u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemRobotMode,
    [KeyProperty(0x05000065u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemControllerMode,
    [KeyProperty(0x05000066u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemBarrelFire,
    [KeyProperty(0x05000067u, typeof(void), KeyAccessType.AccessType_Action)]
    BRIRERELRobomasterSystemOpenGimbalAutoCalibrationSensor,
    /// <summary>
    /// Judge config and battle info are write-only lists, with values 375 and 376. The seven
    /// read-only bools from 0x6A to 0x70 follow.
    /// </summary>
    [KeyProperty(0x05000068u, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemJudgeConfig,
    [KeyProperty(0x05000069u, typeof(BRIRERELListParamValue), KeyAccessType.AccessType_Write)]
    BRIRERELRobomasterSystemBattleInfo,
    [KeyProperty(0x0500006Au, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemIsReady,
    [KeyProperty(0x0500006Bu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemDefenseEnabled,
    [KeyProperty(0x0500006Cu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemRelocateEnabled,
    [KeyProperty(0x0500006Du, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemFlipEnabled,
    [KeyProperty(0x0500006Eu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemJoystickIntercepteEnabled,
    [KeyProperty(0x0500006Fu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemDetectionEnabled,
    [KeyProperty(0x05000070u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemEscapeEnabled,
    /// <summary>
    /// Barrel temperature is a read-only float (value 384). Heat, heat limit, time remaining and
    /// motion mode are read-only longs with values 385 to 388.
    /// </summary>
    [KeyProperty(0x05000071u, typeof(BRIRERELFloatParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemCurrentBarrelTemperature,
    [KeyProperty(0x05000072u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemCurrentHeatValue,
    [KeyProperty(0x05000073u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemCurrentHeatValueLimit,
    [KeyProperty(0x05000074u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemTimeRemained,
    [KeyProperty(0x05000075u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemMotionMode,
    [KeyProperty(0x05000076u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSpeakerPlayBegin,
    [KeyProperty(0x05000077u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSpeakerPlayEnd,
    /// <summary>
    /// Free memory is a read-only long with value 391. The next two keys are typed as bools, not as
    /// numbers.
    /// </summary>
    [KeyProperty(0x05000078u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELSystemFreeMemory,
    [KeyProperty(0x05000079u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELSystemTemperature,
    [KeyProperty(0x0500007Au, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELSystemTemperatureRF,
    /// <summary>
    /// This read-only string has value 396. No extra name equals it.
    /// </summary>
    [KeyProperty(0x0500007Bu, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    Chip1860Log,
    [KeyProperty(0x0500007Cu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BATTLE_STATUS,
    [KeyProperty(0x0500007Du, typeof(void), KeyAccessType.AccessType_Read)]
    BATTLE_BULLET_HOLE,
    [KeyProperty(0x0500007Eu, typeof(void), KeyAccessType.AccessType_Read)]
    BATTLE_INFRARED_RAYS_LIGHT_UP,
    /// <summary>
    /// The second run of vision keys has values 401 to 405. Four of them reuse the running status
    /// type. VisionAction is an action carrying a long.
    /// </summary>
    [KeyProperty(0x06000013u, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionEnemyColor,
    [KeyProperty(0x06000014u, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionSentryRedDetection,
    [KeyProperty(0x06000015u, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionSentryBlueDetection,
    [KeyProperty(0x06000016u, typeof(BRIRERELVisionRunningStatusParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELVisionSentryLock,
    [KeyProperty(0x06000017u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Action)]
    VisionAction,
    /// <summary>
    /// The second run of WiFi keys, from 0x0E to 0x12, are read-only longs with values 406 to 410.
    /// No extra name near the end equals any of them.
    /// </summary>
    [KeyProperty(0x0800000Eu, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterWiFiLinkSupported5GProducts,
    [KeyProperty(0x0800000Fu, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterWiFiLinkSecondaryLightness,
    [KeyProperty(0x08000010u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSecondaryOSDTxSignalQuality,
    [KeyProperty(0x08000011u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemOSDTxSignalQuality,
    [KeyProperty(0x08000012u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterSystemOSDRXSignalQuality,
    /// <summary>
    /// This key is readable and writable and typed long, and has value 411. It is the only
    /// perception key added after the first run.
    /// </summary>
    [KeyProperty(0x0B000004u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read | KeyAccessType.AccessType_Write)]
    IsPerceptionKeyPointsDisplayEnabled,
    /// <summary>
    /// The claw additions have values 412 to 414: an attacked bool, a device name string and a
    /// power action. They are declared here, far from the first run of claw keys.
    /// </summary>
    [KeyProperty(0x0F000007u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterClawArmorAttacked,
    [KeyProperty(0x0F000008u, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterClawDeviceName,
    /// <summary>
    /// The power action carries a bool. The arm, TOF, servo and sensor adapter groups each end with
    /// the same kind of action, with values 419, 425, 429 and 436.
    /// </summary>
    [KeyProperty(0x0F000009u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
    RobomasterClawPowerOnOff,
    /// <summary>
    /// This void action has value 415. The write-only key that follows uses the same country code
    /// type as the air link key, but it is a different key (value 416). The two country code names
    /// near the end equal value 243.
    /// </summary>
    [KeyProperty(0x10000008u, typeof(void), KeyAccessType.AccessType_Action)]
    SdrEnableFirmUpdate,
    [KeyProperty(0x10000009u, typeof(BRIRERELCountryCodeParamValue), KeyAccessType.AccessType_Write)]
    SdrSetCountryCode,
    /// <summary>
    /// These two arm keys are read-only bools with values 417 and 418. They are declared separately
    /// from the first run of arm keys, 302 to 311.
    /// </summary>
    [KeyProperty(0x1100000Bu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterArmArmorAttacked,
    [KeyProperty(0x1100000Cu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Read)]
    BRIRERELRobomasterArmUnderAttackStatus,
    [KeyProperty(0x1100000Du, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
    RoboticArmPowerOnOff,
    /// <summary>
    /// This read-only long has value 420. It is the only infrared addition.
    /// </summary>
    [KeyProperty(0x12000005u, typeof(BRIRERELLongParamValue), KeyAccessType.AccessType_Read)]
    InfraredShootCount,
    /// <summary>
    /// TOF device names are four read-only strings with values 421 to 424.
    /// </summary>
    [KeyProperty(0x1300000Au, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterTOFDeviceName1,
    [KeyProperty(0x1300000Bu, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterTOFDeviceName2,
    [KeyProperty(0x1300000Cu, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterTOFDeviceName3,
    [KeyProperty(0x1300000Du, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterTOFDeviceName4,
    [KeyProperty(0x1300000Eu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
    RobomasterTOFPowerOnOff,
    /// <summary>
    /// Servo device names are three read-only strings with values 426 to 428.
    /// </summary>
    [KeyProperty(0x1400000Bu, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterServoDeviceName1,
    [KeyProperty(0x1400000Cu, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterServoDeviceName2,
    [KeyProperty(0x1400000Du, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterServoDeviceName3,
    [KeyProperty(0x1400000Eu, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
    RobomasterServoPowerOnOff,
    /// <summary>
    /// Sensor adapter device names are six read-only strings with values 430 to 435.
    /// </summary>
    [KeyProperty(0x1500000Cu, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterSensorAdapterDeviceName1,
    [KeyProperty(0x1500000Du, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterSensorAdapterDeviceName2,
    [KeyProperty(0x1500000Eu, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterSensorAdapterDeviceName3,
    [KeyProperty(0x1500000Fu, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterSensorAdapterDeviceName4,
    [KeyProperty(0x15000010u, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterSensorAdapterDeviceName5,
    [KeyProperty(0x15000011u, typeof(BRIRERELStringParamValue), KeyAccessType.AccessType_Read)]
    RobomasterSensorAdapterDeviceName6,
    /// <summary>
    /// This is the last key carrying a KeyProperty. Its value is 436, so the count member after it
    /// gets 437.
    /// </summary>
    [KeyProperty(0x15000012u, typeof(BRIRERELBoolParamValue), KeyAccessType.AccessType_Action)]
    RobomasterSensorAdapterPowerOnOff,

	/// <summary>
	/// This member holds the number of members declared before it, BRIRERELKeyNone included. It
	/// stays correct only while every key with a KeyProperty comes before it and none of them has
	/// an explicit value other than the leading 0; the other spellings after it take explicit
	/// values and are not counted. It has no KeyProperty and is not a real key.
	/// </summary>
	BRIRERELKeysCount,

    /// <summary>
    /// Other spellings of the keys above that the app's parts use. Each equals the member it
    /// names, so it carries that member's id, value type and access; they come after
    /// BRIRERELKeysCount so they do not shift it.
    /// </summary>
    WirelessLinkChannelAutomaticSelectEnabled = BRIRERELAirLinkConnection,
    /// <summary>
    /// Both country code names equal the write-only key, value 243. Writing through either reaches
    /// 0x07000003, not 0x10000009.
    /// </summary>
    BRIRERELRobomasterSystemCountryCode = BRIRERELAirLinkCountryCode,
    WirelessLinkCountryCode = BRIRERELAirLinkCountryCode,
    /// <summary>
    /// These five names share value 242. Enum.ToString on a value with several names returns one of
    /// them, and which one is not specified. Comparing names as strings can therefore fail where
    /// comparing values succeeds.
    /// </summary>
    AirLinkSignalQuality = BRIRERELAirLinkSignalQuality,
    SignalQuality = BRIRERELAirLinkSignalQuality,
    WiFiLink_SignalQuality = BRIRERELAirLinkSignalQuality,
    WiFiSignalQuality = BRIRERELAirLinkSignalQuality,
    WifiSignalQuality = BRIRERELAirLinkSignalQuality,
    /// <summary>
    /// Each pair equals one armor action: cancel is 253 and enter is 252. A switch statement cannot
    /// list both names of a pair as separate case labels, because their constant values are equal.
    /// </summary>
    BRIRERELRobomasterArmorCancelResetID = BRIRERELArmorCancelResetID,
    DEF_CMD_Reset_Armor_ID_cancel = BRIRERELArmorCancelResetID,
    BRIRERELRobomasterArmorEnterResetID = BRIRERELArmorEnterResetID,
    DEF_CMD_Reset_Armor_ID_startup = BRIRERELArmorEnterResetID,
    /// <summary>
    /// These six names equal the armor version keys in order, values 245 to 250. The KeyProperty
    /// attribute sits on the target member's field, not on these fields.
    /// </summary>
    ArmorFirmwareVersion1 = BRIRERELArmorFirmwareVersion1,
    ArmorFirmwareVersion2 = BRIRERELArmorFirmwareVersion2,
    ArmorFirmwareVersion3 = BRIRERELArmorFirmwareVersion3,
    ArmorFirmwareVersion4 = BRIRERELArmorFirmwareVersion4,
    ArmorFirmwareVersion5 = BRIRERELArmorFirmwareVersion5,
    ArmorFirmwareVersion6 = BRIRERELArmorFirmwareVersion6,
    /// <summary>
    /// ARMORRESETIDNEXT equals the read-only status key, 255. The skip name equals the void skip
    /// action, 254.
    /// </summary>
    ARMORRESETIDNEXT = BRIRERELArmorResetStatus,
    BRIRERELRobomasterArmorResetIDSkip = BRIRERELArmorSkipCurrentID,
    /// <summary>
    /// These five names equal value 251, the read-only armor under attack key. As dictionary keys,
    /// the five and the target collide with each other.
    /// </summary>
    BATTLE_HP_DEDUCTION_REASON = BRIRERELArmorUnderAttack,
    BRIRERELArmorUnderAttackParamValue = BRIRERELArmorUnderAttack,
    BRIRERELRobomasterSystemUnderAttack = BRIRERELArmorUnderAttack,
    MobileAppDataArmorUnderAttack = BRIRERELArmorUnderAttack,
    RobomasterArmor = BRIRERELArmorUnderAttack,
    /// <summary>
    /// The camera names from here to 1004 each equal one camera key in the first run, with values
    /// from 3 to 33. None of them equals a camera key added later.
    /// </summary>
    BRIRERELCameraAntiFlickerType = BRIRERELCameraAntiFlicker,
    Camera_IsConnected = BRIRERELCameraConnection,
    BRIRERELCameraRecordingTimeInSeconds = BRIRERELCameraCurrentRecordingTimeInSeconds,
    BATTLE_CAMERA_ZOOM = BRIRERELCameraDigitalZoomFactor,
    BRIRERELCameraDigitalZoomLevel = BRIRERELCameraDigitalZoomFactor,
    RobomasterCameraDigitalZoom = BRIRERELCameraDigitalZoomFactor,
    CameraFirmwareVersion = BRIRERELCameraFirmwareVersion,
    BRIRERELCameraSDCardFormat = BRIRERELCameraFormatSDCard,
    RecordingState = BRIRERELCameraIsRecording,
    RecordVideo = BRIRERELCameraIsRecording,
    /// <summary>
    /// TakePhoto equals the read-only bool, value 6. It does not equal the start shoot action,
    /// value 5.
    /// </summary>
    TakePhoto = BRIRERELCameraIsShootingPhoto,
    Camera_StorageState_AvailableCaptureCount = BRIRERELCameraSDCardAvailablePhotoCount,
    Camera_StorageState_AvailableRecordingTimeInSeconds = BRIRERELCameraSDCardAvailableRecordingTimeInSeconds,
    Camera_StorageState_SDCardStateError = BRIRERELCameraSDCardHasError,
    /// <summary>
    /// This name equals the formatting bool, value 21. The name after it equals the inserted bool,
    /// value 24.
    /// </summary>
    CameraStoragePilotKitInsertStatus = BRIRERELCameraSDCardIsFormatting,
    Camera_StorageState_SDCardPresent = BRIRERELCameraSDCardIsInserted,
    CameraStoragePilotKitIsInsert = BRIRERELCameraSDCardIsInserted,
    BRIRERELCameraSDFreeMemory = BRIRERELCameraSDCardRemaingSpaceInMB,
    CameraRemainingSpace = BRIRERELCameraSDCardRemaingSpaceInMB,
    BRIRERELCameraAction_KeySwitchCamera = BRIRERELCameraSwitch,
    BRIRERELCameraVideoResolutionFramerate = BRIRERELCameraVideoFormat,
    BRIRERELCameraRecordBitRate = BRIRERELCameraVideoTransRate,
    /// <summary>
    /// These three names equal the gimbal angle actions: front pitch (93), front yaw (92) and
    /// increment (91).
    /// </summary>
    BRIRERELMainControllerAngleAbsoluteUpDown = BRIRERELGimbalAngleFrontPitchRotation,
    BRIRERELMainControllerAngleAbsoluteRightFront = BRIRERELGimbalAngleFrontYawRotation,
    BRIRERELMainControllerAngleRelativeCentral = BRIRERELGimbalAngleIncrementRotation,
    BATTLE_GIMBAL_INFO = BRIRERELGimbalAttitude,
    BRIRERELMainControllerGimbalAttitude = BRIRERELGimbalAttitude,
    GIMBAL_ATTITUDE = BRIRERELGimbalAttitude,
    GimbalAngles = BRIRERELGimbalAttitude,
    GimbalAttitude = BRIRERELGimbalAttitude,
    SDK_FPV_Gimbal_Attitude = BRIRERELGimbalAttitude,
    /// <summary>
    /// These gimbal names equal 95 (auto calibrate), 88 (calibration action), 97 (progress), 96
    /// (status) and so on. Two progress names share 97.
    /// </summary>
    GimbalStartAutoCalibration = BRIRERELGimbalAutoCalibrate,
    StartGimbalCalibration = BRIRERELGimbalCalibration,
    GimbalCalibrateProgress = BRIRERELGimbalCalibrationProgress,
    GimbalCalibrationProgress = BRIRERELGimbalCalibrationProgress,
    GimbalCalibrationStatus = BRIRERELGimbalCalibrationStatus,
    GimbalConnection = BRIRERELGimbalConnection,
    GimbalControlMode = BRIRERELGimbalControlMode,
    GimbalElectromagneticFirmwareVersion = BRIRERELGimbalESCFirmwareVersion,
    GimbalFirmwareVersion = BRIRERELGimbalFirmwareVersion,
    BRIRERELMainControllerGimbalReset = BRIRERELGimbalResetPosition,
    ResetGimbal = BRIRERELGimbalResetPosition,
    BRIRERELMainControllerSpeedRotation = BRIRERELGimbalSpeedRotation,
    GimbalMode = BRIRERELGimbalWorkMode,
    /// <summary>
    /// These names equal the arm servo id key, value 78. It is readable and writable, even though
    /// the names are spelt differently.
    /// </summary>
    ARM_SERVOS_ID = BRIRERELMainControllerArmServoID,
    ArmServoID = BRIRERELMainControllerArmServoID,
    ArmServoIDParam = BRIRERELMainControllerArmServoID,
    BRIRERELRobomasterArmServoID = BRIRERELMainControllerArmServoID,
    DJIKEY_ARM_SERVO_ID = BRIRERELMainControllerArmServoID,
    MC_ChassisCarControlMode = BRIRERELMainControllerChassisCarControlMode,
    /// <summary>
    /// These main controller names each equal one key with a value between 35 and 79.
    /// FlightControllerVersion equals the firmware version string, value 35.
    /// </summary>
    BRIRERELRobomasterSystemChassisPositionExAction = BRIRERELMainControllerChassisPosition,
    FlightControllerVersion = BRIRERELMainControllerFirmwareVersion,
    BRIRERELMainCtrlerGimbalAddressing = BRIRERELMainControllerServoAddressing,
    BRIRERELRobomasterSystemChannelsControl = BRIRERELMainControllerVirtualStick,
    BRIRERELMainControllerChassisWheelSpeed = BRIRERELMainControllerWheelSpeed,
    PerceptionSystemFirmwareVersion = BRIRERELPerceptionFirmwareVersion,
    PerceptionMarkerResult = BRIRERELPerceptionMarkerResult,
    /// <summary>
    /// These three names equal the product type key, value 2.
    /// </summary>
    DIJKey_For_Revison_Of_Product = BRIRERELProductType,
    Product = BRIRERELProductType,
    ProductParam = BRIRERELProductType,
    /// <summary>
    /// The arm names from here to 1056 equal arm keys with values 302 to 311. RoboticArmControlMode
    /// equals 311, not the action with value 304.
    /// </summary>
    BRIRERELRobomasterArmCalibrate = BRIRERELRobomasterArmCalibration,
    ARM_CONNECT = BRIRERELRobomasterArmConnection,
    ARM_CONNECTION = BRIRERELRobomasterArmConnection,
    ArmConnect = BRIRERELRobomasterArmConnection,
    RmRoboticArmStatus = BRIRERELRobomasterArmConnection,
    RobomasterArmConnection = BRIRERELRobomasterArmConnection,
    RoboticArmConnection = BRIRERELRobomasterArmConnection,
    RoboticArmConnectState = BRIRERELRobomasterArmConnection,
    RoboticArmControlMode = BRIRERELRobomasterArmControlMode,
    BRIRERELRobomasterArmControl = BRIRERELRobomasterArmCtrl,
    RobomasterArmPositionSubscribe = BRIRERELRobomasterArmPositionSubscribe,
    ROBOTIC_ARM_POSITION = BRIRERELRobomasterArmPositionSubscribe,
    ARM_REACH_LIMIT_X = BRIRERELRobomasterArmReachLimitX,
    ARM_REACH_LIMIT_Y = BRIRERELRobomasterArmReachLimitY,
    /// <summary>
    /// These battery names equal 265 (version) and 266 (power percent). Seven of them, from
    /// Battery_Power_Percent to RobotPower, share 266.
    /// </summary>
    BatteryFirmwareVersion = BRIRERELRobomasterBatteryFirmwareVersion,
    Battery_Power_Percent = BRIRERELRobomasterBatteryPowerPercent,
    BatteryPercent = BRIRERELRobomasterBatteryPowerPercent,
    BatteryPowerPercentage = BRIRERELRobomasterBatteryPowerPercent,
    BATTETYPERSENT = BRIRERELRobomasterBatteryPowerPercent,
    BRIRERELRobomasterSystemBattery = BRIRERELRobomasterBatteryPowerPercent,
    RmBatteryPowerPercent = BRIRERELRobomasterBatteryPowerPercent,
    RobotPower = BRIRERELRobomasterBatteryPowerPercent,
    BRIRERELRobomasterEnumsRebootDevice = BRIRERELRobomasterBatteryReboot,
    BRIRERELRobomasterSystemShutdown = BRIRERELRobomasterBatteryShutdown,
    /// <summary>
    /// These four names equal the read-only chassis mode (73) and chassis speed (74) keys.
    /// </summary>
    BRIRERELMainControllerChassisMode = BRIRERELRobomasterChassisMode,
    ROBOMASTER_CHASSIS_CURRENT_MODE = BRIRERELRobomasterChassisMode,
    BRIRERELMainControllerChassisSpeed = BRIRERELRobomasterChassisSpeed,
    ROBOMASTER_CHASSIS_CURRENT_SPEED = BRIRERELRobomasterChassisSpeed,
    /// <summary>
    /// These five names equal the claw connection key, 296.
    /// </summary>
    CLAW_CONNECTION = BRIRERELRobomasterClawConnection,
    ClawFirmwareVersionConnnected = BRIRERELRobomasterClawConnection,
    GimmalConnected = BRIRERELRobomasterClawConnection,
    GrappleConnectState = BRIRERELRobomasterClawConnection,
    RobomasterClawConnection = BRIRERELRobomasterClawConnection,
    BRIRERELRobomasterClawControl = BRIRERELRobomasterClawCtrl,
    ClawFirmwareVersion = BRIRERELRobomasterClawFirmwareVersion,
    /// <summary>
    /// CLAW_INFO_SUBSCRIBE equals the read key, 300. CLAW_SUBSCRIBE equals the enable action, 301.
    /// ROBOTIC_ARM_SUBSCRIBE equals the arm enable action, 310.
    /// </summary>
    CLAW_INFO_SUBSCRIBE = BRIRERELRobomasterClawInfoSubscribe,
    RobomasterClawInfoSubscribe = BRIRERELRobomasterClawInfoSubscribe,
    ROBOTIC_ARM_SUBSCRIBE = BRIRERELRobomasterEnableArmInfoSubscribe,
    CLAW_SUBSCRIBE = BRIRERELRobomasterEnableClawInfoSubscribe,
    GamePadActivationSettings = BRIRERELRobomasterGamePadActivationSettings,
    RobomasterGamePadActivationSettings = BRIRERELRobomasterGamePadActivationSettings,
    /// <summary>
    /// These four names equal the gamepad battery percent key, 293.
    /// </summary>
    BatteryLevelForGamepad = BRIRERELRobomasterGamePadBatteryPercent,
    GAMEPAD_BATTERYPERCENT = BRIRERELRobomasterGamePadBatteryPercent,
    GamepadBatteryPercent = BRIRERELRobomasterGamePadBatteryPercent,
    GamePadBatteryRemaining = BRIRERELRobomasterGamePadBatteryPercent,
    GAMEPAD_BATTERYWARNING = BRIRERELRobomasterGamePadBatteryWarning,
    /// <summary>
    /// This name equals the robot battery percent key, 266, not a gamepad key. It is declared among
    /// the gamepad names.
    /// </summary>
    LOWBATTERY = BRIRERELRobomasterBatteryPowerPercent,
    GAMEPAD_C1 = BRIRERELRobomasterGamePadC1,
    GAMEPAD_C2 = BRIRERELRobomasterGamePadC2,
    /// <summary>
    /// These four names equal the gamepad connection key, 272.
    /// </summary>
    FireDeviceList = BRIRERELRobomasterGamePadConnection,
    GAMEPAD_CONNECT = BRIRERELRobomasterGamePadConnection,
    IsGamepadConnected = BRIRERELRobomasterGamePadConnection,
    PairingStateForGamepad = BRIRERELRobomasterGamePadConnection,
    GamePad_AltitudeLinearRatio = BRIRERELRobomasterGamePadCtrlSensitivityPitch,
    GamePad_YawRotationRatio = BRIRERELRobomasterGamePadCtrlSensitivityYaw,
    GAMEPAD_FIRE = BRIRERELRobomasterGamePadFire,
    GAMEPADQueryVersion = BRIRERELRobomasterGamePadFirmwareVersion,
    RobomasterGamePadFirmwareVersion = BRIRERELRobomasterGamePadFirmwareVersion,
    GAMEPAD_FN = BRIRERELRobomasterGamePadFn,
    GAMEPAD_KEYBOARDCONNECT = BRIRERELRobomasterGamePadHasKeyboard,
    GAMEPAD_MOUSECONNECT = BRIRERELRobomasterGamePadHasMouse,
    GAMEPAD_MOUSELEFTBUTTON = BRIRERELRobomasterGamePadMouseLeftButton,
    GAMEPAD_MOUSERIGHTBUTTON = BRIRERELRobomasterGamePadMouseRightButton,
    GAMEPAD_NOCALIBRATE = BRIRERELRobomasterGamePadNoCalibrate,
    GAMEPAD_NOTATMIDDLE = BRIRERELRobomasterGamePadNotAtMiddle,
    InfraredShoot = BRIRERELRobomasterInfraredGunInfraredGunFire,
    /// <summary>
    /// These names equal the encode flag (65) and encoding status (64). EscEncodingStatus also
    /// equals 64.
    /// </summary>
    BRIRERELMainControllerEscEncodingFlag = BRIRERELRobomasterMainControllerEscEncodeFlag,
    BRIRERELMainControllerEscEncodingStatus = BRIRERELRobomasterMainControllerEscEncodingStatus,
    EscEncodingStatus = BRIRERELRobomasterMainControllerEscEncodingStatus,
    /// <summary>
    /// Each IMU calibration key from 67 to 71 has two names here, one with a main controller prefix
    /// and one short.
    /// </summary>
    BRIRERELMainControllerIMUCalibrationCurrSide = BRIRERELRobomasterMainControllerIMUCalibrationCurrSide,
    IMUCalibrationCurrSide = BRIRERELRobomasterMainControllerIMUCalibrationCurrSide,
    BRIRERELMainControllerIMUCalibrationFailCode = BRIRERELRobomasterMainControllerIMUCalibrationFailCode,
    IMUCalibrationAbnormality = BRIRERELRobomasterMainControllerIMUCalibrationFailCode,
    BRIRERELMainControllerIMUCalibrationFinishFlag = BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag,
    IMUCalibrationInfo = BRIRERELRobomasterMainControllerIMUCalibrationFinishFlag,
    BRIRERELMainControllerIMUCalibrationProgress = BRIRERELRobomasterMainControllerIMUCalibrationProgress,
    IMUCalibrationProgress = BRIRERELRobomasterMainControllerIMUCalibrationProgress,
    BRIRERELMainControllerIMUCalibrationStatus = BRIRERELRobomasterMainControllerIMUCalibrationState,
    IMUCalibrationStatus = BRIRERELRobomasterMainControllerIMUCalibrationState,
    /// <summary>
    /// Open and close calibration equal the IMU start (66) and stop (72) actions.
    /// </summary>
    BRIRERELRobomasterOpenCalibration = BRIRERELRobomasterMainControllerStartIMUCalibration,
    BRIRERELRobomasterCloseCalibration = BRIRERELRobomasterMainControllerStopIMUCalibration,
    /// <summary>
    /// These names equal sensor adapter keys 333, 341 and 332, and servo keys 325, 322 and 324.
    /// </summary>
    BRIRERELRobomasterSensorAdapterDataSubscribe = BRIRERELRobomasterSensorAdapterInfoSubscribe,
    RobomasterSensorAdapterInfoSubscribe = BRIRERELRobomasterSensorAdapterInfoSubscribe,
    BRIRERELRobomasterSystemSensorAdapterLEDColor = BRIRERELRobomasterSensorAdapterLEDColor,
    RobomasterSensorAdapterOnlineModules = BRIRERELRobomasterSensorAdapterOnlineModules,
    RobomasterServoInfoSubscribe = BRIRERELRobomasterServoInfoSubscribe,
    BRIRERELRobomasterSystemArmLEDColor = BRIRERELRobomasterServoLEDColor,
    RobomasterServoOnlineModules = BRIRERELRobomasterServoOnlineModules,
    SERVO_ONLINE_MODULES = BRIRERELRobomasterServoOnlineModules,
    ServoOnlineModules = BRIRERELRobomasterServoOnlineModules,
    SimulateServoOnlineModules = BRIRERELRobomasterServoOnlineModules,
    /// <summary>
    /// These system names each equal one key from the first system run, with values 100 to 191.
    /// </summary>
    SenderSystemAbilitiesAttack = BRIRERELRobomasterSystemAbilitiesAttack,
    BRIRERELRobomasterClawAddressing = BRIRERELRobomasterSystemAddressing,
    DEF_CMD_SET_ADDRESSING_PARAM = BRIRERELRobomasterSystemAddressing,
    BRIRERELRobomasterAppStatus = BRIRERELRobomasterSystemAppStatus,
    RobomasterFire = BRIRERELRobomasterSystemBarrelFire,
    RobomasterBuffActive = BRIRERELRobomasterSystemBuffs,
    Robomaster1860FirmwareVersionCan = BRIRERELRobomasterSystemCANFirmwareVersion,
    BRIRERELRobomasterSystemSkillTable = BRIRERELRobomasterSystemConfigSkillTable,
    /// <summary>
    /// These 22 names equal the system connection key, value 100. Enum.GetNames lists all of them
    /// alongside the target.
    /// </summary>
    Connect = BRIRERELRobomasterSystemConnection,
    Connection = BRIRERELRobomasterSystemConnection,
    ConnectionState = BRIRERELRobomasterSystemConnection,
    ConnectState = BRIRERELRobomasterSystemConnection,
    ConnectStatus = BRIRERELRobomasterSystemConnection,
    DJIKEY_ROBOT_ISCONNECT = BRIRERELRobomasterSystemConnection,
    IS_CONNECT = BRIRERELRobomasterSystemConnection,
    IS_ROBOT_CONNECTED = BRIRERELRobomasterSystemConnection,
    ISCONNECT = BRIRERELRobomasterSystemConnection,
    IsConnected = BRIRERELRobomasterSystemConnection,
    MASTER_CHASSIS_Connect = BRIRERELRobomasterSystemConnection,
    MFBProperty_IsRobot = BRIRERELRobomasterSystemConnection,
    ON_CONNECT = BRIRERELRobomasterSystemConnection,
    RobomasterSystem_Connection = BRIRERELRobomasterSystemConnection,
    ROBOT_CONNECT = BRIRERELRobomasterSystemConnection,
    RobotConnect = BRIRERELRobomasterSystemConnection,
    RobotConnectState = BRIRERELRobomasterSystemConnection,
    ROBOTISCONNECT = BRIRERELRobomasterSystemConnection,
    RobotIsConnect = BRIRERELRobomasterSystemConnection,
    SDK_Flight_Control_Active = BRIRERELRobomasterSystemConnection,
    System_Connection = BRIRERELRobomasterSystemConnection,
    SystemConnection = BRIRERELRobomasterSystemConnection,
    BRIRERELRobomasterControlScratch = BRIRERELRobomasterSystemControlScratch,
    Control_Scratch = BRIRERELRobomasterSystemControlScratch,
    /// <summary>
    /// The bullet names equal 137. The five HP names from here to 1172 equal current HP, 135.
    /// </summary>
    BATTLE_AMMO_INFO = BRIRERELRobomasterSystemCurrentBullets,
    BRIRERELRobomasterSystemProjectileRemained = BRIRERELRobomasterSystemCurrentBullets,
    BATTLE_ROBOT_CURR_HP = BRIRERELRobomasterSystemCurrentHP,
    CurrentHp = BRIRERELRobomasterSystemCurrentHP,
    HP = BRIRERELRobomasterSystemCurrentHP,
    RobomasterSystem_CurrentHP = BRIRERELRobomasterSystemCurrentHP,
    RobomasterSystemCurrentHP = BRIRERELRobomasterSystemCurrentHP,
    /// <summary>
    /// These names equal system keys with values 100 to 191. Each maps to exactly one key.
    /// </summary>
    RobomasterCustomSkill = BRIRERELRobomasterSystemCustomSkillInfo,
    BRIRERELRobomasterSystemCustomUIAttributeInfo = BRIRERELRobomasterSystemCustomUIAttribute,
    DJIKEY_CUSTOMUI_ATTRIBUTE_INFO = BRIRERELRobomasterSystemCustomUIAttribute,
    BRIRERELRobomasterSystemCustomFunctionEvent = BRIRERELRobomasterSystemCustomUIFunctionEvent,
    ACTION_APP_DEACTIVATION = BRIRERELRobomasterSystemDeactivate,
    BRIRERELRobomasterSystemEnableAcceleratorInfoPush = BRIRERELRobomasterSystemEnableAcceleratorSubscribe,
    GrogAccelerometerInfo = BRIRERELRobomasterSystemEnableAcceleratorSubscribe,
    BRIRERELRobomasterSystemEnableGyroAttitudeAnglePush = BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe,
    GrogGyroAttitudeAnglePushEnabled = BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe,
    BRIRERELRobomasterSystemEnableGyroRotationRatePush = BRIRERELRobomasterSystemEnableGyroRotationRateSubscribe,
    GrogGyroRotationRatePushEnabled = BRIRERELRobomasterSystemEnableGyroRotationRateSubscribe,
    GET_SYSTEM_EXCEPTIONS = BRIRERELRobomasterSystemExceptions,
    RobomasterSystemExceptions = BRIRERELRobomasterSystemExceptions,
    ROBOTMASTER_SYSTEM_EXECTIONS = BRIRERELRobomasterSystemExceptions,
    FirmwareVersion = BRIRERELRobomasterSystemFirmwareVersion,
    Robomaster1860FirmwareVersion = BRIRERELRobomasterSystemFirmwareVersion,
    AIRobot_GetLightColor = BRIRERELRobomasterSystemGameColorConfig,
    BRIRERELRobomasterSystemPlayerColor = BRIRERELRobomasterSystemGameColorConfig,
    GameColorConfig = BRIRERELRobomasterSystemGameColorConfig,
    BRIRERELRobomasterSystemGameResult = BRIRERELRobomasterSystemGameEnd,
    GameRoleConfig = BRIRERELRobomasterSystemGameRoleConfig,
    RM_ROBOT_OVERHEAT_COOL_DOWN = BRIRERELRobomasterSystemGunCoolDown,
    Control_InquiryDspMd5 = BRIRERELRobomasterSystemInquiryDspMd5,
    Control_InquiryDspResourceMd5 = BRIRERELRobomasterSystemInquiryDspResourceMd5,
    Control_InstallScratchSkill = BRIRERELRobomasterSystemInstallScratchSkill,
    ROBOENCRYPTED = BRIRERELRobomasterSystemIsEncryptedFirmware,
    /// <summary>
    /// This name equals the read-only bool, 178. LowPowerConsumption, further down, equals the
    /// readable and writable key, 175.
    /// </summary>
    LowerPowerConsumption = BRIRERELRobomasterSystemIsLowPowerConsumption,
    Die = BRIRERELRobomasterSystemKill,
    AllLEDColor = BRIRERELRobomasterSystemLEDColor,
    BRIRERELRobomasterSystemArmorLedControl = BRIRERELRobomasterSystemLEDColor,
    BRIRERELRobomasterSystemLeftHeadLightBrightness = BRIRERELRobomasterSystemLeftHeadlightBrightness,
    LowPowerConsumption = BRIRERELRobomasterSystemLowPowerConsumption,
    BRIRERELRobomasterSystemMobileAcceleratorInfo = BRIRERELRobomasterSystemMobileAccelerInfo,
    BRIRERELRobomasterSystemMobileGyroAttitudeAngle = BRIRERELRobomasterSystemMobileGyroAttitudeAngleInfo,
    BRIRERELRobomasterSystemMobileGyroRotationRate = BRIRERELRobomasterSystemMobileGyroRotationRateInfo,
    MediaFilePlaybackCtrlPlay = BRIRERELRobomasterSystemPlaySound,
    MediaFilePlaybackStatus = BRIRERELRobomasterSystemPlaySoundStatus,
    MediaFilePlaybackTransformFile = BRIRERELRobomasterSystemPushFile,
    FPVReturnEnable = BRIRERELRobomasterSystemReturnEnabled,
    RobomasterSystem_ReturnEnabled = BRIRERELRobomasterSystemReturnEnabled,
    ResetHp = BRIRERELRobomasterSystemRevive,
    BRIRERELRobomasterSystemRightHeadLightBrightness = BRIRERELRobomasterSystemRightHeadlightBrightness,
    Control_Scratch_Callback = BRIRERELRobomasterSystemScratchCallback,
    BRIRERELRobomasterSystemScratchError = BRIRERELRobomasterSystemScratchErrorInfo,
    ScratchErrorInformation = BRIRERELRobomasterSystemScratchErrorInfo,
    BRIRERELRobomasterSystemScratchLog = BRIRERELRobomasterSystemScratchExecuteState,
    ScratchExecutionLog = BRIRERELRobomasterSystemScratchExecuteState,
    Robomaster1860FirmwareVersionSk = BRIRERELRobomasterSystemScratchFirmwareVersion,
    ScratchOutputInformation = BRIRERELRobomasterSystemScratchOutputInfo,
    DJIKEY_IS_SCRATCH_RUNNING = BRIRERELRobomasterSystemScratchState,
    IS_SCRATCH_RUNNING = BRIRERELRobomasterSystemScratchState,
    ScratchState = BRIRERELRobomasterSystemScratchState,
    BRIRERELSystemSerialNumber = BRIRERELRobomasterSystemSerialNumber,
    BRIRERELCameraSightBeadPosition = BRIRERELRobomasterSystemSightBeadPosition,
    Sight_Position = BRIRERELRobomasterSystemSightBeadPosition,
    VisionOverlayRedicleAtNormalizedFocalPoint = BRIRERELRobomasterSystemSightBeadPosition,
    Robot_System_Sound_Enabled = BRIRERELRobomasterSystemSoundEnabled,
    BRIRERELRobomasterSpeakerLanguage = BRIRERELRobomasterSystemSpeakerLanguage,
    SpeakerLanguage = BRIRERELRobomasterSystemSpeakerLanguage,
    BRIRERELRobomasterSpeakerVolume = BRIRERELRobomasterSystemSpeakerVolumn,
    SpeakerVolume = BRIRERELRobomasterSystemSpeakerVolumn,
    BRIRERELRobomasterSystemAbilitiesCustomStop = BRIRERELRobomasterSystemStopSinglePlayerCustomSkill,
    /// <summary>
    /// This name equals the task status key at 0x05000034, value 151.
    /// </summary>
    CA_BRIRERELLeftWheelSpeed = BRIRERELRobomasterSystemTaskStatus,
    ROBOMASTER_SYSTEM_TOTAL_DRIVING_TIME = BRIRERELRobomasterSystemTotalDrivingTime,
    /// <summary>
    /// These five names equal total HP, 136. They are separate from the current HP names, 135.
    /// </summary>
    BATTLE_ROBOT_MAX_HP = BRIRERELRobomasterSystemTotalHP,
    MaxHP = BRIRERELRobomasterSystemTotalHP,
    RobomasterSystem_TotalHP = BRIRERELRobomasterSystemTotalHP,
    RobomasterSystemTotalHP = BRIRERELRobomasterSystemTotalHP,
    TotalHp = BRIRERELRobomasterSystemTotalHP,
    ROBOMASTER_SYSTEM_TOTAL_MILEAGE = BRIRERELRobomasterSystemTotalMileage,
    /// <summary>
    /// These four names equal the readable and writable key at 0x05000007, value 106.
    /// </summary>
    BATTLE_INFRARED_RAYS_HIT = BRIRERELRobomasterSystemUnderAbilitiesAttack,
    BRIRERELRobomasterSystemAbilityAttackDeviceID = BRIRERELRobomasterSystemUnderAbilitiesAttack,
    MobileAppDataSystemAbilitiesAttack = BRIRERELRobomasterSystemUnderAbilitiesAttack,
    RobomasterInfraredRay = BRIRERELRobomasterSystemUnderAbilitiesAttack,
    Control_UninstallProgramableSkill = BRIRERELRobomasterSystemUninstallScratchSkill,
    Control_UploadScratch = BRIRERELRobomasterSystemUploadScratch,
    Control_ScratchByFTP = BRIRERELRobomasterSystemUploadScratchByFTP,
    /// <summary>
    /// These four names equal working devices, 149. The later working devices state key, 384, has
    /// no name here.
    /// </summary>
    GET_WORKING_DEVICES = BRIRERELRobomasterSystemWorkingDevices,
    OnlineModules = BRIRERELRobomasterSystemWorkingDevices,
    RobomasterSystemWorkingDevices = BRIRERELRobomasterSystemWorkingDevices,
    RobotComponentList = BRIRERELRobomasterSystemWorkingDevices,
    BRIRERELRobomasterTOFDistance = BRIRERELRobomasterTOFInfoSubscribe,
    RobomasterTOFInfoSubscribe = BRIRERELRobomasterTOFInfoSubscribe,
    RobomasterTOFOnlineModules = BRIRERELRobomasterTOFOnlineModules,
    TOFOnlineModules = BRIRERELRobomasterTOFOnlineModules,
    WaterGunFirmwareVersion = BRIRERELRobomasterWaterGunFirmwareVersion,
    ShootInfoFrequency = BRIRERELRobomasterWaterGunShootFrequency,
    ShootInfoSpeed = BRIRERELRobomasterWaterGunShootSpeed,
    Shoot = BRIRERELRobomasterWaterGunWaterGunFire,
    BRIRERELRobomasterSystemAttackAction = BRIRERELRobomasterWaterGunWaterGunFireWithTimes,
    /// <summary>
    /// These vision names equal keys with values 192 to 209. Two names, among them SafeModeSetData,
    /// equal the tracking rect key, 206.
    /// </summary>
    BRIRERELVisionAutoAimLock = BRIRERELVisionAimbotRunningStatus,
    DebugRectInfo = BRIRERELVisionDebugRect,
    BRIRERELVisionAlgorithmDetectionEnable = BRIRERELVisionDetectionEnable,
    VisionSetting = BRIRERELVisionDetectionEnable,
    VisionSystemFirmwareVersion = BRIRERELVisionFirmwareVersion,
    HmsStatus = BRIRERELVisionHeadAndShoulderStatus,
    BRIRERELRobomasterSystemLaserXY = BRIRERELVisionLaserPosition,
    RobomasterLaserPosition = BRIRERELVisionLaserPosition,
    VisionMarker = BRIRERELVisionMarkerRunningStatus,
    BRIRERELVisionPeaceBlueDistance = BRIRERELVisionTrackingDistance,
    BRIRERELVisionPeaceBlue = BRIRERELVisionUserTrackingRect,
    SafeModeSetData = BRIRERELVisionUserTrackingRect,
    /// <summary>
    /// These WiFi names equal keys with values 221 to 233. LinkMode and seven others share 223.
    /// </summary>
    WiFiLink_ChannelSelectionMode = BRIRERELWiFiLinkChannelSelectionMode,
    WiFiLinkChannelSelectionMode = BRIRERELWiFiLinkChannelSelectionMode,
    WiFiLink_CurrentChannelNumber = BRIRERELWiFiLinkCurrentChannelNumber,
    WiFiLinkChannel = BRIRERELWiFiLinkCurrentChannelNumber,
    WiFiSettingClear = BRIRERELWiFiLinkDeleteNetworkConfig,
    MainLinkQuality = BRIRERELWiFiLinkInterference,
    BRIRERELRobomasterWiFiLinkMode = BRIRERELWiFiLinkMode,
    LinkMode = BRIRERELWiFiLinkMode,
    RobotLinkMode = BRIRERELWiFiLinkMode,
    SystemConnectionType = BRIRERELWiFiLinkMode,
    WifiConnectMode = BRIRERELWiFiLinkMode,
    WiFiLink_WorkMode = BRIRERELWiFiLinkMode,
    WifiLinkMode = BRIRERELWiFiLinkMode,
    WiFiMode = BRIRERELWiFiLinkMode,
    BRIRERELRobomasterWiFiLinkPassword = BRIRERELWiFiLinkPassword,
    RmWifiPassword = BRIRERELWiFiLinkPassword,
    WiFiLink_Password = BRIRERELWiFiLinkPassword,
    WiFiPassword = BRIRERELWiFiLinkPassword,
    BRIRERELRobomasterWiFiLinkReboot = BRIRERELWiFiLinkReboot,
    WiFiLink_SNR = BRIRERELWiFiLinkSNR,
    WiFiLinkSNR = BRIRERELWiFiLinkSNR,
    BRIRERELWiFiLinkSNREEnabled = BRIRERELWiFiLinkSNRPushEnabled,
    WiFiEnableSNRInfo = BRIRERELWiFiLinkSNRPushEnabled,
    BRIRERELRobomasterWiFiLinkSSID = BRIRERELWiFiLinkSSID,
    RmWifiSSID = BRIRERELWiFiLinkSSID,
    WiFiLink_SSID = BRIRERELWiFiLinkSSID,
    WiFiSSID = BRIRERELWiFiLinkSSID,
    /// <summary>
    /// These names equal the ESC version keys 213 to 216 and the motor info keys 217 to 220, in
    /// order.
    /// </summary>
    ElectronicTurnFirmwareVersion1 = DJIESCFirmwareVersion1,
    ElectronicTurnFirmwareVersion2 = DJIESCFirmwareVersion2,
    ElectronicTurnFirmwareVersion3 = DJIESCFirmwareVersion3,
    ElectronicTurnFirmwareVersion4 = DJIESCFirmwareVersion4,
    MC_EscInfo_M1 = DJIESCMotorInfomation1,
    MC_EscInfo_M2 = DJIESCMotorInfomation2,
    MC_EscInfo_M3 = DJIESCMotorInfomation3,
    MC_EscInfo_M4 = DJIESCMotorInfomation4,
    /// <summary>
    /// These five names equal the first run of SDR keys, 234 to 239. The later SdrSetCountryCode,
    /// 416, is a separate member.
    /// </summary>
    SdrSetBandWidth = DJISDRLinkBandwidth,
    SdrSetFrequencySelectionMode = DJISDRLinkChannelSelectionMode,
    SdrSetFrequency = DJISDRLinkCurrentFreqPoint,
    SdrSupportedFreqBandIs5G = DJISDRLinkIsDualFreqSupported,
    SdrSNRValue = DJISDRLinkSNR,
    /// <summary>
    /// The last extra name equals MCLog, 361. That value is below 437, so it stays within the range
    /// counted by BRIRERELKeysCount.
    /// </summary>
    FlightControllerLog = MCLog,
}
}
