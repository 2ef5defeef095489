/*
 * Referees an Arena match on the server and mirrors its events to every app. Run waits for the
 * preparation, makes one Record per player that has a team, then ticks once per played second
 * until the time is up, Decided or Ended says stop, and finally sends the results as JSON and,
 * five seconds later, the return to the room. Reports from players' apps (Hit, ReportHP, Sighted,
 * UseSkill) change the shared Records only while playing and push updates through the CallRpc
 * methods. These write their arguments in a fixed order that the handlers registered in the static
 * constructor read back. BattleJudgeTeam and BattleJudgeRace reuse this loop and override its
 * hooks (Started, Second, Ended, Marker, Winner, FinalRank).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRIREREL;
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
    /// The rules the match views show run here too (the players' apps report their robots' buffs,
    /// HP and marker sightings): a robot at HP 0 is dead, injured for DeadToInjured seconds, then
    /// revives at the reviver marker, invincible for ReviveGodTime; a skill box marker gives a
    /// random skill, used from the FPV and cooling down RadomSkillCd seconds; each event reaches
    /// every app (or the one player it is about) through RpcRelay.
    /// </summary>
    public class BattleJudgeArena : BattleJudge
    {
        /// <summary>A player's standing, as the apps write it into BattleData/JudgeData.</summary>
        protected class Record
        {
            public int ID, TeamID, TeamNum, AvatarID, ColorID, Kill, Death, Score, Rank;
            public string Name;
            public float HP, DamageDone;
            /// <summary>
            /// FinalRank stays -1 until a race finish sets it; Lap and Next start at 1, the first
            /// lap and the first checkpoint expected; Skill 0 means no random skill held, otherwise
            /// it is a skill ID from 1101 up.
            /// </summary>
            public int FinalRank = -1, CheckPoints, CheckPointTime, HoldCount, Lap = 1, Next = 1, Skill;
            /// <summary>
            /// Injured turns true only when the Injured countdown ends, and only then does the
            /// reviver marker revive the robot; SkillCooling blocks a new skill box while SkillCD
            /// runs.
            /// </summary>
            public bool Injured, SkillCooling;
            /// <summary>
            /// A deadline on the mPlayTime clock: Hit ignores the robot while Invincible is greater
            /// than mPlayTime.
            /// </summary>
            public float Invincible;
        }

        /// <summary>
        /// The payload of the match end, serialized to JSON on the server and read back by
        /// RpcGameEnd on each app; Time is the number of played seconds.
        /// </summary>
        private class Result
        {
            public int Time, BlueStrongHoldCount, RedStrongHoldCount;
            public List<Record> Players;
        }

        /// <summary>
        /// Keyed by player ID and filled once in Run, so a player without a team, or one who joins
        /// later, has no Record and every report about them is dropped.
        /// </summary>
        protected readonly Dictionary<int, Record> mRecords = new Dictionary<int, Record>();
        /// <summary>
        /// Read from the judge configuration when the match starts; each robot starts at it and a
        /// revive restores it.
        /// </summary>
        private float mMaxHP;
        private Coroutine mRun;
        /// <summary>Seconds played (pauses left out), the clock of checkpoints and invincibility.</summary>
        protected float mPlayTime;

        private void Update()
        {
            // Only played time counts, so a pause stops both the checkpoint times and the running
            // out of invincibility.
            if (mState == state.Playing)
            {
                mPlayTime += Time.deltaTime;
            }
        }

        public override void ServerStart()
        {
            // The handle is kept so ServerStop can stop the match loop; the skill and injury
            // coroutines are started separately.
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
            // The configured time is in milliseconds, and integer division drops the remainder:
            // 180000 gives 180 seconds, 1500 gives 1.
            int total = ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value") / 1000;
            mMaxHP = ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "MaxHP", "value");
            // Players with TeamID -1 get no Record, and each Record's HP starts at the maximum;
            // SyncRobotInfo tells every app the robot's start values.
            foreach (BattlePlayer player in GetAllPlayers<BattlePlayer>().Where(p => p.TeamID != -1))
            {
                mRecords[player.ID] = new Record { ID = player.ID, TeamID = player.TeamID, TeamNum = player.TeamNum, Name = player.Name, AvatarID = player.AvatarID, ColorID = player.ColorID, HP = mMaxHP };
                SyncRobotInfo(mRecords[player.ID]);
            }
            // Ranks are sent once before play so every rank view starts filled, all tied at score
            // 0 and ordered by ID.
            Rank();
            State = state.Playing;
            Started();
            int elapsed = 0;
            // The checks run before each wait, so a match Decided or Ended by a report ends at the
            // next tick, at most a second later.
            while (elapsed < total && !Decided() && !Ended())
            {
                yield return new WaitForSeconds(1);
                // While paused the loop still wakes every second but counts nothing, so the clock
                // resumes where it stopped.
                if (mState != state.Playing)
                {
                    continue;
                }
                elapsed++;
                CallRpcTime(total - elapsed, elapsed);
                Second();
            }
            State = state.GameEnd;
            // Held is asked for both teams here; the base gives 0 and only the Team judge counts
            // strongholds.
            CallRpcGameEnd(Winner(), JsonConvert.SerializeObject(new Result { Time = elapsed, BlueStrongHoldCount = Held(ETeamType.EBlue), RedStrongHoldCount = Held(ETeamType.ERed), Players = mRecords.Values.ToList() }));
            yield return new WaitForSeconds(5);
            CallRpcReturnToRoom();
        }

        /// <summary>
        /// Param reads integer battle parameters (scores, skill switches), Seconds reads the same
        /// table as floats (durations).
        /// </summary>
        private static int Param(string name)
        {
            return ConfigurationManager.GetValue<int>("BattleParamConfigurationData", "battleParam", name);
        }

        protected static float Seconds(string name)
        {
            return ConfigurationManager.GetValue<float>("BattleParamConfigurationData", "battleParam", name);
        }

        /// <summary>A value of the host's room settings (BattleData/LocalJudgeData), or otherwise when unset.</summary>
        protected static T Room<T>(string key, T otherwise)
        {
            var node = Common.FindData("BattleData", "LocalJudgeData", key);
            return node == null ? otherwise : node.GetValue<T>();
        }

        /// <summary>The match has begun: the mode's panels are set up.</summary>
        protected virtual void Started() { }

        /// <summary>A second of play has passed.</summary>
        protected virtual void Second() { }

        /// <summary>The mode's own end, before the time is up.</summary>
        protected virtual bool Ended() { return false; }

        /// <summary>The number of strongholds team holds at the end (Team).</summary>
        protected virtual int Held(ETeamType team) { return 0; }

        /// <summary>Whether a dead robot may revive (the Team room can turn it off).</summary>
        protected virtual bool Revives { get { return true; } }

        /// <summary>
        /// The dead and injury events are virtual so the Team judge can send them under its own
        /// event IDs to its own views.
        /// </summary>
        protected virtual global::System.Enum DeadID { get { return BattleArenaEventID.EventID_RobotDead; } }
        protected virtual global::System.Enum InjuredID { get { return BattleArenaEventID.EventID_BadInjuredCD; } }

        protected virtual void Revived(Record r, BRIRERELVisionRect marker)
        {
            // Only the revived robot's app is told, with the reviver marker it saw.
            CallRpcRelay(r.ID, BattleArenaEventID.EventID_RobotRevive, marker);
        }

        /// <summary>A marker the mode judges (checkpoints, strongholds), seen by r's robot.</summary>
        protected virtual void Marker(Record r, BRIRERELVisionRect marker) { }

        /// <summary>The robot's own HP report: a drop counts as damage with no attacker.</summary>
        public void ReportHP(BattlePlayer player, float hp)
        {
            // Only a drop passes; the -1 attacker matches no Record, so the damage goes to the
            // victim alone and no one is credited.
            if (mRecords.TryGetValue(player.ID, out Record r) && hp < r.HP)
            {
                Hit(player, -1, r.HP - hp);
            }
        }

        public void Buff(BattlePlayer player, int buffID, bool add, int senderID)
        {
            if (mState == state.Playing || mState == state.Pause)
            {
                // Buffs change no Record; they are passed to every app, during play or pause, with
                // the robot's ID and team and the sender.
                CallRpcRelay(-1, BattleEventID.EventID_RobotBuff, buffID, add, player.ID, player.TeamID, senderID);
            }
        }

        /// <summary>A marker player's robot sees: the reviver for a robot waiting to revive, a skill
        /// box for a robot holding no skill, else the mode's.</summary>
        public void Sighted(BattlePlayer player, BRIRERELVisionRect marker)
        {
            if (mState != state.Playing || !mRecords.TryGetValue(player.ID, out Record r))
            {
                return;
            }
            // A reviver seen by a live robot or by one still counting down its injury falls
            // through to the next checks.
            if (marker.Info == (int)EMarkerId.EMarkerId_Reviver && r.HP <= 0 && r.Injured)
            {
                r.HP = mMaxHP;
                r.Injured = false;
                // Invincibility is measured from the current played time, e.g. revived at 42.5 s
                // with ReviveGodTime 3 the robot takes no hits until 45.5 s.
                r.Invincible = mPlayTime + Seconds("ReviveGodTime");
                Revived(r, marker);
                SyncRobotInfo(r);
            }
            else if (marker.Info == (int)EMarkerId.EMarkerId_RandSkill && r.HP > 0 && r.Skill == 0 && !r.SkillCooling)
            {
                var skills = new List<int>();
                for (int i = 0; i < BattlePlayer.kSkillNames.Length; i++)
                {
                    // Each skill switched on by its "Enable" parameter adds a candidate ID: the
                    // skill at index i becomes 1101 + i.
                    if (Param(BattlePlayer.kSkillNames[i] + "Enable") == 1) skills.Add(1101 + i);
                }
                // With every skill switched off the box gives nothing and the robot may try
                // another box later.
                if (skills.Count == 0) return;
                r.Skill = skills[Random.Range(0, skills.Count)];
                CallRpcRelay(r.ID, BattleEventID.EventID_GetRandomSkillUI, marker, r.Skill);
                // The skill ID minus 1101 is cast to the public screen's message type, so its
                // values must follow the order of kSkillNames.
                CallRpcRelay(-1, BattleEventID.EventID_PublicScreenInfo, (BattlePublicScreenInfoType)(r.Skill - 1101), r.Name, Colour(r));
            }
            else if (r.HP > 0)
            {
                // A dead robot's other sightings are ignored, so it takes no checkpoints or
                // strongholds.
                Marker(r, marker);
            }
        }

        /// <summary>The FPV's random skill button: the skill held is used and cools down.</summary>
        public void UseSkill(BattlePlayer player)
        {
            if (mState == state.Playing && mRecords.TryGetValue(player.ID, out Record r) && r.Skill != 0 && r.HP > 0)
            {
                CallRpcRelay(r.ID, BattleEventID.EventID_SendRandomSkillUI, r.Skill);
                StartCoroutine(SkillCD(r, r.Skill));
                // The skill is cleared after the coroutine starts with its ID, so the cooldown
                // view still knows which skill cools down.
                r.Skill = 0;
            }
        }

        IEnumerator SkillCD(Record r, int skill)
        {
            r.SkillCooling = true;
            float cd = Seconds("RadomSkillCd");
            // The view gets t at every whole second and once at the end: with cd 2.5 it sends 0,
            // 1, 2 and 2.5, waiting 1, 1 and 0.5 seconds; with cd 0 it sends 0 only and cooldown
            // ends at once.
            for (float t = 0; ; t = Mathf.Min(t + 1, cd))
            {
                CallRpcRelay(r.ID, BattleEventID.EventID_RandomSKillCDUI, t, cd, skill);
                if (t >= cd) break;
                yield return new WaitForSeconds(Mathf.Min(1, cd - t));
            }
            r.SkillCooling = false;
        }

        /// <summary>The dead robot's injury countdown, after which it may revive.</summary>
        IEnumerator Injured(Record r)
        {
            // The robot's app gets total + 1 updates over total seconds: DeadToInjured 3 sends 0,
            // 1, 2 and 3, three seconds apart in all.
            int total = Mathf.RoundToInt(Seconds("DeadToInjured"));
            for (int t = 0; t <= total; t++)
            {
                CallRpcRelay(r.ID, InjuredID, t, total);
                if (t < total) yield return new WaitForSeconds(1);
            }
            // From here the reviver marker can revive the robot in Sighted.
            r.Injured = true;
        }

        protected static Color Colour(Record r)
        {
            // ColorID indexes the shared player colour table directly.
            return GlobeValue.CommonPlayerUIColors[r.ColorID];
        }

        /// <summary>A hit on victim's armor, reported by its app, made by the robot attackerID.</summary>
        public void Hit(BattlePlayer victim, int attackerID, float damage)
        {
            // Hits on a dead robot, an invincible one, an unknown player, or outside play are
            // dropped whole, with no scores and no events.
            if (mState != state.Playing || !mRecords.TryGetValue(victim.ID, out Record hurt) || hurt.HP <= 0 || hurt.Invincible > mPlayTime)
            {
                return;
            }
            // Damage is capped at the HP left, so the attacker is credited only what was taken: HP
            // 30 hit for 50 counts 30 and kills.
            damage = Mathf.Min(damage, hurt.HP);
            hurt.HP -= damage;
            bool killed = hurt.HP <= 0;
            if (killed)
            {
                hurt.Death++;
                hurt.Score += Param("DeadScore");
            }
            // A robot that hits itself gets no credit, but its HP still drops and its death still
            // counts.
            if (mRecords.TryGetValue(attackerID, out Record attacker) && attacker != hurt)
            {
                // DamageDone is stored scaled by 100, and is the rank's second key after score.
                attacker.DamageDone += damage * 100;
                attacker.Score += Param("HitScore");
                if (killed)
                {
                    attacker.Kill++;
                    attacker.Score += Param("KillScore");
                }
                CallRpcAttackSuccess(attacker.ID, damage, killed);
                SyncRobotInfo(attacker);
                if (killed)
                {
                    CallRpcRelay(-1, BattleEventID.EventID_PublicScreenInfo, BattlePublicScreenInfoType.Kill, attacker.Name, Colour(attacker), hurt.Name, Colour(hurt));
                }
            }
            // The victim's update goes out even with no attacker, so every app sees the new HP.
            SyncRobotInfo(hurt);
            if (killed)
            {
                CallRpcRelay(hurt.ID, DeadID);
                // Where revives are off the robot stays at HP 0, which is what Decided counts.
                if (Revives)
                {
                    StartCoroutine(Injured(hurt));
                }
            }
            // Every accepted hit re-ranks all players and sends the new ranks.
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

        /// <summary>Decided, where the dead stay dead, when fewer than two teams have a robot left, of two or more.</summary>
        bool Decided()
        {
            // Counts only teams with Records: with blue and red both present, the match is decided
            // once every robot of one of them is at HP 0; a single-team match is never decided
            // this way.
            return !Revives && mRecords.Values.Select(r => r.TeamID).Distinct().Count() >= 2
                && mRecords.Values.Where(r => r.HP > 0).Select(r => r.TeamID).Distinct().Count() < 2;
        }

        protected virtual int Winner()
        {
            // Rank 1 always exists when there are Records, since Rank numbers them 1 to n; with
            // none the winner is ENone.
            Record first = mRecords.Values.FirstOrDefault(r => r.Rank == 1);
            return first == null ? (int)ETeamType.ENone : first.TeamID;
        }

        void Rank()
        {
            // Ties on score go to more damage done, then the lower ID, so ranks are always
            // distinct.
            var ranked = mRecords.Values.OrderByDescending(r => r.Score).ThenByDescending(r => r.DamageDone).ThenBy(r => r.ID).ToList();
            var message = new global::System.Text.StringBuilder();
            for (int i = 0; i < ranked.Count; i++)
            {
                Record r = ranked[i];
                r.Rank = i + 1;
                // The rank view receives one bracketed field list per player, in rank order, with
                // the count sent beside it.
                message.Append($"ID[{r.ID}]TeamID[{r.TeamID}]Rank[{r.Rank}]ColorID[{r.ColorID}]Name[{r.Name}]Score[{r.Score}]");
            }
            CallRpcRank(ranked.Count, message.ToString());
        }

        void SyncRobotInfo(Record r)
        {
            // The maximum HP is sent with every update so each app's HP bar can scale against it.
            CallRpcSyncRobotInfo(r.ID, r.TeamID, r.HP, mMaxHP, r.Name, r.AvatarID, r.TeamNum, r.Score);
        }

        #region RPC Functions

        void RpcSyncRobotInfo(int id, int teamID, float hp, float maxHP, string name, int avatarID, int teamNum, int score)
        {
            // The score goes out in a separate event, so views that show only HP and name ignore
            // it.
            EventMachine.SendEvent(BattleEventID.EventID_SycnRobotInfo, id, teamID, hp, maxHP, name, avatarID, teamNum);
            EventMachine.SendEvent(BattleTeamEventID.EventID_JudgeScore, id, teamID, score);
        }

        void RpcAttackSuccess(int id, float damage, bool kill)
        {
            EventMachine.SendEvent(BattleEventID.EventID_RobotAttackSuccess, id, damage);
            // Every app learns of the hit, but the kill success events reach only the attacker's
            // own app, found by comparing its local player ID.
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
            // Any results of an earlier match are removed first, so the accounts view reads only
            // this one.
            battle.DeleteChildData("JudgeData");
            LOGIC.Data judge = battle.CreatChildData("JudgeData", "JudgeData");
            judge.CreatChildData("Time", result.Time);
            judge.CreatChildData("BlueStrongHoldCount", result.BlueStrongHoldCount);
            judge.CreatChildData("RedStrongHoldCount", result.RedStrongHoldCount);
            judge.CreatChildData("WinTeam", winnerTeam);
            // Stays -1 when the local player has no Record, such as one without a team, and
            // FinalRank then shows -1.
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
                player.CreatChildData("HoldCount", r.HoldCount);
                player.CreatChildData("Score", r.Score);
                player.CreatChildData("Rank", r.Rank);
                player.CreatChildData("FinalRank", r.FinalRank);
                player.CreatChildData("CurrentCheckPointID", r.CheckPoints);
                player.CreatChildData("CurrentCheckPointTime", r.CheckPointTime);
                // Only the local player's rank is kept; FinalRankOf lets the race give the finish
                // order instead of the score rank.
                if (Common.FindData("BattleData", "LocalPlayerData", "ID")?.GetValue<int>() == r.ID)
                {
                    rank = FinalRankOf(r);
                }
            }
            EventMachine.SendEvent(BattleEventID.EventID_BattleEnd, winnerTeam);
            FinalRank(rank);
        }

        protected virtual int FinalRankOf(Record r)
        {
            return r.Rank;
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

        /// <summary>An event of the rules, to every app (to -1) or to the app of the player it is about.</summary>
        void RpcRelay(int to, global::System.Enum id, object[] args)
        {
            // Every app receives every relay and filters it itself by the local player ID.
            if (to == -1 || Common.FindData("BattleData", "LocalPlayerData", "ID")?.GetValue<int>() == to)
            {
                EventMachine.SendEvent(id, args);
            }
        }

        #endregion

        #region UNET

        /// <summary>
        /// Each ID tags one RPC on the wire and selects the handler the static constructor
        /// registered for it.
        /// </summary>
        private const int kRpcRpcSyncRobotInfo = -504331839;
        private const int kRpcRpcAttackSuccess = 1978244105;
        private const int kRpcRpcTime = 428137752;
        private const int kRpcRpcRank = 428120451;
        private const int kRpcRpcGameEnd = -1650212087;
        private const int kRpcRpcReturnToRoom = 1293764533;
        private const int kRpcRpcJudgePlay = -1128813742;
        private const int kRpcRpcRelay = 1718470259;
        /// <summary>
        /// A relayed event ID is sent as its type's index in this array plus its numeric value, so
        /// sender and receivers must share this order.
        /// </summary>
        private static readonly global::System.Type[] kRelayIDs = { typeof(BattleEventID), typeof(BattleArenaEventID), typeof(BattleTeamEventID), typeof(BattleRaceEventID) };

        /// <summary>
        /// Each handler reads the fields in exactly the order and encoding its CallRpc method
        /// writes them; packed and fixed-size ints cannot be swapped.
        /// </summary>
        static BattleJudgeArena()
        {
            RegisterRpc(kRpcRpcSyncRobotInfo, (judge, r) => ((BattleJudgeArena)judge).RpcSyncRobotInfo((int)r.ReadPackedUInt32(), (int)r.ReadPackedUInt32(), r.ReadSingle(), r.ReadSingle(), r.ReadString(), (int)r.ReadPackedUInt32(), (int)r.ReadPackedUInt32(), (int)r.ReadPackedUInt32()));
            RegisterRpc(kRpcRpcAttackSuccess, (judge, r) => ((BattleJudgeArena)judge).RpcAttackSuccess((int)r.ReadPackedUInt32(), r.ReadSingle(), r.ReadBoolean()));
            RegisterRpc(kRpcRpcTime, (judge, r) => ((BattleJudgeArena)judge).RpcTime((int)r.ReadPackedUInt32(), (int)r.ReadPackedUInt32()));
            RegisterRpc(kRpcRpcRank, (judge, r) => ((BattleJudgeArena)judge).RpcRank((int)r.ReadPackedUInt32(), r.ReadString()));
            RegisterRpc(kRpcRpcGameEnd, (judge, r) => ((BattleJudgeArena)judge).RpcGameEnd((int)r.ReadPackedUInt32(), r.ReadString()));
            RegisterRpc(kRpcRpcReturnToRoom, (judge, r) => ((BattleJudgeArena)judge).RpcReturnToRoom());
            RegisterRpc(kRpcRpcJudgePlay, (judge, r) => ((BattleJudgeArena)judge).RpcJudgePlay(r.ReadBoolean()));
            RegisterRpc(kRpcRpcRelay, (judge, r) => ((BattleJudgeArena)judge).RpcRelay((int)r.ReadPackedUInt32(), ReadRelayID(r), ReadRelayArgs(r)));
        }

        private static global::System.Enum ReadRelayID(NetworkReader r)
        {
            // The number rebuilds a typed enum value, so EventMachine gets the same ID the server
            // passed.
            global::System.Type type = kRelayIDs[r.ReadPackedUInt32()];
            return (global::System.Enum)global::System.Enum.ToObject(type, (int)r.ReadPackedUInt32());
        }

        /// <summary>The arguments of a relayed event, each after its kind: i int, f float, b bool,
        /// s string, c Color, r a marker's rect, l a list of them, n null.</summary>
        private static object[] ReadRelayArgs(NetworkReader r)
        {
            // An argument kind not listed here becomes null, so the count stays right but the
            // argument is lost.
            var args = new object[r.ReadPackedUInt32()];
            for (int i = 0; i < args.Length; i++)
            {
                switch ((char)r.ReadByte())
                {
                    case 'i': args[i] = r.ReadInt32(); break;
                    case 'f': args[i] = r.ReadSingle(); break;
                    case 'b': args[i] = r.ReadBoolean(); break;
                    case 's': args[i] = r.ReadString(); break;
                    case 'c': args[i] = new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle()); break;
                    case 'r': args[i] = ReadRect(r); break;
                    case 'l':
                        var rects = new List<BRIRERELVisionRect>();
                        // The list count is a fixed-size int, written the same way by
                        // CallRpcRelay.
                        for (int n = r.ReadInt32(); n > 0; n--) rects.Add(ReadRect(r));
                        args[i] = rects;
                        break;
                    default: args[i] = null; break;
                }
            }
            return args;
        }

        private static BRIRERELVisionRect ReadRect(NetworkReader r)
        {
            return new BRIRERELVisionRect { X = r.ReadSingle(), Y = r.ReadSingle(), Width = r.ReadSingle(), Height = r.ReadSingle(), Info = r.ReadInt32() };
        }

        private static void WriteRect(NetworkWriter w, BRIRERELVisionRect rect)
        {
            w.Write(rect.X);
            w.Write(rect.Y);
            w.Write(rect.Width);
            w.Write(rect.Height);
            w.Write(rect.Info);
        }

        public void CallRpcRelay(int to, global::System.Enum id, params object[] args)
        {
            NetworkWriter w = RpcWriter(kRpcRpcRelay);
            if (w == null) return;
            // -1 goes out as the largest unsigned value and the int cast on reading restores -1.
            w.WritePackedUInt32((uint)to);
            w.WritePackedUInt32((uint)global::System.Array.IndexOf(kRelayIDs, id.GetType()));
            w.WritePackedUInt32((uint)global::System.Convert.ToInt32(id));
            w.WritePackedUInt32((uint)args.Length);
            foreach (object arg in args)
            {
                switch (arg)
                {
                    // Enum arguments are sent as plain ints, so the receiving views get an int,
                    // not the enum.
                    case global::System.Enum e: w.Write((byte)'i'); w.Write(global::System.Convert.ToInt32(e)); break;
                    case int n: w.Write((byte)'i'); w.Write(n); break;
                    case float f: w.Write((byte)'f'); w.Write(f); break;
                    case bool b: w.Write((byte)'b'); w.Write(b); break;
                    case string s: w.Write((byte)'s'); w.Write(s); break;
                    case Color c: w.Write((byte)'c'); w.Write(c.r); w.Write(c.g); w.Write(c.b); w.Write(c.a); break;
                    case BRIRERELVisionRect rect: w.Write((byte)'r'); WriteRect(w, rect); break;
                    case List<BRIRERELVisionRect> rects:
                        w.Write((byte)'l');
                        w.Write(rects.Count);
                        rects.ForEach(rect => WriteRect(w, rect));
                        break;
                    default: w.Write((byte)'n'); break;
                }
            }
            // Channel 0 carries every RPC of this judge.
            SendRPCInternal(w, 0, "RpcRelay");
        }

        public void CallRpcSyncRobotInfo(int id, int teamID, float hp, float maxHP, string name, int avatarID, int teamNum, int score)
        {
            // With no writer from RpcWriter nothing is sent; the fields follow in the order the
            // registered handler reads them.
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
    /// higher total score (a draw, ETeamType.ENone, on equal scores). The room's strongholds (A-D,
    /// its mask) are taken by sighting their markers: each sighting moves the stronghold's progress
    /// a quarter toward the robot's team (blue up to 1, red down to -1), and at the end the team
    /// holds it; a dead robot revives only if the room allows it.</summary>
    public class BattleJudgeTeam : BattleJudgeArena
    {
        private readonly Dictionary<int, float> mProgress = new Dictionary<int, float>();
        private readonly Dictionary<int, int> mOwner = new Dictionary<int, int>();

        protected override int Winner()
        {
            // Team scores are the sums of their players' scores, highest first.
            var teams = mRecords.Values.GroupBy(r => r.TeamID).Select(g => new { Team = g.Key, Score = g.Sum(r => r.Score) }).OrderByDescending(t => t.Score).ToList();
            // Equal top scores give a draw, e.g. blue 120 and red 120; a single team wins alone.
            if (teams.Count == 0 || teams.Count > 1 && teams[0].Score == teams[1].Score)
            {
                return (int)ETeamType.ENone;
            }
            return teams[0].Team;
        }

        /// <summary>
        /// Counts the strongholds whose last owner is the team; one never taken is not in mOwner.
        /// </summary>
        protected override int Held(ETeamType team) { return mOwner.Values.Count(o => o == (int)team); }

        protected override bool Revives { get { return Room("ReviveEnable", true); } }
        protected override global::System.Enum DeadID { get { return BattleTeamEventID.EventID_RobotDead; } }
        protected override global::System.Enum InjuredID { get { return BattleTeamEventID.EventID_BadInjuredCD; } }

        protected override void Revived(Record r, BRIRERELVisionRect marker)
        {
            CallRpcRelay(r.ID, BattleTeamEventID.EventID_RobotRevive, marker, null);
            CallRpcRelay(-1, BattleTeamEventID.EventID_InvincibleCD, Seconds("ReviveGodTime"), r.ID);
        }

        protected override void Started()
        {
            int mask = Room("Stronghold", 0);
            // Each stronghold is sent as its bit of the room's mask, 0 when off: mask 5 sends 1,
            // 0, 4 and 0, so A and C are in play.
            CallRpcRelay(-1, BattleTeamEventID.EventID_InitStrongholdStatus, mask & 1, mask & 2, mask & 4, mask & 8);
        }

        protected override void Marker(Record r, BRIRERELVisionRect marker)
        {
            // Strongholds A to D must be consecutive marker IDs, giving index 0 to 3; another
            // marker, one not in the mask, or a robot without a team is ignored.
            int index = marker.Info - (int)EMarkerId.EMarkerId_A;
            if (index < 0 || index > 3 || (Room("Stronghold", 0) & 1 << index) == 0 || r.TeamID < 0)
            {
                return;
            }
            // A stronghold never sighted starts at progress 0 and owner ENone.
            mProgress.TryGetValue(marker.Info, out float progress);
            if (!mOwner.TryGetValue(marker.Info, out int owner)) owner = (int)ETeamType.ENone;
            progress = Mathf.Clamp(progress + (r.TeamID == (int)ETeamType.EBlue ? 0.25f : -0.25f), -1, 1);
            // Four blue sightings take 0 to 1 and make it blue's; a red one after that leaves
            // 0.75, still blue, until progress reaches 0 and it becomes ENone; between the ends an
            // unowned stronghold stays unowned.
            int held = progress >= 1 ? (int)ETeamType.EBlue : progress <= -1 ? (int)ETeamType.ERed
                : owner == (int)ETeamType.EBlue && progress <= 0 || owner == (int)ETeamType.ERed && progress >= 0 ? (int)ETeamType.ENone : owner;
            // HoldCount grows only for the sighting that changes the owner to the robot's own
            // team.
            if (held == r.TeamID && owner != held)
            {
                r.HoldCount++;
            }
            mProgress[marker.Info] = progress;
            mOwner[marker.Info] = held;
            // Every app gets the new progress and owner with the sighting robot's details; the
            // owner is sent twice.
            CallRpcRelay(-1, BattleTeamEventID.EventID_HoldStrongholdResult, r.ID, r.TeamID, r.Name, marker.Info, progress, held, true, held, r.TeamNum);
        }
    }

    /// <summary>The race's referee: the Arena's clock and hits; the race view counts time up in
    /// milliseconds. The room's checkpoint markers (1 to CheckPointNum) are taken in order, the
    /// last closing a lap; a robot that closes its last lap (LAPNum) finishes, ranked by its order
    /// of finishing, and the first to finish starts a final countdown of FinalCountDown seconds
    /// that ends the race (as does every robot finishing). Live ranks go by finish, checkpoints
    /// taken and the time of the last.</summary>
    public class BattleJudgeRace : BattleJudgeArena
    {
        /// <summary>
        /// Used as the final countdown's length, in played seconds.
        /// </summary>
        private const int FinalCountDownSeconds = 10;
        private int mCheckPoints, mLaps, mFinished, mCountDown = -1;

        protected override void TimeChanged(int remain, int elapsed)
        {
            // The race view gets the elapsed time in milliseconds, counting up, not the time left.
            EventMachine.SendEvent(BattleEventID.EventID_BattleTimeChange, (long)elapsed * 1000);
        }

        protected override void Started()
        {
            // Without room settings the race has 5 checkpoints and 3 laps.
            mCheckPoints = Room("CheckPointNum", 5);
            mLaps = Room("LAPNum", 3);
            CallRpcRelay(-1, BattleRaceEventID.EventID_InitCheckPointUI, mCheckPoints);
            CallRpcRelay(-1, BattleRaceEventID.EventID_InitLapNumUI, mLaps);
            CallRpcRelay(-1, BattleRaceEventID.EventID_InitRealTimeRankUI, RaceRanks());
        }

        protected override void Marker(Record r, BRIRERELVisionRect marker)
        {
            // Checkpoint markers are numbered 1 to the room's count; other markers, and robots
            // that have finished, are ignored.
            if (marker.Info < 1 || marker.Info > mCheckPoints || r.FinalRank > 0)
            {
                return;
            }
            // Out of order sightings count nothing and tell only that robot's app which marker was
            // wrong.
            if (marker.Info != r.Next)
            {
                CallRpcRelay(r.ID, BattleRaceEventID.EventID_GetWrongChekcPointUI, new List<BRIRERELVisionRect> { marker });
                return;
            }
            r.CheckPoints++;
            // The time of the last checkpoint, in played milliseconds, breaks ties between robots
            // with as many checkpoints.
            r.CheckPointTime = (int)(mPlayTime * 1000);
            // With 5 checkpoints and 3 laps, passing checkpoint 5 closes a lap and Next returns to
            // 1; closing the third makes Lap 4, past LAPNum, and the robot finishes.
            bool lap = r.Next == mCheckPoints;
            r.Next = lap ? 1 : r.Next + 1;
            if (lap) r.Lap++;
            CallRpcRelay(r.ID, BattleRaceEventID.EventID_GetChekcPointUI, marker, r.Lap, mLaps, mCheckPoints);
            if (lap && r.Lap <= mLaps)
            {
                CallRpcRelay(r.ID, BattleRaceEventID.EventID_ShowLapNumUI, r.Lap, mLaps);
            }
            else if (lap)
            {
                // Finishers are numbered in the order their last checkpoint arrives, from 1.
                r.FinalRank = ++mFinished;
                // Only the first finisher starts the countdown; later finishers leave it running.
                if (mCountDown < 0)
                {
                    mCountDown = FinalCountDownSeconds;
                    CallRpcRelay(-1, BattleRaceEventID.EventID_FinalCountDown, mCountDown);
                }
            }
            CallRpcRelay(-1, BattleRaceEventID.EventID_UpdateRealTimeRankUI, RaceRanks());
        }

        protected override void Second()
        {
            // Counts down once per played second; reaching 0 makes Ended true at the loop's next
            // check.
            if (mCountDown > 0)
            {
                CallRpcRelay(-1, BattleRaceEventID.EventID_FinalCountDown, --mCountDown);
            }
        }

        protected override bool Ended()
        {
            // The race also ends as soon as every robot with a Record has finished.
            return mCountDown == 0 || mFinished > 0 && mFinished == mRecords.Count;
        }

        /// <summary>The rank rows as the race view parses them: name,checkpoints,colour,id/ each.</summary>
        private string RaceRanks()
        {
            // Finished robots come first in finish order (unfinished ones sort after them via
            // int.MaxValue), then most checkpoints, earliest last checkpoint, lowest ID.
            return string.Concat(mRecords.Values.OrderBy(r => r.FinalRank > 0 ? r.FinalRank : int.MaxValue)
                .ThenByDescending(r => r.CheckPoints).ThenBy(r => r.CheckPointTime).ThenBy(r => r.ID)
                .Select(r => r.Name + "," + r.CheckPoints + "," + r.ColorID + "," + r.ID + "/"));
        }

        protected override int Winner()
        {
            // The first finisher's team wins, whatever the scores; with no finisher the result is
            // ENone.
            Record first = mRecords.Values.FirstOrDefault(r => r.FinalRank == 1);
            return first == null ? (int)ETeamType.ENone : first.TeamID;
        }

        protected override int FinalRankOf(Record r)
        {
            // A robot that did not finish reports -1.
            return r.FinalRank;
        }

        protected override void FinalRank(int rank)
        {
            EventMachine.SendEvent(BattleRaceEventID.EventID_ShowFinalRankUI, rank);
        }
    }
}
