/*
 * Pages a horizontal carousel by swipe. Children of "Contents" are pages and children of "Dots"
 * are their markers, both read once in Awake. A press completes any running tween and records the
 * pointer and content X, a drag moves the content with the pointer, and release tweens one screen
 * width to a neighbour page or back to the recorded X. Dot colours change only when a page tween
 * completes.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class CarouselsUI : MonoBehaviour,IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    List<GameObject> textObjs = new List<GameObject>();
    List<GameObject> dotObjs = new List<GameObject>();
    Transform root;
    float startDragPosX = 0f;
    float startTranPosX = 0f;
    /// <summary>
    /// Shown page, 0 to textObjs.Count-1; it also indexes dotObjs, so Dots needs a child per page.
    /// </summary>
    int currentIndex = 0;
    Vector2 DeltaPos;
    Color dotNormalColor = new Color(204f / 255f, 204f / 255f, 204f / 255f, (170f / 255f));
    Color dotHiglihtColor = new Color(1, 1, 1, 1);
    void Awake()
    {
        root = transform.Find("Contents");
        for (int i = 0; i < root.childCount; i++)
        {
            textObjs.Add(root.GetChild(i).gameObject);
        }
        var dotsRoot = transform.Find("Dots");
        for (int i = 0; i < dotsRoot.childCount; i++)
        {
            dotObjs.Add(dotsRoot.GetChild(i).gameObject);
        }
        DeltaPos = new Vector3(Screen.width, 0f, 0f);
    }

    bool isDown = false;


    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isDown)
        {
            isDown = true;
            // Completing the tween, rather than only killing it, runs its dot update and leaves
            // the content at its end, so the start X recorded next is a page position.
            root.transform.DOKill(true);
            startDragPosX = eventData.position.x;
            startTranPosX = root.transform.position.x;
        }

    }

    public void OnDrag(PointerEventData eventData)
    {

        if (isDown)
        {
            root.Translate(eventData.delta.x, 0, 0);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isDown)
        {
            isDown = false;
            float dis = eventData.position.x - startDragPosX;

            // A swipe must exceed a fifth of the screen width, e.g. 216 pixels on a 1080-wide
            // screen.
            if (Mathf.Abs(dis) > Screen.width / 5f)
            {
                if (dis > 0)
                {
                    if (currentIndex >= 1)
                    {
                        currentIndex -= 1;
                        // Time left scales with the distance not yet dragged: on a 1080-wide
                        // screen, a 540-pixel drag gives 0.5*(1-0.5)=0.25 s.
                        float tweenTime = 0.5f * (1 - dis / DeltaPos.x);
                        root.transform.DOMoveX(startTranPosX + DeltaPos.x, tweenTime).OnComplete(() =>
                        {
                            dotObjs[currentIndex + 1].GetComponent<Image>().color = dotNormalColor;
                            dotObjs[currentIndex].GetComponent<Image>().color = dotHiglihtColor;
                        });
                    }
                    else
                    {
                        root.transform.DOMoveX(startTranPosX, 0.3f).OnComplete(() =>
                        {
                        });
                    }
                }
                else
                {
                    if (currentIndex <= textObjs.Count - 2)
                    {
                        currentIndex += 1;
                        float tweenTime = 0.5f * (1 + dis / DeltaPos.x);
                        root.transform.DOMoveX(startTranPosX - DeltaPos.x, tweenTime).OnComplete(() =>
                        {
                            // currentIndex is read at completion; a new press completes this tween
                            // before any new swipe, so currentIndex-1 is still the page just left.
                            dotObjs[currentIndex - 1].GetComponent<Image>().color = dotNormalColor;
                            dotObjs[currentIndex].GetComponent<Image>().color = dotHiglihtColor;
                        });

                    }
                    else
                    {
                        root.transform.DOMoveX(startTranPosX, 0.3f).OnComplete(() =>
                        {
                        });
                    }
                }
            }
            else
            {

                root.transform.DOMoveX(startTranPosX, 0.3f).OnComplete(() =>
                {
                });
            }

        }
    }
}
