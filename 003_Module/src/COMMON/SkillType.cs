/*
 * Custom skill keys A to D as 1 to 4, with SkillTypeNone at 0.
 */
using UnityEngine;
using LOGIC;
using COMMON;

namespace COMMON
{
    public enum SkillType
    {
        SkillTypeNone,
        SkillTypeA,                 // 自定义技能键A
        SkillTypeB,                 // 自定义技能键B
        SkillTypeC,                 // 自定义技能键C
        SkillTypeD,                 // 自定义技能键D
    }
}
