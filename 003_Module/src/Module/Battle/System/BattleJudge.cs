/*
 * Runs the server side of a networked battle. When the object starts on the server, it records
 * that fact and calls the subclass's ServerStart; when destroyed, it calls ServerStop only if that
 * flag was set. The JudgeReady coroutine moves clients through a fixed series of phases, and each
 * phase polls the state reported by every BattlePlayer in the scene. Every assignment to State
 * stores the phase and pushes it to clients, and the client RPCs forward the received values to
 * the shared event system. Static helpers load the judge and player prefabs from Resources using a
 * mode string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    [NetworkSettings(channel = 0, sendInterval = 0.033f)]
    public abstract partial class BattleJudge : NetworkBehaviour
    {
        /// <summary>
        /// 是否是服务端在运行
        /// </summary>
        private bool mIsServer = false;
        /// <summary>
        /// 当前判断器的状态
        /// </summary>
        protected state mState = state.Init;
        protected enum state
        {
            /// <summary>
            /// 初始化
            /// </summary>
            Init,
            /// <summary>
            /// 玩家同步
            /// </summary>
            ScynPlayer,
            /// <summary>
            /// 配置同步
            /// </summary>
            ScynConfig,
            /// <summary>
            /// 战斗信息同步
            /// </summary>
            ScynBattleInfo,
            /// <summary>
            /// 准备
            /// </summary>
            Ready,
            /// <summary>
            /// 战斗中
            /// </summary>
            Playing,
            /// <summary>
            /// 游戏结束
            /// </summary>
            GameEnd,
            /// <summary>
            /// 暂停
            /// </summary>
            Pause
        }
        public override void OnStartServer()
        {
            base.OnStartServer();
            // The flag is set before ServerStart so that OnDestroy can later tell a server
            // instance from a client copy.
            mIsServer = true;
            ServerStart();
        }
        /// <summary>
        /// 服务器端调用 游戏开始前调用
        /// </summary>
        public abstract void ServerStart();
        /// <summary>
        /// 服务器端调用 游戏结束后调用
        /// </summary>
        public abstract void ServerStop();
        void OnDestroy()
        {
            Debug.Log("BattleJudge----->OnDestroy");
            base.OnNetworkDestroy();
            // Client instances never ran ServerStart, so they skip ServerStop as well.
            if (mIsServer)
            {
                ServerStop();
            }
        }
        /// <summary>
        /// 创建判断器
        /// </summary>
        public static void CreateJudge(string mode)
        {
            // The path is built from the mode, so mode "Duel" loads
            // "BattleJudge/BattleDuel/BattleJudgeDuel". The spawn then replicates the instance to
            // connected clients.
            GameObject judgeObj = GameObject.Instantiate(Resources.Load<GameObject>("BattleJudge/Battle" + mode + "/BattleJudge" + mode));
            NetworkServer.Spawn(judgeObj);
        }
        /// <summary>
        /// 获得player预设体
        /// </summary>
        public static GameObject GetPlayerPrefab(string mode)
        {
            return Resources.Load<GameObject>("BattleJudge/Battle" + mode + "/BattlePlayer" + mode);
        }
        /// <summary>
        /// 获得所有玩家
        /// </summary>
        protected T[] GetAllPlayers<T>() where T : BattlePlayer
        {
            // Searches the scene for active objects of type T on every call, so results reflect
            // whoever currently exists.
            return GameObject.FindObjectsOfType<T>();
        }
        /// <summary>
        /// 获得具体玩家
        /// </summary>
        protected T GetPlayer<T>(int id) where T : BattlePlayer
        {
            // This is a linear scan that returns the first player whose ID matches, or null if
            // none does.
            T[] players = GetAllPlayers<T>();
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].ID == id)
                {
                    return players[i];
                }
            }
            return null;
        }

        protected state State
        {
            // The property is write-only. Each assignment both stores the phase and sends its int
            // value to clients, so setting mState directly would leave clients out of step.
            set
            {
                mState = value;
                CallRpcChangeJudgeState((int)mState);
            }
        }

        /// <summary>
        /// 进行前的准备工作
        ///  1.等待所有客户端进入
        ///  2.等待所有客户端生成玩家预设体
        ///  3.同步配置表
        ///  4.客户端创建具体机器人
        ///  5.启动服务器
        /// </summary>
        protected IEnumerator JudgeReady()
        {
            bool allReady = false;
            Debug.Log("battleJudge-----> 0.开始同步");
            while (!allReady)
            {
                int valueSum = 0;
                for (int i = 0; i < NetworkServer.connections.Count; i++)
                {
                    if (NetworkServer.connections[i] != null)
                    {
                        valueSum++;
                    }
                }
                // Non-null connections are compared with the number of BattlePlayer objects. The
                // loop has no timeout and rechecks once a second until the counts match.
                allReady = (valueSum == GetAllPlayers<BattlePlayer>().Length);
                yield return new WaitForSeconds(1);
            }
            State = state.Init;
            Debug.Log("battleJudge-----> 1.等待所有玩家被创建");
            int clock = 4;
            allReady = false;
            // With clock at 4, this phase waits at most four one-second checks and then advances
            // whether or not every player is ready. If no players exist, allReady stays false and
            // all four seconds elapse.
            while (clock > 0 && !allReady)
            {
                yield return new WaitForSeconds(1);
                foreach (BattlePlayer player in GetAllPlayers<BattlePlayer>())
                {
                    // A single player that is not ClientReady breaks out and leaves allReady false
                    // for this round.
                    if (player.State != BattlePlayer.state.ClientReady)
                    {
                        allReady = false;
                        break;
                    }
                    else
                    {
                        allReady = true;
                    }
                }
                clock--;
            }
            State = state.ScynPlayer;
            Debug.Log("battleJudge-----> 2.同步配置表");
            //同步配置
            CallRpcSyncConfiguration(COMMON.ConfigurationManager.GetConfigurationTable(COMMON.ConfigurationType.MultiPlayer));
            clock = 4;
            allReady = false;
            while (clock > 0 && !allReady)
            {
                yield return new WaitForSeconds(1);
                foreach (BattlePlayer player in GetAllPlayers<BattlePlayer>())
                {
                    // A player with TeamID -1 counts as ready whatever its state, so only players
                    // with another TeamID must reach ConfigReady.
                    if (player.State != BattlePlayer.state.ConfigReady && player.TeamID != -1)
                    {
                        allReady = false;
                        break;
                    }
                    else
                    {
                        allReady = true;
                    }
                }
                clock--;
            }
            State = state.ScynConfig;
            Debug.Log("battleJudge-----> 3.同步技能表");
            // Builds "count," followed by "ID,2,SkillAID,SkillBID," for each player, always ending
            // with a comma. For example, players 1 (skills 10, 11) and 2 (skills 20, 21) give
            // "2,1,2,10,11,2,2,20,21,".
            string allPlayerSkillInfo = GetAllPlayers<BattlePlayer>().Length.ToString() + ",";
            foreach (BattlePlayer player in GetAllPlayers<BattlePlayer>())
            {
                allPlayerSkillInfo += (player.ID.ToString() + ",");
                allPlayerSkillInfo += ("2" + ",");
                allPlayerSkillInfo += (player.SkillAID + ",");
                allPlayerSkillInfo += (player.SkillBID + ",");
            }
            clock = 4;
            allReady = false;
            while (clock > 0 && !allReady)
            {
                // The battle info is re-sent at the start of every round until all players report
                // BattleInfoReady or four rounds pass.
                CallRpcSyncBattleInfo(allPlayerSkillInfo);
                yield return new WaitForSeconds(1);
                foreach (BattlePlayer player in GetAllPlayers<BattlePlayer>())
                {
                    if (player.State != BattlePlayer.state.BattleInfoReady)
                    {
                        allReady = false;
                        break;
                    }
                    else
                    {
                        allReady = true;
                    }
                }
                clock--;
            }
            State = state.ScynBattleInfo;
            Debug.Log("battleJudge-----> 4.同步结束");
            // After the last sync, the coroutine waits 2 seconds before announcing Ready, then
            // holds 5 more seconds before it finishes.
            yield return new WaitForSeconds(2f);
            State = state.Ready;
            yield return new WaitForSeconds(5f);
        }

        #region RP Functions
        [ClientRpc]
        private void RpcChangeJudgeState(int value)
        {
            // Each RPC wraps its received value in an object array and raises it on the local
            // event system for listeners to handle.
            COMMON.EventMachine.SendEvent(BattleEventID.EventID_JudgeStateChange, new object[] { value });
        }
        [ClientRpc]
        private void RpcSyncConfiguration(string value)
        {
            COMMON.EventMachine.SendEvent(BattleEventID.EventID_RobotSyncConfiguration, new object[] { value });
        }
        [ClientRpc]
        private void RpcSyncBattleInfo(string value)
        {
            COMMON.EventMachine.SendEvent(BattleEventID.EventID_RobotSyncBattleInfo, new object[] { value });
        }
        #endregion
    }
}
