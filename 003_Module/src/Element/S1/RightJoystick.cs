/*
 * A right-side screen control that turns touch drags, device gyroscope rotation, a physical
 * joystick's right axes, or mouse and arrow keys into a per-frame look delta, chosen by the
 * "Controller" setting. Setting nodes come from SettingManager, fetched on first read and cached.
 * Start records the rest position, clears the cached settings and builds a state machine keyed by
 * State; Update then runs the current state, which writes mDelta, mGyroOffset and the stick
 * visuals. Pointer events reach the current state through two delegates that StateTouch subscribes
 * on Enter and removes on Exit. Callers read Delta and IsTouch.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Base.TOOL;
using COMMON;
using UnityEngine.UI;

namespace Element.S1
{
	/// <summary>
	/// 虚拟摇杆：
	/// 手柄
	/// 实体摇杆
	/// 键盘鼠标
	/// </summary>
	public class RightJoystick : MonoBehaviour
		, IPointerDownHandler, IPointerUpHandler
	{
		/// <summary>
		/// Pointer handlers that the active state attaches to; OnPointerDown and OnPointerUp
		/// forward each event to them.
		/// </summary>
		private delegate void DelegatePointerDown(PointerEventData eventData);
		private delegate void DelegatePointerUp(PointerEventData eventData);
		/// <summary>
		/// Values match the integer stored in the "Controller" setting, so their order must follow
		/// that setting's numbering.
		/// </summary>
		enum State
		{
			Touch,// 触摸
			Joystick,//实体摇杆
			KeyboardMouse,//键盘鼠标
			GamePad,//手柄
		}
		#region 引用
		RectTransform mFireTran;
		RectTransform FireTran
		{
			get
			{
				if (mFireTran == null)
				{
					mFireTran = transform.Find("Fire").GetComponent<RectTransform>();
				}
				return mFireTran;
			}
		}
		RectTransform mStickTran;
		RectTransform StickTran
		{
			get
			{
				if (mStickTran == null)
				{
					mStickTran = transform.Find("Stick").GetComponent<RectTransform>();
				}
				return mStickTran;
			}
		}
		RectTransform mArrowTran;
		RectTransform ArrowTran
		{
			get
			{
				if (mArrowTran == null)
				{
					mArrowTran = transform.Find("Stick/arrow").GetComponent<RectTransform>();
				}
				return mArrowTran;
			}
		}
		RectTransform mFireLockTran;
		RectTransform FireLockTran
		{
			get
			{
				if (mFireLockTran == null)
				{
					mFireLockTran = transform.Find("Fire/image").GetComponent<RectTransform>();
				}
				return mFireLockTran;
			}
		}
		Image mBulletImage;
		Image BulletImage
		{
			get
			{
				if (mBulletImage == null)
				{
					mBulletImage = transform.Find("Fire/Bullet").GetComponent<Image>();
				}
				return mBulletImage;
			}
		}
		Image mTemperatureImage;
		Image TemperatureImage
		{
			get
			{
				if (mTemperatureImage == null)
				{
					mTemperatureImage = transform.Find("Fire/temperature").GetComponent<Image>();
				}
				return mTemperatureImage;
			}
		}
		Image mOverheatingImage;
		Image OverheatingImage
		{
			get
			{
				if (mOverheatingImage == null)
				{
					mOverheatingImage = transform.Find("overheating").GetComponent<Image>();
				}
				return mOverheatingImage;
			}
		}
		/// <summary>
		/// The Fire element's screen position at Start, where the stick snaps back when no pointer
		/// is held.
		/// </summary>
		Vector2 mDefaultPos;
		Vector2 mCurrPointerPos;
		Vector2 mLastPointerPos;
		Vector2 mCurrStick;
		Vector2 mDelta;
		/// <summary>
		/// Look offset from the gyroscope, added to the touch delta in Delta; StateTouch recomputes
		/// it every frame.
		/// </summary>
		Vector3 mGyroOffset = Vector3.zero;
		DelegatePointerDown mPointerDownListener;
		DelegatePointerUp mPointerUpListener;
		#endregion
		#region 数据
		//控制器类型
		IDataNode mControllerType;
		//陀螺仪开启
		IDataNode mIsGyro;
		//陀螺仪灵敏度
		IDataNode mGyroSensitivity;
		//手柄震动开启
		IDataNode mIsHandbeldVibrate;
		//上下灵敏度
		IDataNode mGimbalPitchSensitivity;
		//左右灵敏度
		IDataNode mGimbalYawSensitivity;
		#endregion
		//手指按下状态
		bool mIsTouch;
		//解锁状态
		bool mLock;
		// 状态机
		StateMachine<RightJoystick> m_StateMachine;
		#region 初始化配置
		void Start()
		{
			// Start must run before Update, because Update calls into m_StateMachine, which
			// InitilizeState creates here.
			mDefaultPos = FireTran.position;
			mCurrStick = mDefaultPos;
			mCurrPointerPos = mDefaultPos;
			ResetSetting();
			InitilizeState();
		}
		void Update()
		{
			m_StateMachine.Update();
		}
		/// <summary>
		/// 初始化
		/// </summary>
		void ResetSetting()
		{

			// Detach the change listener from the old node first, so it doesn't fire twice after
			// the node is fetched again.
			if (mIsGyro != null)
			{
				mIsGyro.StopListener(IsGyroListener);
			}
			mIsGyro = null;
			// Reading IsGyro fetches the node again into mIsGyro, so the listener on the next line
			// attaches to that new node.
			Input.gyro.enabled = IsGyro;
			mIsGyro.StartListener(IsGyroListener);

			// Nulling these makes the next read fetch fresh nodes; the controller type node is
			// kept.
			mGyroSensitivity = null;
			mIsHandbeldVibrate = null;
			mGimbalPitchSensitivity = null;
			mGimbalYawSensitivity = null;
		}
		IDataNode ControllerTpye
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
		bool IsGyro
		{
			get
			{
				if (mIsGyro == null)
				{
					mIsGyro = SettingManager.GetSettingData("Control", "Gyro");
				}
				return mIsGyro.GetValue<bool>();
			}
		}

		private void IsGyroListener(object value)
		{
			Input.gyro.enabled = (bool)value;

		}

		int GyroSensitivity
		{
			get
			{
				if (mGyroSensitivity == null)
				{
					mGyroSensitivity = SettingManager.GetSettingData("Control", "GyroSensitivity");
				}
				return mGyroSensitivity.GetValue<int>();
			}
		}
		bool IsHandbeldVibrate
		{
			get
			{
				if (mIsHandbeldVibrate == null)
				{
					mIsHandbeldVibrate = SettingManager.GetSettingData("Control", "HandheldVibrate");
				}
				return mIsHandbeldVibrate.GetValue<bool>();
			}
		}
		int GimbalPitchSensitivity
		{
			get
			{
				if (mGimbalPitchSensitivity == null)
				{
					// The key is suffixed with the controller type, so each controller has its own
					// value, e.g. type 2 reads "GimbalPitchSensitivity2".
					mGimbalPitchSensitivity = SettingManager.GetSettingData("Control", "GimbalPitchSensitivity" + ControllerTpye.GetValue<int>());
				}
				return mGimbalPitchSensitivity.GetValue<int>();
			}
		}
		int GimbalYawSensitivity
		{
			get
			{
				if (mGimbalYawSensitivity == null)
				{
					mGimbalYawSensitivity = SettingManager.GetSettingData("Control", "GimbalYawSensitivity" + ControllerTpye.GetValue<int>());
				}
				return mGimbalYawSensitivity.GetValue<int>();
			}
		}
		#endregion

		#region 相关属性
		/// <summary>
		/// With the gyro on this is always true; Touch and GamePad report the held-finger flag;
		/// KeyboardMouse reports whether mDelta is nonzero; Joystick is always true.
		/// </summary>
		public bool IsTouch
		{
			get
			{
				if (IsGyro)
				{
					return true;
				}
				State state = (State)ControllerTpye.GetValue<int>();
				if (state == State.Touch || state == State.GamePad)
				{
					return mIsTouch;
				}
				else if (state == State.KeyboardMouse)
				{
					// mDelta is zeroed in each Execute and filled only when Delta is read, so this
					// is true only after Delta was read with nonzero input since the last Update.
					return mDelta.y != 0 ? true : mDelta.x != 0;
				}
				return true;
			}
		}

		public bool Lock
		{
			get
			{
				return mLock;
			}
			set
			{
				mLock = value;
				// Turning off raycasts on the root Image stops it receiving new pointer events
				// while locked.
				this.GetComponent<Image>().raycastTarget = !value;
			}
		}

		public Vector2 Delta
		{
			get
			{
				if (mLock)
				{
					return Vector2.zero;
				}
				Vector2 delta;
				State state = (State)ControllerTpye.GetValue<int>();
				if (state == State.Touch || state == State.GamePad)
				{
					// Sensitivity is a percentage: mDelta.x 10 at yaw sensitivity 50 gives 10 * 50
					// * 0.01 = 5, plus the gyro offset.
					delta.x = mDelta.x * GimbalYawSensitivity * 0.01f + mGyroOffset.x;
					delta.y = mDelta.y * GimbalPitchSensitivity * 0.01f + mGyroOffset.y;
					return delta;
				}
				else if (state == State.Joystick)
				{
					// With no joystick connected this falls through and returns zero.
					if (Input.GetJoystickNames().Length != 0)
					{
						mDelta.x = Input.GetAxis("Horizontal_R") * GimbalYawSensitivity * 0.01f;
						mDelta.y = -Input.GetAxis("Vertical_R") * GimbalPitchSensitivity * 0.01f;
						delta.x = mDelta.x;
						delta.y = mDelta.y;
						return delta;
					}
				}
				else if (state == State.KeyboardMouse)
				{
					mDelta.x = Input.GetAxis("Mouse X") * GimbalYawSensitivity * 0.01f;
					mDelta.y = Input.GetAxis("Mouse Y") * GimbalPitchSensitivity * 0.01f;

					// Each held arrow key adds a fixed step: at sensitivity 100 that is 0.6 * 100
					// * 0.01 = 0.6 per read.
					float axixX = 0.6f * GimbalYawSensitivity * 0.01f;
					float axixY = 0.6f * GimbalPitchSensitivity * 0.01f;

					//↑↓←→
					if (Input.GetKey(KeyCode.UpArrow))
					{
						mDelta.y += axixY;
					}
					if (Input.GetKey(KeyCode.DownArrow))
					{
						mDelta.y -= axixY;
					}
					if (Input.GetKey(KeyCode.LeftArrow))
					{
						mDelta.x -= axixX;
					}
					if (Input.GetKey(KeyCode.RightArrow))
					{
						mDelta.x += axixX;
					}

					delta.x = mDelta.x;
					delta.y = mDelta.y;
					// A visible cursor discards all mouse and key look input.
					if (Cursor.visible)
					{
						delta = Vector2.zero;
					}
					return delta;
				}
				return Vector2.zero;
			}
		}
		#endregion

		#region OnPointerDown and OnPointerUp
		void OnDestroy()
		{
			// Turn the gyroscope off when the search finds no RightJoystick instance.
			if (GameObject.FindObjectsOfType<RightJoystick>().Length == 0)
			{
				Input.gyro.enabled = false;
			}
		}
		void OnDisable()
		{
			// Clears the look delta and touch flag, so re-enabling doesn't resume an old drag.
			mDelta = Vector2.zero;
			mIsTouch = false;
		}
		public void OnPointerDown(PointerEventData eventData)
		{
			if (mPointerUpListener != null)
			{
				mPointerDownListener(eventData);
			}
			mIsTouch = true;
			EventMachine.SendEvent(ElementEventID.Event_RightJoystickTouch, mIsTouch, eventData.position);
		}
		public void OnPointerUp(PointerEventData eventData)
		{
			if (mPointerUpListener != null)
			{
				mPointerUpListener(eventData);
			}
			mIsTouch = false;
			EventMachine.SendEvent(ElementEventID.Event_RightJoystickTouch, mIsTouch, eventData.position);
		}

		#endregion

		#region 状态事件机

		void SetControllerType(object value)
		{
			State state = (State)((int)value);
			m_StateMachine.ChangeState(state);
		}

		void InitilizeState()
		{
			m_StateMachine = new StateMachine<RightJoystick>(this);
			m_StateMachine.Add(State.Touch, new StateTouch());
			m_StateMachine.Add(State.Joystick, new StateJoystick());
			m_StateMachine.Add(State.KeyboardMouse, new StateKeyboardMouse());
			// GamePad shares the touch behaviour by mapping to its own StateTouch instance.
			m_StateMachine.Add(State.GamePad, new StateTouch());
			m_StateMachine.SetCurrentState((State)ControllerTpye.GetValue<int>());
		}

		class StateTouch : State<RightJoystick>
		{
			private RightJoystick _root;
			/// <summary>
			/// -2 marks no tracked pointer; the checks use &lt; -1 or == -2 so that an id of -1
			/// still counts as tracked.
			/// </summary>
			int mTouchId = -2;
			Vector2 mOldTouchPos;
			Vector2 mCurrTouchPos;
			public override void Enter(RightJoystick root)
			{
				_root = root;
				root.mPointerDownListener += OnPointerDown;
				root.mPointerUpListener += OnPointerUp;
			}

			public override void Execute(RightJoystick root)
			{
				// Zeroed each frame so that a frame with no drag reports no movement.
				root.mDelta = Vector2.zero;
				if (!root.IsTouch || mTouchId < -1)
				{
					root.StickTran.position = root.mDefaultPos;
					root.ArrowTran.localScale = Vector3.one;
				}
				if (root.IsGyro)
				{
					float sensitivity = root.GyroSensitivity * 0.1f;
					Vector3 gyroV = Input.gyro.rotationRateUnbiased;
					// Truncates the rotation rate to two decimals: 1.237 becomes (int)123.7 = 123,
					// then 1.23, which drops small jitter.
					gyroV.x = (int)(gyroV.x * 100) * 0.01f;
					gyroV.y = (int)(gyroV.y * 100) * 0.01f;
					// GyroSensitivity is scaled by 0.1, so a setting of 10 gives 1.0; the rate is
					// multiplied by the frame time, giving rotation for this frame.
					root.mGyroOffset.x = -(gyroV.y * 1.4f) * sensitivity * Time.deltaTime;
					root.mGyroOffset.y = (gyroV.x) * sensitivity * Time.deltaTime;

				}
				else
				{
					root.mGyroOffset = Vector3.zero;
				}
				if (root.IsTouch)
				{
					// With no tracked pointer the position is held, so the delta on the next line
					// comes out zero.
					mCurrTouchPos = mTouchId == -2 ? mCurrTouchPos : GetTouchPosition();
					Vector2 delta = mCurrTouchPos - mOldTouchPos;
					mOldTouchPos = mCurrTouchPos;
					root.mCurrPointerPos += delta;
					Vector2 mDirect = (root.mCurrPointerPos - root.mCurrStick);
					root.ArrowTran.right = -mDirect.normalized;
					// The arrow's length follows the drag distance and its width is half that,
					// capped at 50: a distance of 80 gives 40, a distance of 200 gives 50.
					root.ArrowTran.localScale = new Vector3(mDirect.magnitude, Mathf.Min(mDirect.magnitude * 0.5f, 50), 1);

					// Pixel movement becomes look units: a drag of 33 pixels gives 33 / 33 * 1.5 =
					// 1.5.
					root.mDelta = delta / 33 * 1.5f;
				}
			}

			public override void Exit(RightJoystick root)
			{
				root.mPointerDownListener -= OnPointerDown;
				root.mPointerUpListener -= OnPointerUp;
			}

			private void OnPointerDown(PointerEventData eventData)
			{
				_root.mCurrPointerPos = eventData.position;
				_root.mCurrStick = _root.mCurrPointerPos;
				mTouchId = eventData.pointerId;
				_root.StickTran.position = _root.mCurrStick;
				// Sets the baseline for the first frame's delta, so the first drag frame measures
				// only movement since the press.
				mOldTouchPos = GetTouchPosition();
			}
			private void OnPointerUp(PointerEventData eventData)
			{
				mTouchId = -2;
			}

			/// <summary>
			/// 获取坐标
			/// </summary>
			/// <returns></returns>
			private Vector2 GetTouchPosition()
			{
				foreach (var touch in Input.touches)
				{
					if (touch.fingerId == mTouchId)
					{
						return touch.position;
					}
				}
				// Returns zero when no current touch has the tracked id, for example when the
				// pointer is the mouse.
				return Vector2.zero;
			}
		}
		class StateJoystick : State<RightJoystick>
		{
			public override void Execute(RightJoystick root)
			{
				root.mDelta = Vector2.zero;
			}

		}
		class StateKeyboardMouse : State<RightJoystick>
		{
			public override void Enter(RightJoystick root)
			{
				// In keyboard and mouse mode the on-screen fire button and stick are hidden; Exit
				// shows them again.
				root.FireTran.gameObject.SetActive(false);
				root.StickTran.gameObject.SetActive(false);
			}
			public override void Execute(RightJoystick root)
			{
				root.mDelta = Vector2.zero;
			}
			public override void Exit(RightJoystick root)
			{
				root.FireTran.gameObject.SetActive(true);
				root.StickTran.gameObject.SetActive(true);
			}
		}
		#endregion
	}
}
