/*
 * Runs the FPV tool view. Awake shows loading, gets a controller and stores its lock states, the
 * frame rate and the multitouch setting, then locks control and gun and forces 60 fps. It
 * registers the event handlers and, when the FPVScreen/Screen child exists, sizes the screen from
 * the FPVFullDisplay setting and listens for changes. The locks lift when the loading view reports
 * closing. Start asks for the robot connection state and locks the cursor, and holding Tab frees
 * it. OnDestroy and the exit button put the saved values back.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

using COMMON;
using Base.CONTROL;
using Base.TOOL;
using BRIREREL.Robot.Component;
using DG.Tweening;

namespace Modules.FPVTool
{
    public class ViewFPVTool : UIView
    {
        /// <summary>
        /// The controller is created in Awake and used by the unlock, revive and restore paths.
        /// </summary>
        private IControl mController = null;
        /// <summary>
        /// ControlLock, FrameRate, GunLock and multiTouchEnabledValue hold the values from before
        /// this view opened.
        /// </summary>
        private bool ControlLock;
        private int FrameRate;
        private bool GunLock;
        private bool multiTouchEnabledValue;

        private void Awake()
        {
            // The same close event also arrives when this view closes itself with MT_FPVTool, and
            // OnLoadingEnd ignores that case.
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnLoadingEnd);

            //开启loading
            Loading.Enable = true;
            Loading.SetValue(0);
            Loading.SetTipInfo(ModuleType.MT_FPVTool);


            /* 载入控制器类型 */
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            mController.CreateConnect("Robot", "none");

            //保存之前状态
            ControlLock = mController.ControlLock;
            GunLock = mController.GunLock;

            //锁控制
            mController.ControlLock = true;
            mController.GunLock = true;

            Base.TOOL.Singleton<Base.TOOL.ClockMachine>.It.CreateClock(0.3f, () =>
            {
                Loading.SetValue(1);
            });
            //锁帧数
            FrameRate = Application.targetFrameRate;
            Application.targetFrameRate = 60;

            EventMachine.Register(CommonEventID.Event_UIFPVTools_Type, OnUIFPVToolsType);
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnIsRobotConenct);
            EventMachine.Register(CommonEventID.Event_GamePadMouseRightButton, OnGamePadMouseRightButton);
            EventMachine.Register(CommonEventID.Event_GamePadC2, OnGamePadC2);
            EventMachine.Register(CommonEventID.Event_GamePadFn, OnGamePadFn);

            multiTouchEnabledValue = Input.multiTouchEnabled;
            Input.multiTouchEnabled = true;

            // The same child check guards StopListener in OnDestroy, so listening starts and stops
            // together.
            if (transform.Find("FPVScreen/Screen") != null)
            {
                IDataNode data = SettingManager.GetSettingData("Display", "FPVFullDisplay");
                SetFPVSize(data.GetValue<bool>());
                data.StartListener(SetFPVSize);
            }
        }

        /* 获取机器人连接状态 */
        private void Start()
        {
            // The answer is expected through Event_RobotIsConnect, which Awake registered to
            // OnIsRobotConenct.
            EventMachine.SendEvent(CommonEventID.Event_GetRobotIsConnect);

            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        private void Update()
        {
            // The cursor is free only while Tab is held and locks again when Tab is released.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else if (Input.GetKeyUp(KeyCode.Tab))
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }

        private void OnDestroy()
        {
            // The cursor ends confined and visible; its earlier mode is not stored.
            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = true;

            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnLoadingEnd);
            EventMachine.Unregister(CommonEventID.Event_UIFPVTools_Type, OnUIFPVToolsType);
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnIsRobotConenct);
            EventMachine.Unregister(CommonEventID.Event_GamePadMouseRightButton, OnGamePadMouseRightButton);
            EventMachine.Unregister(CommonEventID.Event_GamePadC2, OnGamePadC2);
            EventMachine.Unregister(CommonEventID.Event_GamePadFn, OnGamePadFn);

            // Multitouch, the controller locks and the frame rate are restored to the values saved
            // in Awake.
            Input.multiTouchEnabled = multiTouchEnabledValue;


            //恢复控制器状态
            mController.ControlLock = ControlLock;
            //前一个场景的锁帧数
            Application.targetFrameRate = FrameRate;
            /* 枪锁 */
            mController.GunLock = GunLock;

            if (transform.Find("FPVScreen/Screen") != null)
            {
                SettingManager.GetSettingData("Display", "FPVFullDisplay").StopListener(SetFPVSize);
            }
        }

        /* 机器人连接状态 */
        private void OnIsRobotConenct(params object[] args)
        {
            // Only a true value revives the robot, and false changes nothing.
            if ((bool)args[0])
            {
                mController.SetRobotState(RobotState.Revive);
            }
        }

        private void OnUIFPVToolsType(params object[] args)
        {
            // Only the fire type on an active view switches the panels, and nothing here switches
            // them back.
            if (gameObject.activeSelf && (OpenFPVToolType)args[0] == OpenFPVToolType.FPVToolFire) /* 枪 */
            {
                transform.Find("RobotInfoNode").gameObject.SetActive(false);
                transform.Find("FirePanel").gameObject.SetActive(true);
                transform.Find("BackImage").gameObject.SetActive(false);
                transform.Find("SettingButton").gameObject.SetActive(false);
            }
        }

        private void OnLoadingEnd(params object[] args)
        {
            // Only the loading view's close unlocks control. The MT_FPVTool close sent by
            // OnExistButtonClick fails this test.
            if((ModuleType)args[0] == ModuleType.MT_Loading)
            {
                /* 可以操作 */
                mController.ControlLock = false;
                mController.GunLock = false;
            }
        }

        private void OnRobotControl(params object[] args)
        {
            mController.SendPose((float)args[1], (float)args[2], (float)args[3], (float)args[4]
                , (bool)args[5], (bool)args[6], 0, 0);
            bool b = (bool)args[0];
            mController.SendFire(b ? 1 : 0, 0);
        }

        /* FPV尺寸 */
        private void SetFPVSize(object value)
        {
            // The setting value must be a bool; true and false each pick a size from
            // Common.GetFPVSize.
            bool b = (bool)value;
            transform.Find("FPVScreen/Screen").GetComponent<RectTransform>().sizeDelta = Common.GetFPVSize(b);
        }

        /// <summary>
        /// The saved state is restored before the close event is sent, and OnDestroy restores the
        /// same values again.
        /// </summary>
        public void OnExistButtonClick()
        {
            //恢复控制器状态
            mController.ControlLock = ControlLock;
            //前一个场景的锁帧数
            Application.targetFrameRate = FrameRate;
            /* 枪锁 */
            mController.GunLock = GunLock;

            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_FPVTool);
        }

        /// <summary>
        /// These gamepad handlers only log their event names.
        /// </summary>
        void OnGamePadMouseRightButton(params object[] arg)
        {
            Debug.Log("OnGamePadMouseRightButton");
        }

        void OnGamePadC1(params object[] arg)
        {
            Debug.Log("OnGamePadC1");
        }

        void OnGamePadC2(params object[] arg)
        {
            
            Debug.Log("OnGamePadC2");
        }

        void OnGamePadFn(params object[] arg)
        {
            Debug.Log("OnGamePadFn");
        }
    }
}
