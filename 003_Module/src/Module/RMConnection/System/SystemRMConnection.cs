/*
 * Tracks the robot's link state for the rest of the app. It subscribes to controller keys for
 * connection, signal quality, Wi-Fi mode, battery, link interference and low power, keeps the
 * latest value of each in a field, and rebroadcasts it as an RMConnectionEvent or CommonEventID
 * event. A UI can also ask for a cached value by sending a Get event; the answer arrives as the
 * matching change event, not as a return value. Saved Wi-Fi passwords are stored per SSID in
 * BRIRERELPlayerPrefs, and the robot's own Wi-Fi credentials are read through asynchronous command
 * callbacks. start must run before any handler can fire, and stop removes each subscription that
 * start adds.
 */
using Base.AppService;
using Base.Analytic;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service.Internal;
using LOGIC;
using Module.RMConnection.View;
using UnityEngine;
using BRIREREL.Features;

namespace Module.RMConnection.System
{
    using Toast = COMMON.Toast;
    /// <summary>
    /// Implements ISystem with an empty update, so all work happens in callbacks from the
    /// controller, the network manager, the service connection and EventMachine.
    /// </summary>
    public class SystemRMConnection : ISystem
    {
        /// <summary>
        /// The controller is picked by GlobeValue.IsSimulator: native SDK in the simulator, Telnet
        /// otherwise. stop must use this same instance so each RemoveListener matches its
        /// AddListener.
        /// </summary>
        private IControl mControl;
        /// <summary>
        /// Last connection state seen. OnRobomasterSystemConnection compares the incoming value
        /// with it to detect a connected-to-disconnected change.
        /// </summary>
        private bool IsConnect;
        /// <summary>
        /// Cached for OnGetSignalQuality; it is 0 until the first AirLinkSignalQuality update.
        /// </summary>
        private int SignalQuality;

        /// <summary>
        /// Cached for OnGetBatteryPowerPercent; it is 0 until the first battery update.
        /// </summary>
        private int BatteryPowerPercent;
        
        /// <summary>
        /// Prefix for saved password keys, with the SSID appended: a network named Home is stored
        /// under connect_prefix_wifi_pwdHome.
        /// </summary>
        private const string connect_prefix_wifi_pwd = "connect_prefix_wifi_pwd";

        /// <summary>
        /// Reset to None whenever the robot disconnects. It also chooses which saturation warning
        /// OnWiFiLinkInterference logs.
        /// </summary>
        private RMWifiMode WiFiMode = RMWifiMode.None;

        /// <summary>
        /// SSID reported by BRIRERELNetworkManager and refreshed by OnWifiSSIDChange.
        /// </summary>
        private string WiFiSSID = "";

        private string ConnectedSSID = "";
        //低功耗: 通知UI吐司
        bool isInLowePowerMode;
        /// <summary>
        /// Two handlers listen on ConnectionState: one updates state and events, the other shows
        /// the success toast. Keeping them apart lets start seed the state without showing a toast.
        /// </summary>
        public void start()
        {
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.NativeSDK : ConnectMode.Telnet);
            mControl.AddListener(BRIRERELKeys.ConnectionState, OnRobomasterSystemConnection, this);
            mControl.AddListener(BRIRERELKeys.ConnectionState, OnRobomasterSystemConnectionToast, this);
            mControl.AddListener(BRIRERELKeys.AirLinkSignalQuality, OnAirLinkSignalQuality, this);
            mControl.AddListener(BRIRERELKeys.WifiLinkMode, OnWiFiLinkMode, this);
            mControl.AddListener(BRIRERELKeys.RmBatteryPowerPercent, OnRobomasterBatteryPowerPercent, this);
            mControl.AddListener(BRIRERELKeys.MainLinkQuality, OnWiFiLinkInterference, this);
            mControl.AddListener(BRIRERELKeys.LowerPowerConsumption, OnIsLowPowerConsumption, this);
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnWifiSSIDChange;
            // Run once with the current SSID so WiFiSSID is filled in before any change event
            // arrives.
            OnWifiSSIDChange(BRIRERELNetworkManager.DefaultManager().SSID);
            EventMachine.Register(RMConnectionEvent.GetIsConnect, OnGetIsConnect);
            EventMachine.Register(RMConnectionEvent.GetSignalQuality, OnGetSignalQuality);
            EventMachine.Register(RMConnectionEvent.GetBatteryPowerPercent, OnGetBatteryPowerPercent);
            EventMachine.Register(RMConnectionEvent.GetWiFiMode, OnGetWiFiMode);
            EventMachine.Register(RMConnectionEvent.GetWiFiSSID, OnGetWiFiSSID);
            EventMachine.Register(RMConnectionEvent.GetBRIRERELWifiLinkSSID, OnGetBRIRERELWifiLinkSSID);
            EventMachine.Register(RMConnectionEvent.GetBRIRERELWifiLinkPassword, OnGetBRIRERELWifiLinkPassword);
            EventMachine.Register(RMConnectionEvent.GetWifiPassword, OnGetWifiPassword);
            EventMachine.Register(RMConnectionEvent.SaveWiFiPassword, OnSaveWiFiPassword);
            EventMachine.Register(RMConnectionEvent.OpenSettingView, OnOpenSettingView);
            // Event_GetRobotIsConnect shares OnGetIsConnect with GetIsConnect, so both requests
            // get the same Event_RobotIsConnect reply.
            EventMachine.Register(CommonEventID.Event_GetRobotIsConnect, OnGetIsConnect);
            BRIRERELServiceManager.Instance.Connection.OnUDPServerError += OnUDPServerError;
            // Seed IsConnect and its broadcasts from the controller's current state. Only the
            // state handler is called here, so start-up shows no connect toast.
            OnRobomasterSystemConnection(mControl.IsConnect());
        }

