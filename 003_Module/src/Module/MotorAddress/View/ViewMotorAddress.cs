/*
 * Drives the motor addressing screen through three stages of child objects: an intro (Stage0) with
 * timed steps, Stage1 where the robot reports encoding progress per motor, and Stage2 where each
 * wheel is spun briefly as a test. The view reaches SystemMotorAddress only through EventMachine:
 * it sends SendAddressFlag, SendUnderpanControlMode and SendMotorTest, and it listens for
 * AddressProgress and Event_RobotIsConnect. AddressStep is the one place where Stage1 highlights
 * are redrawn and the addressing flag is sent, so every step change goes through it. The screen is
 * closed through Event_UIView_Close for MT_MotorAddress after the user confirms, after the wheel
 * tests are finished, or when the connection is lost.
 */
using Base.TOOL;
using COMMON;
using BRIREREL;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Module.MotorAddress.View
{
    using InfoShow = COMMON.InfoShow;
    public class ViewMotorAddress : MonoBehaviour
    {
        /// <summary>
        /// Current addressing step, 1 to 5: step n means motors below n are done and motor n is
        /// being addressed, and 5 means all four are done.
        /// </summary>
        private int m_AddressStep = 1;
        private int AddressStep{
            get { return m_AddressStep; }
            // The setter runs its side effects on every assignment, even of the same value, so
            // setting 1 again redraws Stage1 and resends the start flag.
            set
            {
                m_AddressStep = value;
                SetStage1HighlightUI(m_AddressStep);
                switch (m_AddressStep)
                {
                    // Step 1 starts addressing on the robot (flag true) and step 5 ends it (flag
                    // false).
                    case 1:
                        EventMachine.SendEvent(MotorAddressEventID.SendAddressFlag, new object[] { true });
                        break;
                    case 5:
                        EventMachine.SendEvent(MotorAddressEventID.SendAddressFlag, new object[] { false });
                        break;
                }
            }
        }
        /// <summary>
        /// Message IDs handed to the message center while this screen exists; OnDestroy replaces
        /// them with null.
        /// </summary>
        private List<int> blackListMessageIDs = new List<int>
        {
            50381569, 50381570, 50381571, 50381572, 50383617, 50383874, 50384131, 50384388
        };
        private bool IsConnect;
        private bool mIsVideoFinish;
        /// <summary>
        /// Most recent wheel test countdown, kept so that a button release can stop it; it is never
        /// reset to null.
        /// </summary>
        private IEnumerator mTestCountDown;
        /// <summary>
        /// One ready flag per wheel, filled lazily with four falses by TestCountDown and cleared
        /// once all four wheels pass.
        /// </summary>
        private List<bool> mIsWheelReady = new List<bool>();
        private void Awake()
        {
            EventMachine.SendEvent(CommonEventID.Event_MessageCenterBlackList, blackListMessageIDs);
            // Listeners are registered before Event_GetRobotIsConnect is sent, so a reply to that
            // request reaches OnRobotIsConnect.
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
            EventMachine.Register(MotorAddressEventID.AddressProgress, OnRobomasterEscEncodingStatus);
            EventMachine.SendEvent(CommonEventID.Event_GetRobotIsConnect);
            this.StartCoroutine(AutoPlay0());
        }

        private void OnDestroy()
        {
            EventMachine.SendEvent(CommonEventID.Event_MessageCenterBlackList, null);
            // Leaving the screen always sends the stop flag, even if addressing already reached
            // step 5.
            EventMachine.SendEvent(MotorAddressEventID.SendAddressFlag, new object[] { false });
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
            EventMachine.Unregister(MotorAddressEventID.AddressProgress, OnRobomasterEscEncodingStatus);
        }

        private void OnRobotIsConnect(params object[] args)
        {
            IsConnect = (bool)args[0];
            // Losing the connection closes the screen and tells the user why.
            if (!IsConnect)
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_MotorAddress);
                InfoShow.ShowPrompt(Languages.GetTextByKey("motor_address_disconnect_info"));
            }
        }

        private void OnRobomasterEscEncodingStatus(params object[] args)
        {
            BRIRERELEscEncodingStatusParamValue value = (BRIRERELEscEncodingStatusParamValue)args[0];
            Debug.Log("address------>OnRobomasterEscEncodingStatus: value.percent" + value.percent);
            if (value.state == 1)
            {
                // Integer division maps percent to a step: 0 gives 1, 25 gives 2, 60 gives 3 and
                // 100 gives 5, which ends addressing through the setter.
                AddressStep = value.percent / 25 + 1;
                if (value.percent == 100)
                {
                    Debug.Log("MotorAddress----->完成编址");
                    // Once addressing is done, the chassis is switched to mode 1, which
                    // SystemMotorAddress follows by zeroing all wheel speeds.
                    EventMachine.SendEvent(MotorAddressEventID.SendUnderpanControlMode, new object[] { 1 });
                }
            }
            else
            {
                // For any state other than 1, the step is still updated from percent and the
                // chassis is switched to mode 1 at once.
                AddressStep = value.percent / 25 + 1;
                EventMachine.SendEvent(MotorAddressEventID.SendUnderpanControlMode, new object[] { 1 });
            }
        }

        #region UI event
        public void OnStage0Step0ButtonClick()
        {
            this.StartCoroutine(AutoPlay1());
        }

        public void OnCloseButtonClick()
        {
            InfoShow.ShowSelectPrompt(
                Languages.GetTextByKey("motor_address_popup_desc"),
                () =>
                {
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_MotorAddress);
                },
                title: Languages.GetTextByKey("common_popup_normal"));
        }

        public void OnStage1ResetButtonClick()
        {
            AddressStep = 1;
        }

        public void OnStage1NextStepButtonClick()
        {
            transform.Find("Stage0").gameObject.SetActive(false);
            transform.Find("Stage1").gameObject.SetActive(false);
            transform.Find("Stage2").gameObject.SetActive(true);
            // Any value other than 0 or 1 selects the "3/3" title.
            SetTopBarTittle(4);
        }

        public void OnStage2BackButtonClick()
        {
            SetTopBarTittle(1);
            // Puts every wheel back to its untested look before returning to Stage1.
            for (int i = 1; i <=4 ; i++)
            {
                transform.Find($"Stage2/RobotImage/Motor{i}/TestImage").gameObject.SetActive(true);
                transform.Find($"Stage2/RobotImage/Motor{i}/OkImage").gameObject.SetActive(false);
            }
            transform.Find("Stage2/BackButton").gameObject.SetActive(false);
            transform.Find("Stage2/OkButton").gameObject.SetActive(false);
            transform.Find("Stage0").gameObject.SetActive(false);
            transform.Find("Stage1").gameObject.SetActive(true);
            transform.Find("Stage2").gameObject.SetActive(false);
            // Restarting at step 1 resends the start flag, so the robot readdresses from the first
            // motor.
            AddressStep = 1;
            // Stops any running test countdown, resets each wheel's visuals and sends
            // SendMotorTest(false) for each wheel once a test has been started.
            OnTestMotorButtonUp(1);
            OnTestMotorButtonUp(2);
            OnTestMotorButtonUp(3);
            OnTestMotorButtonUp(4);
        }

        public void OnStage2OkButtonClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_MotorAddress);
        }

        public void OnTestMotorButtonPress(int montorID)
        {
            transform.Find($"Stage2/RobotImage/Motor{montorID}/TestImage").GetComponent<Animator>().Play("Test");
            transform.Find($"Stage2/RobotImage/Motor{montorID}/TestImage").GetComponent<Image>().color = Color.gray;
            transform.Find($"Stage2/RobotImage/Motor{montorID}/Rate").gameObject.SetActive(true);

            // The countdown both starts and stops the wheel, so a wheel only spins while this
            // coroutine runs.
            mTestCountDown = TestCountDown(montorID);
            this.StartCoroutine(mTestCountDown);
        }

        public void OnTestMotorButtonUp(int montorID)
        {
            transform.Find($"Stage2/RobotImage/Motor{montorID}/TestImage").GetComponent<Animator>().Play("Standy");
            transform.Find($"Stage2/RobotImage/Motor{montorID}/TestImage").GetComponent<Image>().color = Color.white;
            transform.Find($"Stage2/RobotImage/Motor{montorID}/Rate").gameObject.SetActive(false);

            // Releasing before the countdown ends stops it, so that wheel is neither marked ready
            // nor shown with OkImage, and its speed is zeroed. Once any test has started, every
            // release sends the stop, even for a wheel whose test already finished.
            if (mTestCountDown != null)
            {
                this.StopCoroutine(mTestCountDown);
                EventMachine.SendEvent(MotorAddressEventID.SendMotorTest, montorID, false);
            }
        }
        #endregion

        private void SetStage1HighlightUI(int step)
        {
            for (int i = 1; i <= 4; i++)
            {
                // Each motor is shown done below the step, highlighted with its guide image at the
                // step, and pending above it; step 5 shows all four done.
                if (i < step)
                {
                    transform.Find($"Stage1/RobotImage/Motor{i}/BgImage").gameObject.SetActive(false);
                    transform.Find($"Stage1/RobotImage/Motor{i}/HighlightImage").gameObject.SetActive(false);
                    transform.Find($"Stage1/RobotImage/Motor{i}/Text").gameObject.SetActive(false);
                    transform.Find($"Stage1/RobotImage/Motor{i}/OkImage").gameObject.SetActive(true);
                    transform.Find($"Stage1/RobotImage/Image{i}").gameObject.SetActive(false);
                }
                else if (i == step)
                {
                    transform.Find($"Stage1/RobotImage/Motor{i}/BgImage").gameObject.SetActive(false);
                    transform.Find($"Stage1/RobotImage/Motor{i}/HighlightImage").gameObject.SetActive(true);
                    transform.Find($"Stage1/RobotImage/Motor{i}/Text").gameObject.SetActive(true);
                    transform.Find($"Stage1/RobotImage/Motor{i}/OkImage").gameObject.SetActive(false);
                    transform.Find($"Stage1/RobotImage/Image{i}").gameObject.SetActive(true);
                }
                else if (i > step)
                {
                    transform.Find($"Stage1/RobotImage/Motor{i}/BgImage").gameObject.SetActive(true);
                    transform.Find($"Stage1/RobotImage/Motor{i}/HighlightImage").gameObject.SetActive(false);
                    transform.Find($"Stage1/RobotImage/Motor{i}/Text").gameObject.SetActive(true);
                    transform.Find($"Stage1/RobotImage/Motor{i}/OkImage").gameObject.SetActive(false);
                    transform.Find($"Stage1/RobotImage/Image{i}").gameObject.SetActive(false);
                }
            }

            // Auto-advances to Stage2 through a clock created with 1, but only once the intro has
            // finished; a step 5 reached before AutoPlay1 sets mIsVideoFinish does not advance.
            if(step == 5 && mIsVideoFinish)
            {
                Singleton<ClockMachine>.It.CreateClock(1, () =>
                {
                    OnStage1NextStepButtonClick();
                });
            }
        }

        private void SetTopBarTittle(int i)
        {
            if(i == 0)
            {
                // The localized title's XXX placeholder is replaced with the stage fraction inside
                // a callback given to TextLanguages, rather than the text being set once.
                transform.Find("TopBar/Title").GetComponent<TextLanguages>().SetChangeCallback(() => 
                {
                    transform.Find("TopBar/Title").GetComponent<Text>().text = Languages.GetTextByKey("motor_address_title").Replace("XXX", "1/3");
                });
            }
            else if (i == 1)
            {
                transform.Find("TopBar/Title").GetComponent<TextLanguages>().SetChangeCallback(() =>
                {
                    transform.Find("TopBar/Title").GetComponent<Text>().text = Languages.GetTextByKey("motor_address_title").Replace("XXX", "2/3");
                });
            }
            else
            {
                transform.Find("TopBar/Title").GetComponent<TextLanguages>().SetChangeCallback(() =>
                {
                    transform.Find("TopBar/Title").GetComponent<Text>().text = Languages.GetTextByKey("motor_address_title").Replace("XXX", "3/3");
                });
            }
        }

        private IEnumerator AutoPlay0()
        {
            // Step0's OK button stays hidden for the first 3 seconds, so the user cannot move on
            // before then.
            SetTopBarTittle(0);
            transform.Find("Stage0").gameObject.SetActive(true);
            transform.Find("Stage0/Step0").gameObject.SetActive(true);
            transform.Find("Stage0/Step1").gameObject.SetActive(false);
            transform.Find("Stage0/Step0/OkButton").gameObject.SetActive(false);
            yield return new WaitForSeconds(3);
            transform.Find("Stage0/Step0/OkButton").gameObject.SetActive(true);
        }

        private IEnumerator AutoPlay1()
        {
            SetTopBarTittle(1);
            transform.Find("Stage0/Step0").gameObject.SetActive(false);
            transform.Find("Stage0/Step1").gameObject.SetActive(true);
            yield return new WaitForSeconds(4);
            // After the 4 second Step1 intro, addressing begins at step 1 and Stage1 is shown;
            // mIsVideoFinish is set last, after the step 1 redraw.
            AddressStep = 1;
            SetTopBarTittle(1);
            transform.Find("Stage0").gameObject.SetActive(false);
            transform.Find("Stage1").gameObject.SetActive(true);
            transform.Find("Stage2").gameObject.SetActive(false);
            mIsVideoFinish = true;
        }

        private IEnumerator TestCountDown(int id)
        {
            EventMachine.SendEvent(MotorAddressEventID.SendMotorTest, id, true);

            Slider rate = transform.Find($"Stage2/RobotImage/Motor{id}/Rate").GetComponent<Slider>();
            Text ratetext = transform.Find($"Stage2/RobotImage/Motor{id}/Rate/Text").GetComponent<Text>();
            // Counts down one second while r shows elapsed time: after 0.3 seconds clock is 0.7, r
            // is 0.3 and the label reads 0.3s; Max keeps the last frame at 1.0.
            float clock = 1f;
            while (clock >= 0)
            {
                yield return null;
                clock -= Time.deltaTime;
                float r = 1 - Mathf.Max(0, clock);
                rate.value = r;
                ratetext.text = r.ToString("F1") + "s";
            }
            rate.gameObject.SetActive(false);


            transform.Find($"Stage2/RobotImage/Motor{id}/TestImage").gameObject.SetActive(false);
            transform.Find($"Stage2/RobotImage/Motor{id}/OkImage").gameObject.SetActive(true);

            // Wheel ids 1 to 4 map to indices 0 to 3 here.
            if (mIsWheelReady.Count == 0)
            {
                mIsWheelReady.Add(false);
                mIsWheelReady.Add(false);
                mIsWheelReady.Add(false);
                mIsWheelReady.Add(false);
            }

            mIsWheelReady[id-1] = true;
            // Back and OK appear only when all four wheels pass; clearing the list makes the next
            // round start again from four falses.
            if (mIsWheelReady[0] && mIsWheelReady[1] && mIsWheelReady[2] && mIsWheelReady[3])
            {
                transform.Find("Stage2/BackButton").gameObject.SetActive(true);
                transform.Find("Stage2/OkButton").gameObject.SetActive(true);
                mIsWheelReady.Clear();
            }

            // Stops this wheel after a full test; SystemMotorAddress then sets only this wheel's
            // speed to 0.
            EventMachine.SendEvent(MotorAddressEventID.SendMotorTest, id, false);
        }
    }
}
