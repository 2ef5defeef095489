/*
 * Drives one pooled overlay rectangle: it eases toward a target position and size, shows a marker
 * ID and a distance, and then hides itself. SetPose scales fractions of the FPV view into pixels
 * and restarts the half-second ShowRect coroutine, which deactivates the object when it ends. A
 * caller must activate the object again before the next SetPose, or the new target is stored but
 * not animated.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

namespace UI
{
    public class MarkerDebugRect : MonoBehaviour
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
        public void SetPose(Vector2 pos, Vector2 scale, Vector2 FPVSize)
        {
            // A position of exactly (-1,-1) leaves the stored target and any running animation
            // unchanged.
            if (pos == -Vector2.one)
            {
                return;
            }
            mTarPos.x = pos.x * FPVSize.x;
            mTarPos.y = pos.y * FPVSize.y;

            mTarScale.x = scale.x * FPVSize.x;
            mTarScale.y = scale.y * FPVSize.y;

            // StartCoroutine needs an active object, so an inactive one only keeps the new target.
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(ShowRect());
            }
        }
        public void SetInfo(int markerID, int distance)
        {
            // Both children are looked up by path on every call; a missing child throws a
            // NullReferenceException.
            transform.Find("Rect/IDText").GetComponent<Text>().text = markerID.ToString();
            transform.Find("TargetText").GetComponent<Text>().text = distance.ToString() + " cm";
        }

        IEnumerator ShowRect()
        {
            float clock = 0.5f;
            while (clock >= 0)
            {
                clock -= Time.deltaTime;
                // With t = deltaTime*20, each frame closes that share of the remaining gap: at 60
                // fps about a third. Once deltaTime reaches 0.05, Lerp clamps t to 1 and jumps to
                // the target.
                RectTran.anchoredPosition = Vector2.Lerp(RectTran.anchoredPosition, mTarPos, Time.deltaTime * 20);
                RectTran.sizeDelta = Vector2.Lerp(RectTran.sizeDelta, mTarScale, Time.deltaTime * 20);
                yield return null;
            }
            // Deactivating also runs OnDisable, which stops any coroutine still running.
            gameObject.SetActive(false);
        }
    }
}
