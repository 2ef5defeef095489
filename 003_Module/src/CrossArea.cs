/*
 * Logs, each frame, the overlap area of two assigned RectTransforms, treating each
 * anchoredPosition as a centre with half of sizeDelta on each side.
 */
using System.Timers;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class CrossArea : MonoBehaviour
{
    public RectTransform rect1;

    public RectTransform rect2;

    // Update is called once per frame
    void Update()
    {
        Debug.Log(IntersectionRegionArea(rect1, rect2));
    }

    //判断区域
    private float IntersectionRegionArea(RectTransform rectA, RectTransform rectB)
    {
        // Overlap box: the larger left and bottom edges and the smaller right and top edges; a box
        // spanning -50..50 against one spanning 30..130 overlaps 30..50.
        Vector2 aMin;
        aMin.x = Mathf.Max(rectA.anchoredPosition.x - rectA.sizeDelta.x * 0.5f, rectB.anchoredPosition.x - rectB.sizeDelta.x * 0.5f);
        aMin.y = Mathf.Max(rectA.anchoredPosition.y - rectA.sizeDelta.y * 0.5f, rectB.anchoredPosition.y - rectB.sizeDelta.y * 0.5f);
        Vector2 bMax;
        bMax.x = Mathf.Min(rectA.anchoredPosition.x + rectA.sizeDelta.x * 0.5f, rectB.anchoredPosition.x + rectB.sizeDelta.x * 0.5f);
        bMax.y = Mathf.Min(rectA.anchoredPosition.y + rectA.sizeDelta.y * 0.5f, rectB.anchoredPosition.y + rectB.sizeDelta.y * 0.5f);
        //判断如果宽高大于0 说明有交集（与UGUI坐标体系有关，视具体情况编写）
        if (aMin.x < bMax.x && aMin.y < bMax.y)
        {
            //这里可以返回面积，其他需求可以返回其他参数
            return (bMax.x - aMin.x) * (bMax.y - aMin.y);
        }
        else
        {
            // Without overlap the result is at or below zero, so callers can test the sign.
            return -Mathf.Abs((bMax.x - aMin.x) * (bMax.y - aMin.y));
        }
    }
}
