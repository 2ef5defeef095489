using BRIREREL;

namespace Module.LAB
{
    /// <summary>
    /// The robot keys the LAB's first-person panel listens on, under the names it gives them: the
    /// robot's connection, its program state and its gun firing, the keys the LAB's other pages and
    /// the single-player system listen on.
    /// </summary>
    public static class SCRATCH
    {
        public static class ScratchKeys
        {
            public const BRIRERELKeys DspKeyConnectionChange = BRIRERELKeys.IS_CONNECT;
            public const BRIRERELKeys JKRobotIsScratchRunning = BRIRERELKeys.IS_SCRATCH_RUNNING;
            public const BRIRERELKeys JKRobotGunFire = BRIRERELKeys.RobomasterFire;
        }
    }
}
