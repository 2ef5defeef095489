/*
 * Implements a networked team-lobby player whose match settings (gun type, minutes, max HP,
 * revive, stronghold, speed level) live in SyncVars. A settings change starts as a UI event on the
 * local player, goes out as a ClientRpc, and each receiving copy stores the value and re-runs
 * UpdateJudgeInfo. That method writes the values to DataPool and ConfigurationManager and raises a
 * UI event. Seating runs as a chain: a server Command picks the team and slot on start. A
 * seat-change request then passes from a Command, to a host check, to a result event that only the
 * matching player applies. Leaving the room sets a SyncVar whose hook announces the exit.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using LOGIC;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System

{
	/// <summary>
	/// One instance exists per connected player on every peer; mIsLocal and mIsHost decide which
	/// branches of each method run on a given copy.
	/// </summary>
	public class BattleLobbyPlayerTeam : AutoLobbyPlayer
	{
        //游戏模式
        
        [SyncVar]
        int mWaterGunType = 1;
        /// <summary>
        /// Minutes; UpdateJudgeInfo converts it to milliseconds, so the default 3 becomes 180000.
        /// </summary>
        [SyncVar]
        int mGameTime = 3;
        /// <summary>
        /// Written both as the judge's Armor and as the configured MaxHP.
        /// </summary>
        [SyncVar]
        int mMaxHp = 1200;
        /// <summary>
        /// Stored as an int so it can travel as a packed uint; 1 means true, and any other value
        /// means false.
        /// </summary>
        [SyncVar]
        int mReviveEnable = 1;
        /// <summary>
        /// Only reaches the judge data and the UI event, never ConfigurationManager.
        /// </summary>
        [SyncVar]
        int mStronghold = 3;
        /// <summary>
        /// Inverted before use: the configured MaxSpeed is 3 minus this, so level 1 gives 2.
        /// </summary>
        [SyncVar]
        int mSpeedLevel = 1;

        /// <summary>
        /// Each team holds MAXPLAYER/2 = 3 players in slots 1 to 3.
        /// </summary>
        static int MAXPLAYER = 6;
        /// <summary>
        /// Makes UpdatePlayerInfo register the change-index result handler only once per instance;
        /// destroy, not stop, removes it.
        /// </summary>
        bool isRegisterEvent = false;

        //退出房间
        [SyncVar(hook = "SetExitRoom")]
        bool mExitRoom = false;

        public override void start()
        {
            // The server starts every player; only the player's own copy answers its Player's UI.
            if (mIsLocal)
            {
                // These handlers react to this player's own UI, so only the local copy subscribes;
                // other copies would otherwise send duplicate Rpcs and Commands.
                EventMachine.Register(BattleTeamEventID.EventID_UI2ChangeGunTyp, OnChangeGuntype);
                EventMachine.Register(BattleTeamEventID.EventID_UI2ChangeGameTime, OnChangeGameTime);
                EventMachine.Register(BattleTeamEventID.EventID_UI2ChangeMaxHp, OnChangeMaxHP);
                EventMachine.Register(BattleTeamEventID.EventID_UI2ChangeReviveEnable, OnChangeReviveEnable);
                EventMachine.Register(BattleTeamEventID.EventID_UI2ChangeSpeed, OnChangeSpeed);
                EventMachine.Register(BattleTeamEventID.EventID_UI2ChangeStronghold, OnChangeStronghold);
                EventMachine.Register(BattleEventID.EventID_UI2EnterLobby, OnBackToLobby);
                EventMachine.Register(BattleTeamEventID.EventID_UI2RoomRequestChangeIndex, OnRequestChangeIndex);
            }
            // Every copy subscribes, but the handler returns at once unless the copy is the host.
            EventMachine.Register(BattleTeamEventID.EventID_RequestHostJudgeChangeIndex, OnRequesJudgeChangeIndex);
            // Asks the server for a team and slot; when no command writer is available the Call
            // method runs the Command directly in this process.
            CallCmdServerCalcTeamID();

            // Resets fixed robot and skill settings on every start, before any settings Rpc
            // arrives.
            ConfigueRobot();
        }

        /// <summary>
        /// Removes all nine start subscriptions, including the eight that only the local copy
        /// added.
        /// </summary>
        public override void stop()
        {
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2ChangeGunTyp, OnChangeGuntype);
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2ChangeGameTime, OnChangeGameTime);
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2ChangeMaxHp, OnChangeMaxHP);
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2ChangeSpeed, OnChangeSpeed);
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2ChangeReviveEnable, OnChangeReviveEnable);
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2ChangeStronghold, OnChangeStronghold);
            EventMachine.Unregister(BattleEventID.EventID_UI2EnterLobby, OnBackToLobby);
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2RoomRequestChangeIndex, OnRequestChangeIndex);
            EventMachine.Unregister(BattleTeamEventID.EventID_RequestHostJudgeChangeIndex, OnRequesJudgeChangeIndex);
        }

        public override void destroy()
        {            
            // Pairs with the lazy registration in UpdatePlayerInfo guarded by isRegisterEvent.
            EventMachine.Unregister(BattleTeamEventID.EventID_RoomRequestChangeIndexResult, OnRequesJudgeChangeIndexResult);
        }

        private void ConfigueRobot()
        {
            // The three judge switches are set to 0.
            ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value");
            ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value");
            ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "StickEnable", "value");
            // Skill cooldowns: 100 for the four named skills and 0 for CustomSkill.
            ConfigurationManager.SetValue(100, "MultiPlayerConfigurationData", "SkillConfiguration", "Vertigo", "cd");
            ConfigurationManager.SetValue(100, "MultiPlayerConfigurationData", "SkillConfiguration", "Blindness", "cd");
            ConfigurationManager.SetValue(100, "MultiPlayerConfigurationData", "SkillConfiguration", "Invincible", "cd");
            ConfigurationManager.SetValue(100, "MultiPlayerConfigurationData", "SkillConfiguration", "SpeedUp", "cd");
            ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "SkillConfiguration", "CustomSkill", "cd");


            // Buff cooldowns, written under a separate section from the skill cooldowns above.
            ConfigurationManager.SetValue(1500, "MultiPlayerConfigurationData", "buffConfiguration", "Vertigo", "cd");
            ConfigurationManager.SetValue(1500, "MultiPlayerConfigurationData", "buffConfiguration", "Blindness", "cd");
            ConfigurationManager.SetValue(2000, "MultiPlayerConfigurationData", "buffConfiguration", "Invincible", "cd");
            ConfigurationManager.SetValue(2000, "MultiPlayerConfigurationData", "buffConfiguration", "SpeedUp", "cd");
        }

        public override void OnClientExitLobby()
		{
			base.OnClientExitLobby();
		}

        public override void UpdatePlayerInfo()
        {
            // The handler is added here, not in start, so an instance only joins seat-change
            // results once its player info has been pushed.
            if (!isRegisterEvent)
            {
                isRegisterEvent = true;
                EventMachine.Register(BattleTeamEventID.EventID_RoomRequestChangeIndexResult, OnRequesJudgeChangeIndexResult);
            }                

            if (mIsLocal)
            {
                // Mirrors the local player's network fields into the shared data tree that other
                // code reads.
                Data t = DataPool.FindChild("BattleData", "LocalPlayerData");
                if (t == null)
                {
                    // On first use the node is created with placeholder children; this assumes a
                    // BattleData node already exists.
                    t = DataPool.FindChild("BattleData").CreatChildData("LocalPlayerData", "localplayer");
                    t.CreatChildData("Name", "none");
                    t.CreatChildData("TeamID", -1);
                    t.CreatChildData("ID", -1);
                    t.CreatChildData("IsHost", false);
                    t.CreatChildData("TeamCount", 2);
                    t.CreatChildData("TeamNum", 0);
                    t.CreatChildData("AvatarID", 0);
                }

                t.FindChild("Name").Value = mName;
                t.FindChild("TeamID").Value = mTeamID;
                t.FindChild("IsHost").Value = mIsHost;
                t.FindChild("ID").Value = mID;
                t.FindChild("TeamCount").Value = mTeamCount;
                t.FindChild("TeamNum").Value = mTeamNum;
                t.FindChild("AvatarID").Value = mAvatarID;
                // Team 0 lights the robot with colour entry 4 and any other team with entry 0; the
                // simulator flag picks the virtual controller over the serial one.
                ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.VIRTUAL : ConnectMode.SERIAL).SendRobotColor(mTeamID == 0 ? GlobeValue.CommonRobotColors[4] : GlobeValue.CommonRobotColors[0]);
            }
                
            // Raised for every copy, so the lobby UI hears about remote players as well as the
            // local one.
            EventMachine.SendEvent(BattleEventID.EventID_UpdateLobbyPlayer, netId.Value, mName, mIsHost, mIsReady, mTeamID, mAvatarID, isLocalPlayer);

            // Checks mIsHost, not locality, so every peer's copy of the host player refreshes the
            // judge settings.
            if (mIsHost)
                UpdateJudgeInfo();

            EventMachine.SendEvent(BattleTeamEventID.EventID_UpdateLobbyPlayerInfo, netId.Value, mName, mIsHost, mIsReady, mTeamID, mAvatarID, isLocalPlayer, TeamNum);
            // A host seated in team -1 takes an extra seat, so the limit becomes 7 instead of 6.
            if (mIsHost && mIsLocal)
                EventMachine.SendEvent(BattleEventID.EventID_ChangeMaxPlayer, mTeamID == -1 ? MAXPLAYER + 1 : MAXPLAYER);
        }

        public override bool CanReady(ref string info)
        {
            // No condition is checked, and info is left untouched.
            return true;
        }

        private void UpdateJudgeInfo()
        {
            if (mIsHost)
            {
                // Only the host's copy owns the judge node; other copies skip it but still update
                // ConfigurationManager below.
                Data t = DataPool.FindChild("BattleData", "LocalJudgeData");
                if (t == null)
                {
                    t = DataPool.FindChild("BattleData").CreatChildData("LocalJudgeData", "localplayer");
                    // The mode is always written as "conquer", both on creation and on every
                    // refresh.
                    t.CreatChildData("Mode", "conquer");
                    t.CreatChildData("ReviveEnable", mReviveEnable == 1 ? true : false);
                    t.CreatChildData("Stronghold", mStronghold);
                    t.CreatChildData("WaterGunType", mWaterGunType);
                    t.CreatChildData("SpeedLevel", mSpeedLevel);
                    t.CreatChildData("Time", mGameTime);
                    t.CreatChildData("Armor", mMaxHp);
                }
                t.FindChild("Mode").Value = "conquer";
                t.FindChild("ReviveEnable").Value = mReviveEnable == 1 ? true : false;
                t.FindChild("Stronghold").Value = mStronghold;
                t.FindChild("WaterGunType").Value = mWaterGunType;
                t.FindChild("SpeedLevel").Value = mSpeedLevel;
                t.FindChild("Time").Value = mGameTime;
                t.FindChild("Armor").Value = mMaxHp;
            }

            ConfigurationManager.SetValue(mWaterGunType, "MultiPlayerConfigurationData", "JudgeConfiguration", "Gun", "value");
            // For example, 5 minutes becomes 5*60*1000 = 300000.
            ConfigurationManager.SetValue(mGameTime*60*1000, "MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value");
            ConfigurationManager.SetValue(mMaxHp, "MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value");
            // For example, level 1 gives 2 and level 3 gives 0.
            int mSpeed = 3 - mSpeedLevel;
            ConfigurationManager.SetValue(mSpeed, "MultiPlayerConfigurationData", "JudgeConfiguration", "MaxSpeed", "value");

            // Arguments go out in this order: gun, time, HP, speed level, revive, stronghold.
            EventMachine.SendEvent(BattleTeamEventID.EventID_UpdateLobbyJudgeInfo, isLocalPlayer, mWaterGunType, mGameTime, mMaxHp, mSpeedLevel, mReviveEnable, mStronghold);
        }

        /// <summary>
        /// Each handler casts args[0] straight to int, so a missing or non-int argument throws. The
        /// Rpcs are sent from the handler, which assumes the UI events are raised on the server side.
        /// </summary>
        void OnChangeGuntype(params object[] args)
        {
            int gun = (int)args[0];
            CallRpcWaterGunType(gun);
        }

        void OnChangeGameTime(params object[] args)
        {
            int time = (int)args[0];
            CallRpcGameTime(time);
        }

        void OnChangeMaxHP(params object[] args)
        {
            int hp = (int)args[0];
            CallRpcMaxHp(hp);
        }

        void OnChangeSpeed(params object[] args)
        {
            int speed = (int)args[0];
            CallRpcSpeed(speed);
        }

        void OnChangeReviveEnable(params object[] args)
        {
            int enable = (int)args[0];
            CallRpcReviveEnable(enable);
        }

        void OnChangeStronghold(params object[] args)
        {
            int enable = (int)args[0];
            // Logs each stronghold change before broadcasting it.
            Debug.LogWarning("OnChangeStronghold:" + enable);
            CallRpcStronghold(enable);
        }

        void OnRequestChangeIndex(params object[] args)
        {
            // args[0] is the wanted team and args[1] the slot within it.
            int team = (int)args[0],num = (int)args[1];
            // The server validates team capacity in CmdOnRequestChangeIndex; this only forwards
            // the request.
            CallCmdOnRequestChangeIndex(team, num);
        }

        void OnRequesJudgeChangeIndex(params object[] args)
        {
            // Only the host judges seat changes, so on other copies the event is ignored.
            if (!IsHost)
                return;
            string playerid = (string)args[0];
            int team = (int)args[1],num = (int)args[2];
            Debug.Log("OnRequesJudgeChangeIndex------------->" + playerid + " " + team);
            // Searches this object and its children only, unlike the scene-wide searches
            // elsewhere.
            BattleLobbyPlayerTeam[] tts = GetComponentsInChildren<BattleLobbyPlayerTeam>();
            int len = 0;
            for (int i = 0; i < tts.Length; i++)
                len += tts[i].TeamID == 0 ? 1 : 0;

            // The request is dropped once the count of team 0 members reaches MAXPLAYER/2 (3),
            // whatever team was asked for.
            if (len >= MAXPLAYER/2)
                return;

            // Every instance registered in UpdatePlayerInfo receives this; each one checks whether
            // the result is its own.
            EventMachine.SendEvent(BattleTeamEventID.EventID_RoomRequestChangeIndexResult, playerid, team, num);
        }

        //判断是否可以更换位置
        void OnRequesJudgeChangeIndexResult(params object[] args)
        {
            string playerid = (string)args[0];
            int team = (int)args[1],num = (int)args[2];
            // Drops the change if any player, the requester included, already holds that team and
            // slot.
            BattleLobbyPlayerTeam[] tts = UnityEngine.Object.FindObjectsOfType<BattleLobbyPlayerTeam>();
            for(int i = 0;i < tts.Length;i ++)
            {
                if(tts[i].TeamID == team && tts[i].TeamNum == num)
                {
                    return;
                }
            }
            // Only the requesting player's instance applies the result; it matches the netId
            // string built in CmdOnRequestChangeIndex.
            if (netId.ToString() == playerid)
            {
                mTeamID = team;
                mTeamNum = num;
            }
        }

        void OnBackToLobby(params object[] args)
        {
            Debug.Log("退出房间:" + netId.Value + "isServer:" + isServer + " isclient:" + isClient + " isloccalplayer:" + (isLocalPlayer));
            // Setting the SyncVar is what leads to SetExitRoom, its hook.
            mExitRoom = true;
        }

        void SetExitRoom(bool value)
        {
            // The hook ignores the new value and always reports this player's netId as leaving.
            EventMachine.SendEvent(BattleTeamEventID.EventID_PlayerExitRoom, netId.Value.ToString());
        }

        [Command]
        private void CmdOnRequestChangeIndex(int team,int num)
        {
            // Counts players in each team, excluding the requester so that their current seat is
            // not counted against them.
            BattleLobbyPlayerTeam[] tts = UnityEngine.Object.FindObjectsOfType<BattleLobbyPlayerTeam>();
            int t0 = 0, t1 = 0,t2 = 0;
            for(int i = 0;i < tts.Length;i ++)
            {
                if (netId != tts[i].netId)
                {
                    if (tts[i].TeamID == 0)
                        t0++;
                    if (tts[i].TeamID == 1)
                        t1++;
                    if (tts[i].TeamID == -1)
                        t2++;
                }
            }
            // Team -1 holds one player; teams 0 and 1 hold MAXPLAYER/2 each. For example, with two
            // others in team 1, t1 = 2 < 3, so the request is forwarded.
            if (team == -1 && t2 >= 1)
                return;
            if (team == 0 && t0 >= MAXPLAYER/2)
                return;
            if (team == 1 && t1 >= MAXPLAYER / 2)
                return;
            //request
            EventMachine.SendEvent(BattleTeamEventID.EventID_RequestHostJudgeChangeIndex, netId.ToString(), team,num);
        }

        [Command]
        private void CmdSynExitRoom()
        {
            mExitRoom = true;
        }

        [Command]
        private void CmdServerCalcTeamID()
        {
            BattleLobbyPlayerTeam[] tts = UnityEngine.Object.FindObjectsOfType<BattleLobbyPlayerTeam>();
            int t0 = 0 ,t1 = 0,t2 = 0;
            for (int i = 0; i < tts.Length; i++)
            {
                if (netId != tts[i].netId)
                {
                    if (tts[i].TeamID == 0)
                        t0++;
                    if (tts[i].TeamID == 1)
                        t1++;
                    if (tts[i].TeamID == -1)
                        t2++;
                }
            }

            // Joins team 1 only when team 0 has more players; a tie, including an empty lobby,
            // gives team 0. For example, t0 = 2 and t1 = 1 gives team 1.
            mTeamID = t0 > t1 ? 1 : 0;

            // Picks the lowest free slot from 1 to 3 in the chosen team; if all three are taken,
            // mTeamNum keeps its previous value.
            for(int t = 1;t <= 3;t ++)
            {
                bool found = false;
                for(int j = 0;j < tts.Length;j ++)
                {
                    // found is reassigned on each pass, so only a match followed by the break
                    // survives the loop.
                    found = tts[j].TeamID == mTeamID && tts[j].TeamNum == t && tts[j].netId != netId;
                    if (found)
                        break;
                }
                if (!found)
                {
                    mTeamNum = t;
                    break;
                }
            }
        }

        [ClientRpc]
        public void RpcWaterGunType(int type)
        {
            // Runs on each client that receives the Rpc; the same pattern follows for every
            // setting below.
            mWaterGunType = type;
            UpdateJudgeInfo();
        }

        [ClientRpc]
        public void RpcGameTime(int time)
        {
            mGameTime = time;
            UpdateJudgeInfo();
        }

        [ClientRpc]
        public void RpcMaxHp(int hp)
        {
            mMaxHp = hp;
            UpdateJudgeInfo();
        }

        [ClientRpc]
        public void RpcStronghold(int hold)
        {
            mStronghold = hold;
            UpdateJudgeInfo();
        }

        [ClientRpc]
        public void RpcSpeed(int speed)
        {
            mSpeedLevel = speed;
            UpdateJudgeInfo();
        }

        [ClientRpc]
        public void RpcReviveEnable(int enable)
        {
            mReviveEnable = enable;
            UpdateJudgeInfo();
        }

        [ClientRpc]
        public void RpcExitRoom()
        {
            // Raises the same exit event as the SetExitRoom hook.
            EventMachine.SendEvent(BattleTeamEventID.EventID_PlayerExitRoom, netId.Value.ToString());
        }

        [ClientRpc]
        public void RpcRequestChangeIndexResult(bool bSuccess)
        {
        }

        #region UNET

        /// <summary>
        /// Wire identifiers for each Command and Rpc; the sender and the registered delegate must
        /// use the same constant.
        /// </summary>
        private const int kCmdCmdOnRequestChangeIndex = 1926747151;
        private const int kCmdCmdServerCalcTeamID = -1788636200;
        private const int kRpcRpcWaterGunType = 395253927;
        private const int kRpcRpcGameTime = -327502391;
        private const int kRpcRpcMaxHp = 129227022;
        private const int kRpcRpcStronghold = -1322862141;
        private const int kRpcRpcSpeed = -238054685;
        private const int kRpcRpcReviveEnable = -2041110322;

        static BattleLobbyPlayerTeam()
        {
            // Arguments are read back in the order the Call methods write them, team before num.
            // The uint-to-int cast restores negatives: team -1 is sent as 4294967295 and read back
            // as -1.
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattleLobbyPlayerTeam), kCmdCmdOnRequestChangeIndex, (obj, reader) => ((BattleLobbyPlayerTeam)obj).CmdOnRequestChangeIndex((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattleLobbyPlayerTeam), kCmdCmdServerCalcTeamID, (obj, reader) => ((BattleLobbyPlayerTeam)obj).CmdServerCalcTeamID());
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleLobbyPlayerTeam), kRpcRpcWaterGunType, (obj, reader) => ((BattleLobbyPlayerTeam)obj).RpcWaterGunType((int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleLobbyPlayerTeam), kRpcRpcGameTime, (obj, reader) => ((BattleLobbyPlayerTeam)obj).RpcGameTime((int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleLobbyPlayerTeam), kRpcRpcMaxHp, (obj, reader) => ((BattleLobbyPlayerTeam)obj).RpcMaxHp((int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleLobbyPlayerTeam), kRpcRpcStronghold, (obj, reader) => ((BattleLobbyPlayerTeam)obj).RpcStronghold((int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleLobbyPlayerTeam), kRpcRpcSpeed, (obj, reader) => ((BattleLobbyPlayerTeam)obj).RpcSpeed((int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleLobbyPlayerTeam), kRpcRpcReviveEnable, (obj, reader) => ((BattleLobbyPlayerTeam)obj).RpcReviveEnable((int)reader.ReadPackedUInt32()));
            NetworkCRC.RegisterBehaviour("BattleLobbyPlayerTeam", 0);
        }

        public void CallCmdOnRequestChangeIndex(int team, int num)
        {
            NetworkWriter w = CommandWriter(kCmdCmdOnRequestChangeIndex);
            // With no writer, the Command body runs in this process instead of being sent.
            if (w == null) { CmdOnRequestChangeIndex(team, num); return; }
            // The write order must match the reads in the registered delegate.
            w.WritePackedUInt32((uint)team);
            w.WritePackedUInt32((uint)num);
            SendCommandInternal(w, 0, "CmdOnRequestChangeIndex");
        }

        public void CallCmdServerCalcTeamID()
        {
            NetworkWriter w = CommandWriter(kCmdCmdServerCalcTeamID);
            if (w == null) { CmdServerCalcTeamID(); return; }
            SendCommandInternal(w, 0, "CmdServerCalcTeamID");
        }

        /// <summary>An RPC with one int to every client, the host's own included.</summary>
        private void CallRpc(int hash, string rpcName, int value)
        {
            // Rpcs can only be sent from an active server; elsewhere the call only logs an error.
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function " + rpcName + " called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            // Hash, then netId, then the single packed value. The delegates registered in the
            // static constructor read the value as one packed uint.
            networkWriter.WritePackedUInt32((uint)hash);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)value);
            SendRPCInternal(networkWriter, 0, rpcName);
        }

        /// <summary>
        /// One-line senders that pair each Rpc's hash with its name for CallRpc.
        /// </summary>
        public void CallRpcWaterGunType(int type) { CallRpc(kRpcRpcWaterGunType, "RpcWaterGunType", type); }
        public void CallRpcGameTime(int time) { CallRpc(kRpcRpcGameTime, "RpcGameTime", time); }
        public void CallRpcMaxHp(int hp) { CallRpc(kRpcRpcMaxHp, "RpcMaxHp", hp); }
        public void CallRpcStronghold(int hold) { CallRpc(kRpcRpcStronghold, "RpcStronghold", hold); }
        public void CallRpcSpeed(int speed) { CallRpc(kRpcRpcSpeed, "RpcSpeed", speed); }
        public void CallRpcReviveEnable(int enable) { CallRpc(kRpcRpcReviveEnable, "RpcReviveEnable", enable); }

        #endregion
    }
}
