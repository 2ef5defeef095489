namespace Module.GimbalAndChassisCalibrate.View
{
    /// <summary>
    /// 校准状态
    /// </summary>
    public enum ECalibrateStatus
    {
        /// <summary>
        /// 初始化
        /// </summary>
        EInit = 0,

        /// <summary>
        /// 等待校准
        /// </summary>
        EWait = 1,

        /// <summary>
        /// 校准中
        /// </summary>
        EProgress = 2,

        /// <summary>
        /// 完成
        /// </summary>
        EFinish = 3,
    }
}