        /// <summary>
        /// Shows the auto-sleep toast only on a false-to-true change. If true arrives twice in a
        /// row, the second call finds isInLowePowerMode already true and shows nothing.
        /// </summary>
        private void OnIsLowPowerConsumption(params object[] args)
        {
            //低功耗：通知UI吐司
            var isChagne =(bool) args[0];
            if(!isInLowePowerMode&&isChagne)
            {
                Toast.MakeMessage(Languages.GetTextByKey("setting_system_autosleep_toast"), ToastSheme.Sucess);
            }
            isInLowePowerMode = isChagne;
        }
        /// <summary>
        /// Shows the toast on every true value, including repeats, and does nothing on false.
        /// </summary>
        private void OnRobomasterSystemConnectionToast(params object[] args)
        {
            bool isConnect = (bool) args[0];
            if (isConnect)
            {
                Toast.MakeMessage(Languages.GetTextByKey("common_connect_sucess_toast"), ToastSheme.Sucess);
            }
        }

        /// <summary>
        /// Example: with IsConnect true, a false value closes the mode-duration analytic using the
        /// current WiFiMode, then sets WiFiMode to None and broadcasts it. A second false finds
        /// IsConnect already false and skips the analytic, but Event_RobotIsConnect and
        /// WiFiModeChange are still sent again.
        /// </summary>
        private void OnRobomasterSystemConnection(params object[] args)
        {
            bool isConnect = (bool) args[0];
            Debug.Log("RMConnection: OnRobomasterSystemConnection:" + isConnect);
            if (isConnect)
            {
                AnalyticTool.SetRobotConnectedFlag();
            }

            if (isConnect != IsConnect && !isConnect)
            {
                // This must run before WiFiMode is reset below, so the closing duration event
                // carries the mode that was active.
                EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_wifi_mode_duration", false, WiFiMode.ToString());
            }

            IsConnect = isConnect;
            
            EventMachine.SendEvent(CommonEventID.Event_RobotIsConnect , IsConnect);

            if (!IsConnect)
            {
                WiFiMode = RMWifiMode.None;
                EventMachine.SendEvent(RMConnectionEvent.WiFiModeChange, WiFiMode);
            }
        }

        /// <summary>
        /// Stores the raw int and rebroadcasts it unchanged; no range check is done here.
        /// </summary>
        private void OnAirLinkSignalQuality(params object[] args)
        {
            int signal = (int)args[0];
            SignalQuality = signal;
            EventMachine.SendEvent(RMConnectionEvent.SignalQualityChange, SignalQuality);
        }

        /// <summary>
        /// The value arrives boxed as an int and is cast to RMWifiMode. The analytics, including
        /// the duration event opened with true that the disconnect path closes with false, are sent
        /// only when the mode changes to a value other than None. For example, None to AP sends
        /// both, and AP to AP sends neither. The mode is stored and broadcast in every case.
        /// </summary>
        private void OnWiFiLinkMode(params object[] args)
        {
            RMWifiMode mode = (RMWifiMode)(int) args[0];
            Debug.Log("RMConnection: OnWiFiLinkMode:" + mode);
            if (mode != WiFiMode && mode != RMWifiMode.None)
            {
                EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_wifi_mode", mode.ToString());
                EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_wifi_mode_duration", true, mode.ToString());
            }
            WiFiMode = mode;
            EventMachine.SendEvent(RMConnectionEvent.WiFiModeChange, WiFiMode);
        }

