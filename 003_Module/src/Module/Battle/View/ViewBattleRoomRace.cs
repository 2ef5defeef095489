/*
 * Drives the pre-race room screen: the player list, room settings, ready button, countdown and the
 * slide-out first-person view. Input and output go through EventMachine. Awake registers six
 * handlers that OnDestroy removes, incoming events rebuild rows or settings, and the button
 * handlers only send requests back out. Ready state lives in a small state machine whose UnReady
 * and Ready states unlock or lock the TopBar, RoomSettingPanel, FPVButton and sibling
 * RobotInfoNode buttons. The state changes only when RoomReadySuccess arrives, not when the button
 * is pressed. Most lookups use fixed Transform.Find paths, so renaming a child in the prefab makes
 * them return null.
 */
using System;
using Base.TOOL;
using DG.Tweening;
using UnityEngine;
using COMMON;
using Module.Battle.System;
using UnityEngine.UI;

namespace Module.Battle.View
{
    public class ViewBattleRoomRace : MonoBehaviour
    {
        /// <summary>
        /// Handle of the running countdown coroutine, kept so that an unready player update can
        /// stop it; it is null until the first countdown starts.
        /// </summary>
        private Coroutine CountDown;

        /// <summary>
        /// Holds the ready state; OnUpdateLobbyPlayer casts its current key back to State to choose
        /// which label to restore.
        /// </summary>
        private StateMachine<ViewBattleRoomRace> mStateMachine;
        /// <summary>
        /// Last value received from FPVPanelExpandUI; true means the side panels are slid off
        /// screen.
        /// </summary>
        private bool IsFPVExpand = false;
        /// <summary>
        /// Duration in seconds of every panel tween in PlayRoomFPVExpand; all five share it, so
        /// they finish together.
        /// </summary>
        const float AnimTime = 0.3f;

        enum State
        {
            Init,   //初始状态
            UnReady,
            Ready,
            Exit    //离开 
        }

        void Awake()
        {
            //初始化状态机
            InitilizeStateMachine();

            // Each registration here has a matching Unregister in OnDestroy; keep the two lists in
            // step so that no handler stays registered after the view is gone.
            EventMachine.Register(BattleEventID.EventID_UpdateLobbyPlayer, OnUpdateLobbyPlayer);
            EventMachine.Register(BattleEventID.EventID_DestroyLobbyPlayer, OnDestroyLobbyPlayer);
            EventMachine.Register(BattleEventID.EventID_StartRoomCountdown, OnStartRoomCountdown);
            EventMachine.Register(BattleEventID.EventID_RoomReadySuccess, OnRoomReadySuccess);
            EventMachine.Register(BattleRaceEventID.EventID_UpdateRoomUI, OnUpdateRoomUI);
            EventMachine.Register(BattleEventID.EventID_FPVPanelExpandUI, OnFPVExpandUI);
            // The settings panel is created under its node and renamed so that the path in
            // OnBattleParamButtonClick finds it, since Instantiate would otherwise add a (Clone)
            // suffix. It stays hidden until that button is clicked.
            var load = Resources.Load<GameObject>("BattleViews/BattleParamSettingPanel");
            var go = Instantiate(load, transform.Find("BattleParamSettingPanelNode"));
            go.name = "BattleParamSettingPanel";
            go.SetActive(false);
        }

        void OnDestroy()
        {
            EventMachine.Unregister(BattleEventID.EventID_UpdateLobbyPlayer, OnUpdateLobbyPlayer);
            EventMachine.Unregister(BattleEventID.EventID_DestroyLobbyPlayer, OnDestroyLobbyPlayer);
            EventMachine.Unregister(BattleEventID.EventID_StartRoomCountdown, OnStartRoomCountdown);
            EventMachine.Unregister(BattleEventID.EventID_RoomReadySuccess, OnRoomReadySuccess);
            EventMachine.Unregister(BattleRaceEventID.EventID_UpdateRoomUI, OnUpdateRoomUI);
            EventMachine.Unregister(BattleEventID.EventID_FPVPanelExpandUI, OnFPVExpandUI);
        }

        void Start()
        {
            // RobotInfoNode is a sibling under the same parent; the ready states also reach it
            // through transform.parent to lock or unlock its buttons.
            transform.parent.Find("RobotInfoNode").gameObject.SetActive(true);
            EventMachine.SendEvent(BattleRaceEventID.EventID_SomeOneEnterRoom);
            // The race guide opens by itself only while the BattleRaceGuide count is 0; counting
            // it right after means later visits skip it.
            if (StatisticManager.GetStatisticValue(StatisticType.BattleRaceGuide) == 0)
            {
                OnRaceGuideButtonClick();
                StatisticManager.Count(StatisticType.BattleRaceGuide);
            }
        }

