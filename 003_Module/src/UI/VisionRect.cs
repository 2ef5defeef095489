/*
 * A single tracked detection box that animates toward its target and hides itself half a second
 * after its last update. SetPose converts normalized coordinates to UI units, restarts the
 * animation coroutine and refills a 0.5 s clock. The coroutine eases position and size toward the
 * target each frame until the clock runs out, then deactivates the object. Deactivation resets mID
 * to -1, which VisionDetection treats as a free rect. A click sends the box centre back in
 * normalized form together with its draw type.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class VisionRect : MonoBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// -1 marks the rect as free for the pooling code in VisionDetection.
        /// </summary>
        public int mID = -1;

        private Vector2 mFPVSize;
        private RectTransform mRect;
        private Vector2 mTarPos;
        private Vector2 mTarScale;
        private VisionDrawType mDrawType;
        private VisionDrawType mOldDrawType;
        /// <summary>
        /// Set on enable so that the first pose after activation rebuilds the child graphics.
        /// </summary>
        private bool mIsReset;

        /// <summary>
        /// Countdown shared by SetPose and ShowRect; every SetPose refills it, which keeps the box
        /// alive while detections keep arriving.
        /// </summary>
        private float _Clock;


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

        private void OnEnable()
        {
            mIsReset = true;
        }
        private void OnDisable()
        {
            StopAllCoroutines();

            mID = -1;
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            Vector2 pos;
            // Reverses SetPose's scaling: a target of (0,0) gives (0.5,0.5). Y is not negated
            // back, so it stays in UI orientation.
            pos.x = (mTarPos.x / mFPVSize.x) + 0.5f;
            pos.y = (mTarPos.y / mFPVSize.y) + 0.5f;
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Pointrect, pos, (int)mDrawType);
        }

        public void SetPose(Vector2 pos, Vector2 scale, VisionDrawType type, Vector2 fpvSize)
        {
            if (pos.x == -1 && pos.y == -1)//避免读取的过程中按下下载相册试画视频流改变数据源
            {
                return;
            }
            mTarPos.x = pos.x * fpvSize.x;
            mTarPos.y = pos.y * fpvSize.y;
            mTarScale.x = scale.x * fpvSize.x;
            mTarScale.y = scale.y * fpvSize.y;
            mDrawType = type;
            mFPVSize = fpvSize;
            // Coroutines cannot run on an inactive object, so an inactive rect only stores its
            // target.
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                // Child graphics are switched only on the first pose after enable or when the draw
                // type changes.
                StartCoroutine(ShowRect(mIsReset || (mOldDrawType != type)));
            }
            mIsReset = false;
            mOldDrawType = mDrawType;
            _Clock = 0.5f;
        }

        IEnumerator ShowRect(bool isReset)
        {
            if (isReset)
            {
                transform.Find("Nvalid").gameObject.SetActive(mDrawType == VisionDrawType.None);
                transform.Find("HeadAndShoulderStandy").gameObject.SetActive(mDrawType == VisionDrawType.HeadAndShoulder);
                transform.Find("Aimbot_1").gameObject.SetActive(mDrawType == VisionDrawType.Aimbot_1);
                transform.Find("Aimbot_2").gameObject.SetActive(mDrawType == VisionDrawType.Aimbot_2);
                transform.Find("Follow_1").gameObject.SetActive(mDrawType == VisionDrawType.Follow_1);
                transform.Find("Follow_2").gameObject.SetActive(mDrawType == VisionDrawType.Follow_2);
            }
            if (mDrawType == VisionDrawType.Follow_2)
            {
                // Follow_2 raises the target by a quarter of its height and makes it square from
                // its width. Example: 100 wide and 200 high moves up by 50 and becomes 100x100.
                // SetPose recomputes the target each time, so this does not compound.
                mTarPos.y += mTarScale.y * 0.25f;
                mTarScale.y = mTarScale.x;
            }
            while (_Clock >= 0)
            {
                _Clock -= Time.deltaTime;
                // A factor of deltaTime*20 closes about a third of the remaining gap per frame at
                // 60 fps.
                RectTran.anchoredPosition = Vector2.Lerp(RectTran.anchoredPosition, mTarPos, Time.deltaTime * 20);
                RectTran.sizeDelta = Vector2.Lerp(RectTran.sizeDelta, mTarScale, Time.deltaTime * 20);
                yield return null;
            }
            // Reached only when no SetPose refills the clock within 0.5 s.
            gameObject.SetActive(false);
        }
    }
}
