/*
 * Drives the mobile connection guide, where three toggles (AP, Station and remote controller) each
 * reveal a page, hide their row and set the top bar title. The title is not set directly: toggle
 * handlers send ChangeTopBarTittle, which this same view handles once Start has registered it.
 * Start subscribes to SSID, connection and Wi-Fi mode changes and then sends Get requests, so
 * replies update the public fields and are passed on to the public action hooks. The view closes
 * itself through Event_UIView_Close on back, on pair completion and when the robot connection
 * turns from false to true.
 */
using Base.CONTROL;
using COMMON;
using System;
using System.Net.Sockets;
using System.Reflection;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Module.RMConnection.View
{
    public class ViewRMConnectionMobile : UIView
    {
        public Toggle APToggle;
        public Toggle StationToggle;
        public Toggle RCToggle;
        public GameObject APPages;
        public GameObject StationPages;
        public GameObject RCPages;
        /// <summary>
        /// Copies of the last values seen by the change handlers below; they stay None, empty and
        /// false until the first reply arrives.
        /// </summary>
        public RMWifiMode mWiFiMode = RMWifiMode.None;
        public string wifiSSID = "";
        public bool isConnect2RobotCar;
        public GameObject BG;
        public GameObject FG;
        public GameObject Content;
        /// <summary>
        /// Public hooks that other code may replace; each handler below calls its hook after
        /// storing the value, and the defaults only log or do nothing.
        /// </summary>
        public Action<bool> OnDeviceConnectChangeAction = (b) => {
            Debug.Log("default OnDeviceConnectChangeAction call");
        };
        public Action<string> OnWiFiSSIDChangeAction = (s) =>
        {
            Debug.Log("default OnDeviceConnectChangeAction call");
        };
        public Action<RMWifiMode> OnWifiModeChangeAction = (i) =>
        {

        };

        private void Awake()
        {
            
            APToggle.onValueChanged.AddListener(OnAPToogleValueChange);
            StationToggle.onValueChanged.AddListener(OnStationToogleValueChange);
            RCToggle.onValueChanged.AddListener(OnRCToogleValueChange);

            // The back button is looked up by path, so TopBar/BackButton must exist under this
            // transform, or Awake throws before finishing.
            transform.Find("TopBar/BackButton").GetComponent<Button>().onClick.AddListener(OnBackBtnClick);

        }

        // Start is called before the first frame update
        void Start()
        {
            // Every handler is registered before the Get requests below are sent, so a reply
            // dispatched while SendEvent runs can already reach it.
            EventMachine.Register(RMConnectionEvent.CloseRMConnectionUI, OnCloseRMConnectionUI);

            EventMachine.Register(RMConnectionEvent.WiFiSSIDChange, OnWifiSSIDChangeMethod);
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnDeviceConnectChange);
            EventMachine.Register(RMConnectionEvent.WiFiModeChange, OnWifiModeChange);
            EventMachine.Register(RMConnectionEvent.ChangeTopBarTittle, OnChangeTopBarTittle);

            EventMachine.SendEvent(RMConnectionEvent.GetWiFiSSID);
            EventMachine.SendEvent(RMConnectionEvent.GetIsConnect);
            EventMachine.SendEvent(RMConnectionEvent.GetWiFiMode);

            // Removed again in OnDestroy so the service stops calling this view.
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Connection.OnPairCompleted += OnPairCompletedAction;
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(RMConnectionEvent.WiFiSSIDChange, OnWifiSSIDChangeMethod);
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnDeviceConnectChange);
            EventMachine.Unregister(RMConnectionEvent.WiFiModeChange, OnWifiModeChange);
            EventMachine.Unregister(RMConnectionEvent.ChangeTopBarTittle, OnChangeTopBarTittle);
            EventMachine.Unregister(RMConnectionEvent.CloseRMConnectionUI, OnCloseRMConnectionUI);

            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Connection.OnPairCompleted -= OnPairCompletedAction;
        }

        protected void OnWifiSSIDChangeMethod(params object[] args)
        {
            // A non-string argument becomes null through as, and that null is stored and passed to
            // the hook.
            string wifiSSID = args[0] as string;
            this.wifiSSID = wifiSSID;
            OnWiFiSSIDChangeAction(wifiSSID);
        }

        protected void OnDeviceConnectChange(params object[] args)
        {
            // The unboxing cast throws if the first argument is not a bool.
            bool isConnect = (bool)args[0];
            this.isConnect2RobotCar = isConnect;

            Debug.Log("isConnect2RobotCar："+ isConnect2RobotCar);

            OnDeviceConnectChangeAction(isConnect);

            // Closes only on a false-to-true change. oldIsConnect starts true, so reports true,
            // false, true close on the third, and a first report of true does not close.
            if(!oldIsConnect) {
                if (isConnect)
                {
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
                }
            }

            oldIsConnect = isConnect;
        }

        protected void OnWifiModeChange(params object[] args)
        {
            mWiFiMode = (RMWifiMode)args[0];
            OnWifiModeChangeAction(mWiFiMode);
            switch (mWiFiMode)
            {
                case RMWifiMode.None:
                    break;
                case RMWifiMode.AP:
                    break;
                case RMWifiMode.Station:
                    break;
            }
        }

        #region 页面事件

        /// <summary>
        /// Runs for both on and off changes: the page follows enable, but the toggle's parent
        /// object is hidden and the title event sent either way, so turning a toggle off still
        /// hides that row.
        /// </summary>
        private void OnAPToogleValueChange(bool enable)
        {
            APPages.SetActive(enable);
            APToggle.transform.parent.gameObject.SetActive(false);

            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_mobile_btn"));
        }
        /// <summary>
        /// Same pattern as the AP handler, with the Station page and the router title key.
        /// </summary>
        private void OnStationToogleValueChange(bool enable)
        {
            StationPages.SetActive(enable);
            StationToggle.transform.parent.gameObject.SetActive(false);

            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_router_btn"));
        }
        private void OnRCToogleValueChange(bool enable)
        {
            RCPages.SetActive(enable);
            RCToggle.transform.parent.gameObject.SetActive(false);
            EventMachine.SendEvent(RMConnectionEvent.ChangeTopBarTittle, Languages.GetTextByKey("setting_connectguide_rc_btn"));
        }
        /// <param name="id">0:未选中，1：AP，2：wifi，3：遥控器</param>
        private void SetToogleHighLight(int id)
        {
            // Ids 1 to 3 show exactly one Mask and hide the other two, 0 hides all three, and any
            // other id only logs an error and leaves the masks as they were. Each toggle needs a
            // child named Mask.
            switch (id)
            {
                case 0:
                    APToggle.transform.Find("Mask").gameObject.SetActive(false);
                    StationToggle.transform.Find("Mask").gameObject.SetActive(false);
                    RCToggle.transform.Find("Mask").gameObject.SetActive(false);
                    break;
                case 1:
                    APToggle.transform.Find("Mask").gameObject.SetActive(true);
                    StationToggle.transform.Find("Mask").gameObject.SetActive(false);
                    RCToggle.transform.Find("Mask").gameObject.SetActive(false);
                    break;
                case 2:
                    APToggle.transform.Find("Mask").gameObject.SetActive(false);
                    StationToggle.transform.Find("Mask").gameObject.SetActive(true);
                    RCToggle.transform.Find("Mask").gameObject.SetActive(false);
                    break;
                case 3:
                    APToggle.transform.Find("Mask").gameObject.SetActive(false);
                    StationToggle.transform.Find("Mask").gameObject.SetActive(false);
                    RCToggle.transform.Find("Mask").gameObject.SetActive(true);
                    break;
                default:
                    Debug.LogError("error id:" + id);
                    break;
            }

        }

        #endregion

        #region topbar按钮区

        private void OnChangeTopBarTittle(params object[] args)
        {
            // The first argument must be a string; the title text is looked up by path on every
            // call.
            string tittle = (string)args[0];
            Debug.Log("修改topbar的标题:" + tittle);

            transform.Find("TopBar/TittleText").GetComponent<Text>().text = tittle;
        }
        private void OnBackBtnClick()
        {
            // Closes indirectly: the event is handled by OnCloseRMConnectionUI, which then sends
            // the module close.
            EventMachine.SendEvent(RMConnectionEvent.CloseRMConnectionUI);
        }
        private void OnCloseRMConnectionUI(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }
        public void OnCloseBtnClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }
        #region 兼容性适配
        /// <summary>
        /// Previous connection state used by OnDeviceConnectChange; starting at true means the view
        /// must first see a disconnect before a connect can close it.
        /// </summary>
        private bool oldIsConnect = true;

        #endregion
        #endregion

        #region 连接模式选择

        private Color highlightColor = new Color(250.0f / 255.0f, 1f, 0, 0.8f);

        private void OnEnable()
        {
        }

        /// <summary>
        /// The paired ip is not used; any completed pairing shows a success toast and closes this
        /// module.
        /// </summary>
        private void OnPairCompletedAction(string ip)
        {
            Debug.Log("ViewRMConnectionMobile----->:OnPairCompletedAction");

            COMMON.Toast.MakeMessage(Languages.GetTextByKey("common_connect_sucess_toast"), ToastSheme.Sucess);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }
        #endregion
    }

}
