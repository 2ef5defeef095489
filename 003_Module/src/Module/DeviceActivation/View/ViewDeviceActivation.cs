/*
 * Device activation screen that moves between pages with a state machine. Initialize hides all
 * four pages, Disclaimer shows PageDisclaimer, and Activation shows PageConfirmation. An
 * activation-info event of type 0 moves to the disclaimer and fills in the account and serial
 * texts. Agreeing in the start prompt switches to Activation and stores true under
 * System/BRIRERELRobotInfo, while cancelling stores false. The activate and exit buttons only send
 * events outward, and Awake shows just the disclaimer scroll view for the current language.
 */
using Base.CONTROL;
using Base.TOOL;
using System;
using COMMON;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Module.DeviceActivation.View
{
    using InfoShow = COMMON.InfoShow;
    /// <summary>
    /// 设备激活View层
    /// </summary>
    public class ViewDeviceActivation : UIView
    {
        /// <summary>
        /// Created in Awake and bound to this view, which each state receives as root.
        /// </summary>
        protected StateMachine<ViewDeviceActivation> mStateMachine;

        private void Awake()
        {
            mStateMachine = new StateMachine<ViewDeviceActivation>(this);
            this.RegisterStates();

            // Paired with the Unregister in OnDestroy; the two must use the same handler.
            EventMachine.Register(DeviceActivationEventID.Event_DeviceActivationInfo, OnDeviceActivationType);

            // Switching on and then off in the same call runs any first-activation setup on
            // ConnectPanel, such as a script's Awake, and still leaves the panel hidden.
            transform.Find("ConnectPanel").gameObject.SetActive(true);
            transform.Find("ConnectPanel").gameObject.SetActive(false);

            //关闭所有免责声明
            foreach (BRIRERELLanguageType type in Enum.GetValues(typeof(BRIRERELLanguageType)))
            {
                // Each language value maps to a child named "Scroll View_" plus the value's name;
                // languages with no such child are skipped.
                var disclaimer = transform.Find("PageDisclaimer/Scroll View_" + type.ToString());
                if (disclaimer != null)
                {
                    disclaimer.gameObject.SetActive(false);
                }
            }

            //开启对应语言免责声明
            var key = Languages.CurrentLanguageType.ToString();
            var temp = transform.Find("PageDisclaimer/Scroll View_" + key);
            if (temp != null)
            {
                temp.gameObject.SetActive(true);
            }
            else
            {
                //修复朝鲜语设置为OK 会崩溃
                transform.Find("PageDisclaimer/Scroll View_" + BRIRERELLanguageType.en.ToString()).gameObject.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(DeviceActivationEventID.Event_DeviceActivationInfo, OnDeviceActivationType);
        }

        void OnDeviceActivationType(params object[] args)
        {
            // args[0] must be a boxed int; for type 0, args[1] and args[2] must be strings holding
            // the account and the serial number. Any other type does nothing.
            var authorizationType = (int)args[0];

            if (authorizationType == 0)
            {
                mStateMachine.ChangeState(State.Disclaimer);

                // PageConfirmation is still hidden in the Disclaimer state, but its texts are
                // filled now so they are ready when Activation shows the page.
                transform.Find("PageConfirmation/Account/Text").GetComponent<Text>().text = (string)args[1];
                transform.Find("PageConfirmation/SN/Text").GetComponent<Text>().text = (string)args[2];
            }

            return;
        }

        public void OnStartDeviceActivation()
        {
            var info = Languages.GetTextByKey("deviceActivation_infoshow1_info");
            var myInfo = Languages.GetTextByKey("deviceActivation_infoshow1_title");
            var myCancelButton = Languages.GetTextByKey("deviceActivation_infoshow1_button_cancel");
            var myOKButton = Languages.GetTextByKey("deviceActivation_infoshow1_button_action");
            // OK goes to OnAgreeDisclaimer; cancel only records false and leaves the current state
            // unchanged.
            InfoShow.ShowSelectPrompt(info, OnAgreeDisclaimer, () =>
            {
                //记录取消授权状态
                SettingManager.SetValue(false, "System", "BRIRERELRobotInfo");

                return;
            }, myInfo, myCancelButton, myOKButton);
        }

        /// <summary>
        /// 激活授权
        /// </summary>
        void OnAuthorization()
        {
            mStateMachine.ChangeState(State.Disclaimer);
        }

        public void OnAgreeDisclaimer()
        {
            // Leaving Disclaimer hides its page before PageConfirmation is shown.
            mStateMachine.ChangeState(State.Activation);

            SettingManager.SetValue(true, "System", "BRIRERELRobotInfo");
        }

        public void OnDeviceActivation()
        {
            // Only requests activation; this view changes no state here.
            EventMachine.SendEvent(DeviceActivationEventID.Event_UI2DeviceActivation);
        }

        public void OnExit()
        {
            var info = Languages.GetTextByKey("deviceActivation_infoshow2_info");
            var myInfo = Languages.GetTextByKey("deviceActivation_infoshow2_title");
            var myCancelButton = Languages.GetTextByKey("deviceActivation_infoshow2_button_cancel");
            var myOKButton = Languages.GetTextByKey("deviceActivation_infoshow2_button_action");
            // Only OK sends the exit event; the cancel callback is null.
            InfoShow.ShowSelectPrompt(info, () =>
            {
                EventMachine.SendEvent(DeviceActivationEventID.Event_UI2Exit);
            }, null, myInfo, myCancelButton, myOKButton);
        }

        #region 状态机

        /// <summary>
        /// Virtual, so a subclass can register other states. Initialize is the starting state, and
        /// its Enter hides every page.
        /// </summary>
        protected virtual void RegisterStates()
        {
            this.mStateMachine.Add(State.Initialize, new StateInitialize());
            this.mStateMachine.Add(State.Start, new StateStart());
            this.mStateMachine.Add(State.Disclaimer, new StateDisclaimer());
            this.mStateMachine.Add(State.Activation, new StateActivation());
            this.mStateMachine.SetCurrentState(State.Initialize);
        }

        enum State
        {
            Initialize,
            Start,
            Disclaimer,
            Activation
        }

        /// <summary>
        /// Has no Exit, so the pages stay hidden until a later state's Enter shows one.
        /// </summary>
        class StateInitialize : State<ViewDeviceActivation>
        {
            public override void Enter(ViewDeviceActivation root)
            {
                root.transform.Find("PageActivation").gameObject.SetActive(false);
                root.transform.Find("PageDisclaimer").gameObject.SetActive(false);
                root.transform.Find("PageConfirmation").gameObject.SetActive(false);
                // PageAutoActivation is only hidden here; no state in this class shows it.
                root.transform.Find("PageAutoActivation").gameObject.SetActive(false);
            }
        }

        class StateStart : State<ViewDeviceActivation>
        {
            public override void Enter(ViewDeviceActivation root)
            {
                root.transform.Find("PageActivation").gameObject.SetActive(true);
            }

            public override void Exit(ViewDeviceActivation root)
            {
                root.transform.Find("PageActivation").gameObject.SetActive(false);
            }
        }

        class StateDisclaimer : State<ViewDeviceActivation>
        {
            public override void Enter(ViewDeviceActivation root)
            {
                root.transform.Find("PageDisclaimer").gameObject.SetActive(true);
            }

            public override void Exit(ViewDeviceActivation root)
            {
                root.transform.Find("PageDisclaimer").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the page whose account and SN texts were filled in by OnDeviceActivationType.
        /// </summary>
        class StateActivation : State<ViewDeviceActivation>
        {
            public override void Enter(ViewDeviceActivation root)
            {
                root.transform.Find("PageConfirmation").gameObject.SetActive(true);
            }

            public override void Exit(ViewDeviceActivation root)
            {
                root.transform.Find("PageConfirmation").gameObject.SetActive(false);
            }
        }

        #endregion 状态机
    }
}
