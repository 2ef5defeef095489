/*
 * Abstract MonoBehaviour base that defines the full command and query surface a robot controller
 * must provide: event listeners keyed by BRIRERELKeys, connection setup, and commands for gimbal,
 * chassis, arm, LEDs, Wi-Fi, battle, media, sensors and power. It also keeps a little shared state
 * for subclasses, namely a record flag, control and gun locks, and working-device lists. It offers
 * a static helper that turns a player ID into a team ID. Callers obtain a concrete instance
 * through ControllerFactory and talk to it only through these members.
 */
using Base.TOOL;
using COMMON;
using BRIREREL;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Base.CONTROL
{
    public abstract class IControl : MonoBehaviour
    {
        /// <summary>
        /// Backing field for CanRecord, which subclasses may override to add behaviour around it.
        /// </summary>
        protected bool mCanRecord;
        /// <summary>
        /// Has no initializer, so it stays null until a subclass assigns it.
        /// </summary>
        protected Dictionary<BRIRERELRobotDeviceType, List<int>> mWorkingDeviceState;//每个设备的错误码列表
        /// <summary>
        /// Also starts as null until a subclass assigns it, unlike WorkingDeviceList below.
        /// </summary>
        protected List<int> WorkingDeviceMessageList;
        /// <summary>
        /// Auto-property that starts as false.
        /// </summary>
        public bool ControlLock { set; get; }
        /// <summary>
        /// Starts as true through its backing field, so the gun counts as locked until something
        /// clears it.
        /// </summary>
        public bool GunLock { get { return mGunLock; } set { mGunLock = value; } }
        bool mGunLock = true;
        public float GunLockCoundown { set; get; }
       
        public virtual bool CanRecord
        {
            get
            {
                return mCanRecord;
            }
            set
            {
                mCanRecord = value;
            }
        }

        /// <summary>
        /// Splits 16 player slots evenly among teams and returns which slot block the player falls
        /// in. A value of -1 for either argument means unknown and returns -1.
        /// </summary>
        public static int GetTeamID(int teamCount, int playerID)
        {
            if (playerID != -1 && teamCount != -1)
            {
                // Integer division truncates at both steps. With teamCount 2 the block size is 8,
                // so player 9 is team 1. With teamCount 4 the block size is 4, so player 9 is team
                // 2. With teamCount 3 the block size is 5, so player 15 gets team 3.
                return (playerID / (16 / (teamCount * 1)));
            }
            return -1;
        }

        /// <summary>
        /// The callback is paired with a listener object, and RemoveListener takes the same three
        /// arguments to undo a registration.
        /// </summary>
        public abstract void AddListener(BRIRERELKeys key, BaseEventMachine.OnEvent callback, object listener);
        public abstract void RemoveListener(BRIRERELKeys key, BaseEventMachine.OnEvent callback, object listener);
        /// <summary>
        /// Like PullValue, this returns nothing, so any value for the key reaches the caller only
        /// through the callback.
        /// </summary>
        public abstract void GetAvailableValue(BRIRERELKeys key, BaseEventMachine.OnEvent callback);
        public abstract void PullValue(BRIRERELKeys key, BaseEventMachine.OnEvent callback);
        public abstract bool IsConnect();

        public abstract LinkMode GetLinkMode();

        public abstract GimbalAttitude GetGimbalAttitude();
        public abstract int GimbalControlMode
        {
            set;
            get;
        }

        /// <summary>
        /// Default arguments are taken from the declared type at the call site, so calls made
        /// through IControl use these defaults, whatever an override declares.
        /// </summary>
        public abstract void CreateConnect(string search = "VirtualRobot", string scene = "Unreal Tournament");

        public abstract void SendWifiSSID(string ssid);

        public abstract void SendWifiPassword(string password);

        public abstract void SendWifiReboot();

        public abstract void SendRebootDevice();

        public abstract void SendCountryCode(string countryCode);

        /// <summary>
        /// When called through IControl, omitted ctrlMode and reserved are passed as 0.
        /// </summary>
        public abstract void SendPose(float lv, float lh, float rv, float rh, bool isLeftCtl, bool isRightCtl, ulong ctrlMode = 0, ulong reserved = 0);

        public abstract void SendRobotArmPose(bool valid_x, bool valid_y, bool valid_z, bool valid_claw, bool mode, float chanel1, float chanel2, float chanel3, float chanel4);
        public abstract void SendRoboticArmCalibrate(System.Action<bool> callback);
        public abstract void SendRoboticArmInstall(int mainServoID, int viceServoID, System.Action<bool> callback);
        public abstract void SendRoboticArmUnInstall(System.Action<bool> callback);
        public abstract void SendRoboticArmControlMode(BRIRERELArmControlMode mode, System.Action<bool> callback);

        public abstract void SendDeviceLEDColor(BRIRERELRobotDeviceType deviceType, DJILEDColorParamValue colorParamValue);

        /// <summary>
        /// isFromRecorder defaults to 0 for callers that go through this base type.
        /// </summary>
        public abstract void SendFire(long id, int isFromRecorder = 0);

        public abstract void SendInfraredRay(int skillID);

        /// <summary>
        /// isSmooth defaults to true when omitted by a caller holding an IControl reference.
        /// </summary>
        public abstract void SendCameraDigitalZoom(long zoom, bool isSmooth = true);

        public abstract void SendBattleBegin(int teamCount, int PlayerID);

        public abstract void SendBattleEnd(int result);

        public abstract void SendBattleConfigSkillTable();

        public abstract void SendRobotColor(Color color);

        public abstract void SendRobotHeadLightBrightness(float brightness);
        public abstract void SendLEDColor(BRIRERELArmorLED deviceID, ushort time, Color color);

        public abstract void SendLEDClose(BRIRERELArmorLED deviceID);

        public abstract void SendLEDReset();

        public abstract void SendGimbalReset();

        public abstract void SendGimbalSpeedPose(int speed, int axis);

        public abstract void SendGimbalAnglePose(int angle, int axis,float duration);

        public abstract void SendGimbalAbsoluteAnglePose(int angle, int axis, float duration);

        public abstract void SendStopGimbal();

        /// <summary>
        /// The success callback is optional and defaults to null.
        /// </summary>
        public abstract void SendUnderpanControlMode(ControlMode mode, Action sucessCallBack = null);

        public abstract void SendUnderpanMode(UnderpanMode mode);

        public abstract void SendUnderpanMove(float speedX, float speedY, float speedZ);

        public abstract void SendUnderpanPosition(float pX, float pY, float pYaw);

        public abstract void SendUnderpanStop();

        public abstract void SendWaterGunFire(int times);

        public abstract void SendCustomSkill(System.Action<bool> sucessAction = null);

        public abstract void StopCustomSkill(System.Action<bool> sucessAction = null);

        public abstract void SendRunScript(string key, string sign, bool start, System.Action<bool> callback);

        public abstract string GetRunningSkillKey();

        public abstract void SetRobotState(RobotState robotState);

        public abstract void SendKill();

        public abstract void SendDetectionEnable(BRIRERELDetectionType type, System.Action<bool> callback = null);

        public abstract void SendUserConfirmAutoAim(BRIRERELDetectionType type, bool isActive = true, System.Action<bool> callback = null);

        public abstract void SendAutoFollowTracking(Vector2 point, System.Action<bool> callback = null);

        public abstract void SendVisionTrackingDistance(float value);

        /// <summary>
        /// Initialized to an empty list here, so it is never null before a subclass fills it.
        /// </summary>
        protected List<BRIRERELRobotDeviceType> WorkingDeviceList = new List<BRIRERELRobotDeviceType>();
        public abstract List<BRIRERELRobotDeviceType> GetWorkingDeviceIDList();

        /// <summary>
        /// Each device type maps to its own list of codes, so one device can report several at
        /// once.
        /// </summary>
        public abstract Dictionary<BRIRERELRobotDeviceType, List<int>> GetWorkingDeviceState();//获取所有子系统状态信息

        public abstract List<int> GetWorkingDeviceMessageList();

        public abstract void TakePhoto();

        public abstract void StartRecordVideo();

        public abstract void StopRecordVideo();

        public abstract void SendEscEncodingFlag(int flag);

        public abstract void SendAddressing(BRIRERELRobotDeviceType deviceType, BRIRERELAddressingParamValue addressingParamValue, System.Action<bool> callback);

        public abstract void SendMainControllerWheelSpeed(BRIRERELChassisWheelSpeedParamValue value);

        public abstract void SendVideoResolution(int type);

        public abstract void SendAntiFlicker(int Type);

        public abstract void SendAudio(bool value);

        public abstract void SendFirmwareUpgrade();

        public abstract void SendSDCardFormat();

        public abstract void SendCurrState(BRIRERELAppPage state, BRIRERELAppScene scene);

        public abstract BRIRERELAppPage GetCurrState();

        public abstract void SendSystemSafeMode(BRIRERELSystemSafeMode mode);

        //机械爪
        public abstract void SendControlClaw(float claw, float height);

        public abstract void SendArmorEnterResetID();
        public abstract void SendArmorCancelResetID();
        public abstract void SendArmorResetIDSkip();

        public abstract void SendGamePadParameter(BRIRERELKeys key, BRIRERELParamValue paramValue);

        public abstract void SendJudgeConfiguration(string value, System.Action<bool> callback);

        public abstract void SendBattleInfo(string value, System.Action<bool> callback);

        public abstract void SendSightRect(Vector2 value);

        public abstract void SendDeviceSpeakerLanguage(BRIRERELLanguageType value);
        public abstract void SendDeviceSpeakerVolumn(long value);

        //底盘行进速度系数
        public abstract void SendSystemChassisSpeedLevel(long value);

        //底盘参数
        public abstract void SendSystemChassisParam(BRIRERELKeys key, float value);
        //断连保护
        public abstract void SendAutoBackWhenDisconnect(bool value);
        public abstract void SendAcceleratorInfo(float x, float y, float z);
        public abstract void SendGyroAttitudeAngle(float x, float y, float z);
        public abstract void SendGyroRotationRate(float x, float y, float z);

        public abstract void EnableAccelerometerInfoPush(bool enable);
        public abstract void EnableGyroAttitudeAnglePush(bool enable);
        public abstract void EnableGyroRotationRatePush(bool enable);

        public abstract void SendCustomUIFunctionEventInfo(BRIRERELCustomUIFunctionEventInfoParamValue functionEventInfoParamValue);


        public abstract void SendRobomasterSystemBarrelCoolDown();
        public abstract void RobomasterSystemResetBarrelOverheat();
        public abstract void StartGimbalAutoCalibrate(Action<bool> callback);
        public abstract void StartMainControllerIMUCalibrate(Action<bool> callback);
        public abstract void StopMainControllerIMUCalibrate(Action<bool> callback);

        public abstract void SendRobomasterSystemFunctionEnable(BRIRERELFunctionEnableParamValue pFunctionEnableParam);

        public abstract void SendRobotShutdown(Action<bool> callback);

        public abstract void SendwifiChannelSelectionMode(BRIRERELWiFiChannelSelectionMode mode);

        public abstract void SendWiFiLinkSNRPushEnabled(bool value);

        public abstract void SendWiFiLinkCurrentChannelNumber(long value);

        /// <summary>
        /// When omitted, time is passed as 300 and callback as null; the unit of time is not stated
        /// here.
        /// </summary>
        public abstract void SetLowPowerConsumption(bool isOn, int time = 300, Action<bool> callback = null);

        public abstract void SetLowPowerConsumptionEnterOrExit(bool isEnter, Action<bool> callback = null);

    }
}
