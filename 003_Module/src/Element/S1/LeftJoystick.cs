/*
 * Turns one on-screen left stick into a movement vector for four controller types: touch drag,
 * hardware joystick axes, WASD keys, and a game pad mode that only hides the visuals. Awake builds
 * a state machine keyed by the "Control/Controller" setting and re-selects the state whenever that
 * setting changes. Update runs the current state each frame. Every state writes the shared rocker
 * and stick positions, and Delta turns their difference into a vector no longer than one. Pointer
 * events are forwarded through delegates that only the touch state subscribes to, and each event
 * is then broadcast.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Base.TOOL;
using COMMON;
using Base.CONTROL;
using BRIREREL;
using BRIREREL.Foundations;

namespace Element.S1
{
    //左手摇杆
    public class LeftJoystick : MonoBehaviour,
        IPointerDownHandler, IEventSystemHandler, IPointerUpHandler
    {
        RectTransform mHandleRocker;       //摇杆控制点
        RectTransform mStick;       //控制方向指示点
        RectTransform mArrow;       //方向箭头控制点

        Image mRockImage;
        Image mStickImage;
        Image mArrowImage;

        /// <summary>
        /// These are screen-space positions; Delta reports the stick's offset from the rocker, not
        /// either absolute value.
        /// </summary>
        Vector2 mCurrRockerPos;   //当前摇杆位置
        Vector2 mCurrStickPos;    //当前杆控制点位置
        /// <summary>
        /// Captured in Start from the rocker's first position; every reset and every non-touch
        /// state returns the positions to it.
        /// </summary>
        Vector2 mDefaultPos;  //起始位置

        /// <summary>
        /// Multicast callback run on disable and on regaining focus; the touch state adds its Reset
        /// here while it is active.
        /// </summary>
        Action ResetCallback;

        DelegatePointerDown mPointerDownListener;
        DelegatePointerUp mPointerUpListener;

        IDataNode mControllerType;
        IDataNode mMoveLRSensitivity;
        IDataNode mMoveFBSensitivity;

		/// <summary>
		/// Maximum stick travel in screen units; Start rescales it by the UI root's scale, and
		/// Delta divides by it so full travel reads as 1.
		/// </summary>
		private float mOffset = 57f;

        void Awake()
        {
            // The child transforms are looked up before InitilizeState because the states read
            // these fields.
            mHandleRocker = transform.Find("HandleRocker").GetComponent<RectTransform>();
            mStick = transform.Find("Stick").GetComponent<RectTransform>();
            mArrow = transform.Find("Arrow").GetComponent<RectTransform>();
			mRockImage = mHandleRocker.gameObject.GetComponent<Image>();
			mStickImage = mStick.gameObject.GetComponent<Image>();
			mArrowImage = mArrow.Find ("Image").GetComponent<Image> ();

            InitilizeState();

            // Later changes to the controller setting switch state through SetControllerType;
            // OnDestroy removes this listener again.
            ControllerTpye.StartListener(SetControllerType);
            SetControllerType (ControllerTpye.GetValue<int>());
        }

        void OnDestroy()
        {
            ControllerTpye.StopListener(SetControllerType);
        }

		void Start()
		{
			// On screens wider than 16:9 the UI root's vertical scale is used, otherwise its
			// horizontal one; e.g. a root scale of 0.5 gives a travel of 28.5.
			if ((float)Screen.width / Screen.height > 16 / 9.0f) {
				mOffset = GameObject.Find ("UIViewRoot").GetComponent<RectTransform> ().localScale.y * 57f;
			} else {
				mOffset = GameObject.Find ("UIViewRoot").GetComponent<RectTransform> ().localScale.x * 57f;
			}
			// The rocker's starting position becomes the rest point, and both tracked positions
			// start there so Delta begins at zero.
			mDefaultPos = mHandleRocker.position;
			mCurrRockerPos = mDefaultPos;
			mCurrStickPos = mDefaultPos;
		}

        void OnDisable()
        {
            // Clearing the cached delta and the positions means re-enabling starts at rest;
            // ResetCallback then lets the touch state drop its held finger.
            mDelta = Vector2.zero;
            mCurrRockerPos = mDefaultPos;
            mCurrStickPos = mDefaultPos;

            if (ResetCallback != null)
            {
                ResetCallback();
            }
        }

        void OnApplicationFocus(bool focus)
        {
            // Only regaining focus triggers the reset, so a press from before focus was lost does
            // not stay held.
            if (focus)
            {
                if(ResetCallback != null)
                    ResetCallback();
            }
        }

        #region IPointerDownHandler implementation

        /// <summary>
        /// Forwards the press to whichever state subscribed, then broadcasts
        /// Event_LeftJoystickTouch with true and the press position.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (mPointerDownListener != null)
            {
                mPointerDownListener(eventData);
            }
            EventMachine.SendEvent(ElementEventID.Event_LeftJoystickTouch, true, eventData.position);
        }

        #endregion

        #region IPointerUpHandler implementation

        public void OnPointerUp(PointerEventData eventData)
        {
            if (mPointerUpListener != null)
            {
                mPointerUpListener(eventData);
            }
            // The release is broadcast even when the touch state ignored it as coming from a
            // different pointer.
            EventMachine.SendEvent(ElementEventID.Event_LeftJoystickTouch, false, eventData.position);
        }

        #endregion

        void Update()
        {
            m_StateMachine.Update();
        }
            
        IDataNode ControllerTpye
        {
            get
            {
                // The setting node is fetched on first use and cached for the component's
                // lifetime.
                if (mControllerType == null)
                {
                    mControllerType = SettingManager.GetSettingData("Control", "Controller");
                }
                return mControllerType;
            }
        }

        float MoveLRSensitivity
        {
            get
            {
                if (mMoveLRSensitivity == null)
                {
                    // The key ends with the controller type read on first access, e.g. type 0
                    // reads MoveLRSensitivity0; the node stays cached until ResetSetting clears
                    // it.
                    mMoveLRSensitivity = SettingManager.GetSettingData("Control", $"MoveLRSensitivity{ControllerTpye.GetValue<int>()}");
                }
                
                // The int setting is returned as a float; the touch state multiplies it by 0.01,
                // so a value of 100 maps finger movement one to one.
                return mMoveLRSensitivity.GetValue<int>();
            }
        }

        float MoveFBSensitivity
        {
            get
            {
                if (mMoveFBSensitivity == null)
                {
                    mMoveFBSensitivity = SettingManager.GetSettingData("Control", $"MoveFBSensitivity{ControllerTpye.GetValue<int>()}");
                }

                return mMoveFBSensitivity.GetValue<int>();
            }
        }

        private bool mIsTouch = false;

        public bool IsTouch
        {
            get
            {
                // Touch and game pad modes report the flag set by the touch state and the keyboard
                // state, while joystick and keyboard modes poll input directly; unknown values
                // report false.
                switch ((State)ControllerTpye.GetValue<int>())
                {
                case State.Touch:
                    return mIsTouch;
                case State.Joystick:
                    return Input.GetAxis ("Vertical") != 0f || Input.GetAxis ("Horizontal") != 0f;
                case State.KeyboardMouse:
                    return Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D);
                case State.GamePad:
                    return mIsTouch;
                default:
                    return false;
                }
            }
        }

        Vector2 mDelta;

        public Vector2 Delta
        {
            get
            {
                // Example: rocker at (100,100), stick at (200,100), travel 57: the distance of 100
                // is clamped to 57, so mDelta is (57,0) and the result is (1,0); a stick at
                // (128.5,100) gives (0.5,0).
                mDelta = (mCurrStickPos - mCurrRockerPos).normalized * Mathf.Min(Vector2.Distance(mCurrRockerPos, mCurrStickPos), mOffset);
                return mDelta / mOffset;
            }
        }

        /// <summary>
        /// Clearing the cached sensitivity nodes makes the next read rebuild their keys from the
        /// current controller type.
        /// </summary>
        void ResetSetting()
        {
            mMoveLRSensitivity = null;
            mMoveFBSensitivity = null;
        }

        void SetControllerType(object value)
        {
            // Setting values arrive boxed as object and must hold an int that matches a State
            // member.
            State s = (State)(int)value;
            m_StateMachine.ChangeState(s);
        }

        #region state

        StateMachine<LeftJoystick> m_StateMachine;

        void InitilizeState()
        {
            // Each controller type maps to one state object, and the starting state comes from the
            // stored setting.
            m_StateMachine = new StateMachine<LeftJoystick>(this);
            m_StateMachine.Add(State.Touch, new StateTouch());
            m_StateMachine.Add(State.Joystick, new StateJoystick());
            m_StateMachine.Add(State.KeyboardMouse, new StateKeyboardMouse());
            m_StateMachine.Add(State.GamePad, new StateGamePad());
            m_StateMachine.SetCurrentState((State)ControllerTpye.GetValue<int>());
        }

        /// <summary>
        /// Member order matters because the integer controller setting is cast straight to this
        /// enum: 0 is touch and 3 is game pad.
        /// </summary>
        enum State
        {
            Touch,
            Joystick,
            KeyboardMouse,
            GamePad,
        }

        /// <summary>
        /// Drags the stick from the rest point using the movement of the one finger that pressed
        /// it, and draws the rocker, stick and arrow from the shared positions.
        /// </summary>
        class StateTouch : State<LeftJoystick>
        {
            LeftJoystick _Root;

            Vector2 _OldTouchPos;
            Vector2 _CurrTouchPos;

            Color _ArrowCol = Color.white;

            public override void Enter(LeftJoystick root)
            {
                _Root = root;

                root.mPointerDownListener += OnPointerDown;
                root.mPointerUpListener += OnPointerUp;
                root.ResetCallback += Reset;
            }

            /// <summary>
            /// Holds the pointer ID of the press being followed; -2 means no finger is held.
            /// </summary>
            int _PointID = -2;

            public override void Execute(LeftJoystick root)
            {
                // Visuals are drawn from mDelta, the value last computed by the Delta getter,
                // before this frame's input moves the stick.
                root.mHandleRocker.position = root.mCurrRockerPos;
				root.mStick.position = root.mCurrRockerPos + root.mDelta;
                root.mArrow.position = root.mCurrRockerPos;
                root.mArrow.up = root.mDelta.normalized;

                // Arrow opacity grows with the stick offset: an offset of 25 units gives alpha
                // 0.5, and 50 units or more is fully opaque.
                _ArrowCol.a = root.mDelta.magnitude * 0.02f;
                root.mArrowImage.color = _ArrowCol;

                if (root.IsTouch)
                {
                    // Finger motion since the last frame is added to the stick, scaled by
                    // sensitivity; with sensitivity 50, a 10-unit move shifts the stick by 5
                    // units.
                    _CurrTouchPos = GetTouchPosition();
                    Vector2 delta = _CurrTouchPos - _OldTouchPos;
                    _OldTouchPos = _CurrTouchPos;

                    root.mCurrStickPos.x += delta.x * root.MoveLRSensitivity * 0.01f;
                    root.mCurrStickPos.y += delta.y * root.MoveFBSensitivity * 0.01f;
                }
                else
                {
                    // When IsTouch is false the followed finger is forgotten, so the next press is
                    // accepted.
                    _PointID = -2;
                }
            }

            public override void Exit(LeftJoystick root)
            {
                root.mPointerDownListener -= OnPointerDown;
                root.mPointerUpListener -= OnPointerUp;
                root.ResetCallback -= Reset;
            }

            /// <summary>
            /// Subscribed to ResetCallback: returns to rest, dims both images to half opacity at
            /// once and clears the touch flag.
            /// </summary>
            void Reset()
            {
                _PointID = -2;
                _Root.mCurrRockerPos = _Root.mDefaultPos;
                _Root.mCurrStickPos = _Root.mDefaultPos;

                _Root.mRockImage.CrossFadeAlpha(0.5f, 0, false);
				_Root.mStickImage.CrossFadeAlpha(0.5f, 0, false);

                _Root.mIsTouch = false;
            }

            void OnLock(bool value)
            {
                _PointID = -2;
                _Root.mCurrRockerPos = _Root.mDefaultPos;
                _Root.mCurrStickPos = _Root.mDefaultPos;

                _Root.mRockImage.CrossFadeAlpha(0.5f, 0, false);
                _Root.mStickImage.CrossFadeAlpha(0.5f, 0, false);
                _Root.mIsTouch = false;
            }

            /// <summary>
            /// A second press is ignored while a finger is held. Otherwise the pointer ID is
            /// remembered, the stick snaps to rest, the images become fully opaque and the finger
            /// position is recorded as the base for later motion.
            /// </summary>
            void OnPointerDown(PointerEventData eventData)
            {
                Debuger.Log("Touch!!!!!");
                if (_PointID != -2)
                {
                    return;
                }

                _PointID = eventData.pointerId;
                _Root.mCurrRockerPos = _Root.mDefaultPos;
                _Root.mCurrStickPos = _Root.mCurrRockerPos;
                _Root.mRockImage.CrossFadeAlpha(1, 0, false);
                _Root.mStickImage.CrossFadeAlpha(1 , 0, false);
                _Root.mIsTouch = true;

                _OldTouchPos = GetTouchPosition();
            }

            void OnPointerUp(PointerEventData eventData)
            {
                // Only the release of the followed pointer ends the drag.
                if (_PointID != eventData.pointerId)
                {
                    return;
                }

                _PointID = -2;
                _Root.mCurrRockerPos = _Root.mDefaultPos;
                _Root.mCurrStickPos = _Root.mDefaultPos;
				_Root.mRockImage.CrossFadeAlpha(0.5f, 0, false);
				_Root.mStickImage.CrossFadeAlpha(0.5f, 0, false);
                _Root.mIsTouch = false;
            }

            Vector2 GetTouchPosition()
            {
                // Searches the current touches for the followed finger; if none matches,
                // Vector2.zero is returned.
                for (int i = 0; i < Input.touches.Length; i++)
                {
                    if (Input.touches[i].fingerId == _PointID)
                    {
                        return Input.touches[i].position;
                    }
                }
                return Vector2.zero;
            }
        }

        /// <summary>
        /// Maps the hardware axes, each from -1 to 1, onto stick travel; full deflection gives a
        /// Delta of length 1, and a full diagonal is also clamped to length 1.
        /// </summary>
        class StateJoystick : State<LeftJoystick>
        {
            public override void Execute(LeftJoystick root)
            {
                Vector2 currStickPos = root.mDefaultPos;    // 不移动，归位

                // With no joystick connected, the stick is left where it was.
                if (Input.GetJoystickNames().Length == 0)
                {
                    return;
                }

                currStickPos.y += Input.GetAxis("Vertical") * root.mOffset;
                currStickPos.x += Input.GetAxis("Horizontal") * root.mOffset;

                root.mCurrStickPos = currStickPos;
                root.mCurrRockerPos = root.mDefaultPos;
            }
        }

        /// <summary>
        /// Moves the stick by fixed steps from WASD, half travel normally and full travel while
        /// left Shift is held, and hides the on-screen visuals while active.
        /// </summary>
        class StateKeyboardMouse : State<LeftJoystick>
        {
			private bool _IsShift = false;
			private bool isInRoboticArmControlMode = false;

			public override void Enter(LeftJoystick root)
			{
				root.mHandleRocker.gameObject.SetActive (false);
				root.mStick.gameObject.SetActive (false);
				root.mArrow.gameObject.SetActive (false);

				EventMachine.Register (CommonEventID.Event_RoboticArmControlMode, OnRoboticArmControlMode);
			}

			public override void Execute(LeftJoystick root)
			{
				// While the robotic arm control mode event reports true, this state stops updating
				// the stick and leaves it at its last position.
				if (isInRoboticArmControlMode) {
					return;
				}

				if (Input.GetKeyDown(KeyCode.LeftShift))
				{
					_IsShift = true;
				}
				if (Input.GetKeyUp(KeyCode.LeftShift))
				{
					_IsShift = false;
				}

				Vector2 currStickPos = root.mDefaultPos;

				// Example: W alone gives Delta (0,0.5) and W with Shift gives (0,1); W+D with
				// Shift offsets both axes by full travel, which Delta clamps to length 1; W and S
				// together cancel out.
				float l = root.mOffset * (_IsShift ? 1 : 0.5f);
				float h = l;

				if (Input.GetKey(KeyCode.W))
				{
					currStickPos.y += h;
				}
				if (Input.GetKey(KeyCode.S))
				{
					currStickPos.y -= h;
				}
				if (Input.GetKey(KeyCode.A))
				{
					currStickPos.x -= l;
				}
				if (Input.GetKey(KeyCode.D))
				{
					currStickPos.x += l;
				}

				root.mCurrStickPos = currStickPos;
				root.mCurrRockerPos = root.mDefaultPos;

				// This compares against the default position, so it is true only while a key
				// moves the stick away from it.
				root.mIsTouch = currStickPos.y != root.mDefaultPos.y || currStickPos.x != root.mDefaultPos.x;
			}

			public override void Exit(LeftJoystick root)
			{
				root.mHandleRocker.gameObject.SetActive (true);
				root.mStick.gameObject.SetActive (true);
				root.mArrow.gameObject.SetActive (true);

				EventMachine.Unregister (CommonEventID.Event_RoboticArmControlMode, OnRoboticArmControlMode);
			}

			void OnRoboticArmControlMode(params object[] args)
			{
				// The event's first argument must be a bool.
				bool isRoboticArmControlMode = (bool)args [0];
				this.isInRoboticArmControlMode = isRoboticArmControlMode;
			}
        }

        /// <summary>
        /// Only hides the stick visuals and moves neither tracked position; in this mode IsTouch
        /// reads mIsTouch.
        /// </summary>
        class StateGamePad : State<LeftJoystick>
        {
            public override void Enter(LeftJoystick root)
            {
                root.mHandleRocker.gameObject.SetActive(false);
                root.mStick.gameObject.SetActive(false);
                root.mArrow.gameObject.SetActive(false);
            }

            public override void Exit(LeftJoystick root)
            {
                root.mHandleRocker.gameObject.SetActive(true);
                root.mStick.gameObject.SetActive(true);
                root.mArrow.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Multicast delegate types that the touch state adds to on entering and removes from on
        /// exiting.
        /// </summary>
        delegate void DelegatePointerDown(PointerEventData eventData);
        delegate void DelegatePointerUp(PointerEventData eventData);

        #endregion
    }
}
