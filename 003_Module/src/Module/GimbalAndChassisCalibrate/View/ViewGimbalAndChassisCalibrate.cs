/*
 * Runs a calibration screen that first calibrates the chassis IMU over several sides and then,
 * when a gimbal is among the working devices, starts a gimbal auto-calibration. The start button
 * asks the control object to begin chassis calibration; on success the status is pulled once, and
 * only then are listeners for status, progress, finish flags and gimbal events added. These
 * callbacks share fields (the per-side done map, the step number, the chassis and gimbal status
 * enums and the current side) and switch among the Start, Waitting and Calibratting panels. The
 * gimbal run starts after a 2-second delay and is watched by a 100-second timeout. Failures and
 * the final success end in CalibrateEndStatus, whose prompt closes the view.
 */
namespace Module.GimbalAndChassisCalibrate.View
{
    using Base.CONTROL;
    using Base.TOOL;
    using COMMON;
    using DG.Tweening;
    using BRIREREL;
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngineEx;

    /// <summary>
    /// MonoBehaviour whose hierarchy must contain children named Start, step, Waitting,
    /// Calibratting and CarSideStatus, because every UI update looks them up by path on each call
    /// instead of caching them.
    /// </summary>
    public class ViewGimbalAndChassisCalibrate : MonoBehaviour
    {
        /// <summary>
        /// Control object chosen in Awake by GlobeValue.IsSimulator: the emulator connection in the
        /// simulator, otherwise the robot connection.
        /// </summary>
        private IControl mControl;

        /// <summary>
        /// One entry per ECalibrateStepType value, true when that side is done. Awake fills every
        /// key with false, so the indexer reads in WaitingCalibrate and ShowCarSideStatus never
        /// miss a key. CaculateCalibrateSideStatus overwrites all entries from a finish flag.
        /// </summary>
        private Dictionary<ECalibrateStepType, bool> mCalibrateStateDic = new Dictionary<ECalibrateStepType, bool>();

        /// <summary>
        /// Last gimbal progress value received; reset to 0 when the gimbal run starts, and copied
        /// onto the gimbal slider whenever the gimbal step is shown.
        /// </summary>
        private int mGimbalCalibrateProgress;

        /// <summary>
        /// Set when a start request is sent, so a second tap cannot send another. It is cleared
        /// only when the chassis or gimbal start request fails. Chassis status and progress
        /// callbacks are ignored while it is false.
        /// </summary>
        private bool mStartingCalibrate = false;

        /// <summary>
        /// Step number shown in the step bar: done-side count plus one, set to 1 at chassis start
        /// and 6 at gimbal start.
        /// </summary>
        private int mCalibrateStepNum;
        private int CalibrateStepNum
        {
            get
            {
                return mCalibrateStepNum;
            }
            // Setting the step number also refreshes the side overlay and the two step highlights.
            // Step 1 stays lit for every value; step 2 lights only above 5. For example, 3 done
            // sides give 4 (step 1 only), and the gimbal start sets 6 (both).
            set
            {
                // Unity's overloaded == reports a destroyed component as null. This guard keeps a
                // late robot callback from touching a torn-down hierarchy.
                if (this == null || this.gameObject == null)
                    return;

                mCalibrateStepNum = value;

                ShowCarSideStatus();
                Transform step1 = transform.Find("step/step1");
                Transform step2 = transform.Find("step/step2");
                if(mCalibrateStepNum <= 5)
                {
                    step1.Find("HighLightImage").SetActive(true);
                    step2.Find("HighLightImage").SetActive(false);
                }
                else
                {
                    step1.Find("HighLightImage").SetActive(true);
                    step2.Find("HighLightImage").SetActive(true);
                }
            }
        }

        /// <summary>
        /// Chassis phase: EInit before start, EWait after the start is accepted, EFinish after the
        /// success status. While it is EInit or EFinish, the side overlay is hidden and finish-flag
        /// step changes are skipped.
        /// </summary>
        private ECalibrateStatus mChassisCalibrateStatus;

        /// <summary>
        /// Gimbal phase: EInit until the chassis is done, EWait while the delayed start is pending,
        /// EProgress while it runs, EFinish once a result, timeout or skip arrives. Checking for
        /// EInit keeps the gimbal run from starting twice.
        /// </summary>
        private ECalibrateStatus mGimbalCalibrateStatus;

        /// <summary>
        /// Message IDs sent to the message center blacklist while this view is open; Awake appends
        /// two more ranges to these two entries.
        /// </summary>
        private List<int> blackListMessageIDs = new List<int> { 50364823, 50364824 };

