/*
 * Drives the live team-battle HUD by reacting to events from EventMachine and keeping a few cached
 * transforms and a judge-state counter. Awake subscribes the handlers and OnDestroy removes the
 * same set. Start launches the BattleReady coroutine, which sends the initial play request and
 * sets up the timer and stronghold slots. It then advances the loading bar as mJudgeState, written
 * only by OnJudgeStateChange, climbs through states 2 to 5. The remaining handlers update
 * per-robot info rows, buff icons, scores, stronghold capture progress and the play/pause toggle.
 * These rows and icons are created lazily by cloning inactive templates and are later found again
 * by their generated names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Base.TOOL;
using COMMON;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Battle.View
{
	public class ViewBattleJudgeTeam : MonoBehaviour
	{
        /// <summary>
        /// Subscribing here, before Start, means events can arrive before BattleReady has cached
        /// the stronghold transforms. The sibling RobotInfoNode is hidden while this view exists
        /// and shown again in OnDestroy.
        /// </summary>
        private void Awake()
        {
            EventMachine.Register(BattleEventID.EventID_BattleTimeChange, OnTimeChange);
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);
            EventMachine.Register(BattleEventID.EventID_SycnRobotInfo, OnSycnRobotInfo);
            EventMachine.Register(BattleEventID.EventID_RobotBuff, OnRobotBuff);
            EventMachine.Register(BattleTeamEventID.EventID_JudgeScore, OnScoreUpdate);
            EventMachine.Register(BattleTeamEventID.EventID_HoldStrongholdResult, OnHoldStrongholdResult);
            EventMachine.Register(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);
            EventMachine.Register(BattleTeamEventID.EventID_JudgePlay, OnJudgePlay);

            transform.parent.Find("RobotInfoNode").gameObject.SetActive(false);
        }

        /// <summary>
        /// Must unregister exactly the handlers registered in Awake so that EventMachine holds no
        /// callbacks into a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            EventMachine.Unregister(BattleEventID.EventID_BattleTimeChange, OnTimeChange);
            EventMachine.Unregister(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);
            EventMachine.Unregister(BattleEventID.EventID_SycnRobotInfo, OnSycnRobotInfo);
            EventMachine.Unregister(BattleEventID.EventID_RobotBuff, OnRobotBuff);
            EventMachine.Unregister(BattleTeamEventID.EventID_JudgeScore, OnScoreUpdate);
            EventMachine.Unregister(BattleTeamEventID.EventID_HoldStrongholdResult, OnHoldStrongholdResult);
            EventMachine.Unregister(BattleEventID.EventID_DestroyBattlePlayer, OnDestroyBattlePlayer);
            EventMachine.Unregister(BattleTeamEventID.EventID_JudgePlay, OnJudgePlay);

            transform.parent.Find("RobotInfoNode").gameObject.SetActive(true);
        }

        private void Start()
        {
            StartCoroutine(BattleReady());
        }

        /// <summary>
        /// Expects an int in args[0]; BattleReady treats the value as an increasing stage number
        /// and compares it with 2 to 5.
        /// </summary>
        private void OnJudgeStateChange(params object[] args)
        {
            mJudgeState = (int)args[0];
        }

        /// <summary>
        /// Below 10 seconds only the bare number is shown, with a pulse effect; otherwise the value
        /// is shown as mm:ss at normal scale.
        /// </summary>
        private void OnTimeChange(params object[] args)
        {
            Text l_pTime = transform.Find("JudgeScreen/Time").GetComponent<Text>();

            int l_n32Time = (int)args[0];
            if (l_n32Time < 10)
            {                
                // Each call restarts both tweens from scale 1 and alpha 0, so every tick of the
                // final countdown pulses the digit again.
                l_pTime.GetComponent<RectTransform>().DOScale(Vector3.one * 2f, 0.5f).ChangeStartValue(Vector3.one);
                l_pTime.DOColor(Color.white, 0.5f).ChangeStartValue(new Color(1, 1, 1, 0f));
                l_pTime.text = l_n32Time.ToString();
            }
            else
            {
                // Resetting localScale here undoes any scale left over from an earlier countdown
                // tween; 75 seconds shows as "01:15".
                l_pTime.text =  (l_n32Time / 60).ToString("D2") + ":" + (l_n32Time % 60).ToString("D2");
                l_pTime.GetComponent<RectTransform>().localScale = Vector3.one;
            }           
        }

        /// <summary>
        /// Runs once from Start. Everything before the first yield, including caching the four
        /// stronghold transforms, finishes synchronously within Start.
        /// </summary>
        IEnumerator BattleReady()
        {
            Debug.LogWarning($"--------------> UI 进度显示！");

            // With a bool argument, this call binds to the public OnJudgePlay(bool) overload,
            // which sends the play request event, not to the params handler that only restyles the
            // toggle.
            OnJudgePlay(true);
            int l_n32Duration = ConfigurationManager.GetValue<int>(new string[] {   
                    "MultiPlayerConfigurationData",
                    "JudgeConfiguration",
                    "Time",
                    "value" }) / 1000;

            Text l_pTime =  transform.Find("JudgeScreen/Time").GetComponent<Text>();
            l_pTime.text = (l_n32Duration / 60).ToString("D2") + ":" + (l_n32Duration % 60).ToString("D2");
            l_pTime.GetComponent<RectTransform>().localScale = Vector3.one;

            // The Stronghold value is a bit mask: bit 0 enables A, bit 1 B, bit 2 C and bit 3 D,
            // so a value of 5 enables A and C only.
            int l_n32Flags = Common.FindData(new string[] {  
                    "BattleData",
                    "LocalJudgeData",
                    "Stronghold"    }).GetValue<int>();

            int l_n32BFlag = l_n32Flags & 0x0002;
            int l_n32CFlag = l_n32Flags & 0x0004;
            int l_n32DFlag = l_n32Flags & 0x0008;
            int l_n32AFlag = l_n32Flags & 0x0001;

            mStrongholdA = transform.Find("StrongholdScreen/Content/StrongholdA");
            mStrongholdB = transform.Find("StrongholdScreen/Content/StrongholdB");
            mStrongholdC = transform.Find("StrongholdScreen/Content/StrongholdC");
            mStrongholdD = transform.Find("StrongholdScreen/Content/StrongholdD");
            // A disabled stronghold keeps its root object but hides its progress, label and
            // default image.
            if (l_n32AFlag == 0)
            {
                mStrongholdA.Find("Progress").gameObject.SetActive(false);
                mStrongholdA.Find("Text").gameObject.SetActive(false);
                mStrongholdA.Find("defaultPanel/Image").gameObject.SetActive(false);
            }
                
            if (l_n32BFlag == 0)
            {
                mStrongholdB.Find("Progress").gameObject.SetActive(false);
                mStrongholdB.Find("Text").gameObject.SetActive(false);
                mStrongholdB.Find("defaultPanel/Image").gameObject.SetActive(false);

            }
    
            if (l_n32CFlag == 0)
            {
                mStrongholdC.Find("Progress").gameObject.SetActive(false);
                mStrongholdC.Find("Text").gameObject.SetActive(false);
                mStrongholdC.Find("defaultPanel/Image").gameObject.SetActive(false);
            }
                
            if (l_n32DFlag == 0)
            {
                mStrongholdD.Find("Progress").gameObject.SetActive(false);
                mStrongholdD.Find("Text").gameObject.SetActive(false);
                mStrongholdD.Find("defaultPanel/Image").gameObject.SetActive(false);
            }
               

            // Polls the judge state and moves the loading bar to 0.5, 0.75 and then 1 as the state
            // reaches 2, 3 and 4.
            Loading.SetValue(0.5f);
            while (mJudgeState < 2)
            {
                yield return new WaitForSeconds(1);
            }

            Loading.SetValue(0.75f);
            while (mJudgeState < 3)
            {
                yield return new WaitForSeconds(1);
            }

            Loading.SetValue(1f);
            // This wait checks every frame rather than every second, so the Start animation begins
            // on the first frame the state reaches 4.
            while (mJudgeState < 4)
            {
                yield return null;
            }

            transform.Find("Start").GetComponent<Animator>().Play("Start");
            
            // After the state reaches 5 the coroutine ends; nothing else happens after this loop.
            while (mJudgeState < 5)
            {
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// Expects seven arguments in a fixed order: ID, team ID, HP, max HP, name, avatar and
        /// code. Robots with team ID -1 are ignored.
        /// </summary>
        void OnSycnRobotInfo(params object[] args)
        {
            int l_n32ID = (int)args[0];
            int l_n32TeamID = (int)args[1];
            float l_f323DHP = (float)args[2];
            float l_f32Max3DHP = (float)args[3];
            string l_szName = (string)args[4];
            int l_n32Avatar = (int)args[5];
            int l_n32Code = (int)args[6];

            if (l_n32TeamID == -1)
                return;
            
            // Team 0 goes to the blue panel and any other team to the red panel, the same split
            // used by the buff and score handlers.
            string l_szBaseName = l_n32TeamID == 0 ? "bluePanel" : "redPanel";          

            Transform l_pInfoTf = transform.Find($"PlayerInfoScreen/{l_szBaseName}/contest/PlayerInfo_{l_n32ID}");

            // The first sync for an ID clones the template and names it PlayerInfo_<ID>; later
            // syncs find that clone by name and only update it.
            if (l_pInfoTf == null)
            {
                GameObject l_pDefault = transform.Find("PlayerInfoScreen/"+l_szBaseName+"/contest/PlayerInfo").gameObject;
                l_pInfoTf = GameObject.Instantiate(l_pDefault, l_pDefault.transform.parent).transform;

                l_pInfoTf.name = $"PlayerInfo_{l_n32ID}";
                l_pInfoTf.gameObject.SetActive(true);
            }      

            // maxValue is set before value so the slider does not clamp the new HP against an
            // outdated maximum.
            l_pInfoTf.Find("HPLine").GetComponent<Slider>().maxValue = l_f32Max3DHP;
            l_pInfoTf.Find("HPLine").GetComponent<Slider>().value = l_f323DHP;
            l_pInfoTf.Find("Info/PlayerName").GetComponent<Text>().text = l_szName;
            l_pInfoTf.Find("Info/Num").GetComponent<Text>().text = l_n32Code.ToString();

            // An avatar of -1 leaves whatever head sprite the row already has.
            if (l_n32Avatar != -1)
            {                
                Sprite icon = Resources.Load<Sprite>($"UIs/head{l_n32Avatar}");
                l_pInfoTf.Find("Info/head/Image").GetComponent<Image>().sprite = icon;
            }
               
            // Orders rows within the panel by the robot's code.
            l_pInfoTf.SetSiblingIndex(l_n32Code);
        }


        /// <summary>
        /// args[0] is the buff number used both in the sprite path and in the clone name
        /// buff&lt;number&gt;; args[1] chooses between adding and removing. Rows that were never
        /// created by a sync are ignored.
        /// </summary>
        private void OnRobotBuff(params object[] args)
        { 
            int l_n32Enable = (int)args[0];
            bool l_n32Show = (bool)args[1];
            int l_n32ID = (int)args[2];
            int l_n32TeamID = (int)args[3];
            int l_n32Num = (int)args[4];

            string l_szBaseName = l_n32TeamID == 0 ? "bluePanel/contest/PlayerInfo_" : "redPanel/contest/PlayerInfo_";

            Transform l_pInfoTf = transform.Find($"PlayerInfoScreen/{l_szBaseName}{l_n32ID}");

            if (l_pInfoTf == null)
                return;

            // A buff icon is added only when both the template and the sprite exist; otherwise
            // nothing changes.
            if (l_n32Show)
            {
                Transform l_pBuffDefault = l_pInfoTf.Find("Info/buffinfo/buff");
                if (l_pBuffDefault != null)
                {
                    Sprite l_pSprite = Resources.Load<Sprite>($"UIs/buffs/buff_{l_n32Enable}_icon");
                    if (l_pSprite != null)
                    {
                        GameObject l_pBuff = GameObject.Instantiate(l_pBuffDefault.gameObject, l_pBuffDefault.transform.parent);

                        l_pBuff.transform.Find("image").GetComponent<Image>().sprite = l_pSprite;

                        l_pBuff.name = $"buff{l_n32Enable}";

                        l_pBuff.SetActive(true);
                    }
                }
            }
            else
            {
                // Removal finds the icon through the buff<number> name given when it was added.
                Transform l_pBuff = l_pInfoTf.Find($"Info/buffinfo/buff{l_n32Enable}");
                if (l_pBuff != null)
                    UnityEngine.Object.Destroy(l_pBuff.gameObject);
            }

        }

        /// <summary>
        /// Updates the score text only on a row that OnSycnRobotInfo has already created.
        /// </summary>
        private void OnScoreUpdate(params object[] args)
        {
            int l_n32ID = (int)args[0];
            int l_n32TeamID = (int)args[1];
            int l_n32Score = (int)args[2];

            string l_szBaseName = l_n32TeamID == 0 ? "bluePanel/contest/PlayerInfo_" : "redPanel/contest/PlayerInfo_";

            Transform l_pInfoTf = transform.Find($"PlayerInfoScreen/{l_szBaseName}{l_n32ID}");

            if (l_pInfoTf != null)
            {
                l_pInfoTf.Find("Info/PlayerScore").GetComponent<Text>().text = l_n32Score.ToString();
            }
        }

        /// <summary>
        /// Updates one stronghold's capture display and the marker for the robot holding it. The
        /// positional arguments are fixed, and args[6] is not read.
        /// </summary>
        private void OnHoldStrongholdResult(params object[] args)
        {
            int l_n32RobotID = (int)args[0];
            int teamIndex = (int)args[1];
            string name = (string)args[2];
            int l_n32MarkID = (int)args[3];
            float progress = (float)args[4];
            int gain = (int)args[5];
            int occupyTeamID = (int)args[7];
            int l_n32MarkTeamID = (int)args[8];

            // Cleared first so that one event never reuses the stronghold chosen by an earlier
            // event.
            mCurrStronghold = null;
            switch ((EMarkerId)l_n32MarkID)
            {
                case EMarkerId.EMarkerId_A:
                    mCurrStronghold = mStrongholdA;
                    break;

                case EMarkerId.EMarkerId_B:
                    mCurrStronghold = mStrongholdB;
                    break;

                case EMarkerId.EMarkerId_C:
                    mCurrStronghold = mStrongholdC;
                    break;

                case EMarkerId.EMarkerId_D:
                    mCurrStronghold = mStrongholdD;
                    break;
            }

            // The sign of progress picks the colour and its magnitude fills the bar, so -0.4 uses
            // colour 9 with a 40% fill and 0.4 uses colour 8 with the same fill.
            Color imageColor = progress > 0 ? GlobeValue.CommonRobotColors[8] : GlobeValue.CommonRobotColors[9];
            mCurrStronghold.Find("Progress/Image").GetComponent<Image>().color = imageColor;
            mCurrStronghold.Find("Progress/Image").GetComponent<Image>().fillAmount = Mathf.Abs(progress);

            // Shows the panel of the occupying team, or neither panel for ENone; any other value
            // leaves both panels as they were.
            switch((ETeamType)occupyTeamID)
            {
                case ETeamType.EBlue:
                {
                    mCurrStronghold.Find("bluePanel").gameObject.SetActive(true);
                    mCurrStronghold.Find("redPanel").gameObject.SetActive(false);
                    break;
                }

                case ETeamType.ERed:
                {
                    mCurrStronghold.Find("bluePanel").gameObject.SetActive(false);
                    mCurrStronghold.Find("redPanel").gameObject.SetActive(true);
                    break;
                }

                case ETeamType.ENone:
                {
                    mCurrStronghold.Find("bluePanel").gameObject.SetActive(false);
                    mCurrStronghold.Find("redPanel").gameObject.SetActive(false);
                    break;
                }
            }
    
            // The robot's marker goes under players_blue for team index 0 and players_red
            // otherwise. It is cloned once per robot ID, labelled with args[8], and found again by
            // the name player<ID>.
            Transform l_pPlayerDefault = mCurrStronghold.Find(teamIndex == 0 ? "players_blue/player" : "players_red/player");
            Transform strongholdPlayer = mCurrStronghold.Find(teamIndex == 0 ? $"players_blue/player{l_n32RobotID}" : $"players_red/player{l_n32RobotID}");

            if(strongholdPlayer == null)
            {
                strongholdPlayer = GameObject.Instantiate(l_pPlayerDefault, l_pPlayerDefault.parent);
                strongholdPlayer.name = $"player{l_n32RobotID}";
                strongholdPlayer.Find("Text").GetComponent<Text>().text = l_n32MarkTeamID.ToString();
                strongholdPlayer.gameObject.SetActive(true);
            }  

            // Every event resets the marker's Clock to 0.25, including for markers created
            // earlier.
            strongholdPlayer.GetComponent<UIStrongholdPlayer>().Clock = 0.25f;
        }

        /// <summary>
        /// Both panels are searched because only the ID is given.
        /// </summary>
        private void OnDestroyBattlePlayer(params object[] args)
        {
            int l_n32ID = (int)args[0];

            Transform l_pTransform = transform.Find("PlayerInfoScreen/bluePanel/contest");

            for (int i = 0; i < l_pTransform.childCount; i++)
            {
                if (l_pTransform.GetChild(i).name == $"PlayerInfo_{l_n32ID}")
                {
                    // The row is deactivated, not destroyed, so it keeps its name; a later sync
                    // for the same ID updates it but does not reactivate it.
                    l_pTransform.GetChild(i).gameObject.SetActive(false);
                }                        
            }

            l_pTransform = transform.Find("PlayerInfoScreen/redPanel/contest");

            for (int i = 0; i < l_pTransform.childCount; i++)
            {
                if (l_pTransform.GetChild(i).name == $"PlayerInfo_{l_n32ID}")
                {
                    l_pTransform.GetChild(i).gameObject.SetActive(false);
                }
            }     
        }


        /// <summary>
        /// When play is true, the toggle shows the "battle_play_contioue" text with a transparent
        /// background; when false it shows the pause text with an opaque background.
        /// </summary>
        void OnJudgePlay(params object[] args)
        {
            bool play = (bool)args[0];

            transform.Find("JudgeScreen/TogglePlay/Label").GetComponent<Text>().text = play ? Languages.GetTextByKey("battle_play_contioue") : Languages.GetTextByKey("battle_play_pause");
            transform.Find("JudgeScreen/TogglePlay/Background").GetComponent<Image>().color = play ? new Color(1,1,1,0) : new Color(1, 1, 1, 1);
        }

        /// <summary>
        /// Asks for confirmation first; only the callback passed after null sends ReturnToRoom.
        /// </summary>
        public void OnEnterLobby()
        {
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("battle_play_quit_desc"), null, () =>
            {
                EventMachine.SendEvent(BattleEventID.EventID_ReturnToRoom);
            }, Languages.GetTextByKey("battle_play_quit_tittle"), Languages.GetTextByKey("battle_play_quit_no"), Languages.GetTextByKey("battle_play_quit_yes"));
        }

        /// <summary>
        /// Only sends the request; the toggle's look changes when the EventID_JudgePlay event comes
        /// back to the params handler.
        /// </summary>
        public void OnJudgePlay(bool play)
        {
            EventMachine.SendEvent(BattleTeamEventID.EventID_UI2JudgePlay, play);
        }

        /// <summary>
        /// Starts at 0 and is written only by OnJudgeStateChange; BattleReady polls it.
        /// </summary>
        private int mJudgeState;
        /// <summary>
        /// Assigned in BattleReady during Start and read by OnHoldStrongholdResult to map marker
        /// IDs to their display slots.
        /// </summary>
        private Transform mStrongholdA;
        private Transform mStrongholdB;
        private Transform mStrongholdC;
        private Transform mStrongholdD;

        /// <summary>
        /// Holds the stronghold chosen by the current OnHoldStrongholdResult call.
        /// </summary>
        private Transform mCurrStronghold;
    }
}
