namespace Module.Account
{
    /// <summary>
    /// 游戏界成长数据类型枚举
    /// </summary>
    public enum UserGrowthDataType {
        /// <summary>
        /// DrivingMileage is 0 and the values are implicit. Add new types at the end.
        /// </summary>
        DrivingMileage, //行驶里程
        DrivingDuration,    //行驶时长
        WriteCodeLineNumber,    //编写代码行数
        CodeDuration,   //编码时长
        ChallengeTargetPracticeScore,   //挑战射击练习赛模式成绩
        MasterRoadCompleteLevel         //主线关卡完成进度
    }
}
