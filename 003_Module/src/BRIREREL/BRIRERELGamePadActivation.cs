/*
 * Drives activation of a gamepad through a web server. When the device reports it is not
 * activated, a signed request is built, cached in player prefs and posted to the activation
 * endpoint. The signed server answer is then checked and written back to the device as activation
 * settings. A new request needs three inputs, namely the device settings, its firmware version and
 * the signed-in user, and whichever arrives last starts it. Pending requests and stored responses
 * survive restarts through the cache and are resent whenever internet reachability turns on, while
 * status messages go out through the base class delegate.
 */
using COMMON;
using BRIREREL.Foundations;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using BRIREREL.Robot.Service;
using COMMON;
using Newtonsoft.Json;
using BRIREREL.Base.Service;
using ValnoRex;
using Base.AppService;

namespace BRIREREL
{
    /// <summary>
    /// OptIn means only members marked JsonProperty are read from or written to JSON, both when
    /// parsing the server reply and when caching it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class BRIRERELGamePadActivationResponseInfo
    {
        [JsonProperty]
        public int status { get; set; }
        [JsonProperty]
        public string date { get; set; }
        [JsonProperty]
        public string os { get; set; }
        [JsonProperty]
        public string appVersion { get; set; }
        [JsonProperty]
        public string appName { get; set; }
        [JsonProperty]
        public string signature { get; set; }
        [JsonProperty]
        public long now_time { get; set; }
        [JsonProperty]
        public string user_id { get; set; }
        [JsonProperty]
        public string token { get; set; }
        [JsonProperty]
        public string status_msg { get; set; }
        [JsonProperty]
        public List<BRIRERELGamePadResponseItem> item { get; set; }

        /// <summary>
        /// The list starts empty so GetActivationData can iterate even when a reply carries no item
        /// entries.
        /// </summary>
        public BRIRERELGamePadActivationResponseInfo()
        {
            this.item = new List<BRIRERELGamePadResponseItem>();
        }

        /// <summary>
        /// Linear search returning the first item whose sn matches exactly, or null when none
        /// matches.
        /// </summary>
        public BRIRERELGamePadResponseItem GetActivationData(string sn)
        {
            foreach (BRIRERELGamePadResponseItem resItem in item)
            {
                if (resItem.sn == sn)
                {
                    return resItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when key is non-empty, status is 200 and signature equals an HMAC-SHA1
        /// of status, date, os and appVersion joined in that order, keyed with the ASCII bytes of
        /// key.
        /// </summary>
        public bool Validation(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            // 检查response status
            if (status != 200)
            {
                return false;
            }
            // 计算签名
            string rawString = ConcatStringParams(status.ToString(), "" + date, os, appVersion);
            // BitConverter formats the digest as dash-separated hex pairs, e.g. bytes 0A B1 become
            // "0A-B1"; removing dashes and uppercasing gives "0AB1", which must match signature
            // character for character.
            string computeSignature = BitConverter.ToString(new HMACSHA1(Encoding.ASCII.GetBytes(key)).ComputeHash(Encoding.ASCII.GetBytes(rawString))).Replace("-", "").ToUpper();
            if (signature != computeSignature)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Joins the non-empty arguments with no separator, so ("200", "", "ios", "1.0") gives
        /// "200ios1.0"; a null date was already turned into "" by the caller and adds nothing
        /// either way.
        /// </summary>
        private string ConcatStringParams(params string[] args)
        {
            string param = "";
            for (int i = 0; i < args.Length; i++)
            {
                if (!string.IsNullOrEmpty(args[i]))
                {
                    param += args[i];
                }
            }
            return param;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class BRIRERELGamePadResponseItem
    {
        [JsonProperty]
        public long deviceType { get; set; }
        [JsonProperty]
        public string sn { get; set; }
        [JsonProperty]
        public string timestamp { get; set; }
        [JsonProperty]
        public string enabled { get; set; }
    }



    /// <summary>
    /// Cache entry per serial number: the signed request, plus the server response once one with
    /// status 200 has arrived; a null Response marks the request as still needing to be sent.
    /// </summary>
    public class BRIRERELGamePadActivationInfo
    {
        [JsonProperty]
        public BRIRERELGamePadActivationRequestInfo Request { get; set; }

        [JsonProperty]
        public BRIRERELGamePadActivationResponseInfo Response { get; set; }
    }

    public class BRIRERELGamePadActivation : BRIRERELActivationBase
    {
        private const string iosKey = "YOUR_IOS_KEY";
        private const string androidKey = "YOUR_ANDROID_KEY";
        private const string windowsKey = "YOUR_WINDOWS_KEY";
        private const string macKey = "YOUR_MAC_KEY";

        private const string GAME_PAD_ACTIVATION_CACHE_KEY = "3e45eca1-e265-40ec-a637-10869973b1d2";
        internal const string ProductName = "Robomaster";


        /// <summary>
        /// Keyed by device serial number; holds requests not yet finished and is written in full to
        /// player prefs by SaveToCache after every change.
        /// </summary>
        private Dictionary<string, BRIRERELGamePadActivationInfo> mActivationRequestDict = new Dictionary<string, BRIRERELGamePadActivationInfo>();
        /// <summary>
        /// Serial number of the device currently being activated, set by AddActivationModule; only
        /// server items for this number are applied to the device.
        /// </summary>
        private string mGamePadSerialNumber;
        private string mGamePadFirmwareVersion;

        /// <summary>
        /// Latest activation settings read from the device; null means none has been accepted since
        /// the last reset.
        /// </summary>
        private BRIRERELGamePadActivationSettingsParamValue mSettings;

        private string mUserId;
        private string mUserEmail;
        private string mUserToken;

        /// <summary>
        /// HTTP requests still in flight, each tagged with its serial number so the same number is
        /// never posted twice at once.
        /// </summary>
        private List<BRIRERELHttpService> mHttpServices = new List<BRIRERELHttpService>();

        /// <summary>
        /// Raised with serial number and activation time when a validated server answer is about to
        /// be written to the device, before the write result is known.
        /// </summary>
        public Action<string, int> OnHttpResponse;

        public BRIRERELGamePadActivation()
        {
            // Cached requests are loaded before the reachability check at the end of the
            // constructor, so those left from an earlier run are resent at once when online.
            LoadFromCache();
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.RemoteControllerIsNormalMode, this, (result) =>
            {
                if (result.Succeeded)
                {
                    // Entering normal mode clears the settings and firmware version so the next
                    // values reported by the device are taken fresh.
                    mSettings = null;
                    mGamePadFirmwareVersion = null;
                }
            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.RobomasterGamePadActivationSettings, this, (result) =>
            {
                // Only the first successful settings value after a reset is taken; later updates
                // are ignored while mSettings is set.
                if (result.Succeeded && mSettings == null)
                {
                    mSettings = result.Value as BRIRERELGamePadActivationSettingsParamValue;
                    Debug.Log("[RDK] GamePad: BRIRERELRobomasterGamePadActivationSettings Update: " + "SN: " + mSettings.SerialNumber + " Activated: " + mSettings.IsActivated + " ActivateTime: " + mSettings.ActivateTime);
                    if (!mSettings.IsActivated)
                    {
                        if (!string.IsNullOrEmpty(mGamePadFirmwareVersion))
                        {
                            // The firmware version is needed as well; if it has not arrived yet,
                            // the firmware listener starts the request instead.
                            AddActivationModule(mSettings.SerialNumber, mGamePadFirmwareVersion, (ulong)mSettings.ActivateTime);
                        }
                    }
                }
            }, true);
            BRIRERELServiceManager.Instance.Command.StartListeningOnKey(BRIRERELKeys.RobomasterGamePadFirmwareVersion, this, (result) =>
            {
                if (result.Succeeded)
                {
                    var firmwareVersion = result.Value.StringValue;
                    Debug.Log("[RDK] GamePad: BRIRERELRobomasterGamePadFirmwareVersion Update: " + firmwareVersion);
                    mGamePadFirmwareVersion = firmwareVersion;
                    // Mirror of the settings listener: whichever of settings and firmware version
                    // arrives second starts activation.
                    if (mSettings != null && !mSettings.IsActivated)
                    {
                        AddActivationModule(mSettings.SerialNumber, mGamePadFirmwareVersion, (ulong)mSettings.ActivateTime);
                    }
                }
            }, true);
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnServerReachabilityChanged;
            OnServerReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);
        }

        public void Destroy()
        {
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged -= OnServerReachabilityChanged;
            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }

        public void SetUserInfo(string userid, string email, string usertoken)
        {
            mUserId = userid;
            mUserEmail = email;
            mUserToken = usertoken;
            Debug.Log("[RDK] GamePad: Set UserId = " + mUserId + " mEmail = " + mUserEmail + " HasUserToken = " + !string.IsNullOrEmpty(mUserToken));
            // Third trigger: a login after the device values are known starts activation, which
            // would otherwise have stopped at the missing user check.
            if (!string.IsNullOrEmpty(mUserId) && !string.IsNullOrEmpty(mUserToken) && mSettings != null && !mSettings.IsActivated && !string.IsNullOrEmpty(mGamePadFirmwareVersion))
            {
                AddActivationModule(mSettings.SerialNumber, mGamePadFirmwareVersion, (ulong)mSettings.ActivateTime);
            }
        }

        /// <summary>
        /// Returns false when sn or firmware version is empty, when no cached entry exists and no
        /// user is signed in, or when signing fails; returns true once a request for sn exists in
        /// the cache, whether or not it was sent now.
        /// </summary>
        public bool AddActivationModule(string sn, string firmwareVersion, ulong timestamp)
        {
            if (string.IsNullOrEmpty(sn) || string.IsNullOrEmpty(firmwareVersion))
            {
                return false;
            }
            // Recorded before any other check so a cached response, or one arriving later, is
            // matched against this device.
            mGamePadSerialNumber = sn;
            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvRequest, "GamePad: Recv Activate Request From Device, SN = " + sn);
            Debug.Log("[RDK] GamePad: Start Handle Activation Request, SN = " + sn);
            //先检查SN是否存在通讯号中
            if (mActivationRequestDict.ContainsKey(sn))
            {
                // A cached entry is never recreated: a stored response is applied straight away,
                // while an entry without one just waits for the next reachability change to be
                // resent.
                Debug.Log("[RDK] GamePad: Activation Request already exist in Cache");
                // 先检查response是否存在
                var requestInfo = mActivationRequestDict[sn];
                if (requestInfo.Response != null)
                {
                    Debug.Log("[RDK] GamePad: Response for Activation Request already exist, Start Handle Response ");
                    HandleServerResponse(requestInfo.Response);
                }
                return true;
            }

            //检查（USERID，TOKEN）
            if (string.IsNullOrEmpty(mUserId) || string.IsNullOrEmpty(mUserToken))
            {
                Debug.Log("[RDK] GamePad: The UserId or UserToken is empty, exit Activation Request");
                return false;
            }

            var activateRequest = new BRIRERELGamePadActivationRequestInfo(sn, firmwareVersion, timestamp);
            activateRequest.SetUserInfo(mUserId, mUserToken, mUserEmail);
            // 签名
            string key = BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.WiFiAlliance);
            // Signing uses the same key that HandleServerResponse uses to check the server
            // signature.
            if (activateRequest.Sign(key))
            {
                BRIRERELGamePadActivationInfo info = new BRIRERELGamePadActivationInfo();
                info.Request = activateRequest;
                info.Response = null;
                // The request is cached and saved before sending, so if the app stops or the post
                // fails it is still resent later from OnServerReachabilityChanged.
                mActivationRequestDict.Add(sn, info);
                SaveToCache();
                Debug.Log("[RDK] GamePad: Save Activation Request Into Cache");
                // When offline the entry stays cached without a response and is posted on the next
                // change to reachable.
                if (BRIRERELNetworkManager.DefaultManager().InternetReachable)
                {
                    Debug.Log("[RDK] GamePad: Server Reachable");
                    StartServerActivation(sn, activateRequest.GetActivationParams());
                }
                return true;
            }
            else
            {
                Debug.Log("[RDK] GamePad: Sign Activation Request Failed, exit Activation Request");
                return false;
            }
        }

        /// <summary>
        /// On becoming reachable, every cached entry without a response is posted again, and
        /// StartServerActivation skips serial numbers already in flight; becoming unreachable does
        /// nothing.
        /// </summary>
        public void OnServerReachabilityChanged(bool reachable)
        {
            Debug.Log("[RDK] GamePad: Server Reachable Changed: " + reachable);
            if (reachable)
            {
                foreach (var pair in mActivationRequestDict)
                {
                    if (pair.Value.Response != null)
                    {
                        Debug.Log("GamePad: Response exist, Skipped! SN: " + pair.Key);
                        continue;
                    }
                    StartServerActivation(pair.Key, pair.Value.Request.GetActivationParams());
                }

            }
        }

        //处理GamePad的激活结果
        private void HandleServerResponse(BRIRERELGamePadActivationResponseInfo response)
        {
            // Without a current serial number no item can be picked from the response, so nothing
            // is written.
            if (string.IsNullOrEmpty(mGamePadSerialNumber))
            {
                return;
            }

            if (response == null)
            {
                return;
            }
            Debug.Log("[RDK] GamePad: Start Handle Server Response");
            string key = BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.WiFiAlliance);
            if (response.Validation(key))
            {
                // A validated response may list several devices; only the item for the current
                // serial number is used.
                BRIRERELGamePadResponseItem item = response.GetActivationData(mGamePadSerialNumber);
                if (item != null)
                {
                    Debug.Log("[RDK] GamePad: Get activation data from Server Response Succeeded. timestamp: " + item.timestamp + " enabled:" + item.enabled);
                    // The timestamp string is parsed as a 32-bit integer and the device is marked
                    // activated.
                    UpdateActivationSettings(mGamePadSerialNumber, int.Parse(item.timestamp), true);
                }
                else
                {
                    Debug.Log("[RDK] GamePad: Get activation data from Server Response failed, exist handle");
                }
            }
            else
            {
                Debug.Log("[RDK] GamePad: Server Response Validation failed, exist handle");
            }
        }

        /// <summary>
        /// Writes the result to the device and removes the cache entry only after the device
        /// confirms; after a failed write the stored response is applied again the next time
        /// AddActivationModule sees this serial number.
        /// </summary>
        private void UpdateActivationSettings(string sn, int activatetime, bool activated)
        {
            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSendResult, "GamePad: Send Activate Result To Device, SN = " + sn);

            Debug.Log("[RDK] GamePad: UpdateActivationSettings SN = " + sn + " ActivateTime = " + activatetime + " IsActivated = " + activated);
            BRIRERELGamePadActivationSettingsParamValue value = new BRIRERELGamePadActivationSettingsParamValue();
            value.ActivateTime = activatetime;
            value.IsActivated = activated;
            value.SerialNumber = sn;
            if (OnHttpResponse != null)
            {
                OnHttpResponse(sn, activatetime);
            }
            BRIRERELServiceManager.Instance.Command.SetValueForKey(BRIRERELKeys.RobomasterGamePadActivationSettings, value, (resut) =>
            {
                if (resut.Succeeded)
                {
                    OnActivateResult(true, "Activate Succeeded!");
                    Debug.Log("[RDK] GamePad: UpdateActivationSettings Succeeded!!!!");
                    UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSuccess, "GamePad: Activate Succeeded, SN = " + sn);
                    if (mActivationRequestDict.ContainsKey(sn))
                    {
                        mActivationRequestDict.Remove(sn);
                        SaveToCache();
                    }
                    Dictionary<string, string> paramDict = new Dictionary<string, string>();
                    paramDict.Add("sn", sn);
                    // The analytics event carries only the serial number.
                    EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_gamepad_activate", paramDict);
                }
                else
                {
                    OnActivateResult(true, "GamePad Activate Failed, Error = " + resut.ErrorDesc);
                    Debug.Log("[RDK] GamePad: UpdateActivationSettings Failed: " + resut.ErrorDesc);
                    UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSuccess, "GamePad: Activate Failed, SN = " + sn + " Error:" + resut.ErrorDesc);
                }
            });
        }

