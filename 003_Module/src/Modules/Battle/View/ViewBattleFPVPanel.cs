/*
 * Shows a first-person video screen and a joystick for a robot, and switches between a collapsed
 * view where control is locked and an expanded view where driving is unlocked. Awake picks a
 * controller for simulator or device mode and registers a robot-connection listener plus two
 * event-machine handlers; OnDestroy removes the same three. Two flags, connection and expansion,
 * are shared by the handlers to choose the screen state and which blur-effect value to send. Start
 * replays the current connection state so the screen matches it before any change arrives.
 */
using UnityEngine;
using Base.CONTROL;
using COMMON;
using BRIREREL;

namespace Modules.Battle.View
{
    public class ViewBattleFPVPanel : MonoBehaviour
    {
        private Transform _Joystick;
        private IControl mController;
        private FPVTool.FPVToolScreen _FpvScreen;
        private bool IsConnect = false;
        private bool IsFPVScreenExpand = false;

        // Use this for initialization
        private void Awake()
        {
            mController = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.APKApp);
            mController.CreateConnect("Robot", "none");
            _Joystick = transform.Find("JoystickPanel");
            _FpvScreen = transform.Find("FPVScreen").GetComponent<FPVTool.FPVToolScreen>();
            EventMachine.Register(Module.Battle.BattleEventID.EventID_FPVPanelExpand, OnFPVExpand);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnUIViewClose);
            //机甲开关信息
            mController.AddListener(BRIRERELKeys.MFBProperty_IsRobot, OnIsRobotConenct, this);

            // The panel starts collapsed: the screen gets the size for false and the joystick
            // stays hidden until an expand event with true arrives.
            _FpvScreen.GetComponent<RectTransform>().sizeDelta = COMMON.Common.GetFPVSize(false);
            _Joystick.gameObject.SetActive(false);
        }

        // Use this for initialization
        private void Start()
        {
            // Runs after Awake has registered the listener, so the current state goes through the
            // same handler as later changes.
            OnIsRobotConenct(mController.IsConnect());
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(Module.Battle.BattleEventID.EventID_FPVPanelExpand, OnFPVExpand);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnUIViewClose);
            // Arguments match the Awake registration, including this as the owner, so the same
            // listener is removed.
            mController.RemoveListener(BRIRERELKeys.MFBProperty_IsRobot, OnIsRobotConenct, this);
        }

        // Update is called once per frame
        private void Update()
        {
        }

        private void OnIsRobotConenct(params object[] args)
        {
            // args[0] must be a bool; any other type throws InvalidCastException.
            bool IsConenct = (bool)args[0];
            this.IsConnect = IsConenct;
            if (IsConnect)
            {
                _FpvScreen.SetStateWait();
                // The blur value follows the expansion flag: true while collapsed, false while
                // expanded.
                if (!IsFPVScreenExpand)
                {
                    EventMachine.SendEvent(CommonEventID.Event_Effect_FPVFnuzzy, true);
                }
                else
                {
                    EventMachine.SendEvent(CommonEventID.Event_Effect_FPVFnuzzy, false);
                }
            }
            // When disconnected, the screen only returns to normal and no blur event is sent.
            if (!IsConnect)
            {
                _FpvScreen.SetStateNormal();
            }
        }

        private void OnRobotControl(params object[] args)
        {
            // args[1] to args[4] are floats and args[5], args[6] bools passed straight to
            // SendPose, while args[0] is the fire flag sent as 1 or 0.
            mController.SendPose((float)args[1], (float)args[2], (float)args[3], (float)args[4], (bool)args[5], (bool)args[6], 0ul, 0ul);
            bool fire = (bool)args[0];
            mController.SendFire(fire ? 1 : 0, 0);
        }

        public void OnExistButtonClick()
        {
            // Only sends false; this panel changes its own state when EventID_FPVPanelExpand
            // reaches OnFPVExpand.
            EventMachine.SendEvent(Module.Battle.BattleEventID.EventID_FPVPanelExpandUI, false);
        }

        private void OnFPVExpand(params object[] args)
        {
            bool fpvExpand = (bool)args[0];
            this.IsFPVScreenExpand = fpvExpand;

            if (IsFPVScreenExpand)
            {
                // Expanded: multi-touch is on and driving is unlocked, but the gun stays locked in
                // both branches.
                Input.multiTouchEnabled = true;
                mController.ControlLock = false;
                mController.GunLock = true;

                _Joystick.gameObject.SetActive(true);
                transform.Find("HintText").gameObject.SetActive(true);
                transform.Find("BackImage").gameObject.SetActive(true);
                if (IsConnect)
                {
                    _FpvScreen.SetStateWait();
                    EventMachine.SendEvent(CommonEventID.Event_Effect_FPVFnuzzy, false);
                }

                EventMachine.SendEvent(CommonEventID.Event_RobotEnterFPV, true);
            }
            else
            {
                Input.multiTouchEnabled = false;
                // Collapsing locks driving again and hides the joystick, hint and background.
                mController.ControlLock = true;
                mController.GunLock = true;
                _Joystick.gameObject.SetActive(false);
                transform.Find("HintText").gameObject.SetActive(false);
                transform.Find("BackImage").gameObject.SetActive(false);
                if (IsConnect)
                {
                    _FpvScreen.SetStateWait();
                    EventMachine.SendEvent(CommonEventID.Event_Effect_FPVFnuzzy, true);
                }
                EventMachine.SendEvent(CommonEventID.Event_RobotEnterFPV, false);
            }
        }

        private void OnUIViewClose(params object[] args)
        {
            ModuleType moduleType = (ModuleType)args[0];
            // Only the close of MT_FPVTool resets the screen; other module types are ignored.
            if (moduleType == ModuleType.MT_FPVTool)
            {
                _FpvScreen.SetStateNormal();
                // Normal then wait resets the screen, and blur is sent as true whatever the
                // connection or expansion flags hold.
                _FpvScreen.SetStateWait();
                EventMachine.SendEvent(CommonEventID.Event_Effect_FPVFnuzzy, true);
            }
        }
    }
}
