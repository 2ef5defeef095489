/*
 * Keeps a fixed pool of debug rectangles and places them from lists of vision rectangles sent
 * through an event. Awake clones the child template "Rect" MAXNUM times, reads the FPV size once
 * from the display setting, and registers OnDrawrect; OnDestroy removes that handler. Each event
 * fills pool slots in list order, so slot i always shows list entry i.
 */
using System.Collections.Generic;
using Base.TOOL;
using UnityEngine;
using COMMON;
using BRIREREL;

namespace UI
{
    public class MarkerDebugDetection : MonoBehaviour
    {
        private RectTransform mRectTransform;
        private List<MarkerDebugRect> mRects = new List<MarkerDebugRect>();
        private int MAXNUM = 40;
        private MarkerDebugRect mRectSource;

        private IDataNode mIsFullDisplayData;
        private bool IsFullDisplay
        {
            get
            {
                // The setting node is fetched on first use and cached, so later reads only call
                // GetValue on the same node.
                if (mIsFullDisplayData == null)
                {
                    mIsFullDisplayData = SettingManager.GetSettingData(new string[] { "Display", "FPVFullDisplay" });
                }
                return mIsFullDisplayData.GetValue<bool>();
            }
        }

        private Vector2 FPVSize;
        void Awake()
        {
            mRectTransform = GetComponent<RectTransform>();
            mRectSource = transform.Find("Rect").GetComponent<MarkerDebugRect>();
            for (int i = 0; i < MAXNUM; i++)
            {
                mRects.Add(Instantiate(mRectSource, mRectSource.transform.parent));
            }
            // Read once here, so a later change of the full-display setting does not resize
            // rectangles already created by this component.
            FPVSize = Common.GetFPVSize(IsFullDisplay);
            EventMachine.Register(CommonEventID.Event_UIView_MarkerDebugrect, OnDrawrect);

        }

        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_MarkerDebugrect, OnDrawrect);

        }

        void OnDrawrect(params object[] args)
        {
            var list = (List<BRIRERELVisionRect>)args[0];
            // Entries past MAXNUM are dropped, and pool slots past the list's length are left as
            // they are.
            for (int i = 0; i < list.Count && i < MAXNUM; i++)
            {
                if (!mRects[i].gameObject.activeSelf)
                {
                    mRects[i].gameObject.SetActive(true);
                }
                // Shifts 0..1 coordinates to be centre-relative and flips Y; X=0.75, Y=0.25 gives
                // (0.25, 0.25), which SetPose then scales by FPVSize.
                mRects[i].SetPose(new Vector2(list[i].X - 0.5f, -(list[i].Y - 0.5f)), new Vector2(list[i].Width, list[i].Height), FPVSize);
                mRects[i].SetInfo(list[i].GetID(), list[i].GetDistance());
            }
        }
    }
}
