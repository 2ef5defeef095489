/*
 * Drives the team battle room screen. It listens on EventMachine for room, player, countdown,
 * ready and first-person-view events, and sends the local user's choices back as UI2 request
 * events. Player records arrive one at a time into mPlayerDic, keyed by the netId as a string, and
 * UpdatePlayerNode redraws every slot from that dictionary after each change. A small state
 * machine switches between UnReady and Ready, which enables or locks the settings, the top bar and
 * the join controls. Host and client see different settings panels, both filled from the same
 * judge info message; the host's edits are sent as events, and some are also written to
 * ConfigurationManager.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using BRIREREL;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Battle.View
{
    public class ViewBattleRoomTeam : MonoBehaviour
    {
        /// <summary>
        /// Last speed index received in judge info or sent by OnChnageSpeed; comparing against it
        /// keeps an unchanged index from being sent again.
        /// </summary>
        private int mSpeed = 1;
        /// <summary>
        /// Set to true by a judge info message that marks this user as host; no code here sets it
        /// back to false. UpdatePlayerNode uses it to show the judge slot's join button.
        /// </summary>
        private bool mIsHost;
        private bool mReviverEnable;
        /// <summary>
        /// Cached stronghold flags A to D; the change handlers compare against these before
        /// rebuilding and sending the mask.
        /// </summary>
        private bool mStrongholdAEnable;
        private bool mStrongholdBEnable;
        private bool mStrongholdCEnable;
        private bool mStrongholdDEnable;
        /// <summary>
        /// Keyed by netId.ToString(). Values are Player structs, so an update replaces the whole
        /// stored record.
        /// </summary>
        Dictionary<string, Player> mPlayerDic = new Dictionary<string, Player>();
        /// <summary>
        /// Handle of the running Countdown coroutine, kept so that a player update reporting
        /// unready can stop it.
        /// </summary>
        Coroutine CountDown;

        /// <summary>
        /// One player's lobby data, unpacked from the eight args of the player info event in this
        /// order.
        /// </summary>
        private struct Player
        {
            public uint netId;
            public string name;
            public bool isHost;
            public bool isReady;
            public bool isLocal;
            public int teamID;
            public int avatarID;
            /// <summary>
            /// Slot number within the team, appended to the slot object name by UpdatePlayerNode.
            /// </summary>
            public int teamNum;
        }

        /// <summary>
        /// Keys for mStateMachine; CurrentStateKey() is cast back to this enum for the state checks
        /// in the handlers.
        /// </summary>
        private enum State
        {
            Init = 0,
            UnReady,
            Ready,
            Exit
        }
        StateMachine<ViewBattleRoomTeam> mStateMachine;

        /// <summary>
        /// Entering Init hands straight over to UnReady, so the UnReady setup runs as the first
        /// real state.
        /// </summary>
        private class StateInit : State<ViewBattleRoomTeam>
        {
            public override void Enter(ViewBattleRoomTeam root)
            {
                root.mStateMachine.ChangeState(State.UnReady);
            }
        }

        private class StateUnReady : State<ViewBattleRoomTeam>
        {
            /// <summary>
            /// Restores the unready look: every control that StateReady locks is made interactable
            /// again, and the ready button label and background are switched back.
            /// </summary>
            public override void Enter(ViewBattleRoomTeam root)
            {
                // The label text is produced inside a callback handed to
                // TextLanguages.SetChangeCallback rather than written directly;
                // OnUpdateLobbyPlayer uses the same call to restore the label after it stops a
                // countdown.
                root.transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(() => { root.transform.Find("ReadyButton/Text").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("battle_ready"); });

                root.transform.Find("ReadyButton/Background").gameObject.SetActive(true);
                root.transform.Find("ReadyButton/BackgroundBlack").gameObject.SetActive(false);
                Button[] buttons = root.transform.Find("TopBar").GetComponentsInChildren<Button>();
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].interactable = true;
                }

                // RobotInfoNode is looked up under the parent, not under this object, so it is a
                // sibling panel of this view.
                buttons = root.transform.parent.Find("RobotInfoNode").GetComponentsInChildren<Button>();
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].interactable = true;
                }

                buttons = root.transform.Find("RoomSettingPanel").GetComponentsInChildren<Button>();
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].interactable = true;
                }

                Toggle[] toggles = root.transform.Find("RoomSettingPanel").GetComponentsInChildren<Toggle>();
                for (int i = 0; i < toggles.Length; i++)
                {
                    toggles[i].interactable = true;
                }

                Button[] team = root.transform.Find("PlayersInfo").GetComponentsInChildren<Button>();
                foreach (var item in team)
                {
                    if (item.transform.parent.Find("AvatarImageBg/Avatar").GetComponent<Image>() == null)
                    {
                        item.gameObject.SetActive(true);
                    }

                }

                //飞手视角
                root.transform.Find("FPVButton").GetComponent<Button>().interactable = true;
                root.transform.Find("FPVButton/DisableImage").gameObject.SetActive(false);

            }
        }


        private class StateReady : State<ViewBattleRoomTeam>
        {
            /// <summary>
            /// Locks the room for a ready player. The top bar, the sibling robot info panel, the
            /// room settings buttons and toggles, and the FPV button stop responding; every button
            /// under PlayersInfo is hidden, and the device vibrates.
            /// </summary>
            public override void Enter(ViewBattleRoomTeam root)
            {
                root.transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(() => { root.transform.Find("ReadyButton/Text").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("battle_cancel"); });
                root.transform.Find("ReadyButton/Background").gameObject.SetActive(false);
                root.transform.Find("ReadyButton/BackgroundBlack").gameObject.SetActive(true);
                Button[] buttons = root.transform.Find("TopBar").GetComponentsInChildren<Button>();
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].interactable = false;
                }

                buttons = root.transform.parent.Find("RobotInfoNode").GetComponentsInChildren<Button>();
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].interactable = false;
                }

                buttons = root.transform.Find("RoomSettingPanel").GetComponentsInChildren<Button>();
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].interactable = false;
                }

                Toggle[] toggles = root.transform.Find("RoomSettingPanel").GetComponentsInChildren<Toggle>();
                for (int i = 0; i < toggles.Length; i++)
                {
                    toggles[i].interactable = false;
                }

                //飞手视角
                root.transform.Find("FPVButton").GetComponent<Button>().interactable = false;
                root.transform.Find("FPVButton/DisableImage").gameObject.SetActive(true);

                // All PlayersInfo buttons are hidden so a ready player cannot switch slot;
                // UpdatePlayerNode also leaves the team join buttons hidden while the state is
                // Ready.
                Button[] team = root.transform.Find("PlayersInfo").GetComponentsInChildren<Button>();
                foreach (var item in team)
                {
                    item.gameObject.SetActive(false);
                }
                HandheldVibrate.CreateVibrateLevel2();
            }
        }

        /// <summary>
        /// Registered with the state machine under State.Exit; it overrides nothing.
        /// </summary>
        private class StateExit : State<ViewBattleRoomTeam>
        {
        }
        /// <summary>
        /// The state machine is built before any handler is registered, because the player and
        /// ready handlers read its current state.
        /// </summary>
        void Awake()
        {
            InitilizeStateMachine();
            EventMachine.Register(BattleTeamEventID.EventID_UpdateLobbyJudgeInfo, OnUpdateLobbyJdgeInfo);
            EventMachine.Register(BattleTeamEventID.EventID_UpdateLobbyPlayerInfo, OnUpdateLobbyPlayer);
            EventMachine.Register(BattleEventID.EventID_DestroyLobbyPlayer, OnDestroyLobbyPlayer);
            EventMachine.Register(BattleEventID.EventID_StartRoomCountdown, OnStartRoomCountdown);
            EventMachine.Register(BattleEventID.EventID_RoomReadySuccess, OnRoomReadySuccess);
            EventMachine.Register(BattleTeamEventID.EventID_PlayerExitRoom, OnExitLobbyPlayerRoom);
            EventMachine.Register(BattleEventID.EventID_FPVPanelExpandUI, OnFPVExpandUI);

            // Turns off multi-touch for the whole app, so Unity reports only one touch at a time;
            // OnDestroy does not turn it back on.
            Input.multiTouchEnabled = false;

        }

        /// <summary>
        /// Each Register in Awake has a matching Unregister here with the same handler; a new event
        /// subscription needs both lines.
        /// </summary>
        private void OnDestroy()
        {
            EventMachine.Unregister(BattleTeamEventID.EventID_UpdateLobbyJudgeInfo, OnUpdateLobbyJdgeInfo);
            EventMachine.Unregister(BattleTeamEventID.EventID_UpdateLobbyPlayerInfo, OnUpdateLobbyPlayer);
            EventMachine.Unregister(BattleEventID.EventID_DestroyLobbyPlayer, OnDestroyLobbyPlayer);
            EventMachine.Unregister(BattleEventID.EventID_StartRoomCountdown, OnStartRoomCountdown);
            EventMachine.Unregister(BattleEventID.EventID_RoomReadySuccess, OnRoomReadySuccess);
            EventMachine.Unregister(BattleTeamEventID.EventID_PlayerExitRoom, OnExitLobbyPlayerRoom);
            EventMachine.Unregister(BattleEventID.EventID_FPVPanelExpandUI, OnFPVExpandUI);
        }

        /// <summary>
        /// The guide panel opens by itself only while the BattleTeamGuide statistic reads 0, and
        /// StatisticManager.Count is called right after it opens.
        /// </summary>
        private void Start()
        {
            if (StatisticManager.GetStatisticValue(StatisticType.BattleTeamGuide) == 0)
            {
                OnTeamGuideButtonClick();
                StatisticManager.Count(StatisticType.BattleTeamGuide);
            }
        }

        //更新裁判信息
        private void OnUpdateLobbyJdgeInfo(params object[] args)
        {
            // Args arrive as seven boxed values in a fixed order: host flag, gun type, game time,
            // max HP, speed index, revive flag as 1 or 0, and the stronghold bit mask. A different
            // order or type throws on these casts.
            bool isHost = (bool)args[0];
            int gunType = (int)args[1];
            int Gametime = (int)args[2];
            int maxHp = (int)args[3];
            int speedMode = (int)args[4];
            mReviverEnable = (int)args[5] == 1;
            int stronghold = (int)args[6];

            Debug.LogWarning("OnUpdateLobbyJdgeInfo:" + isHost);

            // Bits 0 to 3 of the mask map to strongholds A to D. A mask of 5 enables A and C, and
            // 0 disables all four.
            mStrongholdAEnable = (stronghold & 1) != 0;
            mStrongholdBEnable = (stronghold & 2) != 0;
            mStrongholdCEnable = (stronghold & 4) != 0;
            mStrongholdDEnable = (stronghold & 8) != 0;

            // The battle parameter button is hidden for host and client alike on every judge
            // update.
            transform.Find("TopBar/BattleParamButton").gameObject.SetActive(false);

            if (isHost)
            {
                mIsHost = isHost;
                transform.Find("RoomSettingPanel/HostModeSetting").gameObject.SetActive(true);
                transform.Find("RoomSettingPanel/ClientModeSetting").gameObject.SetActive(false);
                transform.Find("PlayersInfo/PlayerInfo_Judge/JoinButton").gameObject.SetActive(true);

                Transform setting = transform.Find("RoomSettingPanel");
                // Tap toggle type and gun value are inverted: gun 0 shows type 1, and any other
                // gun shows type 0. This matches OnGunFireType, where type 0 sends gun 1.
                setting.Find("HostModeSetting/Viewport/Content/GunType/TapToggle").GetComponent<TapToggle>().SetType(gunType == 0 ? 1 : 0);
                // The time index is minutes minus one, so 5 minutes selects index 4;
                // OnChangeGameTime adds the one back.
                setting.Find("HostModeSetting/Viewport/Content/Time/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect = Gametime - 1;
                setting.Find("HostModeSetting/Viewport/Content/Time/ButtonSelect/Text").GetComponent<Text>().text = Gametime.ToString();
                // The armor index is max HP in hundreds minus one: 300 gives 300 / 100 - 1 = 2,
                // and OnChangeGameMaxHp maps index 2 back to 300.
                setting.Find("HostModeSetting/Viewport/Content/Armor/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect = maxHp / 100 - 1;
                setting.Find("HostModeSetting/Viewport/Content/Armor/ButtonSelect/Text").GetComponent<Text>().text = maxHp.ToString();
                setting.Find("HostModeSetting/Viewport/Content/Speed/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect = speedMode;
                // Storing the received speed keeps OnChnageSpeed from sending it back if the
                // selector reports the same index.
                mSpeed = speedMode;
                // Speed indexes 0 and 1 pick the slow and middle text; every other value,
                // including negative ones, falls to fast.
                string speedModeStr = Languages.GetTextByKey("battle_room_race_slow");
                if (speedMode == 0)
                {
                    speedModeStr = Languages.GetTextByKey("battle_room_race_slow");
                }
                else if (speedMode == 1)
                {
                    speedModeStr = Languages.GetTextByKey("battle_room_race_middle");
                }
                else
                {
                    speedModeStr = Languages.GetTextByKey("battle_room_race_fast");
                }
                setting.Find("HostModeSetting/Viewport/Content/Speed/ButtonSelect/Text").GetComponent<Text>().text = speedModeStr;

                // The flag fields are written above, before these toggles are set, so any revive
                // or stronghold handler called by these toggles finds the value equal to its field
                // and sends nothing.
                setting.Find("HostModeSetting/Viewport/Content/ReviveEnable/Stronghold").GetComponent<Toggle>().isOn = mReviverEnable;
                setting.Find("HostModeSetting/Viewport/Content/ReviveEnable/name").GetComponent<TextLanguages>().Key = (mReviverEnable ? "battle_room_conquest_revivepoint_yes" : "battle_room_conquest_revivepoint_no");
                setting.Find("HostModeSetting/Viewport/Content/Stronghold/StrongholdA").GetComponent<Toggle>().isOn = mStrongholdAEnable;
                setting.Find("HostModeSetting/Viewport/Content/Stronghold/StrongholdB").GetComponent<Toggle>().isOn = mStrongholdBEnable;
                setting.Find("HostModeSetting/Viewport/Content/Stronghold/StrongholdC").GetComponent<Toggle>().isOn = mStrongholdCEnable;
                setting.Find("HostModeSetting/Viewport/Content/Stronghold/StrongholdD").GetComponent<Toggle>().isOn = mStrongholdDEnable;

            }
            else
            {
                // Clients get a read-only panel: values are shown as text and language keys
                // instead of selectors.
                transform.Find("RoomSettingPanel/HostModeSetting").gameObject.SetActive(false);
                transform.Find("RoomSettingPanel/ClientModeSetting").gameObject.SetActive(true);

                Transform content = transform.Find("RoomSettingPanel");
                content.Find("ClientModeSetting/Viewport/Content/GunType/Text").GetComponent<TextLanguages>().Key = (gunType == 0 ? "battle_room_conquest_watergun" : "battle_room_conquest_infraredgun");

                // The time text is the number followed by the localized battle_room_min word, so 5
                // becomes 5 plus that word; the closure captures content and Gametime from this
                // call.
                content.Find("ClientModeSetting/Viewport/Content/Time/Text").GetComponent<TextLanguages>().SetChangeCallback(() => { content.Find("ClientModeSetting/Viewport/Content/Time/Text").GetComponent<Text>().text = string.Format("{0}" + Languages.GetTextByKey("battle_room_min"), Gametime); });
                content.Find("ClientModeSetting/Viewport/Content/Armor/Text").GetComponent<Text>().text = maxHp.ToString();
                string speedModeStr = Languages.GetTextByKey("battle_room_race_slow");
                if (speedMode == 0)
                {
                    speedModeStr = Languages.GetTextByKey("battle_room_race_slow");
                }
                else if (speedMode == 1)
                {
                    speedModeStr = Languages.GetTextByKey("battle_room_race_middle");
                }
                else
                {
                    speedModeStr = Languages.GetTextByKey("battle_room_race_fast");
                }
                content.Find("ClientModeSetting/Viewport/Content/Speed/Text").GetComponent<Text>().text = speedModeStr;
                content.Find("ClientModeSetting/Viewport/Content/ReviveEnable/Stronghold").GetComponent<Toggle>().isOn = mReviverEnable;
                content.Find("ClientModeSetting/Viewport/Content/ReviveEnable/name").GetComponent<TextLanguages>().Key = (mReviverEnable ? "battle_room_conquest_revivepoint_yes" : "battle_room_conquest_revivepoint_no");
                content.Find("ClientModeSetting/Viewport/Content/Stronghold/StrongholdA").GetComponent<Toggle>().isOn = mStrongholdAEnable;
                content.Find("ClientModeSetting/Viewport/Content/Stronghold/StrongholdB").GetComponent<Toggle>().isOn = mStrongholdBEnable;
                content.Find("ClientModeSetting/Viewport/Content/Stronghold/StrongholdC").GetComponent<Toggle>().isOn = mStrongholdCEnable;
                content.Find("ClientModeSetting/Viewport/Content/Stronghold/StrongholdD").GetComponent<Toggle>().isOn = mStrongholdDEnable;

            }

        }

        //更新玩家信息
        private void OnUpdateLobbyPlayer(params object[] args)
        {
            // The eight args come in a fixed order: netId, name, host, ready, team id, avatar id,
            // local flag, team slot number.
            Player player = new Player();
            player.netId = (uint)args[0];
            player.name = (string)args[1];
            player.isHost = (bool)args[2];
            player.isReady = (bool)args[3];
            player.teamID = (int)args[4];
            player.avatarID = (int)args[5];
            player.isLocal = (bool)args[6];
            player.teamNum = (int)args[7];

            // Together the two checks insert a new player or overwrite an existing one with the
            // same netId, so repeated updates for one player never add duplicates.
            if (mPlayerDic.ContainsKey(player.netId.ToString()))
            {
                mPlayerDic[player.netId.ToString()] = player;
            }

            if (!mPlayerDic.ContainsKey(player.netId.ToString()))
            {
                mPlayerDic.Add(player.netId.ToString(), player);
            }
            Debug.Log("TeamBatle--->" + mPlayerDic.Count);

            // Every slot is redrawn from the whole dictionary after each single update.
            UpdatePlayerNode();

            // A player update reporting unready cancels a running countdown. The label, which
            // Countdown overwrote with seconds, is then put back to the cancel or ready text
            // according to the current state.
            if (!player.isReady && CountDown != null)
            {
                StopCoroutine(CountDown);
                if ((State)mStateMachine.CurrentStateKey() == State.Ready)
                {
                    transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(() => { transform.Find("ReadyButton/Text").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("battle_cancel"); });
                }

                if ((State)mStateMachine.CurrentStateKey() == State.UnReady)
                {
                    transform.Find("ReadyButton/Text").GetComponent<TextLanguages>().SetChangeCallback(() => { transform.Find("ReadyButton/Text").GetComponent<Text>().text = COMMON.Languages.GetTextByKey("battle_ready"); });
                }
            }
        }

        /// <summary>
        /// Redraws every player slot in two passes. It first clears the judge slot and every child
        /// of PlayersInfo/Content, then fills one slot per dictionary entry with name, avatar, self
        /// background, ready mark, host mark and dark background, and hides that slot's join
        /// button.
        /// </summary>
        private void UpdatePlayerNode()
        {
            Transform img = null;
            img = transform.Find("PlayersInfo/PlayerInfo_Judge");
            img.Find("SelfBg").gameObject.SetActive(false);
            img.Find("AvatarImageBg/Avatar").gameObject.SetActive(false);
            img.Find("Name").gameObject.SetActive(false);
            img.Find("Ready").gameObject.SetActive(false);
            // The judge slot's join button shows only for the host, while team slots show theirs
            // in any state other than Ready.
            img.Find("JoinButton").gameObject.SetActive(mIsHost);
            img.Find("bgDark").gameObject.SetActive(false);

            Transform teamsContent = transform.Find("PlayersInfo/Content");
            for (int i = 0; i < teamsContent.childCount; i++)
            {
                img = teamsContent.GetChild(i);
                img.Find("SelfBg").gameObject.SetActive(false);
                img.Find("AvatarImageBg/Avatar").gameObject.SetActive(false);
                img.Find("Name").gameObject.SetActive(false);
                img.Find("Ready").gameObject.SetActive(false);
                if ((State)mStateMachine.CurrentStateKey() != State.Ready)
                {
                    img.Find("JoinButton").gameObject.SetActive(true);
                }
                img.Find("bgDark").gameObject.SetActive(false);
            }

            foreach (var item in mPlayerDic)
            {
                // The slot is chosen from team id and teamNum, so a red player with teamNum 2 maps
                // to PlayersInfo/Content/PlayerInfo_Red_2. If no child has that name, Find returns
                // null and the entry is skipped.
                switch ((ETeamType)item.Value.teamID)
                {
                    case ETeamType.EJudge:
                        img = transform.Find("PlayersInfo/PlayerInfo_Judge");
                        break;
                    case ETeamType.EBlue:
                        img = transform.Find("PlayersInfo/Content/PlayerInfo_Blue_" + item.Value.teamNum);
                        break;
                    case ETeamType.ERed:
                        img = transform.Find("PlayersInfo/Content/PlayerInfo_Red_" + item.Value.teamNum);
                        break;
                    default:
                        break;
                }

                if (img == null)
                    continue;
                img.Find("Name").gameObject.SetActive(true);
                img.Find("Name").GetComponent<Text>().text = item.Value.name;
                img.Find("AvatarImageBg/Avatar").gameObject.SetActive(true);
                // Avatar sprites load from Resources by id, so avatarID 3 loads UIs/head3.
                img.Find("AvatarImageBg/Avatar").GetComponent<Image>().sprite = Resources.Load<Sprite>("UIs/head" + item.Value.avatarID);
                img.Find("SelfBg").gameObject.SetActive(item.Value.isLocal);
                img.Find("Ready").gameObject.SetActive(item.Value.isReady);
                img.Find("Name/host").gameObject.SetActive(item.Value.isHost);
                img.Find("bgDark").gameObject.SetActive(true);
                img.Find("JoinButton").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Removes by netId converted to a string, the same key form used on insert; an unknown id
        /// changes nothing and skips the redraw.
        /// </summary>
        private void OnDestroyLobbyPlayer(params object[] args)
        {
            uint netId = (uint)args[0];
            if (mPlayerDic.ContainsKey(netId.ToString()))
            {
                mPlayerDic.Remove(netId.ToString());
                UpdatePlayerNode();
            }
        }

        private void OnExitLobbyPlayerRoom(params object[] args)
        {
            Debug.Log("退出房间");
            // Unlike OnDestroyLobbyPlayer, the key arrives already as a string and is used without
            // conversion.
            String uuid = (string)args[0];
            if (mPlayerDic.ContainsKey(uuid))
            {
                mPlayerDic.Remove(uuid);
                UpdatePlayerNode();
            }
        }

        /// <summary>
        /// The first arg is a float count of seconds; the coroutine handle is kept in CountDown so
        /// OnUpdateLobbyPlayer can stop it.
        /// </summary>
        private void OnStartRoomCountdown(params object[] args)
        {
            float clock = (float)args[0];
            CountDown = StartCoroutine(Countdown(clock));
        }

        /// <summary>
        /// Counts and labels the filled rows in the red and blue scroll lists, skipping children
        /// named Empty or PlayerInfo. With children Empty, A and B, the red rows become R1 and R2
        /// and the title shows 2. The work runs inside a callback passed to
        /// CounterMachine.CreateCounter with 2.
        /// </summary>
        private void UpdateRoomPlayerNum()
        {
            Singleton<CounterMachine>.It.CreateCounter(2, () =>
            {
                int redcount = 0;
                Transform mContent = null;
                mContent = transform.Find("PlayersInfo/RedPlayers/Viewport/Content");

                for (int i = 0; i < mContent.childCount; i++)
                {
                    Transform m = mContent.GetChild(i);
                    if (m.name != "Empty" && m.name != "PlayerInfo")
                    {
                        redcount++;
                        m.Find("CodeName").GetComponent<Text>().text = "R" + redcount;
                    }
                }
                transform.Find("PlayersInfo/Title/RedITitle/Num").GetComponent<Text>().text = redcount.ToString();

                int bluecount = 0;
                mContent = transform.Find("PlayersInfo/BluePlayers/Viewport/Content");
                for (int i = 0; i < mContent.childCount; i++)
                {
                    Transform m = mContent.GetChild(i);
                    if (m.name != "Empty" && m.name != "PlayerInfo")
                    {
                        bluecount++;
                        m.Find("CodeName").GetComponent<Text>().text = "B" + bluecount;
                    }
                }
                transform.Find("PlayersInfo/Title/BlueITitle/Num").GetComponent<Text>().text = bluecount.ToString();
            });
        }

        /// <summary>
        /// Counts the clock down by frame time and writes it to the ready button label each frame,
        /// then turns on the loading screen for the battle module.
        /// </summary>
        IEnumerator Countdown(float clock)
        {
            Text tex = transform.Find("ReadyButton/Text").GetComponent<Text>();
            // The format #### rounds to a whole number with no fixed digits, so 2.6 shows 3.
            // Because the loop stops below 0.5, the last value shown is 1, never 0 or blank.
            while (clock > 0.5f)
            {
                clock -= Time.deltaTime;
                tex.text = clock.ToString("####");
                yield return null;
            }
            Loading.Enable = true;
            Loading.SetValue(0.0f);
            Loading.SetTipInfo(ModuleType.MT_Battle);
        }


        /// <summary>
        /// The arg is the confirmed ready flag, and the state follows it. On unready, the ready
        /// toggle is forced off so the button matches the room's answer.
        /// </summary>
        private void OnRoomReadySuccess(params object[] args)
        {
            bool isReady = (bool)args[0];

            // The state must change first, because UpdatePlayerNode below reads it to decide
            // whether team join buttons show.
            mStateMachine.ChangeState(isReady ? State.Ready : State.UnReady);
            if (!isReady)
                transform.Find("ReadyButton").GetComponent<Toggle>().isOn = false;

            UpdatePlayerNode();
        }

        /// <summary>
        /// 切换队伍
        /// </summary>
        /// <param name="num"></param>
        public void OnChangeNum(int num)
        {
            // Slot numbers 1 to 3 are team 0 and numbers above 3 are team 1, and the index sent is
            // the position within the team. So num 5 sends team 1 index 2, num 2 sends team 0
            // index 2, and num 0 or below sends team -1 with num as the index.
            int teamID = -1;
            if (num > 0 && num <= 3)
            {
                teamID = 0;
            }
            else if (num > 3)
            {
                teamID = 1;
            }

            // Requests are ignored while ready, and also when UIEventBlock.EventBlock returns
            // false; _CurrTeamID changes only after both checks pass.
            if ((State)mStateMachine.CurrentStateKey() == State.Ready)
            {
                return;
            }

            if (!UIEventBlock.EventBlock())
            {
                return;
            }

            Debug.LogWarning("OnChangeTeam:" + teamID);
            _CurrTeamID = teamID;
            // The slots are not redrawn here; they follow the dictionary, which changes only
            // through incoming events.
            EventMachine.SendEvent(BattleTeamEventID.EventID_UI2RoomRequestChangeIndex, _CurrTeamID, num > 3 ? num - 3 : num);
        }

        /// <summary>
        /// Sends the ready request only; the state machine switches when OnRoomReadySuccess reports
        /// the result.
        /// </summary>
        public void OnReady(bool isReady)
        {
            if (!UIEventBlock.EventBlock())
            {
                return;
            }

            EventMachine.SendEvent(BattleEventID.EventID_UI2RoomReady, isReady);
        }

        /// <summary>
        /// Last team id requested by OnChangeNum, starting at 0; OnGunFireType treats -1 as a case
        /// that allows the switch to gun 0.
        /// </summary>
        int _CurrTeamID;
        /// <summary>
        /// Goes through the event bus instead of calling PlayRoomFPVExpand directly, so
        /// OnFPVExpandUI and any other listener of that event react.
        /// </summary>
        public void OnFPVButtonClick()
        {
            EventMachine.SendEvent(BattleEventID.EventID_FPVPanelExpandUI, true);
        }

        bool IsFPVExpand;
        private const float AnimTime = 0.3f;
        private void OnFPVExpandUI(params object[] args)
        {
            bool isExpand = (bool)args[0];
            IsFPVExpand = isExpand;
            PlayRoomFPVExpand(IsFPVExpand);
        }

        /// <summary>
        /// Expanding slides the top bar up and moves the side panels and buttons far out along x;
        /// collapsing tweens them back to their normal anchors. The waiting indicator shows during
        /// the slide and closes when the settings panel tween completes, which ends together with
        /// the others because all of them use AnimTime.
        /// </summary>
        private void PlayRoomFPVExpand(bool isExpand)
        {
            if (isExpand)
            {
                // FPVPanelExpand is sent before the tweens start, so its listeners react at the
                // beginning of the slide.
                EventMachine.SendEvent(BattleEventID.EventID_FPVPanelExpand, true);

                Waitting.ShowWaitting();
                transform.Find("TopBar").GetComponent<RectTransform>().DOAnchorPosY(280, AnimTime);
                transform.Find("PlayersInfo").GetComponent<RectTransform>().DOAnchorPosX(-3080, AnimTime);
                transform.Find("ReadyButton").GetComponent<RectTransform>().DOAnchorPosX(3050.6f, AnimTime);
                transform.Find("FPVButton").GetComponent<RectTransform>().DOAnchorPosX(2346.4f, AnimTime);
                transform.Find("RoomSettingPanel").GetComponent<RectTransform>().DOAnchorPosX(3080, AnimTime).OnComplete(
                    () => {
                        Waitting.CloseWitting();
                    }
                    );

            }
            else
            {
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
                    });

            }
        }

        public void OpenSetting()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }

        public void OnEnterLobby()
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2EnterLobby);
        }

        /// <summary>
        /// Creates a new AdvancedPanel instance under this view on every call, moved last among its
        /// siblings so it draws above them.
        /// </summary>
        public void OnOpenAdvanced()
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("BattleViews/AdvancedPanel"), transform);
            go.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Type 0 stores and sends gun value 1 directly. Type 1 needs either a working water gun
        /// device in the current connection mode or team id -1; in that case, the selection
        /// prompt's first callback stores and sends gun value 0, and its second callback puts the
        /// toggle back to type 0. Otherwise a plain prompt is shown and the toggle is put back to
        /// type 0.
        /// </summary>
        public void OnGunFireType(int type)
        {
            Debug.Log("OnGunFireType:" + type);
            if (type == 0)
            {
                ConfigurationManager.SetValue(1, "MultiPlayerConfigurationData", "JudgeConfiguration", "Gun", "value");
                EventMachine.SendEvent(BattleTeamEventID.EventID_UI2ChangeGunTyp, 1);
            }
            else if (type == 1)
            {
                // The control is chosen by GlobeValue.IsSimulator, so the simulation device list
                // is checked in the simulator and the ORC list otherwise.
                if (ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulation : ConnectMode.ORC).GetWorkingDeviceIDList().Contains(BRIRERELRobotDeviceType.WaterGun) || _CurrTeamID == -1) //裁判功能启动
                {
                    InfoShow.ShowSelectPrompt(Languages.GetTextByKey("popup_guntype_watergun_warring_desc"), () =>
                    {
                        ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "Gun", "value");
                        EventMachine.SendEvent(BattleTeamEventID.EventID_UI2ChangeGunTyp, 0);
                    }, () =>
                    {
                        transform.Find("RoomSettingPanel/HostModeSetting").Find("Viewport/Content/GunType/TapToggle").GetComponent<TapToggle>().SetType(0);
                    }, Languages.GetTextByKey("popup_guntype_watergun_warring_title"), Languages.GetTextByKey("popup_guntype_watergun_warring_cancel_btn"), Languages.GetTextByKey("popup_guntype_watergun_warring_ok_btn"));
                }
                else
                {
                    InfoShow.ShowPrompt(Languages.GetTextByKey("popup_guntype_noconect_desc"), () =>
                    {
                        transform.Find("RoomSettingPanel/HostModeSetting").Find("Viewport/Content/GunType/TapToggle").GetComponent<TapToggle>().SetType(0);
                    }, Languages.GetTextByKey("popup_guntype_noconect_title"), "");
                }
            }
        }

        public void OnChangeGameTime()
        {
            // The index plus one is minutes, and the config stores milliseconds, so index 4 sends
            // 5 and stores 5 * 60000 = 300000.
            int time = transform.Find("RoomSettingPanel").Find("HostModeSetting/Viewport/Content/Time/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect + 1;
            EventMachine.SendEvent(BattleTeamEventID.EventID_UI2ChangeGameTime, time);
            ConfigurationManager.SetValue(time * 60000, "MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value");
            Debug.Log("Team----->OnChangeGameTime:" + time);
        }

        public void OnChangeGameMaxHp()
        {
            // The index plus one counts hundreds of HP, so index 2 sends and stores 300.
            int maxHp = transform.Find("RoomSettingPanel").Find("HostModeSetting/Viewport/Content/Armor/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect + 1;
            EventMachine.SendEvent(BattleTeamEventID.EventID_UI2ChangeMaxHp, maxHp * 100);
            ConfigurationManager.SetValue(maxHp * 100, "MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value");
            Debug.Log("Team----->OnChangeGameMaxHp:" + maxHp);
        }

        public void OnChnageSpeed()
        {
            int speed = transform.Find("RoomSettingPanel/HostModeSetting/Viewport/Content/Speed/ButtonSelect").GetComponent<ButtonSelect>().mCurrSelect;
            // A speed event is sent only when the index differs from the last one. mSpeed holds
            // the last received or sent index, so choosing that same index sends nothing.
            if (speed != mSpeed)
            {
                mSpeed = speed;
                EventMachine.SendEvent(BattleTeamEventID.EventID_UI2ChangeSpeed, mSpeed);
            }
        }

        public void OnRandomSkillButtonClick()
        {
            transform.parent.Find("Panels/RandomSkillPanelNode/RandomSkillPanel").gameObject.SetActive(true);
        }

        /// <summary>
        /// The field is compared first, so a value equal to the last received or sent one sends
        /// nothing; the flag goes out as 1 or 0, the same form judge info uses.
        /// </summary>
        public void OnChangeReviverEnable(bool value)
        {
            if (value != mReviverEnable)
            {
                mReviverEnable = value;
                EventMachine.SendEvent(BattleTeamEventID.EventID_UI2ChangeReviveEnable, value ? 1 : 0);
            }
        }

        /// <summary>
        /// Each stronghold handler updates only its own flag, then the full mask is rebuilt from
        /// all four toggles.
        /// </summary>
        public void OnChangeStrongholdAEnable(bool value)
        {
            if (value != mStrongholdAEnable)
            {
                mStrongholdAEnable = value;
                ChangeStrongholdEnable();
            }
        }

        public void OnChangeStrongholdBEnable(bool value)
        {
            if (value != mStrongholdBEnable)
            {
                mStrongholdBEnable = value;
                ChangeStrongholdEnable();
            }
        }

        public void OnChangeStrongholdCEnable(bool value)
        {
            if (value != mStrongholdCEnable)
            {
                mStrongholdCEnable = value;
                ChangeStrongholdEnable();
            }
        }

        public void OnChangeStrongholdDEnable(bool value)
        {
            if (value != mStrongholdDEnable)
            {
                mStrongholdDEnable = value;
                ChangeStrongholdEnable();
            }
        }

        /// <summary>
        /// Builds the mask from the host panel toggles, not from the fields: A and D on gives 1 | 8
        /// = 9, the same bit layout that OnUpdateLobbyJdgeInfo reads.
        /// </summary>
        private void ChangeStrongholdEnable()
        {
            Transform setting = transform.Find("RoomSettingPanel");
            int stronghold =
                (setting.Find("HostModeSetting/Viewport/Content/Stronghold/StrongholdA").GetComponent<Toggle>().isOn ? 1 : 0) |
                (setting.Find("HostModeSetting/Viewport/Content/Stronghold/StrongholdB").GetComponent<Toggle>().isOn ? 2 : 0) |
                (setting.Find("HostModeSetting/Viewport/Content/Stronghold/StrongholdC").GetComponent<Toggle>().isOn ? 4 : 0) |
                (setting.Find("HostModeSetting/Viewport/Content/Stronghold/StrongholdD").GetComponent<Toggle>().isOn ? 8 : 0);
            EventMachine.SendEvent(BattleTeamEventID.EventID_UI2ChangeStronghold, stronghold);
        }


        /// <summary>
        /// Called from Start on the first visit as well as by the guide button.
        /// </summary>
        public void OnTeamGuideButtonClick()
        {
            transform.parent.Find("Panels/BattleTeamGuidePanelNode/BattleTeamGuidePanel").gameObject.SetActive(true);
        }

        /// <summary>
        /// All four states are registered before the current state is set to Init.
        /// </summary>
        private void InitilizeStateMachine()
        {
            mStateMachine = new StateMachine<ViewBattleRoomTeam>(this);
            mStateMachine.Add(State.Init, new StateInit());
            mStateMachine.Add(State.UnReady, new StateUnReady());
            mStateMachine.Add(State.Ready, new StateReady());
            mStateMachine.Add(State.Exit, new StateExit());
            mStateMachine.SetCurrentState(State.Init);
        }
    }
}
