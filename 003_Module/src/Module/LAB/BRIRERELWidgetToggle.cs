/*
 * Wraps a UI toggle widget in both directions. HandleAttribute applies command records to the
 * label, background, checkmark or on/off state. A listener attached in BindListener reports each
 * value change as a function event. Codes below 128 go to the shared base handler, and higher ones
 * are parsed by exact parameter count into the private setters. The label, background and
 * checkmark setters look up named children of WidgetGameObject on every call. SetIsOn instead uses
 * the Toggle cached by BindListener, so it has no effect until BindListener has run.
 */
using System;
using COMMON;
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;

namespace Module.LAB {
public class BRIRERELWidgetToggle : BRIRERELWidgetBase
{
    /// <summary>
    /// Set only by BindListener; SetIsOn and the change listener both depend on it.
    /// </summary>
    Toggle toggle;

    public override void Create()
    {
        widgetType = BRIRERELWidgetType.Toggle;

        base.Create();
    }

    #region functions
    void SetText(string text)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Label").GetComponent<Text>().text = text;
    }

    void SetTextColor(Color color)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Label").GetComponent<Text>().color = color;
    }

    void SetTextAlign(TextAnchor textAnchor)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Label").GetComponent<Text>().alignment = textAnchor;
    }

    void SetTextSize(int size)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Label").GetComponent<Text>().fontSize = size;
    }

    void SetBackgroundColor(Color color)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Background").GetComponent<Image>().color = color;
    }

    void SetCheckmarkColor(Color color)
    {
        // The path expects the checkmark as a child of the Background object, not of the widget
        // root.
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Background/Checkmark").GetComponent<Image>().color = color;
    }

    /// <summary>
    /// Assigning a different isOn makes Unity invoke onValueChanged, so a command arriving here
    /// also produces an OnValueChanged event back through EventMachine.
    /// </summary>
    void SetIsOn(bool ison)
    {
        if (toggle != null)
            toggle.isOn = ison;
    }

    #endregion

    public override void HandleAttribute(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
    {
        // Same split as the text widget: codes under 128 are common functions, the rest are
        // toggle-specific, and unknown ones fall through with no action.
        if ((int)attributeInfoParamValue.invokeFunction < 128)
        {
            HandleCommonFunction(attributeInfoParamValue);
        }
        else
        {
            switch ((BRIRERELWidgetToggleFunction)attributeInfoParamValue.invokeFunction)
            {
                case BRIRERELWidgetToggleFunction.SetText:
                    if (attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        string text = ParseWidgetParamTypeString(attributeInfoParamValue.attributeParams[0]);
                        SetText(text);
                    }

                    break;
                case BRIRERELWidgetToggleFunction.SetTextColor:
                    if (attributeInfoParamValue.attributeParams.Count == 4)
                    {
                        int r = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        int g = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                        int b = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                        int a = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                        // Each 0 to 255 channel is divided by 255, so 51 becomes 0.2 and 255
                        // becomes 1.0.
                        SetTextColor(new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f));
                    }

                    break;
                case BRIRERELWidgetToggleFunction.SetTextAlign:
                    if (attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        int alignment = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        // Cast straight to TextAnchor, where 0 is UpperLeft, 4 is MiddleCenter and
                        // 8 is LowerRight.
                        SetTextAlign((TextAnchor)alignment);
                    }

                    break;
                case BRIRERELWidgetToggleFunction.SetTextSize:
                    if (attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        int size = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        SetTextSize(size);
                    }

                    break;
                case BRIRERELWidgetToggleFunction.SetBackgroundColor:
                    if (attributeInfoParamValue.attributeParams.Count == 4)
                    {
                        int r = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        int g = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                        int b = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                        int a = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                        SetBackgroundColor(new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f));
                    }

                    break;
                case BRIRERELWidgetToggleFunction.SetCheckmarkColor:
                    if (attributeInfoParamValue.attributeParams.Count == 4)
                    {
                        int r = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        int g = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                        int b = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                        int a = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);
                        SetCheckmarkColor(new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f));
                    }

                    break;
                case BRIRERELWidgetToggleFunction.SetIsOn:
                    if (attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        // The single parameter is decoded as a Bool; a record with any other count
                        // leaves the toggle untouched.
                        bool ison = ParseWidgetParamTypeBool(attributeInfoParamValue.attributeParams[0]);
                        SetIsOn(ison);
                    }

                    break;
            }
        }
    }

    public override void BindListener()
    {
        toggle = WidgetGameObject.GetComponent<Toggle>();
        // Each call to BindListener adds another copy of this handler, so after two calls one
        // value change would send two events.
        toggle.onValueChanged.AddListener(OnValueChanged);
    }

    void OnValueChanged(bool value)
    {
        // The base helper supplies the event record; this method only fills in the event type and
        // the new value.
        var _value = getBRIRERELCustomUIFunctionEventInfoParamValue();
        _value.eventType = (Byte)BRIRERELWidgetToggleEventType.OnValueChanged;

        var valueParam = new BRIRERELCustomUIParamStruct();
        valueParam.type = (byte)BRIRERELWidgetParamType.Bool;
        // The value travels as text under a Bool type tag: on becomes "1" and off becomes "0".
        valueParam.value = value ? "1" : "0";

        _value.attributeParams.Add(valueParam);

        // LABCustomUIEvent.FunctionEvent is the channel through which this widget's change events
        // leave the class.
        EventMachine.SendEvent(LABCustomUIEvent.FunctionEvent, _value);
    }
}

}
