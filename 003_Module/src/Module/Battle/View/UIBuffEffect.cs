/*
 * Shows buff effect prefabs under this transform in response to robot-buff events, listening on
 * either the single-player or the battle event depending on SingleOrBattle. OnEnable registers the
 * handler and clears old children, and OnDisable unregisters it. An applied buff instantiates
 * "UIs/buffs/buff_<type>_Effect" from Resources and gives the copy that same name. A removed buff
 * looks up the child by that name and destroys it.
 */
using Base.TOOL;
using COMMON;
using UnityEngine;
namespace Module.Battle.View
{
    public class UIBuffEffect : MonoBehaviour
    {
        public bool SingleOrBattle;
        private void OnEnable()
        {
            if (SingleOrBattle)
                EventMachine.Register(SinglePlayer.SPEventID.Event_RobotBuff, OnRobotBuff);
            else
                EventMachine.Register(BattleEventID.EventID_RobotBuff, OnRobotBuff);
            // Removal events sent while disabled were never received, so leftover effects are
            // cleared here; the loop runs from the last child index down to 0.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
        /// <summary>
        /// Registration happens in OnEnable and removal here, so each enable pairs with one
        /// disable.
        /// </summary>
        private void OnDisable()
        {
            if (SingleOrBattle)
                EventMachine.Unregister(SinglePlayer.SPEventID.Event_RobotBuff, OnRobotBuff);
            else
                EventMachine.Unregister(BattleEventID.EventID_RobotBuff, OnRobotBuff);
        }

        private void OnRobotBuff(params object[] args)
        {
            // Expects args in the order buff type, applied flag, player ID; any other order or
            // type makes these casts throw.
            int type = (int)args[0];
            bool isApplied = (bool)args[1];
            var id = (int)args[2];
            // Battle mode keeps only events whose ID matches the local player's ID from
            // BattleData, while single-player mode keeps every event.
            if (!SingleOrBattle && id != CurrentPlayerID) return;
            if (isApplied)
            {//增加效果图片
                GameObject go = Resources.Load<GameObject>("UIs/buffs/buff_" + type + "_Effect");
                if (go != null)
                {
                    GameObject obj = GameObject.Instantiate(go, transform);
                    obj.name = "buff_" + type + "_Effect";
                }
            }
            else
            {//删除效果图片
                // Find returns one matching child, so if the same type was applied twice, one
                // removal destroys only one copy.
                Transform tr = transform.Find("buff_" + type + "_Effect");
                if (tr != null)
                {
                    Destroy(tr.gameObject);
                }
            }
        }

        int CurrentPlayerID
        {
            get
            {
                if (SingleOrBattle)
                    return 0;
                return Common.FindData("BattleData", "LocalPlayerData", "ID").GetValue<int>();
            }
        }
    }
}
