/*
 * Listens to robot controller events and tracks whether the robot, the arm and the gripper are
 * connected, along with which arm-bus modules are online. start picks the simulator or USB
 * controller from GlobeValue.IsSimulator and adds six listeners, and stop removes the same six, so
 * stop must come after start. When the robot connects, the handler sends automatic addressing for
 * the MOBILEAPP and Firmware device types. The arm and gripper handlers show a success toast only
 * when the state changes from disconnected to connected. Each online-ID event replaces the list
 * held for that module kind.
 */
using Base.CONTROL;
using Base.TOOL;
using LOGIC;
using System.Collections.Generic;
using UnityEngine;
using COMMON;
using BRIREREL;
namespace Module.ExtensionModule.System
{
    public class SystemExtensionModule : ISystem
    {
        /// <summary>
        /// Assigned only in start; stop and every handler depend on it.
        /// </summary>
        private IControl mController;

        private bool IsRobotConnect;

        /// <summary>
        /// Both begin false, so the first connected event for each one shows a toast.
        /// </summary>
        private bool ArmConnection, GripperConnection;

        public void start()
        {
            // The mode is read once, when start runs; changing it later has no effect until start
            // is called again.
            mController = ControllerFactory.GetControl((GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Usb));
            mController.AddListener(BRIRERELKeys.RobotConnect, this.OnRobotConnect, this);
            mController.AddListener(BRIRERELKeys.RobomasterServoOnlineModules, OnBRIRERELRobomasterServoOnlineModules, this);
            mController.AddListener(BRIRERELKeys.RobomasterTOFOnlineModules, OnBRIRERELRobomasterTOFOnlineModules, this);
            mController.AddListener(BRIRERELKeys.RobomasterSensorAdapterOnlineModules, OnBRIRERELRobomasterSensorAdapterOnlineModules, this);
            mController.AddListener(BRIRERELKeys.RobomasterArmConnection, OnBRIRERELRobomasterArmConnection, this);
            mController.AddListener(BRIRERELKeys.RobomasterClawConnection, OnBRIRERELRobomasterClawConnection, this);
        }

        public void stop()
        {
            mController.RemoveListener(BRIRERELKeys.RobotConnect, this.OnRobotConnect, this);
            mController.RemoveListener(BRIRERELKeys.RobomasterServoOnlineModules, OnBRIRERELRobomasterServoOnlineModules, this);
            mController.RemoveListener(BRIRERELKeys.RobomasterTOFOnlineModules, OnBRIRERELRobomasterTOFOnlineModules, this);
            mController.RemoveListener(BRIRERELKeys.RobomasterSensorAdapterOnlineModules, OnBRIRERELRobomasterSensorAdapterOnlineModules, this);
            mController.RemoveListener(BRIRERELKeys.RobomasterArmConnection, OnBRIRERELRobomasterArmConnection, this);
            mController.RemoveListener(BRIRERELKeys.RobomasterClawConnection, OnBRIRERELRobomasterClawConnection, this);
        }

        public void update()
        {
        }

        private void OnRobotConnect(params object[] args)
        {
            // args[0] must be a boxed bool, or the cast throws.
            bool isConnect = (bool)args[0];
            if (isConnect)
            {
                // One Auto-step parameter object is shared by both addressing calls.
                var param = new BRIRERELAddressingParamValue();
                param.Step = BRIRERELAddressingStep.Auto;
                mController.SendAddressing(BRIRERELRobotDeviceType.MOBILEAPP, param, null);
                mController.SendAddressing(BRIRERELRobotDeviceType.Firmware, param, null);

                Debug.Log("SystemExtensionModule:模块退出静默状态");
            }

            // Stored after addressing, and for disconnects as well.
            this.IsRobotConnect = isConnect;
        }

        /// <summary> 机械臂舵机总线连接成功的舵机ID列表</summary>
        private List<int> OnLineServoIDs = new List<int>();
        private void OnBRIRERELRobomasterServoOnlineModules(params object[] args)
        {
            // The received list itself is kept, not a copy, so later changes made by the sender
            // show up here.
            var ids = (List<int>)args[0];

            this.OnLineServoIDs = ids;
        }

        /// <summary> 机械臂TOF总线连接成功的TOF ID列表</summary>
        private List<int> OnLineTOFIDs = new List<int>();
        private void OnBRIRERELRobomasterTOFOnlineModules(params object[] args)
        {
            var ids = (List<int>)args[0];

            this.OnLineTOFIDs = ids;
        }

        /// <summary> 机械臂SensorAdapter连接成功的SensorAdapter ID列表</summary>
        private List<int> OnLineSensorAdapterIDs = new List<int>();
        private void OnBRIRERELRobomasterSensorAdapterOnlineModules(params object[] args)
        {
            var ids = (List<int>)args[0];

            this.OnLineSensorAdapterIDs = ids;
        }

        /// <summary>机械臂连接状态(true:机械臂与机甲连接，false:机械臂与机甲断开连接)</summary>
        private void OnBRIRERELRobomasterArmConnection(params object[] args)
        {
            bool isConnect = (bool)args[0];

            // Example: events true, true, false, true show a toast on the first and fourth only,
            // because the repeated true finds ArmConnection already set.
            if (isConnect && !this.ArmConnection)
            {
                Toast.MakeMessage(Languages.GetTextByKey("setting_modules_robotic_arm_connected"), ToastSheme.Sucess);
            }
            this.ArmConnection = isConnect;
        }

        /// <summary>机械爪连接状态(true:机械爪与机械臂连接，false:机械爪与机械臂断开连接)</summary>
        private void OnBRIRERELRobomasterClawConnection(params object[] args)
        {
            bool isConnect = (bool)args[0];

            // Same transition rule as the arm: a toast only on a change from false to true.
            if (isConnect && !this.GripperConnection)
            {
                Toast.MakeMessage(Languages.GetTextByKey("setting_modules_gripper_connected"), ToastSheme.Sucess);
            }
            this.GripperConnection = isConnect;
        }
    }
}
