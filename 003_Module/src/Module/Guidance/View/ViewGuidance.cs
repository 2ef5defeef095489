/*
 * Guidance view that plays an Animator clip named "Step" plus the index SystemGuidance sends, and
 * turns a failure into page 6 with a message chosen by the step reached. Its buttons send UI
 * events back to the guidance logic. Opening it closes the settings view if present and hides the
 * resident toast, which OnDestroy restores.
 */
using UnityEngine;
using UnityEngine.UI;
using COMMON;
using Base.TOOL;
using UI;

namespace Module.Guidance.View {
    public class ViewGuidance : UIView
    {
        /// <summary>
        /// Current animation step: 0 to 5 follow the indices the logic sends, and 6 is the failure
        /// page.
        /// </summary>
        int mStep;

        void Awake() {
            EventMachine.Register(GuidanceEventID.EventID_GuidanceStartStep, OnGuidanceStep);
            EventMachine.Register(GuidanceEventID.EventID_GuidanceFailure, OnGuidanceFailure);
            if (UIViewRoot.Instance.ViewIsExist(COMMON.ModuleType.MT_Setting))
                EventMachine.SendEvent(CommonEventID.Event_UIView_Close, COMMON.ModuleType.MT_Setting);

            Toast.HideResidentMessage(true);
        }
        void OnDestroy() {
            EventMachine.Unregister(GuidanceEventID.EventID_GuidanceStartStep, OnGuidanceStep);
            EventMachine.Unregister(GuidanceEventID.EventID_GuidanceFailure, OnGuidanceFailure);
            Toast.HideResidentMessage(false);
        }
        void OnGuidanceStep(params object[] args) {
            // While the failure page shows, a late index 5 from StateFinish is ignored so the page
            // stays.
            if (mStep == 6 && (int)args[0] == 5) {
                return;
            }
            mStep = (int)args[0];
            // For example index 2 plays the clip "Step2".
            this.GetComponent<Animator>().Play("Step" + mStep);
        }

        void OnGuidanceFailure(params object[] args) {
            string info;
            // Steps 1, 2 and 3 pick messages 1 to 3; any other step, including 0, uses message 4.
            if (mStep == 1)
                info = Languages.GetTextByKey("guidance_failure_info1");
            else if (mStep == 2)
                info = Languages.GetTextByKey("guidance_failure_info2");
            else if (mStep == 3)
                info = Languages.GetTextByKey("guidance_failure_info3");
            else info = Languages.GetTextByKey("guidance_failure_info4");

            transform.Find("Page4/info").GetComponent<Text>().text = info;
            mStep = 6;
            this.GetComponent<Animator>().Play("Step" + mStep);
            // Ends the logic side as well; StateEnd's exit then closes this view.
            EventMachine.SendEvent(GuidanceEventID.EventID_UI2GuidanceState, state.end);
        }
        public void OnStartConnectDevice() {
            InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("setting_connect_activation_popupwindow_title"), () => {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);
            }, "", "");
        }

        public void OnStepButton() {
            // Steps 1 to 4 forward the matching state; any other step does nothing.
            switch (mStep) {
                case 1:
                    EventMachine.SendEvent(GuidanceEventID.EventID_UI2GuidanceActive, state.DeviceActivation);
                    break;
                case 2:
                    EventMachine.SendEvent(GuidanceEventID.EventID_UI2GuidanceActive, state.MotorAddress);
                    break;
                case 3:
                    EventMachine.SendEvent(GuidanceEventID.EventID_UI2GuidanceActive, state.AmorAddress);
                    break;
                case 4:
                    EventMachine.SendEvent(GuidanceEventID.EventID_UI2GuidanceActive, state.Finish);
                    break;
            }
        }

        public void OnEndGuidance() {
            // Plays the end animation before asking the logic to end.
            mStep = 5;
            this.GetComponent<Animator>().Play("Step" + mStep);
            EventMachine.SendEvent(GuidanceEventID.EventID_UI2GuidanceState, state.end);
        }
        public void OnCloseGuidance() {
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("guidance_failure_info4"), () => {
                // 3 is StepState.failure, so StateStart sends the failure event on its next
                // update.
                EventMachine.SendEvent(CommonEventID.Event_GuidanceStep, "DeviceConnect", 3);
            }, () => {
            },
            Languages.GetTextByKey("guidance_failure_title"), "", "");
        }
    }

}
