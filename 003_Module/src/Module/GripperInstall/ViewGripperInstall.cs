/*
 * Controls the gripper-install panel's OK button using the gripper link. The button starts
 * invisible and disabled, and a gripper-connected notification from the controller fades it in and
 * enables it. Both buttons close the module through the same close event. Listeners are added in
 * Awake and removed in OnDestroy on a controller picked as simulator or Bluetooth from a global
 * flag.
 */
using Base.CONTROL;
using Base.TOOL;
using DG.Tweening;
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;
using COMMON;

namespace Module.GripperInstall {
    public class ViewGripperInstall : MonoBehaviour
    {
        IControl mControl;
        bool isConnect = false;
        bool isGripperConnect = false;

        void Awake() {
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Bluetooth);
            mControl.AddListener(BRIRERELKeys.IsConnected, OnRobotConnect, this);
            mControl.AddListener(BRIRERELKeys.GimmalConnected, OnGripperConneect, this);
            // Alpha 0 only hides the button, so clicks are also blocked by turning interactable
            // off until the gripper reports a connection.
            transform.Find("InstallPanel/Panel1/OkButton").GetComponent<CanvasGroup>().alpha = 0;
            transform.Find("InstallPanel/Panel1/OkButton").GetComponent<Button>().interactable = false;
        }
        void OnDestroy() {
            mControl.RemoveListener(BRIRERELKeys.IsConnected, OnRobotConnect, this);
            mControl.RemoveListener(BRIRERELKeys.GimmalConnected, OnGripperConneect, this);
        }
        private void OnRobotConnect(params object[] args) {
            bool isConnect = (bool)args[0];
        }
        private void OnGripperConneect(params object[] args) {
            bool isGripperConnect = (bool)args[0];
            if (!this.isGripperConnect) {
                if (isGripperConnect) {
                    // A DOTween fade to full opacity over 0.3 seconds.
                    transform.Find("InstallPanel/Panel1/OkButton").GetComponent<CanvasGroup>().DOFade(1, 0.3f);
                    transform.Find("InstallPanel/Panel1/OkButton").GetComponent<Button>().interactable = true;
                }
            }
        }
        public void OnBackButtonClick() {
            Quit();
        }

        public void OnOkButtonClick() {
            Quit();
        }

        /// <summary>
        /// Both buttons end here: the view asks to be closed by sending the close event with its
        /// own module type.
        /// </summary>
        void Quit() {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, COMMON.ModuleType.MT_GripperInstall);
        }
    }
}
