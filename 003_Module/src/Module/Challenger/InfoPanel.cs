/*
 * Prepares the data used by the challenge judge. Awake rebuilds the "Challenger" node with a
 * "JudgeRace" child. The start button reads the Race checkpoint count from the card's selector,
 * stores it under CheckPoint for Race, and sends the StartGame event named "Challenger" + mode +
 * "Game".
 */
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Challenger
{
    public class InfoPanel : MonoBehaviour
    {
        Data raceData;
        int raceDataCheckPoint;

        void Awake()
        {
            if (DataPool.FindChild("Challenger") != null)
            {
                DataPool.DeleteChild("Challenger");
            }
            Data obj = DataPool.CreateChildData("Challenger", "Challenger");
            raceData = obj.CreatChildData("JudgeRace", "JudgeRace");
        }

        public void OnClickStartButton(string mode)
        {
            // Must run before the branch below so raceDataCheckPoint holds the current selector
            // value and not the one from an earlier click.
            OnSetJudgeInfo(mode);
            if (mode == "Race")
            {
                raceData.CreatChildData("CheckPoint", raceDataCheckPoint);
            }
            string eventName = "Challenger" + mode + "Game";
            EventMachine.SendEvent(ChallengerEventID.StartGame, eventName);
        }

        public void OnSetJudgeInfo(string mode)
        {
            if (mode == "Race")
            {
                // Only Race reads a value; the Select text must parse as an integer or int.Parse
                // throws.
                raceDataCheckPoint = int.Parse(transform.Find("Scroll View/Viewport/Content/GameInfoRace/Viewport/ExpendPanel/Panel/Marker/ButtonSelect").GetComponent<ButtonSelect>().Select);
            }
        }
    }
}
