namespace BRIREREL.Native.iOS
{
    /// <summary>
    /// The values are iOS system sound IDs passed to PlaySystemSound.
    /// </summary>
    public enum DJIiOSSystemSound
    {
        VibrateShort1 = 4095, // kSystemSoundID_Vibrate	耳机震动+短音
        VibrateShort2 = 1519, // peek震动+短音
        VibrateShort3 = 1520, // nope震动+短音
        VibrateShort4 = 1521, // pop震动+短音
    }
}
