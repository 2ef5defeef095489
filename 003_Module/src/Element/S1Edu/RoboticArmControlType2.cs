/*
 * Sends a robot arm pose on every frame, taken from two plain sliders and one ControlSlider. The
 * controller uses MQTT in the simulator and UDP otherwise.
 */
using Base.CONTROL;
using Element.S1;
using UnityEngine;
using UnityEngine.UI;

namespace Element.S1Edu
{
    public class RoboticArmControlType2 : MonoBehaviour
    {
        private IControl mController;

        private Slider slider1;
        private Slider slider2;
        private ControlSlider slider3;

        private void Awake()
        {
            mController = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.MQTT : ConnectMode.UDP);

            slider1 = transform.Find("Slider1").GetComponent<Slider>();
            slider2 = transform.Find("Slider2").GetComponent<Slider>();
            slider3 = transform.Find("ControlSlider3").GetComponent<ControlSlider>();
        }

        private void Start()
        {
        }

        private void Update()
        {
            // Each slider value is reduced by 1 before sending. The fourth value is always 0, and
            // the ControlSlider delta is negated.
            mController.SendRobotArmPose(true, true, true, true, true,
                (slider1.value - 1),
                (slider2.value - 1),
                0,
                -slider3.Delta);
        }
    }
}
