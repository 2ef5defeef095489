/*
 * Drives the battle HUD for the arena match. Awake subscribes handlers to EventMachine and
 * OnDestroy removes the same ones. Start hides the HUD panels and starts BattleReady, a coroutine
 * that moves the loading bar forward as mJudgeState rises and then plays the Start animation.
 * mJudgeState is written only by OnJudgeStateChange. OnStartAnimEnd then shows the controls in the
 * sibling FPVBattlePanel and sets the flag that lets the dead panel appear. The remaining handlers
 * draw the timer, the damage and kill popups, the rank list parsed from a tagged string, the
 * revive markers and the result panel, and they request a pause by sending UI2Pause.
 */
using System.Collections.Generic;
using COMMON;
using UnityEngine;
using UnityEngine.UI;
using Base.TOOL;
using BRIREREL;
using Random = System.Random;
using System.Collections;
using DG.Tweening;
using Module.Battle.System;

namespace Module.Battle.View
{
    public class ViewBattlePlayArena : MonoBehaviour
    {
        /// <summary>
        /// Loaded once in Awake with Resources.Load, which gives null when the asset is missing.
        /// OnShowFinalRank checks for that before playing it.
        /// </summary>
        AudioClip winAudioClip;
        AudioClip loseAudioClip;
        /// <summary>
        /// Stays -1 until Start reads the local player's ID from BattleData. If that node is
        /// absent, the local-player checks in the handlers only match an event that carries -1.
        /// </summary>
        int mCurrPlayerID = -1;
        /// <summary>
        /// Set once in Awake from the full-display setting. OnRobotRevive uses it to turn
        /// normalized rectangles into UI units, and it is not recomputed if the setting changes
        /// later.
        /// </summary>
        Vector2 FPVSize;
        /// <summary>
        /// Cached setting node behind IsFullDisplay, fetched on first access.
        /// </summary>
        private IDataNode mIsFullDisplayData;
        /// <summary>
        /// Set by OnStartAnimEnd. Until then OnSycnRobotInfo keeps the dead panel hidden even when
        /// HP reads zero.
        /// </summary>
        bool mIsStartAnimEnd;
        /// <summary>
        /// One-way latch so the countdown sound in OnTimeChange plays only on the first tick under
        /// 30 seconds; nothing resets it.
        /// </summary>
        bool isCriticalTime = false;
        /// <summary>
        /// Last reticle anchored position received. Damage popups are placed here, and it is (0,0)
        /// until the first reticle event.
        /// </summary>
        Vector2 reticlePos;
        /// <summary>
        /// Written only by OnJudgeStateChange. BattleReady polls it, and its last loop waits for 5
        /// or more. OnServerDisConnect compares it with 3.
        /// </summary>
        int mJudgeState = 0;//判题状态。0：初始状态 1:开始Ready阶段 2:配置表匹配 3:技能表匹配 4:ready结束

        /// <summary>
        /// Every Register here has a matching Unregister in OnDestroy with the same delegate. Keep
        /// the two lists in step when adding or removing events.
        /// </summary>
        void Awake()
        {
            //监听注册
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnSettingViewOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnSettingViewClose);

            EventMachine.Register(BattleEventID.EventID_SycnRobotInfo, OnSycnRobotInfo);
            EventMachine.Register(BattleEventID.EventID_RobotAttackSuccess, OnAttackSuccess);
            EventMachine.Register(BattleEventID.EventID_RobotBuff, OnRobotBuff);
            EventMachine.Register(BattleEventID.EventID_BattleTimeChange, OnTimeChange);
            EventMachine.Register(BattleEventID.EventID_BattleEnd, OnBattleEnd);
            EventMachine.Register(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);
            EventMachine.Register(BattleArenaEventID.EventID_BadInjuredCD, OnUpdateBadJuredCD);
            EventMachine.Register(BattleArenaEventID.EventID_RobotRevive, OnRobotRevive);
            EventMachine.Register(BattleArenaEventID.EventID_UpdateRankUI, OnUpdateRankUI);
            EventMachine.Register(BattleArenaEventID.EventID_KillSuccess, OnKillSuccess);
            EventMachine.Register(BattleArenaEventID.EventID_ShowFinalRankUI, OnShowFinalRank);

