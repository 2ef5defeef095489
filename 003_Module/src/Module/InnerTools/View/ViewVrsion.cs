/*
 * Debug panel for vision detection. It shows which of four detection modes is active, toggles
 * those modes, sends fixed actions and a fixed rect, and can add a rect-drawing overlay. Start
 * caches the four mode labels and subscribes to two keys on BRIRERELServiceManager's Command. The
 * VisionSetting listener records the active type, which each mode button reads to decide whether
 * to request its mode or Off. Commands only log their outcome; labels and m_DetectionType change
 * only when the listener reports a new setting. OnDestroy stops the listening registered with this
 * view.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using UI;
using Base.TOOL;

namespace Module.InnerTools.View
{
    public class ViewVrsion : UITool
    {

        private Text m_SafeModeText;
        private Text m_AutoAimText;
        private Text m_AutoFollowText;
        private Text m_MarkerText;

        /// <summary>
        /// Last type reported by the VisionSetting listener. It starts as Unknown, so the first
        /// press of any mode button requests that mode.
        /// </summary>
        private BRIRERELDetectionType m_DetectionType = BRIRERELDetectionType.Unknown;

        public override string GetName()
        {
            return "导航"; 
        }

        void Start()
        {
            // The listener callbacks below write to these labels, so the labels are cached before
            // subscribing.
            m_SafeModeText = transform.Find("Viewport/Content/VisionSafeModeNode/Button/Text").GetComponent<Text>();
            m_AutoAimText = transform.Find("Viewport/Content/VisionAutoAimNode/Button/Text").GetComponent<Text>();
            m_AutoFollowText = transform.Find("Viewport/Content/VisionAutoFollowNode/Button/Text").GetComponent<Text>();
            m_MarkerText = transform.Find("Viewport/Content/VisionMarkerNode/Button/Text").GetComponent<Text>();

            m_SafeModeText.text = "OFF";
            m_AutoAimText.text = "OFF";
            m_AutoFollowText.text = "OFF";
            m_MarkerText.text = "OFF";

            // Only logs detection data: the number of rects and, when there is at least one, the
            // first rect's position and size. Nothing on screen changes.
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.HmsStatus, this, result =>
            {
                if (result.Succeeded)
                {
                    var value = result.Value as BRIRERELVisionRunningStatusParamValue;
                    Debug.Log("Vision: Recv Detection info: " + value.Rects.Count);

                    if (value.Rects.Count > 0)
                    {
                        Debug.Log("Vision: Recv {" + value.Rects[0].X + ", " + value.Rects[0].Y + ", " + value.Rects[0].Width + ", " + value.Rects[0].Height + "}");
                    }
                }
            }, true);

            // Exactly one label reads ON for SafeMode, Aim, Tracking or Marker. Any other type,
            // including Off, shows all four as OFF.
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.VisionSetting, this, result =>
            {
                if (result.Succeeded)
                {
                    var value = result.Value as BRIRERELDetectionEnableParamValue;
                    m_DetectionType = value.type;
                    if (value.type == BRIRERELDetectionType.SafeMode)
                    {
                        m_SafeModeText.text = "ON";
                        m_AutoAimText.text = "OFF";
                        m_AutoFollowText.text = "OFF";
                        m_MarkerText.text = "OFF";
                    }
                    else if (value.type == BRIRERELDetectionType.Aim)
                    {
                        m_SafeModeText.text = "OFF";
                        m_AutoAimText.text = "ON";
                        m_AutoFollowText.text = "OFF";
                        m_MarkerText.text = "OFF";
                    }
                    else if (value.type == BRIRERELDetectionType.Tracking)
                    {
                        m_SafeModeText.text = "OFF";
                        m_AutoAimText.text = "OFF";
                        m_AutoFollowText.text = "ON";
                        m_MarkerText.text = "OFF";
                    }
                    else if (value.type == BRIRERELDetectionType.Marker)
                    {
                        m_SafeModeText.text = "OFF";
                        m_AutoAimText.text = "OFF";
                        m_AutoFollowText.text = "OFF";
                        m_MarkerText.text = "ON";
                    }
                    else
                    {
                        m_SafeModeText.text = "OFF";
                        m_AutoAimText.text = "OFF";
                        m_AutoFollowText.text = "OFF";
                        m_MarkerText.text = "OFF";
                    }
                }
            }, true);
        }

        void OnDestroy()
        {
            // Passes this as the owner, the same object both subscriptions in Start were
            // registered with.
            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }

        /// <summary>
        /// When turned on, creates one ViewDrawRect from Resources under the EffectScreen instance.
        /// It refuses when that parent is missing or an overlay already exists. When turned off, it
        /// destroys the existing overlay and only logs when there is none.
        /// </summary>
        public void OnSwitchVisionDebug(bool value)
        {
            if (value)
            {
                if (U3DSingleton<EffectScreen>.Instance == null)
                {
                    Debug.Log("FPV not exist!");
                    return;
                }

                if (U3DSingleton<ViewDrawRect>.Instance != null)
                {
                    Debug.Log("DrawRect exist!");
                    return;
                }

                Instantiate(Resources.Load("ViewDrawRect"), U3DSingleton<EffectScreen>.Instance.transform);
            }
            else
            {
                if (U3DSingleton<ViewDrawRect>.Instance == null)
                {
                    Debug.Log("DrawRect not exist!");
                    return;
                }

                Destroy(U3DSingleton<ViewDrawRect>.Instance.gameObject);
            }
        }

        public void OnPreciseStrikeSelectionChanged(bool value)
        {
        }

        public void OnSafeModeButtonClicked()
        {
            BRIRERELDetectionEnableParamValue detection = new BRIRERELDetectionEnableParamValue();
            detection.type = BRIRERELDetectionType.SafeMode;
            // Pressing the button of the active mode sends Off instead, so each mode button
            // toggles. The choice reads m_DetectionType, which changes only when the device
            // reports back, so two quick presses send the same request.
            if (m_DetectionType == BRIRERELDetectionType.SafeMode)
            {
                detection.type = BRIRERELDetectionType.Off;
            }
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.VisionSetting, detection, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Vision: OnSafeModeButtonClicked Succeeded");
                }
                else
                {
                    Debug.Log("Vision: OnSafeModeButtonClicked Failed " + result.ErrorDesc);
                }
            });
        }

        public void OnAutoAimButtonClicked()
        {
            BRIRERELDetectionEnableParamValue detection = new BRIRERELDetectionEnableParamValue();
            detection.type = BRIRERELDetectionType.Aim;
            // Same toggle rule: a second press while Aim is active requests Off.
            if (m_DetectionType == BRIRERELDetectionType.Aim)
            {
                detection.type = BRIRERELDetectionType.Off;
            }
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.VisionSetting, detection, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Vision: OnAutoAimButtonClicked Succeeded");
                }
                else
                {
                    Debug.Log("Vision: OnAutoAimButtonClicked Failed " + result.ErrorDesc);
                }
            });
        }

        public void OnAutoFollowButtonClicked()
        {
            BRIRERELDetectionEnableParamValue detection = new BRIRERELDetectionEnableParamValue();
            detection.type = BRIRERELDetectionType.Tracking;
            // Same toggle rule for Tracking.
            if (m_DetectionType == BRIRERELDetectionType.Tracking)
            {
                detection.type = BRIRERELDetectionType.Off;
            }
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.VisionSetting, detection, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Vision: OnAutoFollowClicked Succeeded");
                }
                else
                {
                    Debug.Log("Vision: OnAutoFollowClicked Failed " + result.ErrorDesc);
                }
            });
        }

        public void OnAimConfirmButtonClicked()
        {
            // Sends the MarkerEnable action code, cast to long, under VisionAction; the result is
            // only logged.
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.VisionAction, (long)BRIRERELActionType.MarkerEnable, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Vision: OnAimConfirmButtonClicked Succeeded");
                }
                else
                {
                    Debug.Log("Vision: OnAimConfirmButtonClicked Failed " + result.ErrorDesc);
                }
            });
        }

        public void OnTrackingConfirmButtonClicked()
        {
            // Same pattern with the TrackingEnable action code.
            BRIRERELServiceManager.Instance.Command.performAction(BRIRERELKeys.VisionAction, (long)BRIRERELActionType.TrackingEnable, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Vision: OnTrackingConfirmButtonClicked Succeeded");
                }
                else
                {
                    Debug.Log("Vision: OnTrackingConfirmButtonClicked Failed " + result.ErrorDesc);
                }
            });
        }

        public void OnTrackingRectButtonClicked()
        {
            // Every press sends the same rect, with X, Y, Width and Height all 0.4, under the
            // SafeModeSetData key.
            BRIRERELTrackingRectParamValue track = new BRIRERELTrackingRectParamValue();
            track.X = 0.4f;
            track.Y = 0.4f;
            track.Width = 0.4f;
            track.Height = 0.4f;

            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.SafeModeSetData, track, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Vision: OnTrackingRectButtonClicked Succeeded");
                }
                else
                {
                    Debug.Log("Vision: OnTrackingRectButtonClicked Failed " + result.ErrorDesc);
                }
            });
        }

        public void OnMarkerButtonClicked()
        {
            BRIRERELDetectionEnableParamValue detection = new BRIRERELDetectionEnableParamValue();
            detection.type = BRIRERELDetectionType.Marker;
            // Same toggle rule for Marker.
            if (m_DetectionType == BRIRERELDetectionType.Marker)
            {
                detection.type = BRIRERELDetectionType.Off;
            }
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.VisionSetting, detection, result =>
            {
                if (result.Succeeded)
                {
                    Debug.Log("Vision: OnMarkerButtonClicked Succeeded");
                }
                else
                {
                    Debug.Log("Vision: OnMarkerButtonClicked Failed " + result.ErrorDesc);
                }
            });
        }
    }
}
