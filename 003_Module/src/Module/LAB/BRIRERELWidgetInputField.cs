/*
 * Drives a text input widget: HandleAttribute sets the entered text, the placeholder (hint) text,
 * their styling and the background color, and every edit is reported back as a FunctionEvent
 * carrying the current text. Two parts of the widget are reached by child name: Text for the typed
 * characters and Placeholder for the hint. SetText instead goes through the InputField component
 * that BindListener caches. Because of that split, styling works once the widget object exists,
 * but setting the text only takes effect after BindListener.
 */
using BRIREREL;
using COMMON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Module.LAB
{
    public class BRIRERELWidgetInputField : BRIRERELWidgetBase
    {
        /// <summary>
        /// Cached by BindListener. SetText writes through it and does nothing while it is null.
        /// </summary>
        private UnityEngine.UI.InputField inputField;

        public override void Create()
        {
            widgetType = Module.LAB.BRIRERELWidgetType.InputField;
            base.Create();
        }

        /// <summary>
        /// Setting InputField.text raises onValueChanged, so a SetText message after binding also
        /// sends an event back through OnValueChanged.
        /// </summary>
        private void SetText(string text)
        {
            if (inputField != null)
            {
                inputField.text = text;
            }
        }

        private void SetTextColor(UnityEngine.Color color)
        {
            if (WidgetGameObject != null)
            {
                // The child named Text displays the typed characters; it must exist and carry a
                // Text component.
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
            if (WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Text").GetComponent<UnityEngine.UI.Text>().fontSize = (int)size;
            }
        }

        private void SetHintText(string text)
        {
            if (WidgetGameObject != null)
            {
                // Placeholder is the child shown while the field is empty; all the hint setters
                // target its Text component.
                WidgetGameObject.transform.Find("Placeholder").GetComponent<UnityEngine.UI.Text>().text = text;
            }
        }

        private void SetHintTextColor(UnityEngine.Color color)
        {
            if (WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Placeholder").GetComponent<UnityEngine.UI.Text>().color = color;
            }
        }

        private void SetHintTextAlign(UnityEngine.TextAnchor textAnchor)
        {
            if (WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Placeholder").GetComponent<UnityEngine.UI.Text>().alignment = textAnchor;
            }
        }

        private void SetHintTextSize(int size)
        {
            if (WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Placeholder").GetComponent<UnityEngine.UI.Text>().fontSize = (int)size;
            }
        }

        private void SetBackgroundColor(UnityEngine.Color color)
        {
            if (WidgetGameObject != null)
            {
                // The background color goes on the Image of the widget object itself, not on a
                // child.
                WidgetGameObject.GetComponent<UnityEngine.UI.Image>().color = color;
            }
        }

        public override void HandleAttribute(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            // Codes below 0x80 are the shared widget functions handled by the base; only 0x80 and
            // above reach the input-field switch.
            if(attributeInfoParamValue.invokeFunction < 0x80)
            {
                HandleCommonFunction(attributeInfoParamValue);
                return;
            }

            switch (attributeInfoParamValue.invokeFunction)
            {
                case (int)BRIRERELWidgetInputFieldFunction.SetText:
                    {
                        // Single-value cases need exactly one parameter and color cases exactly
                        // four; any other count leaves the field unchanged.
                        if (attributeInfoParamValue.attributeParams.Count == 1)
                        {
                            string text = ParseWidgetParamTypeString(attributeInfoParamValue.attributeParams[0]);
                            SetText(text);
                        }
                    }
                    break;
                case (int)BRIRERELWidgetInputFieldFunction.SetTextColor:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 4)
                        {
                            int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                            int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                            int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                            // Each 0-255 channel is divided by 255; for example, 0, 0, 0, 128
                            // gives black at alpha about 0.502.
                            Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                            SetTextColor(color);
                        }
                    }
                    break;
                case (int)BRIRERELWidgetInputFieldFunction.SetTextAlign:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 1)
                        {
                            int align = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            // Cast straight to UnityEngine.TextAnchor, which runs from 0
                            // (UpperLeft) to 8 (LowerRight); for example, 3 is MiddleLeft.
                            SetTextAlign((TextAnchor)align);
                        }
                    }
                    break;
                case (int)BRIRERELWidgetInputFieldFunction.SetTextSize:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 1)
                        {
                            int size = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            SetTextSize(size);
                        }
                    }
                    break;
                case (int)BRIRERELWidgetInputFieldFunction.SetHintText:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 1)
                        {
                            string hint = ParseWidgetParamTypeString(attributeInfoParamValue.attributeParams[0]);
                            SetHintText(hint);
                        }
                    }
                    break;
                case (int)BRIRERELWidgetInputFieldFunction.SetHintTextColor:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 4)
                        {
                            int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                            int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                            int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                            Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                            SetHintTextColor(color);
                        }
                    }
                    break;
                case (int)BRIRERELWidgetInputFieldFunction.SetHintTextAlign:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 1)
                        {
                            int align = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            SetHintTextAlign((TextAnchor)align);
                        }
                    }
                    break;
                case (int)BRIRERELWidgetInputFieldFunction.SetHintTextSize:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 1)
                        {
                            int size = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            SetHintTextSize(size);
                        }
                    }
                    break;
                case (int)BRIRERELWidgetInputFieldFunction.SetBackgroundColor:
                    {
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
                // Unknown input-field function codes are ignored.
                default:
                    break;
            }
        }

        public override void BindListener()
        {
            // Requires an InputField component on the widget object, so it must run after the
            // object exists; it also makes SetText effective.
            inputField = WidgetGameObject.GetComponent<UnityEngine.UI.InputField>();
            inputField.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(string value)
        {
            // eventType 0 marks a text change. The current text is sent unchanged as a parameter
            // with type tag 3.
            BRIRERELCustomUIFunctionEventInfoParamValue eventInfoParamValue = getBRIRERELCustomUIFunctionEventInfoParamValue();
            eventInfoParamValue.eventType = 0;
            // Unlike the dropdown and slider, this appends to the list already on the payload
            // instead of creating a new one.
            eventInfoParamValue.attributeParams.Add(new BRIRERELCustomUIParamStruct(3, value));
            EventMachine.SendEvent(LABCustomUIEvent.FunctionEvent, eventInfoParamValue);
        }
    }
}
