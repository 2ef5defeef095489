/*
 * Keeps the app's bulletin lists for each language. It restores them from PlayerPrefs, fetches
 * fresh ones from the cloud-control endpoint and saves them back. Awake registers the instance
 * that DefaultManager returns and restores the cache. Start hooks network reachability; each time
 * the network becomes reachable, IFetchBulletinsData posts a signed request and hands the body to
 * ParseServerData. A successful parse goes to OnFetchCompleted, which unhooks reachability,
 * carries read flags over by GUID, drops expired entries, sorts newest first, fires
 * OnBulltinUpdated for each language and saves. SetHasRead changes the same shared dictionary and
 * cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Base.AppService;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service;
using BRIREREL.Features;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace BRIREREL.Features
{
    public class BRIRERELBulletinManager : MonoBehaviour
    {
        /// <summary>
        /// Maps each language to its bulletin list. GetBulletins and the event hand out these list
        /// objects directly. OnFetchCompleted replaces a language's list with a new one instead of
        /// changing the old one.
        /// </summary>
        private Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>> mBulletins =
            new Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>>(); 

        /// <summary>
        /// Raised with a language and its full current list after a cache load, a successful fetch,
        /// or a read-flag change.
        /// </summary>
        public event Action<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>> OnBulltinUpdated;
        
        private const string kBulletinNamespace = "Bulletin";
        /// <summary>
        /// PlayerPrefs key under which the whole dictionary is stored as JSON.
        /// </summary>
        private const string kBulletingCacheKey = "4e0ec5fe-ae7a-7acf14e36d80";
        
        private BRIRERELBulletinEnvironment mEnvironment;

        /// <summary>
        /// Set in Awake. DefaultManager returns null until an instance has woken, and the last
        /// instance to wake wins.
        /// </summary>
        private static BRIRERELBulletinManager s_BulletinManager;
        public static BRIRERELBulletinManager DefaultManager()
        {
            return s_BulletinManager;
        }
        
        private void Awake()
        {
            s_BulletinManager = this;
            mEnvironment = BRIRERELBulletinEnvironment.PROD;
            
            LoadFromCache();
        }

        /// <summary>
        /// Calls the handler once with the current state, so a fetch starts at once if the network
        /// is already up instead of waiting for a change.
        /// </summary>
        private void Start()
        {
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnReachabilityChanged;
            OnReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);
        }
        
        /// <summary>
        /// Returns the stored list itself, not a copy. An unknown language gets a new empty list
        /// that is not stored.
        /// </summary>
        public List<BRIRERELBulletin> GetBulletins(COMMON.BRIRERELLanguageType language)
        {
            if (mBulletins.ContainsKey(language))
            {
                return mBulletins[language];
            }

            return new List<BRIRERELBulletin>();
        }

        /// <summary>
        /// Does nothing if the passed object is already marked read. Otherwise it marks every
        /// stored bulletin with that GUID in every language list, fires the event once for each
        /// list that held one, and rewrites the cache. The passed object itself changes only if it
        /// is one of the stored objects.
        /// </summary>
        public void SetHasRead(BRIRERELBulletin bulletin)
        {
            if (!bulletin.HasRead)
            {
                foreach (var item in mBulletins.Values)
                {
                    // zh is only a starting value. The event fires only when a match has set the
                    // real language.
                    COMMON.BRIRERELLanguageType type = COMMON.BRIRERELLanguageType.zh;
                    bool hasRead = false;
                    foreach (var item2 in item)
                    {
                        if (item2.GUID == bulletin.GUID)
                        {
                            item2.HasRead = true;
                            hasRead = true;
                            type = item2.Language;
                            break;
                        }
                    }

                    if (hasRead)
                    {
                        if (OnBulltinUpdated != null)
                        {
                            OnBulltinUpdated(type, item);
                        }
                    }
                }
                SaveToCache();
            }
        }
        
        /// <summary>
        /// The handler stays subscribed until a fetch parses with code 0, so failed or rejected
        /// responses are tried again the next time the network becomes reachable.
        /// </summary>
        private void OnReachabilityChanged(bool reachable)
        {
            if (reachable)
            {
                FetchBulletinsData(kBulletinNamespace, ParseServerData);
            }
        }

        /// <summary>
        /// Builds /api/cloudcontrol/config followed by &amp;name=value for each header in sorted
        /// order, such as /api/cloudcontrol/config&amp;X-Wk-Nonce=7&amp;X-Wk-SecretId=... It
        /// returns the Base64 of that string's HMAC-SHA256, keyed with the URLLogin security key.
        /// Only the headers passed in are covered, not the request body.
        /// </summary>
        private string GetSign(Dictionary<string, string> parameters)
        {
            List<string> keys = new List<string>();
            foreach (string key in parameters.Keys)
            {
                keys.Add(key);
            }

            // Sorting makes the signed string independent of dictionary order. string.Compare uses
            // the current culture's ordering.
            keys.Sort(delegate(string a, string b)
            {
                return string.Compare(a, b);
            });

            string content = "/api/cloudcontrol/config";
            for (var i = 0; i < keys.Count; i++)
            {
                string key = keys[i];
                content += string.Format("&{0}={1}", key, parameters[key]); 
            }
            
            var sk = BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.URLLogin);
            string sign = BRIRERELCommonAlgorithm.Base64Encode(new System.Security.Cryptography.HMACSHA256(Encoding.ASCII.GetBytes(sk)).ComputeHash(Encoding.ASCII.GetBytes(content))); 
            Debug.Log("[RDK][Bulletin]: Content: " + content + " Sign:" + sign);
            return sign;
        }
        
        /// <summary>
        /// Expects {"result":{"code":0,"message":...},"data":{"Bulletin":{name: record, ...}}}.
        /// Empty input, bad JSON, a missing result, or a code other than 0 returns without touching
        /// the stored lists.
        /// </summary>
        private void ParseServerData(string serverData)
        {
            if (string.IsNullOrEmpty(serverData))
            {
                return;
            }

            JObject jServerData = null;
            try
            {
                jServerData = (JObject) JsonConvert.DeserializeObject(serverData);
            }
            catch (Exception e)
            {
                Debug.Log("[RDK][Bulletin] Bulletin Parse Error: " + e.Message);
                return;
            }

            if (jServerData == null)
            {
                return;
            }

            JToken jResult = jServerData["result"];
            if (jResult == null)
            {
                return;
            }

            JToken jCode = jResult["code"];
            if (jCode == null || jCode.ToString() != "0")
            {
                string error = "error";
                if (jResult["message"] != null)
                {
                    error = jResult["message"].ToString();
                }
                Debug.Log("[RDK][Bulletin]: Result Error: " + error);
                return;
            }
            
            // Every language starts with an empty list, so OnFetchCompleted replaces every
            // language's list and drops bulletins the server no longer returns.
            var dict = new Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>>();
            foreach (COMMON.BRIRERELLanguageType type in System.Enum.GetValues(typeof(COMMON.BRIRERELLanguageType)))
            {
                dict.Add(type, new List<BRIRERELBulletin>());
            }
            
            JToken jData = jServerData["data"];
            if (jData != null && jData.HasValues)
            {
                JToken dataContent = null;
                foreach(var item in jData.Children())
                {
                    if (item is JProperty)
                    {
                        var t_Property = item as JProperty;
                        if (t_Property.Name == kBulletinNamespace)
                        {
                            dataContent = t_Property.Value;
                            break;
                        }
                    }
                }

                // Each property is one bulletin record. A record that fails to parse is logged and
                // skipped, and the rest are kept.
                if (dataContent != null && dataContent.HasValues)
                {
                    foreach (var item in dataContent.Children())
                    {
                        if (item is JProperty)
                        {
                            var t_Property = item as JProperty;
                            Debug.Log("[RDK][Bulletin]: Bulletin Name = " + t_Property.Name + "  Value = " + t_Property.Value.ToString());
                            
                            try
                            {
                                var bulletins = BRIRERELBulletin.FromString(t_Property.Value.ToString());
                                foreach (var bulletin in bulletins)
                                {
                                    // Contains uses GUID equality, so a second record with the
                                    // same GUID in one language is ignored.
                                    if (!dict[bulletin.Language].Contains(bulletin))
                                    {
                                        dict[bulletin.Language].Add(bulletin);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogFormat("[RDK][Bulletin] Bulletin[{0}] Parse Error: {1}", t_Property.Name, e.Message);
                            }
                        }
                    }
                }
            }
            
            OnFetchCompleted(dict);
        }

        /// <summary>
        /// Unhooking first means this successful result ends automatic fetching for the rest of the
        /// manager's lifetime.
        /// </summary>
        private void OnFetchCompleted(Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>> dict)
        {
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged -= OnReachabilityChanged;

            foreach (COMMON.BRIRERELLanguageType type in System.Enum.GetValues(typeof(COMMON.BRIRERELLanguageType)))
            {
                var oBulletins = new List<BRIRERELBulletin>();
                if (mBulletins.ContainsKey(type))
                {
                    oBulletins = mBulletins[type];
                }
                if (dict.ContainsKey(type))
                {
                    var nBulletins = dict[type];
                    foreach (var item in nBulletins)
                    {
                        BRIRERELBulletin oItem = null;
                        foreach (var item2 in oBulletins)
                        {
                            if (item2.GUID == item.GUID)
                            {
                                oItem = item2;
                                break;
                            }
                        }

                        // Read state survives a refresh only for bulletins whose GUID was already
                        // stored for that same language.
                        if (oItem != null)
                        {
                            item.HasRead = oItem.HasRead;
                        }
                    }

                    Sort(nBulletins);
                    mBulletins[type] = nBulletins;
                    if (OnBulltinUpdated != null)
                    {
                        OnBulltinUpdated(type, nBulletins);
                    }
                }
            }
            
            SaveToCache();
        }

        /// <summary>
        /// Removes expired items, looping over a copy because removing from a list inside its own
        /// foreach throws. The comparer returns -1 when x.PublicDate is larger, so PublicDate 300,
        /// 100, 200 becomes 300, 200, 100.
        /// </summary>
        private void Sort(List<BRIRERELBulletin> bulletins)
        {
            foreach (var item in new List<BRIRERELBulletin>(bulletins))
            {
                if (item.Expired())
                {
                    bulletins.Remove(item);
                }
            }
            
            // sort by publicDate
            bulletins.Sort((x, y) => x.PublicDate >= y.PublicDate ? x.PublicDate <= y.PublicDate ? 0 : -1 : 1);
        }
        
        /// <summary>
        /// Newtonsoft writes and reads the enum keys by name. Restored lists are pruned and sorted
        /// here but not saved again. Listeners hear the event only if they subscribed before Awake
        /// reached this point.
        /// </summary>
        private void LoadFromCache()
        { 
            var json = BRIRERELPlayerPrefs.GetString(kBulletingCacheKey);
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    var bulletins = JsonConvert.DeserializeObject<Dictionary<COMMON.BRIRERELLanguageType, List<BRIRERELBulletin>>>(json);
                    if (bulletins != null)
                    {
                        mBulletins = bulletins;
                    }

                    foreach (var item in mBulletins)
                    {
                        Sort(item.Value);
                    }
                    
                    if (OnBulltinUpdated != null)
                    {
                        foreach (COMMON.BRIRERELLanguageType type in System.Enum.GetValues(typeof(COMMON.BRIRERELLanguageType)))
                        {
                            if (mBulletins.ContainsKey(type))
                            {
                                OnBulltinUpdated(type, mBulletins[type]);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    Debug.Log("BRIRERELBulletin LoadFromCache异常");
                    // A cache that fails to parse is deleted, so the next launch starts empty
                    // instead of failing again.
                    BRIRERELPlayerPrefs.DeleteKey(kBulletingCacheKey);
                }
            }
        }
        
        /// <summary>
        /// Serializes the whole dictionary, HasRead flags included, and flushes PlayerPrefs so read
        /// state lasts across launches.
        /// </summary>
        private void SaveToCache()
        {
            var json = JsonConvert.SerializeObject(mBulletins);
            BRIRERELPlayerPrefs.SetString(kBulletingCacheKey, json);
            BRIRERELPlayerPrefs.Save();
        }

        /// <summary>
        /// Masking with int.MaxValue clears the sign bit, giving a value from 0 to 2147483647. For
        /// example, bytes that form -5 become 2147483643.
        /// </summary>
        private static int NextNonce()
        {
            var bytes = new byte[4];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            return BitConverter.ToInt32(bytes, 0) & int.MaxValue;
        }
        
        /// <summary>
        /// 获取公告数据
        /// </summary>
        IEnumerator IFetchBulletinsData(string kNameSpace, Action<string>parseDataAction)
        {
            // These four headers are both sent and signed. X-Wk-Sign is added after GetSign runs,
            // so it is not part of the signed string.
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("X-Wk-SecretId", BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELDevice_Agreement));
            headers.Add("X-Wk-Timestamp", BRIRERELHelper.TimeFrom1970InSeconds().ToString());
            headers.Add("X-Wk-Nonce", NextNonce().ToString());
            headers.Add("X-Wk-Signature-Method", "HmacSHA256");
            
            // env carries the enum member's name, which is PROD as set in Awake.
            BRIRERELBulletinRequestParam param = new BRIRERELBulletinRequestParam()
            {
                app_name = "bulletin",
                env = mEnvironment.ToString(),
                user_id = Singleton<AccountManager>.Instance.SignProfileModel.user_id,
                device_uuid = UnityEngine.SystemInfo.deviceUniqueIdentifier,
                country = BRIRERELCountryCodeManager.defaultManager().CountryCode,
                platform = BRIRERELPlatform.CurrentPlatform(),
                platform_version = UnityEngine.SystemInfo.operatingSystem,
                app_version = UnityEngine.Application.version
            };

            // Assumes namespaces is initialised by BRIRERELBulletinRequestParam.
            param.namespaces.Add(kNameSpace);
            
            string requestParam = JsonConvert.SerializeObject(param);
            Debug.Log("[RDK][Bulletin]: RequrestParam = " + requestParam);
            
            string url = BRIRERELServerURLManager.defaultManager().GetURLString(
                BRIRERELServerURL.CloudeControl, NetworkConst.isDebug
            );
            // The body is the UTF-8 JSON of param, and the request gives up after 10 seconds.
            var request = new UnityWebRequest(url, "POST");
            request.downloadHandler = new DownloadHandlerBuffer();
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(requestParam));
            request.timeout = 10; // 10秒超时时间
            foreach (var item in headers)
            {
                request.SetRequestHeader(item.Key, item.Value);
            }

            request.SetRequestHeader("X-Wk-Sign", GetSign(headers));
            request.SetRequestHeader("Content-Type", "application/json");
            yield return request.SendWebRequest();

            // An empty body is passed on as the text N/A.
            var result = "N/A";
            if (request.downloadedBytes > 0)
            {
                result = request.downloadHandler.text;
            }
            
            // HTTP and network errors are only logged. The callback runs only when neither flag is
            // set, so in those cases the manager stays subscribed and tries again on a later
            // reachability change.
            if (request.isHttpError)
            {
                Debug.Log("[RDK][Bulletin]: Result = " + result);
            }
            else if (request.isNetworkError)
            {
                Debug.Log("[RDK][Bulletin]: Result = NetworkError");
            }
            else
            {
                Debug.Log("[RDK][Bulletin]: Result = " + result);
                if (parseDataAction != null)
                {
                    parseDataAction(result);
                }
            }
        }

        /// <summary>
        /// Runs as a coroutine on this component, so the GameObject must be active. The callback
        /// runs on the main thread after the response arrives.
        /// </summary>
        public void FetchBulletinsData(string kNameSpace, Action<string> parseDataAction)
        {
            StartCoroutine(IFetchBulletinsData(kNameSpace, parseDataAction));
        }

        /// <summary>
        /// Only the chosen member's ToString is sent as env; the numeric values are not used here.
        /// </summary>
        private enum BRIRERELBulletinEnvironment
        {
            DEV = 0,
            TEST = 1,
            STAG = 2,
            PRE_PROD = 3,
            PROD = 4,
        }
    }
}
