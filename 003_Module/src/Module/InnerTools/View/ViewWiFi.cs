/*
 * Tool panel that displays and edits WiFi settings through the service manager's Command object.
 * Awake shows the current country code and channel selection mode, turns on SNR reporting, and
 * starts listeners that fill the signal quality label, track the current link channel, draw one
 * bar per reported channel, and fill the SSID and password fields. Clicking a bar sets that
 * channel as the link channel. OnDestroy stops every listener owned by this view, turns SNR
 * reporting off and detaches the country code handler. The public On methods are UI callbacks that
 * push field or toggle values back to the service, the country code manager or player prefs.
 */
using Base.TOOL;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    public class ViewWiFi : UITool
    {
        /// <summary>
        /// Holds the last channel reported by the WiFiLinkChannel listener, and is 0 until the
        /// first report. The SNR listener compares each bar's channel with it, so the highlight
        /// only moves on the next SNR update.
        /// </summary>
        private int mCurrChannel;

        public override string GetName()
        {
            return "WiFi";
        }

        void Awake()
        {
            // Subscribes, then calls the handler once with the current code so the label is filled
            // before any change arrives. OnDestroy removes the subscription.
            BRIRERELCountryCodeManager.defaultManager().OnCountryCodeChanged += OnCountryCodeChanged;
            OnCountryCodeChanged(BRIRERELCountryCodeManager.defaultManager().CountryCode);
            InitWiFiLinkChannelSelectionMode();

            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(
                BRIRERELKeys.WiFiSignalQuality,
                this,
                (BRIRERELResult result) =>
                {
                    if (result.Succeeded)
                    {
                        // For a raw value of 30, the label reads "Quality LV.3 [30]".
                        int level = GetWiFiSignalQualityLevel(result.Value.IntValue);
                        transform.Find("Viewport/Content/WiFiChannelModeNode/Quality").GetComponent<Text>().text =
                            "Quality LV." + level + " [" + result.Value.IntValue + "]";
                    }
                },
                true);
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.WiFiLinkChannel, this, (BRIRERELResult result) =>
            {
                if (result.Succeeded)
                {
                    BRIRERELLongParamValue value = result.Value as BRIRERELLongParamValue;
                    // The long parameter is narrowed to int so it can be compared with the SNR
                    // channel numbers.
                    mCurrChannel = (int)value.value;
                }
            }, true);

            //设置启动监听信噪比
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.WiFiEnableSNRInfo, new BRIRERELBoolParamValue(true));
            // SNR reporting is enabled just before this listener starts, and OnDestroy disables it
            // again.
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(
                BRIRERELKeys.WiFiLinkSNR,
                this,
                (BRIRERELResult result) =>
                {
                    Debug.LogWarning("WIFILinkSNR Change!");
                    if (result.Succeeded)
                    {
                        BRIRERELWiFiSNRParamValue value = result.Value as BRIRERELWiFiSNRParamValue;
                        for (int i = 0; i < value.channels.Count; i++)
                        {

                            Debug.LogWarning("Channel[" + value.channels[i].channel + "]\t:" + value.channels[i].value);
                            //创建对应条目

                            Transform cell = transform.Find("Viewport/Content/WiFiSignalQualityNode/Form/Viewport/Content/channel" + value.channels[i].channel);
                            // Bars are found by the name channel followed by the number. The first
                            // report of a channel clones the template named channel under the same
                            // parent and wires its button. Later reports reuse that bar and only
                            // update its text, color and height.
                            if (cell == null)
                            {
                                var model = transform.Find("Viewport/Content/WiFiSignalQualityNode/Form/Viewport/Content/channel").gameObject;
                                cell = GameObject.Instantiate(model, model.transform.parent).transform;
                                cell.name = "channel" + value.channels[i].channel;
                                cell.gameObject.SetActive(true);
                                // Copied into a local so each button's closure sets its own
                                // channel number as the link channel.
                                var currchannel = value.channels[i].channel;
                                cell.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
                                {
                                    BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.WiFiLinkChannel, new BRIRERELLongParamValue(currchannel));
                                });
                            }

                            cell.Find("Name").GetComponent<Text>().text = value.channels[i].channel.ToString();
                            cell.Find("Value").GetComponent<Text>().text = value.channels[i].value.ToString();

                            // The current link channel takes priority over the value test. Other
                            // channels get one color for values above -70 and another for values
                            // at or below -70.
                            if (value.channels[i].channel == mCurrChannel)
                            {
                                cell.Find("Button").GetComponent<Image>().color = MathHelpers.String2Color("#00FF61FF");
                            }
                            else if (value.channels[i].value > -70)
                            {
                                cell.Find("Button").GetComponent<Image>().color = MathHelpers.String2Color("#FF4747FF");
                            }
                            else
                            {
                                cell.Find("Button").GetComponent<Image>().color = MathHelpers.String2Color("#47B3FFFF");
                            }
                            // Lerp clamps its factor to the range 0 to 1. A value of -80 gives a
                            // factor of 0.5 and a height of 224, -60 or higher gives 448, and -100
                            // or lower gives 0. The width stays 100.
                            cell.GetComponent<RectTransform>().sizeDelta = new Vector2(100, Mathf.Lerp(0, 448, (100 + value.channels[i].value) / 40f));
                        }
                    }

                },
                true);

            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(
                BRIRERELKeys.WiFiSSID,
                this,
                (BRIRERELResult result) =>
                {
                    if (result.Succeeded)
                    {
                        var value = result.Value as BRIRERELStringParamValue;
                        transform.Find("Viewport/Content/WiFiSSIDNode/InputField").GetComponent<InputField>().text = value.value;
                    }
                }, true);

            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(
                BRIRERELKeys.WiFiPassword,
                this,
                (BRIRERELResult result) =>
                {
                    if (result.Succeeded)
                    {
                        var value = result.Value as BRIRERELStringParamValue;
                        transform.Find("Viewport/Content/WiFiPasswordNode/InputField").GetComponent<InputField>().text = value.value;
                    }
                }, true);

            // Restores the switch from player prefs and treats a missing key as 1, which turns it
            // on. OnSwitchCountryCode writes the same key.
            transform.Find("Viewport/Content/WiFiCountryCodeSwitch/Toggle1").GetComponent<Toggle>().isOn = BRIRERELPlayerPrefs.GetInt("WiFiCountryCodeSwitch", 1) == 1 ? true : false;
        }

        private void OnCountryCodeChanged(string code)
        {
            transform.Find("Viewport/Content/WiFiCountryCodeTest/countrycode").GetComponent<Text>().text = code;
        }

        void OnDestroy()
        {
            // Passing this as owner removes every key listener started in Awake. SNR reporting is
            // then turned off and the country code handler detached, so none of them can reach a
            // destroyed view.
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StopListening(this);
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.WiFiEnableSNRInfo, new BRIRERELBoolParamValue(false));
            BRIRERELCountryCodeManager.defaultManager().OnCountryCodeChanged -= OnCountryCodeChanged;
        }

        /// <summary>
        /// 获取WiFi信号质量的级别
        /// </summary>
        /// <param name="value">WiFi信号质量</param>
        /// <returns>WiFi信号级别(1-4)</returns>
        private int GetWiFiSignalQualityLevel(int value)
        {
            // Traced thresholds: 9 gives 1, 10 and 24 give 2, 25 and 44 give 3, and 45 or more
            // gives 4. Any negative value gives 1.
            if (value < 10)
            {
                return 1;
            }
            else if (value < 25)
            {
                return 2;
            }
            else if (value < 45)
            {
                return 3;
            }
            return 4;
        }

        public void OnSetWIFISSID()
        {
            // The SSID is written first and WiFiSettingClear is performed afterwards.
            // OnSetWIFIPassword follows the same order.
            var text = transform.Find("Viewport/Content/WiFiSSIDNode/InputField").GetComponent<InputField>().text;
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.WiFiSSID, new BRIRERELStringParamValue(text));
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.WiFiSettingClear);
        }

        public void OnSetWIFIPassword()
        {
            var text = transform.Find("Viewport/Content/WiFiPasswordNode/InputField").GetComponent<InputField>().text;
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.WiFiPassword, new BRIRERELStringParamValue(text));
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.WiFiSettingClear);
        }

        public void OnSendCountryCode()
        {
            // Reads the displayed Text child of the input field rather than InputField.text, and
            // passes it unchanged to the country code manager.
            var text = transform.Find("Viewport/Content/WiFiCountryCodeNode/InputField/Text").GetComponent<Text>().text;
            BRIRERELCountryCodeManager.defaultManager().ForceUpdateWithString(text);
        }

        public void OnSendLocalTestCountryCode()
        {
            Debug.Log("开始查询");
            float x = 0;
            float y = 0;
            // float.TryParse sets its output to 0 when the text does not parse, so an empty or
            // invalid field sends 0 for that coordinate.
            float.TryParse(transform.Find("Viewport/Content/WiFiCountryCodeTest/InputFieldx/Text").GetComponent<Text>().text, out x);
            float.TryParse(transform.Find("Viewport/Content/WiFiCountryCodeTest/InputFieldy/Text").GetComponent<Text>().text, out y);
            BRIRERELCountryCodeManager.defaultManager().ForceUpdateWithLocation(x, y);
        }

        public void OnWiFiLinkChannelSelectionMode(bool value)
        {
            // True maps to 0 (Auto) and false to 1 (Manual), the same mapping
            // InitWiFiLinkChannelSelectionMode uses when reading.
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.WiFiLinkChannelSelectionMode, new BRIRERELLongParamValue(value ? 0L : 1L));
            transform.Find("Viewport/Content/WiFiChannelModeNode/Mode").GetComponent<Text>().text = value ? "Auto" : "Manual";
        }

        void InitWiFiLinkChannelSelectionMode()
        {
            // Reads the mode once, synchronously. When no value is available, the label keeps its
            // current text.
            BRIRERELResult result = BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.GetAvailableValueForKey(BRIRERELKeys.WiFiLinkChannelSelectionMode);
            if (result.Value != null)
            {
                BRIRERELLongParamValue value = result.Value as BRIRERELLongParamValue;
                transform.Find("Viewport/Content/WiFiChannelModeNode/Mode").GetComponent<Text>().text = value.value == 0 ? "Auto" : "Manual";
            }
        }

        public void OnSwitchCountryCode(bool isOn)
        {
            // Stored as 1 or 0 under the key that Awake reads the next time this view starts.
            BRIRERELPlayerPrefs.SetInt("WiFiCountryCodeSwitch", isOn ? 1 : 0);
        }

        public void OnSSIDLogEnableButtonClicked()
        {
            // Sends a Debug-type event with a fixed integer argument through the Unity bridge.
            // Nothing here waits for or reads a reply.
            BRIREREL.Robot.Service.Internal.BRIRERELUnityEvent mainThreadEvent = new BRIREREL.Robot.Service.Internal.BRIRERELUnityEvent(BRIREREL.Robot.Service.Internal.BRIRERELUnityEventType.BRIRERELUnityEventType_Debug, 12 + 6);
            BRIREREL.Robot.Service.Internal.BRIRERELUnityBridge.Instance().SendEvent(mainThreadEvent);
        }
    }
}
