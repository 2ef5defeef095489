using BRIREREL;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using COMMON;

namespace Module.Challenger
{
    public class WgShootMarker : MonoBehaviour
    {
        private List<BRIRERELVisionRect> markers = new List<BRIRERELVisionRect>();
        private List<VisionRectMarker> rects = new List<VisionRectMarker>();
        private Vector2 _reticle = new Vector2(0.5f, 0.5f);
        private List<int> potentialList;

        private Base.CONTROL.IControl mControl;
        void Replay()
        {
        }

        void Awake()
        {
            mControl = Base.CONTROL.ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? Base.CONTROL.ConnectMode.SIMULATOR : Base.CONTROL.ConnectMode.REAL);
        }

        void OnEnable()
        {
            mControl.PullValue(BRIRERELKeys.VisionOverlayRedicleAtNormalizedFocalPoint, UpdateRobotSightBeadPosition);
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_UIView_DrawMarkerRect, OnRect);
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_RobotFire, OnFire);

            Replay();
        }

        void OnDisable()
        {
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_UIView_DrawMarkerRect, OnRect);
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_RobotFire, OnFire);
        }

        private void UpdateRobotSightBeadPosition(params object[] args)
        {
            if(this != null && this.gameObject.activeSelf)
            {
                _reticle = (Vector2)args[0] * 0.5f + Vector2.one * 0.5f;
            }
        }

        void OnRectDrawn(params object[] args)
        {
            rects = (List<VisionRectMarker>)args[0];
        }

        void OnRect(params object[] args)
        {
            markers = (List<BRIRERELVisionRect>)args[0];
        }


        void OnFire(params object[] args)
        {
            StartCoroutine(CheckMarkerDown());
        }

        IEnumerator CheckMarkerDown()
        {
            potentialList = new List<int>();
            int targetRectID = -1;
            float minDist = 10000;
            for (int i = 0; i < markers.Count; i++)
            {
                if(i == 0)
                {
                    targetRectID = markers[i].GetID();
                    minDist = Mathf.Pow(markers[i].X - _reticle.x, 2) + Mathf.Pow(markers[i].Y - _reticle.y, 2);
                }
                else
                {
                    float dis = Mathf.Pow(markers[i].X - _reticle.x, 2) + Mathf.Pow(markers[i].Y - _reticle.y, 2);
                    if(dis < minDist)
                    {
                        minDist = dis;
                        targetRectID = markers[i].GetID();
                    }
                }
            }
            if(targetRectID == -1)
            {
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
            float checkTime = 0.0f;
            float clock = 0f;
            while(checkTime < 2.5f)
            {
                bool down = false;
                for (int i = 0; i < markers.Count; i++)
                {
                    if(markers[i].GetID() == targetRectID)
                    {
                        down = true;
                        break;
                    }
                }
                if (down)
                {
                    clock = 0f;
                }
                else
                {
                    clock += Time.deltaTime;
                }

                if (clock > 0.3f)
                {
                    EventMachine.SendEvent(IrShootMarkerEvent.IrShootMarkerEventID_ShotTarget, targetRectID);
                    break;
                }
                checkTime += Time.deltaTime;
                yield return null;
            }
        }

        IEnumerator CheckSteadyDown(int markerId)
        {
            bool isSteady = true;
            float steadyTime = 0.0f;
            while (steadyTime < 0.25)
            {
                if (!isSteady)
                {
                    break;
                }
                for (int i = 0; i < markers.Count; i++)
                {
                    if (markers[i].GetID() == markerId)
                    {
                        isSteady = false;
                        break;
                    }
                }
                steadyTime += Time.deltaTime;
                yield return null;
            }

            if (isSteady)
            {
                EventMachine.SendEvent(IrShootMarkerEvent.IrShootMarkerEventID_ShotTarget, markerId);
            }
            else
            {
                potentialList.Remove(markerId);
            }
        }
    }
}
