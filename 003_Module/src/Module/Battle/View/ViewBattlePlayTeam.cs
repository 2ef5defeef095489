/*
 * Runs the team-battle HUD for the local player. Awake registers handlers for battle and UI
 * events, and OnDestroy unregisters them. Each handler finds child transforms by path, either
 * under this object or under the sibling "FPVBattlePanel", and updates them. Start hides the main
 * HUD, reads the local player and team IDs, and starts BattleReady. BattleReady moves the loading
 * bar and start animation forward as mJudgeState rises from 2 to 5; only OnJudgeStateChange writes
 * that field. Teammate boards are cloned from a "Player" template and found again by the name
 * "Player-<id>". The stronghold progress node, marker rectangle and success banner each keep a
 * clock field that events refresh, while a coroutine hides the element once the refreshes stop.
 */
using Base.TOOL;
using COMMON;
using BRIREREL;
using DG.Tweening;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Module.Battle.View
{
    /// <summary>
    /// Needs a parent with "FPVBattlePanel" and "RobotInfoNode" children. Many handlers use the
    /// result of Transform.Find without a null check, so a missing path throws.
    /// </summary>
    public class ViewBattlePlayTeam : MonoBehaviour
    {
        /// <summary>
        /// The settings node is fetched once, on the first read of IsFullDisplay. After that, each
        /// read calls GetValue on the cached node.
        /// </summary>
        IDataNode mIsFullDisplayData;
        bool IsFullDisplay
        {
            get
            {
                if (mIsFullDisplayData == null)
                {
                    mIsFullDisplayData = SettingManager.GetSettingData("Display", "FPVFullDisplay");
                }
                return mIsFullDisplayData.GetValue<bool>();
            }
        }

        /// <summary>
        /// The player and team IDs start at -1 and keep that value if Start finds no matching
        /// BattleData entry. While the team is -1, OnSycnRobotInfo drops every sync.
        /// </summary>
        int mCurrPlayerID = -1;
        int mCurrTeamID = -1;
        /// <summary>
        /// Holds the marker named in the local player's latest OnHoldStrongholdResult.
        /// OnUpdateMarkerRect draws a rectangle only for this marker.
        /// </summary>
        int mStrongMarkerid = -1;
        /// <summary>
        /// Loading stage set by OnJudgeStateChange. BattleReady waits for the thresholds 2, 3, 4
        /// and 5, and OnServerDisConnect checks for values below 3.
        /// </summary>
        int mJudgeState = 0;

        /// <summary>
        /// Pixel size of the first-person view. It turns normalized vision rectangles into anchored
        /// positions and sizes. It is computed once in Awake, so a later change to the full-display
        /// setting does not affect it.
        /// </summary>
        private Vector2 FPVSize;

        private void Awake()
        {
            FPVSize = Common.GetFPVSize(this.IsFullDisplay);

            // Every Register here has a matching Unregister in OnDestroy, with the same event ID
            // and handler. A new handler needs both calls so the pair stays matched.
            EventMachine.Register(CommonEventID.Event_UIView_Open, this.OnSettingViewOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Close, this.OnSettingViewClose);

            EventMachine.Register(CommonEventID.Event_ReticleTypeChange, this.OnReticlePosUpdate);

            EventMachine.Register(BattleEventID.EventID_SycnRobotInfo, OnSycnRobotInfo);

            EventMachine.Register(BattleEventID.EventID_RobotAttackSuccess, OnAttackSuccess);

            EventMachine.Register(BattleEventID.EventID_RobotBuff, OnRobotBuff);

            EventMachine.Register(BattleEventID.EventID_BattleTimeChange, OnTimeChange);

            EventMachine.Register(BattleEventID.EventID_BattleEnd, OnBattleEnd);

            EventMachine.Register(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);

            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);

            EventMachine.Register(BattleEventID.EventID_Disconnect, OnServerDisConnect);

            EventMachine.Register(BattleTeamEventID.EventID_HoldStrongholdResult, OnHoldStrongholdResult);

            EventMachine.Register(BattleTeamEventID.EventID_RobotRevive, OnRobotRevive);

            EventMachine.Register(BattleTeamEventID.EventID_GetStrongholdMarker, OnUpdateMarkerRect);

            EventMachine.Register(BattleTeamEventID.EventID_InvincibleCD, OnUpdateInvincibleCD);

            EventMachine.Register(BattleTeamEventID.EventID_InitStrongholdStatus, OnInitStrongholdStatus);

            EventMachine.Register(BattleTeamEventID.EventID_BadInjuredCD, OnUpdateBadJuredCD);

            EventMachine.Register(BattleTeamEventID.EventID_KillSuccess, OnKillSuccess);

            EventMachine.Register(BattleEventID.EventID_StartAnimEnd, OnStartAnimEnd);

            EventMachine.Register(BattleTeamEventID.EventID_JudgePlay, OnJudgePlay);

            // Input.multiTouchEnabled is a global Unity setting, so it stays on after this view is
            // destroyed.
            Input.multiTouchEnabled = true;
        }

        private void OnDestroy()
        {
            // Mirrors the registrations in Awake, one for one.
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, this.OnSettingViewOpen);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, this.OnSettingViewClose);

            EventMachine.Unregister(CommonEventID.Event_ReticleTypeChange, this.OnReticlePosUpdate);

            EventMachine.Unregister(BattleEventID.EventID_SycnRobotInfo, OnSycnRobotInfo);

            EventMachine.Unregister(BattleEventID.EventID_RobotAttackSuccess, OnAttackSuccess);

            EventMachine.Unregister(BattleEventID.EventID_RobotBuff, OnRobotBuff);

            EventMachine.Unregister(BattleEventID.EventID_BattleTimeChange, OnTimeChange);

            EventMachine.Unregister(BattleEventID.EventID_BattleEnd, OnBattleEnd);

            EventMachine.Unregister(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);

            EventMachine.Unregister(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);
            EventMachine.Unregister(BattleEventID.EventID_Disconnect, OnServerDisConnect);

            EventMachine.Unregister(BattleTeamEventID.EventID_HoldStrongholdResult, OnHoldStrongholdResult);
            EventMachine.Unregister(BattleTeamEventID.EventID_RobotRevive, OnRobotRevive);

            EventMachine.Unregister(BattleTeamEventID.EventID_GetStrongholdMarker, OnUpdateMarkerRect);

            EventMachine.Unregister(BattleTeamEventID.EventID_InvincibleCD, OnUpdateInvincibleCD);

            EventMachine.Unregister(BattleTeamEventID.EventID_InitStrongholdStatus, OnInitStrongholdStatus);

            EventMachine.Unregister(BattleTeamEventID.EventID_BadInjuredCD, OnUpdateBadJuredCD);

            EventMachine.Unregister(BattleTeamEventID.EventID_KillSuccess, OnKillSuccess);

            EventMachine.Unregister(BattleEventID.EventID_StartAnimEnd, OnStartAnimEnd);

            EventMachine.Unregister(BattleTeamEventID.EventID_JudgePlay, OnJudgePlay);

   StopCoroutine("StartHoldStrong");
        }

        /// <summary>
        /// Start runs after Awake, so the handlers are already registered here. Any sync that
        /// arrives before the IDs below are read still sees -1 and is dropped.
        /// </summary>
        private void Start()
        {
            // The sibling panel holds the shared first-person controls. LockControl, LockAction,
            // OnRobotRevive and OnUpdateBadJuredCD all look it up again by the same name.
            Transform parent = base.transform.parent.Find("FPVBattlePanel");
            // These four panels stay hidden until LockControl(false) shows them, either at the end
            // of the start animation or when a referee resumes play.
            this.transform.Find("HPPanel").gameObject.SetActive(false);
            this.transform.Find("Time").gameObject.SetActive(false);
            this.transform.Find("Players").gameObject.SetActive(false);
            this.transform.Find("QuitButton").gameObject.SetActive(false);
            Vector2 vector = parent.Find("PublicScreenPanel/PublicScreen").GetComponent<RectTransform>().anchoredPosition;
            // Moves the public screen to y = -132 and keeps its current x.
            parent.Find("PublicScreenPanel/PublicScreen").GetComponent<RectTransform>().anchoredPosition = new Vector2(vector.x, -132f);

            IDataNode dataNode = Common.FindData("BattleData", "LocalPlayerData", "ID");
            if (dataNode != null)
            {
                this.mCurrPlayerID = dataNode.GetValue<int>();
            }
            dataNode = Common.FindData("BattleData", "LocalPlayerData", "TeamID");
            if (dataNode != null)
            {
                this.mCurrTeamID = dataNode.GetValue<int>();
            }

            // StartCoroutine runs BattleReady at once up to its first yield. The result panel is
            // hidden and the timer text is set before the rest of Start continues.
            StartCoroutine(BattleReady());

            // Removes every child except the template. Unity defers Destroy to the end of the
            // frame, so the child indices do not shift while this loop runs.
            Transform template = base.transform.Find("Players");
            for (int i = 0; i < template.childCount; i++)
            {
                Transform child = template.GetChild(i);
                if (child.name != "Player")
                {
                    UnityEngine.Object.Destroy(child.gameObject);
                }
            }

            // The button found at "ButtonSkillA" gets the BattleSkillA setting, and the one at
            // "ButtonSkillB" gets BattleSkillB, despite the local variable names.
            global::UI.ButtonSkill buttonSkillB = parent.Find("ButtonSkillA").GetComponent<UI.ButtonSkill>();
            global::UI.ButtonSkill buttonSkillB1 = parent.Find("ButtonSkillB").GetComponent<UI.ButtonSkill>();

            buttonSkillB.mSkillID = (int)COMMON.SettingManager.GetSettingData("Battle", "BattleSkillA").GetValue<int>();
            buttonSkillB1.mSkillID = (int)COMMON.SettingManager.GetSettingData("Battle", "BattleSkillB").GetValue<int>();

            //旧UI
            parent.Find("JoystickPanel").gameObject.SetActive(false);
            // Puts the start animator in its "Init" state. BattleReady plays "Start" once
            // mJudgeState reaches 4.
            this.transform.Find("Start").GetComponent<Animator>().Play("Init");
        }

        /// <summary>
        /// Checks mJudgeState once per second, so each stage can lag up to a second behind the
        /// state change. If the state jumps straight to 5, the remaining loops do not iterate and
        /// all later steps run in the same frame.
        /// </summary>
        IEnumerator BattleReady()
        {
            Debug.LogWarning("--------------> UI 进度显示！");

            this.transform.Find("ResultPanelNode/ResultPanel").gameObject.SetActive(false);

            // The configured time is in milliseconds, and integer division drops the remainder.
            // For example, 180000 becomes 180 seconds and 179999 becomes 179.
            int totalTime = ConfigurationManager.GetValue<int>(new string[] { "MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value" }) / 1000;
            // Formats minutes and seconds with two digits each, so 180 becomes "03:00" and 75
            // becomes "01:15".
            this.transform.Find("Time/Text").GetComponent<Text>().text = (totalTime / 60).ToString("D2") + ":" + (totalTime % 60).ToString("D2");
            // Resets the scale, because OnTimeChange scales this text up during the last ten
            // seconds.
            this.transform.Find("Time/Text").GetComponent<RectTransform>().localScale = Vector3.one;
            Loading.SetValue(0.5f);

            //等待服务器数据到达
            while (this.mJudgeState < 2)
            {
                yield return new WaitForSeconds(1);
            }
            Loading.SetValue(0.75f);

            //等待资源准备就绪
            while (this.mJudgeState < 3)
            {
                yield return new WaitForSeconds(1);
            }

            Loading.SetValue(1.0f);

            //等待主控开发加载初始化
            while (this.mJudgeState < 4)
            {
                yield return new WaitForSeconds(1);
            }

            //启动倒数
            this.transform.Find("Start").GetComponent<Animator>().Play("Start");
            // This final wait has nothing after it, so the coroutine simply ends once the state
            // reaches 5.
            while (this.mJudgeState < 5)
            {
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Fills the loading bar only while BattleReady has not yet set it to 1.0 itself, which
        /// happens at state 3.
        /// </summary>
        private void OnServerDisConnect(params object[] args)
        {
            if (this.mJudgeState < 3)
            {
                Loading.SetValue(1.0f);
            }
        }

        /// <summary>
        /// args[0] must be a ModuleType, or the cast throws. Only the settings module sends the
        /// pause event. OnSetting on this view opens that module, so the settings button here
        /// pauses the game through this handler.
        /// </summary>
        private void OnSettingViewOpen(params object[] args)
        {
            ModuleType type = (ModuleType)args[0];
            if (type == ModuleType.MT_Setting)
            {
                //游戏暂停
                EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, true);
            }
        }

        /// <summary>
        /// Counterpart of OnSettingViewOpen: closing the settings module sends the same event with
        /// false.
        /// </summary>
        private void OnSettingViewClose(params object[] args)
        {
            ModuleType type = (ModuleType)args[0];
            if (type == ModuleType.MT_Setting)
            {
                ////游戏恢复
                EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, false);
            }
        }


        /// <summary>
        /// The arguments are player ID, team ID, current HP, max HP, name, icon ID and slot number,
        /// in that order, with the exact types cast below.
        /// </summary>
        private void OnSycnRobotInfo(params object[] args)
        {
            int planyerid = (int)args[0];
            int teamid = (int)args[1];
            float curr = (float)args[2];
            float max = (float)args[3];
            string name = (string)args[4];
            int iconid = (int)args[5];
            int num = (int)args[6];

            // Keeps only the local player's team. A team of -1 is always dropped, and so is every
            // sync while mCurrTeamID is still -1.
            if (teamid == -1 || teamid != this.mCurrTeamID)
            {
                return;
            }
            // The local player's death panel shows only when HP is exactly 0 and the start
            // animation has ended. Before that it stays hidden even at 0 HP.
            if (planyerid == this.mCurrPlayerID)
            {
                //大血片是否显示
                this.transform.Find("DeadPanelNode/DeadPanel").gameObject.SetActive(curr == 0 && mIsStartAnimEnd);
            }

            // The first sync for a player clones the template and names the clone "Player-<id>".
            // Later syncs find the clone by that name, as do OnRobotBuff and
            // OnDestroyBattlePlayer.
            Transform player = base.transform.Find("Players/Player-" + planyerid);
            if (player == null)
            {
                GameObject template = base.transform.Find("Players/Player").gameObject;

                player = UnityEngine.Object.Instantiate(template, template.transform.parent).transform;
                player.name = "Player-" + planyerid;
                player.gameObject.SetActive(true);

                player.Find("Name").GetComponent<Text>().text = Common.ShortenName(name, 10);

                string spriteRes = "";
                Color teamcolor = Color.white;
                // Picks the board sprite and accent color by team, with a "host" variant for the
                // local player. For example, the local player on EBlue gets the path ending
                // "blue-host" and color index 8.
                if ((ETeamType)teamid == ETeamType.EBlue)
                {
                    spriteRes = "UI/BattleTeam/img-battle-player-board-bg-blue-" + ((this.mCurrPlayerID == planyerid) ? "host" : "guest");
                    teamcolor = GlobeValue.CommonRobotColors[8];
                }
                else if ((ETeamType)teamid == ETeamType.ERed)
                {
                    spriteRes = "UI/BattleTeam/img-battle-player-board-bg-red-" + ((this.mCurrPlayerID == planyerid) ? "host" : "guest");
                    teamcolor = GlobeValue.CommonRobotColors[9];
                }
                Sprite sprite = Resources.Load<Sprite>(spriteRes);
                player.Find("container").GetComponent<Image>().sprite = sprite;
                player.Find("container/Image").GetComponent<Image>().color = teamcolor;

                // An icon ID of -1 keeps the template's head image.
                if(iconid!=-1)
                {
                    sprite = Resources.Load<Sprite>("UIs/head" + iconid);
                    player.Find("container/BackImage").GetComponent<Image>().sprite = sprite;
                }


            }

            // The slot number, name and HP fill are refreshed on every sync, not only when the
            // board is created. For example, 150 of 600 HP gives a fill of 0.25.
            player.Find("Num").GetComponent<Text>().text = num.ToString();
            player.Find("Name").GetComponent<Text>().text = Common.ShortenName(name, 10);
            player.Find("MarkLive/Image").GetComponent<Image>().fillAmount = curr / max;

            // Orders the boards by slot number. The template is also a child of "Players", so it
            // takes up a sibling position too.
            player.SetSiblingIndex(num);

            player.GetComponent<Animator>().StopPlayback();
            // Plays "PlayerDead" when HP is exactly 0 and "PlayerHited" otherwise, on every sync
            // including the one that creates the board.
            player.GetComponent<Animator>().Play(curr == 0 ? "PlayerDead" : "PlayerHited");

        }

        /// <summary>
        /// args[0] is the remaining time in whole seconds.
        /// </summary>
        private void OnTimeChange(params object[] args)
        {
            Text text = this.transform.Find("Time/Text").GetComponent<Text>();

            int time = (int)args[0];
            // The first time the clock drops below 30, the AudioSource plays once. isCriticalTime
            // is set false only in its initializer, so the sound does not repeat.
            if (!isCriticalTime && time < 30)//倒数30s
            {
                GetComponent<AudioSource>().volume = 1;
                GetComponent<AudioSource>().Play();

                isCriticalTime = true;
            }

            // Below 10 seconds the text shows the bare number, for example "7". Each call restarts
            // a 0.5-second tween that scales the text from 1 to 2 and fades it in. At 10 or more,
            // the text uses the mm:ss format with its scale reset to 1.
            if (time < 10)
            {
                text.GetComponent<RectTransform>().DOScale(Vector3.one * 2, 0.5f).ChangeStartValue(Vector3.one);
                text.DOColor(Color.white, 0.5f).ChangeStartValue(new Color(1, 1, 1, 0));
                text.text = time.ToString();
            }
            else
            {
                text.text = (time / 60).ToString("D2") + ":" + (time % 60).ToString("D2");
                text.GetComponent<RectTransform>().localScale = Vector3.one;
            }

        }

        bool isCriticalTime = false;
        /// <summary>
        /// Anchored position of the reticle, set by OnReticlePosUpdate. The damage and kill popups
        /// are placed here, and it is the zero vector until the first update.
        /// </summary>
        Vector2 reticlePos = new Vector2();

        /// <summary>
        /// Only hits made by the local player get a popup. Casting to int drops the fraction, so a
        /// damage of 12.9 shows "12".
        /// </summary>
        private void OnAttackSuccess(params object[] args)
        {
            int myPlayerId = (int)args[0];
            float damage = (float)args[1];
            if (this.mCurrPlayerID == myPlayerId)
            {
                GameObject template = base.transform.Find("EffectPanel/DamageDone").gameObject;
                GameObject damageObj = UnityEngine.Object.Instantiate(template, template.transform.parent);
                damageObj.transform.localPosition = reticlePos;

                damageObj.transform.Find("bg/Text").GetComponent<Text>().text = ((int)damage).ToString();

                damageObj.SetActive(true);
                // Each popup clone destroys itself after 0.6 seconds, so overlapping hits each get
                // their own clone.
                UnityEngine.Object.Destroy(damageObj, 0.6f);
            }
        }

        /// <summary>
        /// Unlike OnAttackSuccess, this checks no player ID, so every kill event spawns a popup at
        /// the reticle.
        /// </summary>
        private void OnKillSuccess(params object[] args)
        {
            GameObject template = base.transform.Find("EffectPanel/Kill").gameObject;
            GameObject damageObj = UnityEngine.Object.Instantiate(template, template.transform.parent);
            damageObj.transform.localPosition = reticlePos;

            damageObj.SetActive(true);
            UnityEngine.Object.Destroy(damageObj, 0.6f);
        }

        private void OnReticlePosUpdate(params object[] args)
        {
            // Reads the position from the RectTransform in args[1].
            RectTransform rect = (RectTransform)args[1];
            this.reticlePos = rect.anchoredPosition;
            Debug.Log("ViewBattleArena----->OnReticlePosUpdate:" + reticlePos);
        }

        /// <summary>
        /// The arguments are buff ID, add (true) or remove (false), robot ID, team ID and a
        /// parameter, in that order. Robots without a board, such as those on the other team, are
        /// ignored.
        /// </summary>
        private void OnRobotBuff(params object[] args)
        {
            var buffID = (int)args[0];
            var buffType = (bool)args[1];
            var robotID = (int)args[2];
            var teamID = (int)args[3];
            var buffparam = (int)args[4];

            Transform player = base.transform.Find("Players/Player-" + robotID);

            if (player == null)
            {
                return;
            }

            if (buffType)
            {
                Transform buffTemplate = player.Find("Buffs/Buff");

                if (buffTemplate != null)
                {
                    // A buff is shown only if an icon resource exists for its ID. The clone is
                    // named "Buff<id>" so that removal can find it. Adding the same ID twice
                    // creates two clones with the same name, and each removal destroys one of
                    // them.
                    Sprite buffIcon = Resources.Load<Sprite>("UIs/buffs/buff_" + buffID + "_icon");
                    if (buffIcon != null)
                    {
                        GameObject buffObj = UnityEngine.Object.Instantiate(buffTemplate.gameObject, buffTemplate.transform.parent);
                        buffObj.transform.Find("Image").GetComponent<Image>().sprite = buffIcon;
                        buffObj.name = "Buff" + buffID;
                        buffObj.SetActive(true);

                        Color color = Color.white;
                        // Colors the icon relative to the local team. For IDs 1501 and 1502, team
                        // 1 gets index 8 and any other team gets index 9. IDs 1503 and 1504 get
                        // the reverse. Any other ID stays white.
                        switch (buffID)
                        {
                            case 1501:
                                color = this.mCurrTeamID == 1 ? GlobeValue.CommonRobotColors[8] : GlobeValue.CommonRobotColors[9];
                                break;
                            case 1502:
                                color = this.mCurrTeamID == 1 ? GlobeValue.CommonRobotColors[8] : GlobeValue.CommonRobotColors[9];
                                break;
                            case 1503:
                                color = this.mCurrTeamID == 1 ? GlobeValue.CommonRobotColors[9] : GlobeValue.CommonRobotColors[8];
                                break;
                            case 1504:
                                color = this.mCurrTeamID == 1 ? GlobeValue.CommonRobotColors[9] : GlobeValue.CommonRobotColors[8];
                                break;
                        }
                        buffObj.GetComponent<Image>().color = color;

                    }

                }
            }
            else
            {
                Transform buff = player.Find("Buffs/Buff" + buffID);
                if (buff != null)
                {
                    UnityEngine.Object.Destroy(buff.gameObject);
                }
            }
        }

        /// <summary>
        /// Closes any prompt, pauses play, hides the death and revive panels, and shows the result
        /// panel. args[0] is the winning team ID, and -1000 means a draw.
        /// </summary>
        private void OnBattleEnd(params object[] args)
        {
            InfoShow.ClosePrompt();

            EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, true);

            this.transform.Find("DeadPanelNode/DeadPanel").gameObject.SetActive(false);
            this.transform.Find("ResultPanelNode/ResultPanel").gameObject.SetActive(true);
            this.transform.Find("ReviveTipsPanel").gameObject.SetActive(false);


            int teamid = (int)args[0];

            // Reads the team ID from BattleData again instead of using mCurrTeamID. For example,
            // with local team 0 and args[0] = 0, the text shows the victory string and the
            // animator plays "Win". All three cases write the same three text nodes under
            // "LOSE/BattleLose".
            if (teamid == Common.FindData("BattleData", "LocalPlayerData", "TeamID").GetValue<int>())
            {
                this.transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_play_victory");
                this.transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text/Text (1)").GetComponent<Text>().text = Languages.GetTextByKey("battle_play_victory");
                this.transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text/Text (2)").GetComponent<Text>().text = Languages.GetTextByKey("battle_play_victory");

                this.transform.Find("ResultPanelNode/ResultPanel").GetComponent<Animator>().Play("Win");
            }
            else if (teamid == -1000)
            {
                this.transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_play_draw");
                this.transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text/Text (1)").GetComponent<Text>().text = Languages.GetTextByKey("battle_play_draw");
                this.transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text/Text (2)").GetComponent<Text>().text = Languages.GetTextByKey("battle_play_draw");


                this.transform.Find("ResultPanelNode/ResultPanel").GetComponent<Animator>().Play("Draw");
            }
            else
            {
                this.transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_play_defeat");
                this.transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text/Text (1)").GetComponent<Text>().text = Languages.GetTextByKey("battle_play_defeat");
                this.transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text/Text (2)").GetComponent<Text>().text = Languages.GetTextByKey("battle_play_defeat");

                this.transform.Find("ResultPanelNode/ResultPanel").GetComponent<Animator>().Play("Lose");
            }
        }

        /// <summary>
        /// Destroys the first board whose name matches and stops there. An ID with no board changes
        /// nothing.
        /// </summary>
        private void OnDestroyBattlePlayer(params object[] args)
        {
            int playerid = (int)args[0];
            Transform root = base.transform.Find("Players");
            for (int i = 0; i < root.childCount; i++)
            {
                if (root.GetChild(i).name == "Player-" + playerid)
                {
                    UnityEngine.Object.Destroy(root.GetChild(i).gameObject);
                    return;
                }
            }

        }


        /// <summary>
        /// The only place that writes mJudgeState, which drives BattleReady and OnServerDisConnect.
        /// </summary>
        private void OnJudgeStateChange(params object[] args)
        {
            this.mJudgeState = (int)args[0];
        }

        /// <summary>
        /// mStrongHoldClock is both a countdown and a "running" flag: 0 means no hide coroutine is
        /// active. The same holds for mStrongholdSuccessClock.
        /// </summary>
        float mStrongHoldClock = 0;
        Transform mStrongHoldNode = null;
        float mStrongholdSuccessClock = 0;

        /// <summary>
        /// Takes 0.1 off the clock every 0.1 seconds. A refresh to 0.3 therefore keeps the node
        /// visible for about three ticks after the last update.
        /// </summary>
        private IEnumerator EnableStrongHoldNode()
        {
            this.transform.Find("StrongHoldNode").gameObject.SetActive(true);
            while (mStrongHoldClock > 0)
            {
                mStrongHoldClock -= 0.1f;
                yield return new WaitForSeconds(0.1f);
            }

            // Setting the clock to exactly 0 matters, because float steps can stop just below
            // zero. UpdateStrongHoldNode starts a new coroutine only when the clock equals 0.
            mStrongHoldClock = 0;
            this.transform.Find("StrongHoldNode/Slider").GetComponent<Slider>().value = 0;
            //隐藏
            this.transform.Find("StrongHoldNode").gameObject.SetActive(false);
        }

        /// <summary>
        /// Caches the node on first use. The slider shows the size of the progress, and its sign
        /// decides whether the capture sound plays.
        /// </summary>
        private void UpdateStrongHoldNode(float progress)
        {
            if (this.mStrongHoldNode == null)
            {
                this.mStrongHoldNode = base.transform.Find("StrongHoldNode");
            }

            float value = Mathf.Abs(progress);
            this.mStrongHoldNode.Find("Slider").GetComponent<Slider>().value = value;
            // The sound is enabled for team 0 when progress is positive, and for team 1 when it is
            // negative. Otherwise it is disabled.
            if ((progress > 0 && this.mCurrTeamID == 0) || (progress < 0 && this.mCurrTeamID == 1))
            {
                this.mStrongHoldNode.GetComponent<AudioSource>().enabled = true;
            }
            else
            {
                this.mStrongHoldNode.GetComponent<AudioSource>().enabled = false;
            }
            // Mathf.Lerp clamps its t value, so the pitch stays between 0.6 and 1.0. A progress of
            // 0.5 gives a pitch of 0.8.
            this.mStrongHoldNode.GetComponent<AudioSource>().pitch = Mathf.Lerp(0.6f, 1.0f, value);

            // The clock must be set before StartCoroutine. The coroutine runs up to its first
            // check at once, and with a clock of 0 it would hide the node immediately. Every call
            // refreshes the clock to 0.3 whether or not a coroutine was started.
            if (mStrongHoldClock == 0)
            {
                mStrongHoldClock = 0.3f;
                StartCoroutine(EnableStrongHoldNode());
            }
            mStrongHoldClock = 0.3f;
        }

        /// <summary>
        /// Zeroing the clock makes the running coroutine leave its loop within 0.1 seconds and hide
        /// the node.
        /// </summary>
        private void StopStrongHoldNode()
        {
            this.mStrongHoldClock = 0;
        }

        /// <summary>
        /// The text replaces "XXX" in the localized string with the marker letter. Each pass takes
        /// 1.0 off the clock, so a clock of 0.3 drops to -0.7 after one pass and the banner stays
        /// for about one second after the last refresh.
        /// </summary>
        private IEnumerator EnableStrongholdSuccess(string holdstring)
        {
            this.transform.Find("StrongholdSucce/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_play_holdsucess").Replace("XXX", holdstring);
            this.transform.Find("StrongholdSucce").gameObject.SetActive(true);
            while (mStrongholdSuccessClock > 0)
            {
                mStrongholdSuccessClock -= 1.0f;
                yield return new WaitForSeconds(1);
            }
            this.transform.Find("StrongholdSucce").gameObject.SetActive(false);

            mStrongholdSuccessClock = 0;
        }

        /// <summary>
        /// Only the call that starts the coroutine sets the text. Refreshes during the display
        /// extend it without changing the marker letter.
        /// </summary>
        private void UpdateStrongholdSuccess(string holdstring)
        {

            if (this.mStrongholdSuccessClock == 0)
            {
                mStrongholdSuccessClock = 0.3f;
                StartCoroutine(EnableStrongholdSuccess(holdstring));
            }
            mStrongholdSuccessClock = 0.3f;
        }

        /// <summary>
        /// True while the local player's latest report was below full progress. The success banner
        /// fires only on the change to full, and OnUpdateMarkerRect draws only while this is true.
        /// </summary>
        bool mMarkerAction = false;
        /// <summary>
        /// The arguments are player ID, team ID, name, marker ID, signed progress from -1 to 1,
        /// owner team and overlay flag, in that order.
        /// </summary>
        private void OnHoldStrongholdResult(params object[] args)
        {
            int playerid = (int)args[0];
            int teamid = (int)args[1];
            string name = (string)args[2];
            int markerid = (int)args[3];
            float progress = (float)args[4];
            int ownerTeamid = (int)args[5];
            bool Overlay = (bool)args[6];//叠加

            // Marker IDs outside A to D map to the letter "X", which then forms the path
            // "StrongholdX".
            string markerName = "X";
            switch ((EMarkerId)markerid)
            {
                case EMarkerId.EMarkerId_A:
                    markerName = "A";
                    break;
                case EMarkerId.EMarkerId_B:
                    markerName = "B";
                    break;
                case EMarkerId.EMarkerId_C:
                    markerName = "C";
                    break;
                case EMarkerId.EMarkerId_D:
                    markerName = "D";
                    break;
            }
            // The sign picks the color: index 8 for values of 0 or more, and index 9 for negative
            // values. The size sets the fill. For example, -0.4 fills 40% in index 9.
            base.transform.Find("StrongholdStatusPanel/Content/Stronghold" + markerName + "/Progress").GetComponent<Image>().color = progress >= 0 ? GlobeValue.CommonRobotColors[8] : GlobeValue.CommonRobotColors[9];
            base.transform.Find("StrongholdStatusPanel/Content/Stronghold" + markerName + "/Progress").GetComponent<Image>().fillAmount = Mathf.Abs(progress);

            // With the overlay flag set, the marker icon gets index 8 at progress 1 or more, index
            // 9 at -1 or less, and index 10 in between.
            if (Overlay)//叠加
            {
                if (progress >= 1.0)
                {
                    base.transform.Find("StrongholdStatusPanel/Content/Stronghold" + markerName + "/Image").GetComponent<Image>().color = GlobeValue.CommonRobotColors[8];
                }
                else if (progress <= -1.0)
                {
                    base.transform.Find("StrongholdStatusPanel/Content/Stronghold" + markerName + "/Image").GetComponent<Image>().color = GlobeValue.CommonRobotColors[9];
                }
                else
                {
                    base.transform.Find("StrongholdStatusPanel/Content/Stronghold" + markerName + "/Image").GetComponent<Image>().color = GlobeValue.CommonRobotColors[10];
                }
            }

            // The following applies only to the local player's own reports. Reaching full progress
            // after a partial one stops the progress node and shows the success banner once. Later
            // full reports only keep the flag false.
            if (playerid == this.mCurrPlayerID)
            {
                mStrongMarkerid = markerid;
                if (Mathf.Abs(progress) >= 1.0f)
                {
                    if (mMarkerAction == true)
                    {
                        StopStrongHoldNode();
                        UpdateStrongholdSuccess(markerName);
                    }
                    mMarkerAction = false;
                }
                else
                {
                    mMarkerAction = true;
                    UpdateStrongHoldNode(progress);

                    //图标上色,图标亮灭更新
                    base.transform.Find("StrongHoldNode/Slider/Fill Area/Fill").GetComponent<Image>().color = progress >= 0 ? GlobeValue.CommonRobotColors[8] : GlobeValue.CommonRobotColors[9];

                    //据点文字替换
                    switch ((ETeamType)teamid)
                    {
                        case ETeamType.EBlue: // blue
                            this.transform.Find("StrongHoldNode/Text").GetComponent<Text>().text = (progress > 0 ? Languages.GetTextByKey("battle_play_holding") : Languages.GetTextByKey("battle_play_unholding")).Replace("XXX", markerName);
                            break;
                        case ETeamType.ERed:
                            this.transform.Find("StrongHoldNode/Text").GetComponent<Text>().text = (progress > 0 ? Languages.GetTextByKey("battle_play_unholding") : Languages.GetTextByKey("battle_play_holding")).Replace("XXX", markerName);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses the death state set by OnUpdateBadJuredCD: it hides the revive tips and makes
        /// the zoom and skill buttons interactable again. It then shows a marker for the local
        /// player's vision rectangle in args[0] and, if args[1] is not null, a second marker.
        /// </summary>
        private void OnRobotRevive(params object[] args)
        {
            //收起窗口
            this.transform.Find("ReviveTipsPanel").gameObject.SetActive(false);
            LockAction(false);
            Transform parent = base.transform.parent.Find("FPVBattlePanel");
            parent.Find("ButtonDigitalZoom").GetComponent<Button>().interactable = true;
            parent.Find("ButtonCustomSkill").GetComponent<Button>().interactable = true;

            parent.Find("ButtonRandomSkill").GetComponent<Button>().interactable = true;

            BRIRERELVisionRect visionRect0 = (BRIRERELVisionRect)args[0];

            //显示自身复活状态
            GameObject revive = base.transform.Find("RevivePanel/Revive").gameObject;
            var reviverObj = UnityEngine.Object.Instantiate(revive, revive.transform.parent);
            reviverObj.SetActive(true);

            RectTransform reviverMarkerget = reviverObj.GetComponent<RectTransform>();
            var widthRatio0 = 1920f / Screen.width;
            // Maps normalized coordinates onto the view. With FPVSize 1920x1080, X = 0.75 and Y =
            // 0.25 give an anchored position of (480, 270), and (0.5, 0.5) is the center.
            reviverMarkerget.anchoredPosition = new Vector2((visionRect0.X - 0.5f) * FPVSize.x, -((visionRect0.Y - 0.5f) * FPVSize.y));
            reviverMarkerget.sizeDelta = new Vector2(visionRect0.Width * FPVSize.x, visionRect0.Height * FPVSize.y);
            // Plays a 0.5-second punch, then shrinks the marker to 0 over 1.2 seconds, then
            // destroys it. Unity's overloaded null check skips objects that were already
            // destroyed.
            reviverMarkerget.DOPunchScale(Vector3.one * 1.1f, 0.5f, 10, 1).OnComplete(() =>
            {
                if (reviverMarkerget != null)
                {
                    reviverMarkerget.DOScale(0, 1.2f).OnComplete(() =>
                    {
                        if (reviverObj != null)
                        {
                            UnityEngine.Object.Destroy(reviverObj);
                        }
                    });
                }
            });

            // args[1] may be null, and casting null to a reference type does not throw. In that
            // case only the first marker is shown.
            BRIRERELVisionRect visionRect1 = (BRIRERELVisionRect)args[1];
            if (visionRect1 == null)
            {
                return;
            }

            //显示瞄准被复活状态
            GameObject revive1 = base.transform.Find("RevivePanel/Revive").gameObject;
            var reviverObj1 = UnityEngine.Object.Instantiate(revive1, revive1.transform.parent);
            reviverObj1.SetActive(true);

            RectTransform reviveMarkerget1 = reviverObj1.GetComponent<RectTransform>();
            var widthRatio1 = 1920f / Screen.width;
            // This rect is placed like the first one: normalized, centred on the FPV panel, with
            // Y flipped.
            reviveMarkerget1.anchoredPosition = new Vector2((visionRect1.X - 0.5f) * FPVSize.x, -((visionRect1.Y - 0.5f) * FPVSize.y));
            reviveMarkerget1.sizeDelta = new Vector2(visionRect1.Width * FPVSize.x, visionRect1.Height * FPVSize.y);

            // Same 0.5-second punch, 1.2-second shrink and destroy sequence as the first marker.
            reviveMarkerget1.DOPunchScale(Vector3.one * 1.1f, 0.5f, 10, 1).OnComplete(() =>
            {
                reviveMarkerget1.DOScale(0, 1.2f).OnComplete(() =>
                {
                    UnityEngine.Object.Destroy(reviverObj1);
                });
            });
        }

        /// <summary>
        /// Waits before it subtracts, the reverse order of EnableStrongHoldNode. A refresh to 0.2
        /// therefore lasts two 0.1-second ticks before the current target marker is hidden.
        /// </summary>
        IEnumerator EnableMarkerRect()
        {
            while (mMarkerRectClock > 0)
            {
                yield return new WaitForSeconds(0.1f);
                mMarkerRectClock -= 0.1f;
            }
            mMarkerRectClock = 0;
            if (this._TargetStrongholdMarker != null)
            {
                this._TargetStrongholdMarker.gameObject.SetActive(false);
            }


        }

        /// <summary>
        /// Same clock pattern as mStrongHoldClock. _OldMarkerID and _TargetStrongholdMarker track
        /// which rectangle is showing, so that switching markers hides the old one.
        /// </summary>
        float mMarkerRectClock = 0;
        int _OldMarkerID = -1;
        RectTransform _TargetStrongholdMarker = null;

        /// <summary>
        /// Draws only the marker the local player is capturing, and only while mMarkerAction is
        /// true. Every accepted event refreshes the hide clock to 0.2.
        /// </summary>
        private void OnUpdateMarkerRect(params object[] args)
        {
            int markerid = (int)args[0];
            BRIRERELVisionRect viewrect = (BRIRERELVisionRect)args[1];

            if (mStrongMarkerid == markerid && mMarkerAction)
            {
                if (mMarkerRectClock == 0)
                {
                    mMarkerRectClock = 0.2f;
                    StartCoroutine(EnableMarkerRect());
                }
                mMarkerRectClock = 0.2f;

                if (markerid != _OldMarkerID)
                {
                    if (this._TargetStrongholdMarker != null)
                    {
                        this._TargetStrongholdMarker.gameObject.SetActive(false);
                    }
                    _OldMarkerID = markerid;
                }
                // A marker ID outside A to D leaves the previous target in place.
                switch ((EMarkerId)markerid)
                {
                    case EMarkerId.EMarkerId_A:
                        this._TargetStrongholdMarker = base.transform.Find("StrongholdPanel/StrongholdA").GetComponent<RectTransform>();
                        break;
                    case EMarkerId.EMarkerId_B:
                        this._TargetStrongholdMarker = base.transform.Find("StrongholdPanel/StrongholdB").GetComponent<RectTransform>();
                        break;
                    case EMarkerId.EMarkerId_C:
                        this._TargetStrongholdMarker = base.transform.Find("StrongholdPanel/StrongholdC").GetComponent<RectTransform>();
                        break;
                    case EMarkerId.EMarkerId_D:
                        this._TargetStrongholdMarker = base.transform.Find("StrongholdPanel/StrongholdD").GetComponent<RectTransform>();
                        break;
                }

                if (this._TargetStrongholdMarker != null)
                {
                    this._TargetStrongholdMarker.gameObject.SetActive(true);
                }

                var widthRatio1 = 1920f / Screen.width;
                // Uses the same normalized-to-pixel mapping as the revive markers, so (0.5, 0.5)
                // lands at the center of the view.
                this._TargetStrongholdMarker.anchoredPosition = new Vector2((viewrect.X - 0.5f) * (FPVSize.x), -((viewrect.Y - 0.5f) * FPVSize.y));
                this._TargetStrongholdMarker.sizeDelta = new Vector2(viewrect.Width * (FPVSize.x), viewrect.Height * (FPVSize.y));
            }
        }

        private void OnUpdateInvincibleCD(params object[] args)
        {
            float cd = (float)args[0];
            int playerid = (int)args[1];
        }

        /// <summary>
        /// A nonzero value shows that stronghold's status entry, and 0 hides it. For example, (1,
        /// 1, 0, 0) shows only A and B.
        /// </summary>
        private void OnInitStrongholdStatus(params object[] args)
        {
            int a = (int)args[0];
            int b = (int)args[1];
            int c = (int)args[2];
            int d = (int)args[3];
            this.transform.Find("StrongholdStatusPanel/Content/StrongholdA").gameObject.SetActive(a == 0 ? false : true);
            this.transform.Find("StrongholdStatusPanel/Content/StrongholdB").gameObject.SetActive(b == 0 ? false : true);
            this.transform.Find("StrongholdStatusPanel/Content/StrongholdC").gameObject.SetActive(c == 0 ? false : true);
            this.transform.Find("StrongholdStatusPanel/Content/StrongholdD").gameObject.SetActive(d == 0 ? false : true);
        }


        /// <summary>
        /// Once currCD reaches maxCD, this hides the death panel and countdown, shows the revive
        /// tips, disables the zoom and skill buttons through LockAction(true), and shows the
        /// joystick and fire panels. OnRobotRevive later undoes the tips and the lock.
        /// </summary>
        private void OnUpdateBadJuredCD(params object[] args)
        {
            int currCD = (int)args[0];
            int maxCD = (int)args[1];
            if (currCD >= maxCD)
            {
                //可复活
                this.transform.Find("DeadPanelNode/DeadPanel").gameObject.SetActive(false);
                this.transform.Find("DeadPanelNode/DeadPanel/CD").gameObject.SetActive(false);

                this.transform.Find("ReviveTipsPanel").gameObject.SetActive(true);

                LockAction(true);
                Transform parent = base.transform.parent.Find("FPVBattlePanel");
                parent.Find("JoystickPanel").gameObject.SetActive(true);
                parent.Find("FirePanel").gameObject.SetActive(true);
            }
            else
            {
                // Shows the seconds still left: with maxCD 10 and currCD 3, the text reads "7".
                // The joystick and fire panels stay hidden meanwhile.
                this.transform.Find("DeadPanelNode/DeadPanel/CD").gameObject.SetActive(true);
                this.transform.Find("DeadPanelNode/DeadPanel/CD").GetComponent<Text>().text = (maxCD - currCD).ToString();

                Transform parent = base.transform.parent.Find("FPVBattlePanel");
                parent.Find("JoystickPanel").gameObject.SetActive(false);
                parent.Find("FirePanel").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Set only by OnStartAnimEnd and never cleared. It keeps the death panel hidden until the
        /// battle has started.
        /// </summary>
        bool mIsStartAnimEnd = false;

        /// <summary>
        /// Shows the HUD that Start hid and marks the start animation as finished.
        /// </summary>
        private void OnStartAnimEnd(params object[] args)
        {
            this.LockControl(false);
            this.mIsStartAnimEnd = true;
        }

        /// <summary>
        /// True resumes play: it unlocks the controls, hides "Pause" and flashes "Playing", scaling
        /// it from 1 to 2 over 0.5 seconds. The "Playing" element is hidden again by a ClockMachine
        /// clock created with 1. False locks the controls and shows "Pause".
        /// </summary>
        private void OnJudgePlay(params object[] args)
        {
            bool IsJudgePlay = (bool)args[0];
            this.LockControl(!IsJudgePlay);
            if (IsJudgePlay)
            {
                this.transform.Find("JudgeInfo/Pause").gameObject.SetActive(false);

                this.transform.Find("JudgeInfo/Playing").gameObject.SetActive(true);
                this.transform.Find("JudgeInfo/Playing").DOScale(Vector3.one * 2.0f, 0.5f).ChangeStartValue(Vector3.one);
                Singleton<ClockMachine>.It.CreateClock(1, delegate
                {
                    this.transform.Find("JudgeInfo/Playing").gameObject.SetActive(false);
                });
            }
            else
            {
                this.transform.Find("JudgeInfo/Pause").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows or hides the control panels and HUD elements together. The media panel is faded
        /// with its CanvasGroup's alpha instead of being deactivated.
        /// </summary>
        private void LockControl(bool islock)
        {
            bool active = !islock;
            Transform parent = base.transform.parent.Find("FPVBattlePanel");
            parent.Find("JoystickPanel").gameObject.SetActive(active);
            parent.Find("FirePanel").gameObject.SetActive(active);
            parent.Find("ReticlePanel").gameObject.SetActive(active);

            //温度
            parent.Find("OverheatPanel").gameObject.SetActive(active);
            //云台
            parent.Find("GimbalInfo").gameObject.SetActive(active);
            //按钮2
            parent.Find("ButtonDigitalZoom").gameObject.SetActive(active);

            parent.Find("ButtonCustomSkill").gameObject.SetActive(active);
            parent.Find("ButtonRandomSkill").gameObject.SetActive(active);

            //拍照
            parent.Find("MediaPanel").GetComponent<CanvasGroup>().alpha = (active ? 1 : 0);

            parent.Find("RecordAudioPanel").gameObject.SetActive(active);

            //机械臂显示
            var aircraftType = BRIREREL.ProductIdentifyManager.defaultManager().ProductType;
            // The robotic arm panel depends only on the product type. It is shown or hidden the
            // same way whether the controls are locked or not.
            if (aircraftType == BRIREREL.BRIRERELProductType.BRIRERELProductTypePM430)
            {
                parent.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(true);
            }
            else
            {
                parent.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(false);
            }

            this.transform.Find("HPPanel").gameObject.SetActive(active);
            this.transform.Find("Time").gameObject.SetActive(active);
            this.transform.Find("Players").gameObject.SetActive(active);
            this.transform.Find("QuitButton").gameObject.SetActive(active);
            // "RobotInfoNode" is a sibling of this view under the same parent.
            base.transform.parent.Find("RobotInfoNode").gameObject.SetActive(active);
        }

        /// <summary>
        /// Changes only whether the buttons can be pressed, not whether they are visible.
        /// GetComponentsInChildren without arguments skips inactive children, so their Button state
        /// is left as it was.
        /// </summary>
        private void LockAction(bool islock)
        {
            bool active = !islock;
            Transform p = base.transform.parent.Find("FPVBattlePanel");

            p.Find("ButtonDigitalZoom").GetComponent<Button>().interactable = active;
            p.Find("ButtonCustomSkill").GetComponent<Button>().interactable = active;
            foreach (Button btn in p.Find("ButtonRandomSkill").GetComponentsInChildren<Button>())
            {
                btn.interactable = active;
            }
        }

        /// <summary>
        /// Asks for confirmation first. Only the yes callback sends the lobby event, and the no
        /// callback is null.
        /// </summary>
        public void OnEnterLobby()
        {
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("battle_play_quit_desc"), delegate
            {
                EventMachine.SendEvent(BattleEventID.EventID_UI2EnterLobby);
            }, null, Languages.GetTextByKey("battle_play_quit_tittle"), Languages.GetTextByKey("battle_play_quit_yes"), Languages.GetTextByKey("battle_play_quit_no"));
        }

        public void OnSetting()
        {
            // Sends the same open event this view listens for, so OnSettingViewOpen pauses the
            // battle.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }

        /// <summary>
        /// Only hides the "HoldButton" object; nothing else changes.
        /// </summary>
        public void OnHold()
        {
            var HoldButton = this.transform.Find("HoldButton").gameObject;
            HoldButton.SetActive(false);
        }
    }
}
