/*
 * Sends a robot arm pose on every frame, taken from an ArmJoystick and a ControlSlider. The
 * controller uses MQTT in the simulator and UDP otherwise.
 */
using Base.CONTROL;
using Element.S1;
using UnityEngine;
using UnityEngine.UI;

namespace Element.S1Edu
{
    public class RoboticArmControlType3 : MonoBehaviour
    {
        private IControl mController;

        private ArmJoystick armJoystick;
        private ControlSlider slider3;

        private void Awake()
        {
            mController =
                ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.MQTT : ConnectMode.UDP);

            armJoystick = transform.Find("ArmJoystick").GetComponent<ArmJoystick>();
            slider3 = transform.Find("ControlSlider3").GetComponent<ControlSlider>();
        }

        private void Start()
        {
        }

        private void Update()
        {
            // The fifth flag is false here. The joystick's x delta and the slider delta are both
            // negated, while y is sent unchanged.
            mController.SendRobotArmPose(true, true, true, true, false,
                -armJoystick.Delta.x,
                armJoystick.Delta.y,
                0,
                -slider3.Delta);
        }
    }
}
