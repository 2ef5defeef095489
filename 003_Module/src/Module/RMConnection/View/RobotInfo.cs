/*
 * Status badge for the robot link. Awake caches child objects, picks a controller and subscribes
 * to connection, Wi-Fi signal, Wi-Fi mode, robot battery and gamepad pairing and battery events,
 * all of which OnDestroy removes again. Connection and Wi-Fi mode arrive as separate events, so
 * the last mode is kept in mWiFiMode and the connected view is drawn only once both a connection
 * and a known mode exist. Battery values choose the bar fill, its colour and whether the Animator
 * runs. Signal quality picks a level sprite from Resources according to the current mode.
 */
using BRIREREL;
using UnityEngine;
using Base.CONTROL;
using UnityEngine.UI;
using System;
using Base.TOOL;
using COMMON;

namespace Module.RMConnection.View
{
    public class RobotInfo : MonoBehaviour
    {
        /// <summary>
        /// Last reported mode. It is None until a mode event arrives and is reset to None on
        /// disconnect, and it decides which signal icon UpdateSignalQuality drives.
        /// </summary>
        RMWifiMode mWiFiMode = RMWifiMode.None;
        IControl mControl;
        /// <summary>
        /// batteryColor3 is used for charge of 20 or more and batteryColor1 below 20; components
        /// are 0-255 values divided by 255.
        /// </summary>
        Color batteryColor3 = new Color(1, 1, 1);
        Color batteryColor1 = new Color((float)231 / 255, (float)1 / 255, (float)2 / 255);

        Image mRMConnectBackground;
        GameObject mRMConnected;
        GameObject mRMDisconnected;
        Image mRobotBatteryImage;
        Text mRobotBatteryText;
        GameObject mGamePad;
        Image mGamePadBatteryImage;
        Image mAPSignalImage;
        Image mStationSignalImage;

        void Awake()
        {
            // The simulator flag selects the UnReal controller; otherwise Core is used.
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Core);

            // Child lookups come before any listener is added, since the handlers read these
            // fields.
            mRMConnected = transform.Find("Connecting").gameObject;
            mRMDisconnected = transform.Find("Disconnected").gameObject;

            mRobotBatteryImage = transform.Find("Connecting/Battery/BatteryBg/BatteryImage").GetComponent<Image>();
            mRobotBatteryText = transform.Find("Connecting/Battery/Text").GetComponent<Text>();

            mGamePad = transform.Find("Connecting/GamePad").gameObject;
            mGamePadBatteryImage = transform.Find("Connecting/GamePad/BatteryBg/BatteryImage").GetComponent<Image>();

            mAPSignalImage = transform.Find("Connecting/Signal/APSignal").GetComponent<Image>();
            mStationSignalImage = transform.Find("Connecting/Signal/StationSignal").GetComponent<Image>();

            // Shows 0% until the first battery event arrives, in batteryColor1 with fill 0.2 and
            // the Animator enabled.
            OnBatteryPowerPercentChange(0);
            mControl.AddListener(BRIRERELKeys.ConnectionState, OnIsConnectChange, this);
            // Seeds the connected or disconnected view from the controller's current state; signal
            // and mode are not read here and wait for their events.
            OnIsConnectChange(mControl.IsConnect());
            mControl.AddListener(BRIRERELKeys.WiFiSignalQuality, OnSignalQualityChange, this);
            mControl.AddListener(BRIRERELKeys.WiFiMode, OnWiFiModeChange, this);
            mControl.AddListener(BRIRERELKeys.Battery_Power_Percent, OnBatteryPowerPercentChange, this);
            mControl.AddListener(BRIRERELKeys.PairingStateForGamepad, OnGamePadConnect, this);
            mControl.AddListener(BRIRERELKeys.BatteryLevelForGamepad, OnGamePadBattery, this);

            GetComponent<Button>().onClick.AddListener(OnConnectionInfoButtonClick);
            Languages.mListener += UpdateLayout;
        }

