/*
 * Maps a page message path to a VirtualControlEvent and broadcasts it twice. It is sent once as
 * that event with the message, and once under VirtualControlEvent.All with the event and message,
 * so listeners can follow one event type or all of them. Stop does nothing here.
 */
using COMMON;
using BRIREREL;

namespace Virtual
{
    public class VisualControlAbstraction : VirtualMessageAbstraction
    {
        public override void Stop(params object[] args)
        {

        }
        /// <summary>
        /// 接收来自JS的消息
        /// </summary>
        /// <param name="msg"></param>
        public override void OnReceivedMessage(VirtualWebMessage msg)
        {
            // Unrecognised paths keep this default; for example, a path "foo" is broadcast as
            // Start.
            var evt = VirtualControlEvent.Start;

            switch (msg.Path)
            {
                case "start":
                    evt = VirtualControlEvent.Start;
                    break;
                case "complete":
                    evt = VirtualControlEvent.Complete;
                    break;
                case "stop":
                    evt = VirtualControlEvent.Stop;
                    break;
                case "save":
                    evt = VirtualControlEvent.Save;
                    break;
                case "python":
                    evt = VirtualControlEvent.PythonCode;
                    break;
                case "runBlock":
                    evt = VirtualControlEvent.RunBlock;
                    break;
                case "goMenu":
                    evt = VirtualControlEvent.GoProgramListMenu;
                    break;
                case "bookBattery":
                    evt = VirtualControlEvent.StartPushBatteryPercent;
                    break;
                case "closeBattery":
                    evt = VirtualControlEvent.StopPushBatteryPercent;
                    break;
                case "bookWifiSignal":
                    evt = VirtualControlEvent.StartPushWifiQuality;
                    break;
                case "closeWifiSignal":
                    // Closing the WiFi signal subscription stops the quality push.
                    evt = VirtualControlEvent.StopPushWifiQuality;
                    break;
                case "bookCarStatus":
                    evt = VirtualControlEvent.StartPushScratchState;
                    break;
                case "closeCarStatus":
                    evt = VirtualControlEvent.StopPushScratchState;
                    break;
                case "bookConnectStatus":
                    evt = VirtualControlEvent.StartPushConnectionStatus;
                    break;
                case "closeConnectionStatus":
                    evt = VirtualControlEvent.StopPushConnectionStatus;
                    break;
                case "toggleWebPageFullScreen":
                    evt = VirtualControlEvent.toggleWebPageFullScreen;
                    break;
                case "connectCar":
                    evt = VirtualControlEvent.GoConnectCar;
                    break;
                case "playAudio":
                    evt = VirtualControlEvent.PlayAudio;
                    break;
				case "goHome":
                    evt = VirtualControlEvent.GoHome;
                    break;
				case "loginExpired":
					evt = VirtualControlEvent.loginExpired;
					break;
				case "goProgramEditPage":
					evt = VirtualControlEvent.GoProgramEditPage;
					break;
				case "goGuideMenu":
					evt = VirtualControlEvent.GoGuideMenu;
					break;
            }
            // Sent first to listeners of the specific event.
            EventMachine.SendEvent(evt, msg);
            // Then sent to listeners of every event, with the mapped event passed as the first
            // argument.
            EventMachine.SendEvent(VirtualControlEvent.All, evt, msg);
        }
    }
}
