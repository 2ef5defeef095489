
/*
 * Firmware-upgrade event ids, all set explicitly from 0 to 30 with no gaps. Device, network,
 * download, upload, upgrade and reboot reports take 0 to 15, and state and configuration queries
 * and replies take 16 to 19. UI events take 20 to 28, and the gamepad firmware version request and
 * reply take 29 and 30.
 */
namespace Module.FirmwareUpgrade
{
    public enum FUEventID
    {
        Event_DeviceConectChange = 0,
        Event_NetChange = 1,
        Event_GetServerCfgFinish = 2,
        Event_GetDeviceCfgFinish = 3,
        Event_ReceiveDeviceCfg = 4,
        Event_DownloadFinih = 5,
        Event_DownlaodProgress = 6,
        Event_GetServerConnectStatus = 7,
        Event_TarFinish = 8,
        Event_UploadProgress = 9,
        Event_UploadStatus = 10,
        Event_UpgradeProgress = 11,
        Event_UpgradeStatus = 12,

        Event_DeviceReBootProgress = 13,
        Event_DeviceReboot = 14,
        Event_DeviceBatteryChange =15,

        Event_GetCurrentState = 16,
        Event_GetDeviceCfg = 17,
        Event_GetAppCacheCfg = 18,
        Event_AppCacheCfgFinish = 19,

        Event_UI2Exit = 20,
        Event_UIChangeState = 21,
        Event_UILastVersionInfo = 22,
        Event_UIUpdateWaitDownInfo = 23,
        Event_UIUpdateWaitDownTips = 24,
        Event_UIUpdateWaitInstallInfo = 25,
        Event_UIUpdateAppCacheVersion = 26,
        Event_UIClickDown = 27,
        Event_UIClickUpdate = 28,

        //获取手柄固件信息 Robot -> GamePad
        Event_UIGetGamePadAppFirmVersion = 29,

        //手柄固件信息 GamePad -> Robot
        Event_GamePadAppFrimVersionInfo =30,
    }
}
