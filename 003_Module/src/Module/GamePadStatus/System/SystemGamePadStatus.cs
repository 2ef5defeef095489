/*
 * Turns gamepad, mouse, keyboard and battery notifications from the controller into a single
 * status popup, and forwards gamepad button presses as common events. start subscribes to the
 * controller and EventMachine and stop removes the same subscriptions, so start must run first.
 * Only one popup is shown at a time. While it is open, or during the first four seconds after
 * start, new statuses are deferred: gamepad low-battery warnings are queued in order, and any
 * other status overwrites a single pending slot. When the view reports its close finished, the
 * pending status wins over the queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LOGIC;
using Base;
using Base.TOOL;
using COMMON;
using BRIREREL;
using Base.CONTROL;
using BRIREREL.Foundations;

namespace Module.GamePadStatus.System
{
    public class SystemGamePadStatus : ISystem
    {
        protected IControl mController;

        /// <summary>
        /// Deferred GamePadLowBattery statuses, shown oldest first once no pending status is
        /// waiting.
        /// </summary>
        private List<GamePadStatusType> mLowBatteryStatusList = new List<GamePadStatusType>();
        /// <summary>
        /// True from the popup's Event_UIView_Open until 0.2 s after its close finishes; while it
        /// is true, statuses are deferred.
        /// </summary>
        private bool
            mIsOpenGamePadStatusView;

        /// <summary>
        /// Set by the four-second clock in start; statuses arriving before then are deferred.
        /// </summary>
        private bool mAppInit;
        /// <summary>
        /// Last status actually opened; a pending status equal to it is dropped after the close.
        /// </summary>
        private GamePadStatusType mCurrentStatus;
        /// <summary>
        /// Single pending slot for statuses that aren't queued. None means empty, and a newer
        /// deferred status overwrites an older one.
        /// </summary>
        private GamePadStatusType mNextStatus;
        /// <summary>
        /// Last known connection states. Only a change opens a popup, so repeated reports of the
        /// same state are ignored.
        /// </summary>
        private bool mGamePadConnect;
        private bool mGamePadMouseConnect;
        private bool mGamePadKeyboardConnect;
        /// <summary>
        /// These flags make each device battery popup appear once per robot connection;
        /// OnDeviceConnection clears them on disconnect.
        /// </summary>
        private bool mDeviceLowBatteryTips;
        private bool mDeviceLowestBatteryTips;

        public void start()
        {
            // The simulator gets the mock controller, and a real run gets the UDP one.
            var connectMode = GlobeValue.IsSimulator ? ConnectMode.MODE_MOCK : ConnectMode.MODE_UDP;
            mController = ControllerFactory.GetControl(connectMode);
            mController.AddListener(BRIRERELKeys.GAMEPAD_CONNECT, OnGamePadConnect, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_MOUSECONNECT, OnGamePadMouseConnect, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_KEYBOARDCONNECT, OnGamePadKeyboardConnect, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_BATTERYWARNING, OnGamePadBatteryWarning, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_NOCALIBRATE, OnGamePadNoCalibrate, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_NOTATMIDDLE, OnGamePadNotAtMiddle, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_BATTERYPERCENT, OnGamePadBatteryPercent, this);
            mController.AddListener(BRIRERELKeys.LOWBATTERY, OnDeviceLowBatteryWarning, this);
            mController.AddListener(BRIRERELKeys.ROBOTISCONNECT, OnDeviceConnection, this);
            mController.AddListener(BRIRERELKeys.ROBOTMASTER_SYSTEM_EXECTIONS, OnRobomasterSystemExceptions, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_MOUSERIGHTBUTTON, OnGamePadMouseRightButton, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_MOUSELEFTBUTTON, OnGamePadMouseLeftButton, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_C1, OnGamePadC1, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_C2, OnGamePadC2, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_FIRE, OnGamePadFire, this);
            mController.AddListener(BRIRERELKeys.GAMEPAD_FN, OnGamePadFn, this);
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnOpenGamePadStatusView);
            EventMachine.Register(GamePadEventID.Event_CloseAnimFinish, OnGamePadStatusViewFinish);
            // After four seconds the app counts as started and the latest status deferred in the
            // meantime is shown; low-battery entries queued before then wait for the next close.
            Base.TOOL.Singleton<ClockMachine>.It.CreateClock(4f, () => { mAppInit = true;
            
                if (mNextStatus != GamePadStatusType.None)
                {
                    OpenGamePadStatusView(mNextStatus); 
                    mNextStatus=GamePadStatusType.None;
                }
            });
            
        }

        public void update()
        {
           
        }

        public void stop()
        {
            // Drops queued low-battery warnings; mNextStatus and the connection flags keep their
            // values.
            mLowBatteryStatusList.Clear();
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_CONNECT, OnGamePadConnect, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_MOUSECONNECT, OnGamePadMouseConnect, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_KEYBOARDCONNECT, OnGamePadKeyboardConnect, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_BATTERYWARNING, OnGamePadBatteryWarning, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_NOCALIBRATE, OnGamePadNoCalibrate, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_NOTATMIDDLE, OnGamePadNotAtMiddle, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_BATTERYPERCENT, OnGamePadBatteryPercent, this);
            mController.RemoveListener(BRIRERELKeys.LOWBATTERY, OnDeviceLowBatteryWarning, this);
            mController.RemoveListener(BRIRERELKeys.ROBOTISCONNECT, OnDeviceConnection, this);
            mController.RemoveListener(BRIRERELKeys.ROBOTMASTER_SYSTEM_EXECTIONS, OnRobomasterSystemExceptions, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_MOUSERIGHTBUTTON, OnGamePadMouseRightButton, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_MOUSELEFTBUTTON, OnGamePadMouseLeftButton, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_C1, OnGamePadC1, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_C2, OnGamePadC2, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_FIRE, OnGamePadFire, this);
            mController.RemoveListener(BRIRERELKeys.GAMEPAD_FN, OnGamePadFn, this);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnOpenGamePadStatusView);
            EventMachine.Unregister(GamePadEventID.Event_CloseAnimFinish, OnGamePadStatusViewFinish);
        }

        /// <summary>
        /// Runs when the view reports that its close has finished, and keeps the popup marked open
        /// for a further 0.2 s. A pending status opens next unless it equals the one just shown;
        /// then it is dropped and the queue waits for a later close. With nothing pending, the
        /// oldest queued low-battery warning opens. Example: a disconnect and then a reconnect
        /// arriving while a connect popup is open leave only GamePadConnected pending, which equals
        /// the current status and is dropped.
        /// </summary>
        private void OnGamePadStatusViewFinish(params object[] args)
        {
            Debug.Log("OnGamePadStatusViewFinish");
            Base.TOOL.Singleton<ClockMachine>.It.CreateClock(0.2f, () =>
            {
                mIsOpenGamePadStatusView = false;
                if (mNextStatus != GamePadStatusType.None)
                {
                    if (mNextStatus == mCurrentStatus)
                    {
                        mNextStatus = GamePadStatusType.None;
                        return;
                    }
      
                    
                    OpenGamePadStatusView(mNextStatus);
                    mNextStatus = GamePadStatusType.None;
                }
                else if (mLowBatteryStatusList.Count > 0)
                {
                    var status = mLowBatteryStatusList[0];
                    mLowBatteryStatusList.RemoveAt(0);
                    OpenGamePadStatusView(status);
                    
                }
            });
        }

        private void OnGamePadConnect(params object[] args)
        {
            Debug.Log("OnGamePadConnect:" + args[0]);
            // The gamepad's connection for the other systems (the firmware upgrade, the settings
            // pages), also during its upgrade.
            EventMachine.SendEvent(CommonEventID.Event_GamePadIsConnect, args[0]);
            // During an upgrade the event is still forwarded, but mGamePadConnect isn't updated.
            // The first report after the upgrade is therefore compared with the state from before
            // it.
            if (BRIRERELServiceManager.Instance.FirmwareUpgrade.mGamePadIsUpgrading)
            {
                return;
            }
            bool connect = (bool) args[0];
            if (mGamePadConnect != connect)
            {
                mGamePadConnect = connect;
                if (connect)
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadConnected);
                }
                else
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadDisConnected);
                }
            }
        }

        private void OnGamePadMouseConnect(params object[] args)
        {
            Debug.Log("OnGamePadMouseConnect:" + args[0]);
            bool connect = (bool) args[0];
            if (mGamePadMouseConnect != connect)
            {
                mGamePadMouseConnect = connect;
                if (connect)
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadMouseConnected);
                }
                else
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadMouseDisConnected);
                }
            }
        }

        private void OnGamePadKeyboardConnect(params object[] args)
        {
            Debug.Log("OnGamePadKeyboardConnect:" + args[0]);
            bool connect = (bool) args[0];
            if (mGamePadKeyboardConnect != connect)
            {
                mGamePadKeyboardConnect = connect;
                if (connect)
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadKeybordConnected);
                }
                else
                {
                    OpenGamePadStatusView(GamePadStatusType.GamePadKeybordDisConnected);
                }
            }
        }

        private void OnGamePadBatteryWarning(params object[] args)
        {
            Debug.Log("OnGamePadBatteryWarning:");
            // Not deduplicated: each warning opens or queues another popup.
            OpenGamePadStatusView(GamePadStatusType.GamePadLowBattery);
        }

        private void OnDeviceLowBatteryWarning(params object[] args)
        {
            var value = (int) args[0];
            // Shown once when the reported value is below 20. For example 19 opens the popup and a
            // later 15 doesn't, until a robot disconnect clears the flag.
            if (!mDeviceLowBatteryTips && value < 20)
            {
                mDeviceLowBatteryTips = true;
                Debug.Log("OnDeviceLowBatteryWarning:" );
                OpenGamePadStatusView(GamePadStatusType.DevicesLowBattery);
            }
        }

        private void OnRobomasterSystemExceptions(params object[] args)
        {
            var list = (List<int>) args[0];
            // The popup opens once per robot connection when the reported list contains this code.
            var lowerBattery = 50364929;
            if (list.Contains(lowerBattery) && !mDeviceLowestBatteryTips)
            {
                mDeviceLowestBatteryTips = true;
                Debug.Log("OnDeviceLowestBatteryWarning:");
                OpenGamePadStatusView(GamePadStatusType.DevicesLowestBattery);
            }
        }

        private void OnDeviceConnection(params object[] args)
        {
            var value = (bool) args[0];
            // Only a disconnect resets the tips, so both battery popups can appear again after the
            // next connection.
            if (!value)
            {
                mDeviceLowBatteryTips = false;
                mDeviceLowestBatteryTips = false;
            }
        }
        
        
        private void OnGamePadNoCalibrate(params object[] args)
        {
        }

        private void OnGamePadNotAtMiddle(params object[] args)
        {
        }

        private void OnGamePadBatteryPercent(params object[] args)
        {
        }

        private void OnGamePadMouseRightButton(params object[] arg)
        {
            Debug.Log("OnGamePadMouseRightButton");
            SendGamePadEvent(GamePadButtonType.GamePadMouseRightButton, arg);
        }

        private void OnGamePadMouseLeftButton(params object[] arg)
        {
            Debug.Log("OnGamePadMouseLeftButton");
            SendGamePadEvent(GamePadButtonType.GamePadMouseLeftButton, arg);
        }

        private void OnGamePadC1(params object[] arg)
        {
            Debug.Log("OnGamePadC1");
            SendGamePadEvent(GamePadButtonType.GamePadC1, arg);
        }

        private void OnGamePadC2(params object[] arg)
        {
            SendGamePadEvent(GamePadButtonType.GamePadC2, arg);
            Debug.Log("OnGamePadC2");
        }

        private void OnGamePadFire(params object[] arg)
        {
            Debug.Log("OnGamePadFire");
            SendGamePadEvent(GamePadButtonType.GamePadFire, arg);
        }

        private void OnGamePadFn(params object[] arg)
        {
            Debug.Log("OnGamePadFn");
            SendGamePadEvent(GamePadButtonType.GamePadFn, arg);
        }
        
        /// <summary>
        /// Also hears the Event_UIView_Open sent by OpenGamePadStatusView itself; that is what
        /// marks the popup as open, whoever opened it.
        /// </summary>
        private void OnOpenGamePadStatusView(params object[] args)
        {
            var moduleType = (ModuleType) args[0];
            if (moduleType == ModuleType.MT_GamePadStatus)
            {
                mIsOpenGamePadStatusView = true;
            }
        }

        /// <summary>
        /// Opens the popup at once when none is open and the app has started: it records pType as
        /// current, then sends the open request followed by the status type. Otherwise
        /// GamePadLowBattery is appended to the queue, and any other status replaces mNextStatus.
        /// </summary>
        private void OpenGamePadStatusView(GamePadStatusType pType)
        {
            if (!mIsOpenGamePadStatusView&&mAppInit)
            {
                mCurrentStatus = pType;
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_GamePadStatus);
                EventMachine.SendEvent(GamePadEventID.Event_UIOpenStatusType, pType);
            }
            else
            {
                if (pType == GamePadStatusType.GamePadLowBattery)
                {
                    mLowBatteryStatusList.Add(pType);
                }
                else
                {
                    mNextStatus = pType;
                }
            }
        }
        /// <summary>
        /// Maps each button type to its common event and passes the handler's args on; any other
        /// type throws ArgumentOutOfRangeException.
        /// </summary>
        private void SendGamePadEvent(GamePadButtonType buttonType, params object[] arg)
        {
            switch (buttonType)
            {
                case GamePadButtonType.GamePadMouseRightButton:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadMouseRightButton, arg);
                    break;
                case GamePadButtonType.GamePadMouseLeftButton:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadMouseLeftButton, arg);
                    break;
                case GamePadButtonType.GamePadC1:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadC1, arg);
                    break;
                case GamePadButtonType.GamePadC2:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadC2, arg);
                    break;
                case GamePadButtonType.GamePadFire:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadFire, arg);
                    break;
                case GamePadButtonType.GamePadFn:
                    EventMachine.SendEvent(CommonEventID.Event_GamePadFn, arg);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("buttonType", buttonType, null);
            }
        }

    }

}
