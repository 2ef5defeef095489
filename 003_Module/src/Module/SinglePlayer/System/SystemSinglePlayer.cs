/*
 * Runs the single-player mode as a state machine. start opens the mode's UI view and registers
 * five states, update ticks the machine, and stop parks it in an empty state, closes the view and
 * deletes the mode's cached data. Initialize and Ready each move on from their Execute, so the
 * mode reaches Play without waiting for input. Initialize stores the controller on the root, where
 * later states reach it. Ready pushes the judge configuration and reports the connection. Play
 * adds UI event handlers, controller listeners and setting listeners in Enter and removes the same
 * ones in Exit, relaying robot data out as events and UI commands in to the controller.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using System.Collections.Generic;
using System;
using UI;
using UnityEngine;
using LOGIC;
using Base;

namespace Module.SinglePlayer.System
{
    public class SystemSinglePlayer : ISystem
    {
        /// <summary>
        /// Keys for the states held by mStateMachine. None has no behaviour and is where stop sends
        /// the machine to leave whichever state is running.
        /// </summary>
        private enum State
        {
            Initialize,
            Ready,
            Play,
            End,
            None
        }

        /// <summary>
        /// Created only in start, so start has to run before update or stop, or those calls
        /// dereference null.
        /// </summary>
        protected StateMachine<SystemSinglePlayer> mStateMachine;

        /// <summary>
        /// Assigned in StateInitialize.Enter. Ready and Play reach it through the root instance
        /// they receive.
        /// </summary>
        protected IControl mController;

        /// <summary>
        /// Chosen once, when the object is constructed, from the global simulator flag, and handed
        /// to ControllerFactory in Initialize.
        /// </summary>
        ConnectMode mode = COMMON.GlobeValue.IsSimulator ? ConnectMode.LocalSimulator : ConnectMode.SerialPort;

        /// <summary>
        /// Created when the instance is constructed, not in start. Ready adds its timer node under
        /// it, and stop deletes it.
        /// </summary>
        private Data mCacheData = DataPool.CreateChildData("SinglePlayerModul", 0);

        public void start()
        {
            // The loading tip and the UI view are set up before the state machine exists, so the
            // view opens even before any state has entered.
            COMMON.Loading.SetTipInfo(ModuleType.MT_SinglePlayer);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_SinglePlayer);
            mStateMachine = new StateMachine<SystemSinglePlayer>(this);
            // RegisterStates is virtual. An override has to add its states and set a current one,
            // as the base version does at its end.
            RegisterStates();
        }

        public void update()
        {
            mStateMachine.Update();
        }

        public void stop()
        {
            // Switching to the empty None state moves the machine off the running state before the
            // view is closed and the cached data is deleted.
            mStateMachine.ChangeState(State.None);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_SinglePlayer);
            DataPool.DeleteChild(mCacheData);
        }

        protected virtual void RegisterStates()
        {
            mStateMachine.Add(State.Initialize, new StateInitialize());
            mStateMachine.Add(State.Ready, new StateReady());
            mStateMachine.Add(State.Play, new StatePlay());
            mStateMachine.Add(State.End, new StateEnd());
            mStateMachine.Add(State.None, new StateNone());


            // The starting state is set only after all five states are added, so every later
            // ChangeState target already exists.
            mStateMachine.SetCurrentState(State.Initialize);
        }

        /// <summary>
        /// Creates the controller and opens its connection, then hands over to Ready at once.
        /// </summary>
        private class StateInitialize : State<SystemSinglePlayer>
        {
            public override void Enter(SystemSinglePlayer root)
            {
                // Sets the loading value to 1 before the controller is requested.
                COMMON.Loading.SetValue(1);
                // The controller type depends on mode: a local simulator or a serial port. The
                // connection is started here, and Ready later checks IsConnect on the same
                // controller.
                root.mController = ControllerFactory.GetControl(root.mode);
                root.mController.CreateConnect("VirtualRobot", "Unreal Tournament");
            }

            public override void Execute(SystemSinglePlayer root)
            {
                // There is no waiting condition, so the first Execute moves straight on to Ready.
                root.mStateMachine.ChangeState(State.Ready);
            }
        }

        /// <summary>
        /// Publishes the mode's starting settings and connection status and sends configuration to
        /// the robot, then moves to Play.
        /// </summary>
        private class StateReady : State<SystemSinglePlayer>
        {
            Data mTimmerData;

            public override void Enter(SystemSinglePlayer root)
            {
                // Creates a child named ReadyTimmer under the module's cached data, holding 2f.
                mTimmerData = root.mCacheData.CreatChildData("ReadyTimmer", 2f);

                EventMachine.SendEvent(SPEventID.Event_StateReady);
                // BloodCalcEnable is read as an int from the single-player configuration and
                // forwarded. Play later listens on the same key and forwards changes as they come.
                int isblood = ConfigurationManager.GetValue<int>("SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value");
                EventMachine.SendEvent(SPEventID.Event_BloodEnable, isblood);
                EventMachine.SendEvent(SPEventID.Event_AssistedDrivingEnable, SettingManager.GetValue<bool>("Display", "AssistedDriving"));
                // When connected, only a statistic is counted. Otherwise a prompt is shown whose
                // confirm callback opens the RM connection view, and a not-connected statistic is
                // counted.
                if (root.mController.IsConnect())
                {
                    StatisticManager.Count(StatisticType.SinglePlayerConnected);
                }
                else
                {
                    InfoShow.ShowSelectPrompt(Languages.GetTextByKey("single_device_not_connect"), () =>
                    {
                        EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);
                    }, null, Languages.GetTextByKey("common_popup_normal"), "", Languages.GetTextByKey("setting_connect_desc"));
                    StatisticManager.Count(StatisticType.SinglePlayerNotConnected);
                }


                Debug.Log("下发配置表");
                // Sends the whole single-player configuration table and ignores the reply. Play
                // repeats this same send on reconnect and on some setting changes.
                root.mController.SendJudgeConfiguration(ConfigurationManager.GetConfigurationTable(ConfigurationType.SinglePlayer), (value) =>
                {
                  
                });
                
                root.mController.SendCurrState(BRIRERELAppPage.APP_MULTIPLAYER, BRIRERELAppScene.SCENE_DEFAULT);
            }

            public override void Execute(SystemSinglePlayer root)
            {
                // No condition is checked, so Play begins on the next Execute.
                root.mStateMachine.ChangeState(State.Play);
            }
        }

        /// <summary>
        /// Active gameplay state. mRoot keeps the root because the event and listener callbacks
        /// receive only their arguments, not the system.
        /// </summary>
        private class StatePlay : State<SystemSinglePlayer>
        {

            SystemSinglePlayer mRoot;

            Data mCameraDigitalZoomData;

            /// <summary>
            /// Last fire flag received from the UI in OnControl.
            /// </summary>
            bool mIsFire;

            public override void Enter(SystemSinglePlayer root)
            {
                mRoot = root;

                EventMachine.SendEvent(SPEventID.Event_StatePlay);
                // Both connection handlers are called once with the current status, so the UI
                // matches the robot before any change notification arrives. params wraps the
                // single bool into args[0].
                OnRobotConnect(root.mController.IsConnect());
                // The gimbal counts as connected when Gimbal appears in the controller's working
                // device list.
                OnGimbalConnection(root.mController.GetWorkingDeviceIDList().Contains(BRIRERELRobotDeviceType.Gimbal));
                // Each Register here has a matching Unregister in Exit. A new handler needs both,
                // or it keeps firing after Play is left.
                EventMachine.Register(SPEventID.Event_UIControl, OnControl);
                EventMachine.Register(SPEventID.Event_UIVisionDistance, OnVisionDistance);
                EventMachine.Register(SPEventID.Event_UIEnd, OnEnd);
                EventMachine.Register(SPEventID.Event_RobotRevied, OnRobotRevied);
                EventMachine.Register(SPEventID.Event_UI2RobotCameraDigitalZoom, OnRobotCameraDigitalZoom);
                EventMachine.Register(SPEventID.Event_UI2RobotCameraMode, OnSetCameraMode);
                EventMachine.Register(SPEventID.Event_UI2RobotCustomSkill, OnCustomSkill);
                EventMachine.Register(SPEventID.Event_UI2RobotControlClaw, OnControlClaw);
                EventMachine.Register(SPEventID.Event_UI2Pause, OnPause);
                EventMachine.Register(SPEventID.Event_UI2AutoFollow, OnAutoFollow);

                // Listeners are added with this as owner. Exit removes the same key, handler and
                // owner triples.
                root.mController.AddListener(BRIRERELKeys.Connection, OnRobotConnect, this);
                root.mController.AddListener(BRIRERELKeys.RobomasterArmor, OnSendArmorUnderAttack, this);
                root.mController.AddListener(BRIRERELKeys.RobomasterFire, OnGunFire, this);
                root.mController.AddListener(BRIRERELKeys.RobomasterInfraredRay, OnRobotInfraredRayHited, this);
                root.mController.AddListener(BRIRERELKeys.RobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP, this);
                root.mController.AddListener(BRIRERELKeys.RobomasterSystemTotalHP, OnRobomasterSystemTotalHP, this);
                root.mController.AddListener(BRIRERELKeys.RobomasterCameraDigitalZoom, OnRobotCameraDigitalZoomChange, this);
                root.mController.AddListener(BRIRERELKeys.RobomasterLaserPosition, OnRobotLaserPositionUpdate, this);
                root.mController.AddListener(BRIRERELKeys.RobomasterCustomSkill, OnCustomSkillStateUpdate, this);
                root.mController.AddListener(BRIRERELKeys.RobomasterClawConnection, OnRobomasterClawConnection, this);
                root.mController.AddListener(BRIRERELKeys.RobomasterArmConnection, OnRobomasterArmConnection, this);
                root.mController.AddListener(BRIRERELKeys.GimbalConnection, OnGimbalConnection, this);
                root.mController.AddListener(BRIRERELKeys.VisionMarker, OnVisionMarkerRunningStatus, this);
                root.mController.AddListener(BRIRERELKeys.RobomasterBuffActive, OnRobotBuffActive, this);
                // Reads the current HP values through the same handlers, so Live and MaxLive start
                // from the robot's values rather than the 1200 defaults.
                root.mController.GetAvailableValue(BRIRERELKeys.RobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP);
                root.mController.GetAvailableValue(BRIRERELKeys.RobomasterSystemTotalHP, OnRobomasterSystemTotalHP);

                // Gimbal mode comes from the Control setting. Zoom is reset to 100, control and
                // gun are unlocked, safe mode is set to LV2 and detection is turned off. Exit
                // re-locks and sets LV0.
                root.mController.GimbalControlMode = SettingManager.GetValue<int>("Control", "Controller");
                root.mController.SendCameraDigitalZoom(100);
                root.mController.ControlLock = false;
                root.mController.GunLock = false;
                root.mController.SendSystemSafeMode(BRIRERELSystemSafeMode.SYSTEM_SAFE_MODE_LV2);
                root.mController.SendDetectionEnable(BRIRERELDetectionType.NONE);

                // Configuration and setting listeners. Changes to Gun or OverheatIncrease resend
                // the whole configuration table rather than a single value.
                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value").StartListener(OnControlGunype);
                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value").StartListener(OnBloodEnable);
                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "OverheatIncrease", "value").StartListener(OnOverheatIncrease);
                SettingManager.GetSettingData("Control", "Controller").StartListener(OnControlGimbalTypeChange);
                SettingManager.GetSettingData("Display", "RobotColor").StartListener(OnLightColorChange);
                SettingManager.GetSettingData("Display", "AssistedDriving").StartListener(OnAssistedDrivingEnable);

                Application.targetFrameRate = 60;
            }

            /// <summary>
            /// Mirrors Enter: removes every event, listener and setting subscription and puts the
            /// robot back into a locked state.
            /// </summary>
            public override void Exit(SystemSinglePlayer root)
            {
                EventMachine.Unregister(SPEventID.Event_UIControl, OnControl);
                EventMachine.Unregister(SPEventID.Event_UIVisionDistance, OnVisionDistance);
                EventMachine.Unregister(SPEventID.Event_UIEnd, OnEnd);
                EventMachine.Unregister(SPEventID.Event_RobotRevied, OnRobotRevied);
                EventMachine.Unregister(SPEventID.Event_UI2RobotCameraDigitalZoom, OnRobotCameraDigitalZoom);
                EventMachine.Unregister(SPEventID.Event_UI2RobotCameraMode, OnSetCameraMode);
                EventMachine.Unregister(SPEventID.Event_UI2RobotCustomSkill, OnCustomSkill);
                EventMachine.Unregister(SPEventID.Event_UI2RobotControlClaw, OnControlClaw);
                EventMachine.Unregister(SPEventID.Event_UI2Pause, OnPause);
                EventMachine.Unregister(SPEventID.Event_UI2AutoFollow, OnAutoFollow);
                root.mController.RemoveListener(BRIRERELKeys.Connection, OnRobotConnect, this);
                root.mController.RemoveListener(BRIRERELKeys.RobomasterArmor, OnSendArmorUnderAttack, this);
                root.mController.RemoveListener(BRIRERELKeys.RobomasterFire, OnGunFire, this);
                root.mController.RemoveListener(BRIRERELKeys.RobomasterInfraredRay, OnRobotInfraredRayHited, this);
                root.mController.RemoveListener(BRIRERELKeys.RobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP, this);
                root.mController.RemoveListener(BRIRERELKeys.RobomasterSystemTotalHP, OnRobomasterSystemTotalHP, this);
                root.mController.RemoveListener(BRIRERELKeys.RobomasterCameraDigitalZoom, OnRobotCameraDigitalZoomChange, this);
                root.mController.RemoveListener(BRIRERELKeys.RobomasterLaserPosition, OnRobotLaserPositionUpdate, this);
                root.mController.RemoveListener(BRIRERELKeys.RobomasterCustomSkill, OnCustomSkillStateUpdate, this);
                root.mController.RemoveListener(BRIRERELKeys.RobomasterClawConnection, OnRobomasterClawConnection, this);
                root.mController.RemoveListener(BRIRERELKeys.RobomasterArmConnection, OnRobomasterArmConnection, this);
                root.mController.RemoveListener(BRIRERELKeys.GimbalConnection, OnGimbalConnection, this);
                root.mController.RemoveListener(BRIRERELKeys.VisionMarker, OnVisionMarkerRunningStatus, this);
                root.mController.RemoveListener(BRIRERELKeys.RobomasterBuffActive, OnRobotBuffActive, this);


                // The zoom is reset to 100, control and gun are locked and safe mode drops to LV0,
                // so the robot stops answering input after Play ends.
                root.mController.SendCameraDigitalZoom(100);
                root.mController.ControlLock = true;
                root.mController.GunLock = true;
                root.mController.SendSystemSafeMode(BRIRERELSystemSafeMode.SYSTEM_SAFE_MODE_LV0);
                root.mController.SendDetectionEnable(BRIRERELDetectionType.NONE);

                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value").StopListener(OnControlGunype);
                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value").StopListener(OnBloodEnable);
                ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "OverheatIncrease", "value").StopListener(OnOverheatIncrease);
                SettingManager.GetSettingData("Control", "Controller").StopListener(OnControlGimbalTypeChange);
                SettingManager.GetSettingData("Display", "RobotColor").StopListener(OnLightColorChange);
                SettingManager.GetSettingData("Display", "AssistedDriving").StopListener(OnAssistedDrivingEnable);
            }

            void OnControlGimbalTypeChange(object type)
            {
                // The setting value must be a boxed int. Any other boxed type throws
                // InvalidCastException on the unbox.
                mRoot.mController.GimbalControlMode = (int)type;
            }

            void OnLightColorChange(object colstr)
            {
                // The color setting arrives as a string and is converted to a Color before it is
                // sent.
                mRoot.mController.SendRobotColor(MathHelpers.String2Color((string)colstr));
            }

            void OnControlGunype(object type)
            {
                // A gun type change resends the full table and then the current page and scene,
                // the same pair that Ready sends.
                mRoot.mController.SendJudgeConfiguration(ConfigurationManager.GetConfigurationTable(ConfigurationType.SinglePlayer), (value) =>
                {                
                });
                mRoot.mController.SendCurrState(BRIRERELAppPage.APP_MULTIPLAYER, BRIRERELAppScene.SCENE_DEFAULT);
            }

            void OnBloodEnable(object type)
            {
                EventMachine.SendEvent(SPEventID.Event_BloodEnable, type);
            }

            private void OnOverheatIncrease(object type)
            {
                Debug.Log("OverheatIncrease");
                mRoot.mController.SendJudgeConfiguration(ConfigurationManager.GetConfigurationTable(ConfigurationType.SinglePlayer), (value) =>
                {
                });
            }

            void OnAssistedDrivingEnable(object type)
            {
                Debug.Log("OnAssistedDrivingEnable");
                EventMachine.SendEvent(SPEventID.Event_AssistedDrivingEnable, type);
            }

            void OnControl(params object[] args)
            {
                // args[0] must be a bool. true sends SendFire(1) and false sends SendFire(0).
                mIsFire = (bool)args[0];
                mRoot.mController.SendFire(mIsFire ? 1 : 0);
            }

            void OnVisionDistance(params object[] args)
            {
                // args[0] has to be a boxed float. A boxed double or int would throw when unboxed.
                mRoot.mController.SendVisionTrackingDistance((float)args[0]);
            }

            void OnEnd(params object[] args)
            {
                mRoot.mStateMachine.ChangeState(State.End);
            }

            void OnSetCameraMode(params object[] args)
            {
                int mode = (int)args[0];

                // The int from the UI is cast straight to CameraMode with no range check.
                VirtualCamera.Instance.Mode = (CameraMode)mode;
            }

            void OnCustomSkill(params object[] args)
            {
                // args[0] selects start or stop, and args[1] is a callback handed to the
                // controller in either case.
                bool isState = (bool)args[0];
                Action<bool> back = (Action<bool>)args[1];
                if (isState)
                {
                    mRoot.mController.SendCustomSkill(back);
                }
                else
                {
                    mRoot.mController.StopCustomSkill(back);
                }
            }

            void OnControlClaw(params object[] args)
            {
                // Expects two boxed floats, passed in order to SendControlClaw.
                mRoot.mController.SendControlClaw((float)args[0], (float)args[1]);
            }
            void OnPause(params object[] args)
            {
                // A pause with true sets ControlLock and blocks robot control. false releases it.
                mRoot.mController.ControlLock = (bool)args[0];
            }
            void OnRobotBuffActive(params object[] args)
            {
                // Takes four values in the order sender, buff, skill source, active. The event
                // reorders them to buff, active, sender and drops fromSkill.
                int senderID = (int)args[0];
                int buffID = (int)args[1];
                int fromSkill = (int)args[2];
                bool isActive = (bool)args[3];
                Debug.LogWarning("single -----> OnRobotBuffActive: senderID:" + senderID + ",buffID:" + buffID + ",fromSkill:" + fromSkill + ",isActive:" + isActive);
                EventMachine.SendEvent(SPEventID.Event_RobotBuff, buffID, isActive, senderID);
            }

            void OnRobomasterClawConnection(params object[] args)
            {
                bool connect = (bool)args[0];
                EventMachine.SendEvent(CommonEventID.Event_RobotClawConnect, connect);
            }            
            void OnRobomasterArmConnection(params object[] args)
            {
                bool connect = (bool)args[0];
                EventMachine.SendEvent(CommonEventID.Event_RobotArmConnect, connect);
            }

            void OnGimbalConnection(params object[] args)
            {
                bool connect = (bool)args[0];
                EventMachine.SendEvent(CommonEventID.Event_RobotGimbalConnect, connect);
            }
            void OnAutoFollow(params object[] args)
            {
                bool isAutoOn = (bool)args[0];
                if (isAutoOn)
                {
                    VisionFollow.Open();
                }
                else
                {
                    VisionFollow.Close();
                }
            }
            public void OnRobotCameraDigitalZoom(params object[] args)
            {
                int value = (int)args[0];
                mRoot.mController.SendCameraDigitalZoom(value, true);
            }

            void OnRobotConnect(params object[] args)
            {
                // Acts only on a connect. It restores safe mode LV2, resends the configuration and
                // the current page and scene, then revives the robot. A disconnect does nothing
                // here.
                if ((bool)args[0])
                {
                    mRoot.mController.SendSystemSafeMode(BRIRERELSystemSafeMode.SYSTEM_SAFE_MODE_LV2);
                    mRoot.mController.SendJudgeConfiguration(ConfigurationManager.GetConfigurationTable(ConfigurationType.SinglePlayer), (value) =>
                    {
                    });
                    mRoot.mController.SendCurrState(BRIRERELAppPage.APP_MULTIPLAYER, BRIRERELAppScene.SCENE_DEFAULT);
                    mRoot.mController.SetRobotState(RobotState.Revive);
                }
            }

            void OnSendArmorUnderAttack(params object[] args)
            {
                // Reads three ints, but only the armor ID and state go into the hit event.
                int armorID = (int)args[0];
                int armorState = (int)args[1];
                int hitType = (int)args[2];

                EventMachine.SendEvent(CommonEventID.Event_RobotBeHited, armorID, armorState);
            }

            /// <summary>
            /// Forwards the sensor ID, status and hit count unchanged.
            /// </summary>
            public void OnRobotInfraredRayHited(params object[] args)
            {
                int sensorID = (int)args[0];
                int status = (int)args[1];
                int beHitedTimes = (int)args[2];

                EventMachine.SendEvent(CommonEventID.Event_RobotInfraredRayHited, sensorID, status, beHitedTimes);
            }

            public void OnRobomasterSystemCurrentHP(params object[] args)
            {
                // The HP arrives as a boxed float, so it is unboxed as float and then truncated.
                // For example, 1199.7f becomes 1199. Casting args[0] straight to int would throw.
                Live = (int)(float)args[0];
                Debug.Log("设置血量:" + Live);
            }

            public void OnRobomasterSystemTotalHP(params object[] args)
            {
                // Unboxed the same way as current HP. The setter then publishes the new maximum
                // with the current HP.
                MaxLive = (int)(float)args[0];
            }

            void OnRobotCameraDigitalZoomChange(params object[] args)
            {
                // args[0] must be a boxed int for the cast to succeed.
                EventMachine.SendEvent(CommonEventID.Event_RobotCameraDigitalZoom, (int)args[0]);
            }

            void OnRobotLaserPositionUpdate(params object[] args)
            {
                // args[0] must be a boxed Vector2.
                EventMachine.SendEvent(CommonEventID.Event_RobotLaserPosition, (Vector2)args[0]);
            }

            public void OnGunFire(params object[] args)
            {
                // args[0] must be a boxed int for the cast to succeed.
                EventMachine.SendEvent(CommonEventID.Event_RobotFire, (int)args[0]);
            }

            /// <summary>
            /// A revive requested by the UI uses ReviveWithWudi, while a reconnect in
            /// OnRobotConnect uses plain Revive.
            /// </summary>
            public void OnRobotRevied(params object[] args)
            {
                mRoot.mController.SetRobotState(RobotState.ReviveWithWudi);
            }

            void OnCustomSkillStateUpdate(params object[] args)
            {
                // Passes on the scratch state and the two corner location strings in the order
                // received.
                BRIRERELScratchState scratchState = (BRIRERELScratchState)args[0];
                string topRightLocation = (string)args[1];
                string bottomLeftLocation = (string)args[2];
                EventMachine.SendEvent(CommonEventID.Event_RobotCustomSkill, scratchState, topRightLocation, bottomLeftLocation);
            }
            void OnVisionMarkerRunningStatus(params object[] args)
            {
                // The same marker list instance is sent to both the debug-rect event and the draw
                // event.
                List<BRIRERELVisionRect> markers = (List<BRIRERELVisionRect>)args[0];
                EventMachine.SendEvent(CommonEventID.Event_UIView_MarkerDebugrect, markers);
                EventMachine.SendEvent(CommonEventID.Event_UIView_DrawMarkerRect, markers);
            }

            /// <summary>
            /// The setter clamps to the maximum known at that moment and publishes both values as
            /// floats. For example, with a max of 1200, setting 1500 stores 1200 and sends (1200f,
            /// 1200f).
            /// </summary>
            private int mLive = 1200;
            private int Live
            {
                get { return mLive; }
                set
                {
                    mLive = Mathf.Min(value, mMaxLive);
                    EventMachine.SendEvent(CommonEventID.Event_RobotHPChange, (float)mLive, (float)mMaxLive);
                }
            }

            /// <summary>
            /// The setter stores the new maximum without re-clamping mLive. With a live of 1200,
            /// setting the max to 800 sends (1200f, 800f).
            /// </summary>
            private int mMaxLive = 1200;
            private int MaxLive
            {
                get { return mMaxLive; }
                set
                {
                    mMaxLive = value;
                    EventMachine.SendEvent(CommonEventID.Event_RobotHPChange, (float)mLive, (float)mMaxLive);
                }
            }
        }

        /// <summary>
        /// On entry, only asks the logic layer to return to the menu.
        /// </summary>
        private class StateEnd : State<SystemSinglePlayer>
        {
            public override void Enter(SystemSinglePlayer root)
            {
                EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
            }
        }

        /// <summary>
        /// Empty state used by stop as the resting state.
        /// </summary>
        private class StateNone : State<SystemSinglePlayer>
        {
        }
    }
}
