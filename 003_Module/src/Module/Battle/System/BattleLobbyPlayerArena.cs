/*
 * Syncs an Arena room's per-player colour and the host's match settings from the server to every
 * client, and feeds them to the local data pool, the robot, the judge configuration and the room
 * view. The server picks a free colour for each player. The local player pushes settings from its
 * room UI into the SyncVars, and each change reaches UpdateJudgeInfo through the hooks. The host
 * reaches them by calling the hook directly, while other clients reach them through OnDeserialize.
 * OnSerialize and OnDeserialize write and read the five values under dirty bits 256 to 4096,
 * always in the same order.
 */
using System.Linq;
using COMMON;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// The Arena room's player: every robot for itself, each with a colour of its own (its team).
    /// The host's player holds the room's settings (time in minutes, armor in hundreds of HP, gun,
    /// speed) as SyncVars; each app writes them into its judge configuration and shows them.
    /// </summary>
    public class BattleLobbyPlayerArena : AutoLobbyPlayer
    {
        /// <summary>
        /// Defaults: 3 minutes gives a Time of 180000 ms, armor 5 gives a MaxHP of 500, and speed 1
        /// gives a MaxSpeed of 2 - 1 = 1.
        /// </summary>
        [SyncVar(hook = "SetRoomInfo")]
        protected int mGameTime = 3;

        [SyncVar(hook = "SetRoomInfo")]
        protected int mArmor = 5;

        [SyncVar(hook = "SetRoomInfo")]
        protected int mGunType = 1;

        [SyncVar(hook = "SetRoomInfo")]
        protected int mSpeed = 1;

        [SyncVar(hook = "SetColorID")]
        protected int mColorID;

        public int ColorID
        {
            get { return mColorID; }
        }

        public override void start()
        {
            // Only the local player listens for room settings from the UI; stop unregisters on
            // every instance.
            if (mIsLocal)
            {
                EventMachine.Register(BattleArenaEventID.EventID_SetRoomInfo, OnSetRoomInfo);
            }
        }

        public override void stop()
        {
            EventMachine.Unregister(BattleArenaEventID.EventID_SetRoomInfo, OnSetRoomInfo);
        }

        /// <summary>The first colour no other player has; it is this player's team as well.</summary>
        public override void OnStartServer()
        {
            base.OnStartServer();
            var used = FindObjectsOfType<BattleLobbyPlayerArena>().Where(p => p != this).Select(p => p.ColorID).ToList();
            // The lowest colour index that no other Arena player holds. If others hold 0 and 2,
            // the result is 1. If every index is taken, FirstOrDefault falls back to 0.
            int colorID = Enumerable.Range(0, GlobeValue.CommonPlayerUIColors.Length).FirstOrDefault(i => !used.Contains(i));
            NetworkmColorID = colorID;
            mTeamID = colorID;
        }

        public override void UpdatePlayerInfo()
        {
            if (mIsLocal)
            {
                LOGIC.Data localPlayerData = LOGIC.DataPool.FindChild("BattleData", "LocalPlayerData");
                if (localPlayerData == null)
                {
                    // On first use the local entry is created with placeholder values, which are
                    // then overwritten below.
                    localPlayerData = LOGIC.DataPool.FindChild("BattleData").CreatChildData("LocalPlayerData", "localplayer");
                    localPlayerData.CreatChildData("Name", "none");
                    localPlayerData.CreatChildData("TeamID", -1);
                    localPlayerData.CreatChildData("ID", -1);
                    localPlayerData.CreatChildData("IsHost", false);
                    localPlayerData.CreatChildData("TeamCount", 2);
                    localPlayerData.CreatChildData("AvatarID", 0);
                    localPlayerData.CreatChildData("TeamNum", 0);
                    localPlayerData.CreatChildData("ColorID", 0);
                }
                localPlayerData.FindChild("Name").Value = mName;
                localPlayerData.FindChild("TeamID").Value = mTeamID;
                localPlayerData.FindChild("IsHost").Value = mIsHost;
                localPlayerData.FindChild("ID").Value = mID;
                localPlayerData.FindChild("TeamCount").Value = mTeamCount;
                localPlayerData.FindChild("AvatarID").Value = mAvatarID;
                localPlayerData.FindChild("TeamNum").Value = mTeamNum;
                localPlayerData.FindChild("ColorID").Value = mColorID;
                // The colour index wraps onto the robot colour table with a modulo, so an index
                // past the end still picks a colour.
                Base.CONTROL.ControllerFactory.GetControl(GlobeValue.IsSimulator ? Base.CONTROL.ConnectMode.UnReal : Base.CONTROL.ConnectMode.Real).SendRobotColor(GlobeValue.CommonRobotColors[mColorID % GlobeValue.CommonRobotColors.Length]);
            }
            // Raised for every player's instance, not only the local one, so the lobby view can
            // list all players.
            EventMachine.SendEvent(BattleEventID.EventID_UpdateLobbyPlayer, netId.Value, mName, mIsHost, mIsReady, mTeamID, mAvatarID, isLocalPlayer, mColorID);
            // Only the host's instance carries the room settings, so only it rewrites the judge
            // configuration.
            if (mIsHost)
            {
                UpdateJudgeInfo();
            }
        }

        /// <summary>The host's settings into this app's judge configuration, and onto the room view.</summary>
        void UpdateJudgeInfo()
        {
            // Unit conversions: minutes to milliseconds, and hundreds of HP to HP.
            ConfigurationManager.SetValue(mGameTime * 60 * 1000, "MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value");
            ConfigurationManager.SetValue(mArmor * 100, "MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value");
            ConfigurationManager.SetValue(mGunType, "MultiPlayerConfigurationData", "JudgeConfiguration", "Gun", "value");
            // Speed is inverted: 0 gives 2, 1 gives 1 and 2 gives 0.
            ConfigurationManager.SetValue(2 - mSpeed, "MultiPlayerConfigurationData", "JudgeConfiguration", "MaxSpeed", "value");
            EventMachine.SendEvent(BattleArenaEventID.EventID_UpdateRoomUI, NetworkServer.active, mGameTime, mArmor, mGunType, mSpeed);
        }

        /// <summary>
        /// The args are time, armor, gun and speed, as boxed ints. The setters mark the SyncVars
        /// dirty for sending to clients.
        /// </summary>
        void OnSetRoomInfo(params object[] args)
        {
            NetworkmGameTime = (int)args[0];
            NetworkmArmor = (int)args[1];
            NetworkmGunType = (int)args[2];
            NetworkmSpeed = (int)args[3];
        }

        /// <summary>
        /// Shared hook of all four settings; it ignores the value and reads all fields again.
        /// </summary>
        void SetRoomInfo(int value)
        {
            UpdateJudgeInfo();
        }

        void SetColorID(int value)
        {
            // UNet calls a hook instead of assigning the field, so the hook stores the value
            // itself.
            mColorID = value;
            UpdatePlayerInfo();
        }

        #region UNET

        public int NetworkmGameTime
        {
            get { return mGameTime; }
            set { SetSetting(value, ref mGameTime, 256u); }
        }

        public int NetworkmArmor
        {
            get { return mArmor; }
            set { SetSetting(value, ref mArmor, 512u); }
        }

        public int NetworkmGunType
        {
            get { return mGunType; }
            set { SetSetting(value, ref mGunType, 1024u); }
        }

        public int NetworkmSpeed
        {
            get { return mSpeed; }
            set { SetSetting(value, ref mSpeed, 2048u); }
        }

        public int NetworkmColorID
        {
            get { return mColorID; }
            set
            {
                SetSyncVar(value, ref mColorID, 4096u);
                // Unlike the settings, the colour calls UpdatePlayerInfo directly on a host
                // client, without the hook guard.
                if (NetworkServer.localClientActive && isClient)
                {
                    UpdatePlayerInfo();
                }
            }
        }

        private void SetSetting(int value, ref int field, uint dirty)
        {
            SetSyncVar(value, ref field, dirty);
            // On a host, the local client gets no deserialize for its own object, so the hook is
            // called here. syncVarHookGuard stops a hook that sets a SyncVar from recursing.
            if (NetworkServer.localClientActive && !syncVarHookGuard)
            {
                syncVarHookGuard = true;
                SetRoomInfo(value);
                syncVarHookGuard = false;
            }
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            bool result = base.OnSerialize(writer, forceAll);
            // 7936 is 256 + 512 + 1024 + 2048 + 4096, all five of this class's bits. A full state
            // writes every value with no mask, and a delta writes the mask first.
            uint dirty = forceAll ? 7936u : syncVarDirtyBits;
            if (!forceAll)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
            }
            if ((dirty & 256u) != 0u) writer.WritePackedUInt32((uint)mGameTime);
            if ((dirty & 512u) != 0u) writer.WritePackedUInt32((uint)mArmor);
            if ((dirty & 1024u) != 0u) writer.WritePackedUInt32((uint)mGunType);
            if ((dirty & 2048u) != 0u) writer.WritePackedUInt32((uint)mSpeed);
            if ((dirty & 4096u) != 0u) writer.WritePackedUInt32((uint)mColorID);
            // Reports a change if the base class wrote one or any of these five bits is set.
            return result || (dirty & 7936u) != 0u;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
            // The initial state carries all five values in serialize order and runs no hooks.
            if (initialState)
            {
                mGameTime = (int)reader.ReadPackedUInt32();
                mArmor = (int)reader.ReadPackedUInt32();
                mGunType = (int)reader.ReadPackedUInt32();
                mSpeed = (int)reader.ReadPackedUInt32();
                mColorID = (int)reader.ReadPackedUInt32();
                return;
            }
            uint num = reader.ReadPackedUInt32();
            // 3840 is 256 + 512 + 1024 + 2048, the four setting bits. Values come only for set
            // bits, in bit order: a mask of 1280 carries the game time, then the gun type.
            bool settings = (num & 3840u) != 0u;
            if ((num & 256u) != 0u) mGameTime = (int)reader.ReadPackedUInt32();
            if ((num & 512u) != 0u) mArmor = (int)reader.ReadPackedUInt32();
            if ((num & 1024u) != 0u) mGunType = (int)reader.ReadPackedUInt32();
            if ((num & 2048u) != 0u) mSpeed = (int)reader.ReadPackedUInt32();
            // Several setting changes in one update fire the room hook only once, after all of
            // them are read.
            if (settings) SetRoomInfo(mGameTime);
            if ((num & 4096u) != 0u) SetColorID((int)reader.ReadPackedUInt32());
        }

        #endregion
    }
}
