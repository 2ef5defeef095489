/*
 * Keeps a race lobby's room settings (checkpoint count, lap count, speed level) and each player's
 * color in step across the network, and writes them into the local data pool and robot
 * configuration. Settings enter through room events or client-to-server Commands, are stored in
 * SyncVars, and reach every peer through the hook methods, which rewrite judge data and raise UI
 * events. The host's UpdateJudgeInfo copies its own settings onto every player object, so all of
 * them carry the same room values. Color IDs are picked on the server and pushed back to clients
 * through an RPC. The UNET region holds the Command/RPC wrappers, hook-aware setters and the
 * SyncVar serialization that carry this.
 */
using UnityEngine;
using UnityEngine.Networking;
using COMMON;
using Base.TOOL;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Module.Battle.System
{
    /// <summary>
    /// Race-mode lobby player. Settings are read through the public getters and changed only
    /// through the Network* setters or the hook methods, so that dirty bits and local side effects
    /// stay in step.
    /// </summary>
    public class BattleLobbyPlayerRace : AutoLobbyPlayer
    {
        /// <summary>
        /// Synced default of 5 checkpoints. Clients apply a received change through
        /// SetCheckPointNum, and on a host the setter calls that hook itself.
        /// </summary>
        [SyncVar(hook = "SetCheckPointNum")]
        protected int mCheckPointNum = 5;

        /// <summary>
        /// Synced lap count, default 3, applied through SetLAPNum.
        /// </summary>
        [SyncVar(hook = "SetLAPNum")]
        protected int mLAPNum = 3;

        /// <summary>
        /// Synced speed level, default 1. ConfigueRobot turns it into MaxSpeed as 3 - level.
        /// </summary>
        [SyncVar(hook = "SetSpeedLevel")]
        protected int mSpeedLevel = 1;

        /// <summary>
        /// Synced color index into GlobeValue's color tables. 0 is also the fallback when no color
        /// is free.
        /// </summary>
        [SyncVar(hook = "SetColorID")]
        protected int mColorID = 0;

        /// <summary>
        /// Hash IDs for each Command and RPC, set in the static constructor. A sender writes the
        /// same number so the receiver can find the registered Invoke delegate.
        /// </summary>
        private static int kCmdCmdSetCheckPointNum;
        private static int kCmdCmdSetLAPNum;
        private static int kCmdCmdSetSpeedLevel;
        private static int kCmdCmdServerCalcColorID;
        private static int kRpcRpcUpdateClientRoomInfo;
        private static int kRpcRpcSetColorID;

        /// <summary>
        /// SyncVar hook. It stores the value through the setter, whose guard keeps it from calling
        /// this hook a second time, and then rewrites the judge data and robot configuration.
        /// </summary>
        protected void SetCheckPointNum(int value)
        {
            NetworkmCheckPointNum = value;
            WriteJudgeInfo();
        }

        public int CheckPointNum
        {
            get
            {
                return mCheckPointNum;
            }
        }

        protected void SetLAPNum(int value)
        {
            NetworkmLAPNum = value;
            WriteJudgeInfo();
        }

        public int LAPNum
        {
            get
            {
                return mLAPNum;
            }
        }

        protected void SetSpeedLevel(int value)
        {
            NetworkmSpeedLevel = value;
            WriteJudgeInfo();
        }

        public int SpeedLevel
        {
            get
            {
                return mSpeedLevel;
            }
        }

        /// <summary>
        /// Color hook. Unlike the three room-setting hooks, it refreshes player info (data pool,
        /// robot LED color, lobby event) instead of judge data.
        /// </summary>
        protected void SetColorID(int value)
        {
            NetworkmColorID = value;
            UpdatePlayerInfo();
        }

        public int ColorID
        {
            get
            {
                return mColorID;
            }
        }

        /// <summary>
        /// Runs on the server, where setting the SyncVar marks bit 256 dirty so the new count goes
        /// out to every client.
        /// </summary>
        [Command]
        protected void CmdSetCheckPointNum(int value)
        {
            NetworkmCheckPointNum = value ;
        }

        [Command]
        protected void CmdSetLAPNum(int value)
        {
            NetworkmLAPNum = value;
        }

        [Command]
        protected void CmdSetSpeedLevel(int value)
        {
            NetworkmSpeedLevel = value;
        }

        /// <summary>
        /// Server side: chooses the lowest color index no other player holds and sends it to this
        /// player's clients by RPC. Example: with 4 colors and two players where the other holds 2,
        /// use becomes [true,false,true,false], and 1 is chosen. The calling player's own current
        /// ID counts as taken as well.
        /// </summary>
        [Command]
        void CmdServerCalcColorID()
        {
            // Every race lobby player in the scene, this one included.
            BattleLobbyPlayerRace[] all = FindObjectsOfType<BattleLobbyPlayerRace>();
            List<bool> use = new List<bool>();
            for (int j = 0; j < GlobeValue.CommonPlayerUIColors.Length; j++)
            {
                use.Add(false);
            }
            // IDs of 0 are skipped, so a player still at the default does not block color 0 here.
            for (int i = 0; i < all.Length; i++)
            {
                int colorID = all[i].ColorID;
                if (colorID > 0)
                {
                    use[colorID] = true;
                }
            }
            // Once two or more players exist, index 0 is reserved, so a lone player keeps 0 but
            // others get 1 and up.
            if (all.Length > 1)
            {
                use[0] = true;
            }
            // The loop variable is declared outside the loop so the check after it can tell
            // whether the loop ran to the end without breaking.
            int usableID = 0;
            for(usableID=0;usableID<use.Count;usableID++)
            {
                if(!use[usableID])
                {
                    NetworkmColorID = usableID;
                    CallRpcSetColorID(usableID);
                    break;
                }
            }
            // Every color is taken, so the player falls back to 0 and may share it with someone
            // else.
            if(usableID == use.Count)
            {
                NetworkmColorID = 0;
                CallRpcSetColorID(0);
            }
        }

        /// <summary>
        /// Runs on each client. It sends the three room values back to the server as Commands on
        /// this player object.
        /// </summary>
        [ClientRpc]
        void RpcUpdateClientRoomInfo(int checkpoint,int lap,int speedLevel )
        {
            CallCmdSetCheckPointNum(checkpoint);
            CallCmdSetLAPNum(lap);
            CallCmdSetSpeedLevel(speedLevel);
        }

        /// <summary>
        /// Client side of the color choice. It stores the color and passes the same number to the
        /// inherited team-change command, so the team ID follows the color ID.
        /// </summary>
        [ClientRpc]
        protected void RpcSetColorID(int value)
        {
            NetworkmColorID = value;
            CallCmdChangeTeamID(mColorID);
        }

        /// <summary>
        /// Publishes this player's state. Only the local player writes the shared LocalPlayerData
        /// node and sets the robot color. Every instance raises the lobby update event, and the
        /// host also pushes room settings to all players.
        /// </summary>
        public override void UpdatePlayerInfo()
        {
            if (mIsLocal)
            {
                // If the node does not exist yet, it is created with defaults first, so that each
                // FindChild below finds its child.
                LOGIC.Data localPlayerData = LOGIC.DataPool.FindChild(new string[] { "BattleData", "LocalPlayerData" });
                if (localPlayerData == null)
                {
                    localPlayerData = LOGIC.DataPool.FindChild(new string[] { "BattleData" }).CreatChildData("LocalPlayerData", "localplayer");
                    localPlayerData.CreatChildData("Name", "none");
                    localPlayerData.CreatChildData("TeamID", -1);
                    localPlayerData.CreatChildData("ID", -1);
                    localPlayerData.CreatChildData("IsHost", false);
                    localPlayerData.CreatChildData("TeamCount", 2);
                    localPlayerData.CreatChildData("AvatarID", 0);
                    localPlayerData.CreatChildData("TeamNum", 0);
                    localPlayerData.CreatChildData("ColorID", 0);
                }
                localPlayerData.FindChild(new string[] { "Name" }).Value = mName;
                localPlayerData.FindChild(new string[] { "TeamID" }).Value = mTeamID;
                localPlayerData.FindChild(new string[] { "IsHost" }).Value = mIsHost;
                localPlayerData.FindChild(new string[] { "ID" }).Value = mID;
                // TeamCount is always written as 16 here, whatever default was used when the node
                // was created.
                localPlayerData.FindChild(new string[] { "TeamCount" }).Value = 16;
                localPlayerData.FindChild(new string[] { "AvatarID" }).Value = mAvatarID;
                localPlayerData.FindChild(new string[] { "TeamNum" }).Value = mTeamNum;
                localPlayerData.FindChild(new string[] { "ColorID" }).Value = ColorID;
                // The simulator uses the UnReal connect mode and real hardware uses RFCOMM.
                // ColorID indexes CommonRobotColors, so it must be within that array's bounds.
                Base.CONTROL.ControllerFactory.GetControl(GlobeValue.IsSimulator ? Base.CONTROL.ConnectMode.UnReal : Base.CONTROL.ConnectMode.RFCOMM).SendRobotColor(GlobeValue.CommonRobotColors[ColorID]);
            }
            // Payload order (netId, name, host flag, ready flag, team, avatar, local flag, color)
            // is what listeners of this event read by position.
            EventMachine.SendEvent(BattleEventID.EventID_UpdateLobbyPlayer, new object[] { netId.Value, mName, mIsHost, mIsReady, mTeamID, mAvatarID, isLocalPlayer, ColorID});

            // Any refresh on the host also re-broadcasts the room settings onto every player
            // object.
            if (mIsHost)
            {
                UpdateJudgeInfo();
            }
        }

        /// <summary>
        /// Registers room event handlers and then asks the server to assign this player a color. On
        /// the server the request runs immediately, and from a client it is sent as a Command.
        /// </summary>
        public override void start()
        {
            EventMachine.Register(BattleRaceEventID.EventID_SetRoomInfo, OnChangeCheckPointNumAndLAPNum);
            EventMachine.Register(BattleRaceEventID.EventID_SomeOneEnterRoom, OnEnterRoom);
            // The color assignment does not depend on the handlers registered above.
            CallCmdServerCalcColorID();
        }

        /// <summary>
        /// Must unregister exactly the same handler pairs that start registered, or stale handlers
        /// keep firing after the player stops.
        /// </summary>
        public override void stop()
        {
            EventMachine.Unregister(BattleRaceEventID.EventID_SetRoomInfo, OnChangeCheckPointNumAndLAPNum);
            EventMachine.Unregister(BattleRaceEventID.EventID_SomeOneEnterRoom, OnEnterRoom);
        }

        /// <summary>
        /// Race players may always ready up, and info is left unchanged.
        /// </summary>
        public override bool CanReady(ref string info)
        {
            return true;
        }

        /// <summary>
        /// Writes the race-mode judge and skill settings into MultiPlayerConfigurationData. It is
        /// called from WriteJudgeInfo, so it runs on every hook change of a room setting.
        /// </summary>
        void ConfigueRobot()
        {
            // MaxSpeed is 3 - SpeedLevel. Example: level 1 gives 2 and level 2 gives 1.
            ConfigurationManager.SetValue(3-SpeedLevel, "MultiPlayerConfigurationData", "JudgeConfiguration", "MaxSpeed", "value");
            ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value");
            ConfigurationManager.SetValue(1, "MultiPlayerConfigurationData", "JudgeConfiguration", "IrEnable", "value");
            ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value");
            ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "StickEnable", "value");
            ConfigurationManager.SetValue(100, "MultiPlayerConfigurationData", "SkillConfiguration", "Vertigo", "cd");
            ConfigurationManager.SetValue(100, "MultiPlayerConfigurationData", "SkillConfiguration", "Blindness", "cd");
            ConfigurationManager.SetValue(100, "MultiPlayerConfigurationData", "SkillConfiguration", "Invincible", "cd");
            ConfigurationManager.SetValue(100, "MultiPlayerConfigurationData", "SkillConfiguration", "SpeedUp","cd");
            ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "SkillConfiguration", "CustomSkill","cd");
            // The buff durations are read from BattleParamConfigurationData and copied below into
            // buffConfiguration.
            float vertigoTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", "VertigoTime");
            float blindnessTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", "BlindnessTime");
            float speedTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", "SpeedUpTime");
            float invincibleTime = ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", "InvincibleTime");
            // Each float is scaled by 1000 and truncated. Example: 2.75 becomes 2750.
            ConfigurationManager.SetValue((int)(vertigoTime*1000), "MultiPlayerConfigurationData", "buffConfiguration", "Vertigo", "cd");
            ConfigurationManager.SetValue((int)(blindnessTime * 1000), "MultiPlayerConfigurationData", "buffConfiguration", "Blindness", "cd");
            ConfigurationManager.SetValue((int)(invincibleTime*1000), "MultiPlayerConfigurationData", "buffConfiguration", "Invincible", "cd");
            ConfigurationManager.SetValue((int)(speedTime*1000), "MultiPlayerConfigurationData", "buffConfiguration", "SpeedUp", "cd");
        }

        /// <summary>
        /// Copies this instance's checkpoint, lap and speed values onto every player object through
        /// their hooks. Each player then rewrites its judge data, and on the server the SyncVar
        /// changes are marked for sending.
        /// </summary>
        void UpdateJudgeInfo()
        {
            BattleLobbyPlayerRace[] players = FindObjectsOfType<BattleLobbyPlayerRace>();
            for(int i=0;i<players.Length;i++)
            {
                players[i].SetCheckPointNum(CheckPointNum);
                players[i].SetLAPNum(LAPNum);
                players[i].SetSpeedLevel(SpeedLevel);
            }
        }

        /// <summary>
        /// Mirrors the current room settings into the LocalJudgeData node (local player only), then
        /// applies robot configuration and raises the room-UI event for every instance.
        /// </summary>
        void WriteJudgeInfo()
        {
            // The shared BattleData node is written only by the local player, so remote player
            // objects do not overwrite it.
            if (mIsLocal)
            {
                LOGIC.Data judgeData = LOGIC.DataPool.FindChild(new string[] { "BattleData", "LocalJudgeData" });
                if(judgeData == null)
                {
                    judgeData = LOGIC.DataPool.FindChild(new string[] { "BattleData" }).CreatChildData("LocalJudgeData", "localplayer");
                    judgeData.CreatChildData("Mode", "race");
                    judgeData.CreatChildData("CheckPointNum", CheckPointNum);
                    judgeData.CreatChildData("LAPNum", LAPNum);
                    judgeData.CreatChildData("ColorID", ColorID);
                    judgeData.CreatChildData("SpeedLevel", SpeedLevel);
                }
                judgeData.FindChild(new string[] { "Mode" }).Value =  "race";
                judgeData.FindChild(new string[] { "CheckPointNum" }).Value = CheckPointNum;
                judgeData.FindChild(new string[] { "LAPNum" }).Value = LAPNum;
                judgeData.FindChild(new string[] { "ColorID" }).Value = ColorID;
                judgeData.FindChild(new string[] { "SpeedLevel" }).Value = SpeedLevel;
            }
            // Runs whether the player is local or not.
            ConfigueRobot();
            EventMachine.SendEvent(BattleRaceEventID.EventID_UpdateRoomUI, new object[] { isServer, CheckPointNum, LAPNum, SpeedLevel });
        }

        /// <summary>
        /// A new arrival makes the host re-push its room settings, so the newcomer's objects
        /// receive them.
        /// </summary>
        void OnEnterRoom(params object[] args)
        {
            if(mIsHost)
            {
                UpdateJudgeInfo();
            }
        }

        /// <summary>
        /// Handler for the room-settings event. args must hold three boxed ints in the order
        /// checkpoint, lap, speed, or the casts throw.
        /// </summary>
        void OnChangeCheckPointNumAndLAPNum(params object[] args)
        {
            // The unboxing cast requires exactly int. A boxed long or short throws
            // InvalidCastException.
            int checkPointNum = (int)args[0];
            int lap = (int)args[1];
            int speedLevel = (int)args[2];
            CallCmdSetCheckPointNum(checkPointNum);
            CallCmdSetLAPNum(lap);
            CallCmdSetSpeedLevel(speedLevel);
            // On the server the Commands above have already applied the new values, so this pushes
            // them to all players.
            UpdateJudgeInfo();
        }

        #region UNET

        private void UNetVersion()
        {
        }
        /// <summary>
        /// Hook-aware setter shared by the Commands and the hook. On a host (local client active)
        /// it calls the hook itself, because the host never deserializes its own update. The guard
        /// flag makes the hook's own assignment back into this property skip the hook, so the hook
        /// runs once.
        /// </summary>
        public int NetworkmCheckPointNum
        {
            get
            {
                return mCheckPointNum;
            }
            [param: In]
            set
            {
                // Dirty bit for this SyncVar. OnSerialize and OnDeserialize test the same mask.
                uint dirty = 256u;
                // Trace: the hook SetCheckPointNum assigns this property again, and with the guard
                // set the assignment goes straight to SetSyncVar.
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    SetCheckPointNum(value);
                    syncVarHookGuard = false;
                }
                // Stores the value and marks the dirty bit so the next serialization sends it.
                SetSyncVar<int>(value, ref mCheckPointNum, dirty);
            }
        }

        public int NetworkmLAPNum
        {
            get
            {
                return mLAPNum;
            }
            [param: In]
            set
            {
                uint dirty = 512u;
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    SetLAPNum(value);
                    syncVarHookGuard = false;
                }
                SetSyncVar<int>(value, ref mLAPNum, dirty);
            }
        }

        public int NetworkmSpeedLevel
        {
            get
            {
                return mSpeedLevel;
            }
            [param: In]
            set
            {
                uint dirty = 1024u;
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    SetSpeedLevel(value);
                    syncVarHookGuard = false;
                }
                SetSyncVar<int>(value, ref mSpeedLevel, dirty);
            }
        }

        public int NetworkmColorID
        {
            get
            {
                return mColorID;
            }
            [param: In]
            set
            {
                uint dirty = 2048u;
                if (NetworkServer.localClientActive && !syncVarHookGuard)
                {
                    syncVarHookGuard = true;
                    SetColorID(value);
                    syncVarHookGuard = false;
                }
                SetSyncVar<int>(value, ref mColorID, dirty);
            }
        }

        /// <summary>
        /// Server-side entry for a received Command. It reads the packed int argument and calls the
        /// Cmd method, but only when the server is active.
        /// </summary>
        protected static void InvokeCmdCmdSetCheckPointNum(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetCheckPointNum called on client.");
            }
            else
            {
                ((BattleLobbyPlayerRace)obj).CmdSetCheckPointNum((int)reader.ReadPackedUInt32());
            }
        }

        protected static void InvokeCmdCmdSetLAPNum(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetLAPNum called on client.");
            }
            else
            {
                ((BattleLobbyPlayerRace)obj).CmdSetLAPNum((int)reader.ReadPackedUInt32());
            }
        }

        protected static void InvokeCmdCmdSetSpeedLevel(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdSetSpeedLevel called on client.");
            }
            else
            {
                ((BattleLobbyPlayerRace)obj).CmdSetSpeedLevel((int)reader.ReadPackedUInt32());
            }
        }

        protected static void InvokeCmdCmdServerCalcColorID(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("Command CmdServerCalcColorID called on client.");
            }
            else
            {
                ((BattleLobbyPlayerRace)obj).CmdServerCalcColorID();
            }
        }

        /// <summary>
        /// Calling a Command from the host runs it directly. From a remote client it serializes the
        /// call and sends it.
        /// </summary>
        public void CallCmdSetCheckPointNum(int value)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSetCheckPointNum called on server.");
            }
            else if (isServer)
            {
                // Host path: runs the Command in-process with no network message.
                CmdSetCheckPointNum(value);
            }
            else
            {
                // Message layout: header shorts, command hash, this object's netId, then the
                // argument. InvokeCmdCmdSetCheckPointNum reads the argument back in that order.
                NetworkWriter networkWriter = new NetworkWriter();
                networkWriter.Write((short)0);
                networkWriter.Write((short)5);
                networkWriter.WritePackedUInt32((uint)kCmdCmdSetCheckPointNum);
                networkWriter.Write(GetComponent<NetworkIdentity>().netId);
                networkWriter.WritePackedUInt32((uint)value);
                SendCommandInternal(networkWriter, 0, "CmdSetCheckPointNum");
            }
        }

        public void CallCmdSetLAPNum(int value)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSetLAPNum called on server.");
            }
            else if (isServer)
            {
                CmdSetLAPNum(value);
            }
            else
            {
                NetworkWriter networkWriter = new NetworkWriter();
                networkWriter.Write((short)0);
                networkWriter.Write((short)5);
                networkWriter.WritePackedUInt32((uint)kCmdCmdSetLAPNum);
                networkWriter.Write(GetComponent<NetworkIdentity>().netId);
                networkWriter.WritePackedUInt32((uint)value);
                SendCommandInternal(networkWriter, 0, "CmdSetLAPNum");
            }
        }

        public void CallCmdSetSpeedLevel(int value)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdSetSpeedLevel called on server.");
            }
            else if (isServer)
            {
                CmdSetSpeedLevel(value);
            }
            else
            {
                NetworkWriter networkWriter = new NetworkWriter();
                networkWriter.Write((short)0);
                networkWriter.Write((short)5);
                networkWriter.WritePackedUInt32((uint)kCmdCmdSetSpeedLevel);
                networkWriter.Write(GetComponent<NetworkIdentity>().netId);
                networkWriter.WritePackedUInt32((uint)value);
                SendCommandInternal(networkWriter, 0, "CmdSetSpeedLevel");
            }
        }

        public void CallCmdServerCalcColorID()
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("Command function CmdServerCalcColorID called on server.");
            }
            else if (isServer)
            {
                CmdServerCalcColorID();
            }
            else
            {
                NetworkWriter networkWriter = new NetworkWriter();
                networkWriter.Write((short)0);
                networkWriter.Write((short)5);
                networkWriter.WritePackedUInt32((uint)kCmdCmdServerCalcColorID);
                networkWriter.Write(GetComponent<NetworkIdentity>().netId);
                SendCommandInternal(networkWriter, 0, "CmdServerCalcColorID");
            }
        }

        /// <summary>
        /// Client-side entry for a received RPC. It reads three packed ints in the order they were
        /// written: checkpoint, lap, speed.
        /// </summary>
        protected static void InvokeRpcRpcUpdateClientRoomInfo(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcUpdateClientRoomInfo called on server.");
            }
            else
            {
                ((BattleLobbyPlayerRace)obj).RpcUpdateClientRoomInfo((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
            }
        }

        protected static void InvokeRpcRpcSetColorID(NetworkBehaviour obj, NetworkReader reader)
        {
            if (!NetworkClient.active)
            {
                Debug.LogError("RPC RpcSetColorID called on server.");
            }
            else
            {
                ((BattleLobbyPlayerRace)obj).RpcSetColorID((int)reader.ReadPackedUInt32());
            }
        }

        /// <summary>
        /// Server-side sender. Writes the RPC hash, netId and the three values in the order
        /// InvokeRpcRpcUpdateClientRoomInfo reads them.
        /// </summary>
        public void CallRpcUpdateClientRoomInfo(int checkpoint, int lap, int speedLevel)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcUpdateClientRoomInfo called on client.");
            }
            else
            {
                // Negative ints are cast to uint and packed, and they come back through the
                // matching (int) cast on the reading side.
                NetworkWriter networkWriter = new NetworkWriter();
                networkWriter.Write((short)0);
                networkWriter.Write((short)2);
                networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateClientRoomInfo);
                networkWriter.Write(GetComponent<NetworkIdentity>().netId);
                networkWriter.WritePackedUInt32((uint)checkpoint);
                networkWriter.WritePackedUInt32((uint)lap);
                networkWriter.WritePackedUInt32((uint)speedLevel);
                SendRPCInternal(networkWriter, 0, "RpcUpdateClientRoomInfo");
            }
        }

        public void CallRpcSetColorID(int value)
        {
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcSetColorID called on client.");
            }
            else
            {
                NetworkWriter networkWriter = new NetworkWriter();
                networkWriter.Write((short)0);
                networkWriter.Write((short)2);
                networkWriter.WritePackedUInt32((uint)kRpcRpcSetColorID);
                networkWriter.Write(GetComponent<NetworkIdentity>().netId);
                networkWriter.WritePackedUInt32((uint)value);
                SendRPCInternal(networkWriter, 0, "RpcSetColorID");
            }
        }

        /// <summary>
        /// Registers the Invoke delegate for each Command and RPC under its hash. This must happen
        /// before any such message arrives, which the static constructor ensures on first use of
        /// the type.
        /// </summary>
        static BattleLobbyPlayerRace()
        {
            kCmdCmdSetCheckPointNum = 991067884;
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattleLobbyPlayerRace), kCmdCmdSetCheckPointNum, InvokeCmdCmdSetCheckPointNum);
            kCmdCmdSetLAPNum = -777350723;
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattleLobbyPlayerRace), kCmdCmdSetLAPNum, InvokeCmdCmdSetLAPNum);
            kCmdCmdSetSpeedLevel = 7875663;
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattleLobbyPlayerRace), kCmdCmdSetSpeedLevel, InvokeCmdCmdSetSpeedLevel);
            kCmdCmdServerCalcColorID = 1674678070;
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattleLobbyPlayerRace), kCmdCmdServerCalcColorID, InvokeCmdCmdServerCalcColorID);
            kRpcRpcUpdateClientRoomInfo = 1539075651;
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleLobbyPlayerRace), kRpcRpcUpdateClientRoomInfo, InvokeRpcRpcUpdateClientRoomInfo);
            kRpcRpcSetColorID = 1481887874;
            NetworkBehaviour.RegisterRpcDelegate(typeof(BattleLobbyPlayerRace), kRpcRpcSetColorID, InvokeRpcRpcSetColorID);
            NetworkCRC.RegisterBehaviour("BattleLobbyPlayerRace", 0);
        }
        /// <summary>
        /// With forceAll it writes all four values in fixed order and no mask. Otherwise it writes
        /// the full dirty mask once, before the first dirty value. Example: only LAP and color
        /// dirty gives mask 512|2048 = 2560, followed by LAP then color.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool result = base.OnSerialize(writer, forceAll);
            // Initial state. OnDeserialize reads these four in the same order when initialState is
            // true.
            if (forceAll)
            {
                writer.WritePackedUInt32((uint)this.mCheckPointNum);
                writer.WritePackedUInt32((uint)this.mLAPNum);
                writer.WritePackedUInt32((uint)this.mSpeedLevel);
                writer.WritePackedUInt32((uint)this.mColorID);
                return true;
            }
            // Set once the mask has been written, so it is written only once.
            bool flag = false;
            if ((base.syncVarDirtyBits & 256u) != 0u)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    flag = true;
                }
                writer.WritePackedUInt32((uint)this.mCheckPointNum);
            }
            if ((base.syncVarDirtyBits & 512u) != 0u)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    flag = true;
                }
                writer.WritePackedUInt32((uint)this.mLAPNum);
            }
            if ((base.syncVarDirtyBits & 1024u) != 0u)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    flag = true;
                }
                writer.WritePackedUInt32((uint)this.mSpeedLevel);
            }
            if ((base.syncVarDirtyBits & 2048u) != 0u)
            {
                if (!flag)
                {
                    writer.WritePackedUInt32(base.syncVarDirtyBits);
                    flag = true;
                }
                writer.WritePackedUInt32((uint)this.mColorID);
            }
            // No field of this class is dirty, but the mask is still written, because
            // OnDeserialize always reads one in the delta case.
            if (!flag)
            {
                writer.WritePackedUInt32(base.syncVarDirtyBits);
            }
            // Reports a change if this class or the base class wrote dirty data.
            return flag || result;
        }

        /// <summary>
        /// Mirror of OnSerialize. Initial state assigns the fields directly without hooks, and
        /// deltas read the mask and route each present value through its hook.
        /// </summary>
        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
            // Hooks are not run here, so judge data and player info are not refreshed for initial
            // values.
            if (initialState)
            {
                this.mCheckPointNum = (int)reader.ReadPackedUInt32();
                this.mLAPNum = (int)reader.ReadPackedUInt32();
                this.mSpeedLevel = (int)reader.ReadPackedUInt32();
                this.mColorID = (int)reader.ReadPackedUInt32();
                return;
            }
            // The mask includes base-class bits too. Only this class's four bits are tested, in
            // the same order they were written.
            int num = (int)reader.ReadPackedUInt32();
            if ((num & 256) != 0)
            {
                SetCheckPointNum((int)reader.ReadPackedUInt32());
            }
            if ((num & 512) != 0)
            {
                SetLAPNum((int)reader.ReadPackedUInt32());
            }
            if ((num & 1024) != 0)
            {
                SetSpeedLevel((int)reader.ReadPackedUInt32());
            }
            if ((num & 2048) != 0)
            {
                SetColorID((int)reader.ReadPackedUInt32());
            }
        }

        /// <summary>
        /// Adds nothing beyond the base behavior.
        /// </summary>
        public override void PreStartClient()
        {
            base.PreStartClient();
        }

        #endregion
    }
}
