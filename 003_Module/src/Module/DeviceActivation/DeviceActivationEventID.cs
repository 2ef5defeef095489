
namespace Module.DeviceActivation
{
    /// <summary>
    /// Event_UI2Exit takes 3 implicitly from the member before it.
    /// </summary>
    public enum DeviceActivationEventID
    {
        /// <summary>
        /// 设备激活消息
        /// </summary>
        Event_DeviceActivationInfo = 0,
        /// <summary>
        /// 设备激活成功
        /// </summary>
        Event_DeviceActivationSuccess = 1,

        //UI相关
        /// <summary>
        /// 设备激活UI
        /// </summary>
        Event_UI2DeviceActivation = 2,
        /// <summary>
        /// 退出UI
        /// </summary>
        Event_UI2Exit,
    }
}