        private void LoadFromCache()
        {
            // An empty or missing cache leaves the dictionary empty, as initialized.
            string jsonString = BRIRERELPlayerPrefs.GetString(GAME_PAD_ACTIVATION_CACHE_KEY);
            if (string.IsNullOrEmpty(jsonString))
            {
                return;
            }
            try
            {
                // If parsing throws, the assignment never happens and the previous dictionary is
                // kept.
                mActivationRequestDict = JsonConvert.DeserializeObject<Dictionary<string, BRIRERELGamePadActivationInfo>>(jsonString);
                Debug.Log("[RDK] GamePad: Load Cache Succeeded! Count = " + mActivationRequestDict.Count);
            }
            catch (Exception e)
            {
                Debug.Log("[RDK] GamePad: Load Cache Failed! Error = " + e.ToString());
            }
        }

        private void SaveToCache()
        {
            // The whole dictionary, requests and responses, is rewritten each time and then
            // flushed with Save.
            string jsonString = JsonConvert.SerializeObject(mActivationRequestDict);
            BRIRERELPlayerPrefs.SetString(GAME_PAD_ACTIVATION_CACHE_KEY, jsonString);
            BRIRERELPlayerPrefs.Save();
        }

        /// <summary>
        /// Posts the signed parameters form-encoded to the gamepad activation URL chosen by the
        /// debug flag; the serial number travels as the service Tag so the completion handler can
        /// find its cache entry.
        /// </summary>
        private void StartServerActivation(string sn, Dictionary<string, string> dict)
        {
            //检查是否已经存在请求
            foreach (var service in mHttpServices)
            {
                if (service.Tag == sn)
                {
                    return;
                }
            }
            Debug.Log("[RDK] GamePad: Send Activation Request To Server: SN = " + sn);
            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSendRequest, "GamePad: Send Activate Request To Server, SN = " + sn);
            var httpService = new BRIRERELHttpService(BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.GamePadActivation, NetworkConst.isDebug));
            httpService.SendParams = dict;
            httpService.Tag = sn;
            httpService.ContentType = "application/x-www-form-urlencoded";
            httpService.Method = "POST";
            httpService.OnHttpCompleted += OnHttpServiceCompleted;
            httpService.Start();
            mHttpServices.Add(httpService);
        }

        private void OnHttpServiceCompleted(BRIRERELHttpService service, BRIRERELHttpError error, string message)
        {
            // The service is destroyed and dropped from the in-flight list first, so a new request
            // for the same serial number can start while this reply is processed.
            service.Destroy();
            mHttpServices.Remove(service);
            //处理
            if (error == BRIRERELHttpError.None)
            {
                // An empty body, like a transport error or a parse failure further down, leaves
                // the cache entry untouched, so the request is posted again on the next change to
                // reachable.
                if (string.IsNullOrEmpty(message))
                {
                    Debug.Log("[RDK] GamePad: Server Activation Response Error: Result = null  SN = " + service.Tag);
                    OnActivateResult(false, "Server Activation Response Error: Result = null  SN = " + service.Tag);
                    return;
                }
                try
                {
                    //反序列化
                    BRIRERELGamePadActivationResponseInfo info = JsonConvert.DeserializeObject<BRIRERELGamePadActivationResponseInfo>(message);
                    // A 200 reply is stored with its request and saved even when it belongs to
                    // another device, so it can be applied when that device next reaches
                    // AddActivationModule.
                    if (info.status == 200)
                    {
                        Debug.Log("[RDK] GamePad: Server Activation Response Succeeded: " + message + " SN = " + service.Tag);
                        BRIRERELGamePadActivationInfo requestInfo = mActivationRequestDict[service.Tag];
                        // 保存
                        if (requestInfo != null)
                        {
                            requestInfo.Response = info;
                        }
                        SaveToCache();
                        Debug.Log("[RDK] GamePad: Save Server Activation Response To Cache ");
                        UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvResult, "GamePad: Recv Activate Result From Server, SN = " + service.Tag);
                        // 如果当前SN 与 response的SN相同
                        if (mGamePadSerialNumber == service.Tag)
                        {
                            // Applied now only if the reply is for the device currently being
                            // activated.
                            Debug.Log("[RDK] GamePad: Server Activation Response is current activation ");
                            HandleServerResponse(info);
                        }
                    } else
                    {
                        UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvResult, "GamePad: Recv Activate Result From Server, Error = " + info.status_msg);
                        Debug.Log("[RDK] GamePad: Server Activation Response Error: Status = " + info.status + " Message = " + info.status_msg);
                        OnActivateResult(false, "Server Activation Response Error: Status = " + info.status + " Message = " + info.status_msg);
                        // A non-200 status drops the cached request so it is not retried.
                        if (mActivationRequestDict.ContainsKey(service.Tag))
                        {
                            mActivationRequestDict.Remove(service.Tag);
                            SaveToCache();
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("[RDK] GamePad: Server Activation Response Parse Error: " + e.Message + "  Message:  " + message + " SN = " + service.Tag);
                    OnActivateResult(false, "Server Activation Response Parse Error: " + e.Message + "  Message:  " + message + " SN = " + service.Tag);
                }
            }
            else
            {
                Debug.Log("[RDK] GamePad: Server Activation Response Error: " + message + " SN = " + service.Tag);
                OnActivateResult(false, "Server Activation Response Error: " + message + " SN = " + service.Tag);
            }
        }

        private void OnActivateResult(bool succeeded, string msg)
        {

        }

    }
}