        /// <summary>
        /// Stores the percentage as given and rebroadcasts it; it is also logged on each update.
        /// </summary>
        private void OnRobomasterBatteryPowerPercent(params object[] args)
        {
            int batteryPowerPercent = (int)args[0];
            Debug.Log("RMConnection: OnRobomasterBatteryPowerPercent:" + batteryPowerPercent);
            BatteryPowerPercent = batteryPowerPercent;
            EventMachine.SendEvent(RMConnectionEvent.BatteryPowerPercentChange, BatteryPowerPercent);
        }

        /// <summary>
        /// The value is unboxed as long, so the key must deliver a boxed long. Codes 1 to 4 each
        /// log a fixed warning, and code 5 logs a saturation warning chosen by WiFiMode. Any other
        /// code is ignored. This handler only logs; it changes no state and sends no events.
        /// </summary>
        private void OnWiFiLinkInterference(params object[] args)
        {
            // 无线环境干扰大，图传遥控遭遇干扰，信号弱，信号饱和，信号好
            var quatity = (long)args[0];
            switch (quatity)
            {
                case 1:
                    Debug.LogWarning("当前无线环境干扰大，请谨慎操作");
                    break;
                case 2:
                    Debug.LogWarning("图传链路遭遇干扰");
                    break;
                case 3:
                    Debug.LogWarning("遥控链路遭遇干扰");
                    break;
                case 4:
                    Debug.LogWarning("信号弱，请避免遮挡，调整天线或适当返回设备");
                    break;
                // Code 5 logs nothing when WiFiMode is None, for example right after a disconnect.
                case 5:
                    switch (WiFiMode)
                    {
                        case RMWifiMode.AP:
                            Debug.LogWarning("信号饱和，建议与移动设备保持适当距离");
                            break;
                        case RMWifiMode.Station:
                            Debug.LogWarning("信号饱和，建议与路由器保持适当距离");
                            break;
                        default:
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Stores the new SSID and broadcasts it; it also runs once from start with the current
        /// value.
        /// </summary>
        private void OnWifiSSIDChange(string wifiName)
        {
            WiFiSSID = wifiName;
            Debug.Log("RMConnection: OnWifiSSIDChange:" + wifiName);
            EventMachine.SendEvent(RMConnectionEvent.WiFiSSIDChange, WiFiSSID);
        }
        // 请求连接状态
        private void OnGetIsConnect(params object[] args)
        {
            // Replies with the cached state rather than asking the controller, so it reflects the
            // last ConnectionState callback or the seed from start.
            EventMachine.SendEvent(CommonEventID.Event_RobotIsConnect , IsConnect);
        }
        /// <summary>
        /// This and the Get handlers below answer a request by re-sending the cached value on the
        /// same event that live updates use, so listeners handle both the same way.
        /// </summary>
        private void OnGetSignalQuality(params object[] args)
        {
            EventMachine.SendEvent(RMConnectionEvent.SignalQualityChange, SignalQuality);
        }
        private void OnGetBatteryPowerPercent(params object[] args)
        {
            EventMachine.SendEvent(RMConnectionEvent.BatteryPowerPercentChange, BatteryPowerPercent);
        }
        private void OnGetWiFiMode(params object[] args)
        {
            EventMachine.SendEvent(RMConnectionEvent.WiFiModeChange, WiFiMode);
        }
        private void OnGetWiFiSSID(params object[] args)
        {
            EventMachine.SendEvent(RMConnectionEvent.WiFiSSIDChange, WiFiSSID);
        }

        /// <summary>
        /// Expects args[0] to be an Action&lt;string&gt;. The robot's SSID is read asynchronously
        /// by key, and the callback runs only when the read succeeds; on failure the caller gets no
        /// reply.
        /// </summary>
        private void OnGetBRIRERELWifiLinkSSID(params object[] args)
        {
            var callBack = args[0] as global::System.Action<string>;
            BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.RmWifiSSID, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    callBack(result.Value.StringValue);
                }
            });
        }

