/*
 * Builds a table of each player's team and two skill choices and hands it over as unmanaged memory
 * rather than JSON. Callers add one BRIRERELPlayerSkillConfigs per player. EncodeStruct then
 * writes a 2-byte header and one 6-byte record per player into separate blocks, and returns a
 * pointer to an array of their addresses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using UnityEngine;

namespace BRIREREL
{

    public class BRIRERELPlayerSkillConfigs
    {

        public BRIRERELPlayerSkillConfigs(int playerId, int teamId)
        {
            PlayerID = playerId;
            TeamID = teamId;
        }

        /// <summary>
        /// After construction, the IDs can be changed only from within the assembly; the skills are
        /// publicly settable.
        /// </summary>
        public int PlayerID { get; internal set; }
        public int TeamID { get; internal set; }
        public BRIRERELSkillID SkillA { get; set; }
        public BRIRERELSkillID SkillB { get; set; }
    }


    public class BRIRERELSkillTableParamValue : BRIRERELParamValue
    {

        public BRIRERELSkillTableParamValue()
        {
            // Struct encoding goes with the EncodeStruct override below.
            EncodeType = BRIRERELParamValueType.Struct;
            m_Configs = new List<BRIRERELPlayerSkillConfigs>();
        }

        /// <summary>
        /// Explicit offsets with Pack 1 make the header exactly two bytes: the player count, then
        /// the number of skills per player.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct BRIRERELPlayerHeaders
        {
            [FieldOffset(0)]
            public byte playerCount;

            [FieldOffset(1)]
            public byte skillCount;
        }

        /// <summary>
        /// Six bytes per player: the id at offset 0, the team at 1, then skills A and B as 16-bit
        /// values at 2 and 4.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct BRIRERELPlayerSkillInfo
        {
            [FieldOffset(0)]
            public byte playerId;

            [FieldOffset(1)]
            public byte teamId;

            [FieldOffset(2)]
            public UInt16 skillA;

            [FieldOffset(4)]
            public UInt16 skillB;
        }

        private List<BRIRERELPlayerSkillConfigs> m_Configs;

        /// <summary>
        /// Every record carries exactly this many skills, and the value is written into the
        /// header's skillCount.
        /// </summary>
        public const int NumbersOfSkill = 2;
        public void AddPlayer(BRIRERELPlayerSkillConfigs cfg)
        {
            m_Configs.Add(cfg);
        }
        public override IntPtr EncodeStruct()
        {
            // Entry 0 of the pointer array is the header and entries 1 to n are the players, so 3
            // players give 4 pointers.
            int numbersOfPlayer = m_Configs.Count;
            int elementsCount = numbersOfPlayer + 1;
            IntPtr[] ptrs = new IntPtr[elementsCount];
            var info = new BRIRERELPlayerHeaders();
            // Counts and IDs are cast to byte, so they must lie in 0–255 to keep their values.
            info.playerCount = (byte)(numbersOfPlayer);
            info.skillCount = (byte)NumbersOfSkill;
            int size = Marshal.SizeOf(info);
            ptrs[0] = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(info, ptrs[0], false);

            for (int i = 0; i < numbersOfPlayer; ++i)
            {
                var skillCfg = m_Configs[i];
                var playerInfo = new BRIRERELPlayerSkillInfo();
                playerInfo.playerId = (byte)skillCfg.PlayerID;
                playerInfo.teamId = (byte)skillCfg.TeamID;
                playerInfo.skillA = (ushort)skillCfg.SkillA;
                playerInfo.skillB = (ushort)skillCfg.SkillB;
                int skillInfoSize = Marshal.SizeOf(playerInfo);
                ptrs[i + 1] = Marshal.AllocHGlobal(skillInfoSize);
                Marshal.StructureToPtr(playerInfo, ptrs[i + 1], false);
            }

            // The array and every block it points to come from AllocHGlobal and are not freed
            // here. The receiver owns all n+1 blocks plus the array and must release them with
            // FreeHGlobal.
            IntPtr pArrays = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)) * (numbersOfPlayer + 1));
            // Copies the n+1 addresses in order, so a block's position in the array gives its
            // role.
            Marshal.Copy(ptrs, 0, pArrays, numbersOfPlayer + 1);

            return pArrays;
        }
    }
}
