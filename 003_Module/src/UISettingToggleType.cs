/*
 * Styles a toggle's label and image: white text and the active sprite when on, the (96,114,128)
 * text colour and the normal sprite when off.
 */
using System.Timers;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class UISettingToggleType : MonoBehaviour
{
    public Text mText;
    public Image mImage;
    [SerializeField]
    private Sprite mActiveImg;
    [SerializeField]
    private Sprite mNormalImg;

    public void Awake()
    {
        Toggle tToggle = transform.GetComponent<Toggle>();
        // Without a Toggle, Awake leaves the text and sprite as set in the scene.
        if (tToggle != null)
        {
            if(tToggle.isOn)
            {
                mText.color = new Color(1, 1, 1);
                mImage.sprite = mActiveImg;
            }
            else
            {
                mText.color = new Color(96 / 255f, 114 / 255f, 128 / 255f);
                mImage.sprite = mNormalImg;
            }
        }
    }

    /// <summary>
    /// Takes effect only when wired to a toggle's value-changed event.
    /// </summary>
    public void OnValueChange(bool value)
    {
        if (value) 
        {
            mText.color = new Color(1, 1, 1);
            mImage.sprite = mActiveImg;
        } 
        else 
        {
            mText.color = new Color(96 / 255f, 114 / 255f, 128 / 255f);
            mImage.sprite = mNormalImg;
        }
    }
}
