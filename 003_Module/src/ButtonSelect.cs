using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A value picker: the "Text" child shows the chosen option, and the "Last" and "Next" buttons
/// step back and forth through the options, wrapping at either end. mCurrSelect is the chosen
/// index; a caller that sets it sets the shown text with it. Select is the text shown;
/// onValueChanged tells of a choice made with the buttons.
/// </summary>
public class ButtonSelect : MonoBehaviour
{
    public List<string> mSelects = new List<string>();
    public int mCurrSelect;
    public UnityEvent onValueChanged = new UnityEvent();

    private Text mText;

    public string Select
    {
        get { return mText.text; }
    }

    private void Awake()
    {
        mText = transform.Find("Text").GetComponent<Text>();
        transform.Find("Last").GetComponent<Button>().onClick.AddListener(OnLast);
        transform.Find("Next").GetComponent<Button>().onClick.AddListener(OnNext);
    }

    public void OnLast()
    {
        Choose(mCurrSelect - 1);
    }

    public void OnNext()
    {
        Choose(mCurrSelect + 1);
    }

    private void Choose(int index)
    {
        if (mSelects.Count == 0)
            return;
        mCurrSelect = (index % mSelects.Count + mSelects.Count) % mSelects.Count;
        mText.text = mSelects[mCurrSelect];
        onValueChanged.Invoke();
    }
}
