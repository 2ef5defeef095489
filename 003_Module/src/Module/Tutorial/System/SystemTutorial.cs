/*
 * Shows each single-player, battle, menu and gamepad tutorial page the first time its feature is
 * used. It keeps one StatisticManager counter per feature. Each handler checks that the counter is
 * still 0, counts it, and calls OnShowModuleTutorial, which opens the tutorial view and sends
 * TutorialViewOpen with that counter's type. The boolean fields follow open views, robot
 * connection and the custom-skill state, and they gate the move-and-control and shooting pages.
 * The reset handler stays registered from start to stop. The feature handlers are dropped at start
 * when every counter is already set, and a reset puts them back.
 */
using LOGIC;
using Base;
using Base.TOOL;
using COMMON;
using UnityEngine;
using JoystickSpace = Module.Joystick;
using GamePadSpace = Module.GamePadStatus;
using SinglePlayerSpace = Module.SinglePlayer;

namespace Module.Tutorial.System
{
    public class SystemTutorial : ISystem
    {
        /// <summary>
        /// True from the MT_SinglePlayer open event until its close event; the move-and-control and
        /// shooting pages are shown only while it is set.
        /// </summary>
        private bool isSinglePlayerViewOpen;
        /// <summary>
        /// True while MT_Setting is open; a fire event in that time does not count as shooting.
        /// </summary>
        private bool isSettingViewOpen;
        /// <summary>
        /// Last connect state from Event_RobotIsConnect. It is used to spot a change from
        /// disconnected to connected, and to show move-and-control when the single-player view
        /// opens after the robot has connected.
        /// </summary>
        private bool isRobotConnect;
        /// <summary>
        /// Tells OnResetTutorial whether the feature handlers are registered now, so a reset does
        /// not add them a second time.
        /// </summary>
        private bool isRegisteredEvents;
        /// <summary>
        /// Set from Event_RobotBuff; while it is true, fire events do not count as shooting.
        /// </summary>
        private bool isSingleCustomSkillRunning;

        /// <summary>
        /// The reset handler is registered before the completion check, so a later reset can bring
        /// the tutorial back even after all pages were seen.
        /// </summary>
        public void start()
        {
            EventMachine.Register(CommonEventID.Event_ResetTutorial, OnResetTutorial);
            RegisterEvents();
            if (CheckCompleted())
            {
                UnRegisterEvents();
            }
        }

        public void stop()
        {
            EventMachine.Unregister(CommonEventID.Event_ResetTutorial, OnResetTutorial);
        }

        public void update()
        {
        }

        private void RegisterEvents()
        {
            EventMachine.Register(SinglePlayerSpace.SPEventID.Event_UI2RobotCustomSkill, OnSingleCustomSkill);
            EventMachine.Register(SinglePlayerSpace.SPEventID.Event_UI2AutoFollow, OnSingleTracking);
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnUIViewClose);
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
            EventMachine.Register(CommonEventID.Event_RobotFire, OnSingleRobotFire);
            EventMachine.Register(CommonEventID.Event_RoboticArmControlPanel, OnRoboticArmControlPanel);
            EventMachine.Register(SinglePlayerSpace.SPEventID.Event_RobotBuff, OnSingleRobotBuff);
            EventMachine.Register(GamePadSpace.GamePadEventID.Event_UIOpenStatusType, OnGamePadConnect);
            isRegisteredEvents = true;
        }

