/*
 * Runs the LAB module's first-person view overlay. Awake picks a simulator or real-robot
 * controller and hides the joystick, fire, reticle and robotic arm panels, and the module's expand
 * event then shows or hides them together. While enabled, the panel listens to global EventMachine
 * events and to controller keys, but it stays subscribed to connection changes from Awake until it
 * is destroyed. Each reported connection pushes the LAB configuration table to the robot. Entering
 * the view turns multi-touch on, clears the toast callback and releases the gun lock, and leaving
 * the view restores all three.
 */
using System.Collections.Generic;
using Base.CONTROL;
using Base.TOOL;
using BRIREREL;
using Module.LAB.Virtual;
using UnityEngine;

namespace Module.LAB.View
{
    public class LABFPVPanel : MonoBehaviour
    {
        private Transform _JoystickPanel;
        private GameObject _reticle;
        private Transform _firePanel;
        private IControl mController;
        private Transform _roboticArmControlPanel;

        /// <summary>
        /// Copy of the controller's GunLock taken in OnEnable and written back in OnDisable, so the
        /// lock changes made by expanding or collapsing the view are undone when the panel is
        /// disabled.
        /// </summary>
        private bool gunLock = false;
        /// <summary>
        /// Last connection state passed to OnRobotIsConnect.
        /// </summary>
        private bool IsConnect = false;
        /// <summary>
        /// Input.multiTouchEnabled as it was when the view last expanded, restored on collapse; if
        /// a collapse arrives before any expand, it still holds its default false.
        /// </summary>
        private bool multiTouchEnabledValue;
        /// <summary>
        /// Set by the robotic arm event; while true, expanding the view leaves the fire panel
        /// hidden.
        /// </summary>
        private bool isRoboticArmControlPanelOpen;

        private void Awake()
        {
            // Simulator mode selects the SIM controller, otherwise the FPV one; every later call
            // in this panel goes through this instance.
            mController = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.SIM : ConnectMode.FPV);
            _JoystickPanel = transform.Find("JoystickPanel");            
            _firePanel = transform.Find("FirePanel");
            _JoystickPanel.gameObject.SetActive(false);
            _reticle = transform.Find("ReticlePanel/Reticle").gameObject;
            _firePanel.gameObject.SetActive(false);
            _roboticArmControlPanel = transform.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel");
            _roboticArmControlPanel.gameObject.SetActive(false);

            // Registered here and removed only in OnDestroy, so connection changes are tracked
            // even while the panel is disabled; the direct call after it applies the current state
            // at once.
            mController.AddListener(SCRATCH.ScratchKeys.DspKeyConnectionChange, OnRobotIsConnect, this);
            OnRobotIsConnect(mController.IsConnect());

            // The arm panel root is shown only for the S1 EDU product type; the inner panel under
            // it is still toggled by the view expand event.
            if (ProductIdentifyManager.defaultManager().ProductType == BRIRERELProductType.RoboMaster_S1_EDU)
            {
                transform.Find("RoboticArmControlPanelRoot").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("RoboticArmControlPanelRoot").gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            // The reticle only appears again through OnModuleFPVExpand.
            _reticle.SetActive(false);
        }

