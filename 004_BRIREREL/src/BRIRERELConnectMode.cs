namespace BRIREREL
{
    /// <summary>
    /// The robot's Wi-Fi connection mode as its WifiConnectMode key (the Wi-Fi link mode) reports
    /// it: BM, the robot joined to a router, is the link mode's Station value; any other value is a
    /// direct link to the robot.
    /// </summary>
    public enum BRIRERELConnectMode
    {
        BM = 2,
    }
}
