/*
 * Drives a UI text widget from command records. HandleAttribute reads a function code and hands
 * codes below 128 to the shared base handler. Higher codes go to private setters, but only after
 * the parameter count is checked and each parameter is parsed. Each setter looks up a child of
 * WidgetGameObject by name ("Text", "Border" or "Background") on every call and changes one
 * property of its Text or Image component, doing nothing while WidgetGameObject is null.
 * BindListener only caches the root Text component in the text field.
 */
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;

namespace Module.LAB {
public class BRIRERELWidgetText : BRIRERELWidgetBase
{
    /// <summary>
    /// Filled by BindListener from a Text component on the widget root; the setters below do not
    /// read it and go to the child named "Text" instead.
    /// </summary>
    Text text;

    public override void Create()
    {
        // The type is assigned first, so anything in base.Create() that reads widgetType already
        // sees the Text value.
        widgetType = BRIRERELWidgetType.Text;

        base.Create();
    }

    #region functions
    /// <summary>
    /// Replaces the whole string; AppendText below adds to the existing one instead.
    /// </summary>
    void SetText(string text)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Text").GetComponent<Text>().text = text;
    }

    void SetTextColor(Color color)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Text").GetComponent<Text>().color = color;
    }

    /// <summary>
    /// The value arrives as an int cast by HandleAttribute, so it is only meaningful when it
    /// matches a TextAnchor member.
    /// </summary>
    void SetTextAlign(TextAnchor textAnchor)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Text").GetComponent<Text>().alignment = textAnchor;
    }

    void SetTextSize(int size)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Text").GetComponent<Text>().fontSize = size;
    }

    void SetBorderColor(Color color)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Border").GetComponent<Image>().color = color;
    }

    void SetBackgroundColor(Color color)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Background").GetComponent<Image>().color = color;
    }

    /// <summary>
    /// Shows or hides the whole Border child rather than changing its color, so a color set earlier
    /// is kept while it is hidden.
    /// </summary>
    void SetBorderActive(bool active)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Border").gameObject.SetActive(active);
    }

    void SetBackgroundActive(bool active)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Background").gameObject.SetActive(active);
    }

    /// <summary>
    /// Concatenates onto the current string: calls with "a" and then "b" add "ab" after whatever
    /// was already shown.
    /// </summary>
    void AppendText(string text)
    {
        if (WidgetGameObject != null)
            WidgetGameObject.transform.Find("Text").GetComponent<Text>().text += text;
    }
    #endregion

    public override void HandleAttribute(BRIRERELCustomUIAttributeInfoParamValue attributeInfoParamValue)
    {
        // Codes 0 to 127 are the functions shared by all widget types and go to the base class;
        // 128 and above are read as BRIRERELWidgetTextFunction values, and one that matches no
        // case below is ignored.
        if ((int)attributeInfoParamValue.invokeFunction < 128)
        {
            HandleCommonFunction(attributeInfoParamValue);
        }
        else
        {
            switch ((BRIRERELWidgetTextFunction)attributeInfoParamValue.invokeFunction)
            {
                case BRIRERELWidgetTextFunction.SetText:
                    // Every case checks the exact parameter count first; a record with too few or
                    // too many parameters is dropped with no change and no error.
                    if (attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        string text = ParseWidgetParamTypeString(attributeInfoParamValue.attributeParams[0]);
        
                        SetText(text);
                    }

                    break;
                case BRIRERELWidgetTextFunction.SetTextColor:
                    if (attributeInfoParamValue.attributeParams.Count == 4)
                    {
                        int r = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        int g = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                        int b = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                        int a = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                        // Channels arrive as 0 to 255 integers and are scaled to Unity's 0 to 1
                        // floats: r=255, g=128, b=0, a=255 gives (1.0, about 0.502, 0.0, 1.0).
                        // Values outside that range are not clamped here.
                        SetTextColor(new Color(r / 255.0f,g / 255.0f, b / 255.0f,a / 255.0f));
                    }
                    break;
                case BRIRERELWidgetTextFunction.SetTextAlign:
                    if (attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        int alignment = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        // Unity's TextAnchor runs from 0 (UpperLeft) to 8 (LowerRight), so an
                        // alignment of 4 yields MiddleCenter.
                        SetTextAlign((TextAnchor)alignment);
                    }
                    break;
                case BRIRERELWidgetTextFunction.SetTextSize:
                    if (attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        int size = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        SetTextSize(size);
                    }
                    break;
                case BRIRERELWidgetTextFunction.SetBorderColor:
                    if (attributeInfoParamValue.attributeParams.Count == 4)
                    {
                        int r = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        int g = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                        int b = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                        int a = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                        // Same 0 to 255 scaling as the text color, applied to the Border image.
                        SetBorderColor(new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f));
                    }
                    break;
                case BRIRERELWidgetTextFunction.SetBackgroundColor:
                    if (attributeInfoParamValue.attributeParams.Count == 4)
                    {
                        int r = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[0]);
                        int g = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[1]);
                        int b = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[2]);
                        int a = ParseWidgetParamTypeInt(attributeInfoParamValue.attributeParams[3]);

                        SetBackgroundColor(new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f));
                    }
                    break;
                case BRIRERELWidgetTextFunction.SetBorderActive:
                    if (attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        // The parsed Bool only switches the Border child on or off; its color
                        // stays as it was.
                        bool active = ParseWidgetParamTypeBool(attributeInfoParamValue.attributeParams[0]);
                        SetBorderActive(active);
                    }
                    break;
                case BRIRERELWidgetTextFunction.SetBackgroundActive:
                    if (attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        bool active = ParseWidgetParamTypeBool(attributeInfoParamValue.attributeParams[0]);
                        SetBackgroundActive(active);
                    }
                    break;
                case BRIRERELWidgetTextFunction.AppendText:
                    if (attributeInfoParamValue.attributeParams.Count == 1)
                    {
                        // Unlike SetText, the parsed string is added to the current text rather
                        // than replacing it.
                        string text = ParseWidgetParamTypeString(attributeInfoParamValue.attributeParams[0]);
                        AppendText(text);
                    }
                    break;

            }
        }
    }

    public override void BindListener()
    {
        // Only caches the component; no listener is attached here, unlike the toggle widget.
        text = WidgetGameObject.GetComponent<Text>();
    }

}

}