        private void OnEnable()
        {
            COMMON.EventMachine.Register(LABEventID.ModuleFPVExpand, OnModuleFPVExpand);
            COMMON.EventMachine.Register(LABEventID.ModuleWebPageExpand, OnModuleWebPageExpand);
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_GamePadMouseRightButton, OnGamePadMouseRightButton);
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_GamePadC2, OnGamePadC2);
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_GamePadFn, OnGamePadFn);
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_RoboticArmControlPanel, OnOpenRoboticArmControlPanel);
            mController.AddListener(SCRATCH.ScratchKeys.JKRobotIsScratchRunning, OnIsScratchRunning, this);
            mController.AddListener(SCRATCH.ScratchKeys.JKRobotGunFire, OnGunFire, this);
            gunLock = mController.GunLock;
        }

        private void OnDisable()
        {
            COMMON.EventMachine.Unregister(LABEventID.ModuleFPVExpand, OnModuleFPVExpand);
            COMMON.EventMachine.Unregister(LABEventID.ModuleWebPageExpand, OnModuleWebPageExpand);
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_GamePadMouseRightButton, OnGamePadMouseRightButton);
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_GamePadC2, OnGamePadC2);
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_GamePadFn, OnGamePadFn);
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_RoboticArmControlPanel, OnOpenRoboticArmControlPanel);
            mController.RemoveListener(SCRATCH.ScratchKeys.JKRobotIsScratchRunning, OnIsScratchRunning, this);
            mController.RemoveListener(SCRATCH.ScratchKeys.JKRobotGunFire, OnGunFire, this);
            mController.GunLock = gunLock;
        }

        private void OnDestroy()
        {
            mController.RemoveListener(SCRATCH.ScratchKeys.DspKeyConnectionChange, OnRobotIsConnect, this);
        }

        /// <summary>
        /// Argument layout: [0] is a fire flag sent as 1 or 0, [1]-[4] are pose floats and [5]-[6]
        /// pose flags; the last two pose arguments are always 0, and the pose is sent before the
        /// fire status.
        /// </summary>
        private void OnRobotControl(params object[] args)
        {
            mController.SendPose((float)args[1], (float)args[2], (float)args[3], (float)args[4], (bool)args[5], (bool)args[6], 0, 0);
            int status = ((bool)args[0]) ? 1 : 0;
            mController.SendFire(status, 0);
        }

        private void OnRobotIsConnect(params object[] args)
        {
            // args[0] is the new connection state; only a true value triggers the configuration
            // upload.
            bool status = (bool)args[0];
          
            if (status)
            {
                //下发配置表
                string configurationTableDictionary = COMMON.ConfigurationManager.GetConfigurationTable(COMMON.ConfigurationType.LAB);

                // The callback only logs the outcome; IsConnect does not depend on whether the
                // upload succeeded.
                mController.SendJudgeConfiguration(configurationTableDictionary, (result => {
                    if (result)
                    {
                        Debug.Log("labfpvpanel----->：下发LAB配置表成功");
                    }
                    else
                    {
                        Debug.LogError("labfpvpanel----->：下发LAB配置表失败");
                    }
                }));

            }

            IsConnect = status;
        }

        private void OnGunFire(params object[] args)
        {
            // Forwards the controller's fire key as a global Event_RobotFire carrying args[0] as
            // an int.
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_RobotFire, (int)args[0]);
        }

        private void OnModuleFPVExpand(params object[] args)
        {
            // args[0] true expands the view and false collapses it; the stored flag also gates
            // OnOpenRoboticArmControlPanel.
            isFPVExpand = (bool)args[0];
            if ((bool)args[0])
            {
                // Saved before forcing multi-touch on, so the collapse branch can put the earlier
                // setting back.
                multiTouchEnabledValue = Input.multiTouchEnabled;
                Input.multiTouchEnabled = true;
                COMMON.Toast.ToastAction = null;
                //开启第一视角时，关闭GunLock,
                mController.GunLock = false;

                _JoystickPanel.gameObject.SetActive(true);

                // The fire panel stays hidden if the arm panel was reported open while the view
                // was expanded before.
                if (!isRoboticArmControlPanelOpen)
                {
                    _firePanel.gameObject.SetActive(true);
                }


                _roboticArmControlPanel.gameObject.SetActive(true);
                _reticle.SetActive(true);
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_RobotEnterFPV, true);

                // The analytics event is sent only on expand, with a single type entry.
                Dictionary<string, string> eventDict = new Dictionary<string, string>();
                eventDict.Add("type", "lab_fpv_expand");
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_lab_function_usage", eventDict);
            }
            else
            {
                // Collapse reverses the expand branch: multi-touch setting restored, toast
                // callback pointed back at VirtualControlManager.WebToast, gun locked and all
                // overlay panels hidden.
                Input.multiTouchEnabled = multiTouchEnabledValue;
                //还原toast回调
                COMMON.Toast.ToastAction = U3DSingleton<VirtualControlManager>.Instance.WebToast;
                //关闭第一视角时，打开GunLock,
                mController.GunLock = true;

                _JoystickPanel.gameObject.SetActive(false);
                _firePanel.gameObject.SetActive(false);
                _roboticArmControlPanel.gameObject.SetActive(false);
                _reticle.SetActive(false);
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_RobotEnterFPV, false);

            }
        }


        private void OnOpenRoboticArmControlPanel(params object[] args)
        {
            // Arm panel events arriving outside the expanded view are dropped, so
            // isRoboticArmControlPanelOpen keeps its previous value.
            if (!isFPVExpand)
            {
                return;
            }
            bool roboticArmControlPanelIsOpen = (bool)args[0];
            if (roboticArmControlPanelIsOpen)
            {
                _firePanel.gameObject.SetActive(false);
            }
            else
            {
                _firePanel.gameObject.SetActive(true);
            }
            isRoboticArmControlPanelOpen = roboticArmControlPanelIsOpen;
        }

        private bool isFPVExpand;
        private bool isWebPageExpand;
        private bool isRuningBlock;

        private void OnModuleWebPageExpand(params object[] args)
        {
            isWebPageExpand = (bool)args[0];
        }

        private void OnIsScratchRunning(params object[] args)
        {

            // Any scratch state other than Idle counts as running.
            isRuningBlock = (BRIRERELScratchState)args[0] == BRIRERELScratchState.Idle ? false : true;

        }

        /// <summary>
        /// The gamepad handlers only write a log line.
        /// </summary>
        private void OnGamePadMouseRightButton(params object[] args)
        {
            Debug.Log("OnGamePadMouseRightButton");
        }

        private void OnGamePadC1(params object[] args)
        {
            Debug.Log("OnGamePadC1");
        }

        private void OnGamePadC2(params object[] args)
        {
            Debug.Log("OnGamePadC2");
        }

        private void OnGamePadFn(params object[] args)
        {
            Debug.Log("OnGamePadFn");
        }
    }
}
