/*
 * Drives the app's top-level flow through seven registered states: initialize, login and register,
 * guidance, firmware upgrade, menu, module and end. Start enters the initialize state. That state
 * adds services and starts systems, then after one second goes to the menu if an account is logged
 * in, or to login otherwise. Global events registered for the object's lifetime can move the
 * machine from any state. Most states load their own scene, register handlers or start systems in
 * Enter and undo them in Exit, and send a StateEnter event with their type name. Most exits also
 * turn the loading indicator on and reset its progress for the next scene load.
 */
using UI;
using COMMON;
using Base.AppService;
using Base.CONTROL;
using Base.TOOL;
using Base.UTIL;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Robot.Advance;
using BRIREREL.Features;
using Module.Account;
using Module.Questionnaire.System;
using Module.SystemCountryCode.System;
using Module.RMConnection.System;
using Module.Guidance.System;
using Module.FirmwareUpgrade.System;
using Module.Setting.System;
using Module.Tutorial.System;
using Module.ExtensionModule.System;
using System.Collections;
using UnityEngine;

namespace LOGIC
{
    public class LogicState : LogicRoot
    {
        /// <summary>
        /// Keys passed to the state machine. The coroutines below cast CurrentStateKey back to this
        /// enum, so only these keys may be registered.
        /// </summary>
        private enum State
        {
            GS_Initialize,
            GS_LoginAndRegister,
            GS_Guidance,
            GS_FirmwareUpgrade,
            GS_Menu,
            GS_Module,
            GS_End,
        }

        /// <summary>
        /// Each key maps to one fresh state object. ChangeState calls throughout this file use
        /// these keys.
        /// </summary>
        protected override void RegisterStates()
        {
            mStateMachine.Add(State.GS_Initialize, new StateInitialize());
            mStateMachine.Add(State.GS_LoginAndRegister, new StateLoginAndRegister());
            mStateMachine.Add(State.GS_Guidance, new StateGuidance());
            mStateMachine.Add(State.GS_FirmwareUpgrade, new StateFirmwareUpgrade());
            mStateMachine.Add(State.GS_Menu, new StateMenu());
            mStateMachine.Add(State.GS_Module, new StateModule());
            mStateMachine.Add(State.GS_End, new StateEnd());
        }

        /// <summary>
        /// Awake runs before Start, so by this point RegisterStates has already filled the machine
        /// and the initial key can be set.
        /// </summary>
        private void Start()
        {
            mStateMachine.SetCurrentState(State.GS_Initialize);
            EventMachine.Register(CommonEventID.Event_Logic_Guidance, OnEnterGuidanceState);
            EventMachine.Register(CommonEventID.Event_Logic_FirmwareUpgrade, OnEnterFirmwareUpgradeState);
            EventMachine.Register(CommonEventID.Event_Logic_TokenInvalid, OnTokenInvalid);
            EventMachine.Register(CommonEventID.Event_Logic_VersionComparison, OnVersionComparison);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_Logic_Guidance, OnEnterGuidanceState);
            EventMachine.Unregister(CommonEventID.Event_Logic_FirmwareUpgrade, OnEnterFirmwareUpgradeState);
            EventMachine.Unregister(CommonEventID.Event_Logic_TokenInvalid, OnTokenInvalid);
            EventMachine.Unregister(CommonEventID.Event_Logic_VersionComparison, OnVersionComparison);

            // Only the instance that is still the singleton uninitialises the shared service
            // manager. A duplicate destroyed in Awake also gets OnDestroy, and this check keeps it
            // from tearing down that manager.
            if (U3DSingleton<LogicRoot>.Instance == this)
            {
                BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.UnInitSingleton();
            }
        }

        /// <summary>
        /// args[0] must be a bool: true waits for login to be left, then goes to guidance; false
        /// goes straight to the menu. An empty array or a non-bool value throws.
        /// </summary>
        private void OnEnterGuidanceState(params object[] args)
        {
            if ((bool)args[0])
            {
                StartCoroutine(EnterGuidanceState());
                return;
            }
            ChangeState(State.GS_Menu);
        }