        void OnUpdateLobbyPlayer(object[] args)
        {
            // Argument order is fixed: id (uint), name, host, ready, robotId, avatar id, isSelf,
            // color index. Unboxing needs the exact types, so sending an int id throws
            // InvalidCastException.
            uint id = (uint)args[0];
            string name = (string)args[1];
            bool host = (bool)args[2];
            bool isReady = (bool)args[3];
            int robotId = (int)args[4];
            int avatarID = (int)args[5];
            bool isSelf = (bool)args[6];
            int colorIndex = (int)args[7];
            Transform content = transform.Find("PlayersInfo/Players/Viewport/Content");
            Transform trans = content.Find("Player" + (uint)args[0]);
            // When no row exists for this id, the hidden PlayerInfo template is cloned and named
            // Player plus the id, so later updates and OnDestroyLobbyPlayer can find it. The
            // template is deactivated first so that it stays hidden while only the clone is shown.
            if (trans == null)
            {
                GameObject cell = content.Find("PlayerInfo").gameObject;
                cell.SetActive(false);
                GameObject go = GameObject.Instantiate(cell, cell.transform.parent);
                go.name = "Player" + id;
                go.SetActive(true);
                trans = go.transform;
            }
            trans.Find("Name").GetComponent<Text>().text = name;
            trans.Find("Ready").gameObject.SetActive(isReady);
            // Avatar sprites are looked up by number; for example, avatarID 3 loads UIs/head3.
            trans.Find("AvatarImageBg/Avatar").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/head" + avatarID);
            trans.transform.Find("SelfBg").gameObject.SetActive(isSelf);
            trans.transform.Find("Name/host").gameObject.SetActive(host);
            // The host row moves to sibling index 1, directly after index 0, which is the slot
            // UpdatelobbyPlayerBg skips when it stripes the rows.
            if (host)
            {
                trans.transform.SetSiblingIndex(1);
            }
            // colorIndex indexes the shared player color array directly, so a value outside its
            // range throws.
            trans.Find("PlayerColor").GetComponent<Image>().color = COMMON.GlobeValue.CommonPlayerUIColors[colorIndex];
            // The rows are restriped after every update because a new row or a moved host changes
            // the sibling order.
            UpdatelobbyPlayerBg(content);
            // If a player drops back to unready while a countdown runs, the countdown is stopped.
            // The button label, which the countdown overwrote with numbers, is set back to cancel
            // or ready to match the local state.
            if (isReady == false)
            {
                if (CountDown != null)
                {
                    StopCoroutine(CountDown);
                    if ((State)mStateMachine.CurrentStateKey() == State.Ready)
                    {
                        transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(() =>
                        {
                            transform.Find("ReadyButton/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_cancel");
                        });
                    }
                    if ((State)mStateMachine.CurrentStateKey() == State.UnReady)
                    {
                        transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(() =>
                        {
                            transform.Find("ReadyButton/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_ready");
                        });
                    }
                }
            }
        }

        void OnDestroyLobbyPlayer(object[] args)
        {
            Transform content = transform.Find("PlayersInfo/Players/Viewport/Content");
            // Rows are found by the same Player-plus-id name that OnUpdateLobbyPlayer gives them;
            // an unknown id changes nothing except the restripe.
            Transform trans = content.Find("Player" + (uint)args[0]);
            if (trans != null)
            {
                // DestroyImmediate removes the row now, so the childCount read by
                // UpdatelobbyPlayerBg below no longer includes it. A deferred Destroy would stripe
                // around a row that is still present this frame.
                UnityEngine.GameObject.DestroyImmediate(trans.gameObject);
            }
            UpdatelobbyPlayerBg(content);
        }

        void UpdatelobbyPlayerBg(Transform content)
        {
            // Starts at index 1 and alternates backgrounds: children 1, 2 and 3 get dark, light
            // and dark.
            for (int i = 1; i < content.childCount; i++)
            {
                if (i % 2 == 1)
                {
                    content.GetChild(i).Find("bgDark").gameObject.SetActive(true);
                    content.GetChild(i).Find("bgLight").gameObject.SetActive(false);
                }
                else
                {
                    content.GetChild(i).Find("bgDark").gameObject.SetActive(false);
                    content.GetChild(i).Find("bgLight").gameObject.SetActive(true);
                }
            }
        }

