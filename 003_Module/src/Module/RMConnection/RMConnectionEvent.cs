
namespace Module.RMConnection
{
    /// <summary>
    /// No explicit values anywhere, so every ID depends on its position; the region blocks do not
    /// reset the count.
    /// </summary>
    public enum RMConnectionEvent
    {
        #region
        /// <summary>
        /// 机器人信号质量更新事件ID
        /// </summary>
        SignalQualityChange,
        /// <summary>
        /// 机器人电池电量更新事件ID
        /// </summary>
        BatteryPowerPercentChange,
        #endregion


        #region 
        /// <summary>
        /// Wifi模式改变事件ID
        /// </summary>
        WiFiModeChange,
        /// <summary>
        /// WifiSSID改变事件ID
        /// </summary>
        WiFiSSIDChange,
        /// <summary>
        /// 密码改变事件ID
        /// </summary>
        WifiPassword,
        #endregion


        #region 获取--GetData
        /// <summary>
        /// 获取连接状态事件ID
        /// </summary>
        GetIsConnect,
        /// <summary>
        /// 获取信号强度事件ID
        /// </summary>
        GetSignalQuality,
        /// <summary>
        /// 获取电池百分比事件ID
        /// </summary>
        GetBatteryPowerPercent,
        /// <summary>
        /// 获取wifi模式事件ID
        /// </summary>
        GetWiFiMode,
        /// <summary>
        /// 获取wifiSSID事件ID
        /// </summary>
        GetWiFiSSID,
        /// <summary>
        /// 获取图传wifiSSID事件ID
        /// </summary>
        GetBRIRERELWifiLinkSSID,
        /// <summary>
        /// 获取图传wifi密码事件ID
        /// </summary>
        GetBRIRERELWifiLinkPassword,
        /// <summary>
        /// 获取wifi密码事件ID
        /// </summary>
        GetWifiPassword,
        /// <summary>
        /// 获取连接GUID事件ID
        /// </summary>
        GetConnectionGUID,
        /// <summary>
        /// 保存wifiSSID事件ID
        /// </summary>
        SaveWiFiPassword,
        #endregion


        #region UI切换
        /// <summary>
        /// 打开设置界面事件ID
        /// </summary>
        OpenSettingView,
        /// <summary>
        /// 切换主面板标题事件ID
        /// </summary>
        ChangeTopBarTittle,
        /// <summary>
        /// 关闭连接UI
        /// </summary>
        CloseRMConnectionUI,
        #endregion
    }
}
