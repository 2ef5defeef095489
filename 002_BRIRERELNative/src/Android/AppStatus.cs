namespace BRIREREL.Native.Android
{
    /// <summary>
    /// Names the four Java lifecycle callbacks that BRIRERELAppStatusChangedHandler maps.
    /// </summary>
    public enum AppStatus
    {
        Start,
        Stop,
        Pause,
        Resume,
    }
}
