/*
 * Turns on-screen touches, a joystick button, the mouse or a gamepad into a single fire command
 * for the robot. Update ORs four input flags (left button, right button, gamepad, mouse) and sends
 * the result through SendFire every frame, unless the safe-mode lock holds it at zero. Which flags
 * get set depends on the controller-type setting, which picks one nested State; each state's Enter
 * and Exit register and release the handlers that write those flags. Awake starts each settings
 * listener and then calls its handler once with the current value, so the UI starts in step with
 * the settings, and OnDestroy stops them. Lock events hide the object through a counter, and
 * enabling or disabling the object switches the FireOn function on the robot.
 */
using Base;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Element.S1
{
    public class S1_Fire : U3DSingleton<S1_Fire>
    {
        /// <summary>
        /// Each settings node below is fetched on first access and kept in its m-field. Later reads
        /// return the same node, so StartListener in Awake and StopListener in OnDestroy act on one
        /// object.
        /// </summary>
        private IDataNode ControllerTpye
        {
            get
            {
                if (mControllerType == null)
                {
                    mControllerType = SettingManager.GetSettingData("Control", "Controller");
                }
                return mControllerType;
            }
        }
        private IDataNode IsForceTouchData
        {
            get
            {
                if (mIsForceTouchData == null)
                {
                    mIsForceTouchData = SettingManager.GetSettingData("Control", "ForceTouch");
                }
                return mIsForceTouchData;
            }
        }
        /// <summary>
        /// Unlike the other accessors, this returns the node's current int value on every read, so
        /// a changed sensitivity takes effect on the next frame of StateTouch.Execute.
        /// </summary>
        private int ForceTouchSensitivity
        {
            get
            {
                if(mForceTouchSensitivity == null)
                {
                    mForceTouchSensitivity = SettingManager.GetSettingData("Control", "ForceTouchSensitivity");
                }
                return mForceTouchSensitivity.GetValue<int>();
            }
        }
        private IDataNode SafeMode
        {
            get
            {
                if(mSafeMode == null)
                {
                    mSafeMode = SettingManager.GetSettingData("Control", "SafeMode");
                }
                return mSafeMode;
            }
        }
        /// <summary>
        /// The source is chosen by mMode only on first access and then cached. Lab falls through to
        /// the default branch and reads the single-player configuration. Awake reads this property,
        /// so mMode must be set before Awake; later changes do not swap the node.
        /// </summary>
        private IDataNode Guntype
        {
            get
            {
                if(mGuntype == null)
                {
                    switch(mMode)
                    {
                        case Mode.SinglePlayer:
                            mGuntype = ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value");
                            break;
                        case Mode.Battle:
                            mGuntype = ConfigurationManager.GetSettingData("MultiPlayerConfigurationData", "JudgeConfiguration", "Gun", "value");
                            break;
                        default:
                            mGuntype = ConfigurationManager.GetSettingData("SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value");
                            break;
                    }
                }
                return mGuntype;
            }
        }

        /// <summary>
        /// The connect mode is fixed by GlobeValue.IsSimulator at first access and kept for the
        /// object's lifetime.
        /// </summary>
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

        /// <summary>
        /// Found by child name "LeftFire" on first access and cached; RightButton below does the
        /// same with "RightFire".
        /// </summary>
        private RectTransform LeftButton
        {
            get
            {
                if (mLeftButton == null)
                {
                    mLeftButton = transform.Find("LeftFire").GetComponent<RectTransform>();
                }
                return mLeftButton;
            }
        }

        private RectTransform RightButton
        {
            get
            {
                if (mRightButton == null)
                {
                    mRightButton = transform.Find("RightFire").GetComponent<RectTransform>();
                }
                return mRightButton;
            }
        }

        /// <summary>
        /// Number of lock requests still in effect; the object stays active only while this is
        /// zero.
        /// </summary>
        private int _Count = 0;

        /// <summary>
        /// Vector2.zero means "not found yet", so CanvasScale searches again on each access until a
        /// scaler is found.
        /// </summary>
        private Vector2 mCanvasScale = Vector2.zero;

        private bool mSafeLock = false;
        /// <summary>
        /// True while a toast is showing, which limits the safe-mode warning to one toast per
        /// second.
        /// </summary>
        private bool _ToastLock = false;
        /// <summary>
        /// Last gimbal pitch received. Update compares it with 10, and a robot disconnect resets it
        /// to 0.
        /// </summary>
        private float _GimbalPitch = 0f;

        private IDataNode mControllerType;
        private IDataNode mIsForceTouchData;
        private IDataNode mForceTouchSensitivity;
        private IDataNode mSafeMode;
        private IDataNode mGuntype;

        private IControl mController;
        private RectTransform mLeftButton;
        private RectTransform mRightButton;

        /// <summary>
        /// Read in Awake for the gun-type sprites and when Guntype is first accessed. Public, so it
        /// can be set on the component before Awake runs.
        /// </summary>
        public Mode mMode = Mode.SinglePlayer;

        /// <summary>
        /// Update ORs these four flags; any one of them being true requests fire.
        /// </summary>
        private bool mIsLeftButtonFire = false;
        private bool mIsRightButtonFire = false;
        private bool mIsPadClick = false;
        private bool mIsMouseClick = false;

        private IStateMachine<S1_Fire, State> mStateMachine;

        /// <summary>
        /// The L sprites are used for gun type 0 and the M sprites for any other type. Each is
        /// loaded from Resources on first use and cached.
        /// </summary>
        private Sprite mFire_L_Nor_Sprite;
        private Sprite Fire_L_Nor_Sprite
        {
            get
            {
                if (mFire_L_Nor_Sprite == null)
                {
                    mFire_L_Nor_Sprite = Resources.Load<Sprite>("UI/Common/FPV/shooting/ic-FPV-shooting-standard");
                }
                return mFire_L_Nor_Sprite;
            }
        }

        private Sprite mFire_L_Prs_Sprite;
        private Sprite Fire_L_Prs_Sprite
        {
            get
            {
                if (mFire_L_Prs_Sprite == null)
                {
                    mFire_L_Prs_Sprite = Resources.Load<Sprite>("UI/Common/FPV/shooting/ic-FPV-shooting-press");
                }
                return mFire_L_Prs_Sprite;
            }
        }

        private Sprite mFire_M_Nor_Sprite;
        private Sprite Fire_M_Nor_Sprite
        {
            get
            {
                if (mFire_M_Nor_Sprite == null)
                {
                    mFire_M_Nor_Sprite = Resources.Load<Sprite>("UI/Common/FPV/shooting/ic-FPV-virtualattack_standard");
                }
                return mFire_M_Nor_Sprite;
            }
        }

        private Sprite mFire_M_Prs_Sprite;
        private Sprite Fire_M_Prs_Sprite
        {
            get
            {
                if (mFire_M_Prs_Sprite == null)
                {
                    mFire_M_Prs_Sprite = Resources.Load<Sprite>("UI/Common/FPV/shooting/ic-FPV-virtualattack_press");
                }
                return mFire_M_Prs_Sprite;
            }
        }

        /// <summary>
        /// Walks up from this transform to the first ancestor that has a CanvasScaler and uses that
        /// object's localScale. The touch hit tests multiply sizeDelta by it to get screen units,
        /// e.g. a sizeDelta of (200,100) at scale (0.5,0.5) becomes 100x50.
        /// </summary>
        private Vector2 CanvasScale
        {
            get
            {
                if (mCanvasScale == Vector2.zero)
                {
                    Transform parent = transform;
                    CanvasScaler scaler = parent.GetComponent<CanvasScaler>();
                    while (parent != null && scaler == null)
                    {
                        parent = parent.parent;
                        scaler = parent.GetComponent<CanvasScaler>();
                    }

                    if(scaler != null)
                    {
                        mCanvasScale = scaler.GetComponent<RectTransform>().localScale;
                    }
                }
                return mCanvasScale;
            }
        }

        /// <summary>
        /// Set by SetGunType. The touch handlers swap each button's Image between these two
        /// sprites.
        /// </summary>
        private Sprite mFireNormal;
        private Sprite mFirePress;
        /// <summary>
        /// Setter only. Passing false first clears all four flags and sends SendFire(0,0), so no
        /// input left held keeps firing. Both true and false then send the FireOn function-enable
        /// flag to the robot.
        /// </summary>
        private bool FireEnalbe
        {
            set
            {
                if (!value)
                {
                    mIsLeftButtonFire = false;
                    mIsRightButtonFire = false;
                    mIsPadClick = false;
                    mIsMouseClick = false;
                    Controller.SendFire(0, 0);
                }

                BRIRERELFunctionEnableParamValue param = new BRIRERELFunctionEnableParamValue();
                param.SetFunctionEnable(BRIRERELRmEnableFunctionType.FireOn, value);
                Controller.SendRobomasterSystemFunctionEnable(param);
            }
        }

        /// <summary>
        /// Listener for the ForceTouch setting. When force touch is on, the buttons are hidden.
        /// When it is off, they are shown only if WaterGun is in the controller's working device
        /// list.
        /// </summary>
        private void Set3DTouchSetting(object value)
        {
            if((bool)value)
            {
                ShowFireButton(false);
            }
            else
            {
                if(Controller.GetWorkingDeviceIDList().Contains(BRIRERELRobotDeviceType.WaterGun))
                {
                    ShowFireButton(true);
                }
                else
                {
                    ShowFireButton(false);
                }
            }
        }

        /// <summary>
        /// When force touch is on and the device reports pressure support, a request to show the
        /// buttons is ignored, so they stay hidden. A request to hide always applies.
        /// </summary>
        private void ShowFireButton(bool value)
        {
            if(IsForceTouchData.GetValue<bool>() && Input.touchPressureSupported && value)
            {
                return;
            }
            RightButton.gameObject.SetActive(value);
            LeftButton.gameObject.SetActive(value);
        }

        /// <summary>
        /// The setting's int is mapped by the order of the State enum: 0 Touch, 1 Joystick, 2
        /// KeyboardMouse, 3 GamePad, 4 None.
        /// </summary>
        private void SetControllerType(object value)
        {
            State state = (State)(int)value;
            mStateMachine.ChangeState(state);
        }

        /// <summary>
        /// Ignores the passed value. It only pulls the current gimbal attitude into _GimbalPitch;
        /// the SafeMode flag itself is read every frame in Update.
        /// </summary>
        private void SetSafeMode(object value)
        {
            Controller.PullValue(BRIRERELKeys.GimbalAttitude, OnGimbalUpdate);
        }

        private void OnGunTypeChange(object type)
        {
            SetGunType((int)type);
        }

        /// <summary>
        /// Type 0 selects the L sprites and every other value the M sprites. Both buttons are reset
        /// to the normal sprite.
        /// </summary>
        private void SetGunType(int type)
        {
            if(type == 0)
            {
                mFireNormal = Fire_L_Nor_Sprite;
                mFirePress = Fire_L_Prs_Sprite;
                LeftButton.GetComponent<Image>().sprite = mFireNormal;
                RightButton.GetComponent<Image>().sprite = mFireNormal;
            }
            else
            {
                mFireNormal = Fire_M_Nor_Sprite;
                mFirePress = Fire_M_Prs_Sprite;
                LeftButton.GetComponent<Image>().sprite = mFireNormal;
                RightButton.GetComponent<Image>().sprite = mFireNormal;
            }
        }

        /// <summary>
        /// The state machine has to exist before SetControllerType runs below. Each setting is
        /// wired as "start listener, then apply current value".
        /// </summary>
        private void Awake()
        {
            mStateMachine = new IStateMachine<S1_Fire, State>(this);

            Guntype.StartListener(OnGunTypeChange);
            // Lab mode forces the type 0 sprites whatever the configuration says, but the
            // safe-lock check in Update still reads Guntype's own value.
            SetGunType(mMode == Mode.Lab ? 0 : Guntype.GetValue<int>());
            IsForceTouchData.StartListener(Set3DTouchSetting);
            Set3DTouchSetting(IsForceTouchData.GetValue<bool>());
            ControllerTpye.StartListener(SetControllerType);
            SetControllerType(ControllerTpye.GetValue<int>());
            SafeMode.StartListener(SetSafeMode);
            SetSafeMode(SafeMode.GetValue<bool>());

            // Both lock events share OnLockControl and therefore one counter.
            EventMachine.Register(CommonEventID.Event_RobotLockControl, OnLockControl);
            EventMachine.Register(CommonEventID.Event_RobotLockGun, OnLockControl);
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobotConnect);
            Controller.AddListener(BRIRERELKeys.FireDeviceList, OnGamePadConnect, this);
            Controller.AddListener(BRIRERELKeys.GimbalAttitude, OnGimbalUpdate, this);
        }

        private void OnDestroy()
        {
            mStateMachine.ChangeState(State.None);
            Guntype.StopListener(OnGunTypeChange);
            IsForceTouchData.StopListener(Set3DTouchSetting);
            ControllerTpye.StopListener(SetControllerType);
            SafeMode.StopListener(SetSafeMode);
            EventMachine.Unregister(CommonEventID.Event_RobotLockControl, OnLockControl);
            EventMachine.Unregister(CommonEventID.Event_RobotLockGun, OnLockControl);
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobotConnect);
            Controller.RemoveListener(BRIRERELKeys.FireDeviceList, OnGamePadConnect, this);
            Controller.RemoveListener(BRIRERELKeys.GimbalAttitude, OnGimbalUpdate, this);
        }

        /// <summary>
        /// Unity stops coroutines when the object is deactivated, so a CreateToast cut short could
        /// leave _ToastLock true. Resetting it here clears that. The button sprites are also
        /// returned to normal.
        /// </summary>
        private void OnEnable()
        {
            FireEnalbe = true;
            _ToastLock = false;
            RightButton.GetComponent<Image>().sprite = mFireNormal;
            LeftButton.GetComponent<Image>().sprite = mFireNormal;
        }

        private void OnDisable()
        {
            FireEnalbe = false;
        }

        private void Update()
        {
            // The lock needs all three conditions: pitch above 10, SafeMode on and gun type 0. For
            // example, pitch 12 with SafeMode on and type 0 locks, while pitch exactly 10 does
            // not.
            bool safeLock = _GimbalPitch > 10.0f && SafeMode.GetValue<bool>() && Guntype.GetValue<int>() == 0;
            // Event_SafeModeLock is sent only when the lock state changes, not every frame.
            if(safeLock != mSafeLock)
            {
                EventMachine.SendEvent(ElementEventID.Event_SafeModeLock, safeLock);
            }

            mSafeLock = safeLock;

            // Trying to fire while locked shows a warning. CreateToast holds _ToastLock for one
            // second, so at most one toast starts per second.
            if(mSafeLock && !_ToastLock)
            {
                if(mIsLeftButtonFire || mIsRightButtonFire || mIsPadClick || mIsMouseClick)
                {
                    StartCoroutine(CreateToast());
                }
            }

            // Sent every frame: 1 when any flag is set and the lock is off, otherwise 0. Flags
            // that mStateMachine.Update changes afterwards go out on the next frame.
            Controller.SendFire((mIsLeftButtonFire || mIsRightButtonFire || mIsPadClick || mIsMouseClick) && !mSafeLock ? 1: 0, 0);
            mStateMachine.Update();
        }

        private IEnumerator CreateToast()
        {
            _ToastLock = true;
            Toast.MakeMessage(Languages.GetTextByKey("fpv_fire_safemode_toast"), ToastSheme.Warning);

            yield return new WaitForSeconds(1.0f);
            _ToastLock = false;
        }

        /// <summary>
        /// Lock events count up on true and down on false, clamped at zero. For example, true,
        /// true, false leaves 1, so the object stays hidden; one more false shows it. Deactivating
        /// the object runs OnDisable, which turns fire off.
        /// </summary>
        private void OnLockControl(params object[] args)
        {
            _Count += ((bool)args[0] == true) ? 1 : -1;
            _Count = Mathf.Max(0, _Count);
            gameObject.SetActive(_Count == 0);
        }

        /// <summary>
        /// On connect, the FireOn flag is resent to match whether this object is active. On
        /// disconnect, the pitch is zeroed so the safe lock releases.
        /// </summary>
        private void OnRobotConnect(params object[] args)
        {
            if((bool)args[0])
            {
                FireEnalbe = gameObject.activeSelf;
            }
            else
            {
                _GimbalPitch = 0;
            }
        }

        /// <summary>
        /// Ignored while force touch is in use. The hit box runs right and up from the button's
        /// position. For example, position (100,50) with a scaled size of 100x50 gives x 100..200
        /// and y 50..100, with the edges excluded. A press must land inside the box, but any
        /// release clears the flag.
        /// </summary>
        private void OnLeftButtonTouch(params object[] args)
        {
            if (Input.touchPressureSupported && IsForceTouchData.GetValue<bool>())
            {
                return;
            }

            bool touched = (bool)args[0];
            Vector2 touchPos = (Vector2)args[1];
            Vector2 buttonSize = LeftButton.sizeDelta * CanvasScale;
            Vector2 buttonPos = LeftButton.position;
            Vector2 buttonUpperRight = new Vector2(buttonPos.x + buttonSize.x, buttonPos.y + buttonSize.y);
            Vector2 buttonLowerLeft = new Vector2(buttonPos.x, buttonPos.y);

            if (touched)
            {
                if (touchPos.x < buttonUpperRight.x && touchPos.x > buttonLowerLeft.x && touchPos.y < buttonUpperRight.y && touchPos.y > buttonLowerLeft.y)
                {
                    mIsLeftButtonFire = true;
                    LeftButton.GetComponent<Image>().sprite = mFirePress;
                }
            }
            else
            {
                mIsLeftButtonFire = false;
                LeftButton.GetComponent<Image>().sprite = mFireNormal;
            }
        }

        /// <summary>
        /// Same as the left handler, except the box runs left and up from the button's position.
        /// For example, position (300,50) with a scaled size of 100x50 gives x 200..300.
        /// </summary>
        private void OnRightButtonTouch(params object[] args)
        {
            if (Input.touchPressureSupported && IsForceTouchData.GetValue<bool>())
            {
                return;
            }

            bool touched = (bool)args[0];
            Vector2 touchPos = (Vector2)args[1];
            Vector2 buttonSize = RightButton.sizeDelta * CanvasScale;
            Vector2 buttonPos = RightButton.position;
            Vector2 buttonUpperRight = new Vector2(buttonPos.x, buttonPos.y + buttonSize.y);
            Vector2 buttonLowerLeft = new Vector2(buttonPos.x - buttonSize.x, buttonPos.y);

            if (touched)
            {
                if (touchPos.x < buttonUpperRight.x && touchPos.x > buttonLowerLeft.x && touchPos.y < buttonUpperRight.y && touchPos.y > buttonLowerLeft.y)
                {
                    mIsRightButtonFire = true;
                    RightButton.GetComponent<Image>().sprite = mFirePress;
                }
            }
            else
            {
                mIsRightButtonFire = false;
                RightButton.GetComponent<Image>().sprite = mFireNormal;
            }

        }

        /// <summary>
        /// Registered for gamepad mouse-button events only while StateGamePad is active.
        /// </summary>
        public void OnFireMouseButton(params object[] args)
        {
            mIsMouseClick = (bool)args[0];
        }

        public void OnPadFireButton(params object[] args)
        {
            mIsPadClick = (bool)args[0];
        }

        /// <summary>
        /// When the FireDeviceList update reports false, the pad flag is cleared so a held pad
        /// button does not keep firing.
        /// </summary>
        private void OnGamePadConnect(params object[] args)
        {
            if(!(bool)args[0])
            {
                mIsPadClick = false;
            }
        }

        /// <summary>
        /// args[0] is unboxed as a float pitch; a boxed value of any other type throws.
        /// </summary>
        private void OnGimbalUpdate(params object[] args)
        {
            _GimbalPitch = (float)args[0];
        }

        #region StateMachine
        /// <summary>
        /// Has no overrides; State.None maps to it, and OnDestroy switches to it.
        /// </summary>
        private class StateNone : IState<S1_Fire>
        {
        }

        private class StateTouch : IState<S1_Fire>
        {
            /// <summary>
            /// Routes the joystick-area touch events to the fire buttons and follows water-gun
            /// connects. It then applies the current device list once, so the buttons match the gun
            /// state on entry.
            /// </summary>
            public override void Enter()
            {
                EventMachine.Register(ElementEventID.Event_RightJoystickTouch, Root.OnRightButtonTouch);
                EventMachine.Register(ElementEventID.Event_LeftJoystickTouch, Root.OnLeftButtonTouch);
                EventMachine.Register(CommonEventID.Event_RobotWaterGunConnect, OnWaterGunConnect);

                OnWaterGunConnect(Root.Controller.GetWorkingDeviceIDList().Contains(BRIRERELRobotDeviceType.WaterGun));
            }

            /// <summary>
            /// With force touch on, the right flag becomes true if any touch's pressure exceeds 7
            /// minus the sensitivity. For example, sensitivity 3 gives a threshold of 4, so a touch
            /// at pressure 4.5 fires. The loop stops at the first touch that qualifies. The
            /// zero-touch check is needed because the loop does not run and would otherwise leave
            /// the flag as it was.
            /// </summary>
            public override void Execute()
            {
                if (Input.touchPressureSupported && Root.IsForceTouchData.GetValue<bool>()) //是否开启3d touch
                {
                    foreach (Touch touch in Input.touches)
                    {
                        if (7f - Root.ForceTouchSensitivity < touch.pressure)
                        {
                            Root.mIsRightButtonFire = true;
                            break;
                        }
                        else
                        {
                            Root.mIsRightButtonFire = false;
                        }
                    }

                    if(Input.touches.Length == 0)
                    {
                        Root.mIsRightButtonFire = false;
                    }
                }
            }

            public override void Exit()
            {
                Root.mIsRightButtonFire = false;
                EventMachine.Unregister(ElementEventID.Event_RightJoystickTouch, Root.OnRightButtonTouch);
                EventMachine.Unregister(ElementEventID.Event_LeftJoystickTouch, Root.OnLeftButtonTouch);
                EventMachine.Unregister(CommonEventID.Event_RobotWaterGunConnect, OnWaterGunConnect);
            }

            /// <summary>
            /// Enter calls this directly with a bool, which params wraps into args[0].
            /// </summary>
            private void OnWaterGunConnect(params object[] args)
            {
                bool isConnect = (bool)args[0];
                if (isConnect)
                {
                    Root.ShowFireButton(true);
                }
                else
                {
                    Root.ShowFireButton(false);
                }
                Debuger.Log($"S1_Fire: OnWaterGunConnect: {isConnect}");
            }
        }

        private class StateJoystick : IState<S1_Fire>
        {
            /// <summary>
            /// The right flag mirrors Unity's "Fire" input button every frame.
            /// </summary>
            public override void Execute()
            {
                Root.mIsRightButtonFire = Input.GetButton("Fire");
            }

            public override void Exit()
            {
                Root.mIsRightButtonFire = false;
            }
        }

        private class StateKeyboardMouse : IState<S1_Fire>
        {
            private bool isInRoboticArmControlMode = false;
            /// <summary>
            /// Hides the on-screen buttons; Exit shows them again.
            /// </summary>
            public override void Enter()
            {
                Root.ShowFireButton(false);
                EventMachine.Register(CommonEventID.Event_RoboticArmControlMode, OnRoboticArmControlMode);
            }

            /// <summary>
            /// While robotic-arm mode is on, the flag is not updated and keeps its last value.
            /// Otherwise the left mouse button fires only when there are no touches and the cursor
            /// is hidden.
            /// </summary>
            public override void Execute()
            {
                if (isInRoboticArmControlMode)
                {
                    return;
                }
                Root.mIsRightButtonFire = Input.GetMouseButton(0) && Input.touchCount == 0 && !Cursor.visible;
            }

            public override void Exit()
            {
                Root.mIsRightButtonFire = false;
                Root.ShowFireButton(true);
                EventMachine.Unregister(CommonEventID.Event_RoboticArmControlMode, OnRoboticArmControlMode);
            }

            private void OnRoboticArmControlMode(params object[] args)
            {
                bool on = (bool)args[0];
                isInRoboticArmControlMode = on;
            }
        }

        private class StateGamePad : IState<S1_Fire>
        {
            /// <summary>
            /// Hides the on-screen buttons and routes gamepad fire and gamepad mouse-button events
            /// to Root's handlers, which set the pad and mouse flags.
            /// </summary>
            public override void Enter()
            {
                Root.ShowFireButton(false);
                EventMachine.Register(CommonEventID.Event_GamePadMouseLeftButton, Root.OnFireMouseButton);
                EventMachine.Register(CommonEventID.Event_GamePadFire, Root.OnPadFireButton);
            }

            /// <summary>
            /// Clears the right flag and the pad and mouse flags set by this state.
            /// </summary>
            public override void Exit()
            {
                Root.ShowFireButton(true);
                Root.mIsRightButtonFire = false;
                Root.mIsPadClick = false;
                Root.mIsMouseClick = false;
                EventMachine.Unregister(CommonEventID.Event_GamePadMouseLeftButton, Root.OnFireMouseButton);
                EventMachine.Unregister(CommonEventID.Event_GamePadFire, Root.OnPadFireButton);
            }
        }

        /// <summary>
        /// Battle reads the multi-player gun configuration. Lab reads the single-player one and
        /// forces the type 0 sprites in Awake.
        /// </summary>
        public enum Mode
        {
            SinglePlayer,
            Battle,
            Lab
        }

        /// <summary>
        /// The order of the members must match the int stored in the controller setting, since
        /// SetControllerType casts that int straight to State.
        /// </summary>
        private enum State
        {
            Touch,
            Joystick,
            KeyboardMouse,
            GamePad,
            None
        }
        #endregion
    }
}
