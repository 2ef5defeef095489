namespace Module.FirmwareUpgrade
{
    /// <summary>
    /// The upgrade test tool's own downloader: the same downloads as FirmwareDownlaodFile, kept
    /// apart from the app's upgrade so the two never share requests or error callbacks.
    /// </summary>
    public class FirmwareDownlaodFileTestTool : FirmwareDownlaodFile
    {
        public static new readonly FirmwareDownlaodFileTestTool _Instance = new FirmwareDownlaodFileTestTool();
    }
}