        /// <summary>
        /// Same bool convention as the guidance event: true enters the firmware upgrade state at
        /// once, false goes to the menu.
        /// </summary>
        private void OnEnterFirmwareUpgradeState(params object[] args)
        {
            if ((bool)args[0])
            {
                ChangeState(State.GS_FirmwareUpgrade);
                return;
            }
            ChangeState(State.GS_Menu);
        }

        private IEnumerator EnterGuidanceState()
        {
            // Polls every 0.25 s until the login state is left, then waits 1 s more. It goes to
            // guidance from whichever state login moved to; a first login is there already (its
            // Enter raised this event), and entering it again would reopen the guidance.
            while ((LogicState.State)mStateMachine.CurrentStateKey() == State.GS_LoginAndRegister)
            {
                yield return new WaitForSeconds(0.25f);
            }
            yield return new WaitForSeconds(1f);
            if ((LogicState.State)mStateMachine.CurrentStateKey() != State.GS_Guidance)
                ChangeState(State.GS_Guidance);
        }


        /// <summary>
        /// Sends the app back to login from whatever state is current.
        /// </summary>
        private void OnTokenInvalid(params object[] args)
        {
            ChangeState(State.GS_LoginAndRegister);
        }


        private void OnVersionComparison(params object[] args)
        {
            StartCoroutine(VersionComparisonInfoShow());
        }

        /// <summary>
        /// Checks every 0.25 s until the menu or a module is current, then sends the info event
        /// once. The flag is true for module and false for menu. Each OnVersionComparison call
        /// starts its own coroutine, so two events give two sends.
        /// </summary>
        private IEnumerator VersionComparisonInfoShow()
        {
            while (true)
            {
                var state = (LogicState.State)mStateMachine.CurrentStateKey();
                if (state == State.GS_Module || state == State.GS_Menu)
                {
                    EventMachine.SendEvent(CommonEventID.Event_Logic_VersionComparisonInfoShow, state == State.GS_Module);
                    break;
                }
                yield return new WaitForSeconds(0.25f);
            }
        }

