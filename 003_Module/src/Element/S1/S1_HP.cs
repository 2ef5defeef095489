/*
 * Shows the robot's HP in a slider and a text label, turning the fill red and showing a mask once
 * HP falls to a third of the maximum or below. Current and total HP arrive through controller
 * listeners added in Awake, and each one calls ShowHP, which finds the child UI parts on its first
 * call. Enabling or disabling the object switches the robot's HP function, and lock events hide
 * the object through a counter.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;

namespace Element.S1
{
    public class S1_HP : U3DSingleton<S1_HP>
    {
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
        /// -1 marks a value not yet received. ShowHP replaces an unknown maximum with the current
        /// HP.
        /// </summary>
        private int mHP = -1;
        private int mMaxHP = -1;

        private Slider mHPSlider;
        private Text mHPText;
        private Image mMask;
        private Image mFill;
        private IControl mController;
        private int _Count = 0;

        private bool _OldHPLow = false;
        private Color _FillColor;

        private void Awake()
        {
            // Awake starts at 1200 so the first ShowHP also sets the maximum to 1200 until the
            // real total arrives.
            mHP = 1200;
            ShowHP();
            Controller.AddListener(BRIRERELKeys.RobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP, this);
            Controller.AddListener(BRIRERELKeys.RobomasterSystemTotalHP, OnRobomasterSystemTotalHP, this);
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobotConnect);
            EventMachine.Register(CommonEventID.Event_RobotLockControl, OnLockControl);
            EventMachine.Register(CommonEventID.Event_RobotLockHP, OnLockControl);
        }

        private void OnDestroy()
        {
            Controller.RemoveListener(BRIRERELKeys.RobomasterSystemCurrentHP, OnRobomasterSystemCurrentHP, this);
            Controller.RemoveListener(BRIRERELKeys.RobomasterSystemTotalHP, OnRobomasterSystemTotalHP, this);
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobotConnect);
            EventMachine.Unregister(CommonEventID.Event_RobotLockControl, OnLockControl);
            EventMachine.Unregister(CommonEventID.Event_RobotLockHP, OnLockControl);
        }

        private void OnEnable()
        {
            OnBloodCalcEnable(true);
        }

        private void OnDisable()
        {
            OnBloodCalcEnable(false);
        }

        public void OnRobomasterSystemCurrentHP(params object[] args)
        {
            // args[0] must be a boxed float; it is unboxed and then truncated, e.g. 845.7 becomes
            // 845.
            mHP = (int)(float)args[0];
            ShowHP();
        }
        public void OnRobomasterSystemTotalHP(params object[] args)
        {
            mMaxHP = (int)(float)args[0];
            ShowHP();
        }

        /// <summary>
        /// Same counter as in the other elements, but it also counts Event_RobotLockHP.
        /// </summary>
        private void OnLockControl(params object[] args)
        {
            _Count += ((bool)args[0] == true) ? 1 : -1;
            _Count = Mathf.Max(0, _Count);
            gameObject.SetActive(_Count == 0);
        }

        /// <summary>
        /// On connect, the HP function flag is resent to match activeInHierarchy. Disconnects are
        /// ignored.
        /// </summary>
        private void OnRobotConnect(params object[] args)
        {
            if((bool)args[0])
            {
                OnBloodCalcEnable(gameObject.activeInHierarchy);
            }
        }

        private void OnBloodCalcEnable(bool enable)
        {
            BRIRERELFunctionEnableParamValue param = new BRIRERELFunctionEnableParamValue();
            param.SetFunctionEnable(BRIRERELRmEnableFunctionType.RobomasterHP, enable);
            Controller.SendRobomasterSystemFunctionEnable(param);
        }
 
        private void ShowHP()
        {
            // The children are looked up once. _FillColor keeps the fill's original color so it
            // can be restored when HP recovers.
            if(mHPSlider == null || mHPText == null)
            {
                mHPSlider = transform.Find("HPLine").GetComponent<Slider>();
                mHPText = transform.Find("Num").GetComponent<Text>();
                mMask = transform.Find("Mask").GetComponent<Image>();
                mFill = transform.Find("HPLine/Fill Area/Fill").GetComponent<Image>();
                _FillColor = mFill.color;
            }

            if(mMaxHP == -1)
            {
                mMaxHP = mHP;
            }

            mHPSlider.maxValue = mMaxHP;
            mHPSlider.value = mHP;
            mHPText.text = "HP " + mHP.ToString();
            // Integer division: with a maximum of 1200 the limit is 400, so 400 is low and 401 is
            // not. Zero HP is never treated as low.
            bool hpLow = mHP <= mMaxHP / 3 && mHP != 0;
            // The color and mask are changed only when the low state flips, not on every update.
            if (hpLow == _OldHPLow)
                return;
            else
                _OldHPLow = hpLow;

            if (hpLow)
            {
                mFill.color = Color.red;

                mMask.gameObject.SetActive(true);
            }
            else
            {
                mFill.color = _FillColor;

                mMask.gameObject.SetActive(false);
            }
        }
    }
}
