namespace Module.Joystick
{
    /// <summary>
    /// The blaster a game is set to (configuration Judge/Gun/value); 0 is the water-bead blaster.
    /// </summary>
    public enum GunType
    {
        INFRARED = 1,
    }
}