        private class StateInitialize : State<LogicRoot>
        {
            /// <summary>
            /// Order matters here: services and managers are added before the systems that may use
            /// them start. The state transition is scheduled last.
            /// </summary>
            public override void Enter(LogicRoot root)
            {
                Input.gyro.enabled = false;
                root.gameObject.AddComponent<BRIREREL.Foundations.BRIRERELThreading>();
                // Reads Instance only for its side effect; the value is discarded.
                _ = BRIREREL.Foundations.BRIRERELThreading.Instance;
                root.gameObject.AddComponent<UnityOutLog>();
                root.gameObject.AddComponent<StandaloneControl>();
                FilesHelper.FilesCopy();
                root.gameObject.AddComponent<DalmeriaManager>();
                AccountManager.Instance.InitAccount();
                BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Init();
                BRIRERELNetworkManager.DefaultManager();
                BRIRERELCountryCodeManager.defaultManager();
                root.gameObject.AddComponent<BRIRERELControllerManager>();
                root.gameObject.AddComponent<BRIRERELAudioController>();
                root.gameObject.AddComponent<BRIRERELBulletinManager>();
                BRIRERELProductManager.defaultManager().Start();
                root.gameObject.AddComponent<BRIRERELUserGrowthManger>();
                // Parenting under root puts the controllers on a child of the persistent object,
                // so they survive scene loads with it.
                GameObject controlObj = new GameObject("Control");
                controlObj.transform.parent = root.transform;
                controlObj.AddComponent<RealController>();
                controlObj.AddComponent<UnRealController>();
                root.gameObject.AddComponent<BRIRERELSubscribeController>();
                root.gameObject.AddComponent<BRIRERELDspReceiveController>();
                root.gameObject.AddComponent<ProductIdentifyManager>();
                // StartSystem throws if a type is already running, so this Enter must run only
                // once per app lifetime.
                SystemManager.StartSystem<SystemRMConnection>();
                SystemManager.StartSystem<Module.MessageCenter.System.SystemMessageCenter>();
                SystemManager.StartSystem<SystemQuestionnaire>();
                SystemManager.StartSystem<SystemCountryCode>();
                SystemManager.StartSystem<Module.LAB.System.SystemUploadDsp>();
                SystemManager.StartSystem<Module.LAB.System.SystemDspAudio>();
                SystemManager.StartSystem<SystemGuidance>();
                SystemManager.StartSystem<Module.DeviceActivation.System.SystemDeviceActivation>();
                SystemManager.StartSystem<Module.MotorAddress.System.SystemMotorAddress>();
                SystemManager.StartSystem<SystemFirmwareUpgrade>();
                SystemManager.StartSystem<SystemSetting>();
                SystemManager.StartSystem<Module.GamePadStatus.System.SystemGamePadStatus>();
                SystemManager.StartSystem<SystemTutorial>();
                SystemManager.StartSystem<Module.VersionComparison.System.SystemVersionComparison>();
                SystemManager.StartSystem<SystemExtensionModule>();
                SystemManager.StartSystem<Module.RobotFactory.System.SystemRobotFactory>();
                DevicePaltform.SetAPPQuality(SettingManager.GetValue<int>(new string[] { "Display", "APPQuatily" }));
                // Unless window mode is set, switches to full screen at the last entry of
                // Screen.resolutions when the current size differs. The Length check stops the
                // index from becoming -1; with three entries it is 2.
                if (!SettingManager.GetValue<bool>(new string[] { "Display", "WindowMode" }) && Screen.resolutions.Length != 0)
                {
                    var index = Screen.resolutions.Length - 1;
                    if (Screen.currentResolution.width != Screen.resolutions[index].width || Screen.currentResolution.height != Screen.resolutions[index].height)
                    {
                        Screen.SetResolution(Screen.resolutions[index].width, Screen.resolutions[index].height, true);
                    }
                }
                EventMachine.SendEvent(CommonEventID.Event_Logic_StateEnter, GetType().ToString());
                root.gameObject.AddComponent<AnalyticManager>();
                // The login-or-menu decision happens one second after Enter, on the clock machine
                // that LogicRoot.Update ticks, not inside Enter itself.
                Base.TOOL.Singleton<ClockMachine>.It.CreateClock(1f, delegate
                {
                    if (AccountManager.Instance.CheckIsLogin())
                    {
                        root.ChangeState(State.GS_Menu);
                        return;
                    }
                    root.ChangeState(State.GS_LoginAndRegister);
                });
            }
            /// <summary>
            /// Turns the loading indicator on at 0.12 for whichever state follows.
            /// </summary>
            public override void Exit(LogicRoot root)
            {
                Loading.Enable = true;
                Loading.SetValue(0.12f);
            }
        }

