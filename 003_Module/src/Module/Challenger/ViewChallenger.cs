using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using COMMON;
using Base.CONTROL;
using Base.TOOL;
using BRIREREL.Foundations;
using BRIREREL.Features;
using DG.Tweening;

namespace Module.Challenger
{
    public class ViewChallenger : MonoBehaviour
    {
        private IDataNode mIsFullDisplayData;
        private bool IsFullDisplay
        {
            get
            {
                if (mIsFullDisplayData == null)
                {
                    mIsFullDisplayData = SettingManager.GetSettingData(new string[] { "Display", "FPVFullDisplay" });
                }
                return mIsFullDisplayData.GetValue<bool>();
            }
        }

        private bool isConnected;
        private bool isPlaying;

        GameObject InfoPanel;
        GameObject currentGame;

        int isBloodCalcEnable;
        int isArmorEnable;

        void Awake()
        {
            EventMachine.Register(ChallengerEventID.StartGame, OnStartGameButtonClicked);
            EventMachine.Register(ChallengerEventID.EndGame, OnEndGame);
            EventMachine.Register(ChallengerEventID.PlayReadyAnima, OnReadyAnimaPlay);
            EventMachine.Register(ChallengerEventID.ReadyAnimaEnd, OnReadyAnimaEnd);
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
        }

        void OnDestroy()
        {
            EventMachine.Unregister(ChallengerEventID.StartGame, OnStartGameButtonClicked);
            EventMachine.Unregister(ChallengerEventID.EndGame, OnEndGame);
            EventMachine.Unregister(ChallengerEventID.PlayReadyAnima, OnReadyAnimaPlay);
            EventMachine.Unregister(ChallengerEventID.ReadyAnimaEnd, OnReadyAnimaEnd);
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobotIsConnect);
        }

        public void OnChallengerButtonClicked()
        {
            OpenInfoPanel();

            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("type", "single_challenge_view");
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_main_function_usage", param);
        }

        public void OnHideButtonClicked()
        {
            CloseInfoPanel();
            EventMachine.SendEvent(ChallengerEventID.EndChallengerMode);
        }

