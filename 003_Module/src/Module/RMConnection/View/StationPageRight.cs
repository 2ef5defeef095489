/*
 * Runs the mobile station-mode page: it shows the phone's current Wi-Fi name, takes a password and
 * displays a QR code that carries SSID and password. Three sub-pages advance through Next and
 * Confirm, each pushed onto backStack. The base-class overrides for device connection, SSID change
 * and Wi-Fi mode change pick the not-connected or connected layout for page one. Passwords travel
 * through EventMachine: FillPasswordInputField sends GetWifiPassword and reads pwd, which
 * OnWifiPassword sets, while SaveWifiPassword asks for the SSID and password through two callbacks
 * and saves only after both have arrived and the SSID matches the phone's.
 */
using Base.TOOL;
using COMMON;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Robot.Service;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.UI;
using ZXing;
using ZXing.Common;

namespace Module.RMConnection.View
{
    using Toast = COMMON.Toast;
    public class StationPageRight : BasePageRight
    {
        public GameObject stationPage1;
        public GameObject stationPage2;
        public GameObject stationPage3;

        public Button NextBtn;

        public InputField PasswordInputField;

        public Button ComfirmBtn;

        public Image QRCodeImage;

        public ButtonSwitch QRCodeButtonSwitch;

        private bool isConnect2Wifi = false;

        /// <summary>
        /// Highlight is RGB (20, 255, 243) at full alpha.
        /// </summary>
        private Color wifiTextColorHighLight = new Color(20 / 255f, 1, 243 / 255f, 1);

        private Color wifiTextColorNormal = new Color(1, 1, 1, 0.7f);

        private static string playAnimKey = "StationPageRight_ButtonSwitch";

        private string passwordStr;

        /// <summary>
        /// Set by Confirm and by the left page moving back from index 3, and cleared by every SSID
        /// change; when set, a LAN connection change calls SaveWifiPassword.
        /// </summary>
        private bool mNeedUpdatePassword;

        private static string FakeWiFiInfoText = "BRIREREL.Robomaster";

        private string pwd;

        /// <summary>
        /// The next four fields hold one SSID and password pair from the robot; whichever callback
        /// arrives second saves the pair and clears all four.
        /// </summary>
        private string wifiNameFromRobot;

        private bool hasGetWifiName = false;

        private string passwordFromRobot;

        private bool hasGetPassword = false;

        /// <summary>
        /// Pushes toggles and then stationPage1, so page one is unwound first by the back button.
        /// </summary>
        private void OnEnable()
        {
            this.stationPage1.SetActive(true);
            this.backStack.Push(toggles);
            this.backStack.Push(this.stationPage1);
            this.ResetBackBtn();
        }

        /// <summary>
        /// Unregister in OnDestroy builds a new delegate for the same method and target, which
        /// compares equal, so the handler is removed.
        /// </summary>
        private void Awake()
        {
            base.Awake();
            EventMachine.Register(RMConnectionEvent.WifiPassword, new Base.TOOL.BaseEventMachine.OnEvent(this.OnWifiPassword));
            transform.Find("StationPage3/AutoConnect/InfoBtn").GetComponent<Button>().onClick.AddListener(delegate ()
            {
                EventMachine.SendEvent(RMConnectionEvent.CloseRMConnectionUI);
            });
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(RMConnectionEvent.WifiPassword, new Base.TOOL.BaseEventMachine.OnEvent(this.OnWifiPassword));
        }

        void Start()
        {
            // Moving back from left-page index 3 marks the password for saving on the next LAN
            // connection change.
            this.pageLeft.MoveBackwardAction += delegate (int index)
            {

                if (index == 3)
                { // 更新密码
                    this.mNeedUpdatePassword = true;
                }
            };
            ComfirmBtn.onClick.AddListener(OnComfirmBtnClick);
        }

        private void OnNextBtnClick()
        {
            this.pageLeft.MoveForward();
            this.stationPage1.SetActive(false);
            this.stationPage2.SetActive(true);
            backStack.Push(stationPage2);
            this.FillPasswordInputField();

        }

        public void OnGoForSettingViewBtnClick()
        {
            Debug.Log("connect:----->OnGoForSettingViewBtnClick");
            EventMachine.SendEvent(RMConnectionEvent.OpenSettingView);
        }