        private class StateLoginAndRegister : State<LogicRoot>
        {
            /// <summary>
            /// The login success handler exists only while this state is active, because Exit
            /// removes it.
            /// </summary>
            public override void Enter(LogicRoot root)
            {
                EventMachine.Register(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
                // The login system starts only after the scene has loaded, inside the callback,
                // and loading is shown as complete at the same moment.
                root.StartCoroutine(root.LoadScene("LoginAndRegister", delegate
                {
                    Loading.SetValue(1f);
                    SystemManager.StartSystem<Module.LoginAndRegister.System.SystemLoginAndRegister>();
                }));
                EventMachine.SendEvent(CommonEventID.Event_Logic_StateEnter, GetType().ToString());
            }


            /// <summary>
            /// A GuidanceStep statistic of 0 routes to guidance, and any other value routes to the
            /// menu. The handler gets no root, so it goes through the singleton instance.
            /// </summary>
            public void OnLoginSucess(params object[] args)
            {
                if(StatisticManager.GetStatisticValue(StatisticType.GuidanceStep) == 0)
                {
                    U3DSingleton<LogicRoot>.Instance.ChangeState(State.GS_Guidance);
                }
                else
                {
                    U3DSingleton<LogicRoot>.Instance.ChangeState(State.GS_Menu);
                }
            }


            public override void Exit(LogicRoot root)
            {
                EventMachine.Unregister(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
                // Stops the system that the scene-load callback started. StopSystem throws if that
                // type is not running.
                SystemManager.StopSystem<Module.LoginAndRegister.System.SystemLoginAndRegister>();
                Loading.Enable = true;
                Loading.SetValue(0f);
            }
        }

        private class StateGuidance : State<LogicRoot>
        {
            public override void Enter(LogicRoot root)
            {
                // Guidance flags are set for the whole state and cleared together in Exit.
                // IsDeviceActivating is only raised after the scene loads.
                GlobeValue.IsInGuidanceState = true;
                // Sent before the scene load starts, with step name and value 1.
                EventMachine.SendEvent(CommonEventID.Event_GuidanceStep, "DeviceActivation", 1);
                root.StartCoroutine(root.LoadScene("Guidance", delegate
                {
                    GlobeValue.IsDeviceActivating = true;
                    Loading.SetValue(1f);
                    // EnterGuidance is sent only after the Guidance scene is active, so listeners
                    // in that scene can receive it.
                    EventMachine.SendEvent(CommonEventID.Event_Logic_EnterGuidance, new object[0]);
                }));
                EventMachine.SendEvent(CommonEventID.Event_Logic_StateEnter, GetType().ToString());
            }

            public override void Exit(LogicRoot root)
            {
                GlobeValue.IsInGuidanceState = false;
                GlobeValue.IsDeviceActivating = false;
                Loading.Enable = true;
                Loading.SetValue(0f);
            }
        }

        private class StateFirmwareUpgrade : State<LogicRoot>
        {
            /// <summary>
            /// No StateEnter is sent here; the coroutine sends it after the scene has loaded.
            /// </summary>
            public override void Enter(LogicRoot root)
            {
                root.StartCoroutine(LoadScene());
            }

            public override void Exit(LogicRoot root)
            {
                // Closes the firmware upgrade view that LoadScene opened, before the loading
                // indicator is reset.
                EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_FirmwareUpgrade);
                Loading.Enable = true;
                Loading.SetValue(0f);
            }

            private System.Collections.IEnumerator LoadScene()
            {
                // Loads the Guidance scene, not a scene of its own; firmware upgrade reuses it.
                AsyncOperation asyns = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Guidance", UnityEngine.SceneManagement.LoadSceneMode.Single);
                // Copies load progress into the loading bar once per frame. With default
                // activation progress reaches 1 when loading is done; for example, 0.5 midway
                // shows half.
                while (asyns.progress < 1f)
                {
                    Loading.SetValue(asyns.progress);
                    yield return null;
                }
                // These three events go out only after the scene is loaded, so the upgrade view
                // opens in the new scene.
                EventMachine.SendEvent(CommonEventID.Event_Logic_EnterFirmwareUpgrade);
                EventMachine.SendEvent(CommonEventID.Event_Logic_StateEnter, GetType().ToString());
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_FirmwareUpgrade);
                Loading.SetValue(1f);
            }
        }

        private class StateMenu : State<LogicRoot>
        {
            public override void Enter(LogicRoot root)
            {
                // Handlers for opening a module and for logout are active only in the menu; Exit
                // removes both.
                EventMachine.Register(CommonEventID.Event_Logic_EnterModule, OnOpenModule);
                EventMachine.Register(CommonEventID.Event_Logic_Logout, OnLogout);
                EventMachine.SendEvent(CommonEventID.Event_Logic_StateEnter, GetType().ToString());
                SystemManager.StartSystem<Module.Menu.System.SystemMenu>();
                root.StartCoroutine(LoadScene());
                // The token is checked again on every menu entry, not just after login.
                AccountManager.Instance.CheckIsTokenInvalid();
            }