        private void Awake()
        {
            // Adds the 100 IDs 50364673 to 50364772; together with the next loop and the two
            // initial entries, the list covers 50364673 to 50364824, 152 IDs.
            for(int i = 50364673; i <= 50364772; i++)
            {
                blackListMessageIDs.Add(i);
            }
            // Adds the 50 IDs 50364773 to 50364822.
            for (int j = 50364773; j <= 50364822; j++)
            {
                blackListMessageIDs.Add(j);
            }

            // Every step type starts as not done, so lookups by any enum value succeed before the
            // first finish flag arrives.
            foreach (ECalibrateStepType stepType in Enum.GetValues(typeof(ECalibrateStepType)))
                mCalibrateStateDic[stepType] = false;

            EventMachine.SendEvent(CommonEventID.Event_MessageCenterBlackList, blackListMessageIDs);

            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);

            mControl = ControllerFactory.GetControl((GlobeValue.IsSimulator ? ConnectMode.EMulator : ConnectMode.ERobot));

            // The current-side listener is registered at once so the side is tracked from the
            // start. The other calibration listeners wait until the status pull in
            // OnGetBRIRERELCalibrateStatus.
            mControl.AddListener(BRIRERELKeys.IMUCalibrationCurrSide, OnChassisCalibrateCurrSideCallBack, this);

            // Sends a stop request at open and ignores its result; the chassis start is sent
            // later, from StartGimbalChassisCalibrate.
            mControl.StopMainControllerIMUCalibrate((_) => { });
        }

