/*
 * Drives one button widget: Create marks it as a Button before the base creation runs,
 * HandleAttribute turns incoming attribute messages into text and color changes on the widget
 * object, and BindListener hooks the button's click, press and release callbacks. Each of those
 * callbacks raises a FunctionEvent through EventMachine, with an eventType code of 0, 1 or 2 that
 * tells the receiver which one fired. The setters look up child objects by name on every call
 * instead of caching them. While the widget object is null they do nothing.
 */
using BRIREREL;
using COMMON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Module.LAB
{
    public class BRIRERELWidgetButton : BRIRERELWidgetBase
    {
        private UnityEngine.UI.BRIRERELButtonPress buttonPress;

        public override void Create()
        {
            // Assigned before calling base.Create, so the Button type is already in place for the
            // whole of the base's creation step.
            widgetType = Module.LAB.BRIRERELWidgetType.Button;
            base.Create();
        }

        /// <summary>
        /// Writes into the Text component of the child named Text, so that child and component must
        /// exist; if not, Find returns null and the GetComponent call on it throws.
        /// </summary>
        private void SetText(string text)
        {
            if(WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text = text;
            }
        }

        private void SetTextColor(UnityEngine.Color color)
        {
            if (WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().color = color;
            }
        }

        private void SetTextAlign(UnityEngine.TextAnchor textAnchor)
        {
            if (WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().alignment = textAnchor;
            }
        }

        private void SetTextSize(int size)
        {
            if(WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().fontSize = (int)size;
            }
        }

        /// <summary>
        /// The background color goes on the Image component of the widget object itself, not on a
        /// child.
        /// </summary>
        private void SetBackgroundColor(UnityEngine.Color color)
        {
            if (WidgetGameObject != null)
            {
                WidgetGameObject.GetComponent<UnityEngine.UI.Image>().color = color;
            }
        }

        public override void HandleAttribute(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            // Function codes below 0x80 are shared by all widget kinds and go to the base handler.
            // Only codes from 0x80 up are read as button functions, so for example 0x7F never
            // reaches the switch.
            if(attributeInfoParamValue.invokeFunction < 0x80)
            {
                HandleCommonFunction(attributeInfoParamValue);
                return;
            }

            switch ((BRIRERELWidgetButtonFunction)attributeInfoParamValue.invokeFunction)
            {
                case BRIRERELWidgetButtonFunction.SetText:
                    // Each case checks for an exact parameter count and ignores the message
                    // otherwise; a SetText with zero or two parameters changes nothing.
                    if (attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        string text = ParseWidgetParamTypeString(attributeInfoParamValue.attributeParams[0]);
                        SetText(text);
                    }
                    break;
                case BRIRERELWidgetButtonFunction.SetTextColor:
                    if(attributeInfoParamValue.attributeParams.Count == 4)
                    {
                        int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                        int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                        int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                        // Channels arrive as 0-255 integers and are scaled to Unity's 0-1 range.
                        // For example, R=255, G=128, B=0, A=255 gives (1.0, about 0.502, 0.0,
                        // 1.0); nothing here clamps values outside 0-255.
                        Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                        SetTextColor(color);
                    }
                    break;
                case BRIRERELWidgetButtonFunction.SetTextAlign:
                    if(attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        int align = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        // The integer is cast straight to UnityEngine.TextAnchor, whose values run
                        // from 0 (UpperLeft) to 8 (LowerRight); for example, 4 is MiddleCenter.
                        SetTextAlign((TextAnchor)align);
                    }
                    break;
                case BRIRERELWidgetButtonFunction.SetTextSize:
                    if(attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        int size = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        SetTextSize(size);
                    }
                    break;
                case BRIRERELWidgetButtonFunction.SetBackgroundColor:
                    if(attributeInfoParamValue.attributeParams.Count == 4)
                    {
                        int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                        int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                        int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                        Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                        SetBackgroundColor(color);
                    }
                    break;
                // Unknown button function codes are ignored.
                default:
                    break;
            }
        }

        public override void BindListener()
        {
            // Requires a BRIRERELButtonPress component on the widget object. The component is
            // fetched here and not in Create, so BindListener must run after the object exists.
            buttonPress = WidgetGameObject.GetComponent<UnityEngine.UI.BRIRERELButtonPress>();
            buttonPress.onClick.AddListener(OnButtonClick);
            buttonPress.onPress.AddListener(OnButtonPressDown);
            buttonPress.onUp.AddListener(OnButtonPressUp);
        }

        private void OnButtonClick()
        {
            // Each handler starts from the payload built by
            // getBRIRERELCustomUIFunctionEventInfoParamValue and only sets eventType: 0 for click
            // here, 1 for press down and 2 for release.
            BRIRERELCustomUIFunctionEventInfoParamValue eventInfoParamValue = getBRIRERELCustomUIFunctionEventInfoParamValue();
            eventInfoParamValue.eventType = 0;
            EventMachine.SendEvent(LABCustomUIEvent.FunctionEvent, eventInfoParamValue);
        }

        private void OnButtonPressDown()
        {
            BRIRERELCustomUIFunctionEventInfoParamValue eventInfoParamValue = getBRIRERELCustomUIFunctionEventInfoParamValue();
            eventInfoParamValue.eventType = 1;
            EventMachine.SendEvent(LABCustomUIEvent.FunctionEvent, eventInfoParamValue);
        }

        private void OnButtonPressUp()
        {
            BRIRERELCustomUIFunctionEventInfoParamValue eventInfoParamValue = getBRIRERELCustomUIFunctionEventInfoParamValue();
            eventInfoParamValue.eventType = 2;
            EventMachine.SendEvent(LABCustomUIEvent.FunctionEvent, eventInfoParamValue);
        }

    }
}
