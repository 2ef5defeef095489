/*
 * Drives one challenge-game info card. On Start it picks a simulator or real controller and builds
 * the mode string from the GameObject name. It then replaces any DataPool node of that name with a
 * fresh one and reads the initial marker count and launcher type. Button handlers update those two
 * values, and starting the game copies them into the node's MarkerNumber and LauncherType children
 * before sending the StartGame event. A confirmation prompt comes first when a connected robot
 * lacks the water gun. The Shoot or Race guide panel opens on request, and on its own the first
 * time a card's click animation ends.
 */
using Base.CONTROL;
using COMMON;
using LOGIC;
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Challenger
{
    public class GameInfo : MonoBehaviour
    {
        [SerializeField]
        private string mode;//ChallengerShoot ChallengerRace
        Data data;

        int markerNumber;
        int launcherType;

        IControl mController;

        void Start()
        {
            mController = ControllerFactory.GetControl(
                GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Real);
            // Overwrites the serialized value with "Challenger" plus the name after its first
            // eight characters, so an object named "GameInfoShoot" gives "ChallengerShoot"; a name
            // shorter than eight characters makes Substring throw.
            mode = "Challenger" + this.gameObject.name.Substring(8);

            // Deleting any existing node first means each Start begins from an empty node, so
            // values from an earlier session cannot leak into this one.
            if (DataPool.FindChild(new string[] { mode }) != null)
            {
                DataPool.DeleteChild(mode);
            }
            data = DataPool.CreateChildData(mode, mode);
            OnSetMarkerNumber();
            OnSetLauncherType(0);
        }

        public void OnSetMarkerNumber()
        {
            // The ButtonSelect's Select text must parse as an integer or int.Parse throws; if the
            // path is not found, Find returns null and GetComponent fails.
            markerNumber = int.Parse(transform.Find("Viewport/ExpendPanel/Panel/Marker/ButtonSelect").GetComponent<ButtonSelect>().Select);
        }

        public void OnSetLauncherType(int type)
        {
            launcherType = type;
        }

        public void OnClickStart()
        {
            // When a robot is connected but the blaster is missing, the user must confirm before the
            // game starts; with no connection the game starts right away.
            if (mController.IsConnect() && !mController.GetWorkingDeviceIDList().Contains(BRIRERELRobotDeviceType.WaterGun))
            {
                InfoShow.ShowSelectPrompt(Languages.GetTextByKey("common_gun_not_connect_function_warning_popup_content"), () =>
                {
                    StartGame();
                }, () => { }, Languages.GetTextByKey("common_popup_title_tip"),
                    Languages.GetTextByKey("common_module_not_connect_function_warning_popup_cancel"),
                    Languages.GetTextByKey("common_module_not_connect_function_warning_popup_enter"));
            }
            else
            {
                StartGame();
            }
        }

        private void StartGame()
        {
            // Reuses the child if it already exists and always assigns Value afterwards, so a
            // second start overwrites the old count instead of keeping it.
            Data obj = data.FindChild("MarkerNumber");
            if (obj == null)
            {
                obj = data.CreatChildData("MarkerNumber", markerNumber);
            }
            obj.Value = markerNumber;
            Data obj2 = data.FindChild("LauncherType");
            if (obj2 == null)
            {
                obj2 = data.CreatChildData("LauncherType", launcherType);
            }
            obj2.Value = launcherType;
            // The payload names the game scene, for example "ChallengerShoot" + "Game" gives
            // "ChallengerShootGame".
            EventMachine.SendEvent(ChallengerEventID.StartGame, mode + "Game");
        }

        public void OnGameGuideButtonClick()
        {
            if (string.Equals(mode, "ChallengerShoot"))
            {
                // Climbs exactly five parents to reach the root that holds "Panels", so the card
                // must sit at that depth in the hierarchy.
                this.transform.parent.parent.parent.parent.parent.Find("Panels/ShootGameGuidePanelNode/ShootGameGuide").gameObject.SetActive(true);
            }
            else if (string.Equals(mode, "ChallengerRace"))
            {
                this.transform.parent.parent.parent.parent.parent.Find("Panels/RaceGameGuidePanelNode/RaceGameGuide").gameObject.SetActive(true);
            }
            else
            {
                Debug.LogError("UnSupported mode name:" + this.name);
            }
        }

        //被点击后的动画播放完毕,用于判断用户是否第一次点击
        public void OnInfoCardClickedAnimEnd()
        {
            if (string.Equals(mode, "ChallengerShoot"))
            {
                // A counter of 0 means the guide was never shown; counting it right after opening
                // makes every later click skip the guide.
                if (StatisticManager.GetStatisticValue(StatisticType.SingleChallengeShootGuide) == 0)
                {
                    OnGameGuideButtonClick();
                    StatisticManager.Count(StatisticType.SingleChallengeShootGuide);
                }
            }
            else if (string.Equals(mode, "ChallengerRace"))
            {
                if (StatisticManager.GetStatisticValue(StatisticType.SingleChallengeRaceGuide) == 0)
                {
                    OnGameGuideButtonClick();
                    StatisticManager.Count(StatisticType.SingleChallengeRaceGuide);
                }
            }
            else
            {
                Debug.LogError("UnSupported mode name:" + this.name);
            }
        }
    }
}
