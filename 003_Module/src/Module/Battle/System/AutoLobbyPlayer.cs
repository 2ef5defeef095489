using Base.AppService;
using COMMON;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// A player in a battle room, made by the lobby manager for each connection. It holds what every
    /// mode shares (name, avatar, host, ready, team, id, team slot and team count) as SyncVars, whose
    /// changes call UpdatePlayerInfo on every side; the modes add their room settings
    /// (BattleLobbyPlayerRace, BattleLobbyPlayerTeam, BattleLobbyPlayerArena). Lobby players sit
    /// under the network manager, which counts them and keeps them over the battle scene.
    /// </summary>
    public class AutoLobbyPlayer : NetworkLobbyPlayer
    {
        /// <summary>
        /// Each SyncVar owns one dirty bit in this order, 1 for the name up to 128 for the team
        /// count. The properties, OnSerialize and both branches of OnDeserialize must keep the same
        /// bits and order.
        /// </summary>
        [SyncVar] private string mNameValue = "none";
        [SyncVar] private int mAvatarIDValue;
        [SyncVar] private bool mIsHostValue;
        [SyncVar] private bool mIsReadyValue;
        [SyncVar] private int mTeamIDValue = -1;
        [SyncVar] private int mIDValue = -1;
        [SyncVar] private int mTeamNumValue;
        [SyncVar] private int mTeamCountValue = 2;

        /// <summary>True on the player this app controls.</summary>
        protected bool mIsLocal;
        private bool mInBattle;
        private bool mIsSimulator;

        // The weaver turns every assignment of a SyncVar into its setter; with no weaver the
        // shared SyncVars are properties, so an assignment in a mode's class reaches the setter too.
        protected string mName { get { return mNameValue; } set { Sync(value, ref mNameValue, 1u); } }
        protected int mAvatarID { get { return mAvatarIDValue; } set { Sync(value, ref mAvatarIDValue, 2u); } }
        protected bool mIsHost { get { return mIsHostValue; } set { Sync(value, ref mIsHostValue, 4u); } }
        protected bool mIsReady { get { return mIsReadyValue; } set { Sync(value, ref mIsReadyValue, 8u); } }
        protected int mTeamID { get { return mTeamIDValue; } set { Sync(value, ref mTeamIDValue, 16u); } }
        protected int mID { get { return mIDValue; } set { Sync(value, ref mIDValue, 32u); } }
        protected int mTeamNum { get { return mTeamNumValue; } set { Sync(value, ref mTeamNumValue, 64u); } }
        protected int mTeamCount { get { return mTeamCountValue; } set { Sync(value, ref mTeamCountValue, 128u); } }

        public string PlayerName { get { return mName; } }
        public int AvatarID { get { return mAvatarID; } }
        public bool IsHost { get { return mIsHost; } }
        public bool IsReady { get { return mIsReady; } }
        public int TeamID { get { return mTeamID; } }
        public int TeamNum { get { return mTeamNum; } }
        public int ID { get { return mID; } }

        /// <summary>The mode's own start (event handlers, first server requests), on the server and
        /// on the player's own app.</summary>
        public virtual void start() { }
        public virtual void stop() { }
        public virtual void destroy() { }
        /// <summary>Shows this player's values; called whenever one of them changes.</summary>
        public virtual void UpdatePlayerInfo() { }
        /// <summary>Whether this player may get ready; info tells why not.</summary>
        public virtual bool CanReady(ref string info) { return true; }

        private void Sync<T>(T value, ref T field, uint dirtyBit)
        {
            // An unchanged value sets no dirty bit and shows nothing, so a repeated assignment
            // costs no traffic.
            if (Equals(value, field)) return;
            SetSyncVar(value, ref field, dirtyBit);
            // Bit 8 is the ready flag. The player's own app learns the outcome of its ready
            // request here, whether the value is set locally or arrives from the server.
            if (dirtyBit == 8u && mIsLocal)
            {
                EventMachine.SendEvent(BattleEventID.EventID_RoomReadySuccess, value);
            }
            // A view exists only where a client runs; a server with no client only marks the
            // change.
            if (isClient)
            {
                UpdatePlayerInfo();
            }
        }

        public override void OnStartServer()
        {
            transform.SetParent(NetworkManager.singleton.transform, false);
            // True only for the player whose connection is the server's own local one, that is,
            // the host's own player.
            mIsHost = connectionToClient == NetworkServer.localConnection;
        }

        public override void OnStartClient()
        {
            transform.SetParent(NetworkManager.singleton.transform, false);
            // Set before start() runs, so the mode's start can tell whether this is the player's
            // own copy.
            mIsLocal = isLocalPlayer;
            EventMachine.Register(BattleEventID.EventID_EnterRoom, OnRoomOpen);
            base.OnStartClient();
            // Other players' copies on a client only display; the mode's logic starts on the
            // server and on the owner.
            if (isServer || mIsLocal)
            {
                start();
            }
            UpdatePlayerInfo();
        }

        public override void OnStartLocalPlayer()
        {
            // Only the own player listens for the ready button and the countdown, so one UI event
            // reaches one player.
            EventMachine.Register(BattleEventID.EventID_UI2RoomReady, OnRoomReady);
            EventMachine.Register(BattleEventID.EventID_RoomAllReady, OnRoomAllReady);
            string name = AccountManager.Instance.GetCurrentUserName();
            // An empty account name becomes "Player", and a negative avatar id becomes 0 (for
            // example, -1 gives 0).
            CallCmdSetInfo(string.IsNullOrEmpty(name) ? "Player" : name, Mathf.Max(0, AccountManager.Instance.GetCurrentUserAvatarId()));
        }

        /// <summary>Back in the room after a battle: the player is no longer ready, the battle system
        /// returns to its room state (when it is not there yet) and the room view opens.</summary>
        public override void OnClientEnterLobby()
        {
            if (!mIsLocal)
            {
                return;
            }
            // mInBattle makes these steps run once per battle. The player is un-readied, so the
            // next battle needs a fresh ready.
            if (mInBattle)
            {
                mInBattle = false;
                CallCmdSetReady(false);
                EventMachine.SendEvent(BattleEventID.EventID_ReturnToRoom);
            }
            EventMachine.SendEvent(BattleEventID.EventID_EnterRoom);
        }

        public override void OnClientExitLobby()
        {
            // Guarded so EnterBattle is sent only once until the player is back in the lobby.
            if (mIsLocal && !mInBattle)
            {
                mInBattle = true;
                EventMachine.SendEvent(BattleEventID.EventID_EnterBattle);
            }
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(BattleEventID.EventID_EnterRoom, OnRoomOpen);
            EventMachine.Unregister(BattleEventID.EventID_UI2RoomReady, OnRoomReady);
            EventMachine.Unregister(BattleEventID.EventID_RoomAllReady, OnRoomAllReady);
            // stop() pairs with start() and runs only where start ran; destroy() runs on every
            // copy.
            if (isServer || mIsLocal)
            {
                stop();
            }
            destroy();
            EventMachine.SendEvent(BattleEventID.EventID_DestroyLobbyPlayer, netId.Value);
        }

        /// <summary>A room view that opens shows every player already here.</summary>
        private void OnRoomOpen(params object[] args)
        {
            UpdatePlayerInfo();
        }

        private void OnRoomReady(params object[] args)
        {
            // args[0] must be a bool, or the cast throws. CanReady is asked only when getting
            // ready, so un-readying is always sent.
            bool isReady = (bool)args[0];
            string info = "";
            if (isReady && !CanReady(ref info))
            {
                InfoShow.ShowPrompt(info);
                // A refusal still reports false, so listeners see the player as not ready.
                EventMachine.SendEvent(BattleEventID.EventID_RoomReadySuccess, false);
                return;
            }
            CallCmdSetReady(isReady);
        }

        /// <summary>The host's countdown to the battle, shown in every player's room.</summary>
        private void OnRoomAllReady(params object[] args)
        {
            // Only the host forwards the countdown; the RPC sender refuses off the server.
            if (isServer)
            {
                CallRpcStartRoomCountdown((float)args[0]);
            }
        }

        [Command]
        private void CmdSetInfo(string name, int avatarID)
        {
            // Runs on the server; the SyncVars then carry the new values to every client.
            mName = name;
            mAvatarID = avatarID;
        }

        /// <summary>The host's network manager starts the battle once every player is ready.</summary>
        [Command]
        private void CmdSetReady(bool isReady)
        {
            mIsReady = isReady;
            EventMachine.SendEvent(BattleEventID.EventID_RPCRoomReadySuccess, isReady);
        }

        [Command]
        private void CmdChangeID(int id)
        {
            mID = id;
        }

        [Command]
        private void CmdChangeTeamCount(int teamCount)
        {
            mTeamCount = teamCount;
        }

        [Command]
        protected void CmdChangeTeamID(int teamID)
        {
            mTeamID = teamID;
        }

        [Command]
        private void CmdSetSimulator()
        {
            mIsSimulator = GlobeValue.IsSimulator;
        }

        [ClientRpc]
        private void RpcStartRoomCountdown(float clock)
        {
            EventMachine.SendEvent(BattleEventID.EventID_StartRoomCountdown, clock);
        }

        #region UNET

        /// <summary>
        /// Each hash ties a Call method to its registered handler. Sending and receiving builds
        /// must use the same values, and no two values may repeat.
        /// </summary>
        private const int kCmdCmdSetInfo = 1260573381;
        private const int kCmdCmdSetReady = -1409374466;
        private const int kCmdCmdChangeID = 1856202231;
        private const int kCmdCmdChangeTeamCount = -94917282;
        private const int kCmdCmdChangeTeamID = 2055392413;
        private const int kCmdCmdSetSimulator = -637826143;
        private const int kRpcRpcStartRoomCountdown = 736452117;

        static AutoLobbyPlayer()
        {
            // Each handler reads its arguments in the order the matching Call method writes them:
            // CmdSetInfo reads the name, then the packed avatar id.
            NetworkBehaviour.RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdSetInfo, (obj, reader) => ((AutoLobbyPlayer)obj).CmdSetInfo(reader.ReadString(), (int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdSetReady, (obj, reader) => ((AutoLobbyPlayer)obj).CmdSetReady(reader.ReadBoolean()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdChangeID, (obj, reader) => ((AutoLobbyPlayer)obj).CmdChangeID((int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdChangeTeamCount, (obj, reader) => ((AutoLobbyPlayer)obj).CmdChangeTeamCount((int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdChangeTeamID, (obj, reader) => ((AutoLobbyPlayer)obj).CmdChangeTeamID((int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(AutoLobbyPlayer), kCmdCmdSetSimulator, (obj, reader) => ((AutoLobbyPlayer)obj).CmdSetSimulator());
            NetworkBehaviour.RegisterRpcDelegate(typeof(AutoLobbyPlayer), kRpcRpcStartRoomCountdown, (obj, reader) => ((AutoLobbyPlayer)obj).RpcStartRoomCountdown(reader.ReadSingle()));
            NetworkCRC.RegisterBehaviour("AutoLobbyPlayer", 0);
        }

        /// <summary>A command's message to the server; null on the server, where it runs at once.</summary>
        protected NetworkWriter CommandWriter(int hash)
        {
            // On the server, the Call methods run the command at once with no message; this covers
            // the host's own player.
            if (isServer)
            {
                return null;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)hash);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            return networkWriter;
        }

        public void CallCmdSetInfo(string name, int avatarID)
        {
            NetworkWriter w = CommandWriter(kCmdCmdSetInfo);
            if (w == null) { CmdSetInfo(name, avatarID); return; }
            w.Write(name);
            // Negative ints survive the packed unsigned form: -1 goes out as 4294967295 and is
            // cast back to -1.
            w.WritePackedUInt32((uint)avatarID);
            SendCommandInternal(w, 0, "CmdSetInfo");
        }

        public void CallCmdSetReady(bool isReady)
        {
            NetworkWriter w = CommandWriter(kCmdCmdSetReady);
            if (w == null) { CmdSetReady(isReady); return; }
            w.Write(isReady);
            SendCommandInternal(w, 0, "CmdSetReady");
        }

        public void CallCmdChangeID(int id)
        {
            NetworkWriter w = CommandWriter(kCmdCmdChangeID);
            if (w == null) { CmdChangeID(id); return; }
            w.WritePackedUInt32((uint)id);
            SendCommandInternal(w, 0, "CmdChangeID");
        }

        public void CallCmdChangeTeamCount(int teamCount)
        {
            NetworkWriter w = CommandWriter(kCmdCmdChangeTeamCount);
            if (w == null) { CmdChangeTeamCount(teamCount); return; }
            w.WritePackedUInt32((uint)teamCount);
            SendCommandInternal(w, 0, "CmdChangeTeamCount");
        }

        public void CallCmdChangeTeamID(int teamID)
        {
            NetworkWriter w = CommandWriter(kCmdCmdChangeTeamID);
            if (w == null) { CmdChangeTeamID(teamID); return; }
            w.WritePackedUInt32((uint)teamID);
            SendCommandInternal(w, 0, "CmdChangeTeamID");
        }

        public void CallCmdSetSimulator()
        {
            NetworkWriter w = CommandWriter(kCmdCmdSetSimulator);
            if (w == null) { CmdSetSimulator(); return; }
            SendCommandInternal(w, 0, "CmdSetSimulator");
        }

        public void CallRpcStartRoomCountdown(float clock)
        {
            // Clients get an error log and send nothing; only the server starts the countdown.
            if (!NetworkServer.active)
            {
                Debug.LogError("RPC Function RpcStartRoomCountdown called on client.");
                return;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcStartRoomCountdown);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(clock);
            SendRPCInternal(networkWriter, 0, "RpcStartRoomCountdown");
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool result = base.OnSerialize(writer, forceAll);
            // With forceAll, all eight values are written with no mask, and OnDeserialize reads
            // them as the initial state. Otherwise the mask comes first.
            uint dirty = forceAll ? 255u : syncVarDirtyBits;
            if (!forceAll)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
            }
            if ((dirty & 1u) != 0u) writer.Write(mNameValue);
            if ((dirty & 2u) != 0u) writer.WritePackedUInt32((uint)mAvatarIDValue);
            if ((dirty & 4u) != 0u) writer.Write(mIsHostValue);
            if ((dirty & 8u) != 0u) writer.Write(mIsReadyValue);
            if ((dirty & 16u) != 0u) writer.WritePackedUInt32((uint)mTeamIDValue);
            if ((dirty & 32u) != 0u) writer.WritePackedUInt32((uint)mIDValue);
            if ((dirty & 64u) != 0u) writer.WritePackedUInt32((uint)mTeamNumValue);
            if ((dirty & 128u) != 0u) writer.WritePackedUInt32((uint)mTeamCountValue);
            return result || (dirty & 255u) != 0u;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
            if (initialState)
            {
                // The initial state sets the fields directly, raising no ready event and no
                // per-field view update; OnStartClient shows them.
                mNameValue = reader.ReadString();
                mAvatarIDValue = (int)reader.ReadPackedUInt32();
                mIsHostValue = reader.ReadBoolean();
                mIsReadyValue = reader.ReadBoolean();
                mTeamIDValue = (int)reader.ReadPackedUInt32();
                mIDValue = (int)reader.ReadPackedUInt32();
                mTeamNumValue = (int)reader.ReadPackedUInt32();
                mTeamCountValue = (int)reader.ReadPackedUInt32();
                return;
            }
            uint num = reader.ReadPackedUInt32();
            // Updates go through the setters, so each changed value runs Sync on this client: the
            // view update and, for ready, the event.
            if ((num & 1u) != 0u) mName = reader.ReadString();
            if ((num & 2u) != 0u) mAvatarID = (int)reader.ReadPackedUInt32();
            if ((num & 4u) != 0u) mIsHost = reader.ReadBoolean();
            if ((num & 8u) != 0u) mIsReady = reader.ReadBoolean();
            if ((num & 16u) != 0u) mTeamID = (int)reader.ReadPackedUInt32();
            if ((num & 32u) != 0u) mID = (int)reader.ReadPackedUInt32();
            if ((num & 64u) != 0u) mTeamNum = (int)reader.ReadPackedUInt32();
            if ((num & 128u) != 0u) mTeamCount = (int)reader.ReadPackedUInt32();
        }

        #endregion
    }
}
