/*
 * Every frame, sends the two on-screen joysticks' deltas to the robot through SendPose, scaled per
 * axis by JoystickSize, then broadcasts the unscaled deltas as a Vector4 event. Enabling or
 * disabling the object switches the JoystickOn function, and Event_RobotLockControl hides it
 * through a lock counter.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using UnityEngine;

namespace Element.S1
{
    public class S1_Joystick : U3DSingleton<S1_Joystick>
    {
        /// <summary>
        /// Holds the unscaled deltas from the last Update: x,y from the left stick and z,w from the
        /// right.
        /// </summary>
        public Vector4 JoystickValue
        {
            get
            {
                return mJoystickValue;
            }
        }
        /// <summary>
        /// Per-axis scale for SendPose: x and y scale the left stick's x and y, z and w the right
        /// stick's x and y. It defaults to one, which sends the deltas unchanged.
        /// </summary>
        public Vector4 JoystickSize
        {
            get
            {
                return mJoystickSize;
            }

            set
            {
                mJoystickSize = value;
            }
        }

        private IControl Controller
        {
            get
            {
                if (mController == null)
                {
                    mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulate : ConnectMode.Wirelss);
                }
                return mController;
            }
        }

        private RightJoystick RJoystick
        {
            get
            {
                if (mRightJoystick == null)
                {
                    mRightJoystick = transform.Find("RightJoystick").GetComponent<RightJoystick>();
                }
                return mRightJoystick;
            }
        }

        private LeftJoystick LJoystick
        {
            get
            {
                if (mLeftJoystick == null)
                {
                    mLeftJoystick = transform.Find("LeftJoystick").GetComponent<LeftJoystick>();
                }
                return mLeftJoystick;
            }
        }

        /// <summary>
        /// Setter only; it sends the JoystickOn function flag, and OnEnable and OnDisable drive it.
        /// </summary>
        private bool JoystickEnable
        {
            set
            {
                BRIRERELFunctionEnableParamValue param = new BRIRERELFunctionEnableParamValue();
                param.SetFunctionEnable(BRIRERELRmEnableFunctionType.JoystickOn, value);
                Controller.SendRobomasterSystemFunctionEnable(param);
            }
        }

        private IControl mController;
        private RightJoystick mRightJoystick;
        private LeftJoystick mLeftJoystick;

        private Vector4 mJoystickValue = Vector4.zero;
        private Vector4 mJoystickSize = Vector4.one;
        private int _Count = 0;

        private void Awake()
        {
            EventMachine.Register(CommonEventID.Event_RobotLockControl, OnLockControl);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_RobotLockControl, OnLockControl);
        }

        private void OnEnable()
        {
            JoystickEnable = true;
        }

        private void OnDisable()
        {
            JoystickEnable = false;
        }

        private void Update()
        {
            // Each stick's y comes before its x. For example, a left delta of (0.5,1) with a size
            // of (2,3,1,1) sends 3 and then 1 for the left stick.
            Controller.SendPose(
                LJoystick.Delta.y * mJoystickSize.y,
                LJoystick.Delta.x * mJoystickSize.x,
                RJoystick.Delta.y * mJoystickSize.w,
                RJoystick.Delta.x * mJoystickSize.z,
                LJoystick.IsTouch,
                RJoystick.IsTouch,
                0,
                0
            );

            mJoystickValue.x = LJoystick.Delta.x;
            mJoystickValue.y = LJoystick.Delta.y;
            mJoystickValue.z = RJoystick.Delta.x;
            mJoystickValue.w = RJoystick.Delta.y;
            EventMachine.SendEvent(ElementEventID.Event_JoystickValue, mJoystickValue);
        }

        /// <summary>
        /// Counts up on true and down on false, clamped at zero; the object is active only at zero,
        /// so matching lock and unlock events are needed.
        /// </summary>
        private void OnLockControl(params object[] args)
        {
            _Count += ((bool)args[0] == true) ? 1 : -1;
            _Count = Mathf.Max(0, _Count);
            gameObject.SetActive(_Count == 0);
        }
    }
}
