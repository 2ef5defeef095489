/*
 * Turns on-screen sliders, or keyboard and mouse input while Space is held, into robotic arm pose
 * commands sent each frame through an IControl. Controller events for connection, axis limits,
 * claw info and arm position update the sliders and a two-link arm diagram drawn by inverse
 * kinematics. Event handlers set the flags that Update reads each frame. Awake registers every
 * listener and asks for arm and claw subscriptions, and OnDestroy removes those listeners again.
 */
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using BRIREREL.Foundations;
using System;
using UnityEngineEx;
using Base.CONTROL;
using COMMON;
using Base.TOOL;
using MathEx;

namespace Element.S1Edu
{
    public class RoboticArmControl : MonoBehaviour
    {
        /// <summary>
        /// Picked once in Awake: the simulator controller when GlobeValue.IsSimulator is set,
        /// otherwise the debugger one.
        /// </summary>
        private IControl mController;

        private ControlSlider controlSliderFrontBack;
        private ControlSlider controlSliderUpDown;
        private ControlSlider controlSliderClaw;

        private bool isSettingPageOpen = false;

        /// <summary>
        /// Last connection state each controller event reported.
        /// </summary>
        private bool IsClawConnect = false;
        private bool IsArmConnect = false;

        /// <summary>
        /// Set by Event_RoboticArmControlMode, which Update raises on Space down and up. When true,
        /// Update reads W/A/S/D and the mouse buttons instead of the sliders.
        /// </summary>
        private bool isInRoboticArmControlMode = false;

        /// <summary>
        /// Mirrors the Display/FPVRoboticArmStatus setting, and OnArmConnection reads it to decide
        /// whether the arm diagram is shown.
        /// </summary>
        private bool isShowRoboticArmStatus = false;

        /// <summary>
        /// Keyboard channel values are rebuilt every frame from -speed, 0 or +speed. The third pose
        /// channel is always sent as 0.
        /// </summary>
        private float chanel1;
        private float chanel2;
        private float chanel4;

        void Awake()
        {
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Debugger);

            // Each named child must exist. Otherwise Find returns null and the GetComponent call
            // throws.
            controlSliderFrontBack = transform.Find("ControlSliderFrontBack").GetComponent<ControlSlider>();
            controlSliderUpDown = transform.Find("ControlSliderUpDown").GetComponent<ControlSlider>();
            controlSliderClaw = transform.Find("ControlSliderClaw").GetComponent<ControlSlider>();

            EventMachine.Register(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnUIViewClose);

            mController.AddListener(BRIRERELKeys.CLAW_CONNECTION, OnClawConnection, this);
            mController.AddListener(BRIRERELKeys.ARM_CONNECTION, OnArmConnection, this);

            mController.AddListener(BRIRERELKeys.ARM_REACH_LIMIT_X, OnArmReachLimitX, this);
            mController.AddListener(BRIRERELKeys.ARM_REACH_LIMIT_Y, OnArmReachLimitY, this);

            mController.AddListener(BRIRERELKeys.CLAW_INFO_SUBSCRIBE, OnClawInfoSubscribe, this);

            mController.AddListener(BRIRERELKeys.ROBOTIC_ARM_POSITION, OnRoboticArmPostion, this);

