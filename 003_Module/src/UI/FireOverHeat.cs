/*
 * Shows barrel temperature from robot replies and drives the cool-down flow through a four-state
 * machine ticked in Update. Each reply sets MaxValue to 2000 and Value to the reported
 * temperature, which updates two fill images and the panel's visibility. The states read Value to
 * move between standby, shooting, overheated and waiting, and send reset or cool-down commands
 * through the controller on entry. A cool-down request through OnOverheatCoolDown only takes
 * effect while shooting.
 */
using COMMON;
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using Base.TOOL;
using Base.CONTROL;

namespace UI
{
    /// <summary>
    /// 枪管过热
    /// </summary>
    public class FireOverHeat : MonoBehaviour
    {
        private Image mOverheatingImage = null;///<过热图片组件
        private Image mTemperatureImage = null;///<温度图片组件
        private Image mCoolDownImage = null;///< 降温按钮上的图片装置

        private RectTransform mTemperatureRect = null;///< 温度条的Rect
        private RectTransform mReticleRect = null;///< 现在准心的Rect

        private Button mButtonOverheatCoolDown = null;///<降温按钮
        private CanvasGroup mCanvasGroup = null;///<透明度组件

        private int mValue;///< 当前温度
        private int mMaxValue;///< 最大温度

        /// <summary>
        /// 当前温度
        /// </summary>
        public int Value
        {
            get { return mValue; }
            set
            {
                mValue = value;
                // Temperature fill is mapped into 0.1 to 0.9, so 1000 of 2000 gives 0.5 and 0
                // gives 0.1, while the cool-down fill uses the plain ratio. The division is done
                // in float, so a MaxValue of 0 yields NaN or infinity instead of throwing.
                mTemperatureImage.fillAmount = (float)mValue / (float)mMaxValue * 0.8f + 0.1f;
                mCoolDownImage.fillAmount = (float)mValue / (float)mMaxValue;
                // Visibility also follows the value, so the panel hides whenever the value is 0.
                GetComponent<CanvasGroup>().alpha = mValue == 0 ? 0 : 1;
            }
        }

        /// <summary>
        /// 最大温度
        /// </summary>
        public int MaxValue
        {
            get { return mMaxValue; }
            set
            {
                mMaxValue = value;
            }
        }
   
        /// <summary>
        /// 初始化
        /// </summary>
        void Start() 
        {
            //寻找组件
            mOverheatingImage = transform.Find("temperature/overheating").GetComponent<Image>();
            mTemperatureImage = transform.Find("temperature/Image").GetComponent<Image>();
            mCoolDownImage = transform.Find("ButtonOverheatCoolDown/image2").GetComponent<Image>();

            mTemperatureRect = transform.Find("temperature").GetComponent<RectTransform>();

            mButtonOverheatCoolDown = transform.Find("ButtonOverheatCoolDown").GetComponent<Button>();
            mCanvasGroup = GetComponent<CanvasGroup>();
  
            //注册控制器
            mController = Base.CONTROL.ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.UDP);
            // The controller is chosen by GlobeValue.IsSimulator, and its replies for the overheat
            // key arrive in OnGunCoolDown.
            mController.AddListener(BRIREREL.BRIRERELKeys.RM_ROBOT_OVERHEAT_COOL_DOWN, OnGunCoolDown, this);
            //注册红点图标改变通知
            EventMachine.Register(CommonEventID.Event_ReticleTypeChange, OnReticleTypeChange);
            //注册手柄改变
            EventMachine.Register(CommonEventID.Event_GamePadC1, OnGamePadC1);
            //需要强行逼出一下ReticleType，否则SettingBoard里的Callback不会传递过来的
            SettingManager.SetValue(SettingManager.GetValue<int>("Display", "ReticleType"), "Display", "ReticleType");
            // Update ticks this every frame, so it is created at the end of Start, which runs
            // before the first Update.
            mStateMachine = new IStateMachine<FireOverHeat, State>(this);
        }

        void Update()
        {
            mStateMachine.Update();
        }

        /// <summary>
        /// 回收
        /// </summary>
        void OnDestroy()
        {
            mController.RemoveListener(BRIRERELKeys.RM_ROBOT_OVERHEAT_COOL_DOWN, OnGunCoolDown, this);
            EventMachine.Unregister(CommonEventID.Event_ReticleTypeChange, OnReticleTypeChange);
            EventMachine.Unregister(CommonEventID.Event_GamePadC1, OnGamePadC1);
        }

        #region 刷新时间相关
        /// <summary>
        /// 发送请求降温命令
        /// </summary>
        public void OnOverheatCoolDown()
        {
            // Only a shooting barrel can ask for cool-down; in standby, overheat or waiting, the
            // call does nothing.
            if (mStateMachine.CurrentStateKey() == State.Shooting)
            {
                mStateMachine.ChangeState(State.Waitting);
            }
        }

        #endregion

