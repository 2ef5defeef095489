namespace BRIREREL
{
    /// <summary>
    /// The main controller's chassis parameters by the names the control settings use: the speed
    /// level, and each speed and acceleration limit the chassis is driven with.
    /// </summary>
    public static class DJIMCParamManager
    {
        public static class ParamKeys
        {
            public const BRIRERELKeys maxChasDancPowerLimit = BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel;
            public const BRIRERELKeys chasMaxFSpeed = BRIRERELKeys.BRIRERELMainControllerMaxSpeedForward;
            public const BRIRERELKeys chasMaxBSpeed = BRIRERELKeys.BRIRERELMainControllerMaxSpeedBackward;
            public const BRIRERELKeys chasMaxSideSpeed = BRIRERELKeys.BRIRERELMainControllerMaxSpeedLateral;
            public const BRIRERELKeys chasMaxAcc = BRIRERELKeys.BRIRERELMainControllerSlopeY;
            public const BRIRERELKeys chasMaxSideMaxAcc = BRIRERELKeys.BRIRERELMainControllerSlopeX;
            public const BRIRERELKeys chasBrakeMaxAcc = BRIRERELKeys.BRIRERELMainControllerSlopeBreakY;
            public const BRIRERELKeys chasMaxSideBrakeMaxAcc = BRIRERELKeys.BRIRERELMainControllerSlopeBreakX;
        }
    }

    /// <summary>
    /// The ranges (default, min, max) of the chassis limits above, each read from its config key.
    /// </summary>
    public static class DJIMCConfigParamKeys
    {
        public const BRIRERELKeys getChasMaxFSpeed = BRIRERELKeys.BRIRERELMainControllerMaxSpeedForwardConfig;
        public const BRIRERELKeys getChasMaxBSpeed = BRIRERELKeys.BRIRERELMainControllerMaxSpeedBackwardConfig;
        public const BRIRERELKeys getChasLandMaxSpeed = BRIRERELKeys.BRIRERELMainControllerMaxSpeedLateralConfig;
        public const BRIRERELKeys getChasMaxAccSpeed = BRIRERELKeys.BRIRERELMainControllerSlopSpeedYConfig;
        public const BRIRERELKeys getChasLandMaxAccSpeed = BRIRERELKeys.BRIRERELMainControllerSlopSpeedXConfig;
        public const BRIRERELKeys getChasBMaxAccSpeed = BRIRERELKeys.BRIRERELMainControllerSlopBreakYConfig;
        public const BRIRERELKeys getChasLandBMaxAccSpeed = BRIRERELKeys.BRIRERELMainControllerSlopBreakXConfig;
    }
}