            // Asks the service for arm and claw updates, which feed the ROBOTIC_ARM_POSITION and
            // CLAW_INFO_SUBSCRIBE listeners above.
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.ROBOTIC_ARM_SUBSCRIBE, new BRIRERELBoolParamValue(true), null);
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.CLAW_SUBSCRIBE, new BRIRERELBoolParamValue(true), null);

            // Even with height 0 this moves both sliders sideways by NotchHeight.
            SetPositionHeight(0);

            SetPCControlInfoTextStatus(true);

            // Applies the stored value at once, then listens so later changes to the setting take
            // effect.
            bool pIsShow = SettingManager.GetValue<bool>("Display", "FPVRoboticArmStatus");
            OnFPVRoboticArmStatus(pIsShow);
            SettingManager.GetSettingData("Display", "FPVRoboticArmStatus").StartListener(OnFPVRoboticArmStatus);

        }

        void OnEnable()
        {
            EventMachine.Register(CommonEventID.Event_RoboticArmControlMode, OnRoboticArmControlMode);
        }
        void OnDisable()
        {
            EventMachine.Unregister(CommonEventID.Event_RoboticArmControlMode, OnRoboticArmControlMode);
            // Sent after unregistering so other listeners leave control mode when this object is
            // disabled, even if Space is still held.
            EventMachine.SendEvent(CommonEventID.Event_RoboticArmControlMode, false);
        }


        private void SetPCControlInfoTextStatus(bool status)
        {
            controlSliderFrontBack.transform.Find("InfoTextFront").gameObject.SetActive(status);
            controlSliderFrontBack.transform.Find("InfoTextBack").gameObject.SetActive(status);

            controlSliderUpDown.transform.Find("InfoTextUp").gameObject.SetActive(status);
            controlSliderUpDown.transform.Find("InfoTextDown").gameObject.SetActive(status);

            controlSliderClaw.transform.Find("InfoTextOpen").gameObject.SetActive(status);
            controlSliderClaw.transform.Find("InfoTextClose").gameObject.SetActive(status);
        }

        /// <summary>
        /// Offsets are added to the current anchored positions, so each call moves the sliders
        /// again. With NotchHeight 30 and pHeight 50, front/back moves by (+30, -50) and up/down
        /// moves by (-30, -50).
        /// </summary>
        public void SetPositionHeight(int pHeight)
        {
            var position = controlSliderFrontBack.GetComponent<RectTransform>().anchoredPosition;
            controlSliderFrontBack.GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x + GlobeValue.NotchHeight, position.y - pHeight);

            position = controlSliderUpDown.GetComponent<RectTransform>().anchoredPosition;
            controlSliderUpDown.GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x - GlobeValue.NotchHeight, position.y - pHeight);
        }

        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnUIViewOpen);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnUIViewClose);

            mController.RemoveListener(BRIRERELKeys.CLAW_CONNECTION, OnClawConnection, this);
            mController.RemoveListener(BRIRERELKeys.ARM_CONNECTION, OnArmConnection, this);

            mController.RemoveListener(BRIRERELKeys.ARM_REACH_LIMIT_X, OnArmReachLimitX, this);
            mController.RemoveListener(BRIRERELKeys.ARM_REACH_LIMIT_Y, OnArmReachLimitY, this);

            mController.RemoveListener(BRIRERELKeys.CLAW_INFO_SUBSCRIBE, OnClawInfoSubscribe, this);

            mController.RemoveListener(BRIRERELKeys.ROBOTIC_ARM_POSITION, OnRoboticArmPostion, this);

            SettingManager.GetSettingData("Display", "FPVRoboticArmStatus").StopListener(OnFPVRoboticArmStatus);

        }

        /// <summary>
        /// args[0] must be a ModuleType. Only the settings page changes state here.
        /// </summary>
        private void OnUIViewOpen(params object[] args)
        {
            if ((ModuleType)args[0] == ModuleType.MT_Setting)
            {
                isSettingPageOpen = true;
            }
        }

        /// <summary>
        /// Closing settings sends the arm and claw subscribe requests again, the same ones Awake
        /// sends.
        /// </summary>
        private void OnUIViewClose(params object[] args)
        {
            if ((ModuleType)args[0] == ModuleType.MT_Setting)
            {
                isSettingPageOpen = false;
                BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.ROBOTIC_ARM_SUBSCRIBE, new BRIRERELBoolParamValue(true), null);
                BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.CLAW_SUBSCRIBE, new BRIRERELBoolParamValue(true), null);
            }
        }

        private void OnClawConnection(params object[] args)
        {
            bool status = (bool)args[0];
            IsClawConnect = status;
        }

        /// <summary>
        /// The diagram is shown only when the arm is connected and the display setting is on. A
        /// disconnect always hides it.
        /// </summary>
        private void OnArmConnection(params object[] args)
        {
            bool status = (bool)args[0];
            if (status)
            {
                if (isShowRoboticArmStatus)
                {
                    transform.Find("RoboticArm").SetActive(true);
                }
                else
                {
                    transform.Find("RoboticArm").SetActive(false);
                }
            }
            else
            {
                transform.Find("RoboticArm").SetActive(false);
            }

            IsArmConnect = status;
        }

        private void OnArmReachLimitX(params object[] args)
        {
            bool status = (bool)args[0];
            if (controlSliderFrontBack != null)
                controlSliderFrontBack.SetLimitedStatus(status);
        }

        private void OnArmReachLimitY(params object[] args)
        {
            bool status = (bool)args[0];
            if (controlSliderUpDown != null)
                controlSliderUpDown.SetLimitedStatus(status);
        }

        /// <summary>
        /// The claw slider shows as limited for any nonzero version and as unlimited for 0.
        /// </summary>
        private void OnClawInfoSubscribe(params object[] args)
        {
            long version = (long)args[0];
            if (controlSliderClaw != null)
                controlSliderClaw.SetLimitedStatus(version != 0);
        }

        private void OnRoboticArmControlMode(params object[] args)
        {
            bool status = (bool)args[0];
            isInRoboticArmControlMode = status;
        }

        /// <summary>
        /// The diagram is shown only when the setting is on and the controller lists Arm among its
        /// working devices. The flag is stored afterwards for OnArmConnection.
        /// </summary>
        private void OnFPVRoboticArmStatus(object type)
        {
            bool status = (bool)type;

            Debug.Log("OnFPVRoboticArmStatus:" + status.ToString());
            if (status)
            {
                if (mController.GetWorkingDeviceIDList().Contains(BRIRERELRobotDeviceType.Arm))
                {
                    transform.Find("RoboticArm").SetActive(true);
                }
                else
                {
                    transform.Find("RoboticArm").SetActive(false);
                }
            }
            else
            {
                transform.Find("RoboticArm").SetActive(false);
            }
            isShowRoboticArmStatus = status;
        }


        /// <summary>
        /// Both links have the same length, which GetRoboticArmTheta uses as l1 and l2.
        /// </summary>
        private const float ArmLen1 = 120f;
        private const float ArmLen2 = 120f;
        private void OnRoboticArmPostion(params object[] args)
        {
            // A zero target is nudged so its magnitude, used as a divisor in GetRoboticArmTheta,
            // is not zero.
            var pos = (Vector2)args[0];
            if (pos == Vector2.zero)
            {
                pos.x = 0.01f;
            }
            var theta = GetRoboticArmTheta(pos);
            // The base angle is offset by -90 degrees for the Arm2 joint, and the elbow angle goes
            // to Arm1 relative to Arm2.
            transform.Find("RoboticArm/ArmBottom/Arm2").transform.localRotation = Quaternion.Euler(0, 0, theta.x - 90);
            transform.Find("RoboticArm/ArmBottom/Arm2/Arm1").transform.localRotation = Quaternion.Euler(0, 0, theta.y);
            // Sets the world rotation to zero so ArmTop stays level whatever the two joint angles
            // are.
            transform.Find("RoboticArm/ArmBottom/Arm2/Arm1/ArmTop").transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        /// <summary>
        /// Two-link inverse kinematics by the law of cosines. v1 is the cosine of the angle between
        /// the links at the elbow. theta2 is that angle minus 180 degrees, and theta1 is the
        /// direction to the target plus the angle at the base. For pos (0,120): p=120, v1=0.5 so
        /// the elbow angle is 60°, v2≈0.866 so the base term is 60°, theta1=90+60=150° and
        /// theta2=60-180=-120°. The links then point at 150° and 30°, which ends at (0,120).
        /// </summary>
        private Vector2 GetRoboticArmTheta(Vector2 pos)
        {
            float p = pos.magnitude;
            float l1 = ArmLen1, l2 = ArmLen2;
            // Clamp keeps Mathf.Acos / Mathf.Asin from returning NaN
            var v1 = (l1 * l1 + l2 * l2 - p * p) / (2 * l1 * l2);
            var v2 = l2 * Mathf.Sin(Mathf.Acos(Mathf.Clamp(v1, -1, 1))) / p;
            float theta1 = (Mathf.Atan2(pos[1], pos[0]) + Mathf.Asin(Mathf.Clamp(v2, -1, 1))) * Mathf.Rad2Deg;
            float theta2 = (Mathf.Acos(Mathf.Clamp(v1, -1, 1)) - Mathf.PI) * Mathf.Rad2Deg;
            return new Vector2(theta1, theta2);
        }

        /// <summary>
        /// Each frame starts by letting every slider move its handle again. The keyboard path then
        /// turns that off for each slider it drives.
        /// </summary>
        void Update()
        {
            controlSliderFrontBack.isNeedUpdateHandlePosition = true;
            controlSliderUpDown.isNeedUpdateHandlePosition = true;
            controlSliderClaw.isNeedUpdateHandlePosition = true;

            if (Input.GetKeyDown(KeyCode.Space))
            {
                EventMachine.SendEvent(CommonEventID.Event_RoboticArmControlMode, true);
            }

            if (Input.GetKeyUp(KeyCode.Space))
            {
                EventMachine.SendEvent(CommonEventID.Event_RoboticArmControlMode, false);
            }

            // While settings are open, no pose is sent at all, although Space still toggles the
            // mode.
            if (isSettingPageOpen)
                return;

            if (isInRoboticArmControlMode)
            {
                // PC-control flags are cleared first, so only sliders driven by a key this frame
                // get set back to true.
                controlSliderFrontBack.SetPCControlFlag(false);
                controlSliderUpDown.SetPCControlFlag(false);
                controlSliderClaw.SetPCControlFlag(false);

                // Without W/A/S/D or a mouse button held, control mode falls back to the sliders
                // below.
                if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.D) || Input.GetMouseButton(0) || Input.GetMouseButton(1))
                {
                    chanel1 = 0;
                    // S wins over W when both are held, because of the else-if.
                    if (Input.GetKey(KeyCode.S))
                    {
                        chanel1 = chanel1 - speed;
                        controlSliderFrontBack.isNeedUpdateHandlePosition = false;
                        controlSliderFrontBack.SetHandleTransformPostion(false);
                        controlSliderFrontBack.SetPCControlFlag(true);
                    }
                    else if (Input.GetKey(KeyCode.W))
                    {
                        chanel1 = chanel1 + speed;
                        controlSliderFrontBack.isNeedUpdateHandlePosition = false;
                        controlSliderFrontBack.SetHandleTransformPostion(true);
                        controlSliderFrontBack.SetPCControlFlag(true);
                    }

                    chanel2 = 0;
                    // D wins over A when both are held, for the same reason.
                    if (Input.GetKey(KeyCode.D))
                    {
                        chanel2 = chanel2 - speed;
                        controlSliderUpDown.isNeedUpdateHandlePosition = false;
                        controlSliderUpDown.SetHandleTransformPostion(false);
                        controlSliderUpDown.SetPCControlFlag(true);
                    }
                    else if (Input.GetKey(KeyCode.A))
                    {
                        chanel2 = chanel2 + speed;
                        controlSliderUpDown.isNeedUpdateHandlePosition = false;
                        controlSliderUpDown.SetHandleTransformPostion(true);
                        controlSliderUpDown.SetPCControlFlag(true);
                    }

                    chanel4 = 0;
                    // The two mouse buttons are not exclusive. Holding both adds -speed and
                    // +speed, so chanel4 is 0, while both handle updates still run.
                    if (Input.GetMouseButton(0))
                    {
                        chanel4 = chanel4 - speed;
                        controlSliderClaw.isNeedUpdateHandlePosition = false;
                        controlSliderClaw.SetHandleTransformPostion(false);
                        controlSliderClaw.SetPCControlFlag(true);
                    }
                    if (Input.GetMouseButton(1))
                    {
                        chanel4 = chanel4 + speed;
                        controlSliderClaw.isNeedUpdateHandlePosition = false;
                        controlSliderClaw.SetHandleTransformPostion(true);
                        controlSliderClaw.SetPCControlFlag(true);
                    }

                    // Sends all enable flags true with the keyboard channels. The early return
                    // skips the slider path.
                    mController.SendRobotArmPose(true, true, true, true, false, chanel1, chanel2, 0, chanel4);
                    return;
                }
                else
                {
                    SliderControlRoboticArm();
                }
                return;
            }

            SliderControlRoboticArm();
        }

        /// <summary>
        /// Size of each keyboard step, so every keyboard channel is -1, 0 or 1.
        /// </summary>
        private float speed = 1;

        /// <summary>
        /// While any slider is touched, the flags are true and all three deltas are sent. Otherwise
        /// the flags are false and the claw channel is 0, while both arm deltas are still passed.
        /// </summary>
        private void SliderControlRoboticArm()
        {
            if (controlSliderFrontBack.IsTouch || controlSliderUpDown.IsTouch || controlSliderClaw.IsTouch)
            {
                mController.SendRobotArmPose(true, true, true, true, false, controlSliderFrontBack.Delta, controlSliderUpDown.Delta, 0, controlSliderClaw.Delta);
            }
            else
            {
                mController.SendRobotArmPose(false, false, false, false, false, controlSliderFrontBack.Delta, controlSliderUpDown.Delta, 0, 0);
            }
        }
    }
}