        void OnDestroy()
        {
            mControl.RemoveListener(BRIRERELKeys.ConnectionState, OnIsConnectChange, this);
            mControl.RemoveListener(BRIRERELKeys.WiFiSignalQuality, OnSignalQualityChange, this);
            mControl.RemoveListener(BRIRERELKeys.WiFiMode, OnWiFiModeChange, this);
            mControl.RemoveListener(BRIRERELKeys.Battery_Power_Percent, OnBatteryPowerPercentChange, this);
            mControl.RemoveListener(BRIRERELKeys.PairingStateForGamepad, OnGamePadConnect, this);
            mControl.RemoveListener(BRIRERELKeys.BatteryLevelForGamepad, OnGamePadBattery, this);
            Languages.mListener -= UpdateLayout;
        }

        void OnIsConnectChange(params object[] args)
        {
            // args[0] must be a boxed bool.
            bool isConnect = (bool)args[0];
            if (mRMConnected == null)
            {
                return;
            }
            Debug.Log("robotinfo-----> Update isConnect:" + isConnect.ToString());
            // On disconnect the stored mode is dropped, so a stale mode cannot be drawn after
            // reconnecting, and the battery display is reset to 100%.
            if (isConnect == false)
            {
                mRMConnected.SetActive(false);
                mRMDisconnected.SetActive(true);
                mWiFiMode = RMWifiMode.None;
                UpdateBattery(100);
            }
            else
            {
                // When connected but the mode is still unknown, the view stays as it is until
                // OnWiFiModeChange draws it.
                if (mWiFiMode != RMWifiMode.None)
                {
                    UpdateWifiModeUI(mWiFiMode);
                }
            }
            // Stored here for OnWiFiModeChange to read; UpdateLayout then rebuilds both groups for
            // their new visibility.
            IsRobotConnect = isConnect;
            UpdateLayout();
        }
        bool IsRobotConnect;
        bool IsGamePadConnect;

        void OnGamePadConnect(params object[] args)
        {
            if (mRMConnected == null)
            {
                return;
            }
            bool isConnect = (bool)args[0];
            Debug.Log("robotinfo-----> OnGamePadConnect:" + isConnect.ToString());
            if (isConnect)
            {
                mGamePad.SetActive(true);
            }
            else
            {
                mGamePad.SetActive(false);
            }
            IsGamePadConnect = isConnect;
        }

        void OnGamePadBattery(params object[] args)
        {
            if (mRMConnected == null)
            {
                return;
            }
            // Unlike the other handlers, this one expects a boxed Int64, because unboxing requires
            // the exact type.
            Int64 battery = (Int64)args[0];
            Debug.Log("robotinfo-----> OnGamePadBattery:" + battery);
            // Example: 45 gives fill 0.45 in batteryColor3, 10 gives fill 0.2 in batteryColor1,
            // and 0 or less shows a full bar in batteryColor3.
            if (battery >= 20)
            {
                mGamePadBatteryImage.fillAmount = battery / 100f;
                mGamePadBatteryImage.color = batteryColor3;
            }
            else if (battery > 0)
            {
                mGamePadBatteryImage.fillAmount = 0.2f;
                mGamePadBatteryImage.color = batteryColor1;
            }
            else
            {
                mGamePadBatteryImage.fillAmount = 1;
                mGamePadBatteryImage.color = batteryColor3;
            }
        }

        void OnSignalQualityChange(params object[] args)
        {
            // UpdateSignalQuality draws nothing while mWiFiMode is None.
            UpdateSignalQuality((int)args[0]);
        }

        void OnBatteryPowerPercentChange(params object[] args)
        {
            UpdateBattery((int)args[0]);
        }

        void OnWiFiModeChange(params object[] args)
        {
            if (mRMConnected == null)
            {
                return;
            }
            RMWifiMode wiFiMode = (RMWifiMode)args[0];
            Debug.Log("robotinfo-----> Update Wifimode:" + wiFiMode);
            // The mode is stored even when disconnected so a later connect event can draw it,
            // since the two events can arrive in either order.
            mWiFiMode = wiFiMode;
            if (IsRobotConnect == false)
            {
                Debug.Log("robotinfo-----> wifimode:"+ wiFiMode+"  isConnect:"+IsRobotConnect.ToString()+",顺序无法保证");
                return;
            }
            UpdateWifiModeUI(wiFiMode);
        }

