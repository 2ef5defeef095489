/*
 * Drives the race-mode battle screen. It hides the in-race HUD, fills a loading bar while the
 * judge state (mJudgeState, set only by OnJudgeStateChange) climbs through its stages, then plays
 * the start animation. Once that animation's end event arrives, it switches on the first-person
 * controls and the race HUD. After that, everything runs through EventMachine callbacks registered
 * in Awake and removed in OnDestroy: checkpoint pickups fly into a checkpoint strip, the live
 * ranking list is built and then updated in place, and the lap, timer and final-rank panels are
 * filled from event arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using COMMON;
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using Base.TOOL;
using RecordAudio;
using UI;
using DG.Tweening;
using Element.S1Edu;
using Module.Battle.System;
namespace Module.Battle.View
{
    public class ViewBattlePlayRace : MonoBehaviour
    {
        /// <summary>
        /// Cached settings node behind IsFullDisplay; it is filled on the first read of that
        /// property and then reused.
        /// </summary>
        IDataNode mIsFullDisplayData;
        /// <summary>
        /// Size of the first-person view, read once in Awake from the full-display setting.
        /// Normalised marker rectangles are multiplied by it to get UI units, so a later change to
        /// the setting does not reach this value.
        /// </summary>
        Vector2 FPVSize;
        /// <summary>
        /// Polled by BattleReady and read by OnServerDisConnect. The inline notes in Update give
        /// the meaning of stages 1 to 4, and BattleReady also waits for a stage 5.
        /// </summary>
        private int mJudgeState;//判断阶段
        void Awake() 
        {
            // Needs IsFullDisplay, which loads the settings node on demand, so this works before
            // any other member has touched mIsFullDisplayData.
            FPVSize = Common.GetFPVSize(IsFullDisplay);

            // Every Register here has a matching Unregister in OnDestroy. Any new handler must be
            // added to both, or the event system keeps calling a destroyed view.
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnSettingViewOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnSettingViewClose);

            EventMachine.Register(BattleEventID.EventID_SycnRobotInfo, OnSycnRobotInfo);
            EventMachine.Register(BattleEventID.EventID_RobotBuff, OnRobotBuff);
            EventMachine.Register(BattleEventID.EventID_BattleTimeChange, OnTimeChange);
            EventMachine.Register(BattleEventID.EventID_BattleEnd, OnBattleEnd);
            EventMachine.Register(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);
            EventMachine.Register(BattleEventID.EventID_Disconnect, OnServerDisConnect);

            EventMachine.Register(BattleRaceEventID.EventID_GetChekcPointUI, OnCheckPointGetUI);
            EventMachine.Register(BattleRaceEventID.EventID_GetWrongChekcPointUI, OnWrongCheckPointGetUI);
            EventMachine.Register(BattleRaceEventID.EventID_FinalCountDown, OnFinalCountDown);
            EventMachine.Register(BattleRaceEventID.EventID_UpdateRealTimeRankUI, OnRealTimeRankUpdate);
            EventMachine.Register(BattleRaceEventID.EventID_ShowLapNumUI, OnShowLAPNumUI);
            EventMachine.Register(BattleRaceEventID.EventID_ShowFinalRankUI, OnShowFinalRank);
            EventMachine.Register(BattleRaceEventID.EventID_InitCheckPointUI, OnInitCheckPointUI);
            EventMachine.Register(BattleRaceEventID.EventID_InitLapNumUI, OnInitLapNumUI);
            EventMachine.Register(BattleRaceEventID.EventID_InitRealTimeRankUI, OnInitRealTimeRankUI);

            EventMachine.Register(BattleEventID.EventID_StartAnimEnd, OnStartAnimEnd);

            Input.multiTouchEnabled = true;//默认启用多点触摸

            //init
            Vector2 pos = transform.Find("Time/Image").GetComponent<RectTransform>().anchoredPosition;
            // Shifts the timer image left by the notch height so it stays clear of a screen
            // cutout. The same offset is applied to the lap image below.
            transform.Find("Time/Image").GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x - GlobeValue.NotchHeight, pos.y);
            pos = transform.Find("LAP/Image").GetComponent<RectTransform>().anchoredPosition;
            transform.Find("LAP/Image").GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x - GlobeValue.NotchHeight, pos.y);
        }
        /// <summary>
        /// Removes exactly the set of handlers added in Awake.
        /// </summary>
        void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnSettingViewOpen);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnSettingViewClose);

            EventMachine.Unregister(BattleEventID.EventID_SycnRobotInfo, OnSycnRobotInfo);
            EventMachine.Unregister(BattleEventID.EventID_RobotBuff, OnRobotBuff);
            EventMachine.Unregister(BattleEventID.EventID_BattleTimeChange, OnTimeChange);
            EventMachine.Unregister(BattleEventID.EventID_BattleEnd, OnBattleEnd);
            EventMachine.Unregister(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);
            EventMachine.Unregister(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);
            EventMachine.Unregister(BattleEventID.EventID_Disconnect, OnServerDisConnect);

            EventMachine.Unregister(BattleRaceEventID.EventID_GetChekcPointUI, OnCheckPointGetUI);
            EventMachine.Unregister(BattleRaceEventID.EventID_GetWrongChekcPointUI, OnWrongCheckPointGetUI);
            EventMachine.Unregister(BattleRaceEventID.EventID_FinalCountDown, OnFinalCountDown);
            EventMachine.Unregister(BattleRaceEventID.EventID_UpdateRealTimeRankUI, OnRealTimeRankUpdate);
            EventMachine.Unregister(BattleRaceEventID.EventID_ShowLapNumUI, OnShowLAPNumUI);
            EventMachine.Unregister(BattleRaceEventID.EventID_ShowFinalRankUI, OnShowFinalRank);
            EventMachine.Unregister(BattleRaceEventID.EventID_InitCheckPointUI, OnInitCheckPointUI);
            EventMachine.Unregister(BattleRaceEventID.EventID_InitLapNumUI, OnInitLapNumUI);
            EventMachine.Unregister(BattleRaceEventID.EventID_InitRealTimeRankUI, OnInitRealTimeRankUI);
            EventMachine.Unregister(BattleEventID.EventID_StartAnimEnd, OnStartAnimEnd);
        }

        /// <summary>
        /// Hides the race HUD until OnStartAnimEnd shows it again. It also records the local
        /// player's ID so ranking rows can highlight the player's own entry.
        /// </summary>
        void Start()
        {
            Transform FPVBattlePanel = transform.parent.Find("FPVBattlePanel");

            //处理比赛页面属于第一人称视角的UI。
            transform.Find("CheckPoints").gameObject.SetActive(false);
            transform.Find("QuitButton").gameObject.SetActive(false);
            transform.Find("Time").gameObject.SetActive(false);
            transform.Find("LAP").gameObject.SetActive(false);
            transform.Find("PlayerRank").gameObject.SetActive(false);
            // If the data node is missing, mCurrPlayerID stays at -1, so no ranking row matches
            // the local player.
            IDataNode mPlayerID = Common.FindData("BattleData", "LocalPlayerData", "ID");
            if (mPlayerID != null)
            {
                mCurrPlayerID = mPlayerID.GetValue<int>();
            }
            //
            StartCoroutine(BattleReady()); //等待准备
            // The coroutine started just above runs up to its first yield before this line. After
            // that, the Start animator sits in "Init" until BattleReady plays "Start".
            transform.Find("Start").GetComponent<Animator>().Play("Init");

        }

        void Update()
        {
            // Every stage branch is empty. The stage value is acted on only by BattleReady and
            // OnServerDisConnect.
            switch (mJudgeState)
            {
                case 1://等待同步
                    break;
                case 2://配置表准备完成
                    break;
                case 3://技能表准备完成
                    break;
                case 4://准备完成
                    break;
            }
        }

        //进度条同步动画
        IEnumerator BattleReady()
        {
            Debug.Log("--------------> 竞速模式 UI 进度显示！");
            Loading.SetTipInfo(ModuleType.MT_Battle);

            Debug.Log("ViewBattlePlayRace----->:0.开始等待同步");
            // The bar moves in fixed steps rather than by progress: 0.5 while waiting for stage 2,
            // 0.75 until stage 3, and 1 until stage 4.
            Loading.SetValue(0.5f);
            // Polls once per second, so the bar can lag up to a second behind a stage change.
            while (mJudgeState < 2)
            {
                yield return new WaitForSeconds(1);
            }
            Debug.Log("ViewBattlePlayRace----->:1.配置表同步");
            Loading.SetValue(0.75f);
            while (mJudgeState < 3)
            {
                yield return new WaitForSeconds(1);
            }
            Debug.Log("ViewBattlePlayRace----->:2.技能表同步");
            Loading.SetValue(1);
            while (mJudgeState < 4)
            {
                // This wait yields every frame instead of every second, so the start animation
                // begins on the first frame after stage 4 is reached.
                yield return null;
            }
            Debug.Log("ViewBattlePlayRace----->:3.同步完成");
            transform.Find("Start").GetComponent<Animator>().Play("Start");//准备完成
            // Only keeps the coroutine alive until stage 5; nothing runs after this loop.
            while (mJudgeState < 5)
            {
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Reads the setting's current value on each access; only the node lookup is cached.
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

        #region 游戏开始动画结束，初始化界面
        /// <summary>
        /// Runs when the start animation reports it has finished. It enables the joystick, gimbal
        /// info, zoom and skill buttons, and keeps the fire and reticle panels off because race
        /// mode has no shooting. Then it reveals the race HUD that Start hid. The ranking panel is
        /// not shown here; OnInitRealTimeRankUI turns it on.
        /// </summary>
        void OnStartAnimEnd(params object[] args)
        {
            Transform FPVBattlePanel = transform.parent.Find("FPVBattlePanel");
            FPVBattlePanel.Find("JoystickPanel").gameObject.SetActive(true);
            FPVBattlePanel.Find("FirePanel").gameObject.SetActive(false);
            FPVBattlePanel.Find("ReticlePanel").gameObject.SetActive(false);
            FPVBattlePanel.Find("GimbalInfo").gameObject.SetActive(true);
            FPVBattlePanel.Find("ButtonDigitalZoom").gameObject.SetActive(true);
            FPVBattlePanel.Find("ButtonCustomSkill").gameObject.SetActive(true);
            FPVBattlePanel.Find("ButtonRandomSkill").gameObject.SetActive(true);
            FPVBattlePanel.Find("MediaPanel").GetComponent<CanvasGroup>().alpha = 1f;
            FPVBattlePanel.Find("RecordAudioPanel").gameObject.SetActive(true);

            // The robotic-arm control panel is shown only on the S1_EDU_2 product type and hidden
            // on every other type.
            if (ProductIdentifyManager.defaultManager().ProductType == BRIRERELProductType.S1_EDU_2)
            {
                FPVBattlePanel.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(true);
            }
            else
            {
                FPVBattlePanel.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(false);
            }

            // Moves the recording panel to height -200. The arm panel's inner object gets the same
            // offset, but only if that object exists.
            FPVBattlePanel.Find("RecordAudioPanel").GetComponent<RecordAudioPanel>().SetPositionHeightOnly(-200);
            if (FPVBattlePanel.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel/RoboticArmControlPanel") != null)
                FPVBattlePanel.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel/RoboticArmControlPanel").GetComponent<RoboticArmControlPanel>().SetPositionHeightOnly(-200);

            // 允许客户端显示页面UI
            transform.Find("CheckPoints").gameObject.SetActive(true);
            transform.Find("QuitButton").gameObject.SetActive(true);
            transform.Find("Time").gameObject.SetActive(true);
            transform.Find("LAP").gameObject.SetActive(true);
            transform.parent.Find("RobotInfoNode").gameObject.SetActive(true);//显示第一视角信息
            GetComponent<AudioSource>().Play();
        }
        #endregion

        /// <summary>
        /// If the server drops before stage 3, the loading bar is jumped to full. From stage 3 on,
        /// the bar is already at 1.
        /// </summary>
        void OnServerDisConnect(params object[] args)
        {
            if (mJudgeState < 3)
            {
                Loading.SetValue(1);
            }
        }

        //当设置界面活动开启
        void OnSettingViewOpen(params object[] args)
        {
            ModuleType moduleType = (ModuleType)args[0];
            if (moduleType == ModuleType.MT_Setting)
            {
                EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, true);
            }
        }
        //当设置界面活动关闭
        void OnSettingViewClose(params object[] args)
        {
            ModuleType moduleType = (ModuleType)args[0];
            if (moduleType == ModuleType.MT_Setting)
            {
                EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, false);
            }
        }

        /// <summary>
        /// args[0] is the countdown number to display. The panel is made visible on each call and
        /// is not hidden by this class.
        /// </summary>
        void OnFinalCountDown(params object[] args)
        {
            int num = (int)args[0];
            transform.Find("FinalCountDownPanel").gameObject.SetActive(true);
            transform.Find("FinalCountDownPanel/FinalCountDown").GetComponent<Text>().text = num.ToString();
        }
        //游戏过程UI更新
        void OnCheckPointGetUI(params object[] args)
        {
            BRIRERELVisionRect info = (BRIRERELVisionRect)args[0];
            int lap = (int)args[1];
            int lapNum = (int)args[2];
            int markerNum = (int)args[3];
            GameObject gOld = transform.Find("CheckPointCatch/CheckPointBg").gameObject;
            GameObject gNew = GameObject.Instantiate(gOld, gOld.transform.parent);
            gNew.SetActive(true);

            RectTransform markerget = gNew.GetComponent<RectTransform>();
            // Rectangle values are fractions of the view with 0.5 at the anchor and Y pointing
            // down, so Y is negated. For example, X = 0.75 with FPVSize.x = 1920 gives an x offset
            // of 480.
            markerget.anchoredPosition = new Vector2((info.X - 0.5f) * FPVSize.x, -(info.Y - 0.5f) * FPVSize.y);
            markerget.sizeDelta = new Vector2(info.Width * FPVSize.x, info.Height * FPVSize.y);
            // Info is the checkpoint number. It picks the numbered marker sprite and, below, the
            // matching strip cell.
            markerget.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>(@"UI/BattleRace/Num_Markers/ic-marker-scan-num" + info.Info);
            markerget.DOPunchScale(Vector3.one * 1.1f, 0.2f, 10, 1).OnComplete(() =>
            {
                // The tweens finish later, so the view or its children may be gone by then. Each
                // step re-checks with Unity's destroyed-object null test before touching them.
                if (transform != null)
                {
                    Transform target = transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content/CheckPointCell" + info.Info);
                    if (target != null)
                    {
                        if (markerget != null)
                        {
                            markerget.DOMove(target.position, 0.6f);
                            // Chosen so the marker ends about 60 UI units wide. For example, a
                            // rect 240 wide is scaled by 0.25.
                            float scaleFaxtor = 60 / markerget.rect.width;
                            markerget.DOScale(scaleFaxtor, 0.6f).OnComplete(() =>
                            {
                                if (target != null)
                                {
                                    // Marks the reached checkpoint as passed: the dark overlay is
                                    // on, and the "next" and number images are off.
                                    transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(info.Info).Find("BlackImage").gameObject.SetActive(true);
                                    transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(info.Info).Find("NextImage").gameObject.SetActive(false);
                                    transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(info.Info).Find("NumImage").gameObject.SetActive(false);
                                    target.Find("BlackImage").gameObject.SetActive(true);
                                    target.Find("NextImage").gameObject.SetActive(false);
                                    target.Find("NumImage").gameObject.SetActive(false);

                                    Debug.Log("race----->" + "id:" + info.Info + " markernum:" + markerNum + " lap:" + lap);
                                    // Reaching a checkpoint numbered at or above the checkpoint
                                    // count means a lap is done. For example, with 5 checkpoints,
                                    // picking up Info 5 completes the lap.
                                    if (info.Info >= markerNum)//通过一圈 
                                    {
                                        Debug.LogWarning("race---->" + "通过一圈");
                                        // Only while lap is within lapNum: every cell is reset to
                                        // its plain number, the lap text is updated, and cell 1
                                        // becomes the next target.
                                        if (lap <= lapNum)
                                        {
                                            for (int i = 0; i < transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").childCount; i++)
                                            {
                                                transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(i).Find("BlackImage").gameObject.SetActive(false);
                                                transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(i).Find("NextImage").gameObject.SetActive(false);
                                                transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(i).Find("NumImage").gameObject.SetActive(true);
                                            }
                                            transform.Find(@"LAP/Image/Text").GetComponent<Text>().text = "LAP    " + lap + " / " + lapNum;

                                            // Child 0 of the strip is not a checkpoint cell, as
                                            // OnInitCheckPointUI starts at index 1, so child 1 is
                                            // the first checkpoint.
                                            transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(1).Find("BlackImage").gameObject.SetActive(false);
                                            transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(1).Find("NextImage").gameObject.SetActive(true);
                                            transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(1).Find("NumImage").gameObject.SetActive(false);
                                        }
                                    }
                                    else
                                    {
                                        // Mid-lap, the cell after the one just taken is marked as
                                        // the next target. Picking up Info 2 highlights child 3.
                                        transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(info.Info + 1).Find("BlackImage").gameObject.SetActive(false);
                                        transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(info.Info + 1).Find("NextImage").gameObject.SetActive(true);
                                        transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content").GetChild(info.Info + 1).Find("NumImage").gameObject.SetActive(false);
                                    }

                                    if (gNew != null)
                                        Destroy(gNew);
                                }

                            });
                        }
                    }
                }
            });

        }
        /// <summary>
        /// args[0] lists rectangles of wrongly seen checkpoints. Each one reuses a fixed marker
        /// object named by its Info number, not a clone, and is positioned by MarkerRect from
        /// centre-relative fractions and FPVSize.
        /// </summary>
        void OnWrongCheckPointGetUI(params object[] args)
        {
            List<BRIRERELVisionRect> arr = (List<BRIRERELVisionRect>)args[0];
            for (int i = 0; i < arr.Count; i++)
            {
                BRIRERELVisionRect info = arr[i];
                MarkerRect wrongMarker = transform.Find(@"CheckPointCatch/WrongCheckPoint/CheckPointBg" + info.Info).GetComponent<MarkerRect>();
                wrongMarker.gameObject.SetActive(true);
                Vector2 center = new Vector2(info.X - 0.5f, -(info.Y - 0.5f));
                Vector2 sizeRect = new Vector2(info.Width, info.Height);
                wrongMarker.SetPose(center, sizeRect, FPVSize);
            }
        }


        /// <summary>
        /// Shows a lap hint for a short time. args are the current lap and the total laps. Any lap
        /// before the last shows "lap/max" with a localised label; the last lap and beyond show the
        /// final-lap text.
        /// </summary>
        void OnShowLAPNumUI(params object[] args)
        {
            int lap = (int)args[0];
            int maxLap = (int)args[1];
            if (transform != null)
            {
                GameObject LapHint = transform.Find("LapHintPanel/LapHint").gameObject;
                if (LapHint != null)
                {
                    if (lap < maxLap)
                    {
                        LapHint.transform.Find("LAPNumHint").GetComponentInChildren<Text>().text = lap + "/" + maxLap + " " + Languages.GetTextByKey("battle_play_lap");
                    }
                    else
                    {
                        LapHint.transform.Find("LAPNumHint").GetComponentInChildren<Text>().text = Languages.GetTextByKey("battle_play_finallap");
                    }
                    LapHint.SetActive(true);
                    // Removing the named clock before creating it makes each new hint restart the
                    // hide timer, so an earlier clock cannot hide a newer hint early.
                    Singleton<ClockMachine>.It.DestroyClock(@"LAPNumHintCLock");
                    Singleton<ClockMachine>.It.CreateClock(@"LAPNumHintCLock", 2, () =>
                    {
                        if (LapHint != null)
                            LapHint.SetActive(false);
                    });
                }
            }
        }
        /// <summary>
        /// Pauses the battle, takes away the movement and skill controls, and opens the result
        /// panel. A negative rank plays "Lose" with the not-completed text. Ranks 1 to 3 use their
        /// own text keys, and any other rank uses the "4 or later" text with XXX replaced by the
        /// number, then plays "Win".
        /// </summary>
        void OnShowFinalRank(params object[] args)
        {
            int rank = (int)args[0];

            EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, true);

            //游戏结束隐藏摇杆和开火UI
            Transform FPVBattlePanel = transform.parent.Find("FPVBattlePanel");
            FPVBattlePanel.Find("JoystickPanel").gameObject.SetActive(false);
            FPVBattlePanel.Find("FirePanel").gameObject.SetActive(false);
            FPVBattlePanel.Find("ButtonCustomSkill").GetComponent<CanvasGroup>().alpha = 0;
            FPVBattlePanel.Find("ButtonCustomSkill").GetComponent<CanvasGroup>().interactable = false;
            FPVBattlePanel.Find("ButtonCustomSkill").GetComponent<Button>().enabled = false;
            //由bug:9785禁用技能按钮

            //结果界面
            transform.Find(@"ResultPanelNode/ResultPanel").gameObject.SetActive(true);
            if (rank < 0)//没有完成竞速
            {
                // The label and its two child texts receive the same string; they are layers of
                // one styled label.
                transform.Find(@"ResultPanelNode/ResultPanel/LOSE/BattleLose/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_notcomplete");
                transform.Find(@"ResultPanelNode/ResultPanel/LOSE/BattleLose/Text/Text (1)").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_notcomplete");
                transform.Find(@"ResultPanelNode/ResultPanel/LOSE/BattleLose/Text/Text (2)").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_notcomplete");
                transform.Find(@"ResultPanelNode/ResultPanel").GetComponent<Animator>().Play("Lose");
                return;
            }
            else if (rank >= 1 && rank <= 3)
            {
                transform.Find(@"ResultPanelNode/ResultPanel/WIN/BattleWin/Text").GetComponent<Text>().text = Languages.GetTextByKey(@"battle_account_ranknum_" + rank);
                transform.Find(@"ResultPanelNode/ResultPanel/WIN/BattleWin/Text/Text (1)").GetComponent<Text>().text = Languages.GetTextByKey(@"battle_account_ranknum_" + rank);
                transform.Find(@"ResultPanelNode/ResultPanel/WIN/BattleWin/Text/Text (2)").GetComponent<Text>().text = Languages.GetTextByKey(@"battle_account_ranknum_" + rank);
            }
            else
            {
                // For example, rank 6 turns the "4 or later" template into text with 6 in place of
                // XXX.
                transform.Find(@"ResultPanelNode/ResultPanel/WIN/BattleWin/Text").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_ranknum_4orlater").Replace("XXX", rank.ToString());
                transform.Find(@"ResultPanelNode/ResultPanel/WIN/BattleWin/Text/Text (1)").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_ranknum_4orlater").Replace("XXX", rank.ToString());
                transform.Find(@"ResultPanelNode/ResultPanel/WIN/BattleWin/Text/Text (2)").GetComponent<Text>().text = Languages.GetTextByKey("battle_account_ranknum_4orlater").Replace("XXX", rank.ToString());
            }
            transform.Find(@"ResultPanelNode/ResultPanel").GetComponent<Animator>().Play("Win");
        }

        /// <summary>
        /// args[0] is the number of checkpoints. Cells 1 to that number are shown and the rest
        /// hidden; child 0 is left untouched.
        /// </summary>
        void OnInitCheckPointUI(params object[] args)
        {
            //设置CheckPoints的宽度====(G_WH = 96, Margin_W = 12)  * (num+1);
            int checkPointNum = (int)args[0];
            Transform Content = transform.Find(@"CheckPoints/CheckPointsPanel/Viewport/Content");
            for (int i = 1; i < Content.childCount; ++i)
            {
                if (i <= checkPointNum)
                {
                    Content.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    Content.GetChild(i).gameObject.SetActive(false);
                }
            }

            Vector2 recCheckPoints = transform.Find(@"CheckPoints/CheckPointsPanel").GetComponent<RectTransform>().sizeDelta;
            // Width is 96 per cell plus a 12 gap on each side of every cell. For example, 5
            // checkpoints give 96·5 + 12·6 = 552.
            transform.Find(@"CheckPoints/CheckPointsPanel").GetComponent<RectTransform>().sizeDelta = new Vector2(96 * checkPointNum + 12 * (checkPointNum + 1), recCheckPoints.y);

        }
        /// <summary>
        /// Sets the starting lap text to lap 1 of maxlap. OnCheckPointGetUI later writes the text
        /// in a different layout ("LAP n / max").
        /// </summary>
        void OnInitLapNumUI(params object[] args)
        {
            int maxlap = (int)args[0];
            transform.Find(@"LAP/Image/Text").GetComponent<Text>().text = "1/" + maxlap + "    LAP";
        }
        /// <summary>
        /// Builds the ranking list from a string of '/'-separated entries, each
        /// "name,checkpoints,colourIndex,playerID", in rank order. The hidden template at child 0
        /// is kept, older rows are removed, and one row is cloned per entry.
        /// </summary>
        void OnInitRealTimeRankUI(params object[] args)
        {
            string data = (string)args[0];
            string[] playerList = data.Split('/');
            transform.Find(@"PlayerRank").gameObject.SetActive(true);
            Vector2 recRanKPanel = transform.Find(@"PlayerRank/RankPanel").GetComponent<RectTransform>().sizeDelta;
            // Height is 54 per entry, counting one fewer than the split pieces. For example,
            // "A,3,0,7/B,2,1,9/" splits into 3 pieces and gives 108, which fits the two real rows
            // when the string ends with '/'.
            transform.Find(@"PlayerRank/RankPanel").GetComponent<RectTransform>().sizeDelta = new Vector2(recRanKPanel.x, 54 * (playerList.Length - 1));

            GameObject RankCell = transform.Find(@"PlayerRank/RankPanel/Viewport/Content/RankCell").gameObject;
            RankCell.SetActive(false);
            //先清除掉content下面的存在的子物体
            for (int i = 1; i < RankCell.transform.parent.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so these old rows are still
                // counted as children while the new rows are appended after them.
                GameObject.Destroy(RankCell.transform.parent.GetChild(i).gameObject);
            }
            for (int i = 0; i < playerList.Length; i++)
            {
                string[] infoList = playerList[i].Split(',');
                // Pieces whose first field is empty, such as the one after a trailing '/', produce
                // no row.
                if (infoList[0] != "")
                {
                    GameObject go = GameObject.Instantiate(RankCell);
                    go.transform.SetParent(RankCell.transform.parent);
                    go.transform.localScale = Vector3.one;
                    go.transform.Find("RankInfo/PlayerName").GetComponent<Text>().text = infoList[0];
                    go.transform.Find("RankInfo/CheckPointNum").GetComponent<Text>().text = infoList[1];
                    // The displayed rank is the entry's position in the string, starting at 1, not
                    // a field of the entry.
                    go.transform.Find("RankInfo/Rank/Text").GetComponent<Text>().text = (i + 1).ToString();
                    int colorIndex = int.Parse(infoList[2]);
                    // colourIndex indexes the shared player colour table directly, so it must be
                    // within that table's range.
                    Color color = GlobeValue.CommonPlayerUIColors[colorIndex];
                    go.transform.Find("RankInfo/PlayerColor").GetComponent<Image>().color = color;
                    int mPlayerID = int.Parse(infoList[3]);
                    if (mPlayerID == mCurrPlayerID)
                        go.transform.Find("RankInfo/SelfBg").gameObject.SetActive(true);
                    else
                        go.transform.Find("RankInfo/SelfBg").gameObject.SetActive(false);
                    // Rows are named by player ID so that OnDestroyBattlePlayer can find a
                    // player's row by name.
                    go.name = "RankCell" + mPlayerID;
                    go.SetActive(true);
                }

            }

            UpdatelobbyPlayerBg(RankCell.transform.parent);
        }
        /// <summary>
        /// Alternates row backgrounds from child 1 on, skipping the template at child 0: odd
        /// indices get the dark background and even indices the light one.
        /// </summary>
        void UpdatelobbyPlayerBg(Transform content)
        {
            for (int i = 1; i < content.childCount; i++)
            {
                if ((i % 2) == 1)
                {
                    content.GetChild(i).Find("RankInfo/bgDark").gameObject.SetActive(true);
                    content.GetChild(i).Find("RankInfo/bgLight").gameObject.SetActive(false);
                }
                else
                {
                    content.GetChild(i).Find("RankInfo/bgDark").gameObject.SetActive(false);
                    content.GetChild(i).Find("RankInfo/bgLight").gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Refreshes existing rows in place instead of rebuilding them. Entry i of the string is
        /// written into child i+1, so rows follow the new order and are renamed to the player now
        /// occupying them.
        /// </summary>
        void OnRealTimeRankUpdate(params object[] args)
        {
            string data = (string)args[0];
            Debug.Log("****data:" + data);
            string[] playerList = data.Split('/');
            for (int i = 0; i < playerList.Length; i++)
            {
                string[] infoList = playerList[i].Split(',');
                if (infoList[0] != "")
                {
                    Transform go = transform.Find(@"PlayerRank/RankPanel/Viewport/Content").GetChild(i + 1);
                    if (go != null)
                    {
                        go.Find("RankInfo/PlayerName").GetComponent<Text>().text = infoList[0];
                        go.Find("RankInfo/CheckPointNum").GetComponent<Text>().text = infoList[1];
                        go.Find("RankInfo/Rank/Text").GetComponent<Text>().text = (i + 1).ToString();
                        int colorIndex = int.Parse(infoList[2]);
                        Color color = GlobeValue.CommonPlayerUIColors[colorIndex];
                        go.Find("RankInfo/PlayerColor").GetComponent<Image>().color = color;
                        int mPlayerID = int.Parse(infoList[3]);
                        if (mPlayerID == mCurrPlayerID)
                            go.Find("RankInfo/SelfBg").gameObject.SetActive(true);
                        else
                            go.Find("RankInfo/SelfBg").gameObject.SetActive(false);
                        go.name = "RankCell" + mPlayerID;
                    }
                }

            }

        }

        //更新四个机位
        void OnSycnRobotInfo(params object[] args)
        {
            // The robot position and pick values are unpacked from args but not used by this view.
            int index = (int)args[0];
            int playerID = (int)args[1];
            float posX = (float)args[2];
            float posY = (float)args[3];
            string playerName = (string)args[4];
            int pickType = (int)args[5];
        }
        //时间更新
        void OnTimeChange(params object[] args)
        {
            Text txtTime = transform.Find(@"Time/Image/Text").GetComponent<Text>();
            long timeMs = (long)args[0];

            long allTimeBySec = timeMs / 1000;
            long Minute = allTimeBySec / 60;
            long Seconds = allTimeBySec % 60;
            long MilliSec = (timeMs - (Minute * 60000) - (Seconds * 1000)) / 10;
            txtTime.text = Minute.ToString("D2") + ":" + Seconds.ToString("D2") + ":" + MilliSec.ToString("D2");
        }
        //buff增减
        void OnRobotBuff(params object[] args)
        {
            // The buff details are only logged; this view shows no buff UI.
            int buffID = (int)args[0];
            bool isAdd = (bool)args[1];
            int playerID = (int)args[2];
            int remainCnt = (int)args[3];
            int posX = (int)args[4];

            Debug.Log("race----->OnRobotBuff: buffID:" + buffID + "  isAdd:" + isAdd.ToString() + "  playerID:" + playerID);
        }
        //战斗结束
        void OnBattleEnd(params object[] args)
        {
            // Pausing when the battle ends uses the same UI2Pause event as the settings view and
            // the final-rank screen.
            EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, true);
        }

        /// <summary>
        /// ID of the local player, set in Start. Ranking rows with this ID get the self highlight.
        /// </summary>
        int mCurrPlayerID = -1;
        /// <summary>
        /// Removes a departed player's row, renumbers the remaining rows from 1, and shrinks the
        /// panel by one row height of 54.
        /// </summary>
        void OnDestroyBattlePlayer(params object[] args)
        {
            int playerID = (int)args[0];

            Transform target = transform.Find(@"PlayerRank/RankPanel/Viewport/Content/RankCell" + playerID);
            if (target != null)
            {
                // DestroyImmediate removes the row right away, so the renumbering loop below no
                // longer counts it. A deferred Destroy would leave it in childCount for this
                // frame.
                DestroyImmediate(target.gameObject);
            }

            Transform Content = transform.Find(@"PlayerRank/RankPanel/Viewport/Content");
            for (int i = 1; i < Content.childCount; ++i)
            {
                Content.GetChild(i).Find("RankInfo/Rank/Text").GetComponent<Text>().text = (i).ToString();
            }

            Vector2 recRanKPanel = transform.Find(@"PlayerRank/RankPanel").GetComponent<RectTransform>().sizeDelta;
            transform.Find(@"PlayerRank/RankPanel").GetComponent<RectTransform>().sizeDelta = new Vector2(recRanKPanel.x, recRanKPanel.y - 54);

        }




        /// <summary>
        /// The only writer of mJudgeState. args[0] is the new stage, which BattleReady and
        /// OnServerDisConnect then read.
        /// </summary>
        void OnJudgeStateChange(params object[] args)
        {
            mJudgeState = (int)args[0];
        }

        /// <summary>
        /// Asks the player to confirm quitting. Only the yes answer sends the enter-lobby event;
        /// the no answer has no callback.
        /// </summary>
        public void OnEnterLobby()
        {
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("battle_play_quit_desc"),
                () =>
                {
                    EventMachine.SendEvent(BattleEventID.EventID_UI2EnterLobby);
                },
                null,
                Languages.GetTextByKey("battle_play_quit_tittle"),
                Languages.GetTextByKey("battle_play_quit_yes"),
                Languages.GetTextByKey("battle_play_quit_no"));
        }
        /// <summary>
        /// Opening the settings view this way also triggers OnSettingViewOpen, which pauses the
        /// battle.
        /// </summary>
        public void OnSetting()
        {
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Setting);
        }
    }
}
