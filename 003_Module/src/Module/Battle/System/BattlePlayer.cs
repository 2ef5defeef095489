/*
 * Links one networked player object to its robot and to the server-side judge. On the owning
 * client, OnStartLocalPlayer gets the robot controller, sends the player's identity from the local
 * data pool with CmdInit, and starts listening to judge, UI and robot events. Preparation progress
 * is gathered in mReached and forwarded from Update as CmdSetState. Judge state changes decide
 * whether robot reports are sent and whether driving and firing are locked. The Cmd methods store
 * identity and state on the server's copy, or pass hits and play requests to BattleJudgeArena.
 */
using Base.CONTROL;
using BRIREREL;
using COMMON;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// A player's robot in the battle scene, made for each connection by the lobby manager. The
    /// player's own app tells the server who it is (from the room) and how far it got through the
    /// judge's preparation (BattleJudge.JudgeReady), hands the judge configuration and battle info
    /// to its robot, and reports the hits its robot's armor takes. On the server the judge reads
    /// these values.
    /// </summary>
    public partial class BattlePlayer : NetworkBehaviour
    {
        /// <summary>
        /// The order matters: progress is compared with &gt; and &gt;=, so a later step must keep a
        /// larger value.
        /// </summary>
        public enum state
        {
            Init,
            ClientReady,
            ConfigReady,
            BattleInfoReady
        }

        /// <summary>
        /// On the owning client, the last step sent to the server; on the server, the last step
        /// received. Neither this nor the identity properties below are synced, so other clients
        /// keep the defaults.
        /// </summary>
        public state State { get; private set; }
        public int ID { get; private set; } = -1;
        public int TeamID { get; private set; } = -1;
        public int TeamNum { get; private set; }
        public string Name { get; private set; } = "";
        public int AvatarID { get; private set; }
        public int ColorID { get; private set; }
        public int SkillAID { get; private set; }
        public int SkillBID { get; private set; }

        private IControl mController;
        private bool mIsPlaying;
        /// <summary>
        /// The furthest step reached so far; it is written by robot callbacks and read by Update.
        /// </summary>
        private state mReached;

        public override void OnStartLocalPlayer()
        {
            // The controller must exist before any listener is added or any Start method runs;
            // only the local player ever has one.
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Real);
            EventMachine.Register(BattleEventID.EventID_RobotSyncConfiguration, OnSyncConfiguration);
            EventMachine.Register(BattleEventID.EventID_RobotSyncBattleInfo, OnSyncBattleInfo);
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);
            EventMachine.Register(BattleEventID.EventID_BattleEnd, OnBattleEnd);
            EventMachine.Register(BattleTeamEventID.EventID_UI2JudgePlay, OnJudgePlay);
            mController.AddListener(BRIRERELKeys.BRIRERELRobomasterSystemUnderAttack, OnUnderAttack, this);
            // The colour falls back to 0 when its entry is missing, but the other values are read
            // through Local without a null check.
            CallCmdInit(Local<int>("ID"), Local<int>("TeamID"), Local<int>("TeamNum"), Local<string>("Name"), Local<int>("AvatarID"),
                Common.FindData("BattleData", "LocalPlayerData", "ColorID")?.GetValue<int>() ?? 0,
                SettingManager.GetValue<int>("Battle", "BattleSkillA"), SettingManager.GetValue<int>("Battle", "BattleSkillB"));
            StartControls();
            // Only marks the step; Update sends it on the next frame.
            Reached(state.ClientReady);
            StartRules();
        }

        private static T Local<T>(string key)
        {
            return Common.FindData("BattleData", "LocalPlayerData", key).GetValue<T>();
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(BattleEventID.EventID_RobotSyncConfiguration, OnSyncConfiguration);
            EventMachine.Unregister(BattleEventID.EventID_RobotSyncBattleInfo, OnSyncBattleInfo);
            EventMachine.Unregister(BattleEventID.EventID_JudgeStateChange, OnJudgeStateChange);
            EventMachine.Unregister(BattleEventID.EventID_BattleEnd, OnBattleEnd);
            EventMachine.Unregister(BattleTeamEventID.EventID_UI2JudgePlay, OnJudgePlay);
            // Only the local player set up the controller, its listeners and the controls, so the
            // others skip their removal.
            if (mController != null)
            {
                mController.RemoveListener(BRIRERELKeys.BRIRERELRobomasterSystemUnderAttack, OnUnderAttack, this);
                StopRules();
                StopControls();
            }
            // Raised on every instance. ID is set only where CmdInit ran, so elsewhere this sends
            // -1.
            EventMachine.SendEvent(BattleEventID.EventID_DestroyBattlePlayer, ID);
        }

        /// <summary>A step of the preparation is reported once; the robot's answers may come from its own thread.</summary>
        private void Reached(state value)
        {
            // Never moves backwards, so a late or repeated success does not undo a later step.
            if (value > mReached)
            {
                mReached = value;
            }
        }

        private void Update()
        {
            // Only the newest step is sent. If configuration and battle info both succeed between
            // two frames, one command carries BattleInfoReady and ConfigReady is never sent on its
            // own.
            if (isLocalPlayer && mReached > State)
            {
                State = mReached;
                CallCmdSetState((int)mReached);
            }
        }

        private void OnSyncConfiguration(params object[] args)
        {
            // The configuration is passed to the robot on every sync; a failure leaves the step
            // where it was.
            mController.SendJudgeConfiguration((string)args[0], ok =>
            {
                if (ok) Reached(state.ConfigReady);
            });
        }

        private void OnSyncBattleInfo(params object[] args)
        {
            // Once the battle info is accepted, later syncs are not passed to the robot again.
            if (mReached >= state.BattleInfoReady)
            {
                return;
            }
            mController.SendBattleInfo((string)args[0], ok =>
            {
                if (ok) Reached(state.BattleInfoReady);
            });
        }

        /// <summary>When the judge starts the match the robot is told its team and player id, which
        /// its hits carry from then on.</summary>
        private void OnJudgeStateChange(params object[] args)
        {
            // SendBattleBegin fires only on the change from not playing to state 5, and not for a
            // TeamID of -1. Going 5, 7, 5 sends it only once.
            bool playing = (int)args[0] == 5;
            if (playing && !mIsPlaying && Local<int>("TeamID") != -1)
            {
                mController.SendBattleBegin(Local<int>("TeamCount"), Local<int>("ID"));
            }
            // State 7 also keeps robot reports flowing, while controls unlock only on 5.
            mIsPlaying = playing || (int)args[0] == 7;
        }

        private void OnBattleEnd(params object[] args)
        {
            mIsPlaying = false;
            // Sends 1 when args[0] equals this player's team id, and 0 otherwise.
            mController.SendBattleEnd((int)args[0] == Local<int>("TeamID") ? 1 : 0);
        }

        private void OnJudgePlay(params object[] args)
        {
            CallCmdJudgePlay((bool)args[0]);
        }

        /// <summary>The robot's armor was hit: args are the armor index, the damage, the attacker's
        /// player id and the kind of hit.</summary>
        private void OnUnderAttack(params object[] args)
        {
            if (mIsPlaying)
            {
                // The damage arrives as a boxed int and is widened to float for the command.
                CallCmdHit((int)args[2], (int)args[1]);
            }
        }

        #region The FPV's requests

        private bool mControlPlaying;
        private bool mControlPaused;

        /// <summary>The FPV's requests reach the robot while this player's match view is up.</summary>
        private void StartControls()
        {
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, OnControlJudgeState);
            EventMachine.Register(BattleEventID.EventID_UI2Pause, OnPause);
            EventMachine.Register(BattleEventID.EventID_UI2RobotCameraDigitalZoom, OnCameraDigitalZoom);
            EventMachine.Register(BattleEventID.EventID_UI2RobotInfraredRay, OnInfraredRay);
            EventMachine.Register(BattleEventID.EventID_UI2RobotAutoAimed, OnAutoAimed);
            EventMachine.Register(BattleEventID.EventID_UI2RobotCustomSkill, OnCustomSkill);
            EventMachine.Register(BattleEventID.EventID_MarkerEnable, OnMarkerEnable);
        }

        /// <summary>Leaving the match locks control and gun again, as the single player's end of play does.</summary>
        private void StopControls()
        {
            EventMachine.Unregister(BattleEventID.EventID_JudgeStateChange, OnControlJudgeState);
            EventMachine.Unregister(BattleEventID.EventID_UI2Pause, OnPause);
            EventMachine.Unregister(BattleEventID.EventID_UI2RobotCameraDigitalZoom, OnCameraDigitalZoom);
            EventMachine.Unregister(BattleEventID.EventID_UI2RobotInfraredRay, OnInfraredRay);
            EventMachine.Unregister(BattleEventID.EventID_UI2RobotAutoAimed, OnAutoAimed);
            EventMachine.Unregister(BattleEventID.EventID_UI2RobotCustomSkill, OnCustomSkill);
            EventMachine.Unregister(BattleEventID.EventID_MarkerEnable, OnMarkerEnable);
            mControlPlaying = false;
            LockControl();
        }

        /// <summary>Driving and firing are unlocked while the match plays (judge state 5) and no popup,
        /// settings or end pauses it.</summary>
        private void LockControl()
        {
            // Driving needs play and no pause, while the gun only needs play; while paused, the
            // gun stays unlocked.
            mController.ControlLock = !mControlPlaying || mControlPaused;
            mController.GunLock = !mControlPlaying;
        }

        private void OnControlJudgeState(params object[] args)
        {
            mControlPlaying = (int)args[0] == 5;
            LockControl();
        }

        private void OnPause(params object[] args)
        {
            mControlPaused = (bool)args[0];
            LockControl();
        }

        /// <summary>The zoom (400 or 100), smooth unless the view asks otherwise.</summary>
        private void OnCameraDigitalZoom(params object[] args)
        {
            // With no second argument, the zoom is smooth.
            mController.SendCameraDigitalZoom((int)args[0], args.Length < 2 || (bool)args[1]);
        }

        /// <summary>Skill A (0) or B (1): the skill chosen in the Battle settings, sent and cooling down.</summary>
        private void OnInfraredRay(params object[] args)
        {
            int skill = SettingManager.GetValue<int>("Battle", (int)args[0] == 0 ? "BattleSkillA" : "BattleSkillB");
            mController.SendInfraredRay(skill);
            InfraredRayCD((int)args[0], skill);
        }

        private void OnAutoAimed(params object[] args)
        {
            mController.SendUserConfirmAutoAim(BRIRERELDetectionType.Aim, (bool)args[0]);
        }

        /// <summary>Starts or stops the custom skill; the robot's answer goes to the view's callback.</summary>
        private void OnCustomSkill(params object[] args)
        {
            // args[1] is the view's callback; the same callback serves both start and stop.
            if ((bool)args[0]) mController.SendCustomSkill((global::System.Action<bool>)args[1]);
            else mController.StopCustomSkill((global::System.Action<bool>)args[1]);
        }

        private void OnMarkerEnable(params object[] args)
        {
            // The flag switches between multi-point marker detection and none.
            mController.SendDetectionEnable((bool)args[0] ? BRIRERELDetectionType.MarkerMultiPoint : BRIRERELDetectionType.NONE, (global::System.Action<bool>)args[1]);
        }

        #endregion

        [Command]
        private void CmdInit(int id, int teamID, int teamNum, string name, int avatarID, int colorID, int skillA, int skillB)
        {
            // Runs only on the server; these values stay there and are the identity the judge
            // reads.
            ID = id;
            TeamID = teamID;
            TeamNum = teamNum;
            Name = name;
            AvatarID = avatarID;
            ColorID = colorID;
            SkillAID = skillA;
            SkillBID = skillB;
        }

        [Command]
        private void CmdSetState(int value)
        {
            State = (state)value;
        }

        [Command]
        private void CmdHit(int attackerID, float damage)
        {
            FindObjectOfType<BattleJudgeArena>()?.Hit(this, attackerID, damage);
        }

        [Command]
        private void CmdJudgePlay(bool play)
        {
            // Only a player whose TeamID is -1 can start or stop the judge; requests from others
            // are ignored.
            if (TeamID == -1)
            {
                FindObjectOfType<BattleJudgeArena>()?.Play(play);
            }
        }

        #region UNET

        private const int kCmdCmdInit = 1406815203;
        private const int kCmdCmdSetState = -1213548740;
        private const int kCmdCmdHit = 610239517;
        private const int kCmdCmdJudgePlay = -2002358917;

        /// <summary>
        /// Each delegate reads its arguments in the order its CallCmd sender writes them, and the
        /// hashes must match between client and server.
        /// </summary>
        static BattlePlayer()
        {
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattlePlayer), kCmdCmdInit, (obj, reader) => ((BattlePlayer)obj).CmdInit(
                (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadString(),
                (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattlePlayer), kCmdCmdSetState, (obj, reader) => ((BattlePlayer)obj).CmdSetState((int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattlePlayer), kCmdCmdHit, (obj, reader) => ((BattlePlayer)obj).CmdHit((int)reader.ReadPackedUInt32(), reader.ReadSingle()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattlePlayer), kCmdCmdJudgePlay, (obj, reader) => ((BattlePlayer)obj).CmdJudgePlay(reader.ReadBoolean()));
            NetworkCRC.RegisterBehaviour("BattlePlayer", 0);
        }

        /// <summary>A command's message to the server; null on the server, where it runs at once.</summary>
        private NetworkWriter CommandWriter(int hash)
        {
            // On the server, including a host, no message is built; callers run the command body
            // directly.
            if (isServer)
            {
                return null;
            }
            NetworkWriter networkWriter = new NetworkWriter();
            // Header: a zero size that the send fills in, then UNet's command message type, then
            // the hash and this object's netId for lookup on the server.
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)hash);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            return networkWriter;
        }

        public void CallCmdInit(int id, int teamID, int teamNum, string name, int avatarID, int colorID, int skillA, int skillB)
        {
            NetworkWriter w = CommandWriter(kCmdCmdInit);
            // The write order must match the delegate's read order: three ints, the name, then
            // four ints.
            if (w == null) { CmdInit(id, teamID, teamNum, name, avatarID, colorID, skillA, skillB); return; }
            w.WritePackedUInt32((uint)id);
            w.WritePackedUInt32((uint)teamID);
            w.WritePackedUInt32((uint)teamNum);
            w.Write(name);
            w.WritePackedUInt32((uint)avatarID);
            w.WritePackedUInt32((uint)colorID);
            w.WritePackedUInt32((uint)skillA);
            w.WritePackedUInt32((uint)skillB);
            SendCommandInternal(w, 0, "CmdInit");
        }

        public void CallCmdSetState(int value)
        {
            NetworkWriter w = CommandWriter(kCmdCmdSetState);
            if (w == null) { CmdSetState(value); return; }
            w.WritePackedUInt32((uint)value);
            SendCommandInternal(w, 0, "CmdSetState");
        }

        public void CallCmdHit(int attackerID, float damage)
        {
            NetworkWriter w = CommandWriter(kCmdCmdHit);
            if (w == null) { CmdHit(attackerID, damage); return; }
            w.WritePackedUInt32((uint)attackerID);
            w.Write(damage);
            SendCommandInternal(w, 0, "CmdHit");
        }

        public void CallCmdJudgePlay(bool play)
        {
            NetworkWriter w = CommandWriter(kCmdCmdJudgePlay);
            if (w == null) { CmdJudgePlay(play); return; }
            w.Write(play);
            SendCommandInternal(w, 0, "CmdJudgePlay");
        }

        #endregion
    }
}
