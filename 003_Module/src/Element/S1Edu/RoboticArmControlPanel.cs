/*
 * Drives an overlay for the robotic arm: an "OpenButton" that is moved by a given height, and a
 * "ControlPanel" that is toggled open and closed. Opening and closing the panel broadcasts
 * Event_RoboticArmControlPanel with the new state. Inside the panel, one of three child control
 * layouts is shown at a time.
 */
using UnityEngine;

namespace Element.S1Edu
{
    public class RoboticArmControlPanel : MonoBehaviour
    {
        private bool isRobotArmControlPanelOpen;

        private void Awake()
        {
            // The panel's alpha is set to 1 before hiding it, so that it is fully visible the
            // first time it is opened.
            transform.Find("ControlPanel").GetComponent<CanvasGroup>().alpha = 1;
            transform.Find("ControlPanel").gameObject.SetActive(false);
            // This call moves the button left by NotchHeight and leaves its height unchanged.
            SetPositionHeight(0);
        }

        private void Start()
        {
        }

        /// <summary>
        /// The offset is added to the current position, so each call also subtracts NotchHeight
        /// from x again.
        /// </summary>
        public void SetPositionHeight(int pHeight)
        {
            Vector2 pos = transform.Find("OpenButton").GetComponent<RectTransform>().anchoredPosition;
            //auto adapt
            transform.Find("OpenButton").GetComponent<RectTransform>().anchoredPosition =
                new Vector2(pos.x - COMMON.GlobeValue.NotchHeight, pos.y + pHeight);
        }

        /// <summary>
        /// Moves the button by the given height only, with no notch correction on x.
        /// </summary>
        public void SetPositionHeightOnly(int pHeight)
        {
            Vector2 pos = transform.Find("OpenButton").GetComponent<RectTransform>().anchoredPosition;
            transform.Find("OpenButton").GetComponent<RectTransform>().anchoredPosition =
                new Vector2(pos.x , pos.y + pHeight);
        }

        public void OnOpenRobotArmControlPanel()
        {
            if (isRobotArmControlPanelOpen)
            {
                transform.Find("ControlPanel").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("ControlPanel").gameObject.SetActive(true);
            }

            // The flag is flipped after the panel is shown or hidden, so the event below carries
            // the new open state.
            isRobotArmControlPanelOpen = !isRobotArmControlPanelOpen;

            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_RoboticArmControlPanel, isRobotArmControlPanelOpen);
        }

        public void OnToggleTypeChanged(int type)
        {
            transform.Find("ControlPanel/RoboticArmControl").gameObject.SetActive(false);
            transform.Find("ControlPanel/RoboticArmControlType2").gameObject.SetActive(false);
            transform.Find("ControlPanel/RoboticArmControlType3").gameObject.SetActive(false);
            // Type 0 selects RoboticArmControl and type 1 selects RoboticArmControlType2. Any
            // other value selects RoboticArmControlType3.
            if (type == 0)
                transform.Find("ControlPanel/RoboticArmControl").gameObject.SetActive(true);
            else if (type == 1)
                transform.Find("ControlPanel/RoboticArmControlType2").gameObject.SetActive(true);
            else
                transform.Find("ControlPanel/RoboticArmControlType3").gameObject.SetActive(true);
        }
    }
}
