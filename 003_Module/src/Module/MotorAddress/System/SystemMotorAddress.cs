/*
 * Bridges the motor addressing screen and the robot controller: robot callbacks arrive through
 * listeners on the IControl from ControllerFactory, and UI requests arrive as EventMachine events.
 * start must run before any other member because it fetches the control and subscribes everything
 * that stop later removes. Connection events and view open/close events keep IsConnect,
 * IsMotorAddresing and GlobeValue.IsMotorAddressing in step, while guidance step events report
 * progress for the MotorAddress guide. Wheel test requests edit one shared WheelSpeedParamValue
 * and resend all four speeds, and encoding status from the robot is forwarded to the view as
 * AddressProgress.
 */
using System;
using System.Collections.Generic;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using UnityEngine;

namespace Module.MotorAddress.System
{
    public class SystemMotorAddress : LOGIC.ISystem
    {
        private IControl mControl;
        private bool IsConnect;
        private bool HasShowToast;
        /// <summary>
        /// Stays true for a grace period after connecting, until the clock created in
        /// OnRobotIsConnect fires, so early missing-ESC reports do not set HasShowToast.
        /// </summary>
        private bool IsFirstReceiveWorkingDevices = true;
        /// <summary>
        /// True while the addressing view is open; working-device checks are skipped meanwhile.
        /// </summary>
        private bool IsMotorAddresing;
        /// <summary>
        /// Shared wheel speeds; each motor test changes one field and the whole value is sent, so
        /// other wheels keep their last speeds.
        /// </summary>
        private BRIRERELChassisWheelSpeedParamValue WheelSpeedParamValue = new BRIRERELChassisWheelSpeedParamValue();

        private const int TestWheelSpeed = 200;

        public void start()
        {
            // The simulator flag picks the control backend; every later call goes through
            // mControl, so start must run before stop or any handler.
            mControl = ControllerFactory.GetControl((COMMON.GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Client));
            mControl.AddListener(BRIRERELKeys.RobotConnect, OnRobotIsConnect, this);
            mControl.AddListener(BRIRERELKeys.EscEncodingStatus, OnRobomasterEscEncodingStatus, this);
            mControl.AddListener(BRIRERELKeys.RobomasterSystemWorkingDevices, OnRobomasterSystemWorkingDevices, this);

            EventMachine.Register(MotorAddressEventID.SendAddressFlag, OnSendAddressFlag);
            EventMachine.Register(MotorAddressEventID.SendMotorTest, OnSendMotorTest);
            EventMachine.Register(MotorAddressEventID.SendUnderpanControlMode, OnSendUnderpanControlMode);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnUIViewClose);
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.Register(CommonEventID.Event_Guidance, OnStartMotorAddress);
        }

