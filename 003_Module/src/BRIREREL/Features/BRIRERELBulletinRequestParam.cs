using System;
using System.Collections.Generic;

namespace BRIREREL.Features
{
    /// <summary>
    /// Strings default to "" so serialized requests carry empty values rather than null. extra has
    /// no default and stays null unless set, and namespaces starts as an empty list.
    /// </summary>
    [Serializable]
    public class BRIRERELBulletinRequestParam
    {
        /// <summary>
        /// 应用名称
        /// </summary>
        public string app_name = "";
        /// <summary>
        /// 环境名称
        /// </summary>
        public string env = "";
        /// <summary>
        /// 用户id
        /// </summary>
        public string user_id = "";
        /// <summary>
        /// 设备的uuid
        /// </summary>
        public string device_uuid = "";
        /// <summary>
        /// 设备国家码
        /// </summary>
        public string country = "";
        /// <summary>
        /// 设备平台类型
        /// </summary>
        public string platform = "";
        /// <summary>
        /// 设备平台的系统版本号
        /// </summary>
        public string platform_version = "";
        /// <summary>
        /// app版本号
        /// </summary>
        public string app_version = "";
        /// <summary>
        /// 选择需要拉取公告的类型
        /// </summary>
        public List<String> namespaces = new List<string>();
        /// <summary>
        /// 推广参数
        /// </summary>
        public string extra;
    }
}