        /// <summary>
        /// Same pattern as OnGetBRIRERELWifiLinkSSID but for the password key, with the callback
        /// again invoked only on success.
        /// </summary>
        private void OnGetBRIRERELWifiLinkPassword(params object[] args)
        {
            var callBack = args[0] as global::System.Action<string>;
            BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.RmWifiPassword, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {

                    callBack(result.Value.StringValue);
                }
            });
        }

        /// <summary>
        /// Looks up the password saved for the SSID in args[0] and replies with the WifiPassword
        /// event, sending null when nothing has been saved for that SSID.
        /// </summary>
        private void OnGetWifiPassword(params object[] args)
        {
            string pwdWifi = "";
            var ssid = args[0] as string;
            var pwdWifiKey = connect_prefix_wifi_pwd + ssid;
            if (BRIRERELPlayerPrefs.HasKey(pwdWifiKey))
            {
                pwdWifi = BRIRERELPlayerPrefs.GetString(pwdWifiKey);
            }else{
                pwdWifi = null;
            }
            EventMachine.SendEvent(RMConnectionEvent.WifiPassword, pwdWifi);
        }

        /// <summary>
        /// args[0] is the SSID and args[1] the password. The key is built with the same prefix that
        /// OnGetWifiPassword reads, and saving again for the same SSID overwrites the earlier
        /// value.
        /// </summary>
        private void OnSaveWiFiPassword(params object[] args)
        {
            var ssid = args[0] as string;
            var pwd = args[1] as string;
            BRIRERELPlayerPrefs.SetString(connect_prefix_wifi_pwd + ssid, pwd);
        }

        private void OnOpenSettingView(params object[] args)
        {
            Debug.Log("go to phone seeting page! OnOpenSettingView event");
            // Goes through the native controller to open the Wi-Fi page of the app settings view.
            BRIRERELControllerManager.Instance().GetNativeController().OpenSettingsView(BRIRERELOpenAppSettingPage.Wifi);
        }

        /// <summary>
        /// A prompt is shown only when error is true; a false report is just logged.
        /// </summary>
        private void OnUDPServerError(bool error)
        {
            Debug.Log("OnUDPServerError: error:" + error);
            if (error)
            {
                COMMON.InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_udp_port_error"));
            }
        }
        
        /// <summary>
        /// Nothing to poll; every update arrives through a callback.
        /// </summary>
        public void update()
        {
            
        }

        /// <summary>
        /// Mirrors start one for one, passing the same handler and owner to each RemoveListener and
        /// Unregister so they match what was added.
        /// </summary>
        public void stop()
        {
            mControl.RemoveListener(BRIRERELKeys.ConnectionState, OnRobomasterSystemConnection, this);
            mControl.RemoveListener(BRIRERELKeys.ConnectionState, OnRobomasterSystemConnectionToast, this);
            mControl.RemoveListener(BRIRERELKeys.AirLinkSignalQuality, OnAirLinkSignalQuality, this);
            mControl.RemoveListener(BRIRERELKeys.WifiLinkMode, OnWiFiLinkMode, this);
            mControl.RemoveListener(BRIRERELKeys.RmBatteryPowerPercent, OnRobomasterBatteryPowerPercent, this);
            mControl.RemoveListener(BRIRERELKeys.MainLinkQuality, OnWiFiLinkInterference, this);
            mControl.RemoveListener(BRIRERELKeys.LowerPowerConsumption, OnIsLowPowerConsumption, this);
            
            EventMachine.Unregister(RMConnectionEvent.GetIsConnect, OnGetIsConnect);
            EventMachine.Unregister(RMConnectionEvent.GetSignalQuality, OnGetSignalQuality);
            EventMachine.Unregister(RMConnectionEvent.GetBatteryPowerPercent, OnGetBatteryPowerPercent);
            EventMachine.Unregister(RMConnectionEvent.GetWiFiMode, OnGetWiFiMode);
            EventMachine.Unregister(RMConnectionEvent.GetWiFiSSID, OnGetWiFiSSID);
            EventMachine.Unregister(RMConnectionEvent.GetBRIRERELWifiLinkSSID, OnGetBRIRERELWifiLinkSSID);
            EventMachine.Unregister(RMConnectionEvent.GetBRIRERELWifiLinkPassword, OnGetBRIRERELWifiLinkPassword);
            EventMachine.Unregister(RMConnectionEvent.GetWifiPassword, OnGetWifiPassword);
            EventMachine.Unregister(RMConnectionEvent.SaveWiFiPassword, OnSaveWiFiPassword);
            EventMachine.Unregister(RMConnectionEvent.OpenSettingView, OnOpenSettingView);
            EventMachine.Unregister(CommonEventID.Event_GetRobotIsConnect, OnGetIsConnect);
			BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnWifiSSIDChange;
            BRIRERELServiceManager.Instance.Connection.OnUDPServerError -= OnUDPServerError;
        }
    }
}
