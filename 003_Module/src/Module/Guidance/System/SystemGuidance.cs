/*
 * Drives the first-run guidance as a state machine running none, start, device activation, motor
 * address, armour address, finish and end. Handlers on the event bus record per-step outcomes in
 * mSteps, and update runs the current state, whose Execute polls those outcomes and advances. The
 * step states store a number in the GuidanceStep statistic so OnEnterGuidance can resume a stored
 * step. They also send a step index that the view plays as an animation. start must run before
 * update because it builds the machine, and stop unregisters the same handlers.
 */
using Base.AppService;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using System.Collections.Generic;

namespace Module.Guidance.System {
    public class SystemGuidance : LOGIC.ISystem {
        /// <summary>
        /// The numeric values matter because OnGuidanceStep casts an incoming int to this enum, so
        /// 3 means failure.
        /// </summary>
        private enum StepState {
            none = 0,
            executing,
            success,
            failure,
        }

        /// <summary>
        /// Outcome per step name. The states index it directly, and reading an absent key from a
        /// Dictionary throws, so InitilizeStep seeds the names they read.
        /// </summary>
        private Dictionary<string, StepState> mSteps = new Dictionary<string, StepState>();
        /// <summary>
        /// Last seen value of the global guidance flag; update compares against it to detect a
        /// change.
        /// </summary>
        bool mOldIsInGuidanceState = false;
        StateMachine<SystemGuidance> mStateMachine;
        /// <summary>
        /// Set by the need-device-activation event and cleared on entering StateNone; StateStart
        /// and StateDeviceActivation branch on it.
        /// </summary>
        bool mIsNeedDeviceActivation = false;

        public void start() {
            InitilizeState();
            EventMachine.Register(CommonEventID.Event_Logic_EnterGuidance, OnEnterGuidance);
            EventMachine.Register(CommonEventID.Event_GuidanceStep, OnGuidanceStep);
            EventMachine.Register(GuidanceEventID.EventID_UI2GuidanceActive, OnGuidanceActive);
            EventMachine.Register(GuidanceEventID.EventID_UI2GuidanceState, OnChangeGuidanceState);
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
            EventMachine.Register(CommonEventID.Event_NeedDeviceAction, OnNeedDeviceAction);
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
        }
        public void update() {
            // Edge detection on the global flag, skipped while upgrading; the stored value is also
            // left alone then, so a change during an upgrade is seen once upgrading ends. Only a
            // change to true sends the guidance event; a change to false is just recorded.
            if (GlobeValue.IsInGuidanceState != mOldIsInGuidanceState && !GlobeValue.IsInUpgrading) {
                mOldIsInGuidanceState = GlobeValue.IsInGuidanceState;
                if (GlobeValue.IsInGuidanceState) {
                    EventMachine.SendEvent(CommonEventID.Event_Logic_Guidance, true);
                }
            }
            // Runs the current state's Execute each frame; this is where the step states poll
            // mSteps.
            mStateMachine.Update();
        }
        public void stop() {
            EventMachine.Unregister(CommonEventID.Event_Logic_EnterGuidance, OnEnterGuidance);
            EventMachine.Unregister(CommonEventID.Event_GuidanceStep, OnGuidanceStep);
            EventMachine.Unregister(GuidanceEventID.EventID_UI2GuidanceActive, OnGuidanceActive);
            EventMachine.Unregister(GuidanceEventID.EventID_UI2GuidanceState, OnChangeGuidanceState);
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
            EventMachine.Unregister(CommonEventID.Event_NeedDeviceAction, OnNeedDeviceAction);
            EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, OnLogicStateChange);
        }

        /// <summary>
        /// Arguments are a step name and an int status; for example ("DeviceConnect", 3) marks that
        /// step as failure.
        /// </summary>
        void OnGuidanceStep(params object[] args) {
            string activity = (string)args[0];
            StepState flag = (StepState)args[1];
            mSteps[activity] = flag;
        }

