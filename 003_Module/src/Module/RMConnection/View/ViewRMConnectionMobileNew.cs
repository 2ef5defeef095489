/*
 * Runs a two-page connection guide: SelectPage lists connection modes, and ModePage holds an AP
 * panel and a Station panel, with isInAPPanel and isInStationPanel tracking which is open. The
 * Station panel shows the phone's current Wi-Fi name and a QR code built from that SSID and a
 * password, drawn into a texture with ZXing. A password is asked for when none is saved for the
 * SSID and is written to player prefs only later, when a Station link-mode report arrives while
 * the robot is connected and a QR code has been generated. Link-mode reports also close the view,
 * and a denied location permission leads to the app settings page.
 */
using Base.CONTROL;
using COMMON;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service;
using System;
using System.Runtime.CompilerServices;
using UI;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;

namespace Module.RMConnection.View
{
    public class ViewRMConnectionMobileNew : UIView
    {
        #region 成员变量
        IControl mControl;
        bool IsConnect;
        string WiFiName;
        /// <summary>
        /// Last link mode kept by OnWiFiLinkMode; a report that triggers the close returns before
        /// updating it.
        /// </summary>
        LinkMode WifiLinkMode = LinkMode.None;
        Text WifiInfoText;
        Text ChangeButton;
        InputField PasswordInputField;
        Image QRCodeImage;

        private string InvalidPassword = "(null)";
        private bool isInAPPanel;
        private bool isInStationPanel;
        /// <summary>
        /// Set by UpdateQRCode and cleared on leaving the Station panel, on re-entering a password
        /// or when the SSID is lost; OnWiFiLinkMode saves the typed password only while it is true.
        /// </summary>
        private bool isNeedUpdateSavedPassword;
        private float mAndroidRequestPermissionTime;
        /// <summary>
        /// isInit marks that a first non-None link mode has been seen, and isClose makes sure the
        /// close request is sent just once.
        /// </summary>
        private bool isInit;
        private bool isClose;
        /// <summary>
        /// Player prefs key prefix with the SSID appended, so SSID Home is stored under
        /// connect_prefix_wifi_pwdHome.
        /// </summary>
        private const string connect_prefix_wifi_pwd = "connect_prefix_wifi_pwd";
        #endregion

        #region UIView生命周期方法
        private void Awake()
        {
            // Starts on the mode list; the ModePage paths found below must exist even though that
            // page is hidden.
            transform.Find("SelectPage").gameObject.SetActive(true);
            transform.Find("ModePage").gameObject.SetActive(false);

            WifiInfoText = transform.Find("ModePage/StationPanel/Step1/IntroText/WifiInfoText").GetComponent<Text>();
            ChangeButton = transform.Find("ModePage/StationPanel/Step1/IntroText/WifiInfoText/ChangeButton").GetComponent<Text>();

            PasswordInputField = transform.Find("ModePage/StationPanel/Step1/IntroText/WifiInfoText/PasswordInputField").GetComponent<InputField>();
            QRCodeImage = transform.Find("ModePage/StationPanel/Step1/IntroText/WifiInfoText/QRCodeImage").GetComponent<Image>();

            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Real);
            mControl.AddListener(BRIRERELKeys.RobotIsConnect, OnRobotConnect, this);
            IsConnect = mControl.IsConnect();

            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnWiffSSIDChange;
            // Called once with the current SSID so WiFiName is filled; since no panel is open yet,
            // it changes no UI.
            OnWiffSSIDChange(BRIRERELNetworkManager.DefaultManager().SSID);

            mControl.AddListener(BRIRERELKeys.RobotLinkMode, OnWiFiLinkMode, this);
            
            PasswordInputField.onEndEdit.AddListener(OnPasswordInputFieldEndEdit);
        }

        private void OnDestroy()
        {
            mControl.RemoveListener(BRIRERELKeys.RobotIsConnect, OnRobotConnect, this);
            mControl.RemoveListener(BRIRERELKeys.RobotLinkMode, OnWiFiLinkMode, this);
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnWiffSSIDChange;

            BRIRERELControllerManager.Instance().GetNativeController().OnRequestLocationPermissionCallback -= OnRequestLocationPermissionCallback;
        }

