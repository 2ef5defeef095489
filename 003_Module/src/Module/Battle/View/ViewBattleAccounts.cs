/*
 * Base for result panels. Awake deactivates the object when BattleData has no JudgeData. Start
 * calls the subclass's ShowAccounts before sending the event that clears judge data, so results
 * are shown first.
 */
using Base.TOOL;
using COMMON;
using UnityEngine;
using UnityEngine.UI;

namespace Module.Battle.View
{
    abstract public class ViewBattleAccounts : MonoBehaviour
    {

        void Awake()
        {
            var judgeData = Common.FindData("BattleData", "JudgeData");
            gameObject.SetActive(judgeData != null);
        }
       
        void Start()
        {
            //刷新界面
            ShowAccounts();
            //通知裁判逻辑清理 比赛结果 状态机转换
            EventMachine.SendEvent(BattleEventID.EventID_UI2ClearJudgeData);
        }


        //显示结果界面
        public abstract void ShowAccounts();
    }
}
