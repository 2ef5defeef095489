/*
 * Drives a Unity panel for SDR radio settings. Awake finds its child controls, subscribes to
 * BRIRERELServiceManager keys for bandwidth, selection mode, 5G support, frequency and SNR, and
 * starts a once-per-second action loop. Incoming values flow into UpdateUI and UpdateSlider, which
 * set toggle visibility and the slider position. User edits flow out through the public On*
 * handlers via SetValueForKey. The shared flags mIsFreq2_4G and mIsBandwidth20M choose which
 * linear mapping converts between slider position, frequency in MHz and channel number; the nested
 * handler sends the pending channel when a drag ends.
 */
using System.Collections;
using UnityEngine;
using BRIREREL;
using BRIREREL.Foundations;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Module.InnerTools.View
{
    public class ViewSDR : UITool
    {
        private InputField mCountryInput;
        private Text mFreqPointText;

        //频率
        private Toggle mManualToggle;
        private Toggle mAutoToggle;

        //频段
        private Toggle mFreq2_4Toggle;
        private Toggle mFreq5_8Toggle;
        private Toggle mFreqDualToggle;

        //滑动条
        private Slider mSlider;
        /// <summary>
        /// Added to the slider at runtime in Awake. It stores the channel last computed by
        /// OnFreqPointChanged and sends it when a drag ends.
        /// </summary>
        private BRIRERELSliderEventHandler mSliderEventHandler;

        //带宽
        private Toggle mBandwidth20M;
        private Toggle mBandwidth10M;


        /// <summary>
        /// Set only in UpdateUI from the selection-mode key. UpdateSlider reads it to decide
        /// whether the band toggles follow the frequency, so until UpdateUI succeeds it holds the
        /// enum's default value.
        /// </summary>
        private DJISDRChannelSelectionMode mSelMode;

        // 默认设置成 20M
        private bool mIsBandwidth20M = true;
        /// <summary>
        /// Together with mIsBandwidth20M this picks one of four slider-to-MHz mappings. Both start
        /// true, which matches the initial 2410.5 MHz text: that is the 2.4G 20M mapping at slider
        /// 0.
        /// </summary>
        private bool mIsFreq2_4G = true;

        public override string GetName()
        {
            return "SDR";
        }

        void OnDestroy()
        {
            // Passes this, the same owner given to each StartListeningOnKey call in Awake, so the
            // callbacks stop together with this object.
            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }

        void Awake()
        {
            // Each lookup uses a fixed child path. If the hierarchy is renamed, Find returns null
            // and GetComponent throws here.
            mCountryInput = transform.Find("Viewport/Content/CountryCode/InputField").GetComponent<InputField>();
            mSlider = transform.Find("Viewport/Content/FreqPoint/Slider").GetComponent<Slider>();
            mSliderEventHandler = mSlider.gameObject.AddComponent<BRIRERELSliderEventHandler>();
            mFreqPointText = transform.Find("Viewport/Content/FreqPoint/FreqPointText").GetComponent<Text>();
            mFreqPointText.text = "2410.5 MHz";

            mManualToggle = transform.Find("Viewport/Content/SelectionMode/Toggle1").GetComponent<Toggle>();
            mAutoToggle = transform.Find("Viewport/Content/SelectionMode/Toggle2").GetComponent<Toggle>();

            mFreq2_4Toggle = transform.Find("Viewport/Content/FreqBand/Toggle1").GetComponent<Toggle>();
            mFreq5_8Toggle = transform.Find("Viewport/Content/FreqBand/Toggle2").GetComponent<Toggle>();
            mFreqDualToggle = transform.Find("Viewport/Content/FreqBand/Toggle3").GetComponent<Toggle>();

            mBandwidth20M = transform.Find("Viewport/Content/Bandwidth/Toggle1").GetComponent<Toggle>();
            mBandwidth10M = transform.Find("Viewport/Content/Bandwidth/Toggle2").GetComponent<Toggle>();

            // A value of 0 means 20M and any other value means 10M. The flag changes the mapping
            // used by later slider conversions, but the slider itself is not repositioned here.
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.SdrSetBandWidth, this, (BRIRERELResult result) => {
                if (result.Succeeded)
                {
                    if (result.Value.IntValue == 0)
                    {
                        Debug.Log("SDR: Bandwidth20M");
                        mBandwidth20M.isOn = true;
                        mBandwidth10M.isOn = false;
                        mIsBandwidth20M = true;
                    }
                    else
                    {
                        Debug.Log("SDR: Bandwidth10M");
                        mBandwidth20M.isOn = false;
                        mBandwidth10M.isOn = true;
                        mIsBandwidth20M = false;
                    }
                }

            }, true);

            // 感知 频段
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.SdrSupportedFreqBandIs5G, this, (BRIRERELResult result) => {
                if (result.Succeeded)
                {
                    // UpdateUI reads both this key and the selection-mode key, so a change to
                    // either one redraws the whole mode and band layout.
                    UpdateUI();
                }

            }, true);

            // 感知 频率模式
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.SdrSetFrequencySelectionMode, this, (BRIRERELResult result) => {
                if (result.Succeeded)
                {
                    UpdateUI();
                }

            }, true);

            // 感知 频点
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.SdrSetFrequency, this, (BRIRERELResult result) => {
                if (result.Succeeded)
                {
                    // Passes true so that, in manual mode, the band toggles and mIsFreq2_4G also
                    // follow the reported channel.
                    UpdateSlider(result, true);
                }

            }, true);

            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.SdrSNRValue, this, (BRIRERELResult result) => {
                if (result.Succeeded)
                {
                    // Only logs how many entries the SNR value holds; nothing in the panel
                    // displays it.
                    Debug.Log("SDR: SNR Updates " +  (result.Value as DJISDRSNRParamValue).value.Count);
                }

            }, true);

            StartCoroutine(UpdateConfigs());
        }

        IEnumerator UpdateConfigs()
        {
            // Loops with no exit condition, performing the action with no argument once per
            // second. It ends only when Unity stops the coroutine, for example when this object is
            // destroyed.
            while(true)
            {
                BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.SdrEnableFirmUpdate, null);

                Debug.Log("SDR: UpdateConfigs");

                yield return new WaitForSeconds(1.0f);
            }
        }

        void UpdateUI()
        {
            // Both keys must already hold a value. If either lookup fails, the method returns
            // before touching any control.
            BRIRERELResult selectionModeResult = BRIRERELServiceManager.Instance.Command.GetAvailableValueForKey(BRIRERELKeys.SdrSetFrequencySelectionMode);
            if (!selectionModeResult.Succeeded)
            {
                return;
            }
            BRIRERELResult bool5gResult = BRIRERELServiceManager.Instance.Command.GetAvailableValueForKey(BRIRERELKeys.SdrSupportedFreqBandIs5G);
            if (!bool5gResult.Succeeded)
            {
                return;
            }

            mSelMode = (DJISDRChannelSelectionMode)selectionModeResult.Value.IntValue;
            // In auto mode the band is shown as fixed: Dual when 5G is supported, otherwise 2.4G.
            // The band toggles are disabled, the bandwidth toggles are hidden and the slider
            // cannot be dragged.
            if (mSelMode == DJISDRChannelSelectionMode.Auto)
            {
                mAutoToggle.isOn = true;
                mManualToggle.isOn = false;
                Debug.Log("SDR: SelectionModeAuto");

                // 是否支持双频
                bool isSuppport5G = bool5gResult.Value.BoolValue;
                if (isSuppport5G)
                {
                    mFreq2_4Toggle.gameObject.SetActive(false);
                    mFreq5_8Toggle.gameObject.SetActive(false);
                    mFreqDualToggle.gameObject.SetActive(true);

                    mFreq2_4Toggle.isOn = false;
                    mFreq5_8Toggle.isOn = false;
                    mFreqDualToggle.isOn = true;
                }
                else
                {
                    mFreq2_4Toggle.gameObject.SetActive(true);
                    mFreq5_8Toggle.gameObject.SetActive(false);
                    mFreqDualToggle.gameObject.SetActive(false);

                    mFreq2_4Toggle.isOn = true;
                    mFreq5_8Toggle.isOn = false;
                    mFreqDualToggle.isOn = false;
                }

                // Disabling the Toggle component stops it from reacting to clicks while it stays
                // visible.
                mFreq2_4Toggle.enabled = false;
                mFreq5_8Toggle.enabled = false;
                mFreqDualToggle.enabled = false;

                // 不允许再设置带宽
                mBandwidth20M.gameObject.SetActive(false);
                mBandwidth10M.gameObject.SetActive(false);

                mSlider.enabled = false; // Auto Slider 是不可拖动的
            }
            else
            {
                mAutoToggle.isOn = false;
                mManualToggle.isOn = true;
                Debug.Log("SDR: SelectionModeManual");

                // 是否支持双频
                bool isSuppport5G = bool5gResult.Value.BoolValue;
                // Manual mode offers 2.4G, plus 5.8G when 5G is supported; the Dual toggle is
                // never shown in this branch.
                if (isSuppport5G)
                {
                    mFreq2_4Toggle.gameObject.SetActive(true);
                    mFreq5_8Toggle.gameObject.SetActive(true);
                    mFreqDualToggle.gameObject.SetActive(false);
                }
                else
                {
                    mFreq2_4Toggle.gameObject.SetActive(true);
                    mFreq5_8Toggle.gameObject.SetActive(false);
                    mFreqDualToggle.gameObject.SetActive(false);
                }

                mBandwidth20M.gameObject.SetActive(true);
                mBandwidth10M.gameObject.SetActive(true);

                mFreq2_4Toggle.enabled = true;
                mFreq5_8Toggle.enabled = true;
                mFreqDualToggle.enabled = true;

                mSlider.enabled = true;
                
                // The frequency is re-read so that the band toggles and the slider match the
                // current channel after switching into manual mode.
                BRIRERELResult freqPointResult = BRIRERELServiceManager.Instance.Command.GetAvailableValueForKey(BRIRERELKeys.SdrSetFrequency);
                if(freqPointResult.Succeeded)
                {
                    UpdateSlider(freqPointResult, true);
                }
            
            }
        }

        /// <summary>
        /// Converts a channel to MHz and sets the slider and label. With isUpdateFreqBand true in
        /// manual mode, it first sets the band toggles and mIsFreq2_4G, which must happen before
        /// the slider mapping below. Example: channel 1042 gives 2441.5 MHz and, at 2.4G 20M,
        /// slider 0.5.
        /// </summary>
        private void UpdateSlider(BRIRERELResult result, bool isUpdateFreqBand = false)
        {
            int freqChannel = result.Value.IntValue;
            if (isUpdateFreqBand && mSelMode == DJISDRChannelSelectionMode.Manual)
            {
                // Channels outside the known ranges, such as 0, come back as Dual and select the
                // Dual toggle.
                DJISDRFreqBand freqBand = GetFreqBandFromFreqChannel(freqChannel);
                // 单频情况下刷新 频段 UI
                if (freqBand == DJISDRFreqBand.Freq_2_4_G)
                {
                    mFreq2_4Toggle.isOn = true;
                    mFreq5_8Toggle.isOn = false;
                    mFreqDualToggle.isOn = false;

                    mIsFreq2_4G = true;
                    Debug.Log("SDR: 2.4G");
                }
                else if (freqBand == DJISDRFreqBand.Freq_5_8_G)
                {
                    mFreq2_4Toggle.isOn = false;
                    mFreq5_8Toggle.isOn = true;
                    mFreqDualToggle.isOn = false;

                    mIsFreq2_4G = false;
                    Debug.Log("SDR: 5.8G");
                }
                else
                {
                    mFreq2_4Toggle.isOn = false;
                    mFreq5_8Toggle.isOn = false;
                    mFreqDualToggle.isOn = true;

                    mIsFreq2_4G = false;
                    Debug.Log("SDR: Dual");
                }
            }

            // 频率
            float freqPoint = ChannelToFreqPoint(freqChannel);
            // 刷新 Slider
            mSlider.value = FreqPointToSliderValue(freqPoint);
            // 刷新 Point
            mFreqPointText.text = freqPoint.ToString("F1") + " MHz";
        }


        public void OnSelectionModeChanged(bool isOn)
        {
            // isOn true selects Manual and false selects Auto. Nothing in the panel changes here;
            // the layout follows when the selection-mode listener reports success and calls
            // UpdateUI.
            DJISDRChannelSelectionMode mode = DJISDRChannelSelectionMode.Auto;
            if (isOn)
            {
                mode = DJISDRChannelSelectionMode.Manual;
            }

            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.SdrSetFrequencySelectionMode, (int)mode, (BRIRERELResult obj) => { });
        }


        #region Freq
        /// <summary>
        /// isOn is not read, so both the on and the off event of this toggle set the 2.4G flag. The
        /// current channel stays on the slider only if it already lies in 2.4G; otherwise the
        /// slider moves to 0, the start of the new band.
        /// </summary>
        public void OnFreqBand2_4Changed(bool isOn)
        {
            mIsFreq2_4G = true;

            BRIRERELResult freqPointResult = BRIRERELServiceManager.Instance.Command.GetAvailableValueForKey(BRIRERELKeys.SdrSetFrequency);
            if (freqPointResult.Succeeded)
            {
                DJISDRFreqBand freqBand = GetFreqBandFromFreqChannel(freqPointResult.Value.IntValue);
                if (freqBand == DJISDRFreqBand.Freq_2_4_G)
                {
                    UpdateSlider(freqPointResult);
                }
                else
                {
                    // 重置 Slider
                    ResetSliderValue();
                }
            }
            else
            {
                ResetSliderValue();
            }
        }

        /// <summary>
        /// Same flow as the 2.4G handler, but it clears the flag and keeps the channel only if it
        /// lies in a 5.8G range.
        /// </summary>
        public void OnFreqBand5_8Changed(bool isOn)
        {
            mIsFreq2_4G = false;

            BRIRERELResult freqPointResult = BRIRERELServiceManager.Instance.Command.GetAvailableValueForKey(BRIRERELKeys.SdrSetFrequency);
            if (freqPointResult.Succeeded)
            {
                DJISDRFreqBand freqBand = GetFreqBandFromFreqChannel(freqPointResult.Value.IntValue);
                if (freqBand == DJISDRFreqBand.Freq_5_8_G)
                {
                    UpdateSlider(freqPointResult);
                }
                else
                {
                    // 重置 Slider
                    ResetSliderValue();
                }
            }
            else
            {
                ResetSliderValue();
            }
        }

        public void OnFreqBandDualChanged(bool isOn)
        {
            // Dual uses the 5.8G mapping: the flag is cleared, and only a channel in a 5.8G range
            // is kept on the slider.
            mIsFreq2_4G = false;

            BRIRERELResult freqPointResult = BRIRERELServiceManager.Instance.Command.GetAvailableValueForKey(BRIRERELKeys.SdrSetFrequency);
            if (freqPointResult.Succeeded)
            {
                DJISDRFreqBand freqBand = GetFreqBandFromFreqChannel(freqPointResult.Value.IntValue);
                if (freqBand == DJISDRFreqBand.Freq_5_8_G)
                {
                    UpdateSlider(freqPointResult);
                }
                else
                {
                    // 重置 Slider
                    ResetSliderValue();
                }
            }
            else
            {
                // 重置 Slider
                ResetSliderValue();
            }
        }

        // 当频点跨频段时需要刷新为0
        private void ResetSliderValue()
        {
            // Unity's Slider raises onValueChanged only when the value really changes. When the
            // slider is already at 0, OnFreqPointChanged is called directly so the label and
            // pending channel are recomputed for the new band.
            if (mSlider. value != 0)
            {
                mSlider.value = 0; // 触发了函数
            }
            else
            {
                //最初频段时会出现这种情况
                OnFreqPointChanged(0);
            }
        }

        // 滑动
        public void OnFreqPointChanged(float value)
        {
            // Recomputes from the slider position using the current band and bandwidth flags.
            // Nothing is sent here; the drag handler sends the stored channel when a drag ends.
            float freqPoint = SliderValueToFreqPoint(value);
            mFreqPointText.text = freqPoint.ToString("F1") + " MHz";
            int freqChannel = FreqPointToFreqChannel(freqPoint);
            mSliderEventHandler.FreqChannel = freqChannel;
        }

        /// <summary>
        /// Maps 0..1 to whole-MHz steps above a band base; adding 0.5 before the int cast rounds to
        /// the nearest step. Ranges are 2410.5-2472.5 (2.4G 20M), 2405.5-2477.5 (2.4G 10M),
        /// 5735.5-5839.5 (5.8G 20M) and 5730.5-5844.5 (5.8G 10M). Example: 0.5 at 2.4G 20M gives 31
        /// steps, so 2441.5.
        /// </summary>
        public float SliderValueToFreqPoint(float value)
        {
            if (mIsFreq2_4G)
            {
                if (mIsBandwidth20M)
                {
                    return 2410.5f + (int)(62 * value + 0.5f);
                }
                else
                {
                    return 2405.5f + (int)(72 * value + 0.5f);
                }
            }
            else
            {
                if (mIsBandwidth20M)
                {
                    return 5735.5f + (int)(104 * value + 0.5f);
                }
                else
                {
                    return 5730.5f + (int)(114 * value + 0.5f);
                }
            }

        }

        // 频点转为 0-1
        public float FreqPointToSliderValue(float freqPoint)
        {
            // Exact inverse of SliderValueToFreqPoint for the same flags: 2441.5 at 2.4G 20M gives
            // 31/62 = 0.5. A frequency from the other band gives a value outside 0..1.
            if (mIsFreq2_4G)
            {
                if (mIsBandwidth20M)
                {
                    return (freqPoint - 2410.5f) / 62.0f;
                }
                else
                {
                    return (freqPoint - 2405.5f) / 72.0f;
                }
            }
            else
            {
                if (mIsBandwidth20M)
                {
                    return (freqPoint - 5735.5f) / 104.0f;
                }
                else
                {
                    return (freqPoint - 5730.5f) / 114.0f;
                }
            }
        }

        // 频点转频道
        public int FreqPointToFreqChannel(float value)
        {
            // The 0 initializer is always overwritten. Every value outside the first two ranges
            // falls to the last formula, which counts from 5470.5 MHz. Example: 5735.5 gives 265 +
            // 2284 = 2549, and 2441.5 gives 41 + 1001 = 1042.
            int freqChannel = 0;
            if (value >= 2400.5f && value <= 2599.5f)
            {
                freqChannel = (int)(value - 2400.5f + 1001f);
            }
            else if(value >= 5150.5f && value <= 5349.5f)
            {
                freqChannel = (int)(value - 5150.5f + 2084f);
            }
            else
            {
                freqChannel = (int)(value - 5470.5f + 2284f);
            }

            return freqChannel;
        }

        //频道转频点
        private float ChannelToFreqPoint(int ch)
        {
            // Inverse of FreqPointToFreqChannel at one MHz per channel. A channel outside all
            // three ranges gives 0 MHz. Example: 2549 gives 5470.5 + 265 = 5735.5.
            if (ch >= 901 && ch <= 1200)
            {
                return (2400.5f + (ch - 1001));
            }
            else if (ch >= 2084 && ch <= 2283)
            {
                return (5150.5f + (ch - 2084));
            }
            else if (ch >= 2284 && ch <= 2663)
            {
                return (5470.5f + ch - 2284);
            }

            return 0;
        }

        // 频道转频段
        DJISDRFreqBand GetFreqBandFromFreqChannel(int freqChannel)
        {
            // Uses the same channel ranges as ChannelToFreqPoint. Both 5 GHz ranges report 5.8G,
            // and anything else, including 0, reports Dual.
            if (freqChannel >= 901 && freqChannel <= 1200)
            {
                return DJISDRFreqBand.Freq_2_4_G;
            }
            else if (freqChannel >= 2084 && freqChannel <= 2283)
            {
                return DJISDRFreqBand.Freq_5_8_G;
            }
            else if (freqChannel >= 2284 && freqChannel <= 2663)
            {
                return DJISDRFreqBand.Freq_5_8_G;
            }

            return DJISDRFreqBand.Freq_Dual;
        }

        #endregion Freq

        //切换带宽
        public void OnBandwidthChanged(bool isOn)
        {
            // isOn true sends 20M and false sends 10M. The local flag and the toggles are updated
            // only by the bandwidth listener in Awake.
            DJISDRBandwidth bandWidth = DJISDRBandwidth.Bandwidth20M;
            if (!isOn)
            {
                bandWidth = DJISDRBandwidth.Bandwidth10M;
            }

            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.SdrSetBandWidth, (int)bandWidth, (BRIRERELResult obj) => { });
        }

        //设置国家码
        public void OnCountryCodeButtonClikced()
        {
            string country = mCountryInput.text;
            // Null or empty input is ignored. Any other text is sent as typed, always with
            // isSupport5G set to true.
            if (string.IsNullOrEmpty(country))
            {
                return;
            }
            BRIRERELCountryCodeParamValue code = new BRIRERELCountryCodeParamValue();
            code.countryCode = country;
            code.isSupport5G = true;
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.SdrSetCountryCode, code, (BRIRERELResult obj) => { });
        }

        /// <summary>
        /// It fires once per drag rather than on every value change, so the frequency is set only
        /// when the user releases the handle, using the channel left by the last
        /// OnFreqPointChanged.
        /// </summary>
        private class BRIRERELSliderEventHandler : MonoBehaviour,IEndDragHandler
        {
            public int FreqChannel {get; set;}
            public void OnEndDrag(PointerEventData eventData)
            {               
                // The channel is cast to long for SetValueForKey, and the result callback does
                // nothing with the outcome.
                BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.SdrSetFrequency, (long)FreqChannel, (BRIRERELResult result) => {  });
            }
        }
    }
}
