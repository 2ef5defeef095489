/*
 * Shows a slider's value in the Text on this object, formatted by the serialized NumType. Start
 * subscribes to value changes and also shows the current value right away.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderText : MonoBehaviour
{
    [SerializeField] private NumType type;
    [SerializeField] private Slider mSlider;

    private string mValue;

    private Text mText;

    private string Value
    {
        set
        {
            mValue = value;
            // The Text is found on the first write and cached for later writes.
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
                // Two decimals: 0.5 shows as "0.50".
                Value = value.ToString("F2");
                break;
            case NumType.INT:
                // Plain ToString does not round, so 3.7 shows as "3.7".
                Value = value.ToString();
                break;
            case NumType.PERCENT:
                // Multiplies by 100 with one decimal: 0.5 shows as 50.0 with a culture-specific
                // percent sign.
                Value = value.ToString("P1");
                break;
        }
    }

    // Use this for initialization
    void Start()
    {
        if (mSlider != null)
        {
            mSlider.onValueChanged.AddListener((float value) => { ShowNum(value); });
            // onValueChanged fires only on a change, so this call fills in the text before the
            // first move.
            ShowNum(mSlider.value);
        }
    }
}
