using System;
using System.Collections;
using System.Collections.Generic;
using COMMON;
using BRIREREL;
using BRIREREL.Foundations;
using UnityEngine;
using UnityEngine.UI;
using Base.TOOL;

namespace Base.CONTROL
{
    public class RealController : IControl
    {

        public static IControl Instance { get { return mInstance; } }
        protected static IControl mInstance;

        private bool mIsConnect;
        private LinkMode mLinkMode = LinkMode.None;
        private GimbalAttitude mGimbalAttitude;
        private int mGimbalControlMode;

        private RobotListener mListener;
        private List<BRIRERELBuffInfoParamValue> mOldBuffs = new List<BRIRERELBuffInfoParamValue>();

        private float mFireClock = 0.12f;
        private float mFireTime = 0.0f;

        private void Awake()
        {
            if (RealController.mInstance == null)
            {
                RealController.mInstance = this;
            }
            else
            {
                Debuger.LogError("RealController: There can only be one instance.");
                UnityEngine.Object.Destroy (this);
            }
        }

        void Start()
        {
            StartCoroutine(GunLockCountdown());
            GunLock = true;
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELMainControllerGimbalAttitude, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    BRIRERELGimbalAttitudeParamValue gimbalAttitude = result.Value as BRIRERELGimbalAttitudeParamValue;
                    if (gimbalAttitude != null)
                    {
                        mGimbalAttitude.Pitch = gimbalAttitude.pitch;
                        mGimbalAttitude.Yaw = gimbalAttitude.yaw;
                        mGimbalAttitude.YawOpposite = gimbalAttitude.yawOpposite;
                        Listener.Send(BRIRERELKeys.BRIRERELMainControllerGimbalAttitude, gimbalAttitude.pitch, gimbalAttitude.yaw, gimbalAttitude.roll, gimbalAttitude.yawOpposite, gimbalAttitude.pitchSpeed, gimbalAttitude.yawSpeed, gimbalAttitude.rollSpeed);
                    }
                }
            }, true);

            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemConnection, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    mIsConnect = result.Value.BoolValue;
                                if (mIsConnect)
                                {
                                    SendCurrState(mAppPage, mAppScene);
                                    SendRobomasterSystemFunctionEnableCache();
                                    SendUnderpanControlMode(ControlMode.FPV);
                                }
                                else
                                {
                                    WorkingDeviceList = new List<BRIRERELRobotDeviceType>();
                                }

                                Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemConnection, mIsConnect);
                                Debuger.Log("RealController----->BRIRERELRobomasterSystemConnection mIsConnect: " + mIsConnect);
                            }
                        }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemWarning, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    bool isWarning = result.Value.BoolValue;
                    if (isWarning)
                    {
                        BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemStopMotion, null);
                        BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemDefaultState, null);
                    }
                    Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemWarning, isWarning);
                }
            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemBattleStart, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded && result.Value.BoolValue)
                {
                    BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemStopMotion, null);
                    BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemDefaultState, null);
                }
            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemTaskStatus, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    BRIRERELTaskStatusParamValue param = result.Value as BRIRERELTaskStatusParamValue;
                    Debuger.Log("BRIRERELRobomasterSystemTaskStatus task: " + param.taskId + " percent: " + param.percent + " status: " + param.status);
                    if (param != null)
                    {
                        if (param.status != BRIRERELTaskStatus.BRIRERELTaskStatus_Begin && param.taskId == BRIRERELTaskType.BRIREREL_TASK_TYPE_POSITION)
                        {
                            isUnderpanPositionMove = false;
                        }
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemTaskStatus, param.taskId, param.percent, param.status);

                    }
                }

            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevices, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {

                    BRIRERELListParamValue param = result.Value as BRIRERELListParamValue;
                    if (param != null)
                    {
                        List<BRIRERELRobotDeviceType> newWorkingDeviceIDList = new List<BRIRERELRobotDeviceType>();
                        for (int i = 0; i < param.list.Count; i++)
                        {
                            newWorkingDeviceIDList.Add((BRIRERELRobotDeviceType)param.list[i]);
                        }
                        if (newWorkingDeviceIDList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_GimbalIndex) != WorkingDeviceList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_GimbalIndex))
                        {
                            COMMON.EventMachine.SendEvent(CommonEventID.Event_RobotGimbalConnect, newWorkingDeviceIDList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_GimbalIndex));

                        }
                        if (newWorkingDeviceIDList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_ArmorIndex) != WorkingDeviceList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_ArmorIndex))
                        {
                            COMMON.EventMachine.SendEvent(CommonEventID.Event_RobotWaterGunConnect, newWorkingDeviceIDList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_ArmorIndex));
                        }
                        if (newWorkingDeviceIDList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_RoboticArmMainGimbalIndex) != WorkingDeviceList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_RoboticArmMainGimbalIndex))
                        {
                            COMMON.EventMachine.SendEvent(CommonEventID.Event_RobotArmConnect, newWorkingDeviceIDList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_RoboticArmMainGimbalIndex));
                        }
                        if (newWorkingDeviceIDList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_RMCMainIndex) != WorkingDeviceList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_RMCMainIndex))
                        {
                            COMMON.EventMachine.SendEvent(CommonEventID.Event_RobotClawConnect, newWorkingDeviceIDList.Contains(BRIRERELRobotDeviceType.BRIREREL_System_ID_RMCMainIndex));
                        }
                        WorkingDeviceList = newWorkingDeviceIDList;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevices, WorkingDeviceList);
                        Debuger.Log("working devices num:" + GetWorkingDeviceIDList().Count);

                        for (int index = 0; index < GetWorkingDeviceIDList().Count; index++)
                        {
                            Debuger.Log("devices: " + GetWorkingDeviceIDList()[index]);
                        }
                    }
                }
            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevicesState, this, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Dictionary<BRIRERELRobotDeviceType, List<int>> state = GetWorkingDeviceState();
                    foreach (KeyValuePair<BRIRERELRobotDeviceType, List<int>> kvp in state)
                    {
                        if (kvp.Value.Count != 0)
                            kvp.Value.Clear();
                    }
                    GetWorkingDeviceMessageList().Clear();
                    BRIRERELListParamValue param = result.Value as BRIRERELListParamValue;
                    if (param != null && param.list != null)
                    {
                        for (int i = 0; i < param.list.Count; i++)
                        {
                            int deviceID = (int)(((param.list[i] & 0xFFFF0000) >> 16));
                            state.ContainsKey((BRIRERELRobotDeviceType)deviceID);
                            state[(BRIRERELRobotDeviceType)deviceID].Add((int)param.list[i]);
                        }
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevicesState, param.list);
                        GetWorkingDeviceMessageList().AddRange(param.list);
                    }
                }
            }, true);
        }

        void OnDestroy()
        {
            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }

        public override bool IsConnect()
        {
            return mIsConnect;
        }

        public override LinkMode GetLinkMode()
        {
            return mLinkMode;
        }

        public override GimbalAttitude GetGimbalAttitude()
        {
            return mGimbalAttitude;
        }

        public override int GimbalControlMode
        {
            get
            {
                return mGimbalControlMode;
            }
            set
            {
                mGimbalControlMode = value;
                switch (mGimbalControlMode)
                {
                    case 0:
                        BRIRERELServiceManager.Instance.Command.directSendValue(BRIRERELKeys.BRIRERELMainControllerControlGimbal, 0);
                        break;
                    case 1:
                        BRIRERELServiceManager.Instance.Command.directSendValue(BRIRERELKeys.BRIRERELMainControllerControlGimbal, 1);
                        break;
                    case 2:
                        BRIRERELServiceManager.Instance.Command.directSendValue(BRIRERELKeys.BRIRERELMainControllerControlGimbal, 0);
                        break;
                    default:
                        break;
                }

            }
        }

        public override void CreateConnect(string search, string scene)
        {
        }

        public override void SendWifiSSID(string ssid)
        {
            Debuger.LogWarning("---------->Send Wifi SSID : " + ssid);
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterWiFiLinkSSID, new BRIRERELStringParamValue(ssid));
        }
        public override void SendWifiPassword(string password)
        {
            Debuger.LogWarning("---------->Send Wifi password");
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterWiFiLinkPassword, new BRIRERELStringParamValue(password));
        }
        public override void SendWifiReboot()
        {
            Debuger.LogWarning("---------->Send Wifi Reboot");
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterWiFiLinkReboot);
        }
        public override void SendRebootDevice()
        {
            Debuger.LogWarning("---------->Send Reboot Device");
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterEnumsRebootDevice);
        }

        public override void SendCountryCode(string countryCode)
        {
            if (BRIRERELPlayerPrefs.GetInt("WiFiCountryCodeSwitch", 1) == 0)
            {
                return;
            }
            if (!string.IsNullOrEmpty(countryCode))
            {
                BRIRERELCountryCodeParamValue countryCodeParam = new BRIRERELCountryCodeParamValue();
                countryCodeParam.countryCode = countryCode;
#if UNITY_EDITOR
                countryCodeParam.isSupport5G = true;
#else
                if (Application.platform == RuntimePlatform.Android)
                {
                    countryCodeParam.isSupport5G = BRIRERELControllerManager.Instance().GetNativeController().GetIsMobileSupport5G();
                }
                else
                {
                    countryCodeParam.isSupport5G = true;
                }
#endif                
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemCountryCode, countryCodeParam);
                Debuger.Log("设置国家码为:" + countryCode);
            }
        }

        public override void AddListener(BRIRERELKeys key, BaseEventMachine.OnEvent callback, object listener)
        {
            Listener.Add(key, callback);
            if (listener == null)
            {
                listener = this;
            }
            if (key == BRIRERELKeys.BRIRERELSystemSerialNumber)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELSystemSerialNumber, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELSystemSerialNumber, result.Value.StringValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELController5ButtonValue)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELController5ButtonValue, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELController5ButtonValue, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELController12ButtonValue)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELController12ButtonValue, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELController12ButtonValue, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWiFiLinkMode)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterWiFiLinkMode, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        mLinkMode = (LinkMode)result.Value.IntValue;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterWiFiLinkMode, mLinkMode);
                        Debuger.Log("RealController----->BRIRERELWiFiLinkMode mLinkMode: " + mLinkMode);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWiFiLinkSupported5GProducts)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterWiFiLinkSupported5GProducts, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterWiFiLinkSupported5GProducts, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWiFiLinkSecondaryLightness)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterWiFiLinkSecondaryLightness, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterWiFiLinkSecondaryLightness, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSecondaryOSDTxSignalQuality)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSecondaryOSDTxSignalQuality, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSecondaryOSDTxSignalQuality, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemOSDTxSignalQuality)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemOSDTxSignalQuality, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemOSDTxSignalQuality, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemOSDRXSignalQuality)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemOSDRXSignalQuality, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemOSDRXSignalQuality, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWiFiLinkSSID)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterWiFiLinkSSID, listener, delegate (BRIRERELResult result)
                 {
                     if (result.Succeeded)
                     {
                         BRIRERELStringParamValue param = result.Value as BRIRERELStringParamValue;
                         Listener.Send(BRIRERELKeys.BRIRERELRobomasterWiFiLinkSSID, param.value);
                     }
                 }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWiFiLinkPassword)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterWiFiLinkPassword, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELStringParamValue param = result.Value as BRIRERELStringParamValue;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterWiFiLinkPassword, param.value);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionAlgorithmDetectionEnable)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELVisionAlgorithmDetectionEnable, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELDetectionEnableParamValue param = result.Value as BRIRERELDetectionEnableParamValue;
                        Listener.Send(BRIRERELKeys.BRIRERELVisionAlgorithmDetectionEnable, param.type);
                        Debuger.Log("RealController:-----> 当前的视觉功能为：" + param.type);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionEnemyColor)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELVisionEnemyColor, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVisionRunningStatusParamValue param = result.Value as BRIRERELVisionRunningStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELVisionEnemyColor, param.Rects);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionSentryRedDetection)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELVisionSentryRedDetection, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVisionRunningStatusParamValue param = result.Value as BRIRERELVisionRunningStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELVisionSentryRedDetection, param.Rects);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionSentryLock)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELVisionSentryLock, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVisionRunningStatusParamValue param = result.Value as BRIRERELVisionRunningStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELVisionSentryLock, param.Rects, param.Status, param.ExceptionCode);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionAutoAimLock)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELVisionAutoAimLock, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVisionRunningStatusParamValue param = result.Value as BRIRERELVisionRunningStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELVisionAutoAimLock, param.Rects, param.Status, param.ExceptionCode);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionSentryBlueDetection)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELVisionSentryBlueDetection, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVisionRunningStatusParamValue param = result.Value as BRIRERELVisionRunningStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELVisionSentryBlueDetection, param.Rects);
                        }
                    }
                }, false);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionMarkerRunningStatus)
            {
                // The markers the robot's vision sees (the shooting challenge's targets).
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(key, listener, delegate (BRIRERELResult result)
                {
                    BRIRERELVisionRunningStatusParamValue param = result.Value as BRIRERELVisionRunningStatusParamValue;
                    if (result.Succeeded && param != null)
                    {
                        Listener.Send(key, param.Rects);
                    }
                }, false);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterClawStatus)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterClawStatus, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterClawStatus, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmUnderAttackStatus)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterArmUnderAttackStatus, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterArmUnderAttackStatus, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmArmorAttacked)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterArmArmorAttacked, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterArmArmorAttacked, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterClawArmorAttacked)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterClawArmorAttacked, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterClawArmorAttacked, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSpeakerPlayBegin)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSpeakerPlayBegin, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSpeakerPlayBegin, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSpeakerPlayEnd)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSpeakerPlayEnd, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSpeakerPlayEnd, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterClawConnection)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterClawConnection, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterClawConnection, result.Value.BoolValue);
                        Debuger.Log("BRIRERELRobomasterClawConnection " + result.Value.BoolValue.ToString());
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmConnection)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterArmConnection, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterArmConnection, result.Value.BoolValue);
                        Debuger.Log("BRIRERELRobomasterArmConnection " + result.Value.BoolValue.ToString());
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterTOFConnection)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterTOFConnection, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterTOFConnection, result.Value.BoolValue);
                        Debuger.Log("BRIRERELRobomasterTOFConnection " + result.Value.BoolValue.ToString());
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterServoConnection)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterServoConnection, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterServoConnection, result.Value.BoolValue);
                        Debuger.Log("BRIRERELRobomasterServoConnection " + result.Value.BoolValue.ToString());
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSensorAdapterConnection)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSensorAdapterConnection, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSensorAdapterConnection, result.Value.BoolValue);
                        Debuger.Log("BRIRERELRobomasterSensorAdapterConnection " + result.Value.BoolValue.ToString());
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterTOFOnlineModules)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterTOFOnlineModules, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELListParamValue param = (BRIRERELListParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterTOFOnlineModules, param.list);
                        Debuger.Log("BRIRERELRobomasterTOFOnlineModules " + param.list.Count);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterServoOnlineModules)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterServoOnlineModules, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELListParamValue param = (BRIRERELListParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterServoOnlineModules, param.list);
                        Debuger.Log("BRIRERELRobomasterServoOnlineModules " + param.list.Count);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSensorAdapterOnlineModules)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSensorAdapterOnlineModules, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELListParamValue param = (BRIRERELListParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSensorAdapterOnlineModules, param.list);
                        Debuger.Log("BRIRERELRobomasterSensorAdapterOnlineModules " + param.list.Count);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterTOFDistance)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterTOFDistance, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        DJITOFDistanceParamValue param = (DJITOFDistanceParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterTOFDistance, param.DistanceDatas);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerArmGimbalAttitude)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterMainControllerArmGimbalAttitude, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVector2DIntParamValue param = (BRIRERELVector2DIntParamValue)result.Value;
                        Vector2 attitude = new Vector2(param.X, param.Y);
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterMainControllerArmGimbalAttitude, attitude);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmReachLimitX)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterArmReachLimitX, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterArmReachLimitX, result.Value.BoolValue);
                        Debuger.Log("BRIRERELRobomasterArmReachLimitX " + result.Value.BoolValue.ToString());
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmReachLimitY)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterArmReachLimitY, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterArmReachLimitY, result.Value.BoolValue);
                        Debuger.Log("BRIRERELRobomasterArmReachLimitY " + result.Value.BoolValue.ToString());
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmControlMode)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterArmControlMode, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELArmControlMode temp = (BRIRERELArmControlMode)(int)result.Value.LongValue;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterArmControlMode, temp);
                        Debuger.Log("BRIRERELRobomasterArmControlMode " + temp);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmPositionSubscribe)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterArmPositionSubscribe, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELVector2DIntParamValue position = (BRIRERELVector2DIntParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterArmPositionSubscribe, new Vector2(position.X, position.Y));
                        Debuger.Log("BRIRERELRobomasterArmPositionSubscribe " + position.X + "," + position.Y);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterServoInfoSubscribe)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterServoInfoSubscribe, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELServoInfoSubscribeParamValue param = (BRIRERELServoInfoSubscribeParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterServoInfoSubscribe, param.Datas);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSensorAdapterDataSubscribe)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSensorAdapterDataSubscribe, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELSensorAdapterDataSubscribeParamValue param = (BRIRERELSensorAdapterDataSubscribeParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSensorAdapterDataSubscribe, param.SensorAdapterData);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmServoID)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterArmServoID, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELArmServoIDParamValue param = (BRIRERELArmServoIDParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterArmServoID, param);
                        Debuger.Log("BRIRERELMainControllerArmServoID:  MainServoID:" + param.MainServoID + ",ViceServoID:" + param.ViceServoID);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraVideoResolutionFramerate)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraVideoResolutionFramerate, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraVideoResolutionFramerate, (BRIRERELCameraVideoFormat)(int)result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraAntiFlickerType)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraAntiFlickerType, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraAntiFlickerType, (BRIRERELCameraAntiFlickerType)(int)result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraExposureMode)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraExposureMode, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraExposureMode, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraConnection)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraConnection, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        bool connect = result.Value.BoolValue;
                        Debuger.Log("----->BRIRERELCameraConnection:" + connect);
                        Listener.Send(BRIRERELKeys.BRIRERELCameraConnection, connect);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardIsInserted || key == BRIRERELKeys.BRIRERELCameraSDCardIsFormatting)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(key, listener, delegate (BRIRERELResult result)
                {

                    if (result.Succeeded)
                    {
                        bool isInsert = result.Value.BoolValue;
                        Debuger.Log("----->" + key + ":" + isInsert);
                        Listener.Send(key, isInsert);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardHasError)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraSDCardHasError, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        bool currentValue = result.Value.BoolValue;
                        Debuger.Log("----->BRIRERELCameraSDCardHasError:" + currentValue);
                        Listener.Send(BRIRERELKeys.BRIRERELCameraSDCardHasError, currentValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELSystemFreeMemory)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELSystemFreeMemory, listener, delegate (BRIRERELResult result)
                {

                    if (result.Succeeded)
                    {
                        long freeMemory = result.Value.LongValue;
                        Listener.Send(BRIRERELKeys.BRIRERELSystemFreeMemory, freeMemory);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDFreeMemory)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraSDFreeMemory, listener, delegate (BRIRERELResult result)
                {

                    if (result.Succeeded)
                    {
                        long freeMemory = result.Value.LongValue;
                        Listener.Send(BRIRERELKeys.BRIRERELCameraSDFreeMemory, freeMemory);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraIsShootingPhoto)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraIsShootingPhoto, listener, delegate (BRIRERELResult result)
                {

                    if (result.Succeeded)
                    {
                        bool currentValue = result.Value.BoolValue;
                        if (currentValue)
                        {
                            Debuger.Log("----->BRIRERELCameraIsShootingPhoto:" + currentValue);
                        }

                        Listener.Send(BRIRERELKeys.BRIRERELCameraIsShootingPhoto, currentValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraIsRecording)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraIsRecording, listener, delegate (BRIRERELResult result)
                {

                    if (result.Succeeded)
                    {
                        bool value = result.Value.BoolValue;
                        if (value)
                        {
                            Debuger.Log("----->BRIRERELCameraIsRecording:" + value);
                        }
                        Listener.Send(BRIRERELKeys.BRIRERELCameraIsRecording, value);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSafeMode)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemSafeMode, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemSafeMode, (BRIRERELSystemSafeMode)(int)result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemUnderAttack)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemUnderAttack, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELArmorUnderAttackParamValue param = result.Value as BRIRERELArmorUnderAttackParamValue;
                        if (param != null)
                        {
                            Debuger.LogWarning("BRIRERELArmorUnderAttackParamValue index: " + param.index + "\tPlayer: " + param.playerID);
                            Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemUnderAttack, param.index, (int)param.damage, param.playerID, param.attackType);
                        }
                    }
                }, false);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemProjectileRemained)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemProjectileRemained, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemProjectileRemained, result.Value.IntValue);
                    }
                }, false);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemLaserXY)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemLaserXY, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLaserPositionParamValue value = result.Value as BRIRERELLaserPositionParamValue;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemLaserXY, new Vector2(value.X, value.Y));

                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraDigitalZoomLevel)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraDigitalZoomLevel, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraDigitalZoomLevel, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraAudio)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraAudio, listener, delegate (BRIRERELResult result)
               {
                   if (result.Succeeded)
                   {
                       Listener.Send(BRIRERELKeys.BRIRERELCameraAudio, result.Value.BoolValue);
                   }
               }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemAbilityAttackDeviceID)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemAbilityAttackDeviceID, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELAbilitiesAttackParamValue attackData = result.Value as BRIRERELAbilitiesAttackParamValue;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemAbilityAttackDeviceID, attackData.playerID, attackData.skillID, attackData.deviceID);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchState)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELScratchStateParamValue param = result.Value as BRIRERELScratchStateParamValue;
                        if (param != null)
                        {
                            if (param.state == BRIRERELScratchState.CCSRUNNING)
                            {
                                mRunningSkillId = param.key;
                            }
                            else if (param.state == BRIRERELScratchState.CCSFINISHED)
                            {
                                mRunningSkillId = null;
                            }
                            mIsRunningCustomSkill = param.state == BRIRERELScratchState.CCSRUNNING_CUSTOM;

                            Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, param.state, param.key, param.blockId, param.variables, param.lists, param.blockExecuteState);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCustomUIAttributeInfo)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemCustomUIAttributeInfo, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELCustomUIAttributeInfoParamValue value = result.Value as BRIRERELCustomUIAttributeInfoParamValue;
                        if (value != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemCustomUIAttributeInfo, value);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchError)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemScratchError, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELScratchErrorInfoParamValue param = result.Value as BRIRERELScratchErrorInfoParamValue;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemScratchError, param.key, param.errorLine, param.errorMsg);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchLog)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemScratchLog, listener, delegate (BRIRERELResult result)
                {

                    Debuger.Log("did receive scratch log");
                    if (result.Succeeded)
                    {
                        BRIRERELScratchExecuteStateParamValue param = result.Value as BRIRERELScratchExecuteStateParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemScratchLog, param);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerChassisSpeed)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELMainControllerChassisSpeed, this, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        RMRobomasterChassisSpeedParamValue param = result.Value as RMRobomasterChassisSpeedParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELMainControllerChassisSpeed, param.xSpeed, param.ySpeed, param.zSpeed);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerChassisMode)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELMainControllerChassisMode, this, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELChassisModeParamValue param = result.Value as BRIRERELChassisModeParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELMainControllerChassisMode, param);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerEscEncodingStatus)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELMainControllerEscEncodingStatus, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELEscEncodingStatusParamValue param = result.Value as BRIRERELEscEncodingStatusParamValue;
                        if (param != null)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELMainControllerEscEncodingStatus, param);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Debuger.LogWarning("BRIRERELRobomasterSystemCurrentHP" + result.Value.FloatValue);
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, result.Value.FloatValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentBarrelTemperature)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemCurrentBarrelTemperature, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemCurrentBarrelTemperature, result.Value.FloatValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentHeatValue)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHeatValue, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHeatValue, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentHeatValueLimit)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHeatValueLimit, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHeatValueLimit, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemMotionMode)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemMotionMode, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        int mode = result.Value.IntValue;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemMotionMode, mode);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemPlayerColor)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemPlayerColor, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELGameColorConfigParamValue param = (BRIRERELGameColorConfigParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemPlayerColor, new Color(param.R / 255f, param.G / 255f, param.B / 255f));
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerConnection)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELMainControllerConnection, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELMainControllerConnection, result.Value);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraMode)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraMode, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELCameraMode, (BRIRERELCameraMode)(int)result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemBuffs)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELGameBuffsParamValue paramVal = result.Value as BRIRERELGameBuffsParamValue;
                        if (paramVal == null)
                            return;
                        List<BRIRERELBuffInfoParamValue> currBuff = paramVal.Buffs;

                        for (int oldBuffIndex = 0; oldBuffIndex < mOldBuffs.Count; oldBuffIndex++)
                        {
                            BRIRERELBuffInfoParamValue oldBuff = mOldBuffs[oldBuffIndex];
                            bool removeFlag = false;

                            if (oldBuff.buffID == 0)
                            {
                                continue;
                            }

                            for (int currBuffIndex = 0; currBuffIndex < currBuff.Count; currBuffIndex++)
                            {
                                BRIRERELBuffInfoParamValue newBuff = currBuff[currBuffIndex];
                                if (newBuff.buffID == 0)
                                {
                                    continue;
                                }
                                if (oldBuff.buffID == newBuff.buffID && oldBuff.fromSkill == newBuff.fromSkill && oldBuff.fromPlayer == newBuff.fromPlayer)
                                {
                                    removeFlag = true;
                                    break;
                                }
                            }
                            if (!removeFlag)
                            {
                                Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, (int)oldBuff.fromPlayer,
                                    (int)oldBuff.buffID,
                                    (int)oldBuff.fromSkill,
                                    false);
                                Debuger.Log("BRIRERELRobomasterSystemBuffs----->Remove Buff[" + oldBuff.buffID + "]\tfromPlayer[" + oldBuff.fromPlayer + "]\tfromSkill[" + oldBuff.fromSkill);
                            }
                        }
                        for (int currBuffIndex = 0; currBuffIndex < currBuff.Count; currBuffIndex++)
                        {
                            BRIRERELBuffInfoParamValue newBuff = currBuff[currBuffIndex];
                            Debug.Log("currBuff:[" + currBuffIndex + "]" + currBuff[currBuffIndex]);
                            bool addFlag = false;
                            if (newBuff.buffID == 0)
                            {
                                continue;
                            }
                            for (int oldBuffIndex = 0; oldBuffIndex < mOldBuffs.Count; oldBuffIndex++)
                            {

                                BRIRERELBuffInfoParamValue oldBuff = mOldBuffs[oldBuffIndex];
                                if (oldBuff.buffID == 0)
                                {
                                    continue;
                                }
                                if (oldBuff.buffID == newBuff.buffID && oldBuff.fromSkill == newBuff.fromSkill && oldBuff.fromPlayer == newBuff.fromPlayer)
                                {
                                    addFlag = true;
                                    break;
                                }
                            }
                            if (!addFlag)
                            {
                                Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, (int)newBuff.fromPlayer,
                                    (int)newBuff.buffID,
                                    (int)newBuff.fromSkill,
                                   true);
                                Debuger.Log("BRIRERELRobomasterSystemBuffs----->Add Buff[" + newBuff.buffID + "]\tfromPlayer[" + newBuff.fromPlayer + "]\tfromSkill[" + newBuff.fromSkill);
                            }
                        }

                        mOldBuffs = currBuff;
                    }

                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemIsReady)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemIsReady, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemIsReady, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemDefenseEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemDefenseEnabled, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemDefenseEnabled, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemRelocateEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemRelocateEnabled, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemRelocateEnabled, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemFlipEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemFlipEnabled, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemFlipEnabled, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemJoystickIntercepteEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemJoystickIntercepteEnabled, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemJoystickIntercepteEnabled, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemDetectionEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemDetectionEnabled, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemDetectionEnabled, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemEscapeEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemEscapeEnabled, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemEscapeEnabled, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemBattery)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemBattery, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemBattery, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemTimeRemained)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemTimeRemained, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemTimeRemained, (int)result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELSkillStatusParamValue param = (BRIRERELSkillStatusParamValue)result.Value;
                        foreach (BRIRERELSkillInfo skillInfo in param.skillStatus)
                        {
                            Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus, skillInfo.skillID, skillInfo.skillCD * 0.001f);
                        }
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSightBeadPosition)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraSightBeadPosition, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELSightBeadPositionParamValue param = (BRIRERELSightBeadPositionParamValue)result.Value;
                        Vector2 outZoom = new Vector2((param.zoomOutSightBeadPositionX * 0.0001f), (param.zoomOutSightBeadPositionY * 0.0001f)) * 2 - Vector2.one;
                        Vector2 inZoom = new Vector2((param.zoomInSightBeadPositionX * 0.0001f), (param.zoomInSightBeadPositionY * 0.0001f)) * 2 - Vector2.one;
                        Listener.Send(BRIRERELKeys.BRIRERELCameraSightBeadPosition, outZoom, inZoom);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSpeakerLanguage)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSpeakerLanguage, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSpeakerLanguage, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSpeakerVolume)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSpeakerVolume, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSpeakerVolume, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELScratchOutputInfoParamValue param = (BRIRERELScratchOutputInfoParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo, param.infoType, param.infoLevel, param.infoContent);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemEnableAcceleratorInfoPush)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableAcceleratorInfoPush, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELBoolParamValue param = (BRIRERELBoolParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemEnableAcceleratorInfoPush, param.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAnglePush)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAnglePush, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELBoolParamValue param = (BRIRERELBoolParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAnglePush, param.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroRotationRatePush)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroRotationRatePush, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELBoolParamValue param = (BRIRERELBoolParamValue)result.Value;
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroRotationRatePush, param.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerIMUCalibrationStatus)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationStatus, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        DJIIMUCalibrateStatusParamValue param = (DJIIMUCalibrateStatusParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELMainControllerIMUCalibrationStatus:" + param.status);
                        Listener.Send(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationStatus, param.status);
                    }
                }, false);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerIMUCalibrationCurrSide)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationCurrSide, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        DJIIMUCalibrateCurrSideParamValue param = (DJIIMUCalibrateCurrSideParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELMainControllerIMUCalibrationCurrSide:" + param.curr_side);
                        Listener.Send(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationCurrSide, param.curr_side);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerIMUCalibrationProgress)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationProgress, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLongParamValue param = (BRIRERELLongParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELMainControllerIMUCalibrationProgress:" + param.LongValue);
                        Listener.Send(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationProgress, param.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerIMUCalibrationFailCode)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationFailCode, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLongParamValue param = (BRIRERELLongParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELMainControllerIMUCalibrationFailCode:" + param.LongValue);
                        Listener.Send(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationFailCode, param.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerIMUCalibrationFinishFlag)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationFinishFlag, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLongParamValue param = (BRIRERELLongParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELMainControllerIMUCalibrationFinishFlag:" + param.LongValue);
                        Listener.Send(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationFinishFlag, param.LongValue);
                    }
                }, false);
            }
            else if (key == BRIRERELKeys.BRIRERELGimbalCalibrationStatus)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELGimbalCalibrationStatus, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELGimbalCalibrateStatusParamValue param = (BRIRERELGimbalCalibrateStatusParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELGimbalCalibrationStatus:" + param.status);
                        Listener.Send(BRIRERELKeys.BRIRERELGimbalCalibrationStatus, param.status);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELGimbalCalibrationProgress)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELGimbalCalibrationProgress, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLongParamValue param = (BRIRERELLongParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELGimbalCalibrationProgress:" + param.LongValue);
                        Listener.Send(BRIRERELKeys.BRIRERELGimbalCalibrationProgress, param.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLongParamValue param = (BRIRERELLongParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELWiFiLinkChannelSelectionMode:" + param.LongValue);
                        Listener.Send(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode, param.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkSNR)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELWiFiLinkSNR, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELWiFiSNRParamValue param = (BRIRERELWiFiSNRParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELWiFiLinkSNR:" + param.channels.Count);
                        Listener.Send(BRIRERELKeys.BRIRERELWiFiLinkSNR, param);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLowPowerConsumptionParamValue param = (BRIRERELLowPowerConsumptionParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELRobomasterSystemLowPowerConsumption:" + param.enable.ToString() + "," + param.time);
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, param.enable, param.time);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELBoolParamValue param = (BRIRERELBoolParamValue)result.Value;
                        Debuger.Log("[UC] BRIRERELRobomasterSystemIsLowPowerConsumption:" + param.BoolValue.ToString());
                        Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption, param.BoolValue);
                    }
                }, true);
            }
            else if (IsGamePadStateKey(key))
            {
                // The gamepad's states and buttons: each change handed on as a bool.
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(key, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(key, result.Value.BoolValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELAirLinkSignalQuality || key == BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(key, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(key, result.Value.IntValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkInterference)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(key, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(key, result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemExceptions)
            {
                // The robot's exception codes, as the list of the codes it reports now.
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(key, listener, delegate (BRIRERELResult result)
                {
                    BRIRERELListParamValue param = result.Value as BRIRERELListParamValue;
                    if (result.Succeeded && param != null && param.list != null)
                    {
                        Listener.Send(key, param.list);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.ARMORRESETIDNEXT)
            {
                // The ID the robot gave the plate just hit during armor ID addressing (0: none yet).
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(key, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(key, (int)result.Value.LongValue);
                    }
                }, true);
            }
            else if (key == BRIRERELKeys.Robot_System_Sound_Enabled)
            {
                // The robot's sound: the camera audio that SendAudio sets.
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELCameraAudio, listener, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        Listener.Send(key, result.Value.BoolValue);
                    }
                }, true);
            }
        }

        private static bool IsGamePadStateKey(BRIRERELKeys key)
        {
            return key >= BRIRERELKeys.BRIRERELRobomasterGamePadMouseLeftButton && key <= BRIRERELKeys.BRIRERELRobomasterGamePadBatteryWarning
                || key == BRIRERELKeys.BRIRERELRobomasterGamePadConnection || key == BRIRERELKeys.BRIRERELRobomasterGamePadHasMouse
                || key == BRIRERELKeys.BRIRERELRobomasterGamePadHasKeyboard;
        }

        public override void RemoveListener(BRIRERELKeys key, BaseEventMachine.OnEvent callback, object listener)
        {
            if (listener == null)
            {
                listener = this;
            }
            if (key == BRIRERELKeys.BRIRERELSystemSerialNumber)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELSystemSerialNumber, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELController5ButtonValue)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELController5ButtonValue, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELController12ButtonValue)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELController12ButtonValue, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWiFiLinkMode)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterWiFiLinkMode, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWiFiLinkSSID)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterWiFiLinkSSID, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWiFiLinkSupported5GProducts)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterWiFiLinkSupported5GProducts, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWiFiLinkSecondaryLightness)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterWiFiLinkSecondaryLightness, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSecondaryOSDTxSignalQuality)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSecondaryOSDTxSignalQuality, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemOSDTxSignalQuality)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemOSDTxSignalQuality, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemOSDRXSignalQuality)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemOSDRXSignalQuality, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterWiFiLinkPassword)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterWiFiLinkPassword, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionAlgorithmDetectionEnable)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELVisionAlgorithmDetectionEnable, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionEnemyColor)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELVisionEnemyColor, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionSentryRedDetection)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELVisionSentryRedDetection, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionSentryBlueDetection)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELVisionSentryBlueDetection, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionMarkerRunningStatus)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(key, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionSentryLock)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELVisionSentryLock, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELVisionAutoAimLock)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELVisionAutoAimLock, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterClawStatus)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterClawStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmUnderAttackStatus)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterArmUnderAttackStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterClawArmorAttacked)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterClawArmorAttacked, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmArmorAttacked)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterArmArmorAttacked, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterClawConnection)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterClawConnection, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmConnection)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterArmConnection, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterTOFConnection)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterTOFConnection, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterServoConnection)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterServoConnection, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSensorAdapterConnection)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSensorAdapterConnection, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterTOFOnlineModules)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterTOFOnlineModules, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterServoOnlineModules)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterServoOnlineModules, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSensorAdapterOnlineModules)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSensorAdapterOnlineModules, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterTOFDistance)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterTOFDistance, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterMainControllerArmGimbalAttitude)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterMainControllerArmGimbalAttitude, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmReachLimitX)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterArmReachLimitX, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmReachLimitY)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterArmReachLimitY, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmControlMode)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterArmControlMode, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmPositionSubscribe)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterArmPositionSubscribe, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterServoInfoSubscribe)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterServoInfoSubscribe, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSensorAdapterDataSubscribe)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSensorAdapterDataSubscribe, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterArmServoID)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterArmServoID, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraVideoResolutionFramerate)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraVideoResolutionFramerate, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraAntiFlickerType)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraAntiFlickerType, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraExposureMode)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraExposureMode, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraConnection)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraConnection, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardIsInserted || key == BRIRERELKeys.BRIRERELCameraSDCardIsFormatting)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(key, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDCardHasError)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraSDCardHasError, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELSystemFreeMemory)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELSystemFreeMemory, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSDFreeMemory)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraSDFreeMemory, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraIsShootingPhoto)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraIsShootingPhoto, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraIsRecording)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraIsRecording, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSafeMode)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemSafeMode, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemUnderAttack)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemUnderAttack, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemProjectileRemained)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemProjectileRemained, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemLaserXY)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemLaserXY, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraDigitalZoomLevel)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraDigitalZoomLevel, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraAudio)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraAudio, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemAbilityAttackDeviceID)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemAbilityAttackDeviceID, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchState)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemScratchState, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCustomUIAttributeInfo)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemCustomUIAttributeInfo, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchLog)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemScratchLog, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerChassisSpeed)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELMainControllerChassisSpeed, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerChassisMode)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELMainControllerChassisMode, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerEscEncodingStatus)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELMainControllerEscEncodingStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentBarrelTemperature)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemCurrentBarrelTemperature, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentHeatValue)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHeatValue, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentHeatValueLimit)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHeatValueLimit, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemMotionMode)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemMotionMode, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemPlayerColor)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemPlayerColor, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerConnection)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELMainControllerConnection, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraMode)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraMode, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemBuffs)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemIsReady)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemIsReady, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemDetectionEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemDetectionEnabled, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemEscapeEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemEscapeEnabled, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemDefenseEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemDefenseEnabled, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemRelocateEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemRelocateEnabled, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemFlipEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemFlipEnabled, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemJoystickIntercepteEnabled)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemJoystickIntercepteEnabled, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemBattery)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemBattery, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemTimeRemained)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemTimeRemained, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemSkillStatus, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELCameraSightBeadPosition)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraSightBeadPosition, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSpeakerLanguage)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSpeakerLanguage, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSpeakerVolume)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSpeakerVolume, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemScratchOutputInfo, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSpeakerPlayBegin)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSpeakerPlayBegin, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSpeakerPlayEnd)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSpeakerPlayEnd, listener);
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerIMUCalibrationStatus)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationStatus, listener);
                Debuger.Log("[UC] StopListening BRIRERELMainControllerIMUCalibrationStatus");
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerIMUCalibrationCurrSide)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationCurrSide, listener);
                Debuger.Log("[UC] StopListening BRIRERELMainControllerIMUCalibrationStatus");
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerIMUCalibrationProgress)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationProgress, listener);
                Debuger.Log("[UC] StopListening BRIRERELMainControllerIMUCalibrationProgress");
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerIMUCalibrationFailCode)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationFailCode, listener);
                Debuger.Log("[UC] StopListening BRIRERELMainControllerIMUCalibrationFailCode");
            }
            else if (key == BRIRERELKeys.BRIRERELMainControllerIMUCalibrationFinishFlag)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELMainControllerIMUCalibrationFinishFlag, listener);
                Debuger.Log("[UC] StopListening BRIRERELMainControllerIMUCalibrationFinishFlag");
            }
            else if (key == BRIRERELKeys.BRIRERELGimbalCalibrationStatus)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELGimbalCalibrationStatus, listener);
                Debuger.Log("[UC] StopListening BRIRERELGimbalCalibrationStatus");
            }
            else if (key == BRIRERELKeys.BRIRERELGimbalCalibrationProgress)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELGimbalCalibrationProgress, listener);
                Debuger.Log("[UC] StopListening BRIRERELGimbalCalibrationProgress");
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode, listener);
                Debuger.Log("[UC] StopListening BRIRERELWiFiLinkChannelSelectionMode");
            }
            else if (key == BRIRERELKeys.BRIRERELWiFiLinkSNR)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELWiFiLinkSNR, listener);
                Debuger.Log("[UC] StopListening BRIRERELWiFiLinkSNR");
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, listener);
                Debuger.Log("[UC] StopListening BRIRERELRobomasterSystemLowPowerConsumption");
            }
            else if (key == BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELRobomasterSystemIsLowPowerConsumption, listener);
                Debuger.Log("[UC] StopListening BRIRERELRobomasterSystemIsLowPowerConsumption");
            }
            else if (IsGamePadStateKey(key) || key == BRIRERELKeys.BRIRERELAirLinkSignalQuality || key == BRIRERELKeys.BRIRERELRobomasterGamePadBatteryPercent
                || key == BRIRERELKeys.BRIRERELWiFiLinkInterference || key == BRIRERELKeys.BRIRERELRobomasterSystemExceptions
                || key == BRIRERELKeys.ARMORRESETIDNEXT)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(key, listener);
            }
            else if (key == BRIRERELKeys.Robot_System_Sound_Enabled)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELCameraAudio, listener);
            }
            Listener.Remove(key, callback);
        }

        public RobotListener Listener
        {
            get
            {
                if (mListener == null)
                {
                    mListener = new RobotListener();
                }
                return mListener;
            }
        }

        public override void GetAvailableValue(BRIRERELKeys key, BaseEventMachine.OnEvent callback)
        {
            BRIRERELResult result = BRIRERELServiceManager.Instance.Command.GetAvailableValueForKey(key);
            if (result.Succeeded)
            {
                if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP)
                {
                    callback(result.Value.FloatValue);
                }
                else if (key == BRIRERELKeys.BRIRERELRobomasterSystemCurrentBarrelTemperature)
                {
                    callback(result.Value.FloatValue);
                }

            }
        }

        public override void PullValue(BRIRERELKeys key, BaseEventMachine.OnEvent callback)
        {
            BRIRERELServiceManager.Instance.Command.GetValueForKey(key, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    if (result.Key == BRIRERELKeys.BRIRERELRobomasterSystemPlayerColor)
                    {
                        BRIRERELGameColorConfigParamValue paramVal = (BRIRERELGameColorConfigParamValue)result.Value;
                        callback(new Color(paramVal.R / 255f, paramVal.G / 255f, paramVal.B / 255f));
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELCameraAudio)
                    {
                        callback(result.Value.BoolValue);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELRobomasterSystemLeftHeadLightBrightness)
                    {
                        callback(result.Value.LongValue);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELCameraAntiFlickerType)
                    {
                        callback((int)result.Value.LongValue);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELCameraSightBeadPosition)
                    {
                        BRIRERELSightBeadPositionParamValue param = (BRIRERELSightBeadPositionParamValue)result.Value;
                        Vector2 outZoom = new Vector2(param.zoomOutSightBeadPositionX * 0.0001f, param.zoomOutSightBeadPositionY * 0.0001f) * 2 - Vector2.one;
                        Vector2 inZoom = new Vector2(param.zoomInSightBeadPositionX * 0.0001f, param.zoomInSightBeadPositionY * 0.0001f) * 2 - Vector2.one;
                        callback(outZoom, inZoom);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELRobomasterSystemConnection)
                    {
                        callback(result.Value.BoolValue);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELSystemTemperature)
                    {
                        callback(result.Value.BoolValue);
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELSystemTemperatureRF)
                    {
                        if (result.Succeeded)
                        {
                            callback(result.Value.BoolValue);
                        }
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELSystemSerialNumber)
                    {
                        if (result.Succeeded)
                        {
                            callback(result.Value.StringValue);
                        }
                    }
                    else if (result.Key == BRIRERELKeys.BRIRERELMainControllerGimbalAttitude)
                    {
                        if (result.Succeeded)
                        {
                            BRIRERELGimbalAttitudeParamValue gimbalAttitude = result.Value as BRIRERELGimbalAttitudeParamValue;
                            if (gimbalAttitude != null)
                            {
                                mGimbalAttitude.Pitch = gimbalAttitude.pitch;
                                mGimbalAttitude.Yaw = gimbalAttitude.yaw;
                                mGimbalAttitude.YawOpposite = gimbalAttitude.yawOpposite;
                                callback(gimbalAttitude.pitch, gimbalAttitude.yaw, gimbalAttitude.roll, gimbalAttitude.yawOpposite, gimbalAttitude.pitchSpeed, gimbalAttitude.yawSpeed, gimbalAttitude.rollSpeed);
                            }
                        }
                    }
                    else if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                    {
                        callback(result);
                    }
                }
            });
        }

        public override void SendPose(float lv, float lh, float rv, float rh, bool isLeftCtl, bool isRightCtl, ulong ctrlMode, ulong reserved)
        {
            if (ControlLock)
            {
                lv = 0f;
                lh = 0f;
                rv = 0f;
                rh = 0f;
            }
            GimbalControlMode = 0;
            ulong channel0 = (ulong)(Mathf.Lerp(-660, 660, (lv + 1) * 0.5f) + 1024);
            ulong channel1 = (ulong)(Mathf.Lerp(-660, 660, (lh + 1) * 0.5f) + 1024);
            ulong gliphSwitch = (ulong)(isLeftCtl ? 0b0000_0001 : 0b0000_0000);
            ulong channel2 = (ulong)(Mathf.Lerp(-660, 660, (rv + 1) * 0.5f) + 1024);
            ulong channel3 = (ulong)(Mathf.Lerp(-660, 660, (rh + 1) * 0.5f) + 1024);
            ulong rightGliphSwitch = (ulong)(isRightCtl ? 0b0000_0001 : 0b0000_0000);
            BRIRERELPlayerSkillConfigs playerSkillConfigs = new BRIRERELPlayerSkillConfigs(8, 0);
            ulong flags = (ulong)channel0;
            flags |= ((ulong)channel1 << 11);
            flags |= ((ulong)channel2 << 22);
            flags |= ((ulong)channel3 << 33);
            flags |= (gliphSwitch << 44);
            flags |= (rightGliphSwitch << 45);
            flags |= (ctrlMode << 46);
            BRIRERELServiceManager.Instance.Command.directSendValue(BRIRERELKeys.BRIRERELRobomasterSystemChannelsControl, flags);
        }

        public override void SendFire(long id, int isFromRecorder = 0)
        {
            if (ControlLock || GunLock || GunLockCoundown > 0)
            {
                id = 0;
            }
            BRIRERELServiceManager.Instance.Command.directSendValue(BRIRERELKeys.BRIRERELRobomasterSystemBarrelFire, (ulong)id);
            if (id == 1)
            {
                if (mFireTime == mFireClock)
                {
                    Listener.Send(BRIRERELKeys.BRIRERELRobomasterSystemBarrelFire, (int)id);
                }
                mFireTime = mFireTime <= 0 ? mFireClock : mFireTime - Time.deltaTime;
            }
            else
                mFireTime = mFireClock;
        }

        BRIRERELArmControlParamValue armControlParamValue = new BRIRERELArmControlParamValue();
        public override void SendRobotArmPose(bool valid_x, bool valid_y, bool valid_z, bool valid_claw, bool mode, float chanel1, float chanel2, float chanel3, float chanel4)
        {
            armControlParamValue.Valid_x = valid_x;
            armControlParamValue.Valid_y = valid_y;
            armControlParamValue.Valid_z = valid_z;
            armControlParamValue.Valid_claw = valid_claw;
            armControlParamValue.Mode = mode;
            armControlParamValue.Channel1 = (int)(Mathf.Lerp(-660, 660, (chanel1 + 1) * 0.5f) + 1024);
            armControlParamValue.Channel2 = (int)(Mathf.Lerp(-660, 660, (chanel2 + 1) * 0.5f) + 1024);
            armControlParamValue.Channel3 = (int)(Mathf.Lerp(-660, 660, (chanel3 + 1) * 0.5f) + 1024);
            armControlParamValue.Channel4 = (int)(Mathf.Lerp(-660, 660, (chanel4 + 1) * 0.5f) + 1024);
            BRIRERELServiceManager.Instance.Command.directSendValue(BRIRERELKeys.BRIRERELRobomasterArmControl, armControlParamValue.EncodeNumber());
        }
        public override void SendRoboticArmCalibrate(Action<bool> callback)
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterArmCalibrate, delegate (BRIRERELResult res)
            {
                if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                {
                    callback(res.Succeeded);
                }
            });
        }

        public override void SendRoboticArmInstall(int mainServoID, int viceServoID, Action<bool> callback)
        {
            BRIRERELArmServoIDParamValue param = new BRIRERELArmServoIDParamValue();
            param.MainServoID = mainServoID;
            param.ViceServoID = viceServoID;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterArmServoID, param, delegate (BRIRERELResult res)
            {
                if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                {
                    callback(res.Succeeded);
                }
            });
        }

        public override void SendRoboticArmUnInstall(Action<bool> callback)
        {
            BRIRERELArmServoIDParamValue param = new BRIRERELArmServoIDParamValue();
            param.MainServoID = BRIRERELArmServoIDParamValue.kInvalidServoID;
            param.ViceServoID = BRIRERELArmServoIDParamValue.kInvalidServoID;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterArmServoID, param, delegate (BRIRERELResult res)
            {
                if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                {
                    callback(res.Succeeded);
                }
            });
        }

        public override void SendRoboticArmControlMode(BRIRERELArmControlMode mode, Action<bool> callback)
        {
            BRIRERELLongParamValue param = new BRIRERELLongParamValue();
            param.value = (long)mode;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterArmControlMode, param, delegate (BRIRERELResult res)
            {
                if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                {
                    callback(res.Succeeded);
                }
            });
        }

        public override void SendDeviceLEDColor(BRIRERELRobotDeviceType deviceType, DJILEDColorParamValue colorParamValue)
        {
            if (deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_MainControllerIndex ||
                deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_MainGimbalIndex ||
                deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_MainArmorIndex ||
                deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_TofIndex
                )
            {
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemLEDColor, colorParamValue);
            }
            else if (deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_RMCServoIndex ||
                deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_RoboticArmGimbalServoIndex ||
                deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_RoboticArmServoIndex ||
                deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_RoboticArmTofIndex
                )
            {
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemArmLEDColor, colorParamValue);
            }
            else if (deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_SensorAdapterMainIndex ||
                deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_SensorAdapterAirMachineIndex ||
                deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_SensorAdapterHumidityIndex ||
                deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_SensorAdapterTempIndex ||
                deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_SensorAdapterUVIndex ||
                deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_SensorAdapterLightIndex
                )
            {
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemSensorAdapterLEDColor, colorParamValue);
            }
            else
            {
                Debuger.LogError("SendDeviceLEDColor : UnSupported deviceType:" + deviceType);
            }
        }

        public override void SendInfraredRay(int skillID)
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemAbilitiesAttack, new BRIRERELAbilitiesAttackParamValue { skillID = skillID });
            Debuger.LogWarning("BRIRERELRobomasterSystemAbilitiesAttack : [" + skillID + "]");

        }

        private long mTargetZoom = 100;
        private long mCurrZoom = 100;
        public override void SendCameraDigitalZoom(long zoom, bool isSmooth)
        {
            mTargetZoom = zoom;
            if (isSmooth)
            {
                StartCoroutine(LerpCameraDigitalZoom());
            }
            else
            {
                mCurrZoom = zoom;
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraDigitalZoomLevel, zoom);
            }
        }
        IEnumerator LerpCameraDigitalZoom()
        {
            while (mTargetZoom != mCurrZoom)
            {
                mCurrZoom = (long)Mathf.Lerp(mCurrZoom, mTargetZoom, Time.deltaTime * 10);
                mCurrZoom = Mathf.Abs(mTargetZoom - mCurrZoom) < 6 ? mTargetZoom : mCurrZoom;
                Debuger.Log("LerpCameraDigitalZoom:" + mCurrZoom);
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraDigitalZoomLevel, mCurrZoom);
                yield return true;
            }
        }
        public override void SendBattleBegin(int teamNum, int playerID)
        {
            Debuger.LogWarning("BRIRERELRobomasterSystemGameRoleConfig:[" + playerID + "]\tTeamNUM:[" + teamNum + "]");
            BRIRERELGameRoleConfigParamValue gameRoleParam = new BRIRERELGameRoleConfigParamValue();
            gameRoleParam.numberOfTeams = teamNum;
            gameRoleParam.playerID = playerID;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemGameRoleConfig, gameRoleParam);
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemGameStart);
        }

        public override void SendBattleEnd(int result)
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemGameResult, new BRIRERELLongParamValue(result));
        }

        public override void SendBattleConfigSkillTable()
        {
            BRIRERELSkillTableParamValue param = new BRIRERELSkillTableParamValue();
            BRIRERELPlayerSkillConfigs skillconfig;
            skillconfig = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerID.kPlayerNumber_0, 0);
            skillconfig.SkillA = BRIRERELSkillID.kInvincible;
            skillconfig.SkillB = BRIRERELSkillID.kDamageMultiplied;
            param.AddPlayer(skillconfig);
            skillconfig = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerID.kPlayerNumber_1, 0);
            skillconfig.SkillA = BRIRERELSkillID.kInvincible;
            skillconfig.SkillB = BRIRERELSkillID.kDamageMultiplied;
            param.AddPlayer(skillconfig);
            skillconfig = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerID.kPlayerNumber_2, 0);
            skillconfig.SkillA = BRIRERELSkillID.kInvincible;
            skillconfig.SkillB = BRIRERELSkillID.kDamageMultiplied;
            param.AddPlayer(skillconfig);
            skillconfig = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerID.kPlayerNumber_3, 0);
            skillconfig.SkillA = BRIRERELSkillID.kInvincible;
            skillconfig.SkillB = BRIRERELSkillID.kDamageMultiplied;
            param.AddPlayer(skillconfig);
            skillconfig = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerID.kPlayerNumber_4, 0);
            skillconfig.SkillA = BRIRERELSkillID.kInvincible;
            skillconfig.SkillB = BRIRERELSkillID.kDamageMultiplied;
            param.AddPlayer(skillconfig);
            skillconfig = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerID.kPlayerNumber_5, 0);
            skillconfig.SkillA = BRIRERELSkillID.kInvincible;
            skillconfig.SkillB = BRIRERELSkillID.kDamageMultiplied;
            param.AddPlayer(skillconfig);
            skillconfig = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerID.kPlayerNumber_6, 0);
            skillconfig.SkillA = BRIRERELSkillID.kInvincible;
            skillconfig.SkillB = BRIRERELSkillID.kDamageMultiplied;
            param.AddPlayer(skillconfig);
            skillconfig = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerID.kPlayerNumber_7, 0);
            skillconfig.SkillA = BRIRERELSkillID.kInvincible;
            skillconfig.SkillB = BRIRERELSkillID.kDamageMultiplied;
            param.AddPlayer(skillconfig);
            skillconfig = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerID.kPlayerNumber_8, 0);
            skillconfig.SkillA = BRIRERELSkillID.kInvincible;
            skillconfig.SkillB = BRIRERELSkillID.kDamageMultiplied;
            param.AddPlayer(skillconfig);
            skillconfig = new BRIRERELPlayerSkillConfigs((int)BRIRERELPlayerID.kPlayerNumber_9, 0);
            skillconfig.SkillA = BRIRERELSkillID.kInvincible;
            skillconfig.SkillB = BRIRERELSkillID.kDamageMultiplied;
            param.AddPlayer(skillconfig);
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemSkillTable, param);
        }

        public override void SendRobotColor(Color color)
        {
            BRIRERELGameColorConfigParamValue param = new BRIRERELGameColorConfigParamValue();
            param.R = (int)(color.r * 255);
            param.G = (int)(color.g * 255);
            param.B = (int)(color.b * 255);

            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemPlayerColor, param);
        }

        public override void SendRobotHeadLightBrightness(float brightness)
        {
            BRIRERELLongParamValue param = new BRIRERELLongParamValue((long)brightness);
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemLeftHeadLightBrightness, param);
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemRightHeadLightBrightness, param);
        }

        public override void SendLEDColor(BRIRERELArmorLED deviceID, ushort time, Color color)
        {
            DJILEDColorParamValue param = new DJILEDColorParamValue();
            param.deviceID = (int)deviceID;
            param.flashMode = DJILEDFlashMode.DJILEDFlashMode_Marquee;
            param.controlMode = DJILEDControlMode.DJILEDControlMode_Both;
            param.R = (byte)(color.r * 255);
            param.G = (byte)(color.g * 255);
            param.B = (byte)(color.b * 255);
            param.loopCount = 0;
            param.time1 = (ushort)(time / 2);
            param.time2 = (ushort)(time / 2);
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemArmorLedControl, param);
        }

        public override void SendLEDClose(BRIRERELArmorLED deviceID)
        {
            DJILEDColorParamValue param = new DJILEDColorParamValue();
            param.deviceID = (int)deviceID;
            param.flashMode = DJILEDFlashMode.DJILEDFlashMode_Off;
            param.controlMode = DJILEDControlMode.DJILEDControlMode_Both;
            param.R = (byte)0;
            param.G = (byte)0;
            param.B = (byte)0;
            param.loopCount = 0;
            param.time1 = (ushort)0;
            param.time2 = (ushort)0;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemArmorLedControl, param);
        }

        public override void SendLEDReset()
        {
            Color color = new Color(0f, 1f, 70 / (float)255);
            DJILEDColorParamValue LEDColorPV = new DJILEDColorParamValue();
            LEDColorPV.R = (byte)(color.r * 255);
            LEDColorPV.G = (byte)(color.g * 255);
            LEDColorPV.B = (byte)(color.b * 255);
            LEDColorPV.deviceID = (int)BRIRERELRobotDeviceType.BRIREREL_System_ID_AllDevice;
            LEDColorPV.controlMode = DJILEDControlMode.DJILEDControlMode_Both;
            LEDColorPV.flashMode = DJILEDFlashMode.DJILEDFlashMode_ON;
            LEDColorPV.loopCount = 0;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemArmorLedControl, LEDColorPV);
        }

        public override void SendGimbalReset()
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELMainControllerGimbalReset);
        }

        public override void SendGimbalSpeedPose(int speed, int axis)
        {
            BRIRERELLongParamValue param = new BRIRERELLongParamValue(1);
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELMainControllerSpeedTypeDegree, param);
            BRIRERELGimbalSpeedRotationParamValue speedParam = new BRIRERELGimbalSpeedRotationParamValue();
            speedParam.roll = (short)0;
            speedParam.pitch = (short)(axis == 0 ? speed * 10 : 0);
            speedParam.yaw = (short)(axis == 1 ? speed * 10 : 0);
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELMainControllerSpeedRotation, speedParam);
        }

        public override void SendGimbalAnglePose(int angle, int axis, float duration)
        {
            BRIRERELGimbalAngleRotationParamValue angleParam = new BRIRERELGimbalAngleRotationParamValue();
            angleParam.pitch = (short)(axis == 0 ? angle * 10 : 0);
            angleParam.yaw = (short)(axis == 1 ? angle * 10 : 0);
            angleParam.time = (short)(duration * 1000);
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELMainControllerAngleRelativeCentral, angleParam);
        }

        public override void SendGimbalAbsoluteAnglePose(int angle, int axis, float duration)
        {
            if (axis == 1)
            {
                BRIRERELGimbalAngleRotationParamValue angleParam = new BRIRERELGimbalAngleRotationParamValue();
                angleParam.pitch = (short)0;
                angleParam.yaw = (short)(angle * 10);
                angleParam.time = (short)(duration * 1000);
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELMainControllerAngleAbsoluteRightFront, angleParam);
            }
            else
            {
                BRIRERELGimbalAngleRotationParamValue angleParam = new BRIRERELGimbalAngleRotationParamValue();
                angleParam.pitch = (short)(angle * 10);
                angleParam.yaw = (short)0;
                angleParam.time = (short)(duration * 1000);
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELMainControllerAngleAbsoluteUpDown, angleParam);
            }
        }

        public override void SendStopGimbal()
        {
            BRIRERELGimbalSpeedRotationParamValue speedParam = new BRIRERELGimbalSpeedRotationParamValue();
            speedParam.roll = (short)0;
            speedParam.pitch = (short)0;
            speedParam.yaw = (short)0;
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELMainControllerSpeedRotation, speedParam);
            BRIRERELLongParamValue param = new BRIRERELLongParamValue(0);
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELMainControllerSpeedTypeDegree, param);
        }

        public override void SendUnderpanControlMode(ControlMode mode, Action sucessCallBack = null)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemControllerMode, (long)mode, delegate (BRIRERELResult result)
            {
                if (result.Succeeded && sucessCallBack != null)
                {
                    sucessCallBack();
                }
            });
        }

        UnderpanMode underpanMode = UnderpanMode.UnderpanModeAngularVelocity;
        public override void SendUnderpanMode(UnderpanMode mode)
        {
            underpanMode = mode;
            BRIRERELKeys key = mode == UnderpanMode.UnderpanModeAngularVelocity ? BRIRERELKeys.BRIRERELRobomasterSystemChassisVelocitySpeed : BRIRERELKeys.BRIRERELRobomasterSystemChassisMoveSpeed;
            uint flags = 0b0000_0000_0000_0001;
            flags |= 0b0000_0000_1000_1100;
            flags |= 0b0100_0110_0000_0000;
            flags |= 0b1110_0001_0000_0000_0000_0000_0000;
            BRIRERELServiceManager.Instance.Command.directSendValue(key, flags);
            ClockMachine.It.CreateClock(0.3f, SendStopUnderpanMode);
        }
        private void SendStopUnderpanMode()
        {
            BRIRERELKeys key = underpanMode == UnderpanMode.UnderpanModeAngularVelocity ? BRIRERELKeys.BRIRERELRobomasterSystemChassisVelocitySpeed : BRIRERELKeys.BRIRERELRobomasterSystemChassisMoveSpeed;
            uint flags = 0b0000_0000_0000_0000;
            flags |= 0b0000_0000_1000_1100;
            flags |= 0b0100_0110_0000_0000;
            flags |= 0b1110_0001_0000_0000_0000_0000_0000;
            BRIRERELServiceManager.Instance.Command.directSendValue(key, flags);
        }
        public override void SendUnderpanMove(float speedX, float speedY, float speedZ)
        {
            BRIRERELKeys key = underpanMode == UnderpanMode.UnderpanModeAngularVelocity ? BRIRERELKeys.BRIRERELRobomasterSystemChassisVelocitySpeed : BRIRERELKeys.BRIRERELRobomasterSystemChassisMoveSpeed;
            uint flags = 0b0000_0000_0000_0001;

            flags |= (uint)((int)(speedX * 10) + 35) << 2;
            flags |= (uint)((int)(speedY * 10) + 35) << 9;
            flags |= (uint)((int)(speedZ * 10) + 3600) << 16;
            BRIRERELServiceManager.Instance.Command.directSendValue(key, flags);
        }
        private bool isUnderpanPositionMove = false;
        public override void SendUnderpanPosition(float pX, float pY, float pYaw)
        {
            int controlMode = (int)underpanMode == 0 ? 1 : 0;
            BRIRERELChassisPositionParamValue param = new BRIRERELChassisPositionParamValue();
            param.taskId = 1;
            param.isCancel = 0;
            param.controlMode = controlMode;
            param.positionX = pX;
            param.positionY = pY;
            param.positionYaw = pYaw;
            isUnderpanPositionMove = true;
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemChassisPositionExAction, param);
        }

        public override void SendUnderpanStop()
        {
            BRIRERELKeys key = underpanMode == UnderpanMode.UnderpanModeAngularVelocity ? BRIRERELKeys.BRIRERELRobomasterSystemChassisVelocitySpeed : BRIRERELKeys.BRIRERELRobomasterSystemChassisMoveSpeed;
            uint flags = 0b0000_0000_0000_0000;
            flags |= 0b0000_0000_1000_1100;
            flags |= 0b0100_0110_0000_0000;
            flags |= 0b1110_0001_0000_0000_0000_0000_0000;
            BRIRERELServiceManager.Instance.Command.directSendValue(key, flags);
            if (isUnderpanPositionMove)
            {
                int controlMode = (int)underpanMode == 0 ? 1 : 0;
                BRIRERELChassisPositionParamValue param = new BRIRERELChassisPositionParamValue();
                param.isCancel = 0x01;
                param.controlMode = controlMode;
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemChassisPositionExAction, param);
            }

        }

        public override void SendWaterGunFire(int times)
        {
            BRIRERELLongParamValue flags = new BRIRERELLongParamValue(times);
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemAttackAction, flags);
        }

        public override void SendCustomSkill(Action<bool> CallbackAction = null)
        {
            int skillID = 1200;
            if (!mIsRunningCustomSkill)
            {
                BRIRERELAbilitiesAttackParamValue attack = new BRIRERELAbilitiesAttackParamValue();
                attack.skillID = skillID;
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemAbilitiesAttack, attack, delegate (BRIRERELResult result)
                {
                    Debuger.LogWarning("SendCustomSkill Call back:" + result.Succeeded);
                    if (CallbackAction != null)
                    {
                        CallbackAction(result.Succeeded);
                    }
                });
            }
            else
            {
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemAbilitiesCustomStop, skillID);
            }


            Debuger.Log("[UC] SendCustomSkill mAppPage[" + mAppPage + "]\tSkill [" + skillID + "]");
        }

        public override void StopCustomSkill(Action<bool> sucessAction = null)
        {
            int skillID = 1200;
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemAbilitiesCustomStop, skillID, delegate (BRIRERELResult result)
            {
                if (sucessAction != null)
                {
                    sucessAction(result.Succeeded);
                }
            });
            Debuger.Log("[UC] SendStopCustomSkill mAppPage[" + mAppPage + "]\tSkill [" + skillID + "]");
        }

        bool mIsRunningCustomSkill;
        public override string GetRunningSkillKey()
        {
            return mRunningSkillId;
        }

        public override void SendRunScript(string key, string sign, bool start, Action<bool> callback)
        {
            BRIRERELControlScratchParamValue param = new BRIRERELControlScratchParamValue();
            param.type = start ? BRIRERELControlScratchType.BRIRERELControlScratchTypeLoadAndStart : BRIRERELControlScratchType.BRIRERELControlScratchTypeStopCurrentScript;
            param.guid = key;
            param.sign = sign;

            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterControlScratch, param, delegate (BRIRERELResult result)
            {
                if (result != null && callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }

        BRIRERELAppPage mAppPage;
        BRIRERELAppScene mAppScene;
        string mRunningSkillId;

        public override void SetRobotState(RobotState robotState)
        {

            BRIRERELLongParamValue param = new BRIRERELLongParamValue((long)robotState);
            Debug.LogWarning("设置小车状态:" + robotState);
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemRobotMode, param);
        }
        public override void SendKill()
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemKill);
        }

        public override void SendDetectionEnable(BRIRERELDetectionType type, Action<bool> callback)
        {

            BRIRERELDetectionEnableParamValue paramValueOff = new BRIRERELDetectionEnableParamValue();
            paramValueOff.type = BRIRERELDetectionType.BRIRERELDetectionTypeDefault;

            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELVisionAlgorithmDetectionEnable, paramValueOff, delegate (BRIRERELResult result)
            {
                Debuger.Log("RealController:-----> SendDetectionEnable：" + paramValueOff.type + ",result:" + result.Succeeded);

                BRIRERELDetectionEnableParamValue paramValue = new BRIRERELDetectionEnableParamValue();
                paramValue.type = type;
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELVisionAlgorithmDetectionEnable, paramValue, delegate (BRIRERELResult res1)
                {
                    if (res1.Succeeded)
                    {
                        Debuger.Log("RealController:-----> SendDetectionEnable：第一次" + paramValue.type + ",result:" + res1.Succeeded);

                        if (callback != null)
                        {
                            callback(result.Succeeded);
                        }
                    }
                    else
                    {
                        BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELVisionAlgorithmDetectionEnable, paramValue, delegate (BRIRERELResult res2)
                        {
                            if (res2.Succeeded)
                            {
                                Debuger.Log("RealController:-----> SendDetectionEnable：第二次" + paramValue.type + ",result:" + res2.Succeeded);
                                if (callback != null)
                                {
                                    callback(result.Succeeded);
                                }
                            }
                            else
                            {
                                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELVisionAlgorithmDetectionEnable, paramValue, delegate (BRIRERELResult res3)
                                {
                                    if (res3.Succeeded)
                                    {
                                        Debuger.Log("RealController:-----> SendDetectionEnable：第三次" + paramValue.type + ",result:" + res3.Succeeded);
                                    }
                                    else
                                    {
                                        Debuger.LogWarning("RealController:-----> SendDetectionEnable：第三次都失败了" + paramValue.type + ",result:" + res3.Succeeded);
                                    }
                                    if (callback != null)
                                    {
                                        callback(result.Succeeded);
                                    }
                                });
                            }
                        });
                    }

                });

            });
        }

        public override void SendUserConfirmAutoAim(BRIRERELDetectionType type, bool isActive, Action<bool> callback)
        {
            Debuger.LogWarning("-------------->ConfirmFollow : " + type);
            BRIRERELServiceManager.Instance.Command.performAction(isActive ? BRIRERELKeys.BRIRERELVisionUserConfirm : BRIRERELKeys.BRIRERELVisionUserCancel, new BRIRERELLongParamValue((long)type), delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.LogWarning("-------------->VisionUserConfirm : " + type + " Success!");
                }
                else
                {
                    Debuger.LogWarning("-------------->VisionUserConfirm : " + type + " failure!");
                }
                if (callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }
        public override void SendAutoFollowTracking(Vector2 point, Action<bool> callback)
        {
            Debuger.LogWarning("-------------->SendAutoFollowTracking : " + point);
            BRIRERELTrackingRectParamValue param = new BRIRERELTrackingRectParamValue();
            param.X = point.x;
            param.Y = point.y;
            param.Width = 0;
            param.Height = 0;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELVisionPeaceBlue, param, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.LogWarning("-------------->SendAutoFollowTracking : " + point + " Success!");
                }
                else
                {
                    Debuger.LogWarning("-------------->SendAutoFollowTracking : " + point + " failure!");
                }
                if (callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }
        public override void SendVisionTrackingDistance(float value)
        {
            Debuger.LogWarning("-------------->SendVisionTrackingDistance : " + value);
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELVisionPeaceBlueDistance, new BRIRERELLongParamValue((long)(value * 100)), delegate (BRIRERELResult result)
            {

            });
        }

        public override List<BRIRERELRobotDeviceType> GetWorkingDeviceIDList()
        {
            if (WorkingDeviceList == null)
            {
                return new List<BRIRERELRobotDeviceType>();
            }
            return WorkingDeviceList;
        }
        public override Dictionary<BRIRERELRobotDeviceType, List<int>> GetWorkingDeviceState()
        {
            if (mWorkingDeviceState == null)
            {
                mWorkingDeviceState = new Dictionary<BRIRERELRobotDeviceType, List<int>>();
                var enums = Enum.GetValues(typeof(BRIRERELRobotDeviceType));

                foreach (BRIRERELRobotDeviceType type in enums)
                {
                    mWorkingDeviceState[type] = new List<int>();
                }
            }
            return mWorkingDeviceState;
        }

        public override List<int> GetWorkingDeviceMessageList()
        {
            if (WorkingDeviceMessageList == null)
            {
                WorkingDeviceMessageList = new List<int>();
            }
            return WorkingDeviceMessageList;
        }
        public override void TakePhoto()
        {
            BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.BRIRERELCameraMode, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    if ((int)result.Value.LongValue != 0)
                    {
                        BRIRERELLongParamValue photoMode = new BRIRERELLongParamValue(0);
                        BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraMode, photoMode, delegate (BRIRERELResult setResult)
                        {
                            if (setResult.Succeeded)
                            {
                                BRIRERELControllerManager.Instance().GetLocalAlbumController().StartTakePhoto();
                            }
                        });
                        return;
                    }
                    Debuger.Log("BRIRERELCameraStartShootPhoto");
                    BRIRERELControllerManager.Instance().GetLocalAlbumController().StartTakePhoto();
                }
            });

        }
        public override void StartRecordVideo()
        {
            Debuger.Log("开始录像");
            BRIRERELControllerManager.Instance().GetLocalAlbumController().StartRecording();
            BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.BRIRERELCameraMode, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    if ((int)result.Value.LongValue != 1)
                    {
                        BRIRERELLongParamValue videoMode = new BRIRERELLongParamValue(1);
                        BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraMode, videoMode, delegate (BRIRERELResult setResult)
                        {
                            if (setResult.Succeeded)
                            {
                                Debuger.Log("BRIRERELCameraStartRecordVideo");
                                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELCameraStartRecordVideo, null);
                            }
                        });
                        return;
                    }
                    Debuger.Log("BRIRERELCameraStartRecordVideo");
                    BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELCameraStartRecordVideo, null);
                }
            });

        }
        public override void StopRecordVideo()
        {
            Debuger.Log("结束录像");
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELCameraStopRecordVideo, delegate (BRIRERELResult result)
            {
                Debuger.Log("结束相机录像的回调:" + result);
                BRIRERELControllerManager.Instance().GetLocalAlbumController().StopRecording();
            });
        }

        public override void SendEscEncodingFlag(int flag)
        {
            if (flag == 1)
            {
                BRIRERELLongParamValue paramvalue = new BRIRERELLongParamValue(2);
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELMainControllerEscEncodingFlag, paramvalue, delegate (BRIRERELResult result)
                {
                    if (result.Succeeded)
                    {
                        BRIRERELLongParamValue paramvalue1 = new BRIRERELLongParamValue(1);
                        BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELMainControllerEscEncodingFlag, paramvalue1);
                    }
                });
            }
            else if (flag == 2)
            {
                BRIRERELLongParamValue paramvalue = new BRIRERELLongParamValue(2);
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELMainControllerEscEncodingFlag, paramvalue);
            }
        }

        public override void SendAddressing(BRIRERELRobotDeviceType deviceType, BRIRERELAddressingParamValue addressingParamValue, Action<bool> callback)
        {
            // The extension modules' auto addressing on connect names the app's side (MOBILEAPP) and the
            // firmware's: the system's addressing and the main controller's servo addressing.
            if (deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_MainControllerIndex || deviceType == BRIRERELRobotDeviceType.MOBILEAPP)
            {
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterClawAddressing, addressingParamValue, delegate (BRIRERELResult result)
                {
                    if (result != null)
                    {
                        if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                        {
                            callback(result.Succeeded);
                        }
                        Debug.Log("SendAddressing:" + result.Succeeded.ToString());

                    }
                });

            }
            else if (deviceType == BRIRERELRobotDeviceType.BRIREREL_System_ID_RMCServoIndex || deviceType == BRIRERELRobotDeviceType.Firmware)
            {
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELMainCtrlerGimbalAddressing, addressingParamValue, delegate (BRIRERELResult result)
                {
                    if (result != null)
                    {
                        if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                        {
                            callback(result.Succeeded);
                        }
                        Debug.Log("SendAddressing:" + result.Succeeded.ToString());

                    }
                });

            }
            else
            {
                Debuger.LogError("SendAddressing：Unknown deviceType:" + deviceType);
            }
        }

        public override void SendMainControllerWheelSpeed(BRIRERELChassisWheelSpeedParamValue value)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELMainControllerChassisWheelSpeed, value);
        }

        public override void SendVideoResolution(int type)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraVideoResolutionFramerate, new BRIRERELLongParamValue(type));
        }

        public override void SendAntiFlicker(int type)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraAntiFlickerType, new BRIRERELLongParamValue(type));
        }

        public override void SendAudio(bool value)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraAudio, new BRIRERELBoolParamValue(value));
        }

        public override void SendFirmwareUpgrade()
        {

        }
        public override void SendSDCardFormat()
        {
            Debuger.Log("Format SD Card!");
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELCameraSDCardFormat);
        }

        public override void SendCurrState(BRIRERELAppPage state, BRIRERELAppScene scene)
        {
            mAppPage = state;
            mAppScene = scene;
            BRIRERELAppStatusParamValue param = new BRIRERELAppStatusParamValue(BRIRERELAppSupportedDevice.BRIRERELAppSupportedDeviceRobomaster);
            param.currentPage = state;
            param.currentScene = scene;
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterAppStatus, param, null);
            Debuger.Log("SendCurrState:" + state + " Scene:" + scene);
        }
        BRIRERELFunctionEnableParamValue mFunctionEnableCache = new BRIRERELFunctionEnableParamValue();
        private void SendRobomasterSystemFunctionEnableCache()
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemFunctionEnable, mFunctionEnableCache, delegate (BRIRERELResult result)
             {
                 Debuger.Log("[UC] Reset RobomasterSystemFunctionEnable with cache return:" + result.Succeeded + " errorcode:" + result.ErrorCode);
             });
        }

        public override BRIRERELAppPage GetCurrState()
        {
            return mAppPage;
        }
        IEnumerator SendAppStatus()
        {
            while (true)
            {
                BRIRERELAppStatusParamValue param = new BRIRERELAppStatusParamValue(BRIRERELAppSupportedDevice.BRIRERELAppSupportedNone);
                param.currentPage = mAppPage;
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterAppStatus, param);
                yield return new WaitForSeconds(1.0f);
            }
        }

        public override void SendSystemSafeMode(BRIRERELSystemSafeMode mode)
        {
            BRIRERELLongParamValue paramValue = new BRIRERELLongParamValue((long)mode);

            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemSafeMode, paramValue, delegate (BRIRERELResult result)
            {

            });
        }

        public override void SendControlClaw(float claw, float height)
        {
            BRIRERELClawControlParamValue para = new BRIRERELClawControlParamValue();
            para.OpenAndClose = (ushort)(1024 + claw * 660);
            para.UpAndDown = (ushort)(1024 + height * 660);
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterClawControl, para);
        }

        IEnumerator GunLockCountdown()
        {
            while (true)
            {
                GunLockCoundown = Mathf.Max(GunLockCoundown - Time.deltaTime, 0);
                yield return true;
            }
        }
        public override void SendArmorEnterResetID()
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterArmorEnterResetID);
        }

        public override void SendArmorCancelResetID()
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterArmorCancelResetID);
        }

        public override void SendArmorResetIDSkip()
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterArmorResetIDSkip);
        }

        public override void SendGamePadParameter(BRIRERELKeys key, BRIRERELParamValue paramValue)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(key, paramValue);
        }

        public override void SendJudgeConfiguration(string value, Action<bool> callback)
        {
            Debuger.Log("[UC] SendJudgeConfiguration");
            string[] values = value.Split(',');
            List<int> list = new List<int>();

            for (int i = 0; i < values.Length - 1; i++)
            {
                list.Add(int.Parse(values[i]));
            }
            BRIRERELListParamValue param = new BRIRERELListParamValue();
            param.list = list;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemJudgeConfig, param, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[RC] Send ConfigList Success");
                }

                if (callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }

        public override void SendBattleInfo(string value, Action<bool> callback)
        {
            Debuger.Log("[UC] SendBattleInfo");
            string[] values = value.Split(',');
            List<int> list = new List<int>();
            for (int i = 0; i < values.Length - 1; i++)
            {
                Debuger.Log("[UC] " + values[i]);
                list.Add(int.Parse(values[i]));
            }


            BRIRERELListParamValue param = new BRIRERELListParamValue();
            param.list = list;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemBattleInfo, param, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] Send SendBattleInfo Success");
                }
                if (callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }

        public override void SendSightRect(Vector2 value)
        {
            Debuger.LogWarning("[UC] Send SightRect : " + value);
            value = (value + Vector2.one) * 0.5f;
            BRIRERELSightBeadPositionParamValue param = new BRIRERELSightBeadPositionParamValue();
            param.zoomInSightBeadPositionX = (int)(value.x * 10000);
            param.zoomInSightBeadPositionY = (int)(value.y * 10000);
            param.zoomOutSightBeadPositionX = (int)(value.x * 10000);
            param.zoomOutSightBeadPositionY = (int)(value.y * 10000);
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELCameraSightBeadPosition, param, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] Send Sight Rect Success");
                }
            });
        }

        public override void SendDeviceSpeakerLanguage(BRIRERELLanguageType value)
        {
            value = Languages.AppLanguageType2RobotLanguageType(value);
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSpeakerLanguage, new BRIRERELLongParamValue((long)value), delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] SendDeviceSpeakerLanguage Success");
                }
            });
        }

        public override void SendDeviceSpeakerVolumn(long value)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSpeakerVolume, new BRIRERELLongParamValue(value), delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] SendDeviceSpeakerVolumn Success");
                }
            });
        }

        public override void SendSystemChassisSpeedLevel(long value)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel, new BRIRERELLongParamValue(value), delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] SendSystemChassisSpeedLevel Success");
                }
            });
        }

        public override void SendSystemChassisParam(BRIRERELKeys key, float value)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(key, new BRIRERELFloatParamValue(value), delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] SendSystemChassisParam Success");
                }
                else
                {
                    Debuger.Log("[UC] SendSystemChassisParam Error");
                }
            });
        }

        public override void SendAutoBackWhenDisconnect(bool value)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, new BRIRERELBoolParamValue(value), delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] BRIRERELRobomasterSystemReturnEnabled Success");
                }
            });
        }

        public override void SendAcceleratorInfo(float x, float y, float z)
        {
            BRIRERELMobileAcceleratorInfoParamValue param = new BRIRERELMobileAcceleratorInfoParamValue();
            param.X = x;
            param.Y = y;
            param.Z = z;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemMobileAcceleratorInfo, param);
        }

        public override void SendGyroRotationRate(float x, float y, float z)
        {
            BRIRERELMobileGyroRotationRateParamValue param = new BRIRERELMobileGyroRotationRateParamValue();
            param.X = x;
            param.Y = y;
            param.Z = z;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemMobileGyroRotationRate, param);
        }

        public override void SendGyroAttitudeAngle(float x, float y, float z)
        {
            BRIRERELMobileGyroAttitudeAngleParamValue param = new BRIRERELMobileGyroAttitudeAngleParamValue();
            param.X = x;
            param.Y = y;
            param.Z = z;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemMobileGyroAttitudeAngle, param);
        }

        public override void EnableAccelerometerInfoPush(bool enable)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableAcceleratorInfoPush, new BRIRERELBoolParamValue(enable));
        }

        public override void EnableGyroAttitudeAnglePush(bool enable)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAnglePush, new BRIRERELBoolParamValue(enable));
        }

        public override void EnableGyroRotationRatePush(bool enable)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroRotationRatePush, new BRIRERELBoolParamValue(enable));
        }

        public override void SendRobomasterSystemBarrelCoolDown()
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemBarrelCoolDown, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] Send RobomasterSystemBarrelCoolDown Success");
                }
            });
        }

        public override void RobomasterSystemResetBarrelOverheat()
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemResetBarrelOverheat, delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] Send RobomasterSystemResetBarrelOverheat Success");
                }
            });
        }

        public override void StartGimbalAutoCalibrate(Action<bool> callback)
        {

            Debuger.Log("开始云台校准");
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemOpenGimbalAutoCalibrationSensor, delegate (BRIRERELResult result)
            {
                Debuger.Log("[UC] StartGimbalAutoCalibrate return:" + result.Succeeded + " errorcode:" + result.ErrorCode);
                if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                {
                    callback(true);
                }
            });
        }

        public override void StartMainControllerIMUCalibrate(Action<bool> callback)
        {
            Debuger.Log("开始底盘校准");
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterOpenCalibration, delegate (BRIRERELResult result)
            {
                Debuger.Log("[UC] StartMainControllerIMUCalibrate return");
                if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                {
                    callback(result.Succeeded);
                }
            });
        }

        public override void StopMainControllerIMUCalibrate(Action<bool> callback)
        {
            Debuger.Log("停止底盘校准");
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterCloseCalibration, delegate (BRIRERELResult result)
            {
                Debuger.Log("[UC] StopMainControllerIMUCalibrate return:" + result.Succeeded + " errorcode:" + result.ErrorCode);
                if (callback != null && callback.Target != null && callback.Target.ToString() != "null")
                {
                    callback(result.Succeeded);
                }
            });
        }

        public override void SendRobomasterSystemFunctionEnable(BRIRERELFunctionEnableParamValue pFunctionEnableParam)
        {
            foreach (BRIRERELFunctionEnableInfo info in pFunctionEnableParam.list)
            {
                mFunctionEnableCache.SetFunctionEnable(info.id, info.enable);
            }
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemFunctionEnable, pFunctionEnableParam, delegate (BRIRERELResult result)
             {
                 Debuger.Log("[UC] SendRobomasterSystemFunctionEnable return:" + result.Succeeded + " errorcode:" + result.ErrorCode);
             });
        }

        public override void SendRobotShutdown(Action<bool> callback)
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemShutdown, delegate (BRIRERELResult result)
            {
                if (callback != null)
                {
                    callback(result.Succeeded);
                }
            });
        }

        public override void SetLowPowerConsumption(bool isOn, int time = 0x12C, Action<bool> callback = null)
        {
            if (isOn)
            {
                BRIRERELLowPowerConsumptionParamValue param = new BRIRERELLowPowerConsumptionParamValue();
                param.enable = true;
                param.time = time;
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, param, delegate (BRIRERELResult result)
                {
                    if (callback != null)
                    {
                        callback(result.Succeeded);
                    }
                });
            }
            else
            {
                BRIRERELLowPowerConsumptionParamValue param = new BRIRERELLowPowerConsumptionParamValue();
                param.enable = false;
                param.time = time;
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELRobomasterSystemLowPowerConsumption, param, delegate (BRIRERELResult result)
                {
                    if (callback != null)
                    {
                        callback(result.Succeeded);
                    }
                });
            }
        }

        public override void SetLowPowerConsumptionEnterOrExit(bool isEnter, Action<bool> callback = null)
        {
            if (isEnter)
            {
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemEnterLowPowerConsumption, (param) =>
                {
                    if (callback != null)
                    {
                        callback(param.Succeeded);
                    }
                });
            }
            else
            {
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemExitLowPowerConsumption, (param) =>
                {
                    if (callback != null)
                    {
                        callback(param.Succeeded);
                    }
                });
            }
        }

        public override void SendwifiChannelSelectionMode(BRIRERELWiFiChannelSelectionMode mode)
        {
            long value = (int)mode;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode, new BRIRERELLongParamValue(value), delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] BRIRERELWiFiLinkChannelSelectionMode Success");
                }
            });
        }

        public override void SendWiFiLinkSNRPushEnabled(bool value)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkSNREEnabled, new BRIRERELBoolParamValue(value), delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] BRIRERELWiFiLinkSNRPushEnabled Success");
                }
            });
        }
        public override void SendWiFiLinkCurrentChannelNumber(long value)
        {
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber, new BRIRERELLongParamValue(value), delegate (BRIRERELResult result)
            {
                if (result.Succeeded)
                {
                    Debuger.Log("[UC] BRIRERELWiFiLinkCurrentChannelNumber Success");
                }
            });
        }
        public override void SendCustomUIFunctionEventInfo(BRIRERELCustomUIFunctionEventInfoParamValue functionEventInfoParamValue)
        {
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.BRIRERELRobomasterSystemCustomFunctionEvent, functionEventInfoParamValue, delegate (BRIRERELResult result)
            {
            });
        }

    }
}
