/*
 * Shows up to 46 numbered marker boxes from multi-point marker detections. Awake builds a fixed
 * pool with one VisionRectMarker per marker ID, each given a sprite loaded from MarkerTextures.
 * While the component is enabled, it listens to connection and gimbal attitude from the controller
 * and to draw and show-image events. A connection change switches marker detection on or off and
 * redraws with no detections. Each draw indexes boxes by detection ID, marks hits Detected, lets
 * unseen active boxes fade, and announces completion; fast gimbal motion hides every box instead.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class VisionDetectionMarker : MonoBehaviour
    {
        /// <summary>
        /// Chosen in Awake: RosBridge in the simulator, Direct otherwise.
        /// </summary>
        protected IControl mController;

        private List<VisionRectMarker> mRects = new List<VisionRectMarker>();
        private RectTransform mRectTransform;
        private VisionRectMarker mRectSource;
        private Base.TOOL.IDataNode mIsFullDisplayData = null;
        private Sprite[] markerSprites = new Sprite[50];
        /// <summary>
        /// Pool size; detections with an ID at or above this are ignored by OnDrawMarkerRect.
        /// </summary>
        private int MAXNUM = 46;

        private bool IsFullDisplay
        {
            get
            {
                if (mIsFullDisplayData == null)
                {
                    mIsFullDisplayData = SettingManager.GetSettingData("Display", "FPVFullDisplay");
                }

                return mIsFullDisplayData.GetValue<bool>();
            }

        }

        private void Awake()
        {
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.RosBridge : ConnectMode.Direct);
            
            mRectTransform = GetComponent<RectTransform>();
            mRectSource = transform.Find("Rect").GetComponent<VisionRectMarker>();
            for (int i = 0; i < MAXNUM; i++)
            {
                VisionRectMarker rect = Instantiate(mRectSource, transform);
                rect.MarkerID = i;
                // The sprite is named by index, for example MarkerTextures/7 for marker 7; a
                // missing file leaves a null sprite.
                rect.transform.Find("Marker/Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("MarkerTextures/"+i);
                mRects.Add(rect);
            }
        }


        private void OnEnable()
        {
            mController.PullValue(BRIRERELKeys.SystemConnection, OnSystemConnection);
            // These listeners and events are removed in OnDisable, so they exist only while the
            // component is enabled.
            mController.AddListener(BRIRERELKeys.SystemConnection, OnSystemConnection,this);
            mController.AddListener(BRIRERELKeys.GimbalAttitude, OnRobotGimbalAttitude, this);
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_UIView_DrawMarkerRect, OnDrawMarkerRect);
            COMMON.EventMachine.Register(VisionDetectionEvent.VDEvent_ShowImage, OnShowImage);
        }
        private void OnDisable()
        {
            mController.RemoveListener(BRIRERELKeys.SystemConnection, OnSystemConnection,this);
            mController.RemoveListener(BRIRERELKeys.GimbalAttitude, OnRobotGimbalAttitude, this);
            EventMachine.Unregister(CommonEventID.Event_UIView_DrawMarkerRect, OnDrawMarkerRect);
            EventMachine.Unregister(VisionDetectionEvent.VDEvent_ShowImage, OnShowImage);
            // Disabling also hides every box and sends the finish event with only the pool.
            HideAllRect();
        }

        private void OnSystemConnection(params object[] args)
        {
           
            // args[0] is the connection flag.
            if ((bool)args[0])
            {
                mController.SendDetectionEnable(BRIRERELDetectionType.MarkerMultiPoint, null);
            }
            else
            {
                
                mController.SendDetectionEnable(BRIRERELDetectionType.Nothing, null);
            }
            // Redrawing with an empty list drops Detected boxes to None, and those still active
            // start fading as Mirage.
            OnDrawMarkerRect(new List<BRIRERELVisionRect>());
        }

        private void OnDrawMarkerRect(params object[] args)
        {
            
            // Set by OnRobotGimbalAttitude; while true, no detections are drawn and every box is
            // set Lost.
            if (isHighSpeed)
            {
                HideAllRect();
                return;
            }
            List<BRIRERELVisionRect> detectionRects = (List<BRIRERELVisionRect>)args[0];
            // Boxes that were Detected on the last event reset to None; Mirage and Lost boxes are
            // left alone, so a fading box keeps fading unless it is detected again.
            for (int i = 0; i < mRects.Count; i++)
            {
                if (mRects[i].Status== Marker_Status.Detected)
                {
                    mRects[i].Status = Marker_Status.None;
                }
            }
            for (int i = 0; i < detectionRects.Count; i++)
            {
                // The detection's ID indexes the pool directly; IDs of 46 or more are skipped.
                var temp = detectionRects[i].GetID();
                if (temp < mRects.Count)
                {
                    // SetMarker stores the target, updates the distance label and stops any fade;
                    // setting Detected next places the box and shows it at full opacity.
                    mRects[temp].SetMarker(
                        new Vector2(detectionRects[i].X - 0.5f, -(detectionRects[i].Y - 0.5f)),
                        new Vector2(detectionRects[i].Width, detectionRects[i].Height),
                        VisionDrawType.Marker,
                        Common.GetFPVSize(IsFullDisplay),
                        detectionRects[i].GetDistance());
                    mRects[temp].Status = Marker_Status.Detected;
                }

            }
            for (int i = 0; i < mRects.Count; i++)
            {
                // Visible boxes that went unseen this event begin fading; a box already Mirage is
                // not None, so its fade is not restarted.
                if (mRects[i].gameObject.activeSelf && mRects[i].Status == Marker_Status.None)
                {
                    mRects[i].Status = Marker_Status.Mirage;
                }
            }
            // Listeners receive the pool and this event's detections; HideAllRect sends the pool
            // only.
            COMMON.EventMachine.SendEvent(CommonEventID.Event_UIView_DrawRectFinish, mRects, detectionRects);
        }

        private bool isHighSpeed = false;
        private void OnRobotGimbalAttitude(params object[] args)
        {
            // Pitch, yaw and roll are at indices 0–2 and their velocities at 4–6; index 3 is not
            // read. A pitch velocity above 5 or a yaw velocity above 8 in magnitude counts as high
            // speed, and the roll velocity is ignored.
            var pitch = (float)args[0];
            var yaw = (float)args[1];
            var roll = (float)args[2];
            var pitchVelocity = (float)args[4];
            var yawVelocity = (float)args[5];
            var rollVelocity = (float)args[6];
            if (Mathf.Abs(pitchVelocity) > 5 || Mathf.Abs(yawVelocity) > 8)
            {
                isHighSpeed = true;
            }
            else
            {
                // The flag clears on the first update below both thresholds, with no delay.
                if (isHighSpeed)
                {
                    isHighSpeed = false;
                }
            }
        }
        #region Function

        void HideAllRect()
        {
            // Every box not already Lost is set Lost, which deactivates it; a Mirage box first has
            // its fade coroutine stopped.
            for (int i = 0; i < mRects.Count; i++)
            {
                if (mRects[i].Status != Marker_Status.Lost)
                {
                    if (mRects[i].Status == Marker_Status.Mirage)
                    {
                        mRects[i].StopAllCoroutines();
                    }
                    mRects[i].Status = Marker_Status.Lost;
                }

            }
            COMMON.EventMachine.SendEvent(CommonEventID.Event_UIView_DrawRectFinish, mRects);
        }

        void OnShowImage(params object[] args)
        {
            // args[0] is a marker ID or -1, and args[1] is a bool. With -1, the image is hidden on
            // every active box whatever the bool; otherwise the given box's image is shown or
            // hidden, and the ID must lie within the pool.
            int id = (int)args[0];
            bool show = (bool)args[1];
            if (id == -1)
            {
                for (int i = 0; i < mRects.Count; i++)
                {
                    if (mRects[i].gameObject.activeSelf && mRects[i].transform.Find("Marker/Image").gameObject.activeSelf)
                    {
                        mRects[i].transform.Find("Marker/Image").gameObject.SetActive(false);
                    }

                }
            }
            else
            {
                mRects[id].transform.Find("Marker/Image").gameObject.SetActive(show);
            }
        }
        #endregion Function
    }
}
