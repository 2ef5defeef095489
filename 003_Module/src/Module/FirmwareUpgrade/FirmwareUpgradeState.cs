/*
 * Assembly-internal firmware-upgrade states numbered 0 to 10, running from Initialize through
 * download, install, device upload and reboot to End.
 */
namespace Module.FirmwareUpgrade
{
    /// <summary>
    /// 固件升级状态
    /// </summary>
    enum FirmwareUpgradeState
    {
        Initialize = 0,
        LoadCheckingCfg = 1,
        LastVersion = 2,
        LoadCheckCfgFailed = 3,
        HaveNewCfgDown = 4,
        Downloading = 5,
        WaitInstall = 6,
        UpLoadtoDevice = 7,
        DeviceUpgradeing = 8,
        WaitDeviceReboot = 9,
        End = 10,
    }
}
