/*
 * Relays a local robot's battle events to the Arena judge on the server, and applies the judge's
 * verdicts back to the robot. StartRules and StopRules pair each robot listener and event with its
 * removal. The robot's buff, HP and marker reports are forwarded as commands only while the match
 * is being played. The Cmd methods run on the server and pass each report to the scene's
 * BattleJudgeArena. When no BattleJudgeArena exists, the report is dropped. The CallCmd senders
 * serialize arguments in the same order that RegisterRules reads them.
 */
using System.Collections.Generic;
using BRIREREL;
using COMMON;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// The rules' part of a player's robot: its own app reports to the judge what its robot reports
    /// as the single player reads it (its buffs, its HP, the markers it sees) and the FPV's random
    /// skill; it shows its own stronghold frames and infrared skill cooldowns, and puts its robot
    /// in the dead and revived states the judge tells of.
    /// </summary>
    public partial class BattlePlayer
    {
        /// <summary>The skills 1101-1104 by their names in the skill and battle parameter tables.</summary>
        internal static readonly string[] kSkillNames = { "Blindness", "Vertigo", "Invincible", "SpeedUp" };

        private void StartRules()
        {
            mController.AddListener(BRIRERELKeys.RobomasterBuffActive, OnBuff, this);
            mController.AddListener(BRIRERELKeys.RobomasterSystemCurrentHP, OnHP, this);
            mController.AddListener(BRIRERELKeys.VisionMarker, OnMarkers, this);
            EventMachine.Register(BattleEventID.EventID_SendRandomSkill, OnUseSkill);
            EventMachine.Register(BattleEventID.EventID_SendRandomSkillUI, OnRandomSkillSent);
            // The Arena and team event ids for death and revival both drive the same handlers.
            EventMachine.Register(BattleArenaEventID.EventID_RobotDead, OnDead);
            EventMachine.Register(BattleTeamEventID.EventID_RobotDead, OnDead);
            EventMachine.Register(BattleArenaEventID.EventID_RobotRevive, OnRevive);
            EventMachine.Register(BattleTeamEventID.EventID_RobotRevive, OnRevive);
        }

        private void StopRules()
        {
            mController.RemoveListener(BRIRERELKeys.RobomasterBuffActive, OnBuff, this);
            mController.RemoveListener(BRIRERELKeys.RobomasterSystemCurrentHP, OnHP, this);
            mController.RemoveListener(BRIRERELKeys.VisionMarker, OnMarkers, this);
            EventMachine.Unregister(BattleEventID.EventID_SendRandomSkill, OnUseSkill);
            EventMachine.Unregister(BattleEventID.EventID_SendRandomSkillUI, OnRandomSkillSent);
            EventMachine.Unregister(BattleArenaEventID.EventID_RobotDead, OnDead);
            EventMachine.Unregister(BattleTeamEventID.EventID_RobotDead, OnDead);
            EventMachine.Unregister(BattleArenaEventID.EventID_RobotRevive, OnRevive);
            EventMachine.Unregister(BattleTeamEventID.EventID_RobotRevive, OnRevive);
        }

        /// <summary>A buff of the robot's: args are the sender, the buff, its skill and whether it is on.</summary>
        private void OnBuff(params object[] args)
        {
            // mIsPlaying is set from the judge's state in BattlePlayer, so reports made outside
            // play never reach the server.
            if (mIsPlaying)
            {
                // The argument order changes from the robot's (sender, buff, skill, on) to the
                // command's (buff, on, sender); the skill at args[2] is not sent.
                CallCmdBuff((int)args[1], (bool)args[3], (int)args[0]);
            }
        }

        private void OnHP(params object[] args)
        {
            if (mIsPlaying)
            {
                CallCmdReportHP((float)args[0]);
            }
        }

        /// <summary>The markers the robot sees; a stronghold's frame is its own app's.</summary>
        private void OnMarkers(params object[] args)
        {
            // A payload that is not a list of vision rects is ignored.
            if (!mIsPlaying || !(args[0] is List<BRIRERELVisionRect> markers))
            {
                return;
            }
            foreach (BRIRERELVisionRect marker in markers)
            {
                // Marker ids A to D are strongholds; this app's view gets their frames locally.
                if (marker.Info >= (int)EMarkerId.EMarkerId_A && marker.Info <= (int)EMarkerId.EMarkerId_D)
                {
                    EventMachine.SendEvent(BattleTeamEventID.EventID_GetStrongholdMarker, marker.Info, marker);
                }
                // Every marker, strongholds included, goes to the judge as its own command, so one
                // report with n markers sends n commands.
                CallCmdSighted(marker.Info, marker.X, marker.Y, marker.Width, marker.Height);
            }
        }

        private void OnUseSkill(params object[] args)
        {
            CallCmdUseSkill();
        }

        /// <summary>The judge let this player use its random skill: the robot carries it out, as skills A and B.</summary>
        private void OnRandomSkillSent(params object[] args)
        {
            mController.SendInfraredRay((int)args[0]);
        }

        /// <summary>An infrared skill (0 A, 1 B) fired: its cooldown, in seconds, from the skill table.</summary>
        private void InfraredRayCD(int index, int skill)
        {
            // Only ids 1101 to 1104 have a cooldown here; other skills send no cooldown event.
            if (skill >= 1101 && skill <= 1104)
            {
                // The id picks the name by offset: 1103 gives index 2, which is Invincible. The
                // table's cd is in milliseconds, so a cd of 5000 is sent as 5 seconds.
                int cd = ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "SkillConfiguration", kSkillNames[skill - 1101], "cd");
                EventMachine.SendEvent(CommonEventID.Event_RobotInfraredRaySkillCD, index, cd / 1000f);
            }
        }

        private void OnDead(params object[] args)
        {
            mController.SetRobotState(RobotState.Dead);
        }

        private void OnRevive(params object[] args)
        {
            mController.SetRobotState(RobotState.ReviveWithWudi);
        }

        [Command]
        private void CmdBuff(int buffID, bool add, int senderID)
        {
            // On the server, the judge is found by a scene search on each command.
            FindObjectOfType<BattleJudgeArena>()?.Buff(this, buffID, add, senderID);
        }

        [Command]
        private void CmdReportHP(float hp)
        {
            FindObjectOfType<BattleJudgeArena>()?.ReportHP(this, hp);
        }

        [Command]
        private void CmdSighted(int info, float x, float y, float width, float height)
        {
            FindObjectOfType<BattleJudgeArena>()?.Sighted(this, new BRIRERELVisionRect { Info = info, X = x, Y = y, Width = width, Height = height });
        }

        [Command]
        private void CmdUseSkill()
        {
            FindObjectOfType<BattleJudgeArena>()?.UseSkill(this);
        }

        #region UNET

        private const int kCmdCmdBuff = 1587342331;
        private const int kCmdCmdReportHP = -735010272;
        private const int kCmdCmdSighted = 209845113;
        private const int kCmdCmdUseSkill = -1460271685;

        /// <summary>
        /// Its initialiser runs the registrations during BattlePlayer's static initialisation,
        /// alongside the static constructor's; the stored value is never read.
        /// </summary>
        private static readonly bool sRulesRegistered = RegisterRules();

        private static bool RegisterRules()
        {
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattlePlayer), kCmdCmdBuff, (obj, reader) => ((BattlePlayer)obj).CmdBuff((int)reader.ReadPackedUInt32(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattlePlayer), kCmdCmdReportHP, (obj, reader) => ((BattlePlayer)obj).CmdReportHP(reader.ReadSingle()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattlePlayer), kCmdCmdSighted, (obj, reader) => ((BattlePlayer)obj).CmdSighted((int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));
            NetworkBehaviour.RegisterCommandDelegate(typeof(BattlePlayer), kCmdCmdUseSkill, (obj, reader) => ((BattlePlayer)obj).CmdUseSkill());
            return true;
        }

        public void CallCmdBuff(int buffID, bool add, int senderID)
        {
            NetworkWriter w = CommandWriter(kCmdCmdBuff);
            // On the server, CommandWriter returns null and the command body runs directly, so a
            // host's own reports reach the judge without a message.
            if (w == null) { CmdBuff(buffID, add, senderID); return; }
            w.WritePackedUInt32((uint)buffID);
            w.Write(add);
            w.WritePackedUInt32((uint)senderID);
            SendCommandInternal(w, 0, "CmdBuff");
        }

        public void CallCmdReportHP(float hp)
        {
            NetworkWriter w = CommandWriter(kCmdCmdReportHP);
            if (w == null) { CmdReportHP(hp); return; }
            w.Write(hp);
            SendCommandInternal(w, 0, "CmdReportHP");
        }

        public void CallCmdSighted(int info, float x, float y, float width, float height)
        {
            NetworkWriter w = CommandWriter(kCmdCmdSighted);
            if (w == null) { CmdSighted(info, x, y, width, height); return; }
            w.WritePackedUInt32((uint)info);
            w.Write(x);
            w.Write(y);
            w.Write(width);
            w.Write(height);
            SendCommandInternal(w, 0, "CmdSighted");
        }

        public void CallCmdUseSkill()
        {
            NetworkWriter w = CommandWriter(kCmdCmdUseSkill);
            if (w == null) { CmdUseSkill(); return; }
            SendCommandInternal(w, 0, "CmdUseSkill");
        }

        #endregion
    }
}
