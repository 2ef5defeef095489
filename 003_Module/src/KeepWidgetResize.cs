/*
 * In edit and play mode, this lets a ContentSizeFitter set the height once and then pins that
 * size. OnEnable turns the fitter on with preferred vertical fit and records the current size.
 * LateUpdate watches for the height to change.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class KeepWidgetResize : MonoBehaviour
{
    private float height;
    private float width;

    private ContentSizeFitter contentSizeFitter;
    private RectTransform tableRect;

    private LayoutElement layoutElement;

    void OnEnable()
    {
        tableRect = GetComponent<RectTransform>();
        contentSizeFitter = GetComponent<ContentSizeFitter>();
        contentSizeFitter.enabled = true;
        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        height = tableRect.sizeDelta.y;
        width = tableRect.sizeDelta.x;
    }

    void LateUpdate()
    {
        // Example: with 100 recorded, the fitter grows the height to 240. The code stores 240,
        // turns the fitter off and sets the size to the original width by 240. The fitter stays
        // off until OnEnable runs again.
        if (tableRect.sizeDelta.y != height)
        {
            height = tableRect.sizeDelta.y;
            contentSizeFitter.enabled = false;
            tableRect.sizeDelta = new Vector2(width, height);
        }
    }
}
