/*
 * Skill effects numbered 1 to 4, with no member at 0; distinct from COMMON.SkillType despite
 * sharing its name.
 */
namespace Base.CONTROL
{
    public enum SkillType
    {
        MagneticStorm = 1,      // ：强磁风暴，此技能发动后，周围的机器人无法移动
        ReverseOperation = 2,   // ：反向操作，对手操作的方向将会改变；
        BulletInvalid = 3,      // ：弹药失效，对手的弹药无法攻击到我方机器人（无敌)
        SkillDazzled = 4,       // 被闪光弹命中时被闪烁
    }
}
