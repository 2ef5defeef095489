/*
 * Drives the first-person battle HUD by turning event-bus messages into changes on child objects.
 * Awake registers handlers with EventMachine and OnDestroy removes them. Battle, connection, buff,
 * skill and gamepad events become visibility, tween, colour and text changes on children found by
 * fixed paths. Button handlers work the other way and send UI-to-robot events for zoom, auto-aim,
 * the custom skill, infrared skills and the random skill. Handlers share state: the local player
 * ID read in Start, the alive state set by death and revive events, the custom-skill running and
 * stopping flags, the bad-buff flag and the battle-end flag, and these decide which presses take
 * effect. Because lookups use transform.Find with fixed paths, renaming a child in the prefab
 * breaks the matching handler at run time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using BRIREREL;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Beebyte.Obfuscator;
using Module.Battle.System;

namespace Module.Battle.View
{
    /// <summary>
    /// Awake and OnDestroy read transform.parent for BattlePanel, RobotInfoNode and the
    /// custom-skill Animator, so this view must sit under that parent and not at the scene root.
    /// </summary>
    [Skip]
    public class ViewBattleFPV : MonoBehaviour
    {
        #region 变量 & 属性
        /// <summary>
        /// Filter for OnRobotBuff: only buffs whose player ID equals this value change the HUD; it
        /// stays -1 until Start finds the ID node.
        /// </summary>
        int mCurrPlayerID = -1;//当前玩家自己的ID

        /// <summary>
        /// 标记是否弹出某个Panel
        /// </summary>
        int mPopWindowCount = 0;

        /// <summary>
        /// 用于标记buff状态，键是buff的ID，值是ture/falses表示buff已经激活了
        /// </summary>
        Dictionary<int,bool> buffStatus = new Dictionary<int, bool>();
        /// <summary>
        /// 不良Buff的集合
        /// </summary>
        List<int> badBuffIDs = new List<int>()
        {
            1501,
            1502,
        };
        /// <summary>
        /// 不良Buff
        /// </summary>
        bool isInBadBuffEffect = false;
        /// <summary>
        /// 技能按钮A
        /// </summary>
        ButtonSkill mSkillA;

        /// <summary>
        /// 技能按钮B
        /// </summary>
        ButtonSkill mSkillB;

        /// <summary>
        /// Settings node for Display/FPVFullDisplay, cached on the first read of IsFullDisplay;
        /// only the node is cached, so the flag is read from it again on each access.
        /// </summary>
        IDataNode mIsFullDisplayData = null;

        /// <summary>
        /// 第一人称下视野大小
        /// </summary>
        Vector2 FPVSize;

        /// <summary>
        /// 当前随机技能按钮id
        /// </summary>
        int CurrentRandomSkillID = -1;
        /// <summary>
        /// Skill whose icon the cooldown handler shows; it starts at 1104 and is replaced only by a
        /// positive ID from a cooldown event, so a zero or negative ID reuses the last one.
        /// </summary>
        int SkillID = 1104;
        /// <summary>
        /// 是否已经连接到了机器人
        /// </summary>
        bool mIsRobotConnect = false;

        /// <summary>
        /// Set from the robotic-arm mode event; while it is true the zoom button's WinButtonClick
        /// component is disabled.
        /// </summary>
        bool isInRoboticArmControlMode = false;//表示当前是否处于机械臂控制模式
        #endregion

        #region 协议 & 事件

        /// <summary>
        /// Holds the enum's zero value until the first death or revive event; auto-aim,
        /// custom-skill and random-skill requests are dropped unless it is ENormal.
        /// </summary>
        PlayerStateInBattle mPlayerState;

        /// <summary>
        /// Registers every handler first, then applies the current product type, announces FPV
        /// entry, adds the media panel and hides the control panels; each registration here has a
        /// matching Unregister in OnDestroy.
        /// </summary>
        void Awake()
        {
            // Open and close events from other views drive the pause counter; toast, loading and
            // waiting views are filtered out in the handlers.
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnViewOpen);
            EventMachine.Register(CommonEventID.Event_UIView_Close, OnViewClose);

            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);

            EventMachine.Register(CommonEventID.Event_RobotInfraredRaySkillCD, OnInfraredRaySkillCD);
            EventMachine.Register(CommonEventID.Event_RecordAudio_OpenMsgPanel, OnOpenRecordAudioMsgPanel);
            EventMachine.Register(BattleEventID.EventID_GetRandomSkillUI, OnGetRandomSkillUI);
            EventMachine.Register(BattleEventID.EventID_SendRandomSkillUI, OnSendRandomSkillUI);
            EventMachine.Register(BattleEventID.EventID_RandomSKillCDUI, OnRandomSkillCDUI);
            EventMachine.Register(BattleEventID.EventID_PublicScreenInfo, OnPublicScreenInfo);
            EventMachine.Register(BattleEventID.EventID_RobotBuff, OnRobotBuff);

            EventMachine.Register(CommonEventID.Event_GamePadMouseRightButton, OnGamePadMouseRightButton);
            EventMachine.Register(CommonEventID.Event_GamePadC2, OnGamePadC2);
            EventMachine.Register(CommonEventID.Event_GamePadFn, OnGamePadFn);
            // Team and arena modes raise separate death and revive events; both pairs feed the
            // same mPlayerState.
            EventMachine.Register(BattleTeamEventID.EventID_RobotRevive, OnRobotRevive);
            EventMachine.Register(BattleTeamEventID.EventID_RobotDead, OnDead);
            EventMachine.Register(BattleArenaEventID.EventID_RobotRevive, OnRobotRevive);
            EventMachine.Register(BattleArenaEventID.EventID_RobotDead, OnDead);
            EventMachine.Register(BattleEventID.EventID_BattleEnd, OnBattleEnd);
            EventMachine.Register(BattleRaceEventID.EventID_ShowFinalRankUI, OnShowFinalRank);

            //机械臂控制
            EventMachine.Register(CommonEventID.Event_RoboticArmControlPanel, OnOpenRoboticArmControlPanel);
            EventMachine.Register(CommonEventID.Event_RoboticArmControlMode, OnRoboticArmControlMode);

            // Subscribe, then apply the current values once, so the handler covers both the
            // product already identified and later changes.
            ProductIdentifyManager.defaultManager().OnProductChangedAction += OnProductTypeChanged;
            OnProductTypeChanged(ProductIdentifyManager.defaultManager().Category, ProductIdentifyManager.defaultManager().ProductType);
            //打开或关闭xR8图传
            EventMachine.SendEvent(CommonEventID.Event_RobotEnterFPV, true);
            // The media panel prefab is loaded by name from Resources and placed under MediaPanel;
            // that panel is then hidden through its CanvasGroup alpha, not deactivated.
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("CommonMediaPanel"), transform.Find("MediaPanel"));
            //调整战场界面布局
            FPVSize = Common.GetFPVSize(IsFullDisplay);

            transform.Find("JoystickPanel").gameObject.SetActive(false);
            // Shifts the public screen left by the notch height; anchoredPosition returns a copy,
            // so the new value must be written back. Example: x 200 with a notch of 44 becomes
            // 156.
            var publicScreenPanel = transform.Find("PublicScreenPanel/PublicScreen").GetComponent<RectTransform>().anchoredPosition;
            transform.Find("PublicScreenPanel/PublicScreen").GetComponent<RectTransform>().anchoredPosition = new Vector2(publicScreenPanel.x - GlobeValue.NotchHeight, publicScreenPanel.y);

            // Everything below starts hidden; OpenCustomSkillPanel(false) shows the random-skill
            // and zoom buttons again, and the arm-panel event shows the fire panel.
            transform.Find("JoystickPanel").gameObject.SetActive(false);
            transform.Find("FirePanel").gameObject.SetActive(false);
            transform.Find("ReticlePanel").gameObject.SetActive(false);
            transform.Find("OverheatPanel").gameObject.SetActive(false);
            transform.Find("GimbalInfo").gameObject.SetActive(false);
            transform.Find("ButtonDigitalZoom").gameObject.SetActive(false);
            transform.Find("ButtonCustomSkill").gameObject.SetActive(false);
            transform.Find("ButtonRandomSkill").gameObject.SetActive(false);
            transform.Find("MediaPanel").GetComponent<CanvasGroup>().alpha = 0;
            transform.Find("RecordAudioPanel").gameObject.SetActive(false);

            transform.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(false);

            // Hides the sibling RobotInfoNode but leaves its buttons interactable, so they respond
            // once the node is shown again.
            transform.parent.Find("RobotInfoNode").gameObject.SetActive(false);
            foreach (var b in transform.parent.Find("RobotInfoNode").GetComponentsInChildren<Button>())
            {
                b.interactable = true;
            }
        }

        /// <summary>
        /// Reads the local player ID after Awake; if the BattleData/LocalPlayerData/ID node is
        /// missing, the ID stays -1.
        /// </summary>
        private void Start()
        {
            //基本数据获取
            IDataNode node = Common.FindData("BattleData", "LocalPlayerData", "ID");
            if (node != null)
            {
                mCurrPlayerID = node.GetValue<int>();//获取到当前的用户的ID
            }
        }

        private void OnDestroy()
        {
            // Removes the Animator that OpenCustomSkillPanel may have added to the parent, so
            // custom-skill clips do not keep running after this view is gone.
            var mAnimStart = transform.parent.GetComponent<Animator>();
            if (mAnimStart != null)
                Destroy(mAnimStart);
            

            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);

            EventMachine.Unregister(CommonEventID.Event_RobotInfraredRaySkillCD, OnInfraredRaySkillCD);
            EventMachine.Unregister(CommonEventID.Event_RecordAudio_OpenMsgPanel, OnOpenRecordAudioMsgPanel);
            EventMachine.Unregister(BattleEventID.EventID_GetRandomSkillUI, OnGetRandomSkillUI);
            EventMachine.Unregister(BattleEventID.EventID_SendRandomSkillUI, OnSendRandomSkillUI);
            EventMachine.Unregister(BattleEventID.EventID_RandomSKillCDUI, OnRandomSkillCDUI);
            EventMachine.Unregister(BattleEventID.EventID_PublicScreenInfo, OnPublicScreenInfo);
            EventMachine.Unregister(BattleEventID.EventID_RobotBuff, OnRobotBuff);

            EventMachine.Unregister(BattleTeamEventID.EventID_RobotRevive, OnRobotRevive);
            EventMachine.Unregister(BattleTeamEventID.EventID_RobotDead, OnDead);
            EventMachine.Unregister(BattleArenaEventID.EventID_RobotRevive, OnRobotRevive);
            EventMachine.Unregister(BattleArenaEventID.EventID_RobotDead, OnDead);
            EventMachine.Unregister(BattleEventID.EventID_BattleEnd, OnBattleEnd);
            EventMachine.Unregister(BattleRaceEventID.EventID_ShowFinalRankUI, OnShowFinalRank);

            //机械臂控制
            EventMachine.Unregister(CommonEventID.Event_RoboticArmControlPanel, OnOpenRoboticArmControlPanel);
            EventMachine.Unregister(CommonEventID.Event_RoboticArmControlMode, OnRoboticArmControlMode);

            // Without this removal the product manager would keep calling this handler after the
            // component is destroyed.
            ProductIdentifyManager.defaultManager().OnProductChangedAction -= OnProductTypeChanged;

            EventMachine.Unregister(CommonEventID.Event_GamePadMouseRightButton, OnGamePadMouseRightButton);
            EventMachine.Unregister(CommonEventID.Event_GamePadC2, OnGamePadC2);
            EventMachine.Unregister(CommonEventID.Event_GamePadFn, OnGamePadFn);

            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnViewOpen);
            EventMachine.Unregister(CommonEventID.Event_UIView_Close, OnViewClose);


            // Mirrors the true sent in Awake so that listeners learn the first-person view has
            // closed.
            EventMachine.SendEvent(CommonEventID.Event_RobotEnterFPV, false);


        }
        void OnViewOpen(params object[] args)
        {
            // args[0] must be a ModuleType; the three transient view types return early, so they
            // neither pause the battle nor change the counter.
            if ((ModuleType)args[0] == ModuleType.MT_Toast || (ModuleType)args[0] == ModuleType.MT_Loading || (ModuleType)args[0] == ModuleType.MT_Waitting)
            {
                return;
            }
            // Each qualifying open is counted and sends a pause request, even when a pause is
            // already active.
            ShowCursor(true);
            EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, true);
        }

        void OnViewClose(params object[] args)
        {
            if ((ModuleType)args[0] == ModuleType.MT_Toast || (ModuleType)args[0] == ModuleType.MT_Loading || (ModuleType)args[0] == ModuleType.MT_Waitting)
            {
                return;
            }
            ShowCursor(false);
            // Resumes only when no counted view remains. Example: two views open (count 2), one
            // closes (1) and the pause stays; the second closes (0) and the pause is lifted.
            if (mPopWindowCount <= 0)
            {
                EventMachine.SendEvent(BattleEventID.EventID_UI2Pause, false);
            }
        }
        
        /// <summary>
        /// Despite its name, this only logs and adjusts mPopWindowCount; it does not touch the
        /// cursor.
        /// </summary>
        void ShowCursor(bool bShow)
        {
            Debug.Log("ShowCursor" + bShow);
            if (bShow)
            {
                mPopWindowCount++;
            }
            else
            {
                mPopWindowCount--;
            }

        }
        #region 和BUFF相关代码 
        /// <summary>
        /// 处理Buff
        /// </summary>
        /// <param name="args"></param>
        void OnRobotBuff(params object[] args)
        {
            // Payload order is buff ID, add/remove flag, player ID, team ID, sender ID; each cast
            // throws if an argument has another type.
            int buffID = (int)args[0];
            bool isAdd = (bool)args[1];
            int playerID = (int)args[2];
            int teamID = (int)args[3];
            int senderID = (int)args[4];
            
            UnityEngine.Debug.Log("Viewbattlefpv-----> OnRobotBuff: buffID:" + buffID + ",isAdd:" + isAdd + ",playerID:" + playerID + ",teamID:" + teamID + ",senderID" + senderID);

            // Buffs for other players are logged and otherwise ignored.
            if (playerID == mCurrPlayerID)
            {

                //自定义技能的处理
                if (buffID == 1600)
                {
                    // Buff 1600 doubles as the custom-skill signal. Adding it starts the skill UI
                    // once, and removing it tears the UI down only if it was running, so repeated
                    // adds or removes do nothing.
                    if (isAdd)
                    {
                        //开始播放动画
                        if (!IsCustomSkillRuning)
                        {
                            IsCustomSkillRuning = true;
                            OpenCustomSkillPanel(true);
                        }
                    }

                    else
                    {
                        //表示进入buff状态，也就是技能结束
                        if (IsCustomSkillRuning)
                        {
                            // Stops the spinner started by OnStopCustomSkill; the removal of this
                            // buff is the reply the stop was waiting for, so both flags are
                            // cleared here.
                            transform.Find("CustomSkillPanel/Loading").DOKill();
                            transform.Find("CustomSkillPanel/Loading").gameObject.SetActive(false);
                            IsCustomSkillRuning = false;
                            IsCustomSkillStoping = false;
                            OpenCustomSkillPanel(false);
                            // Re-enables markers and resets zoom to 100 with mIsZoom false, so the
                            // next OnCameraDigitalZoom press goes to 400.
                            EventMachine.SendEvent(BattleEventID.EventID_MarkerEnable, (object)true, null);
                            mIsZoom = false;
                            EventMachine.SendEvent(BattleEventID.EventID_UI2RobotCameraDigitalZoom, 100, false);

                        }
                    }
                }
                //处理坏的BUFF状态
                if (!this.buffStatus.ContainsKey(buffID))
                {
                    // Every buff ID seen for this player is recorded, not only bad ones; the map
                    // holds the latest add/remove state for each ID.
                    this.buffStatus.Add(buffID, false);
                }
                this.buffStatus[buffID] = isAdd;
                bool isBadBuff = false;
                // Scans the listed bad buffs and stops at the first active one. Example: 1501
                // added, then 1502 added, then 1501 removed leaves 1502 true, so the custom skill
                // stays blocked.
                for (int i = 0; i < badBuffIDs.Count; i++)
                {
                    if (this.buffStatus.ContainsKey(badBuffIDs[i]))
                    {
                        if (this.buffStatus[badBuffIDs[i]] == true)
                        {
                            isBadBuff = true;
                            break;
                        }
                    }
                }
                // The button state and isInBadBuffEffect are recomputed on every buff event for
                // this player, so any single active bad buff blocks both the button and
                // OnSendCustomSkill.
                if (isBadBuff)
                {
                    transform.Find("ButtonCustomSkill").GetComponent<Button>().interactable = false;
                    isInBadBuffEffect = true;
                }
                else
                {
                    transform.Find("ButtonCustomSkill").GetComponent<Button>().interactable = true;
                    isInBadBuffEffect = false;
                }
            }
        }
        /// <summary>
        /// true plays the start clip and hides the quit, random-skill and zoom buttons and the
        /// spinner; false plays the stop clip and shows those buttons again.
        /// </summary>
        void OpenCustomSkillPanel(bool bShow)
        {
            if (bShow)
            {
                //动画放个，大小圆加遮罩消失
                var  mAnimStart = transform.parent.GetComponent<Animator>();
                // The Animator and its controller are created on the parent the first time the
                // skill starts; later starts reuse it, and OnDestroy removes it.
                if(mAnimStart == null)
                {
                    mAnimStart = transform.parent.gameObject.AddComponent<Animator>();
                    var animCtrl= Resources.Load<RuntimeAnimatorController>("UI/Animator/CustomSkillAnim/CustomSkillAnimCtrl");
                    mAnimStart.runtimeAnimatorController = animCtrl;
                }
                mAnimStart.Play("CustomSkillAnimStart");
                Debug.LogWarning("battle----->: anim.Play (CustomSkillAnimStart);");

                transform.parent.Find("BattlePanel/QuitButton").gameObject.SetActive(false);
                transform.Find("CustomSkillPanel/Loading").DOKill();
                transform.Find("CustomSkillPanel/Loading").gameObject.SetActive(false);
                transform.Find("ButtonRandomSkill").gameObject.SetActive(false);
                
                transform.Find("ButtonDigitalZoom").gameObject.SetActive(false);

                // Sends one analytics event for each start of the custom-skill UI.
                EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_battle_function_usage", "battle_custom_skill");
            }
            else
            {
                // If the skill never started, there is no Animator and only the stop clip is
                // skipped; the buttons are still shown.
                var mAnimStart = transform.parent.GetComponent<Animator>();
                if (mAnimStart!= null)
                    mAnimStart.Play("CustomSkillAnimStop");
                Debug.LogWarning("battle----->: anim.Play (CustomSkillAnimStop);");
                transform.parent.Find("BattlePanel/QuitButton").gameObject.SetActive(true);
                transform.Find("ButtonRandomSkill").gameObject.SetActive(true);
                transform.Find("ButtonDigitalZoom").gameObject.SetActive(true);
            }
        
        }

        #endregion

        void OnInfraredRaySkillCD(params object[] args)
        {
            int index = (int)args[0];
            float curCd = (float)args[1];
        }
        #endregion

        #region 技能信息

        /// <summary>
        /// 技能A
        /// </summary>
        private ButtonSkill SkillA
        {
            // Finds and caches the button on first access; if the child has no ButtonSkill, the
            // field stays null and the lookup repeats on the next access.
            get
            {
                if (null == mSkillA)
                {
                    mSkillA = transform.Find("ButtonSkillA").GetComponent<ButtonSkill>();
                }
                return this.mSkillA;
            }
        }

        /// <summary>
        /// 技能B
        /// </summary>
        private ButtonSkill SkillB
        {
            get
            {
                if (null == mSkillB)
                {
                    mSkillB = transform.Find("ButtonSkillB").GetComponent<ButtonSkill>();
                }
                return this.mSkillB;
            }
        }

        /// <summary>
        /// Awake passes this flag to Common.GetFPVSize, which sets the view size that marker
        /// placement depends on.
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
        /// 收到获取随机技能时的操作
        /// </summary>
        /// <param name="args"></param>
        void OnGetRandomSkillUI(params object[] args)
        {
            // The position math treats the rect's X, Y, width and height as 0..1 fractions of the
            // view, with Y growing downward; args[1] is the skill ID.
            BRIRERELVisionRect visionRect = (BRIRERELVisionRect)args[0];
            int skillID = (int)args[1];

            Debug.Log("race----->get random skill id:" + skillID);

            // Remembered for gamepad C2, which clicks the matching Skill<ID> child.
            CurrentRandomSkillID = skillID;
            var mCheckPointBg = transform.Find("SkillPanel/CheckPointBg").gameObject;
            // Clones a hidden template so several markers can animate at once; each clone destroys
            // itself when its flight ends.
            var markerGet = UnityEngine.Object.Instantiate(mCheckPointBg, mCheckPointBg.transform.parent);
            markerGet.SetActive(true);
            var mMarkerGet = markerGet.GetComponent<RectTransform>();

            float UIScaleFactor = 1920f / Screen.width;

            // Maps the normalized rect to anchored units around the view centre. Example: FPVSize
            // 1600x900 with X 0.75 and Y 0.25 gives (400, 225); Width 0.1 gives a width of 160.
            mMarkerGet.anchoredPosition = new Vector2((visionRect.X - 0.5f) * FPVSize.x, -(visionRect.Y - 0.5f) * FPVSize.y);
            mMarkerGet.sizeDelta = new Vector2(visionRect.Width * FPVSize.x, visionRect.Height * FPVSize.y);

            // The marker punches, flies to the random-skill button while shrinking to 60 units
            // wide, and then the button swaps its default image for this skill's icon. The null
            // checks cover the view or the marker being destroyed during the 0.8 s of tweens.
            mMarkerGet.DOPunchScale(Vector3.one * 1.1f, 0.2f, 10).OnComplete(() =>
            {
                if (this.transform != null)
                {
                    var rsggBtnTrans = this.transform.Find("ButtonRandomSkill");
                    if (rsggBtnTrans != null && mMarkerGet != null)
                    {
                        mMarkerGet.DOMove(rsggBtnTrans.position, 0.6f);
                        // Scale that brings the marker's width to 60; for example, a 160-wide
                        // marker scales to 0.375.
                        float scale = 60 / mMarkerGet.rect.width;
                        mMarkerGet.DOScale(scale, 0.6f).OnComplete(() =>
                        {
                            if (markerGet != null && rsggBtnTrans != null)
                            {
                                UnityEngine.Object.Destroy(markerGet);

                                //赋值技能按钮
                                rsggBtnTrans.Find("DefaultImage").gameObject.SetActive(false);
                                // Requires a child named Skill plus the ID under the button; if
                                // there is none, Find returns null and this line throws.
                                rsggBtnTrans.Find("Skill" + skillID).gameObject.SetActive(true);

                                //重置冷却
                                rsggBtnTrans.Find("Skill" + skillID + "/LoadingBg").gameObject.SetActive(false);
                                // Clears the cooldown overlay so the new skill shows as ready.
                                rsggBtnTrans.Find("Skill" + skillID + "/LoadingBg/Loading").GetComponent<Image>().fillAmount = 1;
                                rsggBtnTrans.Find("Skill" + skillID + "/LoadingBg/Text").GetComponent<Text>().text = "";
                            }
                        });
                    }
                }


            });
        }

        /// <summary>
        /// 收到使用技能时的操作
        /// </summary>
        /// <param name="args"></param>
        void OnSendRandomSkillUI(params object[] args)
        {
            // The effect prefab path is built from the skill ID; when no prefab exists, nothing is
            // shown.
            int skillID = (int)args[0];

            Debug.Log("race:----->send skill: id:" + skillID);

            GameObject flyObj = Resources.Load<GameObject>("UIs/skills/skill_" + skillID + "/Skill_" + skillID);
            if (flyObj != null)
            {
                GameObject sendingEffect = UnityEngine.Object.Instantiate(flyObj, transform.Find("SendSkillEffectPanel"));//上屏的技能发射特效
                sendingEffect.transform.localScale = Vector3.one;

                // The launch effect lives for one second.
                UnityEngine.Object.Destroy(sendingEffect, 1);
            }
        }

        /// <summary>
        /// 收到技能CD减少时的操作
        /// </summary>
        /// <param name="args"></param>
        void OnRandomSkillCDUI(params object[] args)
        {
            // Arguments are elapsed time, total cooldown and skill ID.
            float time = (float)args[0];
            float afterTime = (float)args[1];
            int _SkillID= (int)args[2];
            if(_SkillID> 0)
           {
                SkillID = _SkillID;
            }


            // Only one of the four skill icons stays visible: all are hidden, then the current
            // SkillID is shown with its cooldown overlay.
            transform.Find("ButtonRandomSkill/Skill1101").gameObject.SetActive(false);
            transform.Find("ButtonRandomSkill/Skill1102").gameObject.SetActive(false);
            transform.Find("ButtonRandomSkill/Skill1103").gameObject.SetActive(false);
            transform.Find("ButtonRandomSkill/Skill1104").gameObject.SetActive(false);
            transform.Find("ButtonRandomSkill/Skill" + SkillID).gameObject.SetActive(true);
            transform.Find("ButtonRandomSkill/Skill" + SkillID + "/LoadingBg").gameObject.SetActive(true);
            // The fill falls as time passes and the label shows seconds left. Example: time 2 with
            // afterTime 5 gives fill 0.6 and text "3.0"; at time 5 the fill is 0 and the button
            // goes back to DefaultImage.
            transform.Find("ButtonRandomSkill/Skill" + SkillID + "/LoadingBg/Loading").GetComponent<Image>().fillAmount = 1 - time / afterTime;
            transform.Find("ButtonRandomSkill/Skill" + SkillID + "/LoadingBg/Time").GetComponent<Text>().text = (afterTime - time).ToString("f1");
            // Reads back the fill just set; Image clamps fillAmount to 0..1, so elapsed time past
            // the total also lands here.
            if (transform.Find("ButtonRandomSkill/Skill" + SkillID + "/LoadingBg/Loading").GetComponent<Image>().fillAmount <= 0)
            {
                transform.Find("ButtonRandomSkill/Skill" + SkillID).gameObject.SetActive(false);
                transform.Find("ButtonRandomSkill/DefaultImage").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 公屏通知
        /// </summary>
        /// <param name="args"></param>
        void OnPublicScreenInfo(params object[] args)
        {
            // Each info type has its own template child, Cell<type>, under the public screen;
            // Instantiate with a parent appends the clone as the last child of the layout.
            BattlePublicScreenInfoType infoType = (BattlePublicScreenInfoType)args[0];
            Debug.LogWarning("battle:----->OnPublicScreenInfo: infoType" + (int)infoType);
            var cell = transform.Find("PublicScreenPanel/PublicScreen/Cell" + (int)infoType).gameObject;

            if (!cell.transform.parent.gameObject.activeInHierarchy)
            {
                cell.transform.parent.gameObject.SetActive(true);//公屏canvas激活
            }
            var obj = UnityEngine.Object.Instantiate(cell, cell.transform.parent);
            obj.transform.localScale = Vector3.one;
            obj.SetActive(true);
            int infoIndex = (int)infoType;
            // Types 0 to 3 carry one name and colour, types 4 to 10 carry two (A then B), and any
            // other type throws.
            if (infoIndex >= 0 && infoIndex <= 3)
            {
                string name = (string)args[1];
                Color color = (Color)args[2];
                // Names pass through Common.ShortenName before they are displayed.
                obj.transform.Find("NameText").GetComponent<Text>().text = Common.ShortenName(name);
                obj.transform.Find("NameText").GetComponent<Text>().color = color;
            }
            else if (infoIndex >= 4 && infoIndex <= 10)
            {
                string nameA = (string)args[1];
                Color colorA = (Color)args[2];
                string nameB = (string)args[3];
                Color colorB = (Color)args[4];
                obj.transform.Find("NameTextB").GetComponent<Text>().text = Common.ShortenName(nameB);
                obj.transform.Find("NameTextB").GetComponent<Text>().color = colorB;
                // In the two-name layout, name A's text sits inside name B's middle image.
                obj.transform.Find("NameTextB/MiddleImage/NameTextA").GetComponent<Text>().text = Common.ShortenName(nameA);
                obj.transform.Find("NameTextB/MiddleImage/NameTextA").GetComponent<Text>().color = colorA;
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
            // Above 14 children, the new line fades in while the child at index 11 is lifted 60
            // units and faded out. If templates Cell0 to Cell10 fill indexes 0 to 10, index 11 is
            // the oldest clone, so at most three lines stay in the list after it leaves.
            if (cell.transform.parent.childCount > 14)
            {
                float tempTweenTime = 0.3f; //填充文字移动的时间
                obj.GetComponent<CanvasGroup>().alpha = 0;//appear
                obj.GetComponent<CanvasGroup>().DOFade(1, tempTweenTime);
                var topObj = cell.transform.parent.GetChild(11).gameObject;//移除第11个
                StartCoroutine(IScrollPublicScreen(cell.transform.parent.GetComponent<VerticalLayoutGroup>(), tempTweenTime));
                // Reparenting to the grandparent first takes the line out of the layout group, so
                // the group no longer repositions it during the move tween.
                topObj.transform.SetParent(cell.transform.parent.parent);
                topObj.transform.DOMoveY(topObj.transform.position.y + 60, tempTweenTime);
                topObj.GetComponent<CanvasGroup>().DOFade(0, tempTweenTime).OnComplete(() =>
                {
                    if (topObj != null)
                    {
                        Destroy(topObj);
                    }
                });
            }
        }
        /// <summary>
        /// Animates the top padding from 60 to 0 over tweenTime, one step per frame, then sets it
        /// to exactly 0 because the last step can stop above 0. Example: with tweenTime 0.3, the
        /// padding is 30 at time 0.15; the other sides are captured once at the start.
        /// </summary>
        IEnumerator IScrollPublicScreen(VerticalLayoutGroup verticalLayoutGroup, float tweenTime)
        {
            float time = 0;
            RectOffset rect = verticalLayoutGroup.padding;
            // A destroyed layout group compares equal to null in Unity, which ends the loop early.
            while (time <= tweenTime && verticalLayoutGroup != null)
            {
                verticalLayoutGroup.padding = new RectOffset(rect.left, rect.right, (int)Mathf.Lerp(60, 0, (time / tweenTime)), rect.bottom);
                time += Time.deltaTime;
                yield return true;
            }

            if (verticalLayoutGroup != null)
            {
                verticalLayoutGroup.padding = new RectOffset(rect.left, rect.right, 0, rect.bottom);
            }
            yield return true;
        }

        /// <summary>
        /// 机器人是否连接
        /// </summary>
        /// <param name="args"></param>
        void OnRobotIsConnect(params object[] args)
        {
            // Losing the connection ends the custom-skill UI at once instead of waiting for buff
            // 1600 to be removed; unlike the buff path, markers and zoom are not reset here.
            bool isConnect = (bool)args[0];
            this.mIsRobotConnect = isConnect;
            if (!mIsRobotConnect)
            {
                if (IsCustomSkillRuning)
                {
                    IsCustomSkillRuning = false;
                    IsCustomSkillStoping = false;
                    OpenCustomSkillPanel(false);
                }
            }
        }


        #endregion

        #region 属性 & 事件

        void OnOpenRoboticArmControlPanel(params object[] args)
        {
            // true hides the fire panel while the arm control panel is up; false shows it again.
            if ((bool)args[0])
            {
                transform.Find("FirePanel").gameObject.SetActive(false);
                return;
            }
            transform.Find("FirePanel").gameObject.SetActive(true);
        }
        void OnRoboticArmControlMode(params object[] args)
        {
            // Entering arm mode disables the zoom button's click component, and leaving it enables
            // the component again.
            var rMode = (bool)args[0];
            isInRoboticArmControlMode = rMode;
            if (isInRoboticArmControlMode)
            {
                var mBtnZoom = transform.Find("ButtonDigitalZoom").GetComponent<WinButtonClick>();
                if (mBtnZoom != null)
                {
                    mBtnZoom.enabled = false;
                }
            }
            else
            {
                var mBtnZoom = transform.Find("ButtonDigitalZoom").GetComponent<WinButtonClick>();
                if (mBtnZoom != null)
                {
                    mBtnZoom.enabled = true;
                }
            }

        }
        void OnProductTypeChanged(BRIREREL.BRIRERELProductCategory category, BRIREREL.BRIRERELProductType productType)
        {
            // Only PT_XR8 shows the arm control panel; PT_Unknow and PT_X3 hide it, and any other
            // type leaves it unchanged.
            switch (productType)
            {
                case BRIRERELProductType.PT_Unknow:
                case BRIRERELProductType.PT_X3:
                    transform.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(false);
                    break;
                case BRIRERELProductType.PT_XR8:
                    transform.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(true);
                    break;
            }
        }
        /// <summary>
        /// Death and revive from either team or arena events set the state that gates OnAutoAimed,
        /// OnSendCustomSkill and OnSendRandomSkill.
        /// </summary>
        void OnDead(params object[] args)
        {
            mPlayerState = PlayerStateInBattle.EDead;
        }

        void OnRobotRevive(params object[] args)
        {
            mPlayerState = PlayerStateInBattle.ENormal;
        }
        /// <summary>
        /// Set by battle end or by the final rank; once true, the gamepad handlers ignore presses,
        /// and nothing in this class sets it back.
        /// </summary>
        bool isBattleEnd = false;

        void OnBattleEnd(params object[] args)
        {

            // The custom-skill button is hidden through its CanvasGroup and Button, while the
            // other controls are deactivated.
            isBattleEnd = true;
            transform.Find("JoystickPanel").gameObject.SetActive(false);
            transform.Find("FirePanel").gameObject.SetActive(false);
            transform.Find("OverheatPanel").gameObject.SetActive(false);
            transform.Find("ReticlePanel").gameObject.SetActive(false);
            transform.Find("ButtonDigitalZoom").gameObject.SetActive(false);
            transform.Find("ButtonCustomSkill").GetComponent<CanvasGroup>().alpha = 0;
            transform.Find("ButtonCustomSkill").GetComponent<CanvasGroup>().interactable = false;
            transform.Find("ButtonCustomSkill").GetComponent<Button>().enabled = false;
            transform.Find("ButtonRandomSkill").gameObject.SetActive(false);

            transform.Find("MediaPanel").GetComponent<CanvasGroup>().alpha = 0;
            transform.Find("RecordAudioPanel").gameObject.SetActive(false);

            transform.Find("RoboticArmControlPanelRoot/RoboticArmControlPanel").gameObject.SetActive(false);
        }

        /// <summary>
        /// 显示最终排名
        /// </summary>
        /// <param name="args"></param>
        void OnShowFinalRank(params object[] args)
        {
            // Only sets the flag that blocks gamepad input; the panels stay as they are.
            isBattleEnd = true;
        }

        /// <summary>
        /// 打开或关闭製作录像包消息框
        /// </summary>
        /// <param name="args"></param>
        void OnOpenRecordAudioMsgPanel(params object[] args)
        {
            // Dims the public screen to half opacity while the record message panel is open, and
            // restores it when the panel closes.
            bool isOpen = (bool)args[0];
            var group = transform.Find("PublicScreenPanel").GetComponent<CanvasGroup>();
            if (isOpen)
            {
                group.alpha = 0.5f;
            }
            else { group.alpha = 1; }
        }
        #endregion

        #region 数码变焦 & 设置中的选项

        /// <summary>
        /// 是否处于数码变焦状态
        /// </summary>
        bool mIsZoom = false;

        /// <summary>
        /// 处理键盘的数码变焦操作
        /// </summary>
        public void OnCameraDigitalZoom()
        {
            // Toggles between zoom values 400 and 100; the buff-removal path also forces mIsZoom
            // to false when it sends 100, which keeps this toggle in step.
            mIsZoom = !mIsZoom;
            EventMachine.SendEvent(BattleEventID.EventID_UI2RobotCameraDigitalZoom, mIsZoom ? 400 : 100);
        }



        #endregion
        #region 自动瞄准

        // 是否开启自动瞄准
        private bool mIsAutoAimed = false;

        /// <summary>
        /// 处理自动瞄准的操作
        /// </summary>
        public void OnAutoAimed()
        {
            // Ignored unless the player is alive; the button image turns fully opaque when
            // auto-aim is on and half transparent when it is off.
            if (mPlayerState != PlayerStateInBattle.ENormal)
            {
                return;
            }

            mIsAutoAimed = !mIsAutoAimed;
            transform.Find("ButtonAutoAimed").GetComponent<Image>().color = mIsAutoAimed ? new Color(1, 1, 1, 1f) : new Color(1, 1, 1, 0.5f);
            EventMachine.SendEvent(BattleEventID.EventID_UI2RobotAutoAimed, mIsAutoAimed);
        }
        #endregion

        #region 自定义技能
        /// <summary>
        /// 是否正在使用自定义技能
        /// </summary>
        private bool IsCustomSkillRuning = false;
        /// <summary>
        /// 是否正在停止自定义技能的过程中,等待服务器发送协议
        /// </summary>
        private bool IsCustomSkillStoping = false;
        /// <summary>
        /// 使用自定义技能
        /// </summary>
        public void OnSendCustomSkill()
        {
            // Checks run in order: player alive, no start or stop in progress, no active bad buff,
            // then a project exists for skill index "0". IsCustomSkillRuning is not set here; it
            // turns true only when buff 1600 arrives.
            if (mPlayerState != PlayerStateInBattle.ENormal)
            {
                return;
            }
            //标志位保护
            if (IsCustomSkillStoping || IsCustomSkillRuning)
            {
                return;
            }
            //如果当前有不良效果的BUFF
            if (isInBadBuffEffect)
            {
                return;
            }

            //这条技能是否有可用图片
            if (BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.ProjectBySkillIndex("0")!=null)
            {
                // The callback only reports a failure with a toast; on success, the panel opens
                // when the buff event arrives.
                Action<bool> cb = (bool result) =>
                {
                    if (!result)
                    {
                        Toast.MakeMessage(Languages.GetTextByKey("popup_APM_send_failed"), ToastSheme.Error);
                    }
                };
                EventMachine.SendEvent(BattleEventID.EventID_UI2RobotCustomSkill, true, cb);
            }
            else
            {
                // Without a project for index "0", no request is sent.
                Toast.MakeMessage(Languages.GetTextByKey("popup_APM_desc"), ToastSheme.Error);
            }
        }

        /// <summary>
        /// 停止自定义技能
        /// </summary>
        public void OnStopCustomSkill()
        {
            //标志位保护，如果不是在停止过程中，并且当使用过自定义技能，则发送协议
            if (IsCustomSkillStoping == false && IsCustomSkillRuning == true)
            {
                //wait服务器返回它的BUFF状态再改变IsCustomSkillRuning的状态
                Action<bool> cb = (bool result) =>
                {
                    // A failed reply clears the stopping flag and the spinner but leaves the skill
                    // running, so the stop can be tried again.
                    if (result == false)
                    {
                        IsCustomSkillStoping = false;
                        transform.Find("CustomSkillPanel/Loading").DOKill();
                        transform.Find("CustomSkillPanel/Loading").gameObject.SetActive(false);
                        Debug.LogError(Languages.GetTextByKey("popup_APM_stop_failed"));
                    }
                };
                // Marks the stop as in progress; the running flag changes only when the buff
                // removal arrives.
                IsCustomSkillStoping = true;
                transform.Find("CustomSkillPanel/Loading").gameObject.SetActive(true);
                //进行更新loading图的操作
                transform.Find("CustomSkillPanel/Loading").GetComponent<RectTransform>().rotation = Quaternion.identity;
                // The rotation is reset and any earlier spin killed before an endless linear turn
                // of 360° per second starts, so repeated calls do not stack tweens.
                transform.Find("CustomSkillPanel/Loading").DOKill();
                transform.Find("CustomSkillPanel/Loading").DORotate(Vector3.forward * 360, 1, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear);
                EventMachine.SendEvent(BattleEventID.EventID_UI2RobotCustomSkill, false, cb);
            }
        }
        #endregion

        #region 技能切换

        /// <summary>
        /// 技能切换按钮id
        /// </summary>
        int mSkillID;
        public  void OnChangeSkill(int id)
        {
            mSkillID = id;
        }
        #endregion

        #region 红外线技能

        /// <summary>
        /// The infrared skill buttons send index 0 for A and 1 for B.
        /// </summary>
        public void OnSkillAActive()
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2RobotInfraredRay, 0);
        }

        public void OnSkillBActive()
        {
            EventMachine.SendEvent(BattleEventID.EventID_UI2RobotInfraredRay, 1);
        }

        #endregion

        #region 随机技能
        public void OnSendRandomSkill()
        {
            // Dropped unless the player is alive; the icon and cooldown come back through the
            // random-skill UI events.
            if (mPlayerState != PlayerStateInBattle.ENormal)
            {
                return;
            }
           EventMachine.SendEvent(BattleEventID.EventID_SendRandomSkill);
        }
        #endregion 

        #region 手柄控制
        /// <summary>
        /// Gamepad handlers read a pressed flag from args[0], act only on press and only before the
        /// battle ends, and forward to an on-screen button as if it were clicked.
        /// </summary>
        public void OnGamePadMouseRightButton(params object[] args)
        {
            bool isPress = (bool)args[0];
            if (isPress)
            {
                if (isBattleEnd)
                {
                    return;
                }
                WinButtonClick.ButtonInvoke(transform.Find("ButtonDigitalZoom").GetComponent<Button>());
            }
        }
        public void OnGamePadC1(params object[] args)
        {
        }

        public void OnGamePadC2(params object[] args)
        {
            bool isPress = (bool)args[0];
            if (isPress)
            {
                if (isBattleEnd)
                {
                    return;
                }
                // Does nothing until a random skill has been received; CurrentRandomSkillID keeps
                // the last skill received.
                if (CurrentRandomSkillID > 0)
                {
                    WinButtonClick.ButtonInvoke(transform.Find("ButtonRandomSkill/Skill" + CurrentRandomSkillID).GetComponent<Button>());

                }
            }
        }
        public void OnGamePadFn(params object[] args)
        {
            bool isPress = (bool)args[0];
            if (isPress)
            {
                if (isBattleEnd)
                {
                    return;
                }
                // Fn works as a toggle: while the custom skill runs it clicks the panel's Close
                // button, and otherwise it clicks the custom-skill button.
                if (IsCustomSkillRuning)
                {
                    WinButtonClick.ButtonInvoke(transform.Find("CustomSkillPanel/Close").GetComponent<Button>());
                }
                else
                {
                    WinButtonClick.ButtonInvoke(transform.Find("ButtonCustomSkill").GetComponent<Button>());
                }
            }
        }
        #endregion
    }
}
