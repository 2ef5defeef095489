/*
 * Eases a frame rectangle toward a position and size given as fractions of the FPV view, then
 * hides the rectangle after about half a second. SetPose stores the scaled targets and restarts
 * ShowRect. ShowRect moves the RectTransform once per frame and deactivates the object when it
 * ends, and OnDisable stops any coroutine left running.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    public class MarkerRect : MonoBehaviour
    {
        private RectTransform mRect;
        private RectTransform RectTran
        {
            get
            {
                if (mRect == null)
                {
                    mRect = GetComponent<RectTransform>();
                }
                return mRect;
            }
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// 根据相对与二维码的位置比设置显示二维码的框的位置和大小
        /// </summary>
        private Vector2 mTarPos;
        private Vector2 mTarScale;
        public void SetPose(Vector2 pos,Vector2 scale,Vector2 FPVSize)
        {
            // The exact value (-1,-1) is ignored, so the previous target stays in effect.
            if (pos == -Vector2.one)
            {
                return;
            }
            // For example, pos (0.25,-0.1) with FPVSize (1280,720) gives a target anchored
            // position of (320,-72).
            mTarPos.x = pos.x * FPVSize.x;
            mTarPos.y = pos.y * FPVSize.y;

            mTarScale.x = scale.x * FPVSize.x;
            mTarScale.y = scale.y * FPVSize.y;

            // If the object is inactive, the target is kept but nothing moves until a later call
            // arrives while it is active.
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(ShowRect());
            }
        }

        IEnumerator ShowRect()
        {
            float clock = 0.5f;
            // The loop runs until 0.5 s of frame time has passed, so with at 60 fps it lasts about
            // 31 frames.
            while (clock >= 0)
            {
                clock -= Time.deltaTime;
                RectTran.anchoredPosition = Vector2.Lerp(RectTran.anchoredPosition, mTarPos, Time.deltaTime * 20);
                RectTran.sizeDelta = Vector2.Lerp(RectTran.sizeDelta, mTarScale, Time.deltaTime * 20);
                yield return null;
            }
            gameObject.SetActive(false);
        }
    }
}