            public override void Exit(LogicRoot root)
            {
                SystemManager.StopSystem<Module.Menu.System.SystemMenu>();
                EventMachine.Unregister(CommonEventID.Event_Logic_EnterModule, OnOpenModule);
                EventMachine.Unregister(CommonEventID.Event_Logic_Logout, OnLogout);
                Loading.Enable = true;
                // Unlike the other exits, progress restarts at 0.25 here.
                Loading.SetValue(0.25f);
            }

            public System.Collections.IEnumerator LoadScene()
            {
                // Waits 0.25 s before starting the Menu scene load.
                yield return new WaitForSeconds(0.25f);
                AsyncOperation asyns = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Menu", UnityEngine.SceneManagement.LoadSceneMode.Single);
                // The paired analytic events with true and false bracket the menu load time.
                EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_enter_menu_time", true);
                while (asyns.progress < 1f)
                {
                    Loading.SetValue(asyns.progress);
                    yield return null;
                }
                EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_enter_menu_time", false);
                // Reapplies the saved quality setting once the menu scene is loaded.
                DevicePaltform.SetAPPQuality(SettingManager.GetValue<int>(new string[] { "Display", "APPQuatily" }));
                Loading.SetValue(1f);
            }

            /// <summary>
            /// Builds a system type from the module enum name and stores it in DataPool under
            /// CurrentModuleType, where StateModule reads it. For example, a member MT_Foo gives
            /// Foo and then "Module.Foo.System.SystemFoo". Names shorter than "MT_" make Substring
            /// throw. Type.GetType returns null when it can't find the type.
            /// </summary>
            private void OnOpenModule(params object[] args)
            {
                ModuleType module = (ModuleType)args[0];
                var str = module.ToString().Substring("MT_".Length);
                System.Type moduleType = System.Type.GetType("Module." + str + ".System.System" + str);
                DataPool.CreateChildData("CurrentModuleType", moduleType);
                U3DSingleton<LogicRoot>.Instance.ChangeState(State.GS_Module);
            }

            private void OnLogout(params object[] args)
            {
                U3DSingleton<LogicRoot>.Instance.ChangeState(State.GS_LoginAndRegister);
            }

        }

        private class StateModule : State<LogicRoot>
        {
            public override void Enter(LogicRoot root)
            {
                // Marks loading complete after a fixed 2 s, whether or not the Module scene has
                // finished loading.
                Base.TOOL.Singleton<ClockMachine>.It.CreateClock(2f, delegate
                {
                    Loading.SetValue(1f);
                });
                EventMachine.Register(CommonEventID.Event_Logic_EnterMenu, OnOpenMenu);
                root.StartCoroutine(root.LoadScene("Module", delegate
                {
                    // Starts the module system only once the Module scene is loaded. The type
                    // comes from the entry that OnOpenModule stored.
                    SystemManager.StartSystem(DataPool.FindChild("CurrentModuleType").GetValue<System.Type>());
                }));
                EventMachine.SendEvent(CommonEventID.Event_Logic_StateEnter, GetType().ToString());
            }

            public override void Exit(LogicRoot root)
            {
                // Stops the same stored type. StopSystem throws if that system is not running.
                SystemManager.StopSystem(DataPool.FindChild("CurrentModuleType").GetValue<System.Type>());
                EventMachine.Unregister(CommonEventID.Event_Logic_EnterMenu, OnOpenMenu);
                Loading.Enable = true;
                Loading.SetValue(0f);
            }

            /// <summary>
            /// Returning to the menu goes through Exit, which stops the module system and removes
            /// this handler.
            /// </summary>
            private void OnOpenMenu(params object[] args)
            {
                U3DSingleton<LogicRoot>.Instance.ChangeState(State.GS_Menu);
            }
        }

        private class StateEnd : State<LogicRoot>
        {

            /// <summary>
            /// The End scene load starts while RMConnection is stopped at once, without waiting for
            /// the load. This state has no Exit.
            /// </summary>
            public override void Enter(LogicRoot root)
            {
                root.StartCoroutine(root.LoadScene("End"));
                SystemManager.StopSystem<SystemRMConnection>();
                EventMachine.SendEvent(CommonEventID.Event_Logic_StateEnter, GetType().ToString());
            }

        }

    }

}
