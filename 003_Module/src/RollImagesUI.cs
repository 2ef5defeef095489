/*
 * Pages a horizontal image strip by swipe. Children of "Contents" are images and children of
 * "Dots" are their markers, read once in Awake. A press completes any running tween and records
 * the pointer and content X, a drag moves the content with the pointer, and release tweens one
 * step to a neighbour or back to the recorded X, recolouring the dots when a step completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class RollImagesUI : MonoBehaviour,IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    List<GameObject> imageObjs = new List<GameObject>();
    List<GameObject> dotObjs = new List<GameObject>();
    Transform root;
    float startDragPosX=0f;
    float startTranPosX = 0f;
    /// <summary>
    /// Shown image, 0 to imageObjs.Count-1; it also indexes dotObjs, so Dots needs a child per
    /// image.
    /// </summary>
    int currentIndex = 0;
    Vector2 DeltaPos;
    Color dotNormalColor = new Color(204f / 255f, 204f / 255f, 204f / 255f, (170f/255f));
    Color dotHiglihtColor = new Color(1, 1, 1, 1);
    void Awake()
    {
        root = transform.Find("Contents");
        for (int i = 0; i < root.childCount; i++)
        {
            imageObjs.Add(root.GetChild(i).gameObject);
        }
        var dotsRoot = transform.Find("Dots");
        for (int i = 0; i < dotsRoot.childCount; i++)
        {
            dotObjs.Add(dotsRoot.GetChild(i).gameObject);
        }
        // The step scales 850 pixels at 1920 width to the screen: on a 1080-wide screen,
        // 850*1080/1920 = 478.125.
        DeltaPos = new Vector3(850*Screen.width/1920f, 0f, 0f);
    }

    void Start()
    {
    }
    bool isDown = false;
    

    public void OnPointerDown(PointerEventData eventData)
    {
            if (!isDown)
            {
                isDown = true;
                // Completing the tween runs its dot update and settles the content, so the
                // recorded start X is a page position.
                root.transform.DOKill(true);
                startDragPosX = eventData.position.x;
                startTranPosX = root.transform.position.x;
            }

    }

    public void OnDrag(PointerEventData eventData)
    {

        if (isDown)
        {
            root.Translate(eventData.delta.x,0,0);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isDown)
        {
            isDown = false;
            float dis = eventData.position.x - startDragPosX;

            // The threshold is a fixed 20 pixels at any screen size, so short flicks change page.
            if (Mathf.Abs(dis) > 20f)
            {
                if (dis > 0)
                {
                    if (currentIndex >= 1)
                    {
                        currentIndex -= 1;
                        // With an 850-pixel step, a 425-pixel drag leaves 0.5*(1-0.5)=0.25 s of
                        // tween.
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
                    if (currentIndex <= imageObjs.Count - 2)
                    {
                        currentIndex += 1;
                        float tweenTime = 0.5f * (1 + dis / DeltaPos.x);
                        root.transform.DOMoveX(startTranPosX - DeltaPos.x, tweenTime).OnComplete(() =>
                        {
                            // The index is read at completion; the next press completes this tween
                            // first, so currentIndex-1 is the image just left.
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
