/*
 * Shows the robot's current and maximum HP on a slider with a text label, updated from controller
 * HP events. Both values start at -1 until their first event arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using Base.CONTROL;
using COMMON;
using Base.TOOL;
using BRIREREL;

namespace UI
{
    public class InfoLine : U3DSingleton<InfoLine>
    {
        private int mHP = -1;
        private int mMaxHP = -1;
        //血条组件
        private Slider mHPSlider;
        private Text mHPText;
        //底层控制器
        private IControl mController;

        void Awake()
        {
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            mController.AddListener(BRIRERELKeys.RobomasterSystem_CurrentHP, OnRobomasterSystemCurrentHP, this);
            mController.AddListener(BRIRERELKeys.RobomasterSystem_TotalHP, OnRobomasterSystemTotalHP, this);

        }

        private void OnDestroy()
        {
            mController.RemoveListener(BRIRERELKeys.RobomasterSystem_CurrentHP, OnRobomasterSystemCurrentHP, this);
            mController.RemoveListener(BRIRERELKeys.RobomasterSystem_TotalHP, OnRobomasterSystemTotalHP, this);
        }

        public void OnRobomasterSystemCurrentHP(params object[] args)
        {
            // The value arrives boxed as a float, so it is unboxed as float before truncating to
            // int; for example, 99.7 becomes 99.
            mHP = (int)(float)args[0];
            Debug.Log("InfoLine----->OnRobomasterSystemCurrentHP: mHp:" + mHP);
            ShowHP();
        }

        public void OnRobomasterSystemTotalHP(params object[] args)
        {
            mMaxHP = (int)(float)args[0];
            ShowHP();
        }


        private void ShowHP()
        {
            // The slider and label are looked up lazily on the first update.
            if (mHPSlider == null || mHPText == null)
            {
                //血条
                mHPSlider = transform.Find("HPLine").GetComponent<Slider>();
                mHPText = transform.Find("HPLine/Num").GetComponent<Text>();
            }

            // Until a total-HP event arrives, the current HP stands in as the maximum; for
            // example, a first current HP of 200 shows "200 / 200".
            if (mMaxHP == -1)
            {
                mMaxHP = mHP;
            }
            mHPSlider.maxValue = mMaxHP;
            mHPSlider.value = mHP;
            mHPText.text = mHP.ToString() + " / " + mMaxHP.ToString();
        }
    }

}