        /// <summary>
        /// Builds the QR from the network manager's SSID and the typed password with an empty third
        /// field, then hides the auto-connect list and unchecks its toggle.
        /// </summary>
        public void OnComfirmBtnClick()
        {
            passwordStr = this.PasswordInputField.text;
            this.pageLeft.MoveForward();
            this.stationPage2.SetActive(false);
            this.stationPage3.SetActive(true);
            backStack.Push(stationPage3);

            BRIRERELNetworkQRMessage networkMessage = new BRIRERELNetworkQRMessage(BRIRERELNetworkManager.DefaultManager().SSID, passwordStr, "");
            string networkQRMessage = networkMessage.GetQRMessage();

            this.UpdateQRCode(networkQRMessage);
            this.mNeedUpdatePassword = true;
            transform.Find("StationPage3/AutoConnect/Scroll View").gameObject.SetActive(false);
            transform.Find("StationPage3/Toggle").GetComponent<Toggle>().isOn = false;
        }


        public void OnCompleteButtonCLick()
        {
            EventMachine.SendEvent(RMConnectionEvent.CloseRMConnectionUI);
        }

        /// <summary>
        /// Shows the not-connected layout when the phone is off Wi-Fi, or when connected while the
        /// mobile view is in AP mode; otherwise it saves the password if one is pending and shows
        /// the current SSID.
        /// </summary>
        override protected void OnDeviceConnectChange(bool isConnect)
        {
            Debug.Log("OnDeviceConnectChange: isConnect: " + isConnect);
            if (!isConnect2Wifi || (isConnect && _viewRmConnectionMobile.mWiFiMode == RMWifiMode.AP))
            {
                Debug.Log("OnDeviceConnectChange 未连接局域网");
                SetStationPageUI(false);
            }
            else
            {
                //已连接局域网
                Debug.Log("OnDeviceConnectChange 连接局域网");
                if (mNeedUpdatePassword)
                {
                    SaveWifiPassword();
                }

                var wifiName = _viewRmConnectionMobile.wifiSSID;
                SetStationPageUI(true, wifiName);
            }

        }

        override protected void OnWiFiSSIDChange(string wifiName)
        {
            mNeedUpdatePassword = false;
            if (string.IsNullOrEmpty(wifiName))
            {
                //断开连接，更新密码按钮
                isConnect2Wifi = false;
            }
            else
            {
                isConnect2Wifi = true;
            }

            // Being connected to the robot car also counts as not on a LAN here.
            if (!isConnect2Wifi || _viewRmConnectionMobile.isConnect2RobotCar)
            {
                // 未连接局域网
                SetStationPageUI(false);
            }
            else
            {
                // 连接局域网
                SetStationPageUI(true, wifiName: wifiName);
                this.FillPasswordInputField();

            }

            // 连接中切换则刷新WiFi名称
            if (this.transform.Find("StationPage3/CompleteBtn").gameObject.activeInHierarchy)
            {
                transform.parent.parent.parent.parent.Find("TopBar/BackButton").GetComponent<Button>().onClick.Invoke();
                transform.parent.parent.parent.parent.Find("TopBar/BackButton").GetComponent<Button>().onClick.Invoke();
                if (transform.parent.parent.parent.parent.Find("QRImagePanel").gameObject.activeInHierarchy)
                {
                    transform.parent.parent.parent.parent.Find("QRImagePanel").gameObject.SetActive(false);
                }
                Toast.MakeMessage(Languages.GetTextByKey("setting_connectguide_routerguide3_change_toast"), ToastSheme.Sucess);
            }
            // 第二个页面切换则隐藏原弹窗
            else if (ComfirmBtn.gameObject.activeInHierarchy)
            {
                transform.parent.parent.parent.parent.Find("TopBar/BackButton").GetComponent<Button>().onClick.Invoke();
                Toast.MakeMessage(Languages.GetTextByKey("setting_connectguide_routerguide3_change_toast"), ToastSheme.Sucess);
            }

        }