        public void OnStopGameButtonClicked()
        {
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("battle_play_quit_tittle"), StopGameButton, null, Languages.GetTextByKey("popup_armor_info2_title"), Languages.GetTextByKey("battle_play_quit_yes"), Languages.GetTextByKey("battle_play_quit_no"));
        }

        private void StopGameButton()
        {
            isPlaying = false;

            transform.Find("ReadyAnima").gameObject.SetActive(false);

            if(InfoPanel != null)
            {
                CloseInfoPanel();
            }
            if(currentGame != null)
            {
                Destroy(currentGame);
            }
            transform.Find("ChallengerButtons/ChallengerStopButton").gameObject.SetActive(false);
            transform.Find("ChallengerButtons/ChallengerStartButton").gameObject.SetActive(true);
            EventMachine.SendEvent(ChallengerEventID.EndChallengerMode);

            ConfigurationManager.SetValue(isBloodCalcEnable, new string[]{ "SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value"});
            ConfigurationManager.SetValue(isArmorEnable, new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value"});

            BRIRERELFunctionEnableParamValue enableParam = new BRIRERELFunctionEnableParamValue();
            enableParam.SetFunctionEnable(BRIRERELRmEnableFunctionType.StaticImageRecognition, true);
            ControllerFactory.GetControl(GlobeValue.IsSimulator? ConnectMode.SIMULATOR: ConnectMode.REAL).SendRobomasterSystemFunctionEnable(enableParam);
        }

        public void OnStartGameButtonClicked(params object[] args)
        {
            if (isConnected)
            {
                isPlaying = true;
                CloseInfoPanel();

                string gameName = (string)args[0];
                currentGame = Instantiate(Resources.Load<GameObject>("ChallengerPrefabs/Games/" + gameName), transform.Find("Games"));
                currentGame.SetActive(true);

                isBloodCalcEnable = ConfigurationManager.GetValue<int>(new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value" });
                isArmorEnable = ConfigurationManager.GetValue<int>(new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value" });
                ConfigurationManager.SetValue(0, new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value" });
                ConfigurationManager.SetValue(0, new string[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value" });

                BRIRERELFunctionEnableParamValue enableParam = new BRIRERELFunctionEnableParamValue();
                enableParam.SetFunctionEnable(BRIRERELRmEnableFunctionType.StaticImageRecognition, false);
                ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SIMULATOR : ConnectMode.REAL).SendRobomasterSystemFunctionEnable(enableParam);
            }
            else
            {
                InfoShow.ShowSelectPrompt(Languages.GetTextByKey("single_device_not_connect"), () => {EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_RMConnection);}, null, null, null, Languages.GetTextByKey("setting_connect_desc"));
            }
        }

        public void OnEndGame(params object[] args)
        {
            this.OnStopGameButtonClicked();
        }

        void OpenInfoPanel()
        {
            InfoPanel = Instantiate(Resources.Load<GameObject>("ChallengerPrefabs/InfoPanel"), transform);
            InfoPanel.GetComponent<RectTransform>().sizeDelta = GetComponent<RectTransform>().rect.size;
            InfoPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -Common.GetFPVSize(IsFullDisplay).y);
            InfoPanel.transform.SetAsFirstSibling();
            InfoPanel.SetActive(true);

            InfoPanel.GetComponent<RectTransform>().DOAnchorPosY(0, 0.15f, false).SetEase(Ease.InSine);

            transform.Find("ChallengerButtons/ChallengerStartButton").gameObject.SetActive(false);
            transform.Find("ChallengerButtons/ChallengerHideButton").gameObject.SetActive(true);

            //sendEffect
            UpdateEffectScreen();

            EventMachine.SendEvent(CommonEventID.Event_RobotLockControl, true);
            EventMachine.SendEvent(ChallengerEventID.StartChallengerMode);
        }

        void CloseInfoPanel()
        {
            InfoPanel.GetComponent<RectTransform>().DOAnchorPosY(-Common.GetFPVSize(IsFullDisplay).y, 0.15f, false).SetEase(Ease.OutSine);
            GameObject.Destroy(InfoPanel, 0.5f);

            CloseEffectScreen();

            EventMachine.SendEvent(CommonEventID.Event_RobotLockControl, false);

            transform.Find("ChallengerButtons/ChallengerHideButton").gameObject.SetActive(false);
            if (!isPlaying)
            {
                transform.Find("ChallengerButtons/ChallengerStartButton").gameObject.SetActive(true);
            }
        }
        void UpdateEffectScreen()
        {
            if(InfoPanel == null)
            {
                return;
            }
            if (!InfoPanel.gameObject.activeSelf)
            {
                return;
            }

            if (isConnected)
            {
                U3DSingleton<UI.EffectScreen>.Instance.SetStateWait();
                U3DSingleton<UI.EffectScreen>.Instance.IsEffectLock = true;
                EventMachine.SendEvent(CommonEventID.Event_Effect_FPVFnuzzy, true);
            } 
            else
            {
                U3DSingleton<UI.EffectScreen>.Instance.IsEffectLock = false;
                U3DSingleton<UI.EffectScreen>.Instance.SetStateNormal();
                EventMachine.SendEvent(CommonEventID.Event_Effect_FPVFnuzzy, false);
            }
        }

        void CloseEffectScreen()
        {
            U3DSingleton<UI.EffectScreen>.Instance.IsEffectLock = false;
            U3DSingleton<UI.EffectScreen>.Instance.SetStateNormal();
            EventMachine.SendEvent(CommonEventID.Event_Effect_FPVFnuzzy, false);
        }

        public void OnReadyAnimaPlay(params object[] args)
        {
            transform.Find("ReadyAnima").gameObject.SetActive(true);
        }
        public void OnReadyAnimaEnd(params object[] args)
        {
            transform.Find("ReadyAnima").gameObject.SetActive(false);
            transform.Find("ChallengerButtons/ChallengerStopButton").gameObject.SetActive(true);
        }

        void OnRobotIsConnect(params object[] args)
        {
            isConnected = (bool)args[0];

            if (!isConnected)
            {
                if (isPlaying)
                {
                    OnStopGameButtonClicked();
                }
            }
            UpdateEffectScreen();
        }
    }
}
