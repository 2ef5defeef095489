/*
 * Turns page gimbal commands into robot gimbal calls and tells the page to continue once a reset
 * has finished. The constructor listens on the reset-position state key. Stop and "stopGimbal"
 * both halt the gimbal, and OnDestroyAbstraction ends that listening as well as the base Stop
 * registration. Commands go out only while the controller reports a connection.
 */
using COMMON;
using BRIREREL;
using BRIREREL.Foundations;
using System;
using UnityEngine;

namespace Virtual
{
    public class VisualGimbalAbstraction : VirtualMessageAbstraction
    {
        /// <summary>
        /// Last reported reset state, starting at 0.
        /// </summary>
        int gimbalResetResult = 0;
        public VisualGimbalAbstraction()
        {
			BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.BRIRERELGimbalResetPositionState, this, (result) => {
                if (result.Succeeded) {
                    Debug.Log("##### BRIRERELGimbalResetPositionState: " + result.Value.IntValue);
					// Continues only on a change from 1 to 0; for example, the values 0, 1, 0
					// trigger one continue, at the third value.
					if (result.Value.IntValue == 0 && gimbalResetResult == 1) {
                        webView.EvaluateJS("continueNextStep();");
                    }
					gimbalResetResult = result.Value.IntValue;
                }
            }, true);
        }
        public override void OnDestroyAbstraction()
        {
            base.OnDestroyAbstraction();
			BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StopListening(this);
        }
        public override void Stop(params object[] args)
        {
            StopGimbal();
        }

        public override void OnReceivedMessage(VirtualWebMessage msg)
        {
            switch (msg.Path)
            {
                case "resetGimbal":
                    {
                        if (mControl.IsConnect())
                        {
							mControl.SendGimbalReset();
							var att = mControl.GetGimbalAttitude();
							// If the attitude read just after sending the reset is already within
							// 10 of yaw and 5 of pitch, the page continues at once; otherwise it
							// waits for the reset-state listener.
							if (Math.Abs(att.YawOpposite) < 10 && Math.Abs(att.Pitch) < 5) {
								webView.EvaluateJS("continueNextStep();");
                            }
                        } 
                    }
                    break;
                case "stopGimbal":
                    {
                        StopGimbal();
                    }
                    break;
                case "rotateSpeed":
                    {
                        int speed = int.Parse(msg.Args["speed"]);
						int axis = int.Parse(msg.Args["axis"]);
                        if (mControl.IsConnect())
                        {
							mControl.SendGimbalSpeedPose(speed , axis);
                        }
                    }
                    break;
                case "rotateAngle":
                    {
                        // Parsed with the invariant culture, so "1.5" reads as one and a half on
                        // any device locale.
                        float duration = float.Parse(msg.Args["duration"], System.Globalization.CultureInfo.InvariantCulture);
                        int rotation = int.Parse(msg.Args["rotation"]);
                        
						int axis = int.Parse(msg.Args["axis"]);
						// Relative turns on axis 0 are clamped to between -60 and 60; for example,
						// 75 becomes 60. Other axes pass through unchanged.
						if (axis == 0 && rotation < -60)
                        {
                            rotation = -60;
                        }
						else if (axis == 0 && rotation > 60)
                        {
                            rotation = 60;
                        }

                        if (mControl.IsConnect())
                        {
							mControl.SendGimbalAnglePose(rotation, axis , duration);
                        }
                    }
                    break;
				case "absoluteAngle":
					{
						float duration = float.Parse(msg.Args["duration"], System.Globalization.CultureInfo.InvariantCulture);
						int rotation = int.Parse(msg.Args["rotation"]);
						int axis = int.Parse(msg.Args["axis"]);
						// Absolute angles on axis 0 are clamped to between -25 and 35; for
						// example, -40 becomes -25.
						if (axis == 0 && rotation < -25)
						{
							rotation = -25;
						}
						else if (axis == 0 && rotation > 35)
						{
							rotation = 35;
						}
						if (mControl.IsConnect())
						{
							mControl.SendGimbalAbsoluteAnglePose(rotation, axis, duration);
						}
					}
					break;
            }
        }

        private void StopGimbal()
        {
            if (mControl.IsConnect())
            {
                mControl.SendStopGimbal();
            }
        }
    }
}