        void OnStartRoomCountdown(object[] args)
        {
            // args[0] must be a boxed float that holds the seconds to count.
            float clock = (float)args[0];
            CountDown = StartCoroutine(Countdown(clock));
        }
        global::System.Collections.IEnumerator Countdown(float clock)
        {
            Text tex = this.transform.Find("ReadyButton/Text").GetComponent<Text>();
            // Counts down each frame and writes the rounded value into the ready button label;
            // "####" has no fixed digits, so 2.6 shows as 3 and 1.4 as 1. Once clock falls below
            // 0.5 the loop ends, and the loading screen is shown at 0 with the battle tip.
            while (clock >= 0.5f)
            {
                clock -= Time.deltaTime;
                tex.text = clock.ToString("####");
                yield return null;
            }
            Loading.Enable = true;
            Loading.SetValue(0);
            Loading.SetTipInfo(ModuleType.MT_Battle);
        }

        void OnRoomReadySuccess(object[] args)
        {
            // The state changes only on this confirmation, not when the ready toggle is pressed.
            // When isReady is false, the toggle is forced off so that it agrees with the UnReady
            // state.
            bool isReady = (bool)args[0];
            mStateMachine.ChangeState(isReady ? State.Ready : State.UnReady);
            if (!isReady)
            {
                transform.Find("ReadyButton").GetComponent<Toggle>().isOn = false;
            }
        }

        void OnUpdateRoomUI(object[] args)
        {
            // The arguments are isServer, checkpoint count, lap count and speed index. Host and
            // client each get their own settings panel, and only the host panel uses ButtonSelect
            // controls.
            bool isServer = (bool)args[0];
            int checkPointNums = (int)args[1];
            int laps = (int)args[2];
            int speedIndex = (int)args[3];
            UnityEngine.Debug.Log("race----->OnUpdateRoomUI: isServer:" + isServer + " CheckPointNum:" + checkPointNums + " LapNum:" + laps + " Speed:" + speedIndex);
            if (isServer)
            {
                transform.Find("RoomSettingPanel/HostModeSetting").gameObject.SetActive(true);
                transform.Find("RoomSettingPanel/ClientModeSetting").gameObject.SetActive(false);
                // ButtonSelect indices are offset from the counts: 4 checkpoints becomes index 2,
                // and 3 laps also becomes index 2. OnSetCheckPointNumOrLAPNum sends counts back,
                // not indices.
                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/CheckPoint/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect = checkPointNums - 2;
                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/LAP/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect = laps - 1;
                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Speed/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect = speedIndex;
                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/CheckPoint/ButtonSelect/Text").GetComponent<Text>().text = checkPointNums.ToString();
                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/LAP/ButtonSelect/Text").GetComponent<Text>().text = laps.ToString();
                string speedKey = Languages.GetTextByKey("battle_room_race_slow");
                // A speed of 0 is slow, 1 is middle, and any other value, including a negative
                // one, is fast.
                if (speedIndex == 0)
                {
                    speedKey = Languages.GetTextByKey("battle_room_race_slow");
                }
                else if (speedIndex == 1)
                {
                    speedKey = Languages.GetTextByKey("battle_room_race_middle");
                }
                else
                {
                    speedKey = Languages.GetTextByKey("battle_room_race_fast");
                }
                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Speed/ButtonSelect/Text").GetComponent<Text>().text = speedKey;
                // The battle parameter button is hidden in the client branch as well.
                transform.Find("TopBar/BattleParamButton").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("RoomSettingPanel/HostModeSetting").gameObject.SetActive(false);
                transform.Find("RoomSettingPanel/ClientModeSetting").gameObject.SetActive(true);
                transform.Find("RoomSettingPanel/ClientModeSetting/Viewport/Content/CheckPoint/Text").GetComponent<Text>().text = checkPointNums.ToString();
                transform.Find("RoomSettingPanel/ClientModeSetting/Viewport/Content/LAP/Text").GetComponent<Text>().text = laps.ToString();
                string speedKey = Languages.GetTextByKey("battle_room_race_slow");
                if (speedIndex == 0)
                {
                    speedKey = Languages.GetTextByKey("battle_room_race_slow");
                }
                else if (speedIndex == 1)
                {
                    speedKey = Languages.GetTextByKey("battle_room_race_middle");
                }
                else
                {
                    speedKey = Languages.GetTextByKey("battle_room_race_fast");
                }
                transform.Find("RoomSettingPanel/ClientModeSetting/Viewport/Content/Speed/Text").GetComponent<Text>().text = speedKey;
                transform.Find("TopBar/BattleParamButton").gameObject.SetActive(false);
            }
        }

