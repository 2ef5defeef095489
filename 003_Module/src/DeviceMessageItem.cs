/*
 * Fills a message row's icon, background tint, title and body, then resizes the row to the body's
 * height at the end of the frame.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;

public class DeviceMessageItem : MonoBehaviour 
{
    private Image mBg;
    private Image mIcon;
    private Text mTitle;
    private Text mContent;

    void Awake()
   {
        mBg = transform.GetComponent<Image>();
        mIcon = transform.Find("icon").GetComponent<Image>();
        mTitle = transform.Find("title").GetComponent<Text>();
        mContent = transform.Find("info").GetComponent<Text>();
   }

    public void SetInfo(int pType, string pTitle, string pContent)
    {
        // Returns early while any reference gathered in Awake is null.
        if (mBg == null || mIcon == null || mTitle == null || mContent == null)
            return;
        // Types 3 and 2 choose the icon and tint; any other type keeps the row's current ones.
        if (pType == 3) 
        {
            mIcon.sprite = Resources.Load<Sprite>("UI/Popup_Error");
            mBg.color = new Color(135f / 255f, 25f / 255f, 34f / 255f, 134f / 255f);
        } 
        else if(pType == 2)
        {
            mIcon.sprite = Resources.Load<Sprite>("UIs/MediaUIs/Attention");
            mBg.color = new Color(134f / 255f, 135f / 255f, 25f / 255f, 134f / 255f);
        }
        mTitle.text = pTitle;
        mContent.text = pContent;
        StartCoroutine(SetUISize());
    }

    IEnumerator SetUISize()
    {
        yield return new WaitForEndOfFrame();
        Vector2 tSizeDelta = mContent.GetComponent<RectTransform>().sizeDelta;
        // Width is fixed at 540 and height is the body height plus 74, so a body of 100 gives 174.
        transform.GetComponent<RectTransform>().sizeDelta = new Vector2(540, tSizeDelta.y + 74);
    }
}
