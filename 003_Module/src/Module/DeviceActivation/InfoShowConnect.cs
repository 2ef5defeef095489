/*
 * Drives a connection popup through Animator states keyed by an integer step, and holds OK and
 * cancel callbacks that the button handlers run. ShowPrompt activates the object, sets Step, which
 * plays the matching state on both the root Animator and the Panel/ConnectState child Animator,
 * and then stores the callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Module.DeviceActivation
{
    /// <summary>
    /// 设备激活连接弹窗
    /// </summary>
    public class InfoShowConnect : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it holds the most recently awakened instance and is null before any
        /// Awake has run.
        /// </summary>
        public static InfoShowConnect Instance;

        private int mStep;
        public int Step
        {
            get
            {
                return mStep;
            }
            set
            {
                mStep = value;

                // Both Animators are looked up on the first set of Step and cached after that.
                if (mAnimator == null)
                {
                    mAnimator = GetComponent<Animator>();
                }

                // Example: step 3 plays "State3", while steps 1 and 5 play "State1_IOS" and
                // "State5_IOS" on the root Animator.
                string stateName = "State" + mStep;
                if (Step == 1 || Step == 5)
                {
                    stateName += "_IOS";
                }

                mAnimator.Play(stateName);

                if (mConnectAnimator == null)
                {
                    mConnectAnimator = transform.Find("Panel/ConnectState").GetComponent<Animator>();
                }

                // The child Animator always gets the plain name without the suffix, so step 5
                // plays "State5" here.
                mConnectAnimator.Play("State" + mStep);
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private Animator mAnimator;
        private Animator mConnectAnimator;
        private Action mOKAction;
        private Action mCancelAction;

        /// <summary>
        /// 弹窗
        /// </summary>
        /// <param name="okAction">确定回调</param>
        /// <param name="cancelAction">取消回调</param>
        public void ShowPrompt(int step, Action okAction = null, Action cancelAction = null)
        {
            // The object is activated first: an inactive Animator ignores Play.
            if (!this.gameObject.activeSelf)
                this.gameObject.SetActive(true);

            // Setting Step plays the animations at once, so the object must already be active (see
            // above).
            Step = step;
            mOKAction = okAction;
            mCancelAction = cancelAction;
        }

        public void ClosePrompt()
        {
            if (this.gameObject.activeSelf)
                this.gameObject.SetActive(false);
        }

        public void OnOK()
        {
            // OnOK leaves the popup open; closing it is left to the callback or to ClosePrompt.
            if (mOKAction != null)
                mOKAction();
        }

        public void OnCancel()
        {
            if (mCancelAction != null)
                mCancelAction();
            // Unlike OnOK, cancel hides the popup after running the callback.
            this.gameObject.SetActive(false);
        }
    }
}
