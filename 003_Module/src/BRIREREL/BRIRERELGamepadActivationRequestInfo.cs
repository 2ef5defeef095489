/*
 * Builds and signs the activation request for a gamepad. The full constructor fills in the
 * timestamp, the platform, the app version and a fixed app name. It also fills an info field that
 * holds a JSON array with one module record for the serial number and firmware version.
 * SetUserInfo adds the optional login fields, Sign computes an HMAC-SHA1 over the non-empty fields
 * and stores it as signature, and GetActivationParams turns the fields into a string dictionary.
 * Sign reads email, user_id and token, so SetUserInfo must run before Sign if the signature is to
 * cover them.
 */
using BRIREREL.Foundations;
using BRIREREL.Robot.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace BRIREREL
{
    //游戏手柄激活
     #region 游戏手柄激活
    /// <summary>
    /// 游戏手柄激活请求信息。
    /// </summary>

    [JsonObject(MemberSerialization.OptIn)]
    public class BRIRERELGamePadActivationRequestInfo {
        //激活请求时间戳
        [JsonProperty]
        public ulong date { set; get; }

        //激活请求操作系统类型
        [JsonProperty]
        public string os { set;get; }

        //激活请求App版本
        [JsonProperty]
        public string appVersion{ set; get; }

        //激活请求App名称
        [JsonProperty]
        public string appName {set;get;}

        //签名
        [JsonProperty]
        public string signature{set;get;}

        //邮箱账户（此参数可选)
        [JsonProperty]
        public string email { set; get; }

        // userid
        [JsonProperty]
        public string user_id { set; get; }

        // token (optional)
        [JsonProperty]
        public string token { set; get; }

        //info
        [JsonProperty]
        public string info { set; get; }

        /// <summary>
        /// This is not a JsonProperty, so opt-in serialization skips it; only the full constructor
        /// sets it, and it stays null after FromJson.
        /// </summary>
        public string SerialNumber {
            get {
                return mSerialNumber;
            }
        }
        string mSerialNumber;

        public  BRIRERELGamePadActivationRequestInfo() { }

        public BRIRERELGamePadActivationRequestInfo(string sn,string firmwareversion,ulong time)
        {
            mSerialNumber = sn;
            // The given time is multiplied by 1000, so 1600000000 becomes 1600000000000.
            date = time * 1000;
            os = BRIRERELPlatform.CurrentPlatform();
            appVersion = Application.version;
            appName = "Robomaster";
            BRIRERELGamePadModuleInfo currentDevice = new BRIRERELGamePadModuleInfo(sn, firmwareversion);
            List<BRIRERELGamePadModuleInfo> devices = new List<BRIRERELGamePadModuleInfo>();
            devices.Add(currentDevice);
            // info holds the module list already serialized, so in the request JSON it appears as
            // a string containing a one-element array.
            info = JsonConvert.SerializeObject(devices);
        }

        //从json解析
        public static BRIRERELGamePadActivationRequestInfo FromJson(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            // Null is returned both for empty input and for any parse failure, so callers cannot
            // tell the two apart.
            try
            {
                BRIRERELGamePadActivationRequestInfo activationRequestInfo = (JsonConvert.DeserializeObject(json, typeof(BRIRERELGamePadActivationRequestInfo))) as BRIRERELGamePadActivationRequestInfo;
                return activationRequestInfo;
            }
            catch (Exception)
            {
                return null;
            }
           
        }

        // 计算 Hmac-Sha1 签名
        public bool Sign(string key)
        {
            // With no key the method returns false and leaves signature as it was.
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            // Fields are joined in this fixed order with no separator, and empty ones are skipped;
            // with date 5000, os "iOS" and everything else empty, the string is "5000iOS".
            string args = ConcatStringParams(date.ToString(), info, os, appVersion, appName, email, user_id, token);
            // Both the key and the message are ASCII-encoded, so any non-ASCII character turns
            // into '?' before hashing.
            HMACSHA1 hmacSha1 = new HMACSHA1(Encoding.ASCII.GetBytes(key));
            byte[] hashCode = hmacSha1.ComputeHash(Encoding.ASCII.GetBytes(args));
           // BitConverter gives dash-separated hex pairs; dropping the dashes leaves 40 uppercase
           // hex characters for the 20-byte digest.
           signature = BitConverter.ToString(hashCode).Replace("-", "").ToUpper();
            return true;
        }
        /// <summary>
        /// 透传用户的登陆信息
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="token"></param>
        /// <param name="email"></param>
        public void SetUserInfo(string userid,string token,string email)
        {
            this.user_id = userid;
            this.token = token;
            this.email = email;
        }

        /// <summary>
        /// 产生激活字典对象。
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetActivationParams()
        {
            // The six base keys are always present, including signature even if Sign never ran;
            // the three optional keys appear only when non-empty, which matches the fields Sign
            // skips.
            Dictionary<string, string> activationParams = new Dictionary<string, string>();
            activationParams["date"] = date.ToString();
            activationParams["info"] = info;
            activationParams["os"] = os;
            activationParams["appVersion"] = appVersion;
            activationParams["appName"] = appName;
            activationParams["signature"] = signature;
            if (!string.IsNullOrEmpty(email))
            {
                activationParams["email"] = email;
            }

            if (!string.IsNullOrEmpty(user_id))
            {
                activationParams["user_id"] = user_id;
            }

            if (!string.IsNullOrEmpty(token))
            {
                activationParams["token"] = token;
            }
            return activationParams;
        }

        /// <summary>
        /// Null and empty arguments are skipped, and the rest are appended in the order given.
        /// </summary>
        private string ConcatStringParams(params string[] args)
        {
            string concatString = "";
            for (int i = 0; i < args.Length; i++)
            {
                if (!string.IsNullOrEmpty(args[i]))
                {
                    concatString = concatString + args[i];
                }
            }
            return concatString;
        }
    }

    /// <summary>
    /// Each instance is one entry of the info list; Json.NET writes only the JsonProperty members,
    /// under their names as spelled here.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BRIRERELGamePadModuleInfo {
      
        [JsonProperty]
        public int deviceType { set; get; }
        [JsonProperty]
        public string productType { set; get; }
        [JsonProperty]
        public int subProductType { set; get; }

        [JsonProperty]
        public string sn { set; get; }

        [JsonProperty]
        public string firewareVersion { set; get; }
        public BRIRERELGamePadModuleInfo() { }
        public BRIRERELGamePadModuleInfo(string sn, string  firmwareVersion)
        {
            this.sn = sn;
            firewareVersion = firmwareVersion; 
            // These identity values are fixed for every module built this way; only the serial
            // number and the firmware version vary.
            deviceType = 29;
            productType = "GamePad";
            subProductType = 0;
            
        }


     }
#endregion
}
