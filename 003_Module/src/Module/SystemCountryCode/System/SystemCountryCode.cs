/*
 * Pushes the current country code to the device's wireless link setting. start subscribes to
 * country-code changes and listens on the automatic channel select key. Each successful read
 * stores the key's boolean in mConnected and re-sends the current code, so the device gets it as
 * soon as that value turns true. Sending is skipped for empty codes, while mConnected is false, or
 * when the stored WiFiCountryCodeSwitch preference is 0.
 */
using System;
using Base.CONTROL;
using COMMON;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using LOGIC;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.SystemCountryCode.System
{
    public class SystemCountryCode : ISystem
    {
        IControl mControl = ControllerFactory.GetControl(ConnectMode.Real);

        /// <summary>
        /// Tank1检测是否连接
        /// </summary>
        private Boolean mConnected = false;

        public void start()
        {
            BRIRERELCountryCodeManager.defaultManager().OnCountryCodeChanged += OnCountryCodeChanged;
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.WirelessLinkChannelAutomaticSelectEnabled, this, result =>
            {
                if (result.Succeeded)
                {
                    // mConnected holds the key's boolean value; a failed read sets it to false,
                    // which blocks sending until a later read succeeds.
                    mConnected = result.Value.BoolValue;
                    OnCountryCodeChanged(BRIRERELCountryCodeManager.defaultManager().CountryCode);
                }
                else
                {
                    mConnected = false;
                }
            }, true);
        }

        public void stop()
        {
            BRIRERELCountryCodeManager.defaultManager().OnCountryCodeChanged -= OnCountryCodeChanged;
            // Removes every listener registered with this object as owner, including the one added
            // in start.
            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }

        public void update()
        {
        }

        private void OnCountryCodeChanged(String countryCode)
        {
            if (string.IsNullOrEmpty(countryCode))//禁止上传给设备空值
            {
                return;
            }

            if (!mConnected) // 没有连接上设备，先屏蔽
            {
                return;
            }

            // The switch defaults to 1, so sending is on unless the preference was explicitly set
            // to 0.
            if (BRIRERELPlayerPrefs.GetInt("WiFiCountryCodeSwitch", 1) == 0)
            {
                return;
            }

            BRIRERELCountryCodeParamValue value = new BRIRERELCountryCodeParamValue();
            value.countryCode = countryCode;
            // 5G support defaults to true; only on Android is it replaced by the phone's own
            // report.
            value.isSupport5G = true;

            if (Application.platform == RuntimePlatform.Android)
            {
                value.isSupport5G = BRIRERELControllerManager.Instance().GetNativeController().GetIsMobileSupport5G();
            }

            // The null callback means the result of the set is not checked.
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.WirelessLinkCountryCode, value,
                null);

        }
    }
}
