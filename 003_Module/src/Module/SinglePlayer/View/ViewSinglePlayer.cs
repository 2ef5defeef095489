/*
 * Runs the single-player first-person screen. Awake adds two panels from Resources, Start
 * subscribes to robot, gamepad and challenger events on EventMachine, and OnDestroy unsubscribes
 * the same handlers. Button handlers send requests back out as events. A StateMachine keyed by the
 * nested State enum holds one current state (Safe, Zoom, Follow or CustomSkill) plus the global
 * states Dead and Challenger. The nested state classes show or hide children, found by path, in
 * Enter and Exit. Connection flags gate the button handlers, and custom-skill flags guard the send
 * and stop requests, whose results return through callbacks.
 */
using Base.TOOL;
using COMMON;
using DG.Tweening;
using BRIREREL;
using System;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Module.SinglePlayer.View
{
    /// <summary>
    /// Unity calls Awake, Start, Update and OnDestroy on this view, and every child it touches is
    /// found by a path string under its transform.
    /// </summary>
    public class ViewSinglePlayer : UIView
    {
        bool mIsPlay;
        /// <summary>
        /// Starts false and is set from Event_RobotIsConnect. The zoom, custom skill and
        /// auto-follow handlers show a warning toast instead of acting while it is false. Start
        /// asks for the current value by sending Event_GetRobotIsConnect.
        /// </summary>
        bool IsRobotConnect = false;
        bool IsClawConnect = false;
        bool IsArmConnect = false;
        /// <summary>
        /// Last dead flag derived from HP. OnRobotHPChange compares against it, so the Dead global
        /// state is set or removed only when the flag changes.
        /// </summary>
        bool mIsDead;
        /// <summary>
        /// Read only by OnOpenAutoFollowPanel, and only after the robot connection check has
        /// passed.
        /// </summary>
        bool IsGimbalConnect = false;
        /// <summary>
        /// Holds the last Event_RoboticArmControlMode value. The same handler enables or disables
        /// the zoom button's WinButtonClick to match.
        /// </summary>
        bool isInRoboticArmControlMode = false;

        /// <summary>
        /// Safe, Zoom, Follow and CustomSkill are used as the current state. Dead and Challenger
        /// are set as global states on top of it.
        /// </summary>
        protected enum State //状态机的状态
        {
            Safe,//正常功能可操作状态
            Follow,//跟随状态
            Zoom,//摄像机变焦状态
            Dead,//死亡状态
            CustomSkill,
            Challenger
        }

        /// <summary>
        /// Created in InitState, which Start calls, so Update and every handler that touches it
        /// depend on Start having run. The nested state classes reach it through root.
        /// </summary>
        protected StateMachine<ViewSinglePlayer> mStateMachine;

        /// <summary>
        /// Set true only by the success callback in OnSendCustomSkill, and cleared by OnRobotBuff.
        /// OnGamePadFn reads it to choose between the close button and the skill button.
        /// </summary>
        private bool IsCustomSkillRuning = false;
        /// <summary>
        /// True from the moment OnStopCustomSkill sends a stop until either a failed callback or
        /// the buff-removed event in OnRobotBuff. While it is true, both send and stop return
        /// early.
        /// </summary>
        private bool IsCustomSkillStoping = false;

        /// <summary>
        /// Both prefabs are loaded by resource name and parented under existing placeholder
        /// children. Renaming the clones lets later lookups such as
        /// ChallengerPanel/ViewChallenger/ChallengerButtons resolve, because Instantiate otherwise
        /// names them with a (Clone) suffix.
        /// </summary>
        private void Awake()
        {
            GameObject commonMediaPanelPrefab = Resources.Load<GameObject>("CommonMediaPanel");
            GameObject commonMediaPanel = (GameObject)Instantiate(commonMediaPanelPrefab, transform.Find("CommonMediaPanel"));
            commonMediaPanel.name = "CommonMediaPanel";

            GameObject viewChallengerPrefab = Resources.Load<GameObject>("ViewChallenger");
            GameObject viewChallengerView = (GameObject)Instantiate(viewChallengerPrefab, transform.Find("ChallengerPanel"));
            viewChallengerView.name = "ViewChallenger";
        }

        // Use this for initialization
        void Start()
        {
            // InitState runs before any registration or send below. The connection request sent
            // later may be answered through OnRobotIsConnect, which calls ChangeState on the
            // machine.
            InitState();

            // Each handler registered here is unregistered in OnDestroy with the same method, so
            // the counts match at seventeen.
            EventMachine.Register((Enum)SPEventID.Event_StatePlay, OnStatePlay);
            EventMachine.Register((Enum)SPEventID.Event_BloodEnable, OnBloodEnable);
            EventMachine.Register((Enum)SPEventID.Event_RobotBuff, OnRobotBuff);
            EventMachine.Register((Enum)SPEventID.Event_UI2AutoFollow, OnAutoFollow);
            EventMachine.Register((Enum)CommonEventID.Event_UIView_Open, OnSettingViewOpen);
            EventMachine.Register((Enum)CommonEventID.Event_UIView_Close, OnSettingViewClose);
            EventMachine.Register((Enum)CommonEventID.Event_RobotHPChange, OnRobotHPChange);
            EventMachine.Register((Enum)CommonEventID.Event_RobotClawConnect, OnRobotClawConnect);
            EventMachine.Register((Enum)CommonEventID.Event_RobotArmConnect, OnRobotArmConnect);
            EventMachine.Register((Enum)CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
            EventMachine.Register((Enum)CommonEventID.Event_RobotGimbalConnect, OnGimbalConnect);
            EventMachine.Register((Enum)CommonEventID.Event_RoboticArmControlPanel, OnOpenRoboticArmControlPanel);
            EventMachine.Register((Enum)CommonEventID.Event_GamePadMouseRightButton, OnGamePadMouseRightButton);
            EventMachine.Register((Enum)CommonEventID.Event_GamePadFn, OnGamePadFn);
            EventMachine.Register((Enum)Challenger.ChallengerEventID.StartChallengerMode, OnChallengerStateStart);
            EventMachine.Register((Enum)Challenger.ChallengerEventID.EndChallengerMode, OnChallengerStateEnd);
            EventMachine.Register((Enum)CommonEventID.Event_RoboticArmControlMode, OnRoboticArmControlMode);

            // Lets Unity report more than one touch at a time, so several on-screen controls can
            // be held together.
            Input.multiTouchEnabled = true;

            // The connection flag starts false and would otherwise stay false until the next
            // change event, so the current value is requested here.
            EventMachine.SendEvent((Enum)CommonEventID.Event_GetRobotIsConnect);

            // Paired with the false sent as the first step of OnDestroy.
            EventMachine.SendEvent((Enum)CommonEventID.Event_RobotEnterFPV, true);
            // Subscribing and then calling the handler with the current category and type sets the
            // arm panel for the product already identified, not only for later changes. OnDestroy
            // removes this subscription.
            ProductIdentifyManager.defaultManager().OnProductChangedAction += OnProductTypeChanged;
            OnProductTypeChanged(ProductIdentifyManager.defaultManager().Category, ProductIdentifyManager.defaultManager().ProductType);

            StatisticManager.Count(StatisticType.EnterSinglePlayer);
        }

        private void OnDestroy()
        {
            EventMachine.SendEvent((Enum)CommonEventID.Event_RobotEnterFPV, false);
            EventMachine.Unregister((Enum)SPEventID.Event_StatePlay, OnStatePlay);
            EventMachine.Unregister((Enum)SPEventID.Event_BloodEnable, OnBloodEnable);
            EventMachine.Unregister((Enum)SPEventID.Event_RobotBuff, OnRobotBuff);
            EventMachine.Unregister((Enum)SPEventID.Event_UI2AutoFollow, OnAutoFollow);
            EventMachine.Unregister((Enum)CommonEventID.Event_UIView_Open, OnSettingViewOpen);
            EventMachine.Unregister((Enum)CommonEventID.Event_UIView_Close, OnSettingViewClose);
            EventMachine.Unregister((Enum)CommonEventID.Event_RobotHPChange, OnRobotHPChange);
            EventMachine.Unregister((Enum)CommonEventID.Event_RobotClawConnect, OnRobotClawConnect);
            EventMachine.Unregister((Enum)CommonEventID.Event_RobotArmConnect, OnRobotArmConnect);
            EventMachine.Unregister((Enum)CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
            EventMachine.Unregister((Enum)CommonEventID.Event_RobotGimbalConnect, OnGimbalConnect);
            EventMachine.Unregister((Enum)CommonEventID.Event_RoboticArmControlPanel, OnOpenRoboticArmControlPanel);
            EventMachine.Unregister((Enum)CommonEventID.Event_RoboticArmControlMode, OnRoboticArmControlMode);
            EventMachine.Unregister((Enum)CommonEventID.Event_GamePadMouseRightButton, OnGamePadMouseRightButton);
            EventMachine.Unregister((Enum)CommonEventID.Event_GamePadFn, OnGamePadFn);
            EventMachine.Unregister((Enum)Challenger.ChallengerEventID.StartChallengerMode, OnChallengerStateStart);
            EventMachine.Unregister((Enum)Challenger.ChallengerEventID.EndChallengerMode, OnChallengerStateEnd);
            ProductIdentifyManager.defaultManager().OnProductChangedAction -= OnProductTypeChanged;
        }

        // Update is called once per frame
        void Update()
        {
            // Unity calls Start before the first Update, so the machine exists by the time this
            // line runs.
            mStateMachine.Update();
        }

        private void OnAutoFollow(params object[] args)
        {
            // Only a false value acts. It goes through OnOpenAutoFollowPanel(false), so the same
            // dead, connection and gimbal checks apply before the machine falls back to Safe. A
            // true value is ignored here.
            bool value = (bool)args[0];

            if (!value)
            {
                OnOpenAutoFollowPanel(false);
            }
        }

        private void OnRobotBuff(params object[] args)
        {
            int id = (int)args[0];
            bool show = (bool)args[1];
            // A hide of buff id 1600 while a skill runs ends the skill on the UI side. The flags
            // are cleared before CustomSkillCallBack(false). If that switch runs
            // StateCustomSkill.Exit, its OnStopCustomSkill call then finds IsCustomSkillRuning
            // false and returns without sending another stop.
            if (id == 1600 && show == false)
            {
                if (IsCustomSkillRuning == true)
                {
                    // DOKill(false) stops the endless spinner tween without snapping it to its end
                    // rotation.
                    transform.Find("CustomSkillPanel/Loading").DOKill(false);
                    transform.Find("CustomSkillPanel/Loading").gameObject.SetActive(false);
                    IsCustomSkillRuning = false;
                    IsCustomSkillStoping = false;
                    CustomSkillCallBack(false);
                }
            }
        }

        void OnSettingViewOpen(params object[] args)
        {
            ModuleType moduleType = (ModuleType)args[0];

            // Only the settings module pauses play. Other module types pass through untouched. The
            // pause is lifted by the matching close below or by BackToPlay.
            if (moduleType == ModuleType.MT_Setting)
            {
                EventMachine.SendEvent((Enum)SPEventID.Event_UI2Pause, true);
            }
        }

        void OnSettingViewClose(params object[] args)
        {
            ModuleType moduleType = (ModuleType)args[0];

            if (moduleType == ModuleType.MT_Setting)
            {
                EventMachine.SendEvent((Enum)SPEventID.Event_UI2Pause, false);
            }
        }


        void OnStatePlay(params object[] args)
        {
            mIsPlay = true;
        }

        void OnRobotHPChange(params object[] args)
        {
            float hp = (float)args[0];

            // HP is compared against exactly zero, so any positive value counts as alive. Example:
            // HP 0 while mIsDead is false forces Safe and adds Dead. A later HP of 50 removes
            // Dead. Repeated zeros do nothing because mIsDead already matches.
            Boolean deadBool = (hp == 0);
            if (mIsDead != deadBool)
            {
                if (deadBool)
                {
                    // Dropping to Safe first leaves Zoom, Follow or CustomSkill before the Dead
                    // overlay is added on top.
                    mStateMachine.ChangeState((Enum)State.Safe);
                    mStateMachine.SetGlobalState((Enum)State.Dead);
                }
                else
                {
                    mStateMachine.RemoveGlobalState(mStateMachine.Get((Enum)State.Dead));
                }
            }
            mIsDead = deadBool;
        }

        private void OnRobotClawConnect(params object[] args)
        {
            bool ret = (bool)args[0];
            IsClawConnect = ret;
        }

        private void OnRobotArmConnect(params object[] args)
        {
            bool ret = (bool)args[0];
            IsArmConnect = ret;
        }

        private void OnRobotIsConnect(params object[] args)
        {
            bool ret = (bool)args[0];
            // Any connection report, true or false, resets the current state to Safe before the
            // flag is stored.
            mStateMachine.ChangeState((Enum)State.Safe);
            IsRobotConnect = ret;
        }

        private void OnGimbalConnect(params object[] args)
        {
            bool ret = (bool)args[0];
            IsGimbalConnect = ret;
        }

        private void OnOpenRoboticArmControlPanel(params object[] args)
        {
            var isOpen = (bool)args[0];
            // FirePanel is hidden while the robotic arm panel is open and shown again when it
            // closes.
            if (isOpen)
            {
                transform.Find("FirePanel").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("FirePanel").gameObject.SetActive(true);
            }
        }

        private void OnRoboticArmControlMode(params object[] args)
        {
            // The local has the same name as the field, so the field is written through this.
            var isInRoboticArmControlMode = (bool)args[0];

            this.isInRoboticArmControlMode = isInRoboticArmControlMode;
            if (this.isInRoboticArmControlMode)
            {
                // Only the WinButtonClick component is toggled. The Button and its GameObject stay
                // as they are. The null check covers a zoom button that has no such component.
                var comp = transform.Find("ButtonDigitalZoom").GetComponent<WinButtonClick>();
                if (comp != null)
                {
                    comp.enabled = false;
                }
            }
            else
            {
                var comp = transform.Find("ButtonDigitalZoom").GetComponent<WinButtonClick>();
                if (comp != null)
                {
                    comp.enabled = true;
                }
            }
        }

        private void OnProductTypeChanged(BRIRERELProductCategory category, BRIRERELProductType productType)
        {
            // EP turns the arm panel on, and None and S1 turn it off. Any other product type
            // leaves the panel as it was.
            if (productType == BRIRERELProductType.EP)
            {
                transform.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(true);
            }
            else if (productType == BRIRERELProductType.None || productType == BRIRERELProductType.S1)
            {
                transform.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(false);
            }
        }

        //返回
        public void BackToPlay()
        {
            // Unpauses before the slide-out starts, rather than after it completes.
            EventMachine.SendEvent((Enum)SPEventID.Event_UI2Pause, false);

            // FG stays shown for the length of the tween. It is hidden, together with the whole
            // PausePanel, in OnComplete.
            transform.Find("PausePanel/FG").gameObject.SetActive(true);
            // The target x is minus half the panel width. Example: a 600-wide BgImage slides to
            // (-300, 0) over 0.3 seconds. The width is cast to int before halving, so 601.5 gives
            // -300.5.
            var width = (int)transform.Find("PausePanel/BgImage").GetComponent<RectTransform>().rect.width;
            var rectTrans = transform.Find("PausePanel/BgImage").GetComponent<RectTransform>();
            DOTween.To(() => rectTrans.anchoredPosition, v => rectTrans.anchoredPosition = v, new Vector2(-width / 2f, 0), 0.3f)
            .OnComplete(() =>
            {
                transform.Find("PausePanel/FG").gameObject.SetActive(false);
                transform.Find("PausePanel").gameObject.SetActive(false);
            });
        }

        //返回大厅
        public void BackToMenu()
        {
            // Shows a confirmation first. Only the yes action resets to Safe, leaving the active
            // state before Event_UIEnd is sent. The no action is null.
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("single_play_quit_info"),
                () =>
                {
                    mStateMachine.ChangeState((Enum)State.Safe);
                    EventMachine.SendEvent((Enum)SPEventID.Event_UIEnd);
                }
                , null
                , Languages.GetTextByKey("common_popup_title_tip")
                , Languages.GetTextByKey("single_play_quit_yes")
                , Languages.GetTextByKey("single_play_quit_no"));
        }

        //打开设置
        public void OpenSetting()
        {
            // Uses the same event that OnSettingViewOpen listens to. If this view's own
            // subscription receives it, the pause request follows from there.
            EventMachine.SendEvent((Enum)CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }

        //关闭射击
        public void OnChallengerClosed(params object[] args)
        {
            var isChallengerOpen = (bool)args[0];
            // Switches to Safe whatever the bool argument holds.
            mStateMachine.ChangeState((Enum)State.Safe);
        }

        public void SetCameraType(int type)
        {
            // Passes the int straight through as the event argument. No range check is made here.
            EventMachine.SendEvent((Enum)SPEventID.Event_UI2RobotCameraMode, type);
        }

        //放大缩小
        public void OnCameraDigitalZoom()
        {
            if (!IsRobotConnect)
            {
                Toast.MakeMessage(Languages.GetTextByKey("single_device_not_connect"), ToastSheme.Warning);
                return;
            }

            // Works as a toggle: from Zoom it goes to Safe, and from any other current state
            // (Safe, Follow or CustomSkill) it goes to Zoom.
            bool zoomStateActive = mStateMachine.CurrentStateKey().Equals(State.Zoom);
            mStateMachine.ChangeState((Enum)(zoomStateActive ? State.Safe : State.Zoom));
        }

        //自动跟随显示与否
        void ButtonAutoFollowShow(bool value)
        {
            // InfoText is optional and looked up with a null check, while Button and Image are
            // required. Hiding disables interaction and drawing but leaves the GameObject active.
            if (transform.Find("ButtonAutoFollow/InfoText") != null)
            {
                transform.Find("ButtonAutoFollow/InfoText").gameObject.SetActive(value);
            }

            transform.Find("ButtonAutoFollow").GetComponent<Button>().interactable = value;
            transform.Find("ButtonAutoFollow").GetComponent<Image>().enabled = value;
        }

        //自动技能按钮显示或隐藏
        void ButtonCustomSkillShow(bool value)
        {
            // Same pattern as ButtonAutoFollowShow, applied to the custom skill button.
            if (transform.Find("ButtonCustomSkill/InfoText") != null)
            {
                transform.Find("ButtonCustomSkill/InfoText").gameObject.SetActive(value);
            }

            transform.Find("ButtonCustomSkill").GetComponent<Button>().interactable = value;
            transform.Find("ButtonCustomSkill").GetComponent<Image>().enabled = value;
        }

        void CustomSkillCallBack(bool isOn)
        {
            // Called from the send callback with true and from OnRobotBuff with false.
            if (isOn)
            {
                mStateMachine.ChangeState((Enum)State.CustomSkill);
            }
            else
            {
                mStateMachine.ChangeState((Enum)State.Safe);
            }
        }

        //发送自动技能
        public void OnSendCustomSkill()
        {
            if (!IsRobotConnect)
            {
                Toast.MakeMessage(Languages.GetTextByKey("single_device_not_connect"), ToastSheme.Warning);
                return;
            }

            // A send is ignored while a skill is running or a stop is still pending.
            if (IsCustomSkillStoping == true || IsCustomSkillRuning == true)
            {
                return;
            }

            // Looks up the project bound to skill index "0". Without one, an error toast is shown
            // and nothing is sent.
            var customProjectData = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.ProjectBySkillIndex("0");
            if (customProjectData != null)
            {
                Action<bool> callback = (bool result) =>
                {
                    if (result == true)
                    {
                        // Only the first success switches state. IsCustomSkillRuning guards it, so
                        // a repeated success callback does not re-enter CustomSkill. A failure
                        // shows an error toast and leaves both flags unchanged.
                        if (IsCustomSkillRuning == false)
                        {
                            IsCustomSkillRuning = true;
                            CustomSkillCallBack(true);
                        }
                    }
                    else
                    {
                        Toast.MakeMessage(Languages.GetTextByKey("popup_APM_send_failed"), ToastSheme.Error);
                    }
                };
                // Event_UI2RobotCustomSkill carries true to start and false to stop, each followed
                // by its callback.
                EventMachine.SendEvent((Enum)SPEventID.Event_UI2RobotCustomSkill, true, callback);
            }
            else
            {
                Toast.MakeMessage(Languages.GetTextByKey("popup_APM_desc"), ToastSheme.Error);
            }
        }

        //结束自动技能
        public void OnStopCustomSkill()
        {
            // Stopping needs a running skill and no stop already pending.
            if (IsCustomSkillStoping == true || IsCustomSkillRuning == false)
            {
                return;
            }

            Action<bool> callback = (bool result) =>
            {
                // Only failure is handled. It clears the stopping flag and hides the spinner so
                // another stop can be tried. On success both flags stay set until OnRobotBuff
                // clears them.
                if (result == false)
                {
                    IsCustomSkillStoping = false;
                    transform.Find("CustomSkillPanel/Loading").DOKill(false);
                    transform.Find("CustomSkillPanel/Loading").gameObject.SetActive(false);

                    Debug.LogError(Languages.GetTextByKey("popup_APM_stop_failed"));
                }
            };
            IsCustomSkillStoping = true;
            transform.Find("CustomSkillPanel/Loading").gameObject.SetActive(true);
            // Rotation is reset and any earlier tween is killed before starting an endless linear
            // spin of 360 degrees per second. This keeps a tween from a previous stop from running
            // alongside the new one.
            transform.Find("CustomSkillPanel/Loading").GetComponent<RectTransform>().rotation = Quaternion.identity;
            transform.Find("CustomSkillPanel/Loading").DOKill(false);
            transform.Find("CustomSkillPanel/Loading").DORotate(Vector3.forward * 360, 1, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);

            // The request is sent after the stopping flag and spinner are set, so a callback that
            // fails at once clears them and they stay cleared.
            EventMachine.SendEvent((Enum)SPEventID.Event_UI2RobotCustomSkill, false, callback);
        }

        //机甲复活
        public void OnRobotRevived()
        {
            // Only requests revival. The Dead global state is removed later, when an HP change
            // reports a non-zero value.
            EventMachine.SendEvent((Enum)SPEventID.Event_RobotRevied);
        }

        //跟随
        public void OnOpenAutoFollowPanel(bool value)
        {
            // While Dead is active this returns silently, without any toast. The robot check comes
            // before the gimbal check, so an unconnected robot shows only the first warning.
            if (mStateMachine.IsGlobalStateActive((Enum)State.Dead)) return;
            if (!IsRobotConnect)
            {
                Toast.MakeMessage(Languages.GetTextByKey("single_device_not_connect"), ToastSheme.Warning);
                return;
            }
            if (!IsGimbalConnect)
            {
                Toast.MakeMessage(Languages.GetTextByKey("single_tracking_gimbal_not_connected"), ToastSheme.Warning);
                return;
            }
            if (value)
            {
                mStateMachine.ChangeState((Enum)State.Follow);
            }
            else
            {
                mStateMachine.ChangeState((Enum)State.Safe);
            }
        }

        /// <summary>
        /// The claw panel's two sliders (ClawSlider: back to the middle when let go) give how fast
        /// the claw opens or closes and moves up or down.
        /// </summary>
        public void OnControlClaw()
        {
            // Sends both slider values in one event, open/close first and then up/down, each time
            // it is called.
            EventMachine.SendEvent((Enum)SPEventID.Event_UI2RobotControlClaw,
                transform.Find("ClawPanel/OpenCloseSlider").GetComponent<Slider>().value,
                transform.Find("ClawPanel/UpDownSlider").GetComponent<Slider>().value);
        }

        public void OnControlClawToggle()
        {
        }

        public void OnOpenChallenger()
        {
            // Shows the instance that Awake placed and renamed under ChallengerPanel.
            transform.Find("ChallengerPanel/ViewChallenger").gameObject.SetActive(true);
        }

        public void OnGamePadMouseRightButton(params object[] args)
        {
            bool ret = (bool)args[0];
            // A press of the gamepad's right mouse button acts as a click on the zoom button. A
            // false value does nothing.
            if (ret)
            {
                WinButtonClick.ButtonInvoke(transform.Find("ButtonDigitalZoom").GetComponent<Button>());
            }
        }

        public void OnGamePadFn(params object[] args)
        {
            bool ret = (bool)args[0];
            if (ret)
            {
                // Fn acts as a toggle. While a skill runs it presses the panel's Close button, and
                // otherwise it presses the custom skill button.
                if (IsCustomSkillRuning == true)
                {
                    WinButtonClick.ButtonInvoke(transform.Find("CustomSkillPanel/Close").GetComponent<Button>());
                }
                else
                {
                    WinButtonClick.ButtonInvoke(transform.Find("ButtonCustomSkill").GetComponent<Button>());
                }
            }
        }

        void OnBloodEnable(params object[] args)
        {
            Debug.Log("OnBloodEnable");
            int type = (int)args[0];

            // Only type 1 shows the HP panel. Any other value hides it.
            transform.Find("HPPanel").gameObject.SetActive((type == 1) ? true : false);
        }

        public void OnOpenManualSafety(bool value)
        {
            // The OFF and ON labels are swapped to match the value before it is forwarded.
            transform.Find("PausePanel/BgImage/ManualSafetyButton/Text_OFF").gameObject.SetActive(!value);
            transform.Find("PausePanel/BgImage/ManualSafetyButton/Text_ON").gameObject.SetActive(value);

            EventMachine.SendEvent((Enum)SPEventID.Event_UI2ManualSafety, value);
        }

        public void OnChallengerStateStart(params object[] args)
        {
            // Challenger mode starts only from Safe. A start event during Zoom, Follow or
            // CustomSkill is ignored.
            if (!mStateMachine.CurrentStateKey().Equals(State.Safe)) return;
            mStateMachine.SetGlobalState((Enum)State.Challenger);
            HideAllUI(true);
        }

        public void OnChallengerStateEnd(params object[] args)
        {
            // Removes the Challenger global state and restores the FPV screen order, whatever the
            // current state is.
            mStateMachine.RemoveGlobalState(mStateMachine.Get((Enum)State.Challenger));
            HideAllUI(false);
        }

        void HideAllUI(bool hide)
        {
            if (hide)
            {
                // UI siblings later in order draw on top. Hiding moves FPVScreen to just before
                // ChallengerPanel, so everything ordered between them now sits behind it. Example:
                // FPVScreen at 0 and ChallengerPanel at 5 gives FPVScreen index 4, and
                // ChallengerPanel shifts to 5.
                int siblingIndex = transform.Find("ChallengerPanel").GetSiblingIndex();
                transform.Find("FPVScreen").SetSiblingIndex(siblingIndex - 1);
            }
            else
            {
                // Putting FPVScreen first lets every other sibling draw over it again.
                transform.Find("FPVScreen").SetAsFirstSibling();
            }
        }

        void InitState()
        {
            // All six states are registered before Safe is made current. Dead and Challenger are
            // fetched again by key through Get when they are removed as global states.
            mStateMachine = new StateMachine<ViewSinglePlayer>(this);
            mStateMachine.Add((Enum)State.Safe, new StateSafe());
            mStateMachine.Add((Enum)State.Zoom, new StateZoom());
            mStateMachine.Add((Enum)State.Follow, new StateFollow());
            mStateMachine.Add((Enum)State.CustomSkill, new StateCustomSkill());
            mStateMachine.Add((Enum)State.Challenger, new StateChallenger());
            mStateMachine.Add((Enum)State.Dead, new StateDead());

            mStateMachine.SetCurrentState((Enum)State.Safe);
        }


        /// <summary>
        /// Has only Enter. It restores the controls the other states hide. SettingButton and the
        /// auto-follow button stay hidden while Challenger is active, but the zoom, custom skill
        /// and challenger buttons always come back.
        /// </summary>
        class StateSafe : State<ViewSinglePlayer>
        {
            public override void Enter(ViewSinglePlayer root)
            {
                if (!root.mStateMachine.IsGlobalStateActive((Enum)State.Challenger))
                {
                    root.ButtonAutoFollowShow(true);
                    root.transform.Find("SettingButton").gameObject.SetActive(true);
                }
                else
                {
                    root.transform.Find("SettingButton").gameObject.SetActive(false);
                }

                root.transform.Find("ButtonDigitalZoom").gameObject.SetActive(true);
                root.ButtonCustomSkillShow(true);
                root.transform.Find("ChallengerPanel/ViewChallenger/ChallengerButtons").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Enter stores mRoot for use in Exit and sends 400 as the digital zoom value. Exit sends
        /// 100. Exit does not reshow the buttons Enter hid; the next state's Enter decides them, as
        /// StateSafe does.
        /// </summary>
        class StateZoom : State<ViewSinglePlayer>
        {
            private ViewSinglePlayer mRoot;

            public override void Enter(ViewSinglePlayer root)
            {
                mRoot = root;
                mRoot.GetComponent<Animator>().Play("ZoomStateOpen");
                // The button is fully opaque while zoomed. Exit sets it back to half alpha.
                mRoot.transform.Find("ButtonDigitalZoom").GetComponent<Image>().color = new Color(1, 1, 1, 1.0f);
                root.transform.Find("ButtonDigitalZoom").gameObject.SetActive(true);
                root.ButtonAutoFollowShow(false);
                root.ButtonCustomSkillShow(false);
                root.transform.Find("SettingButton").gameObject.SetActive(false);
                root.transform.Find("ChallengerPanel/ViewChallenger/ChallengerButtons").gameObject.SetActive(false);
                EventMachine.SendEvent((Enum)SPEventID.Event_UI2RobotCameraDigitalZoom, 400);
            }

            public override void Exit(ViewSinglePlayer root)
            {
                mRoot.GetComponent<Animator>().Play("ZoomStateClose");
                mRoot.transform.Find("ButtonDigitalZoom").GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                EventMachine.SendEvent((Enum)SPEventID.Event_UI2RobotCameraDigitalZoom, 100);
            }

        }

        /// <summary>
        /// Enter hides the reticle, robot info, audio and arm panels along with the buttons. Exit
        /// reshows the panels, but the buttons are left to the next state's Enter.
        /// </summary>
        class StateFollow : State<ViewSinglePlayer>
        {
            private ViewSinglePlayer mRoot;

            public override void Enter(ViewSinglePlayer root)
            {
                mRoot = root;
                mRoot.GetComponent<Animator>().Play("FollowStateOpen");

                {
                    // A new instance is made on each Enter. The destroy loop in Exit keeps
                    // instances from piling up.
                    GameObject prefab = Resources.Load<GameObject>("FollowPanel");
                    Instantiate(prefab, mRoot.transform.Find("FollowPanel"));
                }

                root.transform.Find("ButtonDigitalZoom").gameObject.SetActive(false);
                root.ButtonAutoFollowShow(false);
                root.ButtonCustomSkillShow(false);
                root.transform.Find("SettingButton").gameObject.SetActive(false);
                root.transform.Find("ChallengerPanel/ViewChallenger/ChallengerButtons").gameObject.SetActive(false);
                root.transform.Find("ReticlePanel").gameObject.SetActive(false);
                root.transform.Find("RobotInfoNode").gameObject.SetActive(false);
                root.transform.Find("RecordAudioPanel").gameObject.SetActive(false);
                root.transform.Find("RoboticArmControlPanelRoot").gameObject.SetActive(false);

            }

            public override void Exit(ViewSinglePlayer root)
            {
                // Runs from the last child to the first, and every child under FollowPanel is
                // destroyed, including any that Enter did not create.
                for (int i = root.transform.Find("FollowPanel").childCount - 1; i >= 0; i--)
                {
                    Destroy(root.transform.Find("FollowPanel").GetChild(i).gameObject);
                }
                root.transform.Find("ReticlePanel").gameObject.SetActive(true);
                root.transform.Find("RobotInfoNode").gameObject.SetActive(true);
                mRoot.GetComponent<Animator>().Play("FollowStateClose");
                root.transform.Find("RecordAudioPanel").gameObject.SetActive(true);
                root.transform.Find("RoboticArmControlPanelRoot").gameObject.SetActive(true);
            }
        }

        class StateCustomSkill : State<ViewSinglePlayer>
        {
            private ViewSinglePlayer mRoot;

            public override void Enter(ViewSinglePlayer root)
            {
                mRoot = root;

                OpenCustomSkillPanel(true);

                // 先把提示信息清空
                mRoot.transform.Find("CustomSkillPanel/ProgramStatus").GetComponent<Text>().text = "";

                Debug.Log("StateCustomSkill Enter");

                root.transform.Find("ButtonDigitalZoom").gameObject.SetActive(false);
                root.ButtonAutoFollowShow(false);
                root.ButtonCustomSkillShow(false);
                root.transform.Find("SettingButton").gameObject.SetActive(false);
                root.transform.Find("ChallengerPanel/ViewChallenger/ChallengerButtons").gameObject.SetActive(false);
            }

            public override void Exit(ViewSinglePlayer root)
            {
                // Exit also sends a stop through OnStopCustomSkill. That call returns early if the
                // skill is no longer running or a stop is pending, as happens after OnRobotBuff
                // has ended it.
                OpenCustomSkillPanel(false);

                root.OnStopCustomSkill();
            }

            private void OpenCustomSkillPanel(bool bShow)
            {
                // Showing activates the panel and plays the open animation. Hiding only plays the
                // close animation and leaves the panel active. The Animator is optional here.
                var panel = mRoot.transform.Find("CustomSkillPanel");
                var canvasGroup = panel.GetComponent<CanvasGroup>();
                if (bShow == true)
                {
                    panel.gameObject.SetActive(true);
                    var animator = mRoot.gameObject.GetComponent<Animator>();
                    if (animator != null)
                    {
                        animator.Play("AutoSkillStateOpen");
                    }
                }
                else
                {
                    var animator = mRoot.gameObject.GetComponent<Animator>();
                    if (animator != null)
                    {
                        animator.Play("AutoSkillStateClose");
                    }
                }
            }
        }


        /// <summary>
        /// Runs as a global state. Enter subscribes to ReadyAnimaEnd and Exit unsubscribes. Both
        /// play their animations on Animator layer 1.
        /// </summary>
        class StateChallenger : State<ViewSinglePlayer>
        {
            private ViewSinglePlayer mRoot;
            private bool mIsHPPanelOpen;

            public override void Enter(ViewSinglePlayer root)
            {
                EventMachine.Register((Enum)Challenger.ChallengerEventID.ReadyAnimaEnd, OnReadyAnimEnd);

                mRoot = root;
                mRoot.GetComponent<Animator>().Play("ChallengerStateOpen", 1);
                // Remembers whether HPPanel was showing on entry. Example: if it was active, it is
                // hidden now and shown again on exit. If it was inactive, Exit leaves it as it
                // finds it.
                mIsHPPanelOpen = mRoot.transform.Find("HPPanel").gameObject.activeSelf;
                if (mIsHPPanelOpen)
                {
                    mRoot.transform.Find("HPPanel").gameObject.SetActive(false);
                }
                root.ButtonAutoFollowShow(false);
                root.transform.Find("SettingButton").gameObject.SetActive(false);
                root.transform.Find("RecordAudioPanel").gameObject.SetActive(false);
                root.transform.Find("RoboticArmControlPanelRoot").gameObject.SetActive(false);
            }

            public override void Exit(ViewSinglePlayer root)
            {
                mRoot.GetComponent<Animator>().Play("ChallengerStateClose", 1);
                if (mIsHPPanelOpen)
                {
                    mRoot.transform.Find("HPPanel").gameObject.SetActive(true);
                }

                EventMachine.Unregister((Enum)Challenger.ChallengerEventID.ReadyAnimaEnd, OnReadyAnimEnd);
                root.ButtonAutoFollowShow(true);
                root.transform.Find("SettingButton").gameObject.SetActive(true);
                root.transform.Find("RecordAudioPanel").gameObject.SetActive(true);
                root.transform.Find("RoboticArmControlPanelRoot").gameObject.SetActive(true);
            }

            public void OnGameFinish(params object[] args)
            {
                // Leaves Zoom through the zoom toggle, or requests a custom skill stop, depending
                // on the current state. Other states are left alone.
                if (mRoot.mStateMachine.CurrentStateKey().Equals(State.Zoom))
                {
                    mRoot.OnCameraDigitalZoom();
                }
                else if (mRoot.mStateMachine.CurrentStateKey().Equals(State.CustomSkill))
                {
                    mRoot.OnStopCustomSkill();
                }
            }

            public void OnReadyAnimEnd(params object[] args)
            {
                // Once the ready animation ends, FPVScreen goes back to first sibling even though
                // Challenger is still active.
                mRoot.HideAllUI(false);
            }
        }

        /// <summary>
        /// Global state while HP is zero. Enter hides the joystick and the auto-follow button,
        /// shows RevivedPanel and sends a control lock. Exit reverses each of these and sends the
        /// unlock.
        /// </summary>
        class StateDead : State<ViewSinglePlayer>
        {
            public override void Enter(ViewSinglePlayer root)
            {
                root.ButtonAutoFollowShow(false);
                root.transform.Find("JoystickPanel").gameObject.SetActive(false);
                root.transform.Find("RevivedPanel").gameObject.SetActive(true);
                EventMachine.SendEvent((Enum)CommonEventID.Event_RobotLockControl, true);
            }

            public override void Exit(ViewSinglePlayer root)
            {
                root.ButtonAutoFollowShow(true);
                root.transform.Find("JoystickPanel").gameObject.SetActive(true);
                root.transform.Find("RevivedPanel").gameObject.SetActive(false);
                EventMachine.SendEvent((Enum)CommonEventID.Event_RobotLockControl, false);
            }
        }
    }
}
