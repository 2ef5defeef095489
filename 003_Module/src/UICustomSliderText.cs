/*
 * Mirrors a UICustomSlider's value into the Text on this GameObject, formatted by the NumType
 * serialized beside it. Start subscribes to the slider's changes and shows its current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICustomSliderText : MonoBehaviour
{
    [SerializeField] private NumType type;
    [SerializeField] private UICustomSlider mSlider;

    private string mValue;

    private Text mText;

    private string Value
    {
        set
        {
            mValue = value;
            // GetComponent runs only until a Text is cached, so every later write reuses that
            // component.
            if (mText == null)
            {
                mText = GetComponent<Text>();
            }

            mText.text = mValue;
        }
        get { return mValue; }
    }

    public void ShowNum(float value)
    {
        switch (type)
        {
            case NumType.FLOAT:
                // Fixed-point with two decimals: 1.234 shows as "1.23".
                Value = value.ToString("F2");
                break;
            case NumType.INT:
                // Default ToString keeps any fraction, so 2.5 shows as "2.5".
                Value = value.ToString();
                break;
            case NumType.PERCENT:
                // Percent format scales by 100 with one decimal: 0.25 shows as 25.0 with the
                // current culture's percent sign.
                Value = value.ToString("P1");
                break;
        }
    }

    // Use this for initialization
    void Start()
    {
        // With no slider assigned, nothing is subscribed and the text keeps its authored content.
        if (mSlider != null)
        {
            mSlider.onValueChanged.AddListener((float value) => { ShowNum(value); });
            // Shows the starting value without waiting for a change.
            ShowNum(mSlider.value);
        }
    }
}
