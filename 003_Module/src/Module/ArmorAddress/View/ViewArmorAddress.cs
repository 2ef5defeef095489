/*
 * Drives a guided reset of four armor plates' IDs through numbered steps in a Unity UI view.
 * Enabling the view gets a control in analog or WIFI mode, subscribes to next-step notifications,
 * shows step 0, and half a second later calls OnSkipStep, which sends the enter-reset command and
 * moves to step 1. Steps 1 to 4 advance when the control reports a nonzero index or when the user
 * confirms a skip. The CurrStep setter switches objects and animator states and marks the plate
 * being left as finished or as an error. Step 5 shows a success or failure message, and disabling
 * the view sends a cancel and unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using COMMON;
using Base.CONTROL;
using System.Collections;
using BRIREREL;

namespace Module.ArmorAddress.View
{
    public class ViewArmorAddress : UI.UIView
    {
        private Color mCol1 = Base.TOOL.MathHelpers.String2Color("#3D8AE8FF");
        private Color mCol2 = Base.TOOL.MathHelpers.String2Color("#3D8AE832");
        private Color mCol3 = Base.TOOL.MathHelpers.String2Color("#4AFF11FF");

        /// <summary>
        /// Step 0 hides the plates, steps 1 to 4 play plate animations, and step 5 shows the
        /// result; any other value is stored but changes nothing on screen.
        /// </summary>
        private int mCurrStep;
        /// <summary>
        /// Counts the steps skipped since step 1 was last entered; step 5 uses it to pick the
        /// success or failure message.
        /// </summary>
        private int mFailedCount;
        /// <summary>
        /// Set just before a confirmed skip advances, so the setter shows the Error image on the
        /// plate being left; every assignment clears it.
        /// </summary>
        private bool mIsSkip;
        private IControl mControl;

        private int CurrStep
        {
            get { return mCurrStep; }
            set
            {
                // 处理跳过步骤逻辑
                Transform skinSkill = transform.Find("RobotImage/ArmorPlate0" + mCurrStep + "/Finish");
                if (skinSkill != null)
                {
                    skinSkill.GetComponent<Image>().enabled = !mIsSkip;
                    skinSkill.Find("Error").GetComponent<Image>().enabled = mIsSkip;
                }
                if(mIsSkip)
                {
                    mFailedCount ++;
                }
                // Cleared so that the next advance is not counted as a skip unless OnSkipStep sets
                // the flag again.
                mIsSkip = false;

                mCurrStep = value;
                switch (mCurrStep)
                {
                    case 0:
                    {
                        transform.Find("RobotImage/ArmorPlate01").gameObject.SetActive(false);
                        transform.Find("RobotImage/ArmorPlate02").gameObject.SetActive(false);
                        transform.Find("RobotImage/ArmorPlate03").gameObject.SetActive(false);
                        transform.Find("RobotImage/ArmorPlate04").gameObject.SetActive(false);
                        transform.Find("RightBar/FinishButton").gameObject.SetActive(false);
                        transform.Find("RightBar/ResetButton").gameObject.SetActive(false);
                        transform.Find("RightBar/Content/OKButton").gameObject.SetActive(false);
                        transform.Find("RobotImage").GetComponent<Animator>().Play("State0");
                        
                        break;
                    }
                    case 1:
                    {
                        transform.Find("RobotImage/ArmorPlate01").gameObject.SetActive(true);
                        transform.Find("RobotImage/ArmorPlate02").gameObject.SetActive(true);
                        transform.Find("RobotImage/ArmorPlate03").gameObject.SetActive(true);
                        transform.Find("RobotImage/ArmorPlate04").gameObject.SetActive(true);
                        transform.Find("RightBar/FinishButton").gameObject.SetActive(false);
                        transform.Find("RightBar/ResetButton").gameObject.SetActive(false);
                        transform.Find("RightBar/Content").gameObject.SetActive(true);
                        transform.Find("RightBar/Info_Success").gameObject.SetActive(false);
                        transform.Find("RightBar/Info_Failed").gameObject.SetActive(false);
                        // Clearing here lets a run started from the reset button begin with no
                        // failures.
                        mFailedCount = 0;
                        transform.Find("RightBar/Content/OKButton").gameObject.SetActive(true);
                        transform.Find("RobotImage").GetComponent<Animator>().Play("State1");
                        break;
                    }
                    case 2:
                    {
                        transform.Find("RobotImage").GetComponent<Animator>().Play("State2");
                        break;
                    }
                    case 3:
                    {
                        transform.Find("RobotImage").GetComponent<Animator>().Play("State3");
                        break;
                    }
                    case 4:
                    {
                        transform.Find("RobotImage").GetComponent<Animator>().Play("State4");
                        break;
                    }
                    case 5:
                    {
                        transform.Find("RobotImage").GetComponent<Animator>().Play("State5");
                        transform.Find("RightBar/Content").gameObject.SetActive(false);
                        transform.Find("RightBar/FinishButton").gameObject.SetActive(true);
                        transform.Find("RightBar/ResetButton").gameObject.SetActive(true);
                        // Shows success only when no step from 1 to 4 was skipped.
                        if (mFailedCount == 0)
                            transform.Find("RightBar/Info_Success").gameObject.SetActive(true);
                        else
                            transform.Find("RightBar/Info_Failed").gameObject.SetActive(true);
                        break;
                    }
                    default:
                        break;
                }
            }
        }

        void Start()
        {
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("RightBar/Content").GetComponent<RectTransform>());
        }

        private void OnEnable()
        {
            // The simulator flag selects the analog connection, and the WIFI connection is used
            // otherwise.
            mControl = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.Mode_Analog : ConnectMode.Mode_WIFI);
            mControl.AddListener(BRIRERELKeys.ARMORRESETIDNEXT, OnArmorResetIDNext, this);

            // Moves the view back to step 0 on every enable, whatever step it was on before.
            CurrStep = 0;

            // Closing this prompt deactivates the view, which runs OnDisable. AutoPlay still
            // starts below.
            if (!mControl.IsConnect())
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("popup_armor_info2_desc"), () =>
                {
                    gameObject.SetActive(false);
                }, Languages.GetTextByKey("guidance_waiting_info1"), "");
            }

            StartCoroutine(AutoPlay());
        }

        private void OnDisable()
        {
            // The cancel command is sent on every disable, including after a run has finished.
            mControl.SendArmorCancelResetID();
            mControl.RemoveListener(BRIRERELKeys.ARMORRESETIDNEXT, OnArmorResetIDNext, this);
        }

        /// <summary>
        /// 更新布甲顺序
        /// </summary>
        public void OnSkipStep()
        {
            if(CurrStep == 0)
            {
                // Step 0 first puts the device into reset mode and then shows the plates at step
                // 1.
                mControl.SendArmorEnterResetID();
                CurrStep++;
            }
            else if (CurrStep > 0 && CurrStep < 5)
            {
                // Saves the step so that a confirmation arriving after a device notification has
                // already advanced the view is ignored. Without this check the view would move
                // forward twice.
                int nStep = CurrStep;
                InfoShow.ShowSelectPrompt(Languages.GetTextByKey("popup_armorerror_desc"), () =>
                {
                    if (CurrStep != nStep)
                        return;
                    mControl.SendArmorResetIDSkip();
                    mIsSkip = true;
                    CurrStep++;
                }, null, Languages.GetTextByKey("popup_armorerror_title"), "", "");
            }
        }

        private void OnArmorResetIDNext(params object[] args)
        {
            // args[0] must be a boxed int. An index of 0 is ignored, and any other value moves
            // forward one step.
            int nIndex = (int)args[0];
            if (nIndex == 0x00)
            {
                return;
            }

            CurrStep++;
        }

        public void OnCloseView()
        {
            // Closing reports guidance value 3, while the finish button reports 2. Both events
            // close the view in the same way.
            EventMachine.SendEvent(CommonEventID.Event_GuidanceStep, "AmorAddress", 3);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_ArmorAddress);
        }

        public void OnFinishButton()
        {
            EventMachine.SendEvent(CommonEventID.Event_GuidanceStep, "AmorAddress", 2);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_ArmorAddress);
        }

        public void OnResetButton()
        {
            // Enters reset mode again and returns to step 1, which shows the plates again and
            // clears the failure count.
            mControl.SendArmorEnterResetID();
            CurrStep = 1;
        }

        IEnumerator AutoPlay()
        {
            // After the half-second delay, OnSkipStep runs from step 0 and starts the reset.
            yield return new WaitForSeconds(0.5f);
            
            OnSkipStep();
        }
    }
}
