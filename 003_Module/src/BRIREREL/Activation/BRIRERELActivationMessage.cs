using System;

namespace BRIREREL.Activation
{
    /// <summary>
    /// Holds an activation request and its outcome as plain strings.
    /// </summary>
    [Serializable]
    public class BRIRERELActivationMessage
    {
        /// <summary>
        /// 激活请求参数
        /// </summary>
        public string request;
        /// <summary>
        /// 激活结果（成功或者失败）
        /// </summary>
        public string result;
    }
}