        /// <summary>
        /// Clearing both flags keeps a reply left over from before the mode change from pairing
        /// with a new one.
        /// </summary>
        override protected void OnWifiModeChange(RMWifiMode wiFiMode)
        {
            hasGetPassword = false;
            hasGetWifiName = false;
            if (wiFiMode == RMWifiMode.Station)
            {
                // 连接局域网
                SaveWifiPassword();
                var wifiName = _viewRmConnectionMobile.wifiSSID;
                SetStationPageUI(true, wifiName: wifiName);
            }
            else if (wiFiMode == RMWifiMode.AP)
            {
                // 直接连接
                SetStationPageUI(false);
            }

            Debug.Log("OnWifiModeChange:" + wiFiMode);

        }


        /// <summary>
        /// pwd holds whatever OnWifiPassword last stored; the QR shows real credentials only when
        /// pwd is neither null nor the text "(null)". Otherwise FakeWiFiInfoText is encoded and
        /// drawn faded.
        /// </summary>
        private void FillPasswordInputField()
        {
            var ssid = _viewRmConnectionMobile.wifiSSID;
            EventMachine.SendEvent(RMConnectionEvent.GetWifiPassword, ssid);

            var qrMessage = FakeWiFiInfoText;
            if (pwd != null && pwd != "(null)")
            {
                this.PasswordInputField.text = pwd;
                BRIRERELNetworkQRMessage networkMessage = new BRIRERELNetworkQRMessage(ssid, pwd, "");
                qrMessage = networkMessage.GetQRMessage();
            }
            this.UpdateQRCode(qrMessage);
        }


        private void SetStationPageUI(bool _isConnect2Wifi, string wifiName = "")
        {
            if (_isConnect2Wifi)
            {
                Debug.Log("StationPageRight SetStationPageUI：YES "+ wifiName);
                this.NextBtn.GetComponentInChildren<TextLanguages>().Key = "setting_connectguide_routerguide_next_btn";
              
                this.NextBtn.onClick.RemoveAllListeners();
                this.NextBtn.onClick.AddListener(this.OnNextBtnClick);
               
                // A null name shows as empty text.
                transform.Find("StationPage1/WifiText").GetComponent<Text>().text = wifiName ?? "";
                transform.Find("StationPage1/WifiText").GetComponent<Text>().color = wifiTextColorHighLight;
                transform.Find("StationPage1/WifiText/PointImage1").gameObject.SetActive(true);
                transform.Find("StationPage1/WifiText/ChangeText").gameObject.SetActive(true);

            }
            else
            {
                Debug.Log("StationPageRight SetStationPageUI：NO");
                this.NextBtn.GetComponentInChildren<TextLanguages>().Key = "setting_connectguide_routerguide_goconnected_btn";
                
                this.NextBtn.onClick.RemoveAllListeners();
                this.NextBtn.onClick.AddListener(this.OnGoForSettingViewBtnClick);
              

                transform.Find("StationPage1/WifiText").GetComponent<Text>().text = Languages.GetTextByKey("setting_connectguide_routerguide_notconnected_desc");
                transform.Find("StationPage1/WifiText").GetComponent<Text>().color = wifiTextColorNormal;
                transform.Find("StationPage1/WifiText/PointImage1").gameObject.SetActive(false);
                transform.Find("StationPage1/WifiText/ChangeText").gameObject.SetActive(false);

            }
        }


        private string ToHexString(byte[] data)
        {

            string hexString = "";

            // Translate all data bytes.
            for (int index = 0; index < data.Length; index++)
            {
                hexString += string.Format("{0:x2}", data[index]);
            }
            return hexString;
        }

