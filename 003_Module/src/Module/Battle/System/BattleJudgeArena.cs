using System.Collections;
using System.Collections.Generic;
using System.Linq;
using COMMON;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
    /// <summary>
    /// The Arena's referee, on the server: after the preparation (JudgeReady) it runs the match
    /// clock, takes the hits the players' robots report (HP from the judge configuration, scores
    /// from the battle parameters: HitScore, KillScore, DeadScore), ranks the players, and ends
    /// the match when the time is up or one team is left standing. Every app then gets the results
    /// into BattleData/JudgeData, which the room's accounts view shows, and returns to the room.
    /// Every robot for itself: the winner is the first-ranked player's team.
    /// </summary>
    public class BattleJudgeArena : BattleJudge
    {
        /// <summary>A player's standing, as the apps write it into BattleData/JudgeData.</summary>
        protected class Record
        {
            public int ID, TeamID, TeamNum, AvatarID, ColorID, Kill, Death, Score, Rank;
            public string Name;
            public float HP, DamageDone;
        }

        private class Result
        {
            public int Time;
            public List<Record> Players;
        }

        protected readonly Dictionary<int, Record> mRecords = new Dictionary<int, Record>();
        private float mMaxHP;
        private Coroutine mRun;

        public override void ServerStart()
        {
            mRun = StartCoroutine(Run());
        }

        public override void ServerStop()
        {
            if (mRun != null)
            {
                StopCoroutine(mRun);
            }
        }

        IEnumerator Run()
        {
            yield return JudgeReady();
            int total = ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value") / 1000;
            mMaxHP = ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value");
            foreach (BattlePlayer player in GetAllPlayers<BattlePlayer>().Where(p => p.TeamID != -1))
            {
                mRecords[player.ID] = new Record { ID = player.ID, TeamID = player.TeamID, TeamNum = player.TeamNum, Name = player.Name, AvatarID = player.AvatarID, ColorID = player.ColorID, HP = mMaxHP };
                SyncRobotInfo(mRecords[player.ID]);
            }
            Rank();
            State = state.Playing;
            int elapsed = 0;
            while (elapsed < total && !Decided())
            {
                yield return new WaitForSeconds(1);
                if (mState != state.Playing)
                {
                    continue;
                }
                elapsed++;
                CallRpcTime(total - elapsed, elapsed);
            }
            State = state.GameEnd;
            CallRpcGameEnd(Winner(), JsonConvert.SerializeObject(new Result { Time = elapsed, Players = mRecords.Values.ToList() }));
            yield return new WaitForSeconds(5);
            CallRpcReturnToRoom();
        }

        private static int Param(string name)
        {
            return ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", name);
        }

        /// <summary>A hit on victim's armor, reported by its app, made by the robot attackerID.</summary>
        public void Hit(BattlePlayer victim, int attackerID, float damage)
        {
            if (mState != state.Playing || !mRecords.TryGetValue(victim.ID, out Record hurt) || hurt.HP <= 0)
            {
                return;
            }
            damage = Mathf.Min(damage, hurt.HP);
            hurt.HP -= damage;
            bool killed = hurt.HP <= 0;
            if (killed)
            {
                hurt.Death++;
                hurt.Score += Param("DeadScore");
            }
            if (mRecords.TryGetValue(attackerID, out Record attacker) && attacker != hurt)
            {
                attacker.DamageDone += damage * 100;
                attacker.Score += Param("HitScore");
                if (killed)
                {
                    attacker.Kill++;
                    attacker.Score += Param("KillScore");
                }
                CallRpcAttackSuccess(attacker.ID, damage, killed);
                SyncRobotInfo(attacker);
            }
            SyncRobotInfo(hurt);
            Rank();
        }

        /// <summary>The referee's play (true) or pause of the match.</summary>
        public void Play(bool play)
        {
            if (mState == state.Playing || mState == state.Pause)
            {
                State = play ? state.Playing : state.Pause;
                CallRpcJudgePlay(play);
            }
        }

        /// <summary>Decided when fewer than two teams have a robot left, of two or more.</summary>
        bool Decided()
        {
            return mRecords.Values.Select(r => r.TeamID).Distinct().Count() >= 2
                && mRecords.Values.Where(r => r.HP > 0).Select(r => r.TeamID).Distinct().Count() < 2;
        }

        protected virtual int Winner()
        {
            Record first = mRecords.Values.FirstOrDefault(r => r.Rank == 1);
            return first == null ? (int)ETeamType.ENone : first.TeamID;
        }

        void Rank()
        {
            var ranked = mRecords.Values.OrderByDescending(r => r.Score).ThenByDescending(r => r.DamageDone).ThenBy(r => r.ID).ToList();
            var message = new global::System.Text.StringBuilder();
            for (int i = 0; i < ranked.Count; i++)
            {
                Record r = ranked[i];
                r.Rank = i + 1;
                message.Append($"ID[{r.ID}]TeamID[{r.TeamID}]Rank[{r.Rank}]ColorID[{r.ColorID}]Name[{r.Name}]Score[{r.Score}]");
            }
            CallRpcRank(ranked.Count, message.ToString());
        }

        void SyncRobotInfo(Record r)
        {
            CallRpcSyncRobotInfo(r.ID, r.TeamID, r.HP, mMaxHP, r.Name, r.AvatarID, r.TeamNum, r.Score);
        }

        #region RPC Functions

        void RpcSyncRobotInfo(int id, int teamID, float hp, float maxHP, string name, int avatarID, int teamNum, int score)
        {
            EventMachine.SendEvent(BattleEventID.EventID_SycnRobotInfo, id, teamID, hp, maxHP, name, avatarID, teamNum);
            EventMachine.SendEvent(BattleTeamEventID.EventID_JudgeScore, id, teamID, score);
        }

        void RpcAttackSuccess(int id, float damage, bool kill)
        {
            EventMachine.SendEvent(BattleEventID.EventID_RobotAttackSuccess, id, damage);
            if (kill && Common.FindData("BattleData", "LocalPlayerData", "ID")?.GetValue<int>() == id)
            {
                EventMachine.SendEvent(BattleArenaEventID.EventID_KillSuccess);
                EventMachine.SendEvent(BattleTeamEventID.EventID_KillSuccess);
            }
        }

        void RpcTime(int remain, int elapsed)
        {
            TimeChanged(remain, elapsed);
        }

        protected virtual void TimeChanged(int remain, int elapsed)
        {
            EventMachine.SendEvent(BattleEventID.EventID_BattleTimeChange, remain);
        }

        void RpcRank(int count, string message)
        {
            EventMachine.SendEvent(BattleArenaEventID.EventID_UpdateRankUI, count, message);
        }

        /// <summary>The results into BattleData/JudgeData, then the end shown.</summary>
        void RpcGameEnd(int winnerTeam, string data)
        {
            Result result = JsonConvert.DeserializeObject<Result>(data);
            LOGIC.Data battle = LOGIC.DataPool.FindChild("BattleData");
            battle.DeleteChildData("JudgeData");
            LOGIC.Data judge = battle.CreatChildData("JudgeData", "JudgeData");
            judge.CreatChildData("Time", result.Time);
            int rank = -1;
            foreach (Record r in result.Players)
            {
                LOGIC.Data player = judge.CreatChildData("Player" + r.ID, r.ID);
                player.CreatChildData("TeamID", r.TeamID);
                player.CreatChildData("TeamNum", r.TeamNum);
                player.CreatChildData("HP", r.HP);
                player.CreatChildData("Name", r.Name);
                player.CreatChildData("AvatarID", r.AvatarID);
                player.CreatChildData("ColorID", r.ColorID);
                player.CreatChildData("DamageDone", r.DamageDone);
                player.CreatChildData("Kill", r.Kill);
                player.CreatChildData("KillCount", r.Kill);
                player.CreatChildData("Death", r.Death);
                player.CreatChildData("DeadCount", r.Death);
                player.CreatChildData("HoldCount", 0);
                player.CreatChildData("Score", r.Score);
                player.CreatChildData("Rank", r.Rank);
                player.CreatChildData("FinalRank", -1);
                player.CreatChildData("CurrentCheckPointID", 0);
                player.CreatChildData("CurrentCheckPointTime", 0);
                if (Common.FindData("BattleData", "LocalPlayerData", "ID")?.GetValue<int>() == r.ID)
                {
                    rank = r.Rank;
                }
            }
            EventMachine.SendEvent(BattleEventID.EventID_BattleEnd, winnerTeam);
            FinalRank(rank);
        }

        protected virtual void FinalRank(int rank)
        {
            EventMachine.SendEvent(BattleArenaEventID.EventID_ShowFinalRankUI, rank);
        }

        /// <summary>Each app's battle goes back to its room; the host's brings every app's
        /// scene back with it.</summary>
        void RpcReturnToRoom()
        {
            EventMachine.SendEvent(BattleEventID.EventID_ReturnToRoom);
        }

        void RpcJudgePlay(bool play)
        {
            EventMachine.SendEvent(BattleTeamEventID.EventID_JudgePlay, play);
        }

        #endregion

        #region UNET

        private const int kRpcRpcSyncRobotInfo = -504331839;
        private const int kRpcRpcAttackSuccess = 1978244105;
        private const int kRpcRpcTime = 428137752;
        private const int kRpcRpcRank = 428120451;
        private const int kRpcRpcGameEnd = -1650212087;
        private const int kRpcRpcReturnToRoom = 1293764533;
        private const int kRpcRpcJudgePlay = -1128813742;

        static BattleJudgeArena()
        {
            RegisterRpc(kRpcRpcSyncRobotInfo, (judge, r) => ((BattleJudgeArena)judge).RpcSyncRobotInfo((int)r.ReadPackedUInt32(), (int)r.ReadPackedUInt32(), r.ReadSingle(), r.ReadSingle(), r.ReadString(), (int)r.ReadPackedUInt32(), (int)r.ReadPackedUInt32(), (int)r.ReadPackedUInt32()));
            RegisterRpc(kRpcRpcAttackSuccess, (judge, r) => ((BattleJudgeArena)judge).RpcAttackSuccess((int)r.ReadPackedUInt32(), r.ReadSingle(), r.ReadBoolean()));
            RegisterRpc(kRpcRpcTime, (judge, r) => ((BattleJudgeArena)judge).RpcTime((int)r.ReadPackedUInt32(), (int)r.ReadPackedUInt32()));
            RegisterRpc(kRpcRpcRank, (judge, r) => ((BattleJudgeArena)judge).RpcRank((int)r.ReadPackedUInt32(), r.ReadString()));
            RegisterRpc(kRpcRpcGameEnd, (judge, r) => ((BattleJudgeArena)judge).RpcGameEnd((int)r.ReadPackedUInt32(), r.ReadString()));
            RegisterRpc(kRpcRpcReturnToRoom, (judge, r) => ((BattleJudgeArena)judge).RpcReturnToRoom());
            RegisterRpc(kRpcRpcJudgePlay, (judge, r) => ((BattleJudgeArena)judge).RpcJudgePlay(r.ReadBoolean()));
        }

        public void CallRpcSyncRobotInfo(int id, int teamID, float hp, float maxHP, string name, int avatarID, int teamNum, int score)
        {
            NetworkWriter w = RpcWriter(kRpcRpcSyncRobotInfo);
            if (w == null) return;
            w.WritePackedUInt32((uint)id);
            w.WritePackedUInt32((uint)teamID);
            w.Write(hp);
            w.Write(maxHP);
            w.Write(name);
            w.WritePackedUInt32((uint)avatarID);
            w.WritePackedUInt32((uint)teamNum);
            w.WritePackedUInt32((uint)score);
            SendRPCInternal(w, 0, "RpcSyncRobotInfo");
        }

        public void CallRpcAttackSuccess(int id, float damage, bool kill)
        {
            NetworkWriter w = RpcWriter(kRpcRpcAttackSuccess);
            if (w == null) return;
            w.WritePackedUInt32((uint)id);
            w.Write(damage);
            w.Write(kill);
            SendRPCInternal(w, 0, "RpcAttackSuccess");
        }

        public void CallRpcTime(int remain, int elapsed)
        {
            NetworkWriter w = RpcWriter(kRpcRpcTime);
            if (w == null) return;
            w.WritePackedUInt32((uint)remain);
            w.WritePackedUInt32((uint)elapsed);
            SendRPCInternal(w, 0, "RpcTime");
        }

        public void CallRpcRank(int count, string message)
        {
            NetworkWriter w = RpcWriter(kRpcRpcRank);
            if (w == null) return;
            w.WritePackedUInt32((uint)count);
            w.Write(message);
            SendRPCInternal(w, 0, "RpcRank");
        }

        public void CallRpcGameEnd(int winnerTeam, string data)
        {
            NetworkWriter w = RpcWriter(kRpcRpcGameEnd);
            if (w == null) return;
            w.WritePackedUInt32((uint)winnerTeam);
            w.Write(data);
            SendRPCInternal(w, 0, "RpcGameEnd");
        }

        public void CallRpcReturnToRoom()
        {
            NetworkWriter w = RpcWriter(kRpcRpcReturnToRoom);
            if (w == null) return;
            SendRPCInternal(w, 0, "RpcReturnToRoom");
        }

        public void CallRpcJudgePlay(bool play)
        {
            NetworkWriter w = RpcWriter(kRpcRpcJudgePlay);
            if (w == null) return;
            w.Write(play);
            SendRPCInternal(w, 0, "RpcJudgePlay");
        }

        #endregion
    }

    /// <summary>Team battle's referee: the Arena's rules, and the winner is the team with the
    /// higher total score (a draw, ETeamType.ENone, on equal scores).</summary>
    public class BattleJudgeTeam : BattleJudgeArena
    {
        protected override int Winner()
        {
            var teams = mRecords.Values.GroupBy(r => r.TeamID).Select(g => new { Team = g.Key, Score = g.Sum(r => r.Score) }).OrderByDescending(t => t.Score).ToList();
            if (teams.Count == 0 || teams.Count > 1 && teams[0].Score == teams[1].Score)
            {
                return (int)ETeamType.ENone;
            }
            return teams[0].Team;
        }
    }

    /// <summary>The race's referee: the Arena's clock and hits; the race view counts time up in
    /// milliseconds, and a race no one finished (no checkpoints are judged here) ranks no one.</summary>
    public class BattleJudgeRace : BattleJudgeArena
    {
        protected override void TimeChanged(int remain, int elapsed)
        {
            EventMachine.SendEvent(BattleEventID.EventID_BattleTimeChange, (long)elapsed * 1000);
        }

        protected override void FinalRank(int rank)
        {
            EventMachine.SendEvent(BattleRaceEventID.EventID_ShowFinalRankUI, -1);
        }
    }
}
