namespace Module.GimbalAndChassisCalibrate.View
{
    /// <summary>
    /// 校准结束是否成功
    /// </summary>
    public enum ECalibrateEndStatus
    {
        /// <summary>
        /// 校准成功
        /// </summary>
        eSuccess,

        /// <summary>
        /// 校准失败
        /// </summary>
        eFaild
    }
}
