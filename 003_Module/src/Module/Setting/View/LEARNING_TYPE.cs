namespace Module.Setting.View
{
    /// <summary>
    /// The tutorial panel the settings show (SettingEventID.ShowTutorialPanel's value, as the
    /// control page sends it): 1 mobile, 2 gamepad, 3 PC.
    /// </summary>
    public enum LEARNING_TYPE
    {
        SINGLEMOVE = 1,
        GAMEPAD = 2,
        SINGLEMOVEAMDCONTROL_PC = 3,
    }
}
