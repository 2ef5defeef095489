namespace Module.GamePadStatus
{
    /// <summary>
    /// Values are 1 and 10, not contiguous; neither can be taken as 0.
    /// </summary>
    public enum GamePadEventID
    {
        /// <summary>
        /// 手柄状态打开UI
        /// </summary>
        Event_UIOpenStatusType = 1,
        /// <summary>
        /// 手柄状态关闭动画完成事件
        /// </summary>
        Event_CloseAnimFinish = 10
    }
    /// <summary>
    /// None is 0, so a default-initialized field shows nothing; the rest count up from 1 in order.
    /// </summary>
    public enum GamePadStatusType
    {
        /// <summary>
        /// 无显示
        /// </summary>
        None = 0,
        /// <summary>
        /// 手柄接入
        /// </summary>
        GamePadConnected,
        /// <summary>
        /// 手柄断开
        /// </summary>
        GamePadDisConnected,
        /// <summary>
        /// 鼠标接入
        /// </summary>
        GamePadMouseConnected,
        /// <summary>
        /// 鼠标断开
        /// </summary>
        GamePadMouseDisConnected,
        /// <summary>
        /// 键盘接入
        /// </summary>
        GamePadKeybordConnected,
        /// <summary>
        /// 键盘断开
        /// </summary>
        GamePadKeybordDisConnected,
        /// <summary>
        /// 手柄低电量警报
        /// </summary>
        GamePadLowBattery,
        /// <summary>
        /// 设备低电量警报
        /// </summary>
        DevicesLowBattery,
        /// <summary>
        /// 设备极低电量警报
        /// </summary>
        DevicesLowestBattery        
    }

    //手柄按键类型
    public enum GamePadButtonType
    {
        /// <summary>
        /// Right mouse button is 0 and left is 1, the reverse of the usual order.
        /// </summary>
        GamePadMouseRightButton = 0,        //右键
        GamePadMouseLeftButton = 1,         //左键
        GamePadC1 = 2,       //C1按键，
        GamePadC2 = 3,      //C2按键，
        GamePadFire = 4,     //开火按键
        GamePadFn = 5       //FN导航键
    }
}
