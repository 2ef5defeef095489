/*
 * Draws two markers from normalized robot data: a tracking box and a laser point. Start looks up
 * both child RectTransforms and subscribes one handler per event. OnDestroy removes the same two
 * registrations that Start added.
 */
using Base.TOOL;
using COMMON;
using UnityEngine;

namespace UI
{
    public class AssistedAim : MonoBehaviour
    {
        //瞄准框
        private RectTransform mTargetRect;

        //射击点
        private RectTransform mRedPointRect;

        // Use this for initialization
        void Start()
        {

            mTargetRect = transform.Find("TargetRect").GetComponent<RectTransform>();
            mRedPointRect = transform.Find("Redpoint").GetComponent<RectTransform>();
            EventMachine.Register(CommonEventID.Event_RobotTrackingRect, OnUpdateRect);
            EventMachine.Register(CommonEventID.Event_RobotLaserPosition, OnUpdateRedPoint);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_RobotTrackingRect, OnUpdateRect);
            EventMachine.Unregister(CommonEventID.Event_RobotLaserPosition, OnUpdateRedPoint);
        }

        /// <summary>
        /// 更新瞄准框
        /// </summary>
        /// <param name="args"></param>
        void OnUpdateRect(params object[] args)
        {
            // An event with no arguments means there is no target box, so the box is hidden and
            // keeps its last position and size.
            if (args.Length == 0)
            {
                mTargetRect.gameObject.SetActive(false);
                return;
            }

            Rect rect = (Rect)args[0];

            // args[0] is read as a Rect in screen fractions: x and width scale by Screen.width, y
            // and height by Screen.height. For example, x 0.5 on a 1920-wide screen gives 960.
            // Unlike the laser point, y is not flipped here.
            Vector2 pos = new Vector2(rect.x * Screen.width, rect.y * Screen.height);
            Vector2 size = new Vector2(rect.width * Screen.width, rect.height * Screen.height);

            mTargetRect.gameObject.SetActive(true);
            mTargetRect.anchoredPosition = pos;
            mTargetRect.sizeDelta = size;

        }

        /// <summary>
        /// 更新射击点
        /// </summary>
        /// <param name="args"></param>
        void OnUpdateRedPoint(params object[] args)
        {
            Vector2 pos = (Vector2)args[0];
            // (-1, -1) means no laser position and hides the point; the conversion below still
            // runs on it.
            mRedPointRect.gameObject.SetActive(pos == -Vector2.one ? false : true);
            pos.x *= Screen.width;
            // y is flipped so that 0 maps to the top. For example, (0.25, 0.2) on 1920x1080 gives
            // (480, 864).
            pos.y = (1 - pos.y) * Screen.height;
            mRedPointRect.anchoredPosition = pos;
        }
    }
}