        private void OnEnterGuidance(params object[] args) {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open,COMMON.ModuleType.MT_Guidance);
            // The stored GuidanceStep number is cast to state; only DeviceActivation, MotorAddress
            // and AmorAddress are resumed directly, and every other value restarts from start.
            state step = (state)StatisticManager.GetStatisticValue(StatisticType.GuidanceStep);

            switch (step) {
                case state.DeviceActivation:
                    mStateMachine.ChangeState(state.DeviceActivation);
                    break;
                case state.MotorAddress:
                    mStateMachine.ChangeState(state.MotorAddress);
                    break;
                case state.AmorAddress:
                    mStateMachine.ChangeState(state.AmorAddress);
                    break;
                default:
                    mStateMachine.ChangeState(state.start);
                    break;
            }
        }

        void OnChangeGuidanceState(params object[] args) {
            mStateMachine.ChangeState((state)args[0]);
        }
        void OnGuidanceActive(params object[] args) {
            // The chosen step goes out as text on a general guidance event; only the armour step
            // also opens its address view here.
            EventMachine.SendEvent(COMMON.CommonEventID.Event_Guidance, args[0].ToString());
            if ((state)args[0] == state.AmorAddress) {//装甲板地址确认时，要打开装甲板地址确认视图
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, COMMON.ModuleType.MT_ArmorAddress);
            }
        }
        /// <summary>
        /// A disconnect during the motor or armour step shows a prompt. Confirming it closes that
        /// step's address view and shows the failure page. Disconnects during activation and the
        /// other states are ignored. A connect while no guidance runs resumes one left at the motor
        /// or armour step.
        /// </summary>
        void OnRobotIsConnect(params object[] args) {
            state current = (state)mStateMachine.CurrentStateKey();
            bool isConnect = (bool)args[0];
            if (!isConnect) {
                switch (current) {
                    case state.DeviceActivation:
                        break;
                    case state.AmorAddress:
                        InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("guidance_disconnect_info"), () => {
                            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, COMMON.ModuleType.MT_ArmorAddress);
                            EventMachine.SendEvent(GuidanceEventID.EventID_GuidanceFailure);
                        }, Languages.GetTextByKey("guidance_disconnect_info_title"), Languages.GetTextByKey("guidance_disconnect_info_button"));
                        break;
                    case state.MotorAddress:
                        InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("guidance_disconnect_info"), () => {
                            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, COMMON.ModuleType.MT_MotorAddress);
                            EventMachine.SendEvent(GuidanceEventID.EventID_GuidanceFailure);
                        }, Languages.GetTextByKey("guidance_disconnect_info_title"), Languages.GetTextByKey("guidance_disconnect_info_button"));
                        break;
                }
            } else {
                // Resuming only raises the global flag, and only while the machine is idle; update
                // notices the change on a later frame and sends the guidance event.
                int guidanceStep = StatisticManager.GetStatisticValue(StatisticType.GuidanceStep);
                if (current == state.none && (guidanceStep == (int)state.MotorAddress || guidanceStep == (int)state.AmorAddress)) {
                    GlobeValue.IsInGuidanceState = true;
                }
            }
        }
        void OnNeedDeviceAction(params object[] args) {
            mIsNeedDeviceActivation = true;
        }
        void OnLogicStateChange(params object[] args) {//在登录和注册状态下进入针对首次连接且需要引导的状态，直接结束引导。
            // Matches the runtime type name as a string, so renaming or moving that nested class
            // stops this from matching. The idle check keeps StateEnd's cleanup from running when
            // no guidance is active.
            if ((string)args[0] == "LOGIC.LogicState+StateLoginAndRegister" && (state)mStateMachine.CurrentStateKey() != state.none ) {
                mStateMachine.ChangeState(state.end);
            }
        }

        /// <summary>
        /// Resets all five step outcomes to none; StateNone.Enter calls it, so each return to idle
        /// clears the previous run.
        /// </summary>
        void InitilizeStep() {
            mSteps.Clear();
            mSteps["DeviceConnect"] = StepState.none;
            mSteps["DeviceActivation"] = StepState.none;
            mSteps["MotorAddress"] = StepState.none;
            mSteps["AmorAddress"] = StepState.none;
            mSteps["Finish"] = StepState.none;
        }

        /// <summary>
        /// Registers each state class under its key and starts idle; until this runs, mStateMachine
        /// is null and update would throw.
        /// </summary>
        void InitilizeState() {
            mStateMachine = new StateMachine<SystemGuidance>(this);
            mStateMachine.Add<StateNone>(state.none);
            mStateMachine.Add<StateStart>(state.start);
            mStateMachine.Add<StateDeviceActivation>(state.DeviceActivation);
            mStateMachine.Add<StateMotorAddress>(state.MotorAddress);
            mStateMachine.Add<StateAmorAddress>(state.AmorAddress);
            mStateMachine.Add<StateFinish>(state.Finish);
            mStateMachine.Add<StateEnd>(state.end);
            mStateMachine.SetCurrentState(state.none);
        }

        /// <summary>
        /// Idle state. Leaving it, whatever the target, tells the view to play step 0.
        /// </summary>
        class StateNone : State<SystemGuidance> {
            public override void Enter(SystemGuidance root) {
                root.InitilizeStep();
                root.mIsNeedDeviceActivation = false;
                bool isLogin = BRIREREL.Foundations.Singleton<AccountManager>.Instance.isLogin;
            }
            public override void Exit(SystemGuidance root) {
                EventMachine.SendEvent(GuidanceEventID.EventID_GuidanceStartStep, 0);
            }
        }

        /// <summary>
        /// Waits for a steady connection. While connected it counts down 5 seconds, then moves to
        /// activation if activation was requested and ends guidance if the time runs out.
        /// </summary>
        class StateStart : State<SystemGuidance> {
            /// <summary>
            /// Seconds left. It is reset to 5 on enter and whenever the link drops, so the timeout
            /// needs 5 connected seconds in a row.
            /// </summary>
            float mClock = 5;
            IControl mController;
            public override void Enter(SystemGuidance root) {
                StatisticManager.Set(StatisticType.GuidanceStep, 1);
                mClock = 5;
                BRIRERELFunctionEnableParamValue value = new BRIRERELFunctionEnableParamValue();
                // Turned off for the whole guidance; StateEnd.Exit turns it back on.
                value.SetFunctionEnable(BRIRERELRmEnableFunctionType.RmFunctionTypeUAV2HostDetection, false);
                mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Bluetooth);
                mController.SendRobomasterSystemFunctionEnable(value);
                EventMachine.SendEvent(CommonEventID.Event_TryShowQuestionnairePanel);
            }
            public override void Execute(SystemGuidance root) {
                if (mController.IsConnect()) {
                    // mClock is exactly 5 only on the first connected frame after enter or a drop;
                    // one 0.016 s frame later it is 4.984. So the waiting dialog is shown once for
                    // each connected stretch.
                    if (mClock == 5)
                        Waitting.ShowWaitting(COMMON.Languages.GetTextByKey("guidance_waiting_info1"));
                    if (root.mIsNeedDeviceActivation) {
                        root.mStateMachine.ChangeState(state.DeviceActivation);
                        Waitting.CloseWitting();
                    }
                    if (mClock <= 0) {
                        root.mStateMachine.ChangeState(state.end);
                        Waitting.CloseWitting();
                    }                   
                    mClock -= UnityEngine.Time.deltaTime;
                } else {
                    mClock = 5;
                }
                // Checked every frame whether connected or not; the view answers the failure event
                // by requesting state end.
                if (root.mSteps["DeviceConnect"] == StepState.failure) {
                    EventMachine.SendEvent(GuidanceEventID.EventID_GuidanceFailure);
                }
            }
        }

        class StateDeviceActivation : State<SystemGuidance> {
            public override void Enter(SystemGuidance root) {
                StatisticManager.Set(StatisticType.GuidanceStep, 2);
                EventMachine.SendEvent(GuidanceEventID.EventID_GuidanceStartStep, 1);
                // Only a step already marked executing stays here and raises the global activating
                // flag; otherwise activation is skipped straight to motor address.
                if (root.mSteps["DeviceActivation"] == StepState.executing) {
                    GlobeValue.IsDeviceActivating = true;
                } else
                    root.mStateMachine.ChangeState(state.MotorAddress);
            }
            public override void Execute(SystemGuidance root) {
				//如果设备已经在设备激活中激活成功则 引导中不需要再次激活，引导使用的激活已激活，也需要跳过
                if (root.mSteps["DeviceActivation"] == StepState.success || !root.mIsNeedDeviceActivation)
                    root.mStateMachine.ChangeState(state.MotorAddress);
            }
        }

        /// <summary>
        /// Stays until the motor address step reports success; the disconnect prompt in
        /// OnRobotIsConnect is the path out on failure.
        /// </summary>
        class StateMotorAddress : State<SystemGuidance> {
            public override void Enter(SystemGuidance root) {
                StatisticManager.Set(StatisticType.GuidanceStep, 3);
                EventMachine.SendEvent(GuidanceEventID.EventID_GuidanceStartStep, 2);
            }
            public override void Execute(SystemGuidance root) {
                if (root.mSteps["MotorAddress"] == StepState.success) {
                    root.mStateMachine.ChangeState(state.AmorAddress);
                }
            }
        }

        /// <summary>
        /// Same pattern as the motor step, moving to finish once the armour step reports success.
        /// </summary>
        class StateAmorAddress : State<SystemGuidance> {
            public override void Enter(SystemGuidance root) {
                StatisticManager.Set(StatisticType.GuidanceStep, 4);
                EventMachine.SendEvent(GuidanceEventID.EventID_GuidanceStartStep, 3);
            }
            public override void Execute(SystemGuidance root) {
                if (root.mSteps["AmorAddress"] == StepState.success) {
                    root.mStateMachine.ChangeState(state.Finish);
                }
            }
        }

        /// <summary>
        /// Has no Execute, so it stays until a state change is requested from outside, such as the
        /// view's end request.
        /// </summary>
        class StateFinish : State<SystemGuidance> {
            public override void Enter(SystemGuidance root) {
                StatisticManager.Set(StatisticType.GuidanceStep, 5);
                // Sends index 5 rather than 4; the view ignores a 5 while it shows its failure
                // page.
                EventMachine.SendEvent(GuidanceEventID.EventID_GuidanceStartStep, 5);
            }
        }
        /// <summary>
        /// Pass-through state: entering switches straight to none, and the cleanup sits in Exit,
        /// which runs as the machine leaves end.
        /// </summary>
        class StateEnd : State<SystemGuidance> {
            public override void Enter(SystemGuidance root) {
                root.mStateMachine.ChangeState(state.none);
            }
            public override void Exit(SystemGuidance root) {
                // Clears guidance mode and closes the guidance view.
                EventMachine.SendEvent(CommonEventID.Event_Logic_Guidance, false);
                EventMachine.SendEvent(CommonEventID.Event_UIView_Close, COMMON.ModuleType.MT_Guidance);
                //引导结束之后再激活遥控器拍摄模式限制
                BRIRERELFunctionEnableParamValue value = new BRIRERELFunctionEnableParamValue();
                value.SetFunctionEnable(BRIRERELRmEnableFunctionType.RmFunctionTypeUAV2HostDetection, true);
                ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Bluetooth).SendRobomasterSystemFunctionEnable(value);
            }
        }
    }
}
