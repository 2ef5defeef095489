/*
 * Guides a PC user through linking the robot in AP or Station mode, switching between a SelectPage
 * and a ModePage that holds an AP panel and a Station panel. Awake caches the Station widgets and
 * picks a robot or simulator control. It subscribes to connection status, link mode and SSID
 * changes, and starts a coroutine that refreshes the wired section every half second. In the
 * Station panel, the wireless path uses the PC's current SSID with a password saved per SSID or
 * typed in. The wired path takes its name and password from input fields. Both paths turn SSID and
 * password into a network QR message and draw it on two images. After the first non-None link
 * mode, the next non-None report closes the view, and a password behind a drawn code is saved per
 * SSID when a Station link arrives.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using COMMON;
using Base.TOOL;
using UI;
using ZXing;
using Base.CONTROL;
using BRIREREL.Robot.Service;
using BRIREREL.Base.Service;
using Newtonsoft.Json;
using BRIREREL;
using ZXing.Common;
using BRIREREL.Foundations;

namespace Module.RMConnection.View
{

    public class ViewRMConnectionPCNew : UIView
    {
        /// <summary>
        /// Robot or simulator control, chosen in Awake from GlobeValue.IsSimulator; its two
        /// listeners are removed in OnDestroy.
        /// </summary>
        private IControl mControl;
        /// <summary>
        /// Last link mode reported by the control. It stays None until the first LinkMode event,
        /// and OnStationModeCellClick treats None as not connected.
        /// </summary>
        private LinkMode WifiLinkMode = LinkMode.None;
        /// <summary>
        /// Seeded from IsConnect() in Awake and updated by OnRobotConnect; it gates password saving
        /// in OnWiFiLinkMode.
        /// </summary>
        private bool IsConnect = false;
        /// <summary>
        /// UpdateQRCode compares each message with this constant and draws a matching code at 0.1
        /// alpha instead of full opacity.
        /// </summary>
        private static string FakeWiFiInfoText = "BRIREREL.Robomaster";
        /// <summary>
        /// Current SSID of the PC's network, empty when there is none; it is overwritten on every
        /// SSID change.
        /// </summary>
        private string WiFiName = "";
        private Text WifiInfoText;
        private Text ChangeButton;
        private InputField PasswordInputField;
        private string InvalidPassword = "(null)";
        private bool isInAPPanel = false;
        /// <summary>
        /// Read by OnWiffSSIDChange to decide whether to redraw, and by OnWiFiLinkMode to decide
        /// whether to save the typed password.
        /// </summary>
        private bool isInStationPanel = false;
        /// <summary>
        /// Set each time a QR code is drawn. It is cleared by re-entering the password, going back,
        /// or losing Wi-Fi. While true, a Station link event saves the typed password.
        /// </summary>
        private bool isNeedUpdateSavedPassword = false;

        /// <summary>
        /// SSID shown above the QR code; it must be non-null before ShowQRCodePanel, which reads
        /// its Length.
        /// </summary>
        private string CurSelctSSid;
        private string CurPasswordForSave;
        /// <summary>
        /// Keys for the last wired-path SSID and password. They are written by
        /// OnGenerateQRCodeButtonClick and restored into the wired inputs when the Station panel
        /// opens.
        /// </summary>
        private const string connect_latest_wifi_name_pc_key = "connect_latest_wifi_name_pc_key";
        private const string connect_latest_wifi_pwd_pc_key = "connect_latest_wifi_pwd_pc_key";
        /// <summary>
        /// isInit absorbs the first non-None link mode; isClose lets a later non-None mode close
        /// the view only once.
        /// </summary>
        private bool isInit;
        private bool isClose;
        /// <summary>
        /// Prefix joined directly with an SSID to form the per-network password key, e.g. SSID
        /// "Lab" gives connect_prefix_wifi_pwdLab.
        /// </summary>
        private const string connect_prefix_wifi_pwd = "connect_prefix_wifi_pwd";
        private Image QRCodeImage;

        private void Awake()
        {
            // The view opens on the selection page. The Station widgets below are still found
            // while ModePage is hidden, because Transform.Find also reaches inactive children.
            transform.Find("SelectPage").gameObject.SetActive(true);
            transform.Find("ModePage").gameObject.SetActive(false);
            WifiInfoText = transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessWifiInfoText").GetComponent<Text>();
            ChangeButton = transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessWifiInfoText/ChangeButton").GetComponent<Text>();
            PasswordInputField = transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessWifiInfoText/PasswordInputField").GetComponent<InputField>();
            QRCodeImage = transform.Find("ModePage/StationPanel/Step1/IntroText/QRCodeImage").GetComponent<Image>();

            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Robot);
            mControl.AddListener(BRIRERELKeys.ConnectStatus, OnRobotConnect, this);
            // Seeds IsConnect so it has a value before any ConnectStatus event arrives.
            IsConnect = mControl.IsConnect();

            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnWiffSSIDChange;//监听链接Wifi的改变
            // Runs the handler once with the current SSID; no panel is open yet, so only WiFiName
            // changes.
            OnWiffSSIDChange(BRIRERELNetworkManager.DefaultManager().SSID);

            mControl.AddListener(BRIRERELKeys.LinkMode, OnWiFiLinkMode, this);//监听WIFI模式
            // The coroutine loops for the component's lifetime; Unity stops it when the object is
            // deactivated or destroyed.
            StartCoroutine(IUpdateEthernetConnectivityStatus());
        }

        private void OnDestroy()
        {
            // Removes exactly the three subscriptions made in Awake, with the same handlers and
            // owner.
            mControl.RemoveListener(BRIRERELKeys.ConnectStatus, OnRobotConnect, this);
            mControl.RemoveListener(BRIRERELKeys.LinkMode, OnWiFiLinkMode, this);
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnWiffSSIDChange;
        }

        // Use this for initialization
        void Start()
        {
        }

        /// <summary>
        /// 点击右上角关闭界面按钮
        /// </summary>
        public void OnCloseButtonClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }

        /// <summary>
        /// 点击APMode Cell的状态Go
        /// </summary>
        public void OnAPModeCellClick()
        {
            transform.Find("SelectPage").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(true);
            transform.Find("ModePage/APPanel").gameObject.SetActive(true);
            transform.Find("ModePage/StationPanel").gameObject.SetActive(false);
            isInAPPanel = true;
            isInStationPanel = false;
        }

        /// <summary>
        /// 点击SationMode Cell的状态Go
        /// </summary>
        public void OnStationModeCellClick()
        {
            transform.Find("SelectPage").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(true);
            transform.Find("ModePage/APPanel").gameObject.SetActive(false);
            transform.Find("ModePage/StationPanel").gameObject.SetActive(true);
            isInAPPanel = false;
            isInStationPanel = true;
            //刷下界面UI
            OnWiffSSIDChange(WiFiName);
            // With no link mode reported yet, the not-connected state overrides what the SSID
            // redraw just set.
            if (this.WifiLinkMode == LinkMode.None)
            {
                SetStationPanelUI(false);
            }

            //StationMode开始检查以太网的配置
            switch (BRIRERELServiceManager.Instance.Connection.NetworkInterfaceType)
            {
                case BRIRERELNetworkInterfaceType.Unknown:
                case BRIRERELNetworkInterfaceType.Wireless:
                    transform.Find("ModePage/StationPanel/Step1/IntroText/TapToggle").GetComponent<TapToggle>().SetType(0);
                    OnWireLessOrWireTapTpggle1(true);
                    break;
                case BRIRERELNetworkInterfaceType.Ethernet:
                    transform.Find("ModePage/StationPanel/Step1/IntroText/TapToggle").GetComponent<TapToggle>().SetType(1);
                    OnWireLessOrWireTapTpggle2(true);
                    break;

            }
            // For wireless, the panel is redrawn again from the manager's live SSID rather than
            // the cached value, which also refreshes WiFiName.
            if (BRIRERELServiceManager.Instance.Connection.NetworkInterfaceType != BRIRERELNetworkInterfaceType.Ethernet)
            {
                OnWiffSSIDChange(BRIRERELNetworkManager.DefaultManager().SSID);
            }


            Transform wirePanel = transform.Find("ModePage/StationPanel/Step1/IntroText/WirePanel");
            //恢复密码
            if (BRIRERELPlayerPrefs.HasKey(connect_latest_wifi_name_pc_key))
            {
                wirePanel.Find("WifiNameInputField").GetComponent<InputField>().text = BRIRERELPlayerPrefs.GetString(connect_latest_wifi_name_pc_key);
            }

            if (BRIRERELPlayerPrefs.HasKey(connect_latest_wifi_pwd_pc_key))
            {
                wirePanel.Find("PassInputField").GetComponent<InputField>().text = BRIRERELPlayerPrefs.GetString(connect_latest_wifi_pwd_pc_key);
            }
        }

        /// <summary>
        /// AP面板退回按钮, 退回到选择面板
        /// </summary>
        public void OnAPPanelBackButtonClick()
        {
            transform.Find("ModePage/APPanel").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(false);
            transform.Find("SelectPage").gameObject.SetActive(true);
            isInAPPanel = false;
            isInStationPanel = false;
        }

        /// <summary>
        /// 前往设置界面
        /// </summary>
        public void OnAPPanelGoConnectButtonClick()
        {
            transform.Find("ModePage/APPanel/OpenSettingViewPanel").gameObject.SetActive(true);
        }

        /// <summary>
        /// 退出Station页面
        /// </summary>
        public void OnStationPanelBackButtonClick()
        {
            transform.Find("ModePage/StationPanel").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(false);
            transform.Find("SelectPage").gameObject.SetActive(true);
            isInAPPanel = false;
            isInStationPanel = false;
            // Clearing the flag stops a later Station link event from saving a password typed
            // during this visit.
            isNeedUpdateSavedPassword = false;
        }

        /// <summary>
        /// 点击无线方式的时候
        /// </summary>
        /// <param name="value"></param>
        public void OnWireLessOrWireTapTpggle1(bool value)
        {
            // value is ignored. Each call shows the wireless block, hides the wired panel and the
            // QR image, and records Wireless on the service manager's connection.
            transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessWifiInfoText").gameObject.SetActive(true);
            transform.Find("ModePage/StationPanel/Step1/IntroText/WirePanel").gameObject.SetActive(false);
            QRCodeImage.gameObject.SetActive(false);
            WifiInfoText.gameObject.SetActive(true);
            BRIRERELServiceManager.Instance.Connection.NetworkInterfaceType = BRIRERELNetworkInterfaceType.Wireless;
        }

        /// <summary>
        /// 点击有线方式的时候
        /// </summary>
        /// <param name="value"></param>
        public void OnWireLessOrWireTapTpggle2(bool value)
        {
            // value is ignored here too. The QR image stays hidden until
            // OnGenerateQRCodeButtonClick draws a code.
            transform.Find("ModePage/StationPanel/Step1/IntroText/WirelessWifiInfoText").gameObject.SetActive(false);
            transform.Find("ModePage/StationPanel/Step1/IntroText/WirePanel").gameObject.SetActive(true);
            QRCodeImage.gameObject.SetActive(false);
            WifiInfoText.gameObject.SetActive(false);
            //设置为以太网链接模式
            BRIRERELServiceManager.Instance.Connection.NetworkInterfaceType = BRIRERELNetworkInterfaceType.Ethernet;
        }

        /// <summary>
        /// 点击前往设置链接Wifi
        /// </summary>
        public void OnChangeWifiButtonClick()
        {
            transform.Find("ModePage/StationPanel/OpenSettingViewPanel").gameObject.SetActive(true);
        }

        /// <summary>
        /// 输入完成
        /// </summary>
        public void OnPasswordInputFieldEndEdit(string password)
        {
            QRCodeImage.gameObject.SetActive(true);
            // Uses the manager's current SSID rather than WiFiName, and accepts an empty password.
            // Drawing through UpdateQRCode sets isNeedUpdateSavedPassword, so this password
            // becomes eligible for saving, but the SSID label is left as it was.
            string message = new BRIRERELNetworkQRMessage(BRIRERELNetworkManager.DefaultManager().SSID, password, "").GetQRMessage();
            UpdateQRCode(message);
        }

        /// <summary>
        /// 重新输入WiFi密码
        /// </summary>
        public void OnReInputPwdButtonClick()
        {
            QRCodeImage.gameObject.SetActive(false);
            // Clears the save flag, so the old password is not stored if a Station link arrives
            // before a new code is drawn.
            isNeedUpdateSavedPassword = false;
        }

        /// <summary>
        /// 点击QRCodeImage
        /// </summary>
        public void OnQRCodeImageClick()
        {
            transform.Find("ModePage/StationPanel/QRImagePanel").gameObject.SetActive(true);
        }

        /// <summary>
        /// 设置StationModePanel面板UI状态
        /// </summary>
        /// <param name="isConnectWifi"></param>
        private void SetStationPanelUI(bool isConnectWifi)
        {
            if (isConnectWifi)
            {
                // Names longer than 25 characters are cut to 25 plus "...", e.g. a 30-character
                // SSID shows its first 25 characters. The result replaces the XXX placeholder in
                // the localized text.
                string tempWiFiName = WiFiName;
                if (WiFiName.Length > 25)
                {
                    tempWiFiName = WiFiName.Substring(0, 25) + "...";
                }
                this.WifiInfoText.text = Languages.GetTextByKey("setting_connectguide_routerguide_connected_desc").Replace("XXX", tempWiFiName);
                this.ChangeButton.text = Languages.GetTextByKey("setting_connectguide_routerguide_switch_btn");
                // The connected branch leaves the password field alone; OnWiffSSIDChange sets it
                // right after this call.
                QRCodeImage.gameObject.SetActive(true);
            }
            else
            {
                this.WifiInfoText.text = Languages.GetTextByKey("setting_connectguide_routerguide_notconnected_desc");
                this.ChangeButton.text = Languages.GetTextByKey("setting_connectguide_routerguide_goconnected_btn");
                // The not-connected branch hides the password field, the inline QR image and the
                // enlarged QR panel.
                this.PasswordInputField.gameObject.SetActive(false);
                QRCodeImage.gameObject.SetActive(false);
                transform.Find("ModePage/StationPanel/QRImagePanel").gameObject.SetActive(false);
            }
        }

        private IEnumerator IUpdateEthernetConnectivityStatus()
        {
            Transform wirePanel = transform.Find("ModePage/StationPanel/Step1/IntroText/WirePanel");
            Text statusText = wirePanel.Find("WireConnectStatus/name").GetComponent<Text>();
            GameObject connectedImage = wirePanel.Find("WireConnectStatus/Connected").gameObject;
            GameObject titleText = wirePanel.Find("Text2").gameObject;
            GameObject NameInput = wirePanel.Find("WifiNameInputField").gameObject;
            GameObject Pwdinput = wirePanel.Find("PassInputField").gameObject;
            GameObject OkButton = wirePanel.Find("OkButton").gameObject;
            // Lookups are done once before the loop. Each half-second pass sets the connected
            // status text and shows the icon, title, both inputs and the OK button, without
            // reading any network state.
            while (true)
            {
                statusText.GetComponent<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide1_pc_wired_status_connected");
                connectedImage.SetActive(true);
                titleText.SetActive(true);
                NameInput.SetActive(true);
                Pwdinput.SetActive(true);
                OkButton.SetActive(true);
                yield return new WaitForSeconds(0.5f);
            }
        }

        public void OnGenerateQRCodeButtonClick()
        {
            var wirePanel = transform.Find("ModePage/StationPanel/Step1/IntroText/WirePanel");
            string wifiName = wirePanel.Find("WifiNameInputField").GetComponent<InputField>().text;
            string pwd = wirePanel.Find("PassInputField").GetComponent<InputField>().text;
            // An empty SSID shows a prompt and returns before anything is saved; an empty password
            // is accepted.
            if (string.IsNullOrEmpty(wifiName))
            {
                COMMON.InfoShow.ShowPrompt(
                    Languages.GetTextByKey("setting_connect_ap_set_wifi_name_tips"), null, "", "");
                return;
            }
            // Must be set before ShowQRCodePanel, which labels the code with this SSID.
            CurSelctSSid = wifiName;
            // Both fields are persisted before the code is drawn, so the next visit to the Station
            // panel restores them even if no link follows.
            BRIRERELPlayerPrefs.SetString(connect_latest_wifi_name_pc_key, wifiName);
            BRIRERELPlayerPrefs.SetString(connect_latest_wifi_pwd_pc_key, pwd);
            BRIRERELServiceManager.Instance.Connection.WireSSID = wifiName;
            //使用SDK本身二维码
            string qrMsg = new BRIRERELNetworkQRMessage(wifiName, pwd, "").GetQRMessage();
            Debug.Log("************wifiname:" + wifiName);
            ShowQRCodePanel(qrMsg);
        }

        private void OnRobotConnect(params object[] args)
        {
            // args[0] must be a bool; it only updates IsConnect, which OnWiFiLinkMode checks
            // before saving.
            bool isConnect = (bool)args[0];
            IsConnect = isConnect;
            Debug.Log("ViewRMConnectionMobileNew: OnRobotConnect:" + IsConnect);
        }

        private void OnWiffSSIDChange(string wifi)
        {
            WiFiName = wifi;

            // Outside the Station panel, only WiFiName is updated, and the panel reads it when it
            // opens.
            if (isInStationPanel) //StationMode下
            {
                // The enlarged QR panel is closed on every SSID change while in Station mode.
                transform.Find("ModePage/StationPanel/QRImagePanel").gameObject.SetActive(false);
                //没有链接到wifi的时候
                if (string.IsNullOrEmpty(WiFiName))
                {
                    SetStationPanelUI(false);
                    isNeedUpdateSavedPassword = false;
                    return;
                }
                else//链接到wifi的时候
                {
                    SetStationPanelUI(true);
                    // The branch depends on whether a password is saved under the prefix plus this
                    // SSID. Without one, the user types it in an empty field. With one, it is
                    // filled in and the code is drawn at once.
                    if (GetWiffPassword(WiFiName) == null)//没有本地保存相关Wifi密码
                    {
                        QRCodeImage.gameObject.SetActive(false);
                        this.PasswordInputField.gameObject.SetActive(true);
                        PasswordInputField.text = "";
                    }
                    else//保存相关密码得时候
                    {
                        QRCodeImage.gameObject.SetActive(true);
                        string pwd = GetWiffPassword(WiFiName);
                        PasswordInputField.text = pwd;
                        string message = new BRIRERELNetworkQRMessage(wifi, pwd, "").GetQRMessage();
                        // Set before ShowQRCodePanel because that method reads its length.
                        // UpdateQRCode then raises the save flag, so a reused password is saved
                        // again on the next Station link.
                        CurSelctSSid = WiFiName;
                        ShowQRCodePanel(message);

                    }
                }
            }
        }

        private void OnWiFiLinkMode(params object[] args)
        {
            LinkMode linkMode = (LinkMode)args[0];

            // The save requires four things: the robot is connected, a code has been drawn since
            // the last reset, the mode is Station, and the Station panel is open. It runs before
            // the close check, so the password is stored even when the view closes below.
            if (this.IsConnect && isNeedUpdateSavedPassword && linkMode == LinkMode.Station && isInStationPanel)
            {
                BRIRERELPlayerPrefs.SetString(connect_prefix_wifi_pwd + WiFiName, PasswordInputField.text);
                Debug.Log("ViewRMConnectionPCNew: SavePwd.Count:" + PasswordInputField.text.Length + ",SSID:" + WiFiName);
            }
            // The first non-None mode only sets isInit. The second closes the view once and
            // returns before WifiLinkMode is stored. E.g. None, Station, Station gives: nothing,
            // init, close. None reports never count.
            if (linkMode != LinkMode.None)
            {
                if (isInit)
                {
                    if (!isClose)
                    {
                        isClose = true;
                        OnCloseButtonClick();
                        return;
                    }
                }
                else
                {
                    isInit = true;
                }
            }

            WifiLinkMode = linkMode;


            Debug.Log("ViewRMConnectionMobileNew: OnWiFiLinkMode:" + WifiLinkMode);
        }

        /// <summary>
        /// 连接WiIf
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        private IEnumerator ConnectWifi(string strInfo)
        {
            yield return true;
        }

        /// <summary>
        /// 本地取出之前保存的Wifi密码
        /// </summary>
        /// <param name="wifiName"></param>
        /// <returns></returns>
        private string GetWiffPassword(string wifiName)
        {
            // Returns null when the key is absent, which callers read as no saved password; a
            // saved empty string is returned as is.
            string key = connect_prefix_wifi_pwd + wifiName;
            if (BRIRERELPlayerPrefs.HasKey(key))
            {
                return BRIRERELPlayerPrefs.GetString(key);
            }
            return null;
        }

        /// <summary>
        /// 前往设置界面
        /// </summary>
        private void OpenSettingView()
        {
            BRIRERELControllerManager.Instance().GetNativeController().OpenSettingsView(BRIRERELOpenAppSettingPage.Wifi);
        }

        private void ShowQRCodePanel(string msg)
        {
            string tempWiFiName = CurSelctSSid;
            // Uses the same 25-character cut as SetStationPanelUI but on CurSelctSSid, so the
            // label names the network encoded in the code.
            if (CurSelctSSid.Length > 25)
            {
                tempWiFiName = CurSelctSSid.Substring(0, 25) + "...";
            }
            this.WifiInfoText.text = Languages.GetTextByKey("setting_connectguide_routerguide_connected_desc").Replace("XXX", tempWiFiName);
            UpdateQRCode(msg);
            QRCodeImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// 生成二维码
        /// </summary>
        /// <param name="message"></param>
        private void UpdateQRCode(string message)
        {
            // The flag is raised before the null check, so it is set even when no image exists.
            isNeedUpdateSavedPassword = true;
            Debug.Log("UpdateQRCode");
            if (QRCodeImage == null)
            {
                return;
            }
            // The bitmap is sized to the image's rect cast to int, e.g. 300.6 by 300.6 becomes 300
            // by 300.
            Rect rt = QRCodeImage.rectTransform.rect;
            int width = (int)rt.width;
            int height = (int)rt.height;

            MultiFormatWriter mw = new MultiFormatWriter();
            BitMatrix bm = mw.encode(message, BarcodeFormat.QR_CODE, width, height);

            Color32[] pixels = new Color32[width * height];
            Color32 white = new Color32(255, 255, 255, 255);
            Color32 black = new Color32(0, 0, 0, 255);
            // bm is indexed [x, y] while pixels is row-major at i * width + j, e.g. with width
            // 300, x 5, y 2 lands at index 605. SetPixels32 fills from the texture's bottom row,
            // so matrix row 0 becomes the bottom row.
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    if (bm[j, i])
                    {
                        pixels[(i * width) + j] = black;
                    }
                    else
                    {
                        pixels[(i * width) + j] = white;
                    }
                }
            }

            Texture2D bmp = new Texture2D(width, height);
            bmp.SetPixels32(pixels);
            bmp.Apply();

            // The same sprite goes to the enlarged image in QRImagePanel, so both show one code;
            // pivot (0,0) is the lower-left corner.
            QRCodeImage.sprite = Sprite.Create(bmp, new Rect(0, 0, width, height), new Vector2(0, 0));
            transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<Image>().sprite = this.QRCodeImage.sprite;
            // Alpha is set on a CanvasGroup on both images, so each image needs that component.
            if (message.Equals(FakeWiFiInfoText))
            {
                QRCodeImage.GetComponent<CanvasGroup>().alpha = 0.1f;
                transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<CanvasGroup>().alpha = 0.1f;
            }
            else
            {
                QRCodeImage.GetComponent<CanvasGroup>().alpha = 1f;
                transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<CanvasGroup>().alpha = 1f;
            }
        }
    }
}