            EventMachine.Register(BattleEventID.EventID_Disconnect, OnServerDisConnect);
            EventMachine.Register(BattleEventID.EventID_StartAnimEnd, OnStartAnimEnd);
            EventMachine.Register(CommonEventID.Event_ReticleTypeChange, OnReticlePosUpdate);
            // Resources.Load returns null for a missing path rather than throwing, so the clips
            // may be null.
            winAudioClip = Resources.Load<AudioClip>("Audios/sfx_battle_win");
            loseAudioClip = Resources.Load<AudioClip>("Audios/sfx_battle_lose");

            // This is the global Unity Input setting, so it stays on for the whole app, not only
            // for this view.
            Input.multiTouchEnabled = true;
            // Reads the display setting through IsFullDisplay, which fetches and caches the
            // setting node on this first use.
            FPVSize = Common.GetFPVSize(IsFullDisplay);
        }

        /// <summary>
        /// Removes exactly the handlers registered in Awake.
        /// </summary>
        void OnDestroy()
        {
            //监听销毁
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnSettingViewOpen);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnSettingViewClose);

            EventMachine.Unregister(BattleEventID.EventID_SycnRobotInfo, OnSycnRobotInfo);
            EventMachine.Unregister(BattleEventID.EventID_RobotAttackSuccess, OnAttackSuccess);
            EventMachine.Unregister(BattleEventID.EventID_RobotBuff, OnRobotBuff);
            EventMachine.Unregister(BattleEventID.EventID_BattleTimeChange, OnTimeChange);
            EventMachine.Unregister(BattleEventID.EventID_BattleEnd, OnBattleEnd);
            EventMachine.Unregister(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);
            EventMachine.Unregister(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);
            EventMachine.Unregister(BattleArenaEventID.EventID_BadInjuredCD, OnUpdateBadJuredCD);
            EventMachine.Unregister(BattleArenaEventID.EventID_RobotRevive, OnRobotRevive);
            EventMachine.Unregister(BattleArenaEventID.EventID_UpdateRankUI, OnUpdateRankUI);
            EventMachine.Unregister(BattleArenaEventID.EventID_KillSuccess, OnKillSuccess);
            EventMachine.Unregister(BattleArenaEventID.EventID_ShowFinalRankUI, OnShowFinalRank);
            EventMachine.Unregister(BattleEventID.EventID_Disconnect, OnServerDisConnect);
            EventMachine.Unregister(BattleEventID.EventID_StartAnimEnd, OnStartAnimEnd);
            EventMachine.Unregister(CommonEventID.Event_ReticleTypeChange, OnReticlePosUpdate);
        }

        /// <summary>
        /// Runs after Awake. It hides the HP, time, rank and quit panels, which stay hidden until
        /// OnStartAnimEnd shows them again.
        /// </summary>
        void Start()
        {
            //隐藏首页UI
            var fPVBattlePanel = transform.parent.Find("FPVBattlePanel");
            transform.Find("HPPanel").gameObject.SetActive(false);
            transform.Find("TimePanel").gameObject.SetActive(false);
            transform.Find("PlayerRank").gameObject.SetActive(false);
            transform.Find("QuitButton").gameObject.SetActive(false);
            Vector2 screenAnchoredPositon = fPVBattlePanel.Find("PublicScreenPanel/PublicScreen").GetComponent<RectTransform>().anchoredPosition;
            // Keeps the public screen's x position and pins its anchored y to -132.
            fPVBattlePanel.Find("PublicScreenPanel/PublicScreen").GetComponent<RectTransform>().anchoredPosition = new Vector2(screenAnchoredPositon.x, -132);
            // FindData may return null. In that case mCurrPlayerID keeps its -1 default.
            IDataNode id = Common.FindData("BattleData", "LocalPlayerData", "ID");
            if (id != null)
            {
                mCurrPlayerID = id.GetValue<int>();
            }


            // StartCoroutine runs BattleReady up to its first yield right away. Its timer text and
            // loading value are therefore set before the Start animator is put into Init.
            StartCoroutine(BattleReady());
            transform.Find("Start").GetComponent<Animator>().Play("Init");
        }

        void Update()
        {
        }

        #region BATTLE READY

        /// <summary>
        /// Waits on mJudgeState in stages, setting the loading bar to 0.5, then 0.75 at state 2 and
        /// 1.0 at state 3. States below 2 and 3 are polled once a second, but state 4 is polled
        /// every frame, so the Start animation plays within a frame of it. If the state jumps, for
        /// example from 0 straight to 4, each finished loop falls through on the same wake and all
        /// three loading values are set at once.
        /// </summary>
        IEnumerator BattleReady()
        {
            Debug.Log("--------------> 乱斗模式 UI 进度显示！");
            transform.Find("ResultPanelNode/ResultPanel").gameObject.SetActive(false);
            // Divides the configured Time value by 1000 with integer division to get whole
            // seconds. For example, 185500 becomes 185, which the next line shows as "03:05".
            int totalTime = ConfigurationManager.GetValue<int>(new string[] { "MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value" }) / 1000;
            transform.Find("TimePanel/Image/TimeText").GetComponent<Text>().text = (totalTime / 60).ToString("D2") + ":" + (totalTime % 60).ToString("D2");
            transform.Find("TimePanel/Image/TimeText").GetComponent<RectTransform>().localScale = Vector3.one;
            Debug.Log("ViewBattlePlayRace----->:0.开始等待同步");
            Loading.SetValue(0.5f);
            while (mJudgeState < 2)
            {
                yield return new WaitForSeconds(1f);
            }
            Debug.Log("ViewBattlePlayRace----->:1.配置表同步");
            Loading.SetValue(0.75f);
            while (mJudgeState < 3)
            {
                yield return new WaitForSeconds(1f);
            }
            Debug.Log("ViewBattlePlayRace----->:2.技能表同步");
            Loading.SetValue(1.0f);
            while (mJudgeState < 4)
            {
                yield return null;
            }
            Debug.Log("ViewBattlePlayRace----->:3.同步完成");
            transform.Find("Start").GetComponent<Animator>().Play("Start");
            while (mJudgeState < 5)
            {
                yield return new WaitForSeconds(1f);
            }
        }
        #endregion

        /// <summary>
        /// The node is fetched from SettingManager once and cached, but its bool value is read
        /// again on every access.
        /// </summary>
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
        /// Handles the end of the start animation. It enables the FPV controls, media and audio
        /// panels and this view's HUD panels, then sets mIsStartAnimEnd.
        /// </summary>
        void OnStartAnimEnd(params object[] args)
        {
            var fPVBattlePanel = transform.parent.Find("FPVBattlePanel");
            fPVBattlePanel.Find("JoystickPanel").gameObject.SetActive(true);
            fPVBattlePanel.Find("FirePanel").gameObject.SetActive(true);
            fPVBattlePanel.Find("ReticlePanel").gameObject.SetActive(true);
            fPVBattlePanel.Find("OverheatPanel").gameObject.SetActive(true);
            fPVBattlePanel.Find("GimbalInfo").gameObject.SetActive(true);
            fPVBattlePanel.Find("ButtonDigitalZoom").gameObject.SetActive(true);
            fPVBattlePanel.Find("ButtonCustomSkill").gameObject.SetActive(true);
            fPVBattlePanel.Find("ButtonRandomSkill").gameObject.SetActive(true);
            fPVBattlePanel.Find("MediaPanel").GetComponent<CanvasGroup>().alpha = 1;
            fPVBattlePanel.Find("RecordAudioPanel").gameObject.SetActive(true);
            // The robotic arm panel is shown only for the ROBOT_ROBOMASTERM3 product type and is
            // hidden for every other type.
            if (ProductIdentifyManager.defaultManager().ProductType == BRIREREL.BRIRERELProductType.ROBOT_ROBOMASTERM3)
            {
                fPVBattlePanel.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(true);
            }
            else
            {
                fPVBattlePanel.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(false);
            }
            transform.Find("HPPanel").gameObject.SetActive(true);
            transform.Find("TimePanel").gameObject.SetActive(true);
            transform.Find("PlayerRank").gameObject.SetActive(true);
            transform.Find("QuitButton").gameObject.SetActive(true);
            transform.parent.Find("RobotInfoNode").gameObject.SetActive(true);
            mIsStartAnimEnd = true;
        }

        /// <summary>
        /// If the connection drops before the judge state reaches 3, the loading bar is pushed to
        /// full. Later disconnects leave it as it is.
        /// </summary>
        void OnServerDisConnect(params object[] args)
        {
            if (mJudgeState < 3)
            {
                Loading.SetValue(1.0f);
            }
        }



        /// <summary>
        /// args[0] is a ModuleType. Only the setting view pauses the battle, and any other view
        /// type is ignored.
        /// </summary>
        void OnSettingViewOpen(params object[] args)
        {
            ModuleType type = (ModuleType)args[0];
            if (type == ModuleType.MT_Setting)
            {
                EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, true);
            }
        }

        /// <summary>
        /// Counterpart of OnSettingViewOpen: closing the setting view sends an unpause.
        /// </summary>
        void OnSettingViewClose(params object[] args)
        {
            ModuleType type = (ModuleType)args[0];
            if (type == ModuleType.MT_Setting)
            {
                EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, false);
            }
        }

        /// <summary>
        /// args holds player ID, team, HP, max HP, color and bullet count in that order, and only
        /// the ID and HP are used here.
        /// </summary>
        void OnSycnRobotInfo(params object[] args)
        {
            int playerid = (int)args[0];
            int teamID = (int)args[1];
            float hp = (float)args[2];
            float maxhp = (float)args[3];
            string colorID = (string)args[4];
            int bulletNum = (int)args[5];

            if (playerid == mCurrPlayerID)
            {
                // For the local player, the dead panel shows only when HP is exactly 0 and the
                // start animation has ended. Any nonzero HP hides it.
                transform.Find("DeadPanelNode/DeadPanel").gameObject.SetActive(hp == 0 && mIsStartAnimEnd);
            }

        }

        /// <summary>
        /// args[0] is the remaining time in whole seconds.
        /// </summary>
        void OnTimeChange(params object[] args)
        {
            Text text = transform.Find("TimePanel/Image/TimeText").GetComponent<Text>();
            int totalTime = (int)args[0];
            // At or above 30 no sound plays. The first call under 30 sets the AudioSource volume
            // to full, plays it and sets the latch.
            if (!isCriticalTime && totalTime < 30)
            {
                GetComponent<AudioSource>().volume = 1;
                GetComponent<AudioSource>().Play();
                isCriticalTime = true;
            }
            // Under 30, every tick restarts a 0.5 s tween that scales the text from 1 to 2 and
            // fades it from clear to white, and shows the bare number, for example "29". At 30 or
            // more it shows mm:ss, so 95 becomes "01:35", and the scale is reset to 1.
            if (totalTime < 30)
            {
                text.GetComponent<RectTransform>().DOScale(Vector3.one * 2, 0.5f).ChangeStartValue(Vector3.one);
                text.DOColor(Color.white, 0.5f).ChangeStartValue(new Color(1, 1, 1, 0));
                text.text = totalTime.ToString();
            }
            else
            {
                text.text = (totalTime / 60).ToString("D2") + ":" + (totalTime % 60).ToString("D2");
                text.GetComponent<RectTransform>().localScale = Vector3.one;
            }
        }

        /// <summary>
        /// args[1] is cast with 'as' to RectTransform. Its anchoredPosition becomes the spot where
        /// OnAttackSuccess places damage popups.
        /// </summary>
        void OnReticlePosUpdate(params object[] args)
        {
            reticlePos = (args[1] as RectTransform).anchoredPosition;
            Debug.Log("ViewBattleArena----->OnReticlePosUpdate:" + reticlePos);
        }


        /// <summary>
        /// Only hits made by the local player produce a popup.
        /// </summary>
        void OnAttackSuccess(params object[] args)
        {
            int playerid = (int)args[0];
            if (mCurrPlayerID == playerid)
            {
                //显示伤害特效
                GameObject textPrefab = transform.Find("EffectPanel/DamageDone").gameObject;
                // Clones the DamageDone template under the same parent, so the template itself
                // stays in place for the next hit.
                GameObject text = GameObject.Instantiate(textPrefab, textPrefab.transform.parent);
                if (textPrefab != null && text != null)
                {
                    text.transform.localPosition = reticlePos;
                    // The damage arrives as a boxed float. It is unboxed as float and then cast to
                    // int, which truncates, so 12.8 shows as "12".
                    text.transform.Find("bg/Text").GetComponent<Text>().text = ((int)(float)args[1]).ToString();
                    text.SetActive(true);
                    // The copy is destroyed after 0.6 seconds.
                    GameObject.Destroy(text, 0.6f);
                }
            }
        }

        /// <summary>
        /// Does not look at args. Every KillSuccess event spawns a Kill popup clone that is
        /// destroyed after 0.6 seconds.
        /// </summary>
        void OnKillSuccess(params object[] args)
        {

            //播放击杀特效
            GameObject textPrefab = transform.Find("EffectPanel/Kill").gameObject;
            GameObject text = GameObject.Instantiate(textPrefab, textPrefab.transform.parent);
            text.SetActive(true);
            GameObject.Destroy(text, 0.6f);
        }

        void OnRobotBuff(params object[] args)
        {
            int playerid = (int)args[0];
            bool addBuff = (bool)args[1];
            int buffType = (int)args[2];
            int buffValue = (int)args[3];
            int bulletNum = (int)args[4];
        }

        /// <summary>
        /// 更新恶性伤害CD状态
        /// </summary>
        void OnUpdateBadJuredCD(params object[] args)
        {
            // args[0] is the elapsed cooldown and args[1] is its total.
            int currTime = (int)args[0];
            int totalTime = (int)args[1];
            // Once the elapsed time reaches the total, the dead panel and countdown are hidden and
            // the revive tips are shown. LockAction(true) makes the zoom and skill buttons
            // non-interactable, and OnRobotRevive later undoes that.
            if (currTime >= totalTime)
            {
                transform.Find("DeadPanelNode/DeadPanel").gameObject.SetActive(false);
                transform.Find("DeadPanelNode/DeadPanel/CD").gameObject.SetActive(false);
                transform.Find("ReviveTipsPanel").gameObject.SetActive(true);
                LockAction(true);
                //赛时复活的时候，设置操作界面可操作
                var fpvBattleUI = transform.parent.Find("FPVBattlePanel");
                fpvBattleUI.Find("JoystickPanel").gameObject.SetActive(true);
                fpvBattleUI.Find("FirePanel").gameObject.SetActive(true);
            }
            else
            {
                // Shows the seconds left, so elapsed 3 of total 10 shows "7", and disables the
                // joystick and fire panels until the cooldown ends.
                transform.Find("DeadPanelNode/DeadPanel/CD").gameObject.SetActive(true);
                transform.Find("DeadPanelNode/DeadPanel/CD").GetComponent<Text>().text = (totalTime - currTime).ToString();
                var fpvBattleUI = transform.parent.Find("FPVBattlePanel");
                fpvBattleUI.Find("JoystickPanel").gameObject.SetActive(false);
                fpvBattleUI.Find("FirePanel").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 更新Rank数据
        /// </summary>
        void OnUpdateRankUI(params object[] args)
        {
            // Rebuilds the rank list from scratch. args[0] is the number of robots and args[1] is
            // a tagged text message.
            GameObject rankPanel = transform.Find("PlayerRank/RankPanel").gameObject;
            if (!rankPanel.activeSelf)
            {
                rankPanel.SetActive(true);
            }
            int robotCount = (int)args[0];
            string message = (string)args[1];

            Vector2 sizeDelta = transform.Find("PlayerRank/RankPanel").GetComponent<RectTransform>().sizeDelta;
            // Each row is 54 units tall, so five robots give a panel height of 270.
            transform.Find("PlayerRank/RankPanel").GetComponent<RectTransform>().sizeDelta = new Vector2(sizeDelta.x, 54 * robotCount);
            Transform content = transform.Find("PlayerRank/RankPanel/Viewport/Content");
            GameObject rankCell = content.Find("RankCell").gameObject;
            // Finding by the exact name "RankCell" matches the template, because the clones are
            // named "RankCell" followed by an ID.
            rankCell.SetActive(false);
            // The loop starts at 1 so child 0, the template, survives, which means the template
            // must be the first child. Destroy is deferred to the end of the frame, so the old
            // rows are still children while the new ones are appended.
            for (int i = 1; i < content.childCount; i++)
            {
                GameObject.Destroy(content.GetChild(i).gameObject);
            }

            int startIndex = 0;
            int endIndex = 0;
            int iD = -1;
            int rank = -1;
            int color = -1;
            string name = "";
            int socre = -1;
            // Each search starts at the previous closing bracket, so every record must list ID,
            // TeamID, Rank, ColorID, Name and Score in that order, with records one after another.
            // For example, "ID[3]TeamID[1]Rank[2]ColorID[0]Name[P3]Score[40]" gives ID 3, rank 2,
            // color 0, name "P3" and score 40. A value ends at the first ']', so a name cannot
            // contain one.
            for (int i = 0; i < robotCount; i++)
            {
                {
                    startIndex = message.IndexOf("ID[", endIndex) + "ID[".Length;
                    endIndex = message.IndexOf("]", startIndex);
                    iD = int.Parse(message.Substring(startIndex, endIndex - startIndex));

                    startIndex = message.IndexOf("TeamID[", endIndex) + "TeamID[".Length;
                    endIndex = message.IndexOf("]", startIndex);
                    int teamID = int.Parse(message.Substring(startIndex, endIndex - startIndex));

                    startIndex = message.IndexOf("Rank[", endIndex) + "Rank[".Length;
                    endIndex = message.IndexOf("]", startIndex);
                    rank = int.Parse(message.Substring(startIndex, endIndex - startIndex));


                    startIndex = message.IndexOf("ColorID[", endIndex) + "ColorID[".Length;
                    endIndex = message.IndexOf("]", startIndex);
                    color = int.Parse(message.Substring(startIndex, endIndex - startIndex));

                    startIndex = message.IndexOf("Name[", endIndex) + "Name[".Length;
                    endIndex = message.IndexOf("]", startIndex);
                    name = message.Substring(startIndex, endIndex - startIndex);

                    startIndex = message.IndexOf("Score[", endIndex) + "Score[".Length;
                    endIndex = message.IndexOf("]", startIndex);
                    socre = int.Parse(message.Substring(startIndex, endIndex - startIndex));
                }//解析一条数据

                GameObject cell = GameObject.Instantiate(rankCell, content);
                cell.transform.localScale = Vector3.one;
                cell.name = "RankCell" + iD;
                cell.transform.Find("RankInfo/Rank/Text").GetComponent<Text>().text = rank.ToString();
                // ColorID is used directly as an index into GlobeValue.CommonPlayerUIColors.
                cell.transform.Find("RankInfo/PlayerColor").GetComponent<Image>().color = GlobeValue.CommonPlayerUIColors[color];
                cell.transform.Find("RankInfo/PlayerName").GetComponent<Text>().text = name;
                cell.transform.Find("RankInfo/PlayerScore").GetComponent<Text>().text = socre.ToString();
                // On the local player's row, the highlight is turned on and the win text of the
                // result panel is filled in ahead of time. OnShowFinalRank later reveals it.
                if (iD == mCurrPlayerID)
                {
                    cell.transform.Find("RankInfo/SelfBg").gameObject.SetActive(true);
                    if (rank >= 1 && rank <= 3)
                    {
                        // Ranks 1 to 3 each have their own localization key, and the same string
                        // goes to all three text layers.
                        transform.Find("ResultPanelNode/ResultPanel/WIN/BattleWin/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_ranknum_" + rank);
                        transform.Find("ResultPanelNode/ResultPanel/WIN/BattleWin/Text/Text (1)").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_ranknum_" + rank);
                        transform.Find("ResultPanelNode/ResultPanel/WIN/BattleWin/Text/Text (2)").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_ranknum_" + rank);
                    }
                    else
                    {
                        // Rank 4 and above use a shared template with "XXX" replaced by the rank,
                        // so rank 5 puts "5" in place of XXX.
                        transform.Find("ResultPanelNode/ResultPanel/WIN/BattleWin/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_ranknum_4orlater").Replace("XXX", rank.ToString());
                        transform.Find("ResultPanelNode/ResultPanel/WIN/BattleWin/Text/Text (1)").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_ranknum_4orlater").Replace("XXX", rank.ToString());
                        transform.Find("ResultPanelNode/ResultPanel/WIN/BattleWin/Text/Text (2)").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_ranknum_4orlater").Replace("XXX", rank.ToString());
                    }

                }
                else
                {
                    cell.transform.Find("RankInfo/SelfBg").gameObject.SetActive(false);
                }

                cell.SetActive(true);

                // Rows alternate backgrounds by position, with the first row (i = 0) dark.
                if (i % 2 == 0)
                {
                    cell.transform.Find("RankInfo/bgDark").gameObject.SetActive(true);
                    cell.transform.Find("RankInfo/bgLight").gameObject.SetActive(false);
                }
                else
                {
                    cell.transform.Find("RankInfo/bgDark").gameObject.SetActive(false);
                    cell.transform.Find("RankInfo/bgLight").gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Pauses, clears the dead and revive overlays and shows the result panel. The win or lose
        /// animation is chosen in OnShowFinalRank.
        /// </summary>
        void OnBattleEnd(params object[] args)
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, true);
            transform.Find("DeadPanelNode/DeadPanel").gameObject.SetActive(false);
            transform.Find("ResultPanelNode/ResultPanel").gameObject.SetActive(true);
            transform.Find("ReviveTipsPanel").gameObject.SetActive(false);
        }

        /// <summary>
        /// args[0] is the ID of the removed player, matched against row names "RankCell" plus the
        /// ID.
        /// </summary>
        void OnDestroyBattlePlayer(params object[] args)
        {
            int ID = (int)args[0];
            //伙伴死亡处理
            Transform rankInfo = transform.Find("PlayerRank/RankPanel/Viewport/Content/RankCell" + ID);
            if (rankInfo != null)
            {
                // DestroyImmediate is used here rather than Destroy, so childCount and the child
                // indexes already leave out the removed row when the renumbering loop runs.
                GameObject.DestroyImmediate(rankInfo.gameObject);
            }

            Transform content = transform.Find("PlayerRank/RankPanel/Viewport/Content");
            // Ranks are renumbered by position, with child i getting rank i. Rows ranked 1, 2, 3,
            // 4 with row 2 removed become 1, 2, 3.
            for (int i = 1; i < content.childCount; i++)
            {
                content.GetChild(i).Find("RankInfo/Rank/Text").GetComponent<Text>().text = i.ToString();
            }

            Vector2 sizedelta = transform.Find("PlayerRank/RankPanel").GetComponent<RectTransform>().sizeDelta;
            // The panel shrinks by one 54-unit row.
            transform.Find("PlayerRank/RankPanel").GetComponent<RectTransform>().sizeDelta = new Vector2(sizedelta.x, sizedelta.y - 54);
        }

        /// <summary>
        /// Clears the revive tips and makes the skill buttons usable again. It then shows a marker
        /// where the revive happened.
        /// </summary>
        void OnRobotRevive(params object[] args)
        {
            transform.Find("ReviveTipsPanel").gameObject.SetActive(false);
            LockAction(false);
            BRIRERELVisionRect ret = (BRIRERELVisionRect)args[0];
            GameObject revivePrefab = transform.Find("RevivePanel/Revive").gameObject;
            GameObject revive = GameObject.Instantiate(revivePrefab, revivePrefab.transform.parent);
            revive.SetActive(true);
            RectTransform markerget = revive.GetComponent<RectTransform>();
            // The rectangle is mapped as normalized 0 to 1 values centered on 0.5, with Y flipped.
            // With FPVSize 1280×720, X 0.75 gives 320 and Y 0.25 gives 180, and a width of 0.1
            // gives 128.
            markerget.anchoredPosition = new Vector2((ret.X - 0.5f) * FPVSize.x, -((ret.Y - 0.5f) * FPVSize.y));
            markerget.sizeDelta = new Vector2(ret.Width * FPVSize.x, ret.Height * FPVSize.y);
            // The marker is punched for 0.2 s, then faded to 0.2 alpha and scaled to 0.4 over 0.3
            // s before being destroyed. The null checks skip these steps if the object is gone
            // before a callback runs.
            markerget.DOPunchScale(Vector3.one * 1.2f, 0.2f, 10, 1).OnComplete(() =>
            {
                if (markerget != null)
                {
                    markerget.GetComponent<CanvasGroup>().DOFade(0.2f, 0.3f);
                    markerget.DOScale(0.4f, 0.3f).OnComplete(() =>
                    {
                        if (revive != null)
                        {
                            GameObject.Destroy(revive);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Loads "Audios/" plus args[0] and plays it once on the child Audio source. If no clip
        /// loads, nothing happens.
        /// </summary>
        void OnPlaySoundOnce(params object[] args)
        {
            AudioClip clip = (AudioClip)Resources.Load("Audios/" + args[0]);
            if (clip != null)
            {
                transform.Find("Audio").GetComponent<AudioSource>().PlayOneShot(clip);
            }
        }

        /// <summary>
        /// args[0] is the final rank. The battle is paused, the joystick and fire panels are turned
        /// off and the result panel is shown.
        /// </summary>
        void OnShowFinalRank(params object[] args)
        {
            int rank = (int)args[0];
            EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, true);

            var fpvBattleUI = transform.parent.Find("FPVBattlePanel");
            fpvBattleUI.Find("JoystickPanel").gameObject.SetActive(false);
            fpvBattleUI.Find("FirePanel").gameObject.SetActive(false);

            transform.Find("ResultPanelNode/ResultPanel").gameObject.SetActive(true);

            // A negative rank takes the lose path with the "not complete" text on all three
            // layers. A rank of 0 or more plays Win, which shows the text OnUpdateRankUI set for
            // the local player.
            if (rank < 0)
            {
                if (loseAudioClip != null)
                {
                    // The clip plays as a one-shot at the UIViewRoot object's position.
                    AudioSource.PlayClipAtPoint(loseAudioClip, GameObject.Find("UIViewRoot").transform.position);
                }
                transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_notcomplete");
                transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text/Text (1)").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_notcomplete");
                transform.Find("ResultPanelNode/ResultPanel/LOSE/BattleLose/Text/Text (2)").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_notcomplete");
                transform.Find("ResultPanelNode/ResultPanel").GetComponent<Animator>().Play("Lose");
            }
            else
            {
                if (winAudioClip)
                {
                    AudioSource.PlayClipAtPoint(winAudioClip, GameObject.Find("UIViewRoot").transform.position);
                }
                transform.Find("ResultPanelNode/ResultPanel").GetComponent<Animator>().Play("Win");
            }
        }

        /// <summary>
        /// Stores the new judge stage that BattleReady is polling.
        /// </summary>
        void OnJudgeStateChange(params object[] args)
        {
            mJudgeState = (int)args[0];
        }








        /// <summary>
        /// Passing true makes the buttons non-interactable and passing false restores them. This
        /// covers the zoom and custom skill buttons and each Button under ButtonRandomSkill.
        /// GetComponentsInChildren without includeInactive skips inactive children, so their
        /// buttons keep their old state.
        /// </summary>
        void LockAction(bool islock)
        {
            bool state = !islock;

            var fPVBattlePanel = transform.parent.Find("FPVBattlePanel");
            Transform btnZoom = fPVBattlePanel.Find("ButtonDigitalZoom");
            btnZoom.GetComponent<Button>().interactable = state;
            Transform btnCustom = fPVBattlePanel.Find("ButtonCustomSkill");
            btnCustom.GetComponent<Button>().interactable = state;
            Button[] buttons = fPVBattlePanel.Find("ButtonRandomSkill").GetComponentsInChildren<Button>();
            foreach (var btn in buttons)
            {
                btn.interactable = state;
            }
        }


        /// <summary>
        /// Shows a confirm prompt. Only the confirm callback sends EnterLobby, and the cancel
        /// callback is null.
        /// </summary>
        public void OnEnterLobby()
        {
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("battle_play_quit_desc"), () =>
            {
                EventMachine.SendEvent(BattleEventID.EventID_UI2EnterLobby);
            }, null, Languages.GetTextByKey("battle_play_quit_tittle"), Languages.GetTextByKey("battle_play_quit_yes"), Languages.GetTextByKey("battle_play_quit_no"));
        }

        /// <summary>
        /// Sends UIView_Open with MT_Setting. This view also listens for that event, so
        /// OnSettingViewOpen in turn sends a pause.
        /// </summary>
        public void OnSetting()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }
    }
}