        void OnFPVExpandUI(object[] args)
        {
            // Stores and applies the expand flag; this view's own FPV button also reaches this
            // method through the same event.
            bool isExpand = (bool)args[0];
            IsFPVExpand = isExpand;
            PlayRoomFPVExpand(IsFPVExpand);
        }

        public void OnReady(bool isReady)
        {
            UnityEngine.Debug.Log("race----->Onready");
            // Nothing is sent when UIEventBlock.EventBlock(true, 0.5f) returns false. The request
            // carries the wanted state, and the screen changes only when RoomReadySuccess answers.
            if (!UIEventBlock.EventBlock(true, 0.5f))
                return;
            EventMachine.SendEvent(BattleEventID.EventID_UI2RoomReady, isReady);
        }

        public void OnFPVButtonClick()
        {
            // The request goes through EventMachine rather than calling PlayRoomFPVExpand
            // directly, so OnFPVExpandUI here and any other listener receive the same expand
            // request.
            EventMachine.SendEvent(BattleEventID.EventID_FPVPanelExpandUI, true);
        }

        public void OnEnterLobby()
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2EnterLobby);
        }

        //设置房间规则参数
        public void OpenSetting()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }

        public void OnSetCheckPointNumOrLAPNum()
        {
            // Checkpoint and lap are parsed from the selected text as counts, so non-numeric text
            // throws FormatException. Speed is sent as its index, matching speedIndex in
            // OnUpdateRoomUI.
            int selectNum = Int32.Parse(transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/CheckPoint/ButtonSelect").GetComponent<ButtonSelect>().Select);
            int laps = Int32.Parse(transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/LAP/ButtonSelect").GetComponent<ButtonSelect>().Select);
            int speedIndex = transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Speed/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect;
            UnityEngine.Debug.Log("race----->OnSetCheckPointNumOrLAPNum:" + selectNum + " " + laps + " " + speedIndex);
            EventMachine.SendEvent(BattleRaceEventID.EventID_SetRoomInfo, selectNum, laps, speedIndex);
        }

        public void OnBattleParamButtonClick()
        {
            // Relies on the name set in Awake.
            var panel = transform.Find("BattleParamSettingPanelNode/BattleParamSettingPanel");
            panel.gameObject.SetActive(true);
        }

        public void OnRaceGuideButtonClick()
        {
            // The guide and skill panels live under the parent's Panels node, outside this view.
            transform.parent.Find("Panels/BattleRaceGuidePanelNode/BattleRaceGuidePanel").gameObject.SetActive(true);
        }

        public void OnRandomSkillButtonClick()
        {
            transform.parent.Find("Panels/RandomSkillPanelNode/RandomSkillPanel").gameObject.SetActive(true);
        }

        void PlayRoomFPVExpand(bool isExpand)
        {
            // Expanding slides TopBar up to 280 and pushes the other four panels far out to the
            // sides; for example, PlayersInfo moves from -936 to -3080. Collapsing tweens each
            // panel back to its resting position.
            if (isExpand)
            {
                EventMachine.SendEvent(BattleEventID.EventID_FPVPanelExpand, true);
                // A waiting indicator covers the slide and is closed when the RoomSettingPanel
                // tween completes. Because all tweens share AnimTime and start together, that
                // moment marks the end of all five.
                Waitting.ShowWaitting();
                transform.Find("TopBar").GetComponent<RectTransform>().DOAnchorPosY(280, AnimTime);
                transform.Find("PlayersInfo").GetComponent<RectTransform>().DOAnchorPosX(-3080, AnimTime);
                transform.Find("ReadyButton").GetComponent<RectTransform>().DOAnchorPosX(3050.6f, AnimTime);
                transform.Find("FPVButton").GetComponent<RectTransform>().DOAnchorPosX(2346.4f, AnimTime);
                transform.Find("RoomSettingPanel").GetComponent<RectTransform>().DOAnchorPosX(3080, AnimTime).OnComplete(() =>
                {
                    Waitting.CloseWitting();
                });
            }
            else
            {
                EventMachine.SendEvent(BattleEventID.EventID_FPVPanelExpand, false);
                Waitting.ShowWaitting();
                transform.Find("TopBar").GetComponent<RectTransform>().DOAnchorPosY(0, AnimTime);
                transform.Find("PlayersInfo").GetComponent<RectTransform>().DOAnchorPosX(-936, AnimTime);
                transform.Find("ReadyButton").GetComponent<RectTransform>().DOAnchorPosX(912, AnimTime);
                transform.Find("FPVButton").GetComponent<RectTransform>().DOAnchorPosX(412, AnimTime);
                transform.Find("RoomSettingPanel").GetComponent<RectTransform>().DOAnchorPosX(936, AnimTime).OnComplete(()=>
                {
                    Waitting.CloseWitting();
                });
            }
        }

        void InitilizeStateMachine()
        {
            // Registers one state object per enum key; Init is set first, and its Enter moves
            // straight on to UnReady.
            mStateMachine = new StateMachine<ViewBattleRoomRace>(this);
            mStateMachine.Add(State.Init, new StateInit());
            mStateMachine.Add(State.UnReady, new StateUnReady());
            mStateMachine.Add(State.Ready, new StateReady());
            mStateMachine.Add(State.Exit, new StateExit());
            mStateMachine.SetCurrentState(State.Init);
        }

        class StateInit : State<ViewBattleRoomRace>
        {
            public override void Enter(ViewBattleRoomRace root)
            {
                root.mStateMachine.ChangeState(State.UnReady);
            }
        }

        class StateUnReady : State<ViewBattleRoomRace>
        {
            public override void Enter(ViewBattleRoomRace root)
            {
                // The ready text is set through a callback registered with TextLanguages rather
                // than assigned directly; OnUpdateLobbyPlayer registers the same callback to
                // restore it.
                root.transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(() =>
                {
                    root.transform.Find("ReadyButton/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_ready");
                });
                root.transform.Find("ReadyButton/Background").gameObject.SetActive(true);
                root.transform.Find("ReadyButton/BackgroundBlack").gameObject.SetActive(false);
                // GetComponentsInChildren without includeInactive skips inactive objects, so
                // buttons under a hidden settings panel keep whatever interactable value they had.
                var btns = root.transform.Find("TopBar").GetComponentsInChildren<Button>();
                foreach (var btn in btns)
                {
                    btn.interactable = true;
                }
                // Goes through transform.parent because RobotInfoNode is a sibling of this view,
                // not a child.
                var btn1 = root.transform.parent.Find("RobotInfoNode").GetComponentsInChildren<Button>();
                foreach (var btn in btn1)
                {
                    btn.interactable = true;
                }
                var btn2 = root.transform.Find("RoomSettingPanel").GetComponentsInChildren<Button>();
                foreach (var btn in btn2)
                {
                    btn.interactable = true;
                }
                var btn3 = root.transform.Find("FPVButton").GetComponent<Button>();
                btn3.interactable = true;
                // Hiding DisableImage goes with re-enabling FPVButton; StateReady shows it again.
                root.transform.Find("FPVButton/DisableImage").gameObject.SetActive(false);
            }
        }

        class StateReady : State<ViewBattleRoomRace>
        {
            public override void Enter(ViewBattleRoomRace root)
            {
                // Mirrors StateUnReady with everything reversed: the cancel label, the dark
                // background, the same buttons locked and the FPV disable image shown.
                root.transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(() =>
                {
                    root.transform.Find("ReadyButton/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_cancel");
                });
                root.transform.Find("ReadyButton/Background").gameObject.SetActive(false);
                root.transform.Find("ReadyButton/BackgroundBlack").gameObject.SetActive(true);
                var btns = root.transform.Find("TopBar").GetComponentsInChildren<Button>();
                foreach (var btn in btns)
                {
                    btn.interactable = false;
                }
                var btn1 = root.transform.parent.Find("RobotInfoNode").GetComponentsInChildren<Button>();
                foreach (var btn in btn1)
                {
                    btn.interactable = false;
                }
                var btn2 = root.transform.Find("RoomSettingPanel").GetComponentsInChildren<Button>();
                foreach (var btn in btn2)
                {
                    btn.interactable = false;
                }
                var btn3 = root.transform.Find("FPVButton").GetComponent<Button>();
                btn3.interactable = false;
                root.transform.Find("FPVButton/DisableImage").gameObject.SetActive(true);
                // Only entering Ready vibrates; returning to UnReady does not.
                HandheldVibrate.CreateVibrateLevel2();
            }
        }

        /// <summary>
        /// Exit overrides nothing, so changing to it leaves the UI as it was.
        /// </summary>
        class StateExit : State<ViewBattleRoomRace>
        {

        }
    }
}
