using Base.CONTROL;
using BRIREREL;
using COMMON;
using UnityEngine;

namespace Module.SinglePlayer.System
{
    /// <summary>
    /// The robot following a target, while the follow view is open: the robot's tracking is on, what
    /// it sees is drawn (VisionDetection), the box tapped is sent as the target, and the tracking
    /// state it reports moves the follow view (1 search, 2 target picked, 3 following).
    /// </summary>
    public static class VisionFollow
    {
        private static IControl sController;
        private static readonly object sListener = new object();

        public static void Open()
        {
            sController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            sController.SendDetectionEnable(BRIRERELDetectionType.Tracking);
            EventMachine.Register(CommonEventID.Event_UIView_Pointrect, OnPickTarget);
            if (!GlobeValue.IsSimulator)
            {
                BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELVisionTrackingRunningStatus, sListener, OnTrackingStatus, true);
            }
        }

        public static void Close()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Pointrect, OnPickTarget);
            if (!GlobeValue.IsSimulator)
            {
                BRIRERELServiceManager.Instance.Command.StopListening(BRIRERELKeys.BRIRERELVisionTrackingRunningStatus, sListener);
            }
            sController.SendDetectionEnable(BRIRERELDetectionType.NONE);
        }

        private static void OnPickTarget(params object[] args)
        {
            sController.SendAutoFollowTracking((Vector2)args[0]);
            EventMachine.SendEvent(SPEventID.Event_RobotAutoFollowStateChange, 2);
        }

        private static void OnTrackingStatus(BRIRERELResult result)
        {
            var status = result.Succeeded ? result.Value as BRIRERELVisionRunningStatusParamValue : null;
            if (status == null)
            {
                return;
            }
            EventMachine.SendEvent(CommonEventID.Event_UIView_Drawrect, status.Rects);
            if (status.Status == BRIRERELVisionRunningStatus.Running)
            {
                EventMachine.SendEvent(SPEventID.Event_RobotAutoFollowStateChange, 3);
            }
        }
    }
}
