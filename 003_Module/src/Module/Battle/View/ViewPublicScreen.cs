/*
 * Shows a scrolling battle feed. Each EventID_PublicScreenInfo message clones the template child
 * Cell<n>, where n is the integer value of the info type, appends the clone under the templates'
 * parent, and fills in names and colors from the event arguments. Hurt-style types carry one name
 * and color; kill-style types carry a shooter and a target. When the entry count goes over
 * MaxCount, the oldest entry is lifted out of the layout, faded, moved up and destroyed, while a
 * coroutine eases the layout's top padding from 60 to 0 so the rest slide up.
 */
using System;
using System.Collections;
using COMMON;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Battle.View
{
    public class ViewPublicScreen : MonoBehaviour
    {
        /// <summary>
        /// Entry cap: the parent is trimmed when its child count exceeds 11 plus this value, since
        /// the first 11 children are not counted as entries.
        /// </summary>
        public int MaxCount = 11;

        private void Start()
        {
            EventMachine.Register(BattleEventID.EventID_PublicScreenInfo, OnPublicScreenInfo);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(BattleEventID.EventID_PublicScreenInfo, OnPublicScreenInfo);
        }

        /// <summary>
        /// 响应逻辑层发来的公屏信息
        /// </summary>
        /// <param name="args">第一个为信息类型枚举<see cref="BattlePublicScreenInfoType"/></param>
        private void OnPublicScreenInfo(params object[] args)
        {
            // args[0] must be a BattlePublicScreenInfoType; the remaining arguments depend on it,
            // and a value of the wrong type makes the casts below throw.
            BattlePublicScreenInfoType publicScreenInfoType = (BattlePublicScreenInfoType) args[0];
            GameObject modal = transform.Find($"Cell{(int) publicScreenInfoType}").gameObject;
            // Activates the container if it is hidden, so the new entry can be seen.
            if (!modal.transform.parent.gameObject.activeInHierarchy)
            {
                modal.transform.parent.gameObject.SetActive(true);
            }

            // The clone goes last among the parent's children, so the newest entry is at the
            // bottom and, with the first 11 children skipped, index 11 is the oldest.
            GameObject currScreenInfo = Instantiate(modal, modal.transform.parent);
            currScreenInfo.transform.localScale = Vector3.one;
            currScreenInfo.SetActive(true);
            switch (publicScreenInfoType)
            {
                case BattlePublicScreenInfoType.Hurt:
                case BattlePublicScreenInfoType.HurtFriendly:
                case BattlePublicScreenInfoType.HurtXX04:
                case BattlePublicScreenInfoType.HurtAirStrike:
                case BattlePublicScreenInfoType.HurtSwordsman:
                case BattlePublicScreenInfoType.Boom:
                {
                    // Hurt and Boom types: args[1] is the shooter name and args[2] its Color; the
                    // name is shortened to 10 by Common.ShortenName.
                    string shooter = (string) args[1];
                    Color shooterColor = (Color) args[2];
                    currScreenInfo.transform.Find("NameText")
                        .GetComponent<Text>().text = Common.ShortenName(shooter, 10);
                    currScreenInfo.transform.Find("NameText")
                        .GetComponent<Text>().color = shooterColor;
                    break;
                }
                case BattlePublicScreenInfoType.KillA:
                case BattlePublicScreenInfoType.KillB:
                case BattlePublicScreenInfoType.KillXX04:
                case BattlePublicScreenInfoType.KillAirStrike:
                case BattlePublicScreenInfoType.KillSwordsman:
                case BattlePublicScreenInfoType.KillTimeout:
                case BattlePublicScreenInfoType.KillNoHP:
                {
                    // Kill types: args[3] and args[4] add the target's name and color. The target
                    // goes in NameTextB and the shooter in the NameTextA nested under it.
                    string shooter = (string) args[1];
                    Color shooterColor = (Color) args[2];
                    string target = (string) args[3];
                    Color targetColor = (Color) args[4];
                    currScreenInfo.transform.Find("NameTextB")
                        .GetComponent<Text>().text = Common.ShortenName(target, 10);
                    currScreenInfo.transform.Find("NameTextB")
                        .GetComponent<Text>().color = targetColor;
                    currScreenInfo.transform.Find("NameTextB/MiddleImage/NameTextA")
                        .GetComponent<Text>().text = Common.ShortenName(shooter, 10);
                    currScreenInfo.transform.Find("NameTextB/MiddleImage/NameTextA")
                        .GetComponent<Text>().color = shooterColor;
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Example: with MaxCount 11, adding the 12th entry makes 23 children, more than 22, so
            // the entry at index 11 is removed.
            if (modal.transform.parent.childCount > 11 + MaxCount)
            {
                float time = 0.3f;
                currScreenInfo.GetComponent<CanvasGroup>().alpha = 0;
                currScreenInfo.GetComponent<CanvasGroup>().DOFade(1, time);
                GameObject topObj = modal.transform.parent.GetChild(11).gameObject;
                StartCoroutine(IScrollPublicScreen(modal.transform.parent.GetComponent<VerticalLayoutGroup>(), time));
                // Moving the entry to the grandparent takes it out of the layout at once, so it
                // can move up 60 units and fade over 0.3 s while the others close the gap. It is
                // destroyed when the fade completes; the null check covers the case where it was
                // already destroyed.
                topObj.transform.SetParent(modal.transform.parent.parent);
                topObj.transform.DOMoveY(topObj.transform.position.y + 60, time);
                topObj.GetComponent<CanvasGroup>().DOFade(0, time).OnComplete(() =>
                {
                    if (topObj != null)
                        Destroy(topObj);
                });
            }
        }

        /// <summary>
        /// Moves the top padding from 60 to 0 in step with the 0.3 s tween, one step per frame; for
        /// example, it is 30 at 0.15 s. It stops early if the layout group is destroyed, and
        /// afterwards sets the padding to exactly 0, because the loop can end short of it.
        /// </summary>
        private IEnumerator IScrollPublicScreen(VerticalLayoutGroup verticalLayoutGroup, float tweenTime)
        {
            float time = 0f;
            var rectOffset = verticalLayoutGroup.padding;
            while (time <= tweenTime && verticalLayoutGroup != null)
            {
                verticalLayoutGroup.padding = new RectOffset(rectOffset.left, rectOffset.right,
                    (int) Mathf.Lerp(60f, 0, time / tweenTime), rectOffset.bottom);
                time += Time.deltaTime;
                yield return true;
            }

            if (verticalLayoutGroup != null)
            {
                verticalLayoutGroup.padding = new RectOffset(rectOffset.left, rectOffset.right, 0,
                    rectOffset.bottom);
            }

            yield return true;
        }
    }
}