        void UpdateSignalQuality(int quality)
        {
            // Station example: quality 25 gives level 1 and the sprite
            // ic-topbar-statebar-wifi-level1; in AP the same 25 gives level 2 on the phone sprite.
            if (mWiFiMode == RMWifiMode.Station)
            {
                int level = GetWiFiSignalQualityLevelStation(quality);
                mAPSignalImage.gameObject.SetActive(false);
                mStationSignalImage.gameObject.SetActive(true);
                Sprite sprite = Resources.Load<Sprite>(string.Format("UIs/Common/Status/newUI/ic-topbar-statebar-wifi-level{0}", level));
                mStationSignalImage.sprite = sprite;
            }
            else if (mWiFiMode == RMWifiMode.AP)
            {
                int level = GetWiFiSignalQualityLevelAP(quality);
                mAPSignalImage.gameObject.SetActive(true);
                mStationSignalImage.gameObject.SetActive(false);
                Sprite sprite = Resources.Load<Sprite>(string.Format("UIs/Common/Status/newUI/ic-topbar-statebar-phone-level{0}", level));
                mAPSignalImage.sprite = sprite;
            }
        }

        /// <summary>
        /// Station levels: below 20 is 0, 20-29 is 1, 30-39 is 2, and 40 and above is 3.
        /// </summary>
        int GetWiFiSignalQualityLevelStation(int value)
        {
            if (value < 20)
            {
                return 0;
            }
            else if (value < 30)
            {
                return 1;
            }
            else if (value < 40)
            {
                return 2;
            }
            return 3;
        }

        /// <summary>
        /// AP levels run from 0 to 4: below -1 is 0, -1 to 19 is 1, 20-29 is 2, 30-39 is 3, and 40
        /// and above is 4.
        /// </summary>
        int GetWiFiSignalQualityLevelAP(int value)
        {
            if (value < -1)
            {
                return 0;
            }
            else if (value < 20)
            {
                return 1;
            }
            else if (value < 30)
            {
                return 2;
            }
            else if (value < 40)
            {
                return 3;
            }
            return 4;
        }

        /// <summary>
        /// UpdateBattery only checks for level 1, that is, values below 20.
        /// </summary>
        int GetBatteryLevel(int value)
        {
            if (value < 20)
            {
                return 1;
            }
            else if (value < 40)
            {
                return 2;
            }
            return 3;
        }

        void UpdateBattery(int value)
        {
            Debug.Log("robotinfo-----> Update Battery:" + value);
            mRobotBatteryText.text = value + "%";
            if (GetBatteryLevel(value) == 1)
            {
                mRobotBatteryImage.color = batteryColor1;
                mRobotBatteryText.color = batteryColor1;
            }
            else
            {
                mRobotBatteryImage.color = batteryColor3;
                mRobotBatteryText.color = batteryColor3;
            }

            // From 20 up, the fill is value/100 (65 gives 0.65) and the Animator is off. Below 20,
            // the bar stays at a fixed 0.2 fill and the Animator on this object, if any, is
            // enabled.
            if (value >= 20)
            {
                mRobotBatteryImage.fillAmount = value / 100f;
                Animator animator = GetComponent<Animator>();
                if (animator != null)
                    animator.enabled = false;

            }
            else {
                mRobotBatteryImage.fillAmount = 0.2f;
                Animator animator = GetComponent<Animator>();
                if (animator != null)
                    animator.enabled = true;
            }
        }

        /// <summary>
        /// Both known modes show the connected group with the matching signal icon; None only logs.
        /// </summary>
        void UpdateWifiModeUI(RMWifiMode mode)
        {
            if (mode == RMWifiMode.AP)
            {
                mRMConnected.SetActive(true);
                mRMDisconnected.SetActive(false);
                mAPSignalImage.gameObject.SetActive(true);
                mStationSignalImage.gameObject.SetActive(false);
            }
            else if (mode == RMWifiMode.Station)
            {
                mRMConnected.SetActive(true);
                mRMDisconnected.SetActive(false);
                mAPSignalImage.gameObject.SetActive(false);
                mStationSignalImage.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("robotinfo update wifimode:" + mode);
            }
        }

        /// <summary>
        /// Forces immediate layout rebuilds of both groups. It also runs through
        /// Languages.mListener, which is attached in Awake and detached in OnDestroy.
        /// </summary>
        void UpdateLayout()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("Disconnected/UnConnecting").GetComponent<RectTransform>());
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("Connecting").GetComponent<RectTransform>());
        }

        /// <summary>
        /// Opens the connection module's UI through the event system.
        /// </summary>
        void OnConnectionInfoButtonClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);
        }
    }
}
