/*
 * Drives a slider widget: HandleAttribute sets its numeric range and the colors of its background,
 * fill and handle, and value changes are reported back as FunctionEvents with the value truncated
 * to an integer. While the slider is dragged, reports are throttled through the time_stamp and
 * push_speed fields, so no two drag reports go out within 0.2 seconds of real time. The pointer-up
 * callback sends the value at release without throttling, so the last position still arrives. The
 * slider component is cached by BindListener, which must run after the widget object exists.
 */
using BRIREREL;
using COMMON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Module.LAB
{
    public class BRIRERELWidgetSlider : BRIRERELWidgetBase
    {
        private UnityEngine.UI.UICustomSlider slider;

        /// <summary>
        /// Real time of the last throttled send. Starting at 0 means the first change is sent as
        /// long as more than push_speed seconds have passed since startup.
        /// </summary>
        private double time_stamp = 0;
        /// <summary>
        /// Minimum gap in seconds between two throttled value events.
        /// </summary>
        private float push_speed = 0.2f;

        public override void Create()
        {
            widgetType = Module.LAB.BRIRERELWidgetType.Slider;
            base.Create();
        }

        /// <summary>
        /// Writes the two integers to the component's minValue and maxValue, min first; for
        /// example, (0, 100).
        /// </summary>
        public void SetRange(int min, int max)
        {
           if (WidgetGameObject != null)
            {
                WidgetGameObject.GetComponent<UICustomSlider>().minValue = min;
                WidgetGameObject.GetComponent<UICustomSlider>().maxValue = max;
            }
        }

        private void SetBackgroundColor(UnityEngine.Color color)
        {

            if (WidgetGameObject != null)
            {
                // Background, Fill Area/Fill and Handle Slide Area/Handle are child paths that
                // must exist and carry Image components.
                WidgetGameObject.transform.Find("Background").GetComponent<UnityEngine.UI.Image>().color = color;
            }
        }

        private void SetFillColor(UnityEngine.Color color)
        {
            if (WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Fill Area/Fill").GetComponent<UnityEngine.UI.Image>().color = color;
            }
        }

        private void SetHandleColor(UnityEngine.Color color)
        {
            if (WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Handle Slide Area/Handle").GetComponent<UnityEngine.UI.Image>().color = color;
            }
        }

        public override void HandleAttribute(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            // Codes below 0x80 are shared widget functions handled by the base; only 0x80 and
            // above are slider functions.
            if (attributeInfoParamValue.invokeFunction < 0x80)
            {
                HandleCommonFunction(attributeInfoParamValue);
                return;
            }

            BRIRERELWidgetSliderFunction type = (BRIRERELWidgetSliderFunction)attributeInfoParamValue.invokeFunction;
            switch (type)
            {
                case BRIRERELWidgetSliderFunction.SetRange:
                    {
                        // Parameter 0 is read as the minimum and parameter 1 as the maximum.
                        int min = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        int max = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);

                        SetRange(min, max);
                    }
                    break;
                case BRIRERELWidgetSliderFunction.SetBackgroundColor:
                    {
                        // The color cases act only on exactly four 0-255 channels, each divided by
                        // 255; any other count is ignored.
                        if (attributeInfoParamValue.attributeParams.Count == 4)
                        {
                            int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                            int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                            int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                            Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                            SetBackgroundColor(color);
                        }
                    }
                    break;
                case BRIRERELWidgetSliderFunction.SetFillColor:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 4)
                        {
                            int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                            int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                            int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                            Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                            SetFillColor(color);
                        }
                    }
                    break;
                case BRIRERELWidgetSliderFunction.SetHandleColor:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 4)
                        {
                            int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                            int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                            int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                            Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                            SetHandleColor(color);
                        }
                    }
                    break;
                // Unknown slider function codes are ignored.
                default:
                    break;
            }
        }

        public override void BindListener()
        {
            // Caches the UICustomSlider and subscribes both callbacks; the widget object must
            // exist and carry that component.
            slider = WidgetGameObject.GetComponent<UnityEngine.UI.UICustomSlider>();
            slider.onValueChanged.AddListener(OnValueChanged);
            slider.onPointerUp.AddListener(OnPointerUp);
        }

        private void OnValueChanged(float value)
        {
            float real_time = Time.realtimeSinceStartup;
            // With push_speed 0.2: after a send at 10.00 s, a change at 10.15 s is dropped (0.15
            // is not above 0.2), and one at 10.25 s is sent and becomes the new time_stamp.
            // Dropped values are not queued.
            if (real_time - time_stamp > push_speed)
            {
                BRIRERELCustomUIFunctionEventInfoParamValue eventInfoParamValue = getBRIRERELCustomUIFunctionEventInfoParamValue();
                eventInfoParamValue.eventType = 0;
                eventInfoParamValue.attributeParams = new List<BRIRERELCustomUIParamStruct>();
                BRIRERELCustomUIParamStruct param = new BRIRERELCustomUIParamStruct();
                param.type = 1;
                // The cast truncates toward zero, so 37.9 is sent as "37" and -0.5 as "0"; the
                // parameter carries type tag 1.
                param.value = ((int)value).ToString();
                eventInfoParamValue.attributeParams.Add(param);
                EventMachine.SendEvent(LABCustomUIEvent.FunctionEvent, eventInfoParamValue);

                time_stamp = real_time;
            }
        }

        /// <summary>
        /// Not throttled, and does not touch time_stamp, so the value at release is always sent,
        /// even right after a drag event. It uses the same eventType 0 and parameter format as drag
        /// updates.
        /// </summary>
        private void OnPointerUp(float value)
        {
            BRIRERELCustomUIFunctionEventInfoParamValue eventInfoParamValue = getBRIRERELCustomUIFunctionEventInfoParamValue();
            eventInfoParamValue.eventType = 0;
            eventInfoParamValue.attributeParams = new List<BRIRERELCustomUIParamStruct>();
            BRIRERELCustomUIParamStruct param = new BRIRERELCustomUIParamStruct();
            param.type = 1;
            param.value = ((int)value).ToString();
            eventInfoParamValue.attributeParams.Add(param);
            EventMachine.SendEvent(LABCustomUIEvent.FunctionEvent, eventInfoParamValue);
        }

    }
}
