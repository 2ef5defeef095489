/*
 * Draws vision detection boxes from Drawrect events and keeps a stable ID for each tracked box
 * across frames. Each event's rects are matched against the previous event's by overlap: a match
 * inherits that ID, and anything else takes the next counter value. A pool of VisionRect clones of
 * the "Rect" child grows to the detection count. Rects whose ID has vanished are hidden, which
 * resets their ID to -1. Each detection is drawn by the rect holding its ID, or else by the first
 * free rect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class VisionDetection : MonoBehaviour
    {
        /// <summary>
        /// The pool only grows; rects are hidden and reused but never destroyed.
        /// </summary>
        private List<VisionRect> mRects = new List<VisionRect>();
        /// <summary>
        /// The previous event's detections with their assigned IDs, matched against on the next
        /// event.
        /// </summary>
        private List<TRect> mDetectionRects = new List<TRect>();
        private RectTransform mRectTransform;
        private VisionRect mRectSource;
        /// <summary>
        /// The setting node is fetched on the first read of IsFullDisplay and then cached.
        /// </summary>
        private Base.TOOL.IDataNode mIsFullDisplayData = null;

        private bool IsFullDisplay
        {
            get
            {
                if(mIsFullDisplayData == null)
                {
                    mIsFullDisplayData = COMMON.SettingManager.GetSettingData("Display","FPVFullDisplay");
                }

                return mIsFullDisplayData.GetValue<bool>();
            }

        }

        /// <summary>
        /// Pairs a raw detection with its tracking ID.
        /// </summary>
        struct TRect
        {
            public int mID;
            public BRIREREL.BRIRERELVisionRect mRect;

            public TRect(int id, BRIREREL.BRIRERELVisionRect rect)
            {
                mID = id;
                mRect = rect;
            }
        }

        /// <summary>
        /// The next new ID, starting at 0 and incremented without reset for every unmatched
        /// detection.
        /// </summary>
        private int mCounter;

        private void Awake()
        {
            mRectTransform = GetComponent<RectTransform>();
            // A child named "Rect" with a VisionRect is required; clones are parented beside it.
            mRectSource = transform.Find("Rect").GetComponent<VisionRect>();
           
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_UIView_Drawrect, OnDrawrect);
        }
        private void OnDestroy()
        {
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_UIView_Drawrect, OnDrawrect);
        }

        private void OnEnable()
        {
            // Hiding every pooled rect also clears each one's mID to -1 through
            // VisionRect.OnDisable.
            for (int i = 0; i < mRects.Count; i++)
            {
                mRects[i].gameObject.SetActive(false);
            }
        }
        #region EventListener
        private void OnDrawrect(params object[] args)
        {
            // args[0] must be a List of BRIRERELVisionRect; each entry inherits the ID of an
            // overlapping box from the previous frame or gets a new one.
            mDetectionRects = OnSortRect((List<BRIREREL.BRIRERELVisionRect>)args[0], mDetectionRects);

            //调整矩形数量
            int addSum = mDetectionRects.Count - mRects.Count;
            // Example: 3 detections and 1 pooled rect add 2 clones; with fewer detections than
            // rects, nothing is added.
            if (addSum > 0)
            {
                for (int i = 0; i < addSum; i++)
                {
                    mRects.Add(Instantiate(mRectSource, mRectSource.transform.parent));
                }
            }

            //隐藏已不存在的矩形
            foreach (VisionRect rect in mRects)
            {
                // Only active rects are checked, because a hidden rect already had its mID cleared
                // on disable.
                if (rect.gameObject.activeSelf)
                {
                    bool isOld = false;
                    foreach (TRect trect in mDetectionRects)
                    {
                        if (trect.mID == rect.mID)
                        {
                            isOld = true;
                            break;
                        }
                    }
                    if(!isOld)
                    {
                        // Deactivation runs VisionRect.OnDisable, which sets mID to -1, so this
                        // rect can be claimed in the drawing loop below.
                        rect.gameObject.SetActive(false);
                    }
                }
            }

            //开始绘制
            foreach (TRect trect in mDetectionRects)
            {
                VisionRect drawRect = null;
                foreach (VisionRect rect in mRects)
                {
                    if (trect.mID == rect.mID)
                    {
                        drawRect = rect;
                        break;
                    }
                }
                // No rect carries this ID yet, so the first rect with mID -1 is claimed;
                // activating it runs OnEnable, which makes the next pose rebuild its child
                // graphics.
                if (drawRect == null)
                {
                    foreach (VisionRect rect in mRects)
                    {
                        if (rect.mID == -1)
                        {
                            rect.gameObject.SetActive(true);
                            rect.mID = trect.mID;
                            drawRect = rect;
                            break;
                        }
                    }
                }
                // Coordinates are shifted so that 0.5 becomes the centre, and Y is negated;
                // example: X=0.75, Y=0.25 gives (0.25, 0.25) before FPV scaling. Info is cast to
                // the draw type.
                drawRect.SetPose(
                    new Vector2(trect.mRect.X - 0.5f, -(trect.mRect.Y - 0.5f)),
                    new Vector2(trect.mRect.Width, trect.mRect.Height),
                    (VisionDrawType)trect.mRect.Info,
                    COMMON.Common.GetFPVSize(IsFullDisplay));
            }
        }
        #endregion
        #region Function
        /// <summary>
        /// Matching is first-come: each new rect takes the ID of the first old rect it overlaps,
        /// and a new ID otherwise.
        /// </summary>
        List<TRect> OnSortRect(List<BRIREREL.BRIRERELVisionRect> detectionRects, List<TRect> oldDetectionRects)
        {
            List<TRect> newRects = new List<TRect>();
            foreach (BRIREREL.BRIRERELVisionRect data in detectionRects)
            {
                int markID = -1;
                foreach (TRect markRect in oldDetectionRects)
                {
                    if (IsOverlap(markRect.mRect, data))
                    {
                        markID = markRect.mID;
                        break;
                    }
                }
                if (markID == -1)
                {
                    markID = mCounter;
                    mCounter++;
                }
                newRects.Add(new TRect(markID, data));
            }
            return newRects;
        }

        /// <summary>
        /// X and Y are centres, and the extents are half the width and height. The result is the
        /// overlap area when positive, or else a non-positive value. Example: A at (0,0) sized 2x2
        /// and B at (1,1) sized 2x2 overlap from (0,0) to (1,1), which gives 1.
        /// </summary>
        float IntersectionRegionArea(BRIREREL.BRIRERELVisionRect rectA, BRIREREL.BRIRERELVisionRect rectB)
        {
            Vector2 start;
            start.x = Mathf.Max(rectA.X - rectA.Width * 0.5f, rectB.X - rectB.Width * 0.5f);
            start.y = Mathf.Max(rectA.Y - rectA.Height * 0.5f, rectB.Y - rectB.Height * 0.5f);

            Vector2 end;
            end.x = Mathf.Min(rectA.X + rectA.Width * 0.5f, rectB.X + rectB.Width * 0.5f);
            end.y = Mathf.Min(rectA.Y + rectA.Height * 0.5f, rectB.Y + rectB.Height * 0.5f);
            if (start.x < end.x && start.y < end.y)
            {
                return (end.x - start.x) * (end.y - start.y);
            }
            return -Mathf.Abs((end.x - start.x) * (end.y - start.y));
        }

        bool IsOverlap(BRIREREL.BRIRERELVisionRect rectA, BRIREREL.BRIRERELVisionRect rectB)
        {
            // Two zero-height rects always count as overlapping, whatever their positions.
            if (rectA.Height == 0 && rectB.Height == 0)
            {
                return true;
            }

            float inter = IntersectionRegionArea(rectA, rectB);
            if (inter <= 0)
            {
                return false;
            }
            // outer is the sum of both areas, so the test is inter > union - inter, meaning
            // intersection over union above 0.5. Example: two 2x2 rects with an overlap of 1 give
            // 1 > 6, which is false.
            float outer = rectA.Width * rectA.Height + rectB.Width * rectB.Height;
            if (inter > outer - inter * 2)
            {
                return true;
            }
            return false;
        }
        #endregion Function
    }
}
