/*
 * Drives a dropdown widget: HandleAttribute applies option lists and colors to the dropdown and
 * its parts, and a change of selection is reported back as a FunctionEvent carrying the new index.
 * The Dropdown component reference is only fetched in BindListener, so option updates that arrive
 * before binding are dropped. The color setters, by contrast, work as soon as the widget object
 * exists, because they find child objects by path on every call. Item colors are written into the
 * dropdown's template, which later-built list rows are copied from, rather than into any row
 * currently shown.
 */
using BRIREREL;
using COMMON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Module.LAB
{
    public class BRIRERELWidgetDropdown : BRIRERELWidgetBase
    {
        /// <summary>
        /// Null until BindListener runs; SetOptions checks it and does nothing before then.
        /// </summary>
        private UnityEngine.UI.Dropdown dropdown;

        public override void Create()
        {
            // Set before base.Create so the DropDown type is in place during the base's creation
            // step.
            widgetType = Module.LAB.BRIRERELWidgetType.DropDown;
            base.Create();
        }

        /// <summary>
        /// Replaces the whole option list rather than appending to it. Each string becomes one
        /// OptionData in the same order, so "Low","High" yields two options with Low at index 0. An
        /// empty input leaves the dropdown with no options.
        /// </summary>
        private void SetOptions(List<string> optionStrs)
        {
            if (dropdown != null)
            {
                List<UnityEngine.UI.Dropdown.OptionData> options = new List<UnityEngine.UI.Dropdown.OptionData>();
                for (int i = 0; i < optionStrs.Count; i++)
                {
                    UnityEngine.UI.Dropdown.OptionData data = new UnityEngine.UI.Dropdown.OptionData(optionStrs[i]);
                    options.Add(data);
                }

                dropdown.options = options;
            }
        }

        private void SetTextColor(UnityEngine.Color color)
        {
            if(WidgetGameObject != null)
            {
                // Label is the child holding the caption of the current selection; it must exist
                // and carry a Text component.
                WidgetGameObject.transform.Find("Label").GetComponent<UnityEngine.UI.Text>().color = color;
            }
        }

        private void SetBackgroundColor(UnityEngine.Color color)
        {
            if(WidgetGameObject != null)
            {
                WidgetGameObject.GetComponent<UnityEngine.UI.Image>().color = color;
            }
        }

        private void SetArrowColor(UnityEngine.Color color)
        {
            if(WidgetGameObject != null)
            {
                // The Arrow child must exist and carry an Image component.
                WidgetGameObject.transform.Find("Arrow").GetComponent<UnityEngine.UI.Image>().color = color;
            }
        }

        private void SetItemTextColor(UnityEngine.Color color)
        {
            if(WidgetGameObject != null)
            {
                // This path and the next two point inside Template, the prototype row, so the
                // change styles rows built from it afterwards.
                WidgetGameObject.transform.Find("Template/Viewport/Content/Item/Item Label").GetComponent<UnityEngine.UI.Text>().color = color;
            }
        }

        private void SetItemBackgroundColor(UnityEngine.Color color)
        {
            if (WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Template/Viewport/Content/Item/Item Background").GetComponent<UnityEngine.UI.Image>().color = color;
            }
        }

        private void SetItemCheckmarkColor(UnityEngine.Color color)
        {
            if(WidgetGameObject != null)
            {
                WidgetGameObject.transform.Find("Template/Viewport/Content/Item/Item Checkmark").GetComponent<UnityEngine.UI.Image>().color = color;
            }
        }

        public override void HandleAttribute(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
        {
            // Codes below 0x80 are common to every widget and handled by the base; only 0x80 and
            // above are read as dropdown functions.
            if(attributeInfoParamValue.invokeFunction < 0x80)
            {
                HandleCommonFunction(attributeInfoParamValue);
                return;
            }

            BRIRERELWidgetDropdownFunction type = (BRIRERELWidgetDropdownFunction)attributeInfoParamValue.invokeFunction;
            switch (type)
            {
                case BRIRERELWidgetDropdownFunction.SetOptions:
                    {
                        // SetOptions has no count check: every parameter is read as a string
                        // option in order, and zero parameters clears the list.
                        int count = attributeInfoParamValue.attributeParams.Count;
                        List<string> options = new List<string>();
                        for(int i = 0; i < count; i++)
                        {
                            string option = ParseWidgetParamTypeString(attributeInfoParamValue.attributeParams[i]);
                            options.Add(option);
                        }

                        SetOptions(options);
                    }
                    break;
                case BRIRERELWidgetDropdownFunction.SetTextColor:
                    {
                        // The color cases act only on exactly four parameters, read as R, G, B, A
                        // in 0-255 and divided by 255. For example, A=51 gives alpha 0.2; any
                        // other count is ignored.
                        if (attributeInfoParamValue.attributeParams.Count == 4)
                        {
                            int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                            int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                            int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                            Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                            SetTextColor(color);
                        }
                    }
                    break;
                case BRIRERELWidgetDropdownFunction.SetBackgroundColor:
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
                case BRIRERELWidgetDropdownFunction.SetArrowColor:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 4)
                        {
                            int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                            int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                            int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                            Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                            SetArrowColor(color);
                        }
                    }
                    break;
                case BRIRERELWidgetDropdownFunction.SetItemTextColor:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 4)
                        {
                            int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                            int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                            int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                            Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                            SetItemTextColor(color);
                        }
                    }
                    break;
                case BRIRERELWidgetDropdownFunction.SetItemBackgroundColor:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 4)
                        {
                            int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                            int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                            int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                            Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                            SetItemBackgroundColor(color);
                        }
                    }
                    break;
                case BRIRERELWidgetDropdownFunction.SetItemCheckmarkColor:
                    {
                        if (attributeInfoParamValue.attributeParams.Count == 4)
                        {
                            int R = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                            int G = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                            int B = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                            int A = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                            Color color = new Color(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
                            SetItemCheckmarkColor(color);
                        }
                    }
                    break;
                // Unknown dropdown function codes are ignored.
                default:
                    break;
            }
        }

        public override void BindListener()
        {
            // Must run after the widget object exists and holds a Dropdown component; filling the
            // dropdown field here is also what lets SetOptions take effect.
            dropdown = WidgetGameObject.GetComponent<UnityEngine.UI.Dropdown>();
            dropdown.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(int value)
        {
            // The new selection index is sent as a single parameter with type tag 1 and the index
            // as decimal text; for example, choosing the third option sends "2".
            BRIRERELCustomUIFunctionEventInfoParamValue eventInfoParamValue = getBRIRERELCustomUIFunctionEventInfoParamValue();
            eventInfoParamValue.eventType = 0;
            // The payload's parameter list is replaced with a new one, so only the index parameter
            // is sent.
            eventInfoParamValue.attributeParams = new List<BRIRERELCustomUIParamStruct>();
            eventInfoParamValue.attributeParams.Add(new BRIRERELCustomUIParamStruct(1, value.ToString()));
            EventMachine.SendEvent(LABCustomUIEvent.FunctionEvent, eventInfoParamValue);
        }
    }
}