        public void stop()
        {
            mControl.RemoveListener(BRIRERELKeys.RobotConnect, OnRobotIsConnect, this);
            mControl.RemoveListener(BRIRERELKeys.EscEncodingStatus, OnRobomasterEscEncodingStatus, this);
            mControl.RemoveListener(BRIRERELKeys.RobomasterSystemWorkingDevices, OnRobomasterSystemWorkingDevices, this);

            EventMachine.Unregister(MotorAddressEventID.SendAddressFlag, OnSendAddressFlag);
            EventMachine.Unregister(MotorAddressEventID.SendMotorTest, OnSendMotorTest);
            EventMachine.Unregister(MotorAddressEventID.SendUnderpanControlMode, OnSendUnderpanControlMode);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnUIViewClose);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.Unregister(CommonEventID.Event_Guidance, OnStartMotorAddress);
        }
        public void update()
        {
        }

        private void OnRobotIsConnect(params object[] args)
        {
            IsConnect = (bool)args[0];

            // A disconnect resets all per-connection flags and drops the pending grace clock so a
            // reconnect starts afresh, and the guide is told step 3.
            if (!IsConnect)
            {
                IsMotorAddresing = false;
                IsFirstReceiveWorkingDevices = true;
                HasShowToast = false;
                Singleton<ClockMachine>.It.DestroyClock("SystemMotorAddress");
                EventMachine.SendEvent(CommonEventID.Event_GuidanceStep, "MotorAddress", 3);
            }
            else
            {
                // The clock is named so that a disconnect can destroy it before it fires; after it
                // fires, missing ESCs may set HasShowToast.
                Singleton<ClockMachine>.It.CreateClock("SystemMotorAddress", 5, () =>
                {
                    IsFirstReceiveWorkingDevices = false;
                });
            }
        }

        private void OnRobomasterSystemWorkingDevices(params object[] args)
        {
            if (!IsConnect || IsMotorAddresing)
            {
                return;
            }

            var deviceTypes = (List<BRIRERELRobotDeviceType>)args[0];
            // All four of ESC0 to ESC3 must be reported; if any one is missing, the guide is moved
            // to step 1.
            if (!deviceTypes.Contains(BRIRERELRobotDeviceType.ESC0)
                || !deviceTypes.Contains(BRIRERELRobotDeviceType.ESC1)
                || !deviceTypes.Contains(BRIRERELRobotDeviceType.ESC2)
                || !deviceTypes.Contains(BRIRERELRobotDeviceType.ESC3))
            {
                EventMachine.SendEvent(CommonEventID.Event_GuidanceStep, "MotorAddress", 1);

                // HasShowToast is set at most once per connection, only after the grace period,
                // and is reset on disconnect.
                if (!IsFirstReceiveWorkingDevices && !HasShowToast)
                {
                    HasShowToast = true;
                }
            }
        }

        private void OnUIViewOpen(params object[] args)
        {
            var moduleType = (ModuleType)args[0];
            if (moduleType == ModuleType.MT_MotorAddress)
            {
                IsMotorAddresing = true;
                // Removing first keeps a single subscription even though start has already added
                // this listener.
                mControl.RemoveListener(BRIRERELKeys.EscEncodingStatus, OnRobomasterEscEncodingStatus, this);
                mControl.AddListener(BRIRERELKeys.EscEncodingStatus, OnRobomasterEscEncodingStatus, this);
                GlobeValue.IsMotorAddressing = true;
            }
        }

        private void OnUIViewClose(params object[] args)
        {
            var moduleType = (ModuleType)args[0];
            if (moduleType == ModuleType.MT_MotorAddress)
            {
                IsMotorAddresing = false;
                // Speeds are zeroed and the chassis goes back to FPV on close, so no wheel keeps a
                // test speed after the screen goes away.
                WheelSpeedParamValue = new BRIRERELChassisWheelSpeedParamValue();
                mControl.SendUnderpanControlMode(ControlMode.FPV);
                GlobeValue.IsMotorAddressing = false;
                EventMachine.SendEvent(CommonEventID.Event_GuidanceStep, "MotorAddress", 3);
            }
        }

        private void OnStartMotorAddress(params object[] args)
        {
            string guildeType = (string)args[0];
            if (guildeType != "MotorAddress")
            {
                return;
            }
            // Only guidance of type "MotorAddress" opens the screen, through the same
            // Event_UIView_Open that OnUIViewOpen handles.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_MotorAddress);
        }

        private void OnSendAddressFlag(params object[] args)
        {
            // true sends encoding flag 1 and false sends 2; the view sends true when addressing
            // restarts at step 1, and false at step 5 and when it is destroyed.
            if ((bool)args[0])
            {
                mControl.SendEscEncodingFlag(1);
            }
            else                        
            {
                mControl.SendEscEncodingFlag(2);
            }
        }

        private void OnSendUnderpanControlMode(params object[] args)
        {
            // The boxed int is unboxed first, then cast to ControlMode.
            var mode = (ControlMode)(int)args[0];
            // Once the mode change completes, all four wheel speeds are zeroed and sent; the guide
            // step 2 event below is sent right away, without waiting for this callback.
            mControl.SendUnderpanControlMode(mode, () => { 
                WheelSpeedParamValue = new BRIRERELChassisWheelSpeedParamValue();
                mControl.SendMainControllerWheelSpeed(WheelSpeedParamValue);
            });

            EventMachine.SendEvent(CommonEventID.Event_GuidanceStep, "MotorAddress", 2);
        }

        private void OnSendMotorTest(params object[] args)
        {
            var montorid = (int)args[0];
            var isTest = (bool)args[1];
            // Motor 1 is right front, 2 left front, 3 left rear and 4 right rear, so (3, true)
            // sets left rear to 200; any other id changes nothing, but the current speeds are
            // still sent.
            switch (montorid)
            {
                case 1:
                    WheelSpeedParamValue.wheelSpeedRightFront = isTest ? TestWheelSpeed : 0;
                    break;
                case 2:
                    WheelSpeedParamValue.wheelSpeedLeftFront = isTest ? TestWheelSpeed : 0;
                    break;
                case 3:
                    WheelSpeedParamValue.wheelSpeedLeftRear = isTest ? TestWheelSpeed : 0;
                    break;
                case 4:
                    WheelSpeedParamValue.wheelSpeedRightRear = isTest ? TestWheelSpeed : 0;
                    break;
            }

            Debug.Log("MotorAddress----->" );
            mControl.SendMainControllerWheelSpeed(WheelSpeedParamValue);
        }

        private void OnRobomasterEscEncodingStatus(params object[] args)
        {
			// The view reads args[0] of the forwarded arguments as the encoding status.
			EventMachine.SendEvent(MotorAddressEventID.AddressProgress, args);
        }
    }
}