        /// <summary>
        /// Undoes Awake and the later AddListener calls. Removing listeners that were never added
        /// covers the case where calibration never got past the status pull.
        /// </summary>
        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);

            // Replaces the ID list sent in Awake with null.
            EventMachine.SendEvent(CommonEventID.Event_MessageCenterBlackList, null);

            mControl.RemoveListener(BRIRERELKeys.IMUCalibrationStatus, OnChassisCalibrateStatusCallback, this);
            mControl.RemoveListener(BRIRERELKeys.IMUCalibrationCurrSide, OnChassisCalibrateCurrSideCallBack, this);
            mControl.RemoveListener(BRIRERELKeys.IMUCalibrationProgress, OnChassisCalibrateProgressCallBack, this);
            mControl.RemoveListener(BRIRERELKeys.IMUCalibrationAbnormality, OnChassisCalibrateFaidCodeCallBack, this);
            mControl.RemoveListener(BRIRERELKeys.IMUCalibrationInfo, OnChassisCalibrateFinishFlagCallBack, this);
            mControl.RemoveListener(BRIRERELKeys.GimbalCalibrationStatus, OnGimbalCalibrateStatusCallBack, this);
            mControl.RemoveListener(BRIRERELKeys.GimbalCalibrateProgress, OnGimbalCalibrateProgressCallBack, this);
        }

        /// <summary>
        /// Asks for confirmation first; only the confirm action sends the stop request and closes
        /// the module view.
        /// </summary>
        public void OnCloseButtonClick()
        {
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("calibrate_popup_back_desc"), () =>
            {
                mControl.StopMainControllerIMUCalibrate((_) => { });
                EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_GimbalChassisCalibrate);
            }, null, Languages.GetTextByKey("common_popup_normal"));
        }

        /// <summary>
        /// Entry point for the start button. Both status enums go back to EInit so the gimbal check
        /// in the chassis callbacks can start a fresh gimbal run. The result arrives in
        /// OnChassisStartStateCallback.
        /// </summary>
        public void StartGimbalChassisCalibrate()
        {
            if (mStartingCalibrate)
                return;
            mStartingCalibrate = true;
            mChassisCalibrateStatus = ECalibrateStatus.EInit;
            mGimbalCalibrateStatus = ECalibrateStatus.EInit;
            mControl.StartMainControllerIMUCalibrate(OnChassisStartStateCallback);
        }

        public void OnOkClick()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_GimbalChassisCalibrate);
        }

        private bool IsConnect;
        /// <summary>
        /// Receives the connection flag as the first event argument. On disconnect it shows a
        /// prompt whose button closes the module view, at any phase.
        /// </summary>
        private void OnRobotIsConnect(params object[] args)
        {
            IsConnect = (bool)args[0];
            if (!IsConnect)
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("calibrate_popup_disconnect_desc"), () =>
                {
                    EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_GimbalChassisCalibrate);
                }, Languages.GetTextByKey("common_popup_disconect"));
            }
        }

        /// <summary>
        /// Result of the chassis start request. On success it pulls the status once to decide
        /// whether to subscribe, sets step 1 and turns the Start panel into a waiting layout with a
        /// progress slider at 0.
        /// </summary>
        private void OnChassisStartStateCallback(bool status)
        {
            if (this == null || this.gameObject == null)
                return;
            Debug.Log("开始底盘校准返回:" + status.ToString());
            if (status)
            {
                //开始校准
                mControl.PullValue(BRIRERELKeys.IMUCalibrationStatus, OnGetBRIRERELCalibrateStatus);
                // Runs while the chassis status is still EInit, so the side overlay is hidden at
                // this point; the status becomes EWait a few lines below.
                CalibrateStepNum = 1;

                transform.Find("Start/StartButton").SetActive(false);
                transform.Find("Start/InfoTexts").GetComponent<RectTransform>().anchoredPosition = new Vector2((float)960, (float)-550);
                transform.Find("Start/InfoTexts/TitleText").GetComponent<Text>().text = Languages.GetTextByKey("calibrate_start_wait_title");
                transform.Find("Start/InfoTexts/Text2").SetActive(false);
                transform.Find("Start/InfoTexts/Text3").SetActive(false);
                transform.Find("Start/InfoTexts/Text1").GetComponent<Text>().text = Languages.GetTextByKey("calibrate_start_wait_desc");
                transform.Find("Start/WaitProgress").SetActive(true);
                transform.Find("Start/WaitProgress").GetComponent<Slider>().value = 0;

                mChassisCalibrateStatus = ECalibrateStatus.EWait;

                transform.Find("step").SetActive(true);
            }
            else
            {
                // Clears the start guard so the user can tap start again after the error toast.
                mStartingCalibrate = false;
                Toast.MakeMessage(Languages.GetTextByKey("calibrate_start_faild_desc"), ToastSheme.Error);
            }

        }

        /// <summary>
        /// Handles the one-time status pull. A FAIL status ends at once with the failure prompt and
        /// no listeners are added; otherwise the six remaining listeners are added, which OnDestroy
        /// later removes.
        /// </summary>
        private void OnGetBRIRERELCalibrateStatus(params object[] args)
        {
            BRIRERELResult result = (BRIRERELResult)args[0];
            DJIIMUCalibrateStatusParamValue value = (DJIIMUCalibrateStatusParamValue)result.Value;
            if (value.status == IMUCalibrationStatus.FAIL)
            {
                CalibrateEndStatus(ECalibrateEndStatus.eFaild);
            }
            else
            {
                mControl.AddListener(BRIRERELKeys.IMUCalibrationStatus, OnChassisCalibrateStatusCallback, this);
                mControl.AddListener(BRIRERELKeys.IMUCalibrationProgress, OnChassisCalibrateProgressCallBack, this);
                mControl.AddListener(BRIRERELKeys.IMUCalibrationAbnormality, OnChassisCalibrateFaidCodeCallBack, this);
                mControl.AddListener(BRIRERELKeys.IMUCalibrationInfo, OnChassisCalibrateFinishFlagCallBack, this);
                mControl.AddListener(BRIRERELKeys.GimbalCalibrationStatus, OnGimbalCalibrateStatusCallBack, this);
                mControl.AddListener(BRIRERELKeys.GimbalCalibrateProgress, OnGimbalCalibrateProgressCallBack, this);
            }
            
        }

        BRIREREL.IMUCalibrationStatus mIMUCalibrationStatus;
        BRIREREL.IMUCalibrationCurrSide mIMUCalibrateCurrSide = BRIREREL.IMUCalibrationCurrSide.linear_horizontal;
        /// <summary>
        /// Chassis status events. On success the finish code is forced to 31 and the side map
        /// rebuilt from it. With no gimbal the whole run ends as success. With a gimbal on the
        /// horizontal side and not yet started, the gimbal start is scheduled; on any other side
        /// the next-side waiting prompt is shown.
        /// </summary>
        private void OnChassisCalibrateStatusCallback(params object[] args)
        {
            if (!mStartingCalibrate)
                return;

            mIMUCalibrationStatus = (BRIREREL.IMUCalibrationStatus)args[0];

            Debug.Log("底盘校准状态返回:" + mIMUCalibrationStatus);
            if (mIMUCalibrationStatus == IMUCalibrationStatus.success)
            {
                mChassisCalibrateFinishCode = 31L;
                // Runs before the status becomes EFinish, so the ShowCarSideStatus call inside the
                // step setter still sees the earlier status.
                CaculateCalibrateSideStatus((int)mChassisCalibrateFinishCode);
                mChassisCalibrateStatus = ECalibrateStatus.EFinish;

                if (!mControl.GetWorkingDeviceIDList().Contains(BRIRERELRobotDeviceType.Gimbal))
                {
                    mGimbalCalibrateStatus = ECalibrateStatus.EFinish;
                    CalibrateEndStatus(ECalibrateEndStatus.eSuccess);
                    return;
                }
                else
                {
                    if(mIMUCalibrateCurrSide == IMUCalibrationCurrSide.linear_horizontal && mGimbalCalibrateStatus == ECalibrateStatus.EInit)
                    {
                        mGimbalCalibrateStatus = ECalibrateStatus.EWait;
                        StartCoroutine(startCalibrateGimbal());
                        return;
                    }
                    WaitingCalibrate(CorverIMUSideToCalibrateStep(mIMUCalibrateCurrSide));
                }
            }
            else if (mIMUCalibrationStatus == IMUCalibrationStatus.fial)
            {
                CalibrateEndStatus(ECalibrateEndStatus.eFaild);
            }
        }


        /// <summary>
        /// Registered in Awake, so the current side is always tracked even before other listeners
        /// exist. After the chassis finishes, a return to the horizontal side is the other trigger
        /// that starts the gimbal run. During EWait or EProgress each side change re-evaluates the
        /// shown step.
        /// </summary>
        private void OnChassisCalibrateCurrSideCallBack(params object[] args)
        {
            mIMUCalibrateCurrSide = (BRIREREL.IMUCalibrationCurrSide)args[0];
            Debug.Log("OnChassisCalibrateCurrSideCallBack:" + mIMUCalibrateCurrSide + "  " + mChassisCalibrateStatus);
            if (mChassisCalibrateStatus == ECalibrateStatus.EFinish)
            {
                if (mIMUCalibrateCurrSide == IMUCalibrationCurrSide.linear_horizontal && mGimbalCalibrateStatus == ECalibrateStatus.EInit)
                {
                    mGimbalCalibrateStatus = ECalibrateStatus.EWait;
                    StartCoroutine(startCalibrateGimbal());
                }
            }
            else if (mChassisCalibrateStatus == ECalibrateStatus.EWait || mChassisCalibrateStatus == ECalibrateStatus.EProgress)
            {
                ChangeCalibrateStep();
            }
        }

        /// <summary>
        /// Checks again for a gimbal before starting. When present it waits 2 seconds and sends the
        /// start request, whose answer goes to OnGimbalStartStateCallback. Without a gimbal it ends
        /// the whole run as success.
        /// </summary>
        private IEnumerator startCalibrateGimbal()
        {
            if (mControl.GetWorkingDeviceIDList().Contains(BRIRERELRobotDeviceType.Gimbal))
            {
                yield return new WaitForSeconds(2f);
                mControl.StartGimbalAutoCalibrate(OnGimbalStartStateCallback);
            }
            else
            {
                mGimbalCalibrateStatus = ECalibrateStatus.EFinish;
                CalibrateEndStatus(ECalibrateEndStatus.eSuccess);
            }
        }



        /// <summary>
        /// Chassis progress events carry a boxed long, so they must be unboxed as long before use.
        /// </summary>
        private void OnChassisCalibrateProgressCallBack(params object[] args)
        {
            if (!mStartingCalibrate)
                return;

            // Offsets the slider by 6, so a reported 94 fills it to 100; this assumes the slider's
            // range is set in the scene.
            transform.Find("Start/WaitProgress").GetComponent<Slider>().value = (long)args[0] + 6;
            // At 94 or more while still waiting, switches from the waiting layout to the
            // Calibratting panel for the current side. The status stays EWait, so later progress
            // events repeat this switch.
            if ((long)args[0] >= 94 && mChassisCalibrateStatus == ECalibrateStatus.EWait)
            {
                mChassisCalibrateStatus = ECalibrateStatus.EWait;
                ShowCarSideStatus();
                Calibratting(CorverIMUSideToCalibrateStep(mIMUCalibrateCurrSide));
            }
        }

        private void OnChassisCalibrateFaidCodeCallBack(params object[] args)
        {
            if (!mStartingCalibrate)
                return;
        }

        long mChassisCalibrateFinishCode = 0;
        /// <summary>
        /// Receives the finish bit flag as a boxed long. It rebuilds the per-side map and step
        /// number, and redraws the overlay every time. It changes the shown step only while the
        /// chassis is waiting or in progress.
        /// </summary>
        private void OnChassisCalibrateFinishFlagCallBack(params object[] args)
        {
            Debug.Log("OnChassisCalibrateFinishFlagCallBack:" + mStartingCalibrate);
            mChassisCalibrateFinishCode = (long)args[0];
            CaculateCalibrateSideStatus((int)mChassisCalibrateFinishCode);
            ShowCarSideStatus();
            if (mChassisCalibrateStatus == ECalibrateStatus.EInit || mChassisCalibrateStatus == ECalibrateStatus.EFinish)
                return;

            ChangeCalibrateStep();
        }

        /// <summary>
        /// Gimbal timeout in seconds, compared against Time.realtimeSinceStartup, which keeps
        /// counting even when the time scale is changed.
        /// </summary>
        int mGimbalTimeOut = 100;
        float mGimbalStartTime = 0;
        Coroutine mCheckTimeOutIEnumerator;

        /// <summary>
        /// Polls once per second until 100 real-time seconds have passed since the gimbal started.
        /// It fails the run only if the gimbal is still EProgress then. CalibrateEndStatus stops
        /// this coroutine, so a result that arrives first prevents the timeout prompt.
        /// </summary>
        private IEnumerator CheckGimbalTimeOut()
        {
            while (Time.realtimeSinceStartup - mGimbalStartTime < mGimbalTimeOut)
            {
                yield return new WaitForSeconds(1);
            }
            if(Time.realtimeSinceStartup - mGimbalStartTime >= mGimbalTimeOut && mGimbalCalibrateStatus == ECalibrateStatus.EProgress)
            {
                mGimbalCalibrateStatus = ECalibrateStatus.EFinish;
                CalibrateEndStatus(ECalibrateEndStatus.eFaild);
            }
        }

        /// <summary>
        /// Result of the gimbal start request. On success it sets step 6, shows the gimbal panel
        /// with progress 0 and starts the timeout watcher. On failure it clears the start guard and
        /// shows the failure prompt.
        /// </summary>
        private void OnGimbalStartStateCallback(bool status)
        {
            if (this == null || this.gameObject == null)
                return;
            if (status)
            {
                mGimbalCalibrateProgress = 0;
                CalibrateStepNum = 6;
                mGimbalCalibrateStatus = ECalibrateStatus.EProgress;
                Calibratting(ECalibrateStepType.EStepGimbal);
                mGimbalStartTime = Time.realtimeSinceStartup;
                mCheckTimeOutIEnumerator = StartCoroutine(CheckGimbalTimeOut());
            }
            else
            {
                mStartingCalibrate = false;
                CalibrateEndStatus(ECalibrateEndStatus.eFaild);
            }
        }

        private void OnGimbalCalibrateStatusCallBack(params object[] args)
        {
            // Only status events while the camera mount is in progress are handled. The status
            // is set to EFinish before the switch and IN_PROGRESS restores it, so later events
            // are ignored once a result has arrived.
            if (mGimbalCalibrateStatus != ECalibrateStatus.EProgress)
                return;
            mGimbalCalibrateStatus = ECalibrateStatus.EFinish;
            BRIREREL.GimbalCalibrationStatus status = (BRIREREL.GimbalCalibrationStatus)args[0];
            switch (status)
            {
                case BRIREREL.GimbalCalibrationStatus.IN_PROGRESS:
                    mGimbalCalibrateStatus = ECalibrateStatus.EProgress;
                    break;
                case BRIREREL.GimbalCalibrationStatus.CALIBRATION_FAILED:
                    CalibrateEndStatus(ECalibrateEndStatus.eFaild);
                    break;
                case BRIREREL.GimbalCalibrationStatus.IDLE:
                    CalibrateEndStatus(ECalibrateEndStatus.eSuccess);
                    break;
            }
        }

        /// <summary>
        /// Unboxes the progress as long first, because unboxing straight to int would throw for a
        /// boxed long, then narrows it to int for the slider.
        /// </summary>
        private void OnGimbalCalibrateProgressCallBack(params object[] args)
        {
            mGimbalCalibrateProgress = (int)(long)args[0];
            transform.Find("Calibratting").Find("Gimbal").GetComponent<Slider>().value = mGimbalCalibrateProgress;
        }

        /// <summary>
        /// Chooses between the waiting prompt and the calibrating panel for the current side. For
        /// any nonzero finish code, CaculateCalibrateSideStatus sets the step to matched sides plus
        /// one. So step 1 with a nonzero code means no step-type value shared a bit with the flag,
        /// and that case ends as failure.
        /// </summary>
        private void ChangeCalibrateStep()
        {
            
            ECalibrateStepType stepType = CorverIMUSideToCalibrateStep(mIMUCalibrateCurrSide);
            if (mCalibrateStepNum == 1 && mChassisCalibrateFinishCode != 0)
            {
                CalibrateEndStatus(ECalibrateEndStatus.eFaild);
                return;
            }
            Debug.Log("ChangeCalibrateStep:" + mCalibrateStepNum + " " + stepType);
            // With no side done yet, the current side is always shown as calibrating.
            if (mCalibrateStepNum == 1)
            {
                Calibratting(stepType);
                return;
            }
            bool currentsidestatus = false;
            if (mCalibrateStateDic.ContainsKey(stepType))
            {
                currentsidestatus = mCalibrateStateDic[stepType];
            }
            Debug.Log("ChangeCalibrateStep:------------------>currentsidestatus " + currentsidestatus);
            // A side that is already done shows the prompt for the next open side; an open side is
            // shown as calibrating.
            if (currentsidestatus)
            {
                WaitingCalibrate(stepType);
            }
            else
            {
                Calibratting(stepType);
            }
        }

        /// <summary>
        /// Shows the Waitting panel with the title and robot image of the next side to calibrate,
        /// and animates that side on the overlay.
        /// </summary>
        private void WaitingCalibrate(ECalibrateStepType stepType)
        {
            Debug.Log("WaitingCalibrate:" + stepType);
            transform.Find("Start").SetActive(false);
            transform.Find("Calibratting").SetActive(false);
            Transform waitTran = transform.Find("Waitting");
            waitTran.SetActive(true);


            ECalibrateStepType nextStepType = stepType;
            // Walks the side cycle from the given step while the side is done, at most 6 moves.
            // For example, from Front with Front and Left done, it stops at Back. The cap ends the
            // walk when every side in the Front, Left, Back, Right loop is done.
            for (int i = 0; mCalibrateStateDic[nextStepType] && i <= 5; i++)
            {
                nextStepType = GetNextCalibrateSide(nextStepType);
            }
            // If the walk still ended on a done side, it points to Horizontal when that one is
            // open, otherwise to the gimbal.
            if (mCalibrateStateDic[nextStepType])
            {
                if (!mCalibrateStateDic[ECalibrateStepType.EStepChassisHorizontal])
                {
                    nextStepType = ECalibrateStepType.EStepChassisHorizontal;
                }
                else
                {
                    nextStepType = ECalibrateStepType.EStepGimbal;
                }
            }
            Debug.Log("WaitingCalibrate: neststep:" + nextStepType);
            switch (nextStepType)
            {
                case ECalibrateStepType.EStepChassisHorizontal:
                    waitTran.Find("InfoTexts/TitleText").GetComponent<Text>().text = Languages.GetTextByKey("calibrate_waitting_horizongtal_title");
                    break;

                case ECalibrateStepType.EStepChassisFront:
                    waitTran.Find("InfoTexts/TitleText").GetComponent<Text>().text = Languages.GetTextByKey("calibrate_waitting_front_title");
                    break;

                case ECalibrateStepType.EStepChassisLeft:
                    waitTran.Find("InfoTexts/TitleText").GetComponent<Text>().text = Languages.GetTextByKey("calibrate_waitting_left_title");
                    break;

                case ECalibrateStepType.EStepChassisBack:
                    waitTran.Find("InfoTexts/TitleText").GetComponent<Text>().text = Languages.GetTextByKey("calibrate_waitting_back_title");
                    break;

                case ECalibrateStepType.EStepChassisRight:
                    waitTran.Find("InfoTexts/TitleText").GetComponent<Text>().text = Languages.GetTextByKey("calibrate_waitting_right_title");
                    break;

                case ECalibrateStepType.EStepGimbal:
                    waitTran.Find("InfoTexts/TitleText").GetComponent<Text>().text = Languages.GetTextByKey("calibrate_waitting_gimbal_title");
                    break;
            }
            waitTran.Find("RobotImage").GetComponent<Image>().sprite = GetCalibrateImageByCalibrateSide(nextStepType);

            SideFade(nextStepType);
        }

        /// <summary>
        /// Builds a Resources path per side, using the normal image for Horizontal, Gimbal and
        /// unlisted values. It appends "-ep" when the product type is EP, so both image sets must
        /// exist under Resources/UIs. Resources.Load returns null for a missing path, which leaves
        /// the image blank.
        /// </summary>
        private Sprite GetCalibrateImageByCalibrateSide(ECalibrateStepType stepType)
        {
            string imagename = "UIs/img-setting-calibration-nor";
            switch (stepType)
            {
                case ECalibrateStepType.EStepChassisHorizontal:
                    imagename = "UIs/img-setting-calibration-nor";
                    break;

                case ECalibrateStepType.EStepChassisFront:
                    imagename = "UIs/img-setting-calibration-front";
                    break;

                case ECalibrateStepType.EStepChassisLeft:
                    imagename = "UIs/img-setting-calibration-left";
                    break;

                case ECalibrateStepType.EStepChassisBack:
                    imagename = "UIs/img-setting-calibration-back";
                    break;

                case ECalibrateStepType.EStepChassisRight:
                    imagename = "UIs/img-setting-calibration-right";
                    break;

                case ECalibrateStepType.EStepGimbal:
                    imagename = "UIs/img-setting-calibration-nor";
                    break;
            }

            if (ProductIdentifyManager.defaultManager().ProductType == BRIRERELProductType.EP)
            {
                imagename += "-ep";
            }

            return Resources.Load<Sprite>(imagename);
        }

        /// <summary>
        /// Side order after Horizontal is Front, Left, Back, Right, then back to Front, so
        /// Horizontal is never returned. The gimbal and any other value map to themselves, which is
        /// why WaitingCalibrate caps its loop.
        /// </summary>
        private ECalibrateStepType GetNextCalibrateSide(ECalibrateStepType stepType)
        {
            ECalibrateStepType nextstep = stepType;
            switch (stepType)
            {
                case ECalibrateStepType.EStepChassisHorizontal:
                    nextstep = ECalibrateStepType.EStepChassisFront;
                    break;
                case ECalibrateStepType.EStepChassisFront:
                    nextstep = ECalibrateStepType.EStepChassisLeft;
                    break;
                case ECalibrateStepType.EStepChassisLeft:
                    nextstep = ECalibrateStepType.EStepChassisBack;
                    break;
                case ECalibrateStepType.EStepChassisBack:
                    nextstep = ECalibrateStepType.EStepChassisRight;
                    break;
                case ECalibrateStepType.EStepChassisRight:
                    nextstep = ECalibrateStepType.EStepChassisFront;
                    break;
            }
            return nextstep;
        }

        /// <summary>
        /// Shows the Calibratting panel and hides the Start and Waitting panels. The gimbal slider
        /// appears only for the gimbal step. The title is a shared prefix followed by the
        /// side-specific text.
        /// </summary>
        private void Calibratting(ECalibrateStepType stepType)
        {
            Debug.Log("Calibratting:" + stepType);
            transform.Find("Start").SetActive(false);
            Transform caliTran = transform.Find("Calibratting");
            transform.Find("Waitting").SetActive(false);
            caliTran.SetActive(true);

            caliTran.Find("Gimbal").SetActive(false);
            if (stepType == ECalibrateStepType.EStepGimbal)
            {
                caliTran.Find("Gimbal").SetActive(true);
                caliTran.Find("InfoTexts/TitleText").GetComponent<Text>().text = Languages.GetTextByKey("calibrate_calibratting_common_title") + Languages.GetTextByKey("calibrate_calibratting_gimbal_title");
                caliTran.Find("Gimbal").GetComponent<Slider>().value = mGimbalCalibrateProgress;
            }
            else
            {

                // Horizontal text is the default, so any unlisted step type still gets a title.
                string nextString = Languages.GetTextByKey("calibrate_calibratting_horizontal_title");
                switch (stepType)
                {
                    case ECalibrateStepType.EStepChassisHorizontal:
                        nextString = Languages.GetTextByKey("calibrate_calibratting_horizontal_title");
                        break;

                    case ECalibrateStepType.EStepChassisFront:
                        nextString = Languages.GetTextByKey("calibrate_calibratting_front_title");
                        break;

                    case ECalibrateStepType.EStepChassisLeft:
                        nextString = Languages.GetTextByKey("calibrate_calibratting_left_title");
                        break;

                    case ECalibrateStepType.EStepChassisBack:
                        nextString = Languages.GetTextByKey("calibrate_calibratting_back_title");
                        break;

                    case ECalibrateStepType.EStepChassisRight:
                        nextString = Languages.GetTextByKey("calibrate_calibratting_right_title");
                        break;
                }
                caliTran.Find("InfoTexts/TitleText").GetComponent<Text>().text = Languages.GetTextByKey("calibrate_calibratting_common_title") + nextString;
            }

            caliTran.Find("RobotImage").GetComponent<Image>().sprite = GetCalibrateImageByCalibrateSide(stepType);

            SideFade(stepType);

        }

        /// <summary>
        /// Every end path stops the gimbal timeout first, so the timeout cannot raise a second
        /// prompt after a result. Both prompts close the module view through OnOkClick when
        /// dismissed.
        /// </summary>
        private void CalibrateEndStatus(ECalibrateEndStatus status)
        {
            if (mCheckTimeOutIEnumerator != null)
                StopCoroutine(mCheckTimeOutIEnumerator);
            Debug.Log("CalibrateEndStatus:" + status);
            switch (status)
            {
                case ECalibrateEndStatus.eFaild:
                    InfoShow.ShowPrompt(Languages.GetTextByKey("calibrate_popup_result_faild_desc"), () =>
                    {
                        OnOkClick();
                    }, Languages.GetTextByKey("calibrate_popup_result_faild_title"), Languages.GetTextByKey("calibrate_popup_result_faild_btn"));
                    break;

                case ECalibrateEndStatus.eSuccess:
                    InfoShow.ShowPrompt(Languages.GetTextByKey("calibrate_popup_result_suc_desc"), () =>
                    {
                        OnOkClick();
                    }, Languages.GetTextByKey("calibrate_popup_result_suc_title"), Languages.GetTextByKey("calibrate_popup_result_suc_btn"));
                    break;
            }
        }

        /// <summary>
        /// Marks a step type done when its int value shares any bit with the flag, then sets the
        /// step number to the done count plus one. For example, a flag of 0 marks nothing and gives
        /// step 1. A step-type value of 0 can never be marked done.
        /// </summary>
        private void CaculateCalibrateSideStatus(int finishFlag)
        {
            int totalInNumber = 0;
            foreach (ECalibrateStepType stepType in Enum.GetValues(typeof(ECalibrateStepType)))
            {
                bool sideStatus = ((int)stepType & finishFlag) != 0;
                Debug.Log("CaculateCalibrateSideStatus: side:" + stepType + " status:" + sideStatus);
                mCalibrateStateDic[stepType] = sideStatus;
                if (sideStatus)
                    totalInNumber++;
            }
            CalibrateStepNum = totalInNumber + 1;
        }

        /// <summary>
        /// Maps the robot's current side to a step type; linear_all and any unknown value fall back
        /// to Horizontal.
        /// </summary>
        private ECalibrateStepType CorverIMUSideToCalibrateStep(IMUCalibrationCurrSide imuCalibrationCurrSide)
        {
            ECalibrateStepType stepType = ECalibrateStepType.EStepChassisHorizontal;
            switch (imuCalibrationCurrSide)
            {
                case IMUCalibrationCurrSide.linear_horizontal:
                    stepType = ECalibrateStepType.EStepChassisHorizontal;
                    break;
                case IMUCalibrationCurrSide.linear_forward:
                    stepType = ECalibrateStepType.EStepChassisFront;
                    break;
                case IMUCalibrationCurrSide.linear_left:
                    stepType = ECalibrateStepType.EStepChassisLeft;
                    break;
                case IMUCalibrationCurrSide.linear_backward:
                    stepType = ECalibrateStepType.EStepChassisBack;
                    break;
                case IMUCalibrationCurrSide.linear_right:
                    stepType = ECalibrateStepType.EStepChassisRight;
                    break;
                case IMUCalibrationCurrSide.linear_all:
                default:
                    break;

            }
            return stepType;
        }

        /// <summary>
        /// Hidden in EInit and EFinish. Otherwise each of the four side images is shown only when
        /// its side is done. The color is reset to opaque white, so an image left faded by an
        /// earlier SideFade tween is visible again.
        /// </summary>
        private void ShowCarSideStatus()
        {
            Debug.Log("ShowCarSideStatus:" + mChassisCalibrateStatus);
            if (mChassisCalibrateStatus == ECalibrateStatus.EInit || mChassisCalibrateStatus == ECalibrateStatus.EFinish)
            {
                transform.Find("CarSideStatus").SetActive(false);
                return;
            }
            transform.Find("CarSideStatus").SetActive(true);
            foreach (ECalibrateStepType stepType in Enum.GetValues(typeof(ECalibrateStepType)))
            {
                if (stepType == ECalibrateStepType.EStepChassisFront)
                {
                    if (mCalibrateStateDic[stepType])
                    {
                        transform.Find("CarSideStatus/front").SetActive(true);
                    }
                    else
                    {
                        transform.Find("CarSideStatus/front").SetActive(false);
                    }
                    transform.Find("CarSideStatus/front").GetComponent<Image>().color = UnityEngine.Color.white;
                }

                if (stepType == ECalibrateStepType.EStepChassisBack)
                {
                    if (mCalibrateStateDic[stepType])
                    {
                        transform.Find("CarSideStatus/back").SetActive(true);
                    }
                    else
                    {
                        transform.Find("CarSideStatus/back").SetActive(false);
                    }
                    transform.Find("CarSideStatus/back").GetComponent<Image>().color = UnityEngine.Color.white;
                }

                if (stepType == ECalibrateStepType.EStepChassisLeft)
                {
                    if (mCalibrateStateDic[stepType])
                    {
                        transform.Find("CarSideStatus/left").SetActive(true);
                    }
                    else
                    {
                        transform.Find("CarSideStatus/left").SetActive(false);
                    }
                    transform.Find("CarSideStatus/left").GetComponent<Image>().color = UnityEngine.Color.white;
                }
                if (stepType == ECalibrateStepType.EStepChassisRight)
                {
                    if (mCalibrateStateDic[stepType])
                    {
                        transform.Find("CarSideStatus/right").SetActive(true);
                    }
                    else
                    {
                        transform.Find("CarSideStatus/right").SetActive(false);
                    }
                    transform.Find("CarSideStatus/right").GetComponent<Image>().color = UnityEngine.Color.white;
                }
            }
        }

        /// <summary>
        /// The running side-blink animation; one exists at a time, because SideFade kills the
        /// previous one before starting a new one.
        /// </summary>
        Sequence mSideSequence;
        /// <summary>
        /// Redraws the overlay, kills any earlier blink, then forces the given side visible even
        /// when it is not done. It loops its alpha from 1 over 0.2 s to 0 over 0.3 s with no end
        /// (SetLoops(-1)). Horizontal and gimbal steps have no overlay image, so they only stop the
        /// previous blink.
        /// </summary>
        private void SideFade(ECalibrateStepType stepType)
        {
            ShowCarSideStatus();
            if (mSideSequence != null)
                mSideSequence.Kill();
            Debug.Log("SideFade: " + stepType);
            Image fadeImage = null;
            if (stepType == ECalibrateStepType.EStepChassisFront)
            {
                transform.Find("CarSideStatus/front").SetActive(true);
                fadeImage = transform.Find("CarSideStatus/front").GetComponent<Image>();
            }
            else if(stepType == ECalibrateStepType.EStepChassisBack)
            {
                transform.Find("CarSideStatus/back").SetActive(true);
                fadeImage = transform.Find("CarSideStatus/back").GetComponent<Image>();
            }
            else if(stepType == ECalibrateStepType.EStepChassisLeft)
            {
                transform.Find("CarSideStatus/left").SetActive(true);
                fadeImage = transform.Find("CarSideStatus/left").GetComponent<Image>();
            }
            else if(stepType == ECalibrateStepType.EStepChassisRight)
            {
                transform.Find("CarSideStatus/right").SetActive(true);
                fadeImage = transform.Find("CarSideStatus/right").GetComponent<Image>();
            }
            if(fadeImage != null)
            {
                mSideSequence = DOTween.Sequence();

                var sequence1 = fadeImage.DOFade(1, 0.2f);
                mSideSequence.Append(sequence1);

                var sequence2 = fadeImage.DOFade(0, 0.3f);
                mSideSequence.Append(sequence2);

                mSideSequence.SetLoops(-1);
            }
            
        }
    }
}
