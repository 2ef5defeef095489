namespace Module.Setting.View
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum EMessageType
    {
        /// <summary>
        /// B版内部测试时的消息提示
        /// </summary>
        Debug = 0,

        /// <summary>
        /// A版系统提示类
        /// </summary>
        Tips = 1,

        /// <summary>
        /// Spelled "Warring"; it is matched by name.
        /// </summary>
        Warring = 2,

        Error = 3
    }
}
