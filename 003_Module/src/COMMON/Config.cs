/*
 * Lab server environments indexed 0 to 6, and Scratch project skill types where Normal is -1,
 * FpvSkill 0 and ApmSkill 10, leaving 1 to 9 unassigned.
 */
namespace COMMON
{
    public enum LabEnvironment
    {
        TestEnvironment,                                    // 测试环境
        ExperienceEnvironment,                              // 体验环境
        DevelopmentEnvironment,                             // 开发环境
        DevelopmentEnvironment_Kimmy,                       // 开发环境
        DevelopmentEnvironment_Chester,                     // 开发环境
        DevelopmentEnvironment_Gerry,                       // 开发环境
        DevelopmentEnvironment_Custom,                      // 自定义环境
    }

    public enum BrirerelScratchProjectSkillType
    {
        Normal = -1,
        FpvSkill = 0,               //通用模块-行驶
        ApmSkill = 10,              //微巡模块-无人机行驶
    }
}
