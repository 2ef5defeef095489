namespace Module.GimbalAndChassisCalibrate.View
{
    /// <summary>
    /// 校准步骤
    /// </summary>
    public enum ECalibrateStepType
    {
        /// <summary>
        /// 底盘水平校准
        /// </summary>
        EStepChassisHorizontal = 16,

        /// <summary>
        /// 底盘前后校准
        /// </summary>
        EStepChassisFront = 1,

        /// <summary>
        /// 底盘左右校准
        /// </summary>
        EStepChassisLeft = 8,

        /// <summary>
        /// 底盘后前后校准
        /// </summary>
        EStepChassisBack = 2,

        /// <summary>
        /// 底盘右左校准
        /// </summary>
        EStepChassisRight = 4,

        /// <summary>
        /// 云台校准
        /// </summary>
        EStepGimbal = 32,
    }
}