        // Start is called before the first frame update
        void Start()
        {
            BRIRERELControllerManager.Instance().GetNativeController().OnRequestLocationPermissionCallback += OnRequestLocationPermissionCallback;
        }

        private void OnRequestLocationPermissionCallback(bool allow)
        {
            Debug.Log("OnRequestLocationPermissionCallback:" + allow);
            if (!allow)
            {
                // realtimeSinceStartup is in seconds: when more than one second has passed since
                // mAndroidRequestPermissionTime, the user gets a prompt whose confirm action opens
                // the app details settings, otherwise settings open at once. An allowed result
                // does nothing.
                if (Time.realtimeSinceStartup - mAndroidRequestPermissionTime > 1)
                {
                    COMMON.InfoShow.ShowSelectPrompt(Languages.GetTextByKey("location_permission_title"), () => {
                        BRIRERELControllerManager.Instance().GetNativeController().OpenSettingsView(BRIRERELOpenAppSettingPage.AppDetailSetting);
                    }, () => {
                    },
                    Languages.GetTextByKey("common_popup_normal"), Languages.GetTextByKey("record_audio_permission_cancel_button"), Languages.GetTextByKey("record_audio_permission_set_button"));
                }
                else
                {
                    BRIRERELControllerManager.Instance().GetNativeController().OpenSettingsView(BRIRERELOpenAppSettingPage.AppDetailSetting);
                }
            }
        }
        #endregion

        /// <summary>
        /// Compared against the QR message in UpdateQRCode; a match dims both QR images to alpha
        /// 0.1.
        /// </summary>
        static string FakeWiFiInfoText = "BRIREREL.Robomaster";

        #region 用户事件响应