        #region 改变红点样式相关
        /// <summary>
        /// 枪温还有冷却的协议回复
        /// </summary>
        /// <param name="args">args[0]=当前枪温度</param>
        private void OnGunCoolDown(params object[] args)
        {
            // MaxValue is set before Value because the Value setter divides by it. args[0] must
            // hold an int.
            MaxValue = 2000;
            Value = (int)args[0];
        }

        /// <summary>
        /// 红点Image的RectTransform改变事件
        /// </summary>
        /// <param name="args">args[1](Transform)红点装在什么组件下</param>
        private void OnReticleTypeChange(params object[] args)
        {
            Transform reticleTransform = (Transform)args[1];
            mReticleRect = reticleTransform.GetComponent<RectTransform>();
            // The position is copied once per event, so later moves of the reticle are not
            // followed until the next change event.
            mTemperatureRect.anchoredPosition = mReticleRect.anchoredPosition;
        }

        #endregion
        #region 枪管过热协议控制
        /// <summary>
        /// 待机
        /// </summary>
        private class StateStandy : IState<FireOverHeat>
        {
            /// <summary>
            /// Every other state returns here when Value reaches 0, so each return hides the button
            /// and the panel again.
            /// </summary>
            public override void Enter()
            {
                //枪不烫，降温按钮不显示
                Root.mButtonOverheatCoolDown.gameObject.SetActive(false);
                Root.mCanvasGroup.alpha = 0;
                //发送重置枪管过热命令
                Root.mController.RobomasterSystemResetBarrelOverheat();
            }

            public override void Execute()
            {
                // Any non-zero reading, even far below MaxValue, starts shooting.
                if (Root.Value != 0)
                {
                    Root.mStateMachine.ChangeState(FireOverHeat.State.Shooting);
                }
            }
        }

        /// <summary>
        /// 射击中
        /// </summary>
        private class StateShooting : IState<FireOverHeat>
        {
            public override void Enter()
            {
                Root.mButtonOverheatCoolDown.gameObject.SetActive(true);
                Root.mCanvasGroup.alpha = 1;
            }

            public override void Execute()
            {
                // A reading of 0 returns to standby, and one equal to MaxValue (2000 after any
                // reply) goes to overheat. Waiting is entered only through OnOverheatCoolDown.
                if (Root.Value == 0)
                {
                    Root.mStateMachine.ChangeState(FireOverHeat.State.Standy);
                }
                else if (Root.Value == Root.MaxValue)
                {
                    Root.mStateMachine.ChangeState(FireOverHeat.State.OverHeat);
                }
            }
        }

        /// <summary>
        /// 过热
        /// </summary>
        private class StateOverHeat : IState<FireOverHeat>
        {
            public override void Enter()
            {
                // Layer 0 plays the overheat clip and layer 1 the button touch clip; Exit puts
                // both layers back to their standby clips.
                Root.GetComponent<Animator>().Play("Overheat");
                Root.GetComponent<Animator>().Play("ButtonTouch", 1);
            }

            public override void Execute()
            {
                // The only way out of overheat is a reading of 0, because cool-down requests are
                // ignored in this state.
                if (Root.Value == 0)
                {
                    Root.mStateMachine.ChangeState(FireOverHeat.State.Standy);
                }
            }

            public override void Exit()
            {
                Root.GetComponent<Animator>().Play("Standy");
                Root.GetComponent<Animator>().Play("ButtonStandy", 1);
            }
        }

        /// <summary>
        /// 等待降温
        /// </summary>
        private class StateWaitting : IState<FireOverHeat>
        {

            public override void Enter()
            {
                // On entry, the cool-down is announced through EventMachine and sent to the robot,
                // and the state then waits for a reading of 0.
                EventMachine.SendEvent(CommonEventID.Event_RobotOverheatCoolDown);
                Root.mController.SendRobomasterSystemBarrelCoolDown();
                Root.GetComponent<Animator>().Play("ButtonTouch", 1);
            }

            public override void Execute()
            {
                if (Root.Value == 0)
                {
                    Root.mStateMachine.ChangeState(FireOverHeat.State.Standy);
                }
            }

            public override void Exit()
            {
                Root.GetComponent<Animator>().Play("ButtonStandy", 1);
            }
        }
        #endregion

        #region 手柄控制降温
        /// <summary>
        /// 手柄触发降温按钮
        /// </summary>
        public void OnGamePadC1(params object[] args)
        {
            // Only a true payload passes the cool-down button to WinButtonClick.ButtonInvoke;
            // false is ignored.
            if ((bool)args[0])
            {
                WinButtonClick.ButtonInvoke(mButtonOverheatCoolDown);
            }
        }
        #endregion


        //控制模式
        protected IControl mController = null;

        //过热状态机
        private IStateMachine<FireOverHeat, State> mStateMachine;
        private enum State
        {
            Standy,//待机
            Shooting,//射击中
            OverHeat,//过热
            Waitting,//等待降温
        }
    }
}
