/*
 * Turns touch, joystick or arrow-key input into a movement vector of length at most 1 and draws an
 * on-screen stick for it. A controller-type setting picks one of three nested states in a
 * StateMachine. Awake builds the machine and subscribes to the setting so later changes switch
 * state, and OnDestroy unsubscribes. Each state writes mCurrStickPos and mCurrRockerPos in its
 * Execute, which Update runs, and Delta turns their difference into the output. Pointer events and
 * resets pass through delegates that only the touch state subscribes to, so they do nothing in the
 * other states.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Base;
using COMMON;
using Base.TOOL;
using UnityEngine.UI;

namespace Element.S1Edu
{
    public class ArmJoystick :MonoBehaviour,IPointerDownHandler,IPointerUpHandler
    {
        /// <summary>
        /// Values match the integer stored in the controller setting, so member order matters; only
        /// the first three get a state in InitilizeState.
        /// </summary>
        private enum State
        {
            Touch,          //触屏
            Joystick,       //游戏手柄
            KeyboardMouse,  //键鼠
            GamePad,        //游戏手柄
        }

        private delegate void DelegatePointerDown(PointerEventData eventData);
        private delegate void DelegatePointerUp(PointerEventData eventData);

        private RectTransform mHandleRocker;
        private RectTransform mStick;
        private RectTransform mArrow;
        private Image mRockImage;
        private Image mStickImage;
        private Image mArrowImage;

        private Vector2 mCurrRockerPos;         //当前摇杆位置
        private Vector2 mCurrStickPos;           //当前摇杆位置中心点
        /// <summary>
        /// Maximum stick travel in world pixels; 57 is the layout value, and Start rescales it to
        /// the UI root's scale.
        /// </summary>
        private float mOffset = 57f;

        private Vector2 mDefaultPos;

        /// <summary>
        /// Invoked on disable and when focus returns; the touch state adds its Reset here while it
        /// is active.
        /// </summary>
        private System.Action ResetCallback;

        /// <summary>
        /// Filled only by StateTouch.Enter and emptied in its Exit, so OnPointerDown and
        /// OnPointerUp are no-ops in the other states.
        /// </summary>
        private DelegatePointerDown mPointerDownListener;
        private DelegatePointerUp mPointerUpListener;


        private IDataNode mControllerType;   //控制器类型
        private IDataNode mMoveLRSensitivity;
        private IDataNode mMoveFBSensitivity;

        private bool mIsTouch;
        /// <summary>
        /// Stick offset in world pixels, cut to mOffset length; it is recomputed only when Delta is
        /// read, and StateTouch.Execute places the stick and arrow from it.
        /// </summary>
        private Vector2 mDelta;

        void Awake()
        {
            // The children must be named HandleRocker, Stick and Arrow, with an Image child under
            // Arrow; Find returns null otherwise and the GetComponent call then throws.
            mHandleRocker = transform.Find("HandleRocker").GetComponent<RectTransform>();
            mStick = transform.Find("Stick").GetComponent<RectTransform>();
            mArrow  = transform.Find("Arrow").GetComponent<RectTransform>();
            mRockImage = mHandleRocker.gameObject.GetComponent<Image>();
            mStickImage = mStick.gameObject.GetComponent<Image>();
            mArrowImage  = mArrow.Find("Image").GetComponent<Image>();

            // The state machine must exist before SetControllerType runs, because that method
            // calls ChangeState on it.
            InitilizeState();

            ControllerTpye.StartListener(SetControllerType);
            SetControllerType(ControllerTpye.GetValue<int>());
        }

        void OnDestroy()
        {
            ControllerTpye.StopListener(SetControllerType);
        }

        void Start()
        {
            // The UI root scales to the tighter dimension: wider than 16:9 uses the y scale,
            // otherwise the x scale. E.g. 2340x1080 is 2.17 > 1.78, so a y scale of 0.8 makes
            // mOffset 45.6.
            if((float)Screen.width/Screen.height > (16f/9f))
            {
                mOffset = GameObject.Find("UIViewRoot").GetComponent<RectTransform>().localScale.y * 57f;
            }     
            else
            {
                mOffset = GameObject.Find("UIViewRoot").GetComponent<RectTransform>().localScale.x * 57f;
            }           

            // Captured in Start, after layout; all states rest the stick and rocker at this world
            // position.
            mDefaultPos = mHandleRocker.position;
            mCurrRockerPos = mDefaultPos;
            mCurrStickPos = mDefaultPos;
        }

        void OnDisable()
        {
            // Clearing mDelta recentres the drawn stick on the next enable instead of keeping its
            // last offset.
            mDelta = Vector2.zero;
            //重置摇杆位置
            mCurrRockerPos = mDefaultPos;
            mCurrStickPos = mDefaultPos;
            if (ResetCallback != null)
                ResetCallback();           
        }

        void OnApplicationFocus(bool focus)
        {
            // Runs only when focus comes back; in the touch state this drops any held pointer and
            // recentres the stick.
            if (focus && ResetCallback != null)
                ResetCallback();
        }

        void Update()
        {
            m_StateMachine.Update();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if(mPointerDownListener != null)
            {
                mPointerDownListener(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if(mPointerUpListener != null)
            {
                mPointerUpListener(eventData);
            }
        }


        /// <summary>
        /// 控制器类型
        /// </summary>
        private IDataNode ControllerTpye
        {
            get
            {
                if(mControllerType == null)
                {
                    mControllerType = SettingManager.GetSettingData(new string[] { "Control", "Controller" });
                }
                return mControllerType;
            }
        }
        /// <summary>
        /// 左右移动灵敏率
        /// </summary>
        private float MoveLRSensitivity
        {
            get
            {
                if(mMoveLRSensitivity == null)
                {
                    // Loaded once and cached, with the key suffixed by the controller type number,
                    // e.g. type 0 reads MoveLRSensitivity0. The first key stays cached until
                    // ResetSetting clears it.
                    mMoveLRSensitivity = SettingManager.GetSettingData(new string[] { "Control", "MoveLRSensitivity" + ControllerTpye.GetValue<int>() });
                }
                // Stored as an int; StateTouch multiplies it by 0.01, so a value of 100 moves the
                // stick one pixel per pointer pixel.
                return mMoveLRSensitivity.GetValue<int>();
            }
        }

        /// <summary>
        /// 前后移动灵敏率
        /// </summary>
        private float MoveFBSensitivity
        {
            get
            {
                if (mMoveFBSensitivity == null)
                {
                    mMoveFBSensitivity = SettingManager.GetSettingData(new string[] { "Control", "MoveFBSensitivity" + ControllerTpye.GetValue<int>() });
                }
                return mMoveFBSensitivity.GetValue<int>();
            }
        }

        public bool IsTouch
        {
            get
            {
                // The type is read from the setting on each call, so this follows the stored value
                // rather than the active state.
                switch((State)ControllerTpye.GetValue<int>())
                {
                    case State.Touch:
                        return mIsTouch;
                    case State.Joystick:
                        return Input.GetAxis("Vertical") != 0 || Input.GetAxis("Horizontal") != 0;
                    case State.KeyboardMouse:
                        return Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.LeftArrow);
                    // GamePad has no registered state, so this returns whatever the last state
                    // left in mIsTouch.
                    case State.GamePad:
                        return mIsTouch;
                    default:
                        return false;

                }
            }
        }

        public Vector2 Delta
        {
            get
            {
                // The raw offset is cut to mOffset length, keeping its direction, then divided by
                // mOffset. E.g. with mOffset 57 and offset (57,57), length 80.6 is cut to 57,
                // giving about (40.3,40.3) and a result near (0.707,0.707). A zero offset stays
                // zero.
                mDelta = mCurrStickPos - mCurrRockerPos;
                mDelta = mDelta.normalized * Mathf.Min(Vector2.Distance(mCurrRockerPos, mCurrStickPos), mOffset);
                return mDelta / mOffset;
            }
        }

        /// <summary>
        /// Drops the cached sensitivity nodes so the next read fetches them with the current
        /// controller type suffix.
        /// </summary>
        private void ResetSetting()
        {
            mMoveLRSensitivity = null;
            mMoveFBSensitivity = null;
        }

        /// <summary>
        /// 设置控制器类型
        /// </summary>
        /// <param name="value"></param>
        private void SetControllerType(object value)
        {
            // The listener passes a boxed int; unboxing a value of any other type throws
            // InvalidCastException.
            State type = (State)(int)value;
            m_StateMachine.ChangeState(type);
        }



        #region 状态机

        private StateMachine<ArmJoystick> m_StateMachine;

        /// <summary>
        /// The start state comes from the stored setting, not from a later listener call.
        /// </summary>
        private void InitilizeState()
        {
            m_StateMachine = new StateMachine<ArmJoystick>(this);
            m_StateMachine.Add(State.Touch, new StateTouch());
            m_StateMachine.Add(State.Joystick, new StateJoystick());
            m_StateMachine.Add(State.KeyboardMouse, new StateKeyboardMouse());

            m_StateMachine.SetCurrentState((State)ControllerTpye.GetValue<int>());
        }

        /// <summary>
        /// Relative drag: on press the stick starts at the default position, then moves by pointer
        /// movement times sensitivity, not to the pointer itself.
        /// </summary>
        private class StateTouch : State<ArmJoystick>
        {
            private ArmJoystick _Root;
            private Color _ArrowCol = Color.white;
            /// <summary>
            /// -2 means no pointer is tracked; any other value is the id of the held pointer.
            /// </summary>
            private int _PointID = -2;  //point编号   -2代表可操作  -1代表无法操作
            private Vector2 _OldTouchPos; //上一帧触点坐标
            private Vector2 _CurrTouchPos;  //当前帧触点坐标

            public override void Enter(ArmJoystick root)
            {
                // Root is kept because the delegate handlers get no root argument.
                _Root = root;
                root.mPointerDownListener += OnPointerDown;
                root.mPointerUpListener += OnPointerUp;
                root.ResetCallback += Reset;
            }

            public override void Execute(ArmJoystick root)
            {
                //更新位置
                root.mHandleRocker.position = root.mCurrRockerPos;                
                // Placement uses mDelta, so the drawn stick follows the most recent Delta read.
                root.mStick.position = root.mCurrRockerPos + root.mDelta;                
                root.mArrow.position = root.mCurrRockerPos;
                //箭头旋转
                root.mArrow.up = root.mDelta.normalized;
                // The arrow fades in with deflection at 0.02 per pixel, e.g. a 25-pixel offset
                // gives alpha 0.5.
                _ArrowCol.a = root.mDelta.magnitude * 0.02f;
                root.mArrowImage.color = _ArrowCol;


                if (root.IsTouch)
                {
                    _CurrTouchPos = GetTouchPosition();
                    // Only the movement since the last frame is added, so the offset accumulates
                    // across frames; Delta then caps it at mOffset.
                    Vector2 deltaPos = _CurrTouchPos - _OldTouchPos;
                    _OldTouchPos = _CurrTouchPos;
                    root.mCurrStickPos.x = root.mCurrStickPos.x + deltaPos.x * root.MoveLRSensitivity * 0.01f;
                    root.mCurrStickPos.y = root.mCurrStickPos.y + deltaPos.y * root.MoveFBSensitivity * 0.01f;
                }
                else
                {
                    // Clearing the id while nothing is held lets the next press be accepted.
                    _PointID = -2;
                }
            }


            public override void Exit(ArmJoystick root)
            {
                // Without unsubscribing, the touch handlers would keep moving the stick after the
                // controller type changes.
                root.mPointerDownListener -= OnPointerDown;
                root.mPointerUpListener -= OnPointerUp;
                root.ResetCallback -= Reset;
            }

            //重置状态
            private void Reset()
            {
                _PointID = -2;
                _Root.mCurrRockerPos = _Root.mDefaultPos;
                _Root.mCurrStickPos = _Root.mDefaultPos;
                _Root.mRockImage.CrossFadeAlpha(0.5f, 0, false);
                _Root.mStickImage.CrossFadeAlpha(0.5f, 0, false);
                _Root.mIsTouch = false;
            }
            private void OnLock(bool value)
            {
                _PointID = -2;
                _Root.mCurrRockerPos = _Root.mDefaultPos;
                _Root.mCurrStickPos = _Root.mDefaultPos;
                _Root.mRockImage.CrossFadeAlpha(0.5f, 0, false);
                _Root.mStickImage.CrossFadeAlpha(0.5f, 0, false);
                _Root.mIsTouch = false;
            }

            private void OnPointerDown(PointerEventData eventData)
            {
                Debuger.Log("Touch!!!!!");
                // While one pointer is held, presses from other pointers are ignored.
                if (_PointID != -2)
                    return;               

                _PointID = eventData.pointerId;
                _Root.mCurrRockerPos = eventData.position;
                // The rocker stays at the default position and the stick starts on it, so Delta is
                // zero at the moment of the press.
                _Root.mCurrRockerPos = _Root.mDefaultPos;
                _Root.mCurrStickPos = _Root.mCurrRockerPos;
                _Root.mRockImage.CrossFadeAlpha(1f, 0, false);
                _Root.mStickImage.CrossFadeAlpha(1f, 0, false);
                _Root.mIsTouch = true;
                // Sets the baseline for the first frame's movement; it must come after _PointID is
                // set so the mobile lookup finds this finger.
                _OldTouchPos = GetTouchPosition();
            }
            private void OnPointerUp(PointerEventData eventData)
            {
                // Only the pointer that started the drag can release it.
                if (_PointID != eventData.pointerId)
                    return;

                _PointID = -2;
                _Root.mCurrRockerPos = _Root.mDefaultPos;
                _Root.mCurrStickPos = _Root.mDefaultPos;
                _Root.mRockImage.CrossFadeAlpha(0.5f, 0, false);
                _Root.mStickImage.CrossFadeAlpha(0.5f, 0, false);
                _Root.mIsTouch = false;
            }

            private Vector2 GetTouchPosition()
            {
                // On phones the tracked finger is looked up by fingerId, and the result is
                // Vector2.zero if it is not among the current touches; elsewhere the mouse
                // position is used whatever the pointer id.
                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    var touch = Input.touches;
                    for (int i = 0; i < touch.Length; i++)
                    {
                        if (touch[i].fingerId == _PointID)
                        {
                            return touch[i].position;
                        }
                    }
                    return Vector2.zero;
                }
                else
                {
                    return Input.mousePosition;
                }
            }
        }
        private class StateJoystick : State<ArmJoystick>
        {
            public override void Execute(ArmJoystick root)
            {
                // Each axis in [-1,1] times mOffset is added to the default position, e.g. axes
                // (0.5,0) with mOffset 57 put the stick 28.5 to the right. With no joystick
                // connected, the positions are left unchanged.
                Vector2 pos = root.mDefaultPos;
                if (Input.GetJoystickNames().Length == 0)
                    return;

                pos.y += (Input.GetAxis("Vertical") * root.mOffset);
                pos.x += (Input.GetAxis("Horizontal") * root.mOffset);                
                root.mCurrStickPos = pos;
                root.mCurrRockerPos = root.mDefaultPos;
 

                return;
            }
        }
        private class StateKeyboardMouse : State<ArmJoystick>
        {
            /// <summary>
            /// Follows right Shift by its key-down and key-up events; it is not cleared on exit.
            /// </summary>
            private bool _IsShift;

            public override void Enter(ArmJoystick root)
            {                
                // Keyboard mode draws no on-screen stick; Exit shows it again.
                root.mHandleRocker.gameObject.SetActive(false);
                root.mStick.gameObject.SetActive(false);
                root.mArrow.gameObject.SetActive(false);
            }
            public override void Execute(ArmJoystick root)
            {
                if (Input.GetKeyDown(KeyCode.RightShift))
                    _IsShift = true;
                if (Input.GetKeyUp(KeyCode.RightShift))
                    _IsShift = false;

                Vector2 pos = root.mDefaultPos;
                // Shift gives full deflection, otherwise half: with mOffset 57, Up alone gives
                // (0,28.5) and Delta (0,0.5). Opposite keys cancel, and Delta cuts diagonals to
                // length 1.
                float ud = root.mOffset * (_IsShift ? 1f : 0.5f);
                float lr = ud;
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    pos.y += ud;
                }
                if (Input.GetKey(KeyCode.DownArrow))
                {
                    pos.y -= ud;
                }
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    pos.x -= lr;
                }
                if (Input.GetKey(KeyCode.RightArrow))
                {
                    pos.x += lr;
                }
                root.mCurrStickPos = pos;
                root.mCurrRockerPos = root.mDefaultPos;
                // Compares the position with mDefaultPos, so only a pressed key counts as input.
                root.mIsTouch = pos != root.mDefaultPos;
            }

            public override void Exit(ArmJoystick root)
            {                
                root.mHandleRocker.gameObject.SetActive(true);
                root.mStick.gameObject.SetActive(true);
                root.mArrow.gameObject.SetActive(true);
            }

        }





        #endregion

    }
}