        public void OnCloseButtonClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_RMConnection);
        }

        public void OnAPModeCellClick()
        {
            transform.Find("SelectPage").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(true);
            transform.Find("ModePage/APPanel").gameObject.SetActive(true);
            transform.Find("ModePage/StationPanel").gameObject.SetActive(false);

            isInAPPanel = true;
            isInStationPanel = false;
        }

        public void OnStationModeCellClick()
        {
        }
        /// <summary>
        /// isInStationPanel is set before OnWiffSSIDChange is called, because that method only
        /// updates the panel while the flag is true; an AP link mode then overrides it with the
        /// not-connected view.
        /// </summary>
        private void OpenStationModePanel()
        {
            transform.Find("SelectPage").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(true);
            transform.Find("ModePage/APPanel").gameObject.SetActive(false);
            transform.Find("ModePage/StationPanel").gameObject.SetActive(true);

            isInAPPanel = false;
            isInStationPanel = true;

            OnWiffSSIDChange(WiFiName);

            if (WifiLinkMode == LinkMode.AP)
            {
                SetStationPanelUI(false);
            }
        }
        private bool iOS13Adaptation()
        {
            return false;
        }
        public void OnAPPanelBackButtonClick()
        {
            transform.Find("ModePage/APPanel").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(false);
            transform.Find("SelectPage").gameObject.SetActive(true);

            isInAPPanel = false;
            isInStationPanel = false;
        }

        public void OnAPPanelGoConnectButtonClick()
        {
            OpenSettingView();
        }

        public void OnStationPanelBackButtonClick()
        {
            transform.Find("ModePage/StationPanel").gameObject.SetActive(false);
            transform.Find("ModePage").gameObject.SetActive(false);
            transform.Find("SelectPage").gameObject.SetActive(true);

            isInAPPanel = false;
            isInStationPanel = false;
            // Clearing this stops a later Station link report from saving the password once the
            // panel is left.
            isNeedUpdateSavedPassword = false;
        }

        public void OnChangeWifiButtonClick()
        {
            OpenSettingView();
        }

        /// <summary>
        /// onEndEdit also fires when the field loses focus, so an empty entry still produces a QR
        /// code. The SSID is read from the network manager, not from WiFiName.
        /// </summary>
        public void OnPasswordInputFieldEndEdit(string password)
        {
            QRCodeImage.gameObject.SetActive(true);
            PasswordInputField.gameObject.SetActive(false);

            BRIRERELNetworkQRMessage message = new BRIRERELNetworkQRMessage(BRIRERELNetworkManager.DefaultManager().SSID, password, "");

            string infoText = message.GetQRMessage();

            UpdateQRCode(infoText);
        }

        public void OnReInputPwdButtonClick()
        {
            QRCodeImage.gameObject.SetActive(false);
            PasswordInputField.gameObject.SetActive(true);

            // No password is saved until a new QR code is generated from the next entry.
            isNeedUpdateSavedPassword = false;
        }
        public void OnQRCodeImageClick()
        {
            transform.Find("ModePage/StationPanel/QRImagePanel").gameObject.SetActive(true);
        }
        #endregion

        #region EventHandle方法
        private void SetStationPanelUI(bool isConnectWifi)
        {
            if (isConnectWifi)
            {
                // Callers pass true only after a non-empty WiFiName check, since Length would
                // throw on null. Names over 25 characters are cut to 25 plus ..., so a
                // 30-character SSID shows as 28 characters, and the result replaces XXX in the
                // localized text.
                string wifiName = WiFiName;
                if (WiFiName.Length > 25)
                {
                    wifiName = WiFiName.Substring(0, 25) + "...";
                }
                WifiInfoText.text = (Languages.GetTextByKey("setting_connectguide_routerguide_connected_desc")).Replace("XXX",wifiName);

                ChangeButton.text = Languages.GetTextByKey("setting_connectguide_routerguide_switch_btn");

                PasswordInputField.gameObject.SetActive(false);
                QRCodeImage.gameObject.SetActive(true);
            }
            else
            {
                // Without Wi-Fi both the password field and the QR code, including its enlarged
                // panel, are hidden.
                WifiInfoText.text = Languages.GetTextByKey("setting_connectguide_routerguide_notconnected_desc");
                ChangeButton.text = Languages.GetTextByKey("setting_connectguide_routerguide_goconnected_btn");
                PasswordInputField.gameObject.SetActive(false);

                QRCodeImage.gameObject.SetActive(false);
                transform.Find("ModePage/StationPanel/QRImagePanel").gameObject.SetActive(false);
            }
        }
        private void OnRobotConnect(params object[] args)
        {
            bool isConnect = (bool)args[0];
            // Used only as one of the conditions for saving a password in OnWiFiLinkMode.
            this.IsConnect = isConnect;

            Debug.Log("ViewRMConnectionMobileNew: OnRobotConnect:" + IsConnect);
        }

        private void OnWiffSSIDChange(string wifi)
        {
            WiFiName = wifi;
            Debug.Log("ViewRMConnectionMobileNew: OnWiffSSIDChange:" + WiFiName);

            if (isInStationPanel)
            {
                // Any SSID change closes the enlarged QR panel, since its code may belong to the
                // previous network.
                transform.Find("ModePage/StationPanel/QRImagePanel").gameObject.SetActive(false);

                if (string.IsNullOrEmpty(WiFiName))
                {
                    SetStationPanelUI(false);
                    isNeedUpdateSavedPassword = false;
                }
                else
                {
                    SetStationPanelUI(true);
                    
                    // A null result means no key exists for this SSID, so the user is asked to
                    // type a password; an empty stored string is not null and still yields a QR
                    // code.
                    var password = GetWiffPassword(WiFiName);
                    if (password == null)
                    {
                        QRCodeImage.gameObject.SetActive(false);
                        PasswordInputField.gameObject.SetActive(true);
                        PasswordInputField.text = "";
                    }
                    else
                    {
                        QRCodeImage.gameObject.SetActive(true);
                        PasswordInputField.gameObject.SetActive(false);

                        string pwd = GetWiffPassword(WiFiName);
                        PasswordInputField.text = pwd;

                        BRIRERELNetworkQRMessage message = new BRIRERELNetworkQRMessage(WiFiName, pwd, "");
                        string wifiMessage = message.GetQRMessage();

                        UpdateQRCode(wifiMessage);
                    }
                }
            }
        }

        private void OnWiFiLinkMode(params object[] args)
        {
            LinkMode mode = (LinkMode)args[0];

            // The password is stored before the close check below, so the same Station report can
            // both save it and close the view.
            if(IsConnect && isNeedUpdateSavedPassword && mode == LinkMode.Station && isInStationPanel)
            {
                BRIRERELPlayerPrefs.SetString(connect_prefix_wifi_pwd + WiFiName, PasswordInputField.text);
                Debug.Log("ViewRMConnectionMobileNew: SavePwd");
            }

            // The first non-None report only sets isInit; the next one closes the view and
            // returns. For example Station then AP: Station initializes, AP closes, and
            // WifiLinkMode stays Station. None reports never count.
            if (mode != LinkMode.None)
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

            WifiLinkMode = mode;

            Debug.Log("ViewRMConnectionMobileNew: OnWiFiLinkMode:" + WifiLinkMode);

            // An AP link mode shows the not-connected Station view, even if the phone has an SSID.
            if (mode == LinkMode.AP)
            {
                SetStationPanelUI(false);
            }
        }


        /// <summary>
        /// Returns null only when the key is missing, which callers treat as no saved password.
        /// </summary>
        private string GetWiffPassword(string wifiName)
        {
            string message = connect_prefix_wifi_pwd + wifiName;
            if (BRIRERELPlayerPrefs.HasKey(message))
            {
                return BRIRERELPlayerPrefs.GetString(message);
            }

            return null;
        }


        private void OpenSettingView()
        {
            BRIRERELControllerManager.Instance().GetNativeController().OpenSettingsView(BRIRERELOpenAppSettingPage.Wifi);
        }

        private void UpdateQRCode(string message)
        {
            // Set before the null check, so saving is armed even when there is no image to draw
            // on.
            isNeedUpdateSavedPassword = true;
            Debug.Log("UpdateQRCode");

            if (QRCodeImage == null)
            {
                return;
            }

            Rect rect = QRCodeImage.rectTransform.rect;

            // Texture size follows the image's rect, truncated to whole pixels; a 300.6 by 300.4
            // rect gives a 300 by 300 texture, and the QR code is encoded at that size.
            int textureWidth = (int)rect.width;
            int textureHeght = (int)rect.height;

            MultiFormatWriter writer = new MultiFormatWriter();

            BitMatrix bitMatrix = writer.encode(message, ZXing.BarcodeFormat.QR_CODE, textureWidth, textureHeght);

            Color32[] color32s = new Color32[textureWidth * textureHeght];
            Color32 ClearColor = new Color32(255, 255, 255, 255);
            // Set modules are painted opaque black and unset ones opaque white, whatever the
            // variable names say.
            Color32 WhiteColor = new Color32(0, 0, 0, 255);

            for (int i = 0; i < textureHeght; i++)
            {
                for (int j = 0; j < textureWidth; j++)
                {
                    if (bitMatrix[j, i])
                    {
                        // Matrix cell (j, i) goes to index i times width plus j; with width 300,
                        // cell (5, 2) lands at 605. SetPixels32 reads this array from the bottom
                        // row up.
                        color32s[i * textureWidth + j] = WhiteColor;
                    }
                    else
                    {
                        color32s[i * textureWidth + j] = ClearColor;
                    }
                }
            }

            Texture2D tex = new Texture2D(textureWidth, textureHeght);
            tex.SetPixels32(color32s);
            tex.Apply();
            // The pivot is the bottom-left corner, and the same sprite is set on the enlarged QR
            // image too.
            QRCodeImage.sprite = Sprite.Create(tex, new Rect(0, 0, textureWidth, textureHeght), new Vector2(0.0f, 0.0f));
            transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<Image>().sprite = QRCodeImage.sprite;

                
            if (message.Equals(FakeWiFiInfoText))
            {
                // Both images need a CanvasGroup component, or GetComponent returns null and
                // setting alpha throws.
                QRCodeImage.GetComponent<CanvasGroup>().alpha = 0.1f;
                transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<CanvasGroup>().alpha = 0.1f;
            }
            else
            {
                QRCodeImage.GetComponent<CanvasGroup>().alpha = 1f;
                transform.Find("ModePage/StationPanel/QRImagePanel/QRCodeImage").GetComponent<CanvasGroup>().alpha = 1f;
            }
        }
        #endregion
    }

}
