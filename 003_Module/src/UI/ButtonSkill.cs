/*
 * Runs a countdown on a skill button's image. Assigning a non-zero Clock while idle records it as
 * the full duration and starts a coroutine that drains it each frame, drawing the elapsed share as
 * fill and the whole seconds left as text. While counting, the image stops receiving pointer
 * raycasts. Disabling a Clock-type button mid-countdown stops the coroutine and restores the idle
 * look.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ButtonSkill : MonoBehaviour
    {
        public enum SkillButtonType
        {
            Default,    /// < 点击一次，触发按钮的OnClick事件
            Clock,      /// < 倒计时按钮
            Switch,     /// < 开关按钮
        }

        //注册的按键
        public KeyCode mKey;
        //注册的技能
        public Int32 mSkillID;

        //技能倒计时
        float mCD;
        float mClock;
        //正在运行的倒计时协程
        Coroutine mCDCoroutine;
        public float Clock
        {
            get { return mClock; }
            set
            {
                // The duration is captured only while idle, so a value set mid-countdown changes
                // the remaining time but not the full length used for the fill ratio.
                if (mClock == 0) mCD = value;

                if (mClock == 0 && value != 0)
                {
                    mCDCoroutine = StartCoroutine(SkillCDBack());
                }

                mClock = value;
                IsWait = value == 0 ? false : true;
            }
        }
        /// <summary>
        /// Waiting is stored as the inverse of the image's raycastTarget rather than in its own
        /// field, so the flag and the input blocking are the same value.
        /// </summary>
        bool IsWait
        {
            get
            {
                return !mButton.image.raycastTarget;
            }
            set
            {
                mButton.image.raycastTarget = !value;
            }
        }

        //控制的按键
        private Selectable mButton;
        private Text mText;

        public SkillButtonType mType;
        void Awake()
        {
            mButton = GetComponent<Selectable>();
            mText = mButton.GetComponentInChildren<Text>();
        }

        private void OnDisable()
        {
            // Only Clock-type buttons reset here, and one that is not counting returns early.
            if (mType == SkillButtonType.Clock)
            {
                if (!IsWait)
                {
                    return;
                }
                if (mCDCoroutine != null)
                {
                    StopCoroutine(mCDCoroutine);
                    mCDCoroutine = null;
                }
                IsWait = false;
                mClock = 0;
                mButton.image.fillAmount = 1;
                mText.text = "";
            }
        }

        IEnumerator SkillCDBack()
        {
            yield return new WaitForSeconds(0.1f);
            IsWait = true;

            while (IsWait)
            {

                // Fill grows from 0 toward 1 as time runs out. The text rounds up, so 2.4 s left
                // shows "3s".
                mButton.image.fillAmount = 1 - mClock / mCD;
                mText.text = ((int)mClock + 1) + "s";

                yield return null;
                // The decrement comes after the yield, so each frame shows the value before it.
                // Once the clock reaches 0 or below, the loop ends and the button is restored
                // below.
                mClock -= Time.deltaTime * 0.99f;
                IsWait = mClock <= 0 ? false : true;
            }

            mClock = 0;
            mCDCoroutine = null;
            mButton.image.fillAmount = 1;
            mText.text = "";
        }
    }
}
