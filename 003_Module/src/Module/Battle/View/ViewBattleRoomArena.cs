/*
 * Runs the arena battle room screen, where a small state machine switches between an unready and a
 * ready layout that unlock or lock the top bar, robot info, room setting and FPV controls.
 * Handlers registered in Awake and removed in OnDestroy rebuild the player rows, show host or
 * client room settings, run the start countdown and slide panels for the FPV view. Button handlers
 * only send events through EventMachine, so the ready layout changes only when a RoomReadySuccess
 * event comes back. The gunType field links OnUpdateRoomUI, OnGunFireType and OnSetArenaInfo, so a
 * later settings send carries the last gun choice.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using Module.Battle.System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Battle.View
{
    public class ViewBattleRoomArena : MonoBehaviour
    {
        /// <summary>
        /// Keys used to register the four state objects. OnUpdateLobbyPlayer casts the machine's
        /// current key back to this enum to pick a label.
        /// </summary>
        private enum State
        {
            Init,
            UnReady,
            Ready,
            Exit
        }

        class StateInit : State<ViewBattleRoomArena>
        {
            /// <summary>
            /// Entering Init moves straight on to UnReady, so the room opens in the unlocked
            /// layout.
            /// </summary>
            public override void Enter(ViewBattleRoomArena root)
            {
                root.mStateMachine.ChangeState(State.UnReady);
            }
        }

        class StateUnReady : State<ViewBattleRoomArena>
        {
            /// <summary>
            /// Unlocked layout: the ready label shows the ready text on the normal background, and
            /// every Button under TopBar, the sibling RobotInfoNode and RoomSettingPanel becomes
            /// interactable. StateReady repeats each step with the opposite value, so a control
            /// added to one state must be added to the other.
            /// </summary>
            public override void Enter(ViewBattleRoomArena root)
            {
                //ready
                root.transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(
                    () =>
                    {
                        // The label is written inside a callback handed to TextLanguages, not set
                        // once directly. OnUpdateLobbyPlayer re-registers the same callback after
                        // a countdown has written numbers into this text.
                        root.transform.Find("ReadyButton/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_ready");
                    });
                root.transform.Find("ReadyButton/Background").gameObject.SetActive(true);
                root.transform.Find("ReadyButton/BackgroundBlack").gameObject.SetActive(false);

                //topBar
                Button[] topBarBtns = root.transform.Find("TopBar").GetComponentsInChildren<Button>();
                for (int  i = 0;  i < topBarBtns.Length;  i++)
                {
                    topBarBtns[i].interactable = true;
                }

                //robotInfo
                Button[] robotInfoBtns = root.transform.parent.Find("RobotInfoNode").GetComponentsInChildren<Button>();
                for (int i = 0; i < robotInfoBtns.Length; i++)
                {
                    robotInfoBtns[i].interactable = true;
                }

                //setting
                Button[] roomSettingBtns = root.transform.Find("RoomSettingPanel").GetComponentsInChildren<Button>();
                for (int i = 0; i < roomSettingBtns.Length; i++)
                {
                    roomSettingBtns[i].interactable = true;
                }

                // The gun type switches are Toggles, not Buttons, so the Button loop above misses
                // them and they are set here by path.
                root.transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/GunType/TapToggle/VirtualToggle").GetComponent<Toggle>().interactable = true;
                root.transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/GunType/TapToggle/WaterToggle").GetComponent<Toggle>().interactable = true;


                root.transform.Find("FPVButton").GetComponent<Button>().interactable = true;
                root.transform.Find("FPVButton/DisableImage").gameObject.SetActive(false);
            }
        }

        class StateReady : State<ViewBattleRoomArena>
        {
            /// <summary>
            /// Locked layout while the player is ready: the label switches to the cancel text on
            /// the black background, and the same controls as in StateUnReady are disabled.
            /// </summary>
            public override void Enter(ViewBattleRoomArena root)
            {
                //ready
                root.transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(
                    () =>
                    {
                        root.transform.Find("ReadyButton/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_cancel");
                    });
                root.transform.Find("ReadyButton/Background").gameObject.SetActive(false);
                root.transform.Find("ReadyButton/BackgroundBlack").gameObject.SetActive(true);

                //topBar
                Button[] topBarBtns = root.transform.Find("TopBar").GetComponentsInChildren<Button>();
                for (int i = 0; i < topBarBtns.Length; i++)
                {
                    topBarBtns[i].interactable = false;
                }

                //robotInfo
                Button[] robotInfoBtns = root.transform.parent.Find("RobotInfoNode").GetComponentsInChildren<Button>();
                for (int i = 0; i < robotInfoBtns.Length; i++)
                {
                    robotInfoBtns[i].interactable = false;
                }

                //setting
                Button[] roomSettingBtns = root.transform.Find("RoomSettingPanel").GetComponentsInChildren<Button>();
                for (int i = 0; i < roomSettingBtns.Length; i++)
                {
                    roomSettingBtns[i].interactable = false;
                }
                root.transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/GunType/TapToggle/VirtualToggle").GetComponent<Toggle>().interactable = false;
                root.transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/GunType/TapToggle/WaterToggle").GetComponent<Toggle>().interactable = false;

                root.transform.Find("FPVButton").GetComponent<Button>().interactable = false;
                root.transform.Find("FPVButton/DisableImage").gameObject.SetActive(true);


                // The vibration happens only on entering Ready, not when returning to UnReady.
                HandheldVibrate.CreateVibrateLevel2();
            }
        }

        /// <summary>
        /// Registered under State.Exit but adds no behaviour of its own.
        /// </summary>
        class StateExit : State<ViewBattleRoomArena>
        {

        }

        /// <summary>
        /// Handle of the running countdown coroutine, kept so a player dropping ready can stop it.
        /// </summary>
        Coroutine CountDown;
        /// <summary>
        /// Last expand flag received through the FPV expand event.
        /// </summary>
        bool IsFPVExpand;
        /// <summary>
        /// Duration in seconds of every panel tween in PlayRoomFPVExpand. All tweens share it, so
        /// they finish together.
        /// </summary>
        const float AnimTime = 0.3f;

        StateMachine<ViewBattleRoomArena> mStateMachine;

        void Awake()
        {
            // The state machine is built before any handler is registered, because
            // OnRoomReadySuccess and OnUpdateLobbyPlayer both use mStateMachine.
            InitilizeStateMachine();

            EventMachine.Register(BattleEventID.EventID_UpdateLobbyPlayer, OnUpdateLobbyPlayer);
            EventMachine.Register(BattleEventID.EventID_DestroyLobbyPlayer, OnDestroyLobbyPlayer);
            EventMachine.Register(BattleEventID.EventID_StartRoomCountdown, OnStartRoomCountdown);
            EventMachine.Register(BattleEventID.EventID_RoomReadySuccess, OnRoomReadySuccess);
            EventMachine.Register(BattleArenaEventID.EventID_UpdateRoomUI, OnUpdateRoomUI);
            EventMachine.Register(BattleEventID.EventID_FPVPanelExpandUI, OnFPVExpandUI);

            GameObject prefabParamPanel = Resources.Load<GameObject>("BattleViews/BattleParamSettingPanel");
            // The settings panel is created inactive under its node and renamed, so
            // OnBattleParamButtonClick can find it by the fixed path
            // BattleParamSettingPanelNode/BattleParamSettingPanel.
            GameObject paramPanelGO = Instantiate(prefabParamPanel, transform.Find("BattleParamSettingPanelNode"));
            paramPanelGO.name = "BattleParamSettingPanel";
            paramPanelGO.SetActive(false);
        }

        void OnDestroy()
        {
            // Removes the same six handlers that Awake added, so the event machine stops calling
            // into a destroyed view.
            EventMachine.Unregister(BattleEventID.EventID_UpdateLobbyPlayer, OnUpdateLobbyPlayer);
            EventMachine.Unregister(BattleEventID.EventID_DestroyLobbyPlayer, OnDestroyLobbyPlayer);
            EventMachine.Unregister(BattleEventID.EventID_StartRoomCountdown, OnStartRoomCountdown);
            EventMachine.Unregister(BattleEventID.EventID_RoomReadySuccess, OnRoomReadySuccess);
            EventMachine.Unregister(BattleArenaEventID.EventID_UpdateRoomUI, OnUpdateRoomUI);
            EventMachine.Unregister(BattleEventID.EventID_FPVPanelExpandUI, OnFPVExpandUI);
        }

        void Start()
        {
            transform.parent.Find("RobotInfoNode").gameObject.SetActive(true);
            // The robot info node is shown and the entry event is sent once, after every Awake has
            // run.
            EventMachine.SendEvent(BattleRaceEventID.EventID_SomeOneEnterRoom);

            // A guide statistic of 0 means the guide was never shown. Counting it right away means
            // later visits skip the automatic open.
            if (StatisticManager.GetStatisticValue(StatisticType.BattleArenaGuide) == 0)
            {
                OnArenaGuideButtonClick();
                StatisticManager.Count(StatisticType.BattleArenaGuide);
            }
        }


        void OnUpdateLobbyPlayer(params object[] args)
        {
            // Argument layout: id, name, host flag, ready flag, race, avatar, self flag, gun
            // color. These are unboxing casts, so each boxed value must have exactly this type; an
            // id boxed as int would throw InvalidCastException.
            uint otherPlayerID = (uint)args[0];
            string playerName = (string)args[1];
            bool isHost = (bool)args[2];
            bool isReady = (bool)args[3];
            int race = (int)args[4];
            int avatar = (int)args[5];
            bool isSelf = (bool)args[6];
            int gunColor = (int)args[7];

            Transform playersInfo = transform.Find("PlayersInfo/Players/Viewport/Content");
            // A row is found by the name "Player" plus the id, so each player id has at most one
            // row.
            Transform lobbyPlayerGo = playersInfo.Find("Player" + (uint)args[0]);
            if (lobbyPlayerGo == null)
            {
                GameObject playerInfo = playersInfo.Find("PlayerInfo").gameObject;
                // The template row is hidden before cloning, so it stays invisible at child index
                // 0 and the clone starts from the hidden state until it is activated.
                playerInfo.SetActive(false);

                GameObject playerInfoGo = GameObject.Instantiate(playerInfo, playerInfo.transform.parent);
                playerInfoGo.name = "Player" + otherPlayerID;
                playerInfoGo.SetActive(true);

                lobbyPlayerGo = playerInfoGo.transform;
            }

            lobbyPlayerGo.Find("Name").GetComponent<Text>().text = playerName;
            lobbyPlayerGo.Find("Ready").gameObject.SetActive(isReady);
            lobbyPlayerGo.Find("AvatarImageBg/Avatar").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/head" + avatar);
            lobbyPlayerGo.transform.Find("SelfBg").gameObject.SetActive(isSelf);
            lobbyPlayerGo.transform.Find("Name/host").gameObject.SetActive(isHost);

            if (isHost)
            {
                // Index 1 is the first slot after the hidden template, so the host row moves to
                // the top of the visible list.
                lobbyPlayerGo.transform.SetSiblingIndex(1);
            }

            var gunColorImage = lobbyPlayerGo.Find("PlayerColor").GetComponent<Image>();
            // gunColor indexes the shared color table directly, so a value outside its range
            // throws.
            gunColorImage.color = GlobeValue.CommonPlayerUIColors[gunColor];

            UpdatelobbyPlayerBg(playersInfo);

            // A player dropping ready while the countdown runs stops the coroutine. The countdown
            // has overwritten the ready label with numbers, so the callback matching the current
            // state is registered again to restore the label text.
            if (!isReady && CountDown != null)
            {
                StopCoroutine(CountDown);

                if ((State)mStateMachine.CurrentStateKey() == State.Ready)
                    transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(
                        () => 
                        {
                            transform.Find("ReadyButton/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_cancel");
                        });
                if ((State)mStateMachine.CurrentStateKey() == State.UnReady)
                    transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(
                        () =>
                        {
                            transform.Find("ReadyButton/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_ready");
                        });
            }
        }

        void OnDestroyLobbyPlayer(params object[] args)
        {
            Transform playersInfo = transform.Find("PlayersInfo/Players/Viewport/Content");
            Transform lobbyPlayerGo = playersInfo.Find("Player" + (uint)args[0]);
            if (lobbyPlayerGo != null)
            {
                // DestroyImmediate removes the row before restriping. The deferred Destroy would
                // leave the row counted until the end of the frame and throw off the stripes.
                DestroyImmediate(lobbyPlayerGo.gameObject);
            }

            UpdatelobbyPlayerBg(playersInfo);
        }

        void UpdatelobbyPlayerBg(Transform content)
        {
            // Starts at 1 to skip the template at index 0. Odd indices get the dark background and
            // even ones the light one; with three players, indices 1, 2, 3 give dark, light, dark.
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

        void OnStartRoomCountdown(params object[] args)
        {
            // args[0] must be a boxed float. The handle is kept in CountDown so
            // OnUpdateLobbyPlayer can stop it.
            float clock = (float)args[0];
            CountDown = StartCoroutine(Countdown(clock));
        }

        IEnumerator Countdown(float clock)
        {
            Text tex = transform.Find("ReadyButton/Text").GetComponent<Text>();
            // Each frame subtracts the frame time and prints the value with the "####" format,
            // which rounds to a whole number and prints nothing for zero. Starting at 3.0, the
            // label shows 3 until the clock drops below 2.5, then 2, and so on. The loop ends
            // below 0.5, before the label would go blank.
            while (clock >= 0.5f)
            {
                clock -= Time.deltaTime;
                tex.text = clock.ToString("####");
                yield return null;
            }

            // When the countdown ends, the loading screen opens at 0 with the battle module's
            // tips.
            Loading.Enable = true;
            Loading.SetValue(0);
            Loading.SetTipInfo(ModuleType.MT_Battle);
        }

        void OnRoomReadySuccess(params object[] args)
        {
            bool isReady = (bool)args[0];
            // The layout follows the result from the event, not the toggle the player pressed.
            mStateMachine.ChangeState(isReady ? State.Ready : State.UnReady);

            if (!isReady)
            {
                // On a false result the ready toggle is cleared, so its checkmark matches the
                // UnReady layout.
                transform.Find("ReadyButton").GetComponent<Toggle>().isOn = false;
            }
        }

        int gunType = 1;//0 水枪    1 红外
        /// <summary>
        /// Argument layout: server flag, time, armor, gun type, speed, all unboxed with exact
        /// types. The host sees editable selectors and the client sees read-only labels; both show
        /// the same values.
        /// </summary>
        void OnUpdateRoomUI(params object[] args)
        {
            bool isServer = (bool)args[0];
            int time = (int)args[1];
            int armor = (int)args[2];
            int gunTypeResult = (int)args[3];
            int speed = (int)args[4];

            Debug.Log("arena -----> OnUpdateRoomUI: isServer:" + isServer + " Time:" + time + " Armor:" + armor +"Guntype:" + gunTypeResult + "Speed:" + speed);
            gunType = gunTypeResult;

            if (isServer)
            {
                transform.Find("RoomSettingPanel/HostModeSetting").gameObject.SetActive(true);
                transform.Find("RoomSettingPanel/ClientModeSetting").gameObject.SetActive(false);

                // Time and armor arrive 1-based while mCurrSelect is 0-based, hence the minus one.
                // Armor is shown times 100, so armor 3 reads "300".
                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Time/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect = time - 1;
                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Time/ButtonSelect/Text").GetComponent<Text>().text = time.ToString();

                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Armor/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect = armor - 1;
                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Armor/ButtonSelect/Text").GetComponent<Text>().text = (armor * 100).ToString();

                // The toggle side is the inverse of gunType: gunType 0 sets side 1 and gunType 1
                // sets side 0, the same mapping OnGunFireType reads back.
                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/GunType/TapToggle").GetComponent<TapToggle>().SetType(gunTypeResult == 0 ? 1 : 0);

                // Speed 0 reads slow, 1 middle, and any other value, negatives included, fast. The
                // first assignment is always replaced by one of the branches.
                string speedStr = Languages.GetTextByKey($"battle_room_race_slow");
                if (speed == 0)
                {
                    speedStr = Languages.GetTextByKey($"battle_room_race_slow");
                }
                else if (speed == 1)
                {
                    speedStr = Languages.GetTextByKey($"battle_room_race_middle");
                }
                else
                {
                    speedStr = Languages.GetTextByKey($"battle_room_race_fast");
                }
                transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Speed/ButtonSelect/Text").GetComponent<Text>().text = speedStr;

                // The battle parameter button is hidden whether the player is host or client.
                transform.Find("TopBar/BattleParamButton").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("RoomSettingPanel/HostModeSetting").gameObject.SetActive(false);
                transform.Find("RoomSettingPanel/ClientModeSetting").gameObject.SetActive(true);

                transform.Find("RoomSettingPanel/ClientModeSetting/Viewport/Content/Time/Text").GetComponent<Text>().text = time.ToString();
                transform.Find("RoomSettingPanel/ClientModeSetting/Viewport/Content/Armor/Text").GetComponent<Text>().text = (armor * 100).ToString();
                // The client label gets a language key rather than text, so the TextLanguages
                // component resolves the gun name.
                transform.Find("RoomSettingPanel/ClientModeSetting/Viewport/Content/GunType/Text").GetComponent<TextLanguages>().Key = gunTypeResult == 0 ? "battle_room_conquest_watergun" : "battle_room_conquest_infraredgun";

                string speedStr = Languages.GetTextByKey($"battle_room_race_slow");
                if (speed == 0)
                {
                    speedStr = Languages.GetTextByKey($"battle_room_race_slow");
                }
                else if (speed == 1)
                {
                    speedStr = Languages.GetTextByKey($"battle_room_race_middle");
                }
                else
                {
                    speedStr = Languages.GetTextByKey($"battle_room_race_fast");
                }
                transform.Find("RoomSettingPanel/ClientModeSetting/Viewport/Content/Speed/Text").GetComponent<Text>().text = speedStr;

                transform.Find("TopBar/BattleParamButton").gameObject.SetActive(false);
            }
        }

        void OnFPVExpandUI(params object[] args)
        {
            // Stores the flag and replays the slide. The FPV button's own click also arrives here,
            // because it sends this same event.
            bool isExpand = (bool)args[0];
            IsFPVExpand = isExpand;
            PlayRoomFPVExpand(IsFPVExpand);
        }

        void InitilizeStateMachine()
        {
            mStateMachine = new StateMachine<ViewBattleRoomArena>(this);
            mStateMachine.Add(State.Init, new StateInit());
            mStateMachine.Add(State.UnReady, new StateUnReady());
            mStateMachine.Add(State.Ready, new StateReady());
            mStateMachine.Add(State.Exit, new StateExit());

            // The Init state moves straight to UnReady once entered.
            mStateMachine.SetCurrentState(State.Init);
        }

        //Button
        public void OnReady(bool isReady)
        {
            Debug.Log("Arena -----> OnReady");

            // When the 0.5 second block check returns false, the click is dropped and no event is
            // sent. The layout is not changed here; it waits for OnRoomReadySuccess.
            if(UIEventBlock.EventBlock(true, 0.5f) == false)
            {
                return;
            }

            EventMachine.SendEvent(BattleEventID.EventID_UI2RoomReady, isReady);
        }

        public void OnFPVButtonClick()
        {
            // Only ever sends true. Collapsing comes from a sender elsewhere, through the same
            // event.
            EventMachine.SendEvent(BattleEventID.EventID_FPVPanelExpandUI, true);
        }

        public void OnEnterLobby()
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2EnterLobby);
        }

        public void OpenSetting()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }

        public void OnSetArenaInfo()
        {
            // Time and armor are converted back to 1-based values with plus one, matching
            // OnUpdateRoomUI. Speed stays 0-based, because OnUpdateRoomUI compares it against 0
            // and 1.
            int timeIndex = transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Time/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect + 1;
            int armorIndex = transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Armor/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect + 1;
            int speedIndex = transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Speed/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect;

            // gunType is the field last set by OnUpdateRoomUI or OnGunFireType, not read from the
            // toggle.
            EventMachine.SendEvent(BattleArenaEventID.EventID_SetRoomInfo, timeIndex, armorIndex, gunType, speedIndex);
        }

        public void OnGunFireType(int type)
        {
            Debug.Log("OnGunFireType:" + type);
            // Side 0 selects gunType 1 and is applied at once: the stored config gets 1 and the
            // room settings are sent.
            if(0 == type)
            {
                ConfigurationManager.SetValue(1, "MultiPlayerConfigurationData", "JudgeConfiguration", "Gun", "value");
                int timeIndex = transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Time/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect + 1;
                int armorIndex = transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Armor/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect + 1;
                int speedIndex = transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Speed/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect;
                gunType = 1;
                EventMachine.SendEvent(BattleArenaEventID.EventID_SetRoomInfo, timeIndex, armorIndex, gunType, speedIndex);
            }
            else if(1 == type)
            {
                // Side 1 selects gunType 0 and needs a water gun among the working devices of the
                // simulator or robot controller, depending on GlobeValue.IsSimulator.
                bool bDeviceConnect = ControllerFactory.
                                    GetControl(GlobeValue.IsSimulator ? ConnectMode.Controller_Simulator : ConnectMode.Controller_Robot).
                                    GetWorkingDeviceIDList().Contains(BRIREREL.BRIRERELRobotDeviceType.WaterGun);

                if (bDeviceConnect)
                {
                    // One prompt callback writes 0 to the config and sends the settings with
                    // gunType 0. The other sets the toggle back to side 0 without sending
                    // anything, so gunType keeps its previous value.
                    InfoShow.ShowSelectPrompt(Languages.GetTextByKey("popup_guntype_watergun_warring_desc"),

                    ()=> {
                        ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "Gun", "value");
                        int timeIndex = transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Time/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect + 1;
                        int armorIndex = transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Armor/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect + 1;
                        int speedIndex = transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Speed/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect;
                        gunType = 0;
                        EventMachine.SendEvent(BattleArenaEventID.EventID_SetRoomInfo, timeIndex, armorIndex, gunType, speedIndex);
                    },

                    () => {
                        transform.Find("RoomSettingPanel/HostModeSetting").Find("Viewport/Content/GunType/TapToggle").GetComponent<TapToggle>().SetType(0);
                    },
                    
                    Languages.GetTextByKey("popup_guntype_watergun_warring_title"),
                    Languages.GetTextByKey("popup_guntype_watergun_warring_cancel_btn"),
                    Languages.GetTextByKey("popup_guntype_watergun_warring_ok_btn"));

                }
                else
                {
                    // With no water gun connected, the prompt's callback puts the toggle back on
                    // side 0 and nothing is sent.
                    InfoShow.ShowPrompt(Languages.GetTextByKey("popup_guntype_noconect_desc"),
                    () => {
                        transform.Find("RoomSettingPanel/HostModeSetting").Find("Viewport/Content/GunType/TapToggle").GetComponent<TapToggle>().SetType(0);
                    },
                    Languages.GetTextByKey("popup_guntype_noconect_title"),
                    "");
                }
            }
        }

        public void OnBattleParamButtonClick()
        {
            // Opens the panel that Awake created inactive.
            transform.Find("BattleParamSettingPanelNode/BattleParamSettingPanel").gameObject.SetActive(true);
        }

        public void OnArenaGuideButtonClick()
        {
            // Also called from Start on the first visit. The guide panel is looked up under the
            // parent, not this view.
            transform.parent.Find("Panels/BattleArenaGuidePanelNode/BattleArenaGuidePanel").gameObject.SetActive(true);
        }

        public void OnRandomSkillButtonClick()
        {
            transform.parent.Find("Panels/RandomSkillPanelNode/RandomSkillPanel").gameObject.SetActive(true);
        }

        void PlayRoomFPVExpand(bool isExpand)
        {
             // Expanding notifies listeners, shows the waiting overlay and tweens the top bar to Y
             // 280 and the four side panels to their far X positions.
             if (isExpand)
            {
                EventMachine.SendEvent(BattleEventID.EventID_FPVPanelExpand, true);
                Waitting.ShowWaitting();
                transform.Find("TopBar").GetComponent<RectTransform>().DOAnchorPosY(280, AnimTime);
                transform.Find("PlayersInfo").GetComponent<RectTransform>().DOAnchorPosX(-3080, AnimTime);
                transform.Find("ReadyButton").GetComponent<RectTransform>().DOAnchorPosX(3050.6f, AnimTime);
                transform.Find("FPVButton").GetComponent<RectTransform>().DOAnchorPosX(2346.4f, AnimTime);
                // Only the RoomSettingPanel tween closes the waiting overlay. The other tweens
                // share AnimTime, so they end at the same moment.
                transform.Find("RoomSettingPanel").GetComponent<RectTransform>().DOAnchorPosX(3080, AnimTime).OnComplete(
                    () => 
                    {
                        Waitting.CloseWitting();
                    }
                    );
            }
             else
            {
                // Collapsing mirrors the expand branch and tweens every panel back to its home
                // position: top bar Y 0, players -936, ready 912, FPV 412, settings 936.
                EventMachine.SendEvent(BattleEventID.EventID_FPVPanelExpand, false);
                Waitting.ShowWaitting();
                transform.Find("TopBar").GetComponent<RectTransform>().DOAnchorPosY(0, AnimTime);
                transform.Find("PlayersInfo").GetComponent<RectTransform>().DOAnchorPosX(-936, AnimTime);
                transform.Find("ReadyButton").GetComponent<RectTransform>().DOAnchorPosX(912, AnimTime);
                transform.Find("FPVButton").GetComponent<RectTransform>().DOAnchorPosX(412, AnimTime);
                transform.Find("RoomSettingPanel").GetComponent<RectTransform>().DOAnchorPosX(936, AnimTime).OnComplete(
                    () =>
                    {
                        Waitting.CloseWitting();
                    }
                    );
            }
        }
    }
}
