namespace BRIREREL
{
    /// <summary>Values of the robotic arm's control mode key.</summary>
    public enum BRIRERELArmControlMode
    {
        Mute = 0,
        Work = 1,
        Invalid = 255,
    }
}