        /// <summary>
        /// Encodes at the image's rect size cut to whole pixels, so a 200.7 by 200.3 rect gives a
        /// 200 by 200 matrix. matrix[j, i] is column j, row i, written row-major at i * width + j.
        /// Texture rows start at the bottom, so row 0 is the bottom line of the sprite.
        /// </summary>
        private void UpdateQRCode(string message)
        {
            Debug.Log("UpdateQRCode");
            if (this.QRCodeImage == null)
            {
                return;
            }

            var rect = this.QRCodeImage.rectTransform.rect;
            var width = (int)rect.width;
            var height = (int)rect.height;
            ZXing.Common.BitMatrix matrix = new ZXing.MultiFormatWriter().encode(message, BarcodeFormat.QR_CODE, width, height);

            var pixels = new Color32[width * height];
            var white = new Color32(255, 255, 255, 255);
            var black = new Color32(0, 0, 0, 255);

            for (var i = 0; i < height; ++i)
            {
                for (var j = 0; j < width; ++j)
                {
                    if (matrix[j, i])
                    {
                        pixels[i * width + j] = black;
                    }
                    else
                    {
                        pixels[i * width + j] = white;
                    }
                }
            }

            var texture = new Texture2D(width, height);
            texture.SetPixels32(pixels);
            texture.Apply();
            this.QRCodeImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, width, height), new Vector2(0f, 0f));
            // FakeWiFiInfoText is drawn at alpha 0.1 and any other message at 1; the sprite and
            // alpha are then copied to the QR panel image.
            if (message.Equals(FakeWiFiInfoText))
            {
                this.QRCodeImage.GetComponent<CanvasGroup>().alpha = 0.1f;
            }
            else
            {
                this.QRCodeImage.GetComponent<CanvasGroup>().alpha = 1f;
            }
            transform.parent.parent.parent.parent.Find("QRImagePanel/QRCodeImage").GetComponent<Image>().sprite = QRCodeImage.sprite;
            transform.parent.parent.parent.parent.Find("QRImagePanel/QRCodeImage").GetComponent<CanvasGroup>().alpha = QRCodeImage.GetComponent<CanvasGroup>().alpha;
        }

        /// <summary>
        /// Both requests carry callbacks, and the pair is saved whichever order the replies come
        /// in.
        /// </summary>
        private void SaveWifiPassword()
        {
            Action<string> onGetWiFiLinkSSIDAction = delegate (string s)
            {
                this.OnGetWiFiLinkSSIDAction(s);
            };
            EventMachine.SendEvent(RMConnectionEvent.GetBRIRERELWifiLinkSSID, onGetWiFiLinkSSIDAction);

            Action<string> onGetWiFiLinkPasswordAction = delegate (string s)
            {
                this.OnGetWiFiLinkPasswordAction(s);
            };
            EventMachine.SendEvent(RMConnectionEvent.GetBRIRERELWifiLinkPassword, onGetWiFiLinkPasswordAction);
        }

        /// <summary>
        /// A non-string first argument stores null, which FillPasswordInputField treats as no
        /// password.
        /// </summary>
        private void OnWifiPassword(params object[] args)
        {
            this.pwd = args[0] as string;
        }

        /// <summary>
        /// Saves only once the password has also arrived and the robot's SSID equals the phone's;
        /// on a mismatch the values stay buffered until a later reply or a mode change clears them.
        /// </summary>
        private void OnGetWiFiLinkSSIDAction(string _wifiNameFromRobot)
        {
            this.hasGetWifiName = true;
            this.wifiNameFromRobot = _wifiNameFromRobot;
            if (this.hasGetPassword && wifiNameFromRobot == this._viewRmConnectionMobile.wifiSSID)
            {

                EventMachine.SendEvent(RMConnectionEvent.SaveWiFiPassword, wifiNameFromRobot, passwordFromRobot);
                this.wifiNameFromRobot = null;
                this.hasGetWifiName = false;
                this.passwordFromRobot = null;
                this.hasGetPassword = false;
                FillPasswordInputField();
            }
        }


        /// <summary>
        /// Same pairing as OnGetWiFiLinkSSIDAction from the password side; after saving, the input
        /// field and QR are refilled.
        /// </summary>
        private void OnGetWiFiLinkPasswordAction(string _passwordFromRobot)
        {
            hasGetPassword = true;
            this.passwordFromRobot = _passwordFromRobot;
            if (hasGetWifiName && wifiNameFromRobot == this._viewRmConnectionMobile.wifiSSID)
            {
                EventMachine.SendEvent(RMConnectionEvent.SaveWiFiPassword, wifiNameFromRobot, passwordFromRobot);
                this.wifiNameFromRobot = null;
                this.hasGetWifiName = false;
                this.passwordFromRobot = null;
                this.hasGetPassword = false;
                FillPasswordInputField();
            }
        }

    }
}