        private void UnRegisterEvents()
        {
            EventMachine.Unregister(SinglePlayerSpace.SPEventID.Event_UI2RobotCustomSkill, OnSingleCustomSkill);
            EventMachine.Unregister(SinglePlayerSpace.SPEventID.Event_UI2AutoFollow, OnSingleTracking);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnUIViewClose);
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
            EventMachine.Unregister(CommonEventID.Event_RobotFire, OnSingleRobotFire);
            EventMachine.Unregister(CommonEventID.Event_RoboticArmControlPanel, OnRoboticArmControlPanel);
            EventMachine.Unregister(SinglePlayerSpace.SPEventID.Event_RobotBuff, OnSingleRobotBuff);
            EventMachine.Unregister(GamePadSpace.GamePadEventID.Event_UIOpenStatusType, OnGamePadConnect);
            isRegisteredEvents = false;
        }

        /// <summary>
        /// True only when all nine counters read here are above zero; the six guide counters that
        /// only ResetTool touches do not take part.
        /// </summary>
        private bool CheckCompleted()
        {
            return StatisticManager.GetStatisticValue(StatisticType.SingleShootInfrared) > 0
                                        && StatisticManager.GetStatisticValue(StatisticType.SingleShootWaterGun) > 0
                                            && StatisticManager.GetStatisticValue(StatisticType.SingleCustomSkill) > 0
                                                && StatisticManager.GetStatisticValue(StatisticType.SingleTracking) > 0
                                                    && StatisticManager.GetStatisticValue(StatisticType.SingleMoveAndControl) > 0
                                                        && StatisticManager.GetStatisticValue(StatisticType.SingleRoboticArmControl) > 0
                                                            && StatisticManager.GetStatisticValue(StatisticType.GamePadConnect) > 0
                                                                && StatisticManager.GetStatisticValue(StatisticType.EnterBattle) > 0
                                                                    && StatisticManager.GetStatisticValue(StatisticType.EnterMenuPatch) > 0;
        }

        /// <summary>
        /// Zeroes the counters, then registers the feature handlers again. When they are already
        /// registered they are unregistered first, so this class adds each handler at most once.
        /// </summary>
        private void OnResetTutorial(params object[] args)
        {
            ResetTool();
            if (isRegisteredEvents)
            {
                UnRegisterEvents();
                RegisterEvents();
            }
            else
            {
                RegisterEvents();
            }
        }

        /// <summary>
        /// Clears fifteen counters: the nine that CheckCompleted reads plus six further guide
        /// counters.
        /// </summary>
        private void ResetTool()
        {
            StatisticManager.Set(StatisticType.SingleShootInfrared, 0);
            StatisticManager.Set(StatisticType.SingleShootWaterGun, 0);
            StatisticManager.Set(StatisticType.SingleCustomSkill, 0);
            StatisticManager.Set(StatisticType.SingleTracking, 0);
            StatisticManager.Set(StatisticType.SingleMoveAndControl, 0);
            StatisticManager.Set(StatisticType.SingleRoboticArmControl, 0);
            StatisticManager.Set(StatisticType.EnterBattle, 0);
            StatisticManager.Set(StatisticType.EnterMenuPatch, 0);
            StatisticManager.Set(StatisticType.GamePadConnect, 0);
            StatisticManager.Set(StatisticType.SingleChallengeShootGuide, 0);
            StatisticManager.Set(StatisticType.SingleChallengeRaceGuide, 0);
            StatisticManager.Set(StatisticType.BattleRaceGuide, 0);
            StatisticManager.Set(StatisticType.BattleArenaGuide, 0);
            StatisticManager.Set(StatisticType.AudioRecordClickGuide, 0);
            StatisticManager.Set(StatisticType.AudioRecordLongPressGuide, 0);
        }

        /// <summary>
        /// Shows move-and-control only on a change from disconnected to connected, while the
        /// single-player view is open and the counter is 0. isRobotConnect is updated after the
        /// test, so the test sees the previous state. Example: false then true with the view open
        /// shows the page once; a second true event does not.
        /// </summary>
        private void OnRobotIsConnect(params object[] args)
        {
            bool mIsConnect = (bool)args[0];
            if (isSinglePlayerViewOpen && !isRobotConnect && mIsConnect
                    && StatisticManager.GetStatisticValue(StatisticType.SingleMoveAndControl) == 0)
            {
                OnShowModuleTutorial(ModuleType.MT_SinglePlayer, StatisticType.SingleMoveAndControl);
                StatisticManager.Count(StatisticType.SingleMoveAndControl);
            }
            isRobotConnect = mIsConnect;
        }

        private void OnSingleRobotFire(params object[] args)
        {
            // Shooting counts only inside the single-player view, with settings closed and no
            // custom skill running.
            if (isSinglePlayerViewOpen && !isSettingViewOpen && !isSingleCustomSkillRunning)
            {
                // The configured gun value picks the counter to use; any value other than INFRARED
                // counts as the water gun.
                if (ConfigurationManager.GetValue<int>("SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value") == (int)JoystickSpace.GunType.INFRARED)
                {
                    if (StatisticManager.GetStatisticValue(StatisticType.SingleShootInfrared) == 0)
                    {
                        StatisticManager.Count(StatisticType.SingleShootInfrared);
                        OnShowModuleTutorial(ModuleType.MT_SinglePlayer, StatisticType.SingleShootInfrared);
                    }
                }
                else
                {
                    if (StatisticManager.GetStatisticValue(StatisticType.SingleShootWaterGun) == 0)
                    {
                        StatisticManager.Count(StatisticType.SingleShootWaterGun);
                        OnShowModuleTutorial(ModuleType.MT_SinglePlayer, StatisticType.SingleShootWaterGun);
                    }
                }
            }
        }

        /// <summary>
        /// args[0] is a bool and only true counts. Because the counter is then above zero, only the
        /// first true event shows the page; tracking and the arm panel below follow the same
        /// pattern.
        /// </summary>
        private void OnSingleCustomSkill(params object[] args)
        {
            bool onCustomSkill = (bool)args[0];
            if (onCustomSkill && StatisticManager.GetStatisticValue(StatisticType.SingleCustomSkill) == 0)
            {
                StatisticManager.Count(StatisticType.SingleCustomSkill);
                OnShowModuleTutorial(ModuleType.MT_SinglePlayer, StatisticType.SingleCustomSkill);
            }
        }

        private void OnSingleTracking(params object[] args)
        {
            bool onTracking = (bool)args[0];
            if (onTracking && StatisticManager.GetStatisticValue(StatisticType.SingleTracking) == 0)
            {
                StatisticManager.Count(StatisticType.SingleTracking);
                OnShowModuleTutorial(ModuleType.MT_SinglePlayer, StatisticType.SingleTracking);
            }
        }

        /// <summary>
        /// args[0] is the ModuleType being opened. Battle and menu each show their page the first
        /// time they open; the single-player and setting branches also update the view flags.
        /// </summary>
        private void OnUIViewOpen(params object[] args)
        {
            ModuleType moduleType = (ModuleType)args[0];
            if (moduleType == ModuleType.MT_Battle && StatisticManager.GetStatisticValue(StatisticType.EnterBattle) == 0)
            {
                StatisticManager.Count(StatisticType.EnterBattle);
                OnShowModuleTutorial(ModuleType.MT_Battle, StatisticType.EnterBattle);
            }
            if (moduleType == ModuleType.MT_Menu && StatisticManager.GetStatisticValue(StatisticType.EnterMenuPatch) == 0)
            {
                StatisticManager.Count(StatisticType.EnterMenuPatch);
                OnShowModuleTutorial(ModuleType.MT_Menu, StatisticType.EnterMenuPatch);
            }
            if (moduleType == ModuleType.MT_SinglePlayer)
            {
                isSinglePlayerViewOpen = true;
                // Covers the case where the robot connected before the single-player view opened;
                // OnRobotIsConnect covers the reverse order.
                if (isRobotConnect && StatisticManager.GetStatisticValue(StatisticType.SingleMoveAndControl) == 0)
                {
                    OnShowModuleTutorial(ModuleType.MT_SinglePlayer, StatisticType.SingleMoveAndControl);
                    StatisticManager.Count(StatisticType.SingleMoveAndControl);
                }
            }
            if (moduleType == ModuleType.MT_Setting)
            {
                isSettingViewOpen = true;
            }
        }

        /// <summary>
        /// Clears the view flags, so shooting and connect events after the close no longer show
        /// single-player pages.
        /// </summary>
        private void OnUIViewClose(params object[] args)
        {
            ModuleType moduleType = (ModuleType)args[0];
            if (moduleType == ModuleType.MT_SinglePlayer)
            {
                isSinglePlayerViewOpen = false;
            }
            if (moduleType == ModuleType.MT_Setting)
            {
                isSettingViewOpen = false;
            }
        }

        /// <summary>
        /// args are a command int, a status bool and a further int. Only command 1600 changes
        /// isSingleCustomSkillRunning, setting it to the status bool.
        /// </summary>
        private void OnSingleRobotBuff(params object[] args)
        {
            int command = (int)args[0];
            bool bStatus = (bool)args[1];
            int val = (int)args[2];
            if (command == 1600)
            {
                isSingleCustomSkillRunning = bStatus;
            }
        }

        /// <summary>
        /// Only the GamePadConnected status counts, and only once.
        /// </summary>
        private void OnGamePadConnect(params object[] args)
        {
            if ((GamePadSpace.GamePadStatusType)args[0] == GamePadSpace.GamePadStatusType.GamePadConnected
                && StatisticManager.GetStatisticValue(StatisticType.GamePadConnect) == 0)
            {
                StatisticManager.Count(StatisticType.GamePadConnect);
                OnShowModuleTutorial(ModuleType.MT_GamePadStatus, StatisticType.GamePadConnect);
            }
        }

        private void OnRoboticArmControlPanel(params object[] args)
        {
            bool isShow = (bool)args[0];
            if (isShow && StatisticManager.GetStatisticValue(StatisticType.SingleRoboticArmControl) == 0)
            {
                StatisticManager.Count(StatisticType.SingleRoboticArmControl);
                OnShowModuleTutorial(ModuleType.MT_SinglePlayer, StatisticType.SingleRoboticArmControl);
            }
        }

        /// <summary>
        /// Sends Event_UIView_Open for MT_Tutorial when UIViewRoot does not hold that view yet,
        /// then sends TutorialViewOpen with the counter type, which ViewTutorial turns into a page.
        /// The open request goes first because ViewTutorial registers for TutorialViewOpen in its
        /// Awake. This class's own OnUIViewOpen also receives that MT_Tutorial open and matches
        /// none of its branches.
        /// </summary>
        private void OnShowModuleTutorial(ModuleType moduleType, StatisticType statisticType)
        {
            if (!U3DSingleton<UI.UIViewRoot>.Instance.ViewIsExist(ModuleType.MT_Tutorial))
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Tutorial);
            }
            else
            {
                Debug.Log("OnShowModuleTutorial MT_Tutorial已存在");
            }
            EventMachine.SendEvent(TutorialEventID.TutorialViewOpen, statisticType);
        }
    }
}
