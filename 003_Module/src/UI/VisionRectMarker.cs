/*
 * A marker box whose visibility follows its Status property. Setting Detected snaps the box to its
 * stored target at full opacity, and Mirage starts a half-second fade that ends by setting Lost.
 * Lost deactivates the object, and None changes nothing visible. SetMarker stores the target and
 * distance and stops any fade, so VisionDetectionMarker calls it before setting Detected. SetPose
 * and ShowRect1 form a separate animated path, similar to VisionRect, that hides the box after
 * half a second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
    public class VisionRectMarker : MonoBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// Starts Lost, so HideAllRect skips boxes that were never shown.
        /// </summary>
        private Marker_Status mStatus = Marker_Status.Lost;
        private int mDistance;
        public int MarkerID;
        private Vector2 mFPVSize;
        private RectTransform mRect;
        private Vector2 mTarPos;
        private Vector2 mTarScale;
        private VisionDrawType mDrawType;
        private VisionDrawType mOldDrawType;
        private bool mIsReset;

        public Marker_Status Status
        {
            set{
                // The visual change happens before the new value is stored.
                switch(value){
                    case Marker_Status.Detected:
                        ShowRect();
                        break;
                    case Marker_Status.Mirage:
                        ShowMirage();
                        break;
                    case Marker_Status.Lost:
                        gameObject.SetActive(false);
                        break;
                }

                mStatus = value;
            }
            get{
                return mStatus;
            }


        }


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
            // Every activation hides the marker image; OnShowImage turns it back on.
            transform.Find("Marker/Image").gameObject.SetActive(false);
            mIsReset = true;
        }
        private void OnDisable()
        {
            StopAllCoroutines();
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            Vector2 pos;
            // mFPVSize comes from the last SetMarker or SetPose; a target at the centre maps back
            // to (0.5,0.5).
            pos.x = (mTarPos.x / mFPVSize.x) + 0.5f;
            pos.y = (mTarPos.y / mFPVSize.y) + 0.5f;
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_UIView_Pointrect, pos, (int)mDrawType);
        }

        void ShowRect()
        {
            // Snaps to the target with no easing. A CanvasGroup on this object is required.
            RectTran.anchoredPosition = mTarPos;
            RectTran.sizeDelta = mTarScale;
            // Restores opacity after an earlier Mirage fade.
            GetComponent<CanvasGroup>().alpha = 1;
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        public void SetMarker(Vector2 pos, Vector2 scale, VisionDrawType type, Vector2 fpvSize,int distance)
        {
            if (pos == -Vector2.one)//避免读取的过程中按下下载相册试画视频流改变数据源
            {
                return;
            }

            // Stopping coroutines here ends a fade in progress, so a marker detected again is not
            // set Lost when an old Mirage coroutine finishes.
            StopAllCoroutines();
            mTarPos.x = pos.x * fpvSize.x;
            mTarPos.y = pos.y * fpvSize.y;
            mTarScale.x = scale.x * fpvSize.x;
            mTarScale.y = scale.y * fpvSize.y;
            mDrawType = type;
            mFPVSize = fpvSize;
            mDistance = distance;
            transform.Find("Marker").gameObject.SetActive(true);
            // Only the target and label change here; the box moves when Status becomes Detected.
            // Example: a distance of 35 shows "35cm".
            transform.Find("Marker/Distance").GetComponent<Text>().text = mDistance.ToString() + "cm";
        }
        public void SetPose(Vector2 pos, Vector2 scale, VisionDrawType type, Vector2 fpvSize)
        {
            if (pos == -Vector2.one)//避免读取的过程中按下下载相册试画视频流改变数据源
            {
                return;
            }
            mTarPos.x = pos.x * fpvSize.x;
            mTarPos.y = pos.y * fpvSize.y;
            mTarScale.x = scale.x * fpvSize.x;
            mTarScale.y = scale.y * fpvSize.y;
            mDrawType = type;
            mFPVSize = fpvSize;
            // An inactive marker only stores the target, because the coroutine cannot start on it.
            if (gameObject.activeInHierarchy)
            {
                StopAllCoroutines();
                StartCoroutine(ShowRect1(mIsReset || (mOldDrawType != type)));
            }
            mIsReset = false;
            mOldDrawType = mDrawType;
        }
        public void SetInfo(int distance)
        {
            // Stores the distance only; the label is refreshed by SetMarker, or by ShowRect1 for
            // the Marker type.
            this.mDistance = distance;
        }
        public void ShowMirage()
        {
            StartCoroutine(Mirage());
        }

        IEnumerator Mirage()
        {
            // cd falls by 2 per second from 1, so alpha reaches 0 after about 0.5 s, roughly 30
            // frames at 60 fps.
            float cd = 1;
            while (cd >= 0)
            {
                cd -= Time.deltaTime * 2;
                GetComponent<CanvasGroup>().alpha = cd;
                yield return null;
            }
            // Going through the property deactivates the box and records Lost.
            Status = Marker_Status.Lost;
        }
        IEnumerator ShowRect1(bool isReset)
        {
            if (isReset)
            {
                transform.Find("Nvalid").gameObject.SetActive(mDrawType == VisionDrawType.None);
                transform.Find("HeadAndShoulderStandy").gameObject.SetActive(mDrawType == VisionDrawType.HeadAndShoulder);
                transform.Find("Aimbot_1").gameObject.SetActive(mDrawType == VisionDrawType.Aimbot_1);
                transform.Find("Aimbot_2").gameObject.SetActive(mDrawType == VisionDrawType.Aimbot_2);
                transform.Find("Follow_1").gameObject.SetActive(mDrawType == VisionDrawType.Follow_1);
                transform.Find("Follow_2").gameObject.SetActive(mDrawType == VisionDrawType.Follow_2);
                transform.Find("Marker").gameObject.SetActive(mDrawType == VisionDrawType.Marker);
            }
            // Follow_2 raises the target by a quarter of its height and squares it from its width,
            // as in VisionRect.
            if (mDrawType == VisionDrawType.Follow_2)
            {
                mTarPos.y += mTarScale.y * 0.25f;
                mTarScale.y = mTarScale.x;
            }
            if (mDrawType == VisionDrawType.Marker)
            {
                // Marker boxes are drawn 10% larger than the detection, for example 100x100
                // becomes 110x110.
                mTarScale *= 1.1f;
                transform.Find("Marker/Distance").GetComponent<Text>().text = mDistance.ToString() + "cm";
            }
            float clock = 0.5f;
            while (clock >= 0)
            {
                clock -= Time.deltaTime;
                RectTran.anchoredPosition = Vector2.Lerp(RectTran.anchoredPosition, mTarPos, Time.deltaTime * 20);
                RectTran.sizeDelta = Vector2.Lerp(RectTran.sizeDelta, mTarScale, Time.deltaTime * 20);
                yield return null;
            }
            // Deactivates after 0.5 s without changing mStatus, so Status keeps its previous
            // value.
            gameObject.SetActive(false);
        }
    }
}
