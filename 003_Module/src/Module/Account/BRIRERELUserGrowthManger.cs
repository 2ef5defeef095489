/*
 * Keeps a per-account tally of user growth scores, queues local gains in one set of preference
 * keys and pushes them to a signed cloud service, and fetches totals and ranks back. Robot
 * telemetry, edit events and timed screen stays feed increments or new bests through the Update
 * and OnRobomaster methods. Each gain is written twice: into the pending key (account + type
 * name), which IUploadData drains every five seconds while online, and into UserGrowthDataDict
 * plus its "_Cache" key, which is what the view reads. Server replies overwrite UserGrowthDataDict
 * and the rank dictionaries. Every request carries a timestamp and an HMAC-SHA1 signature built
 * from GetSignature, GetKey and GetTimeStamp.
 */
using System;
using UnityEngine;
using COMMON;
using Base.CONTROL;
using Base.TOOL;
using BRIREREL;
using BRIREREL.Foundations;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using System.Collections;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using BRIREREL.Base.Service;
using Base.AppService;


namespace Module.Account
{
    //获取云服务排行榜数据接口
    public class BRIRERELUserGrowthManger : MonoBehaviour
    {
        //机器人数据需要本地缓存后做计算才能知道本次增加的数据量
        private long RobotDriveMileage = -1; //机器人驾驶里程
        /// <summary>
        /// Both Robot fields hold the last total reported by the robot; -1 means no baseline yet,
        /// so the next report only sets the baseline and adds nothing.
        /// </summary>
        private long RobotDriveDuration = -1; //机器人驾驶时长
        /// <summary>
        /// Appended after account + type name to tell the displayed-total key apart from the
        /// pending-upload key, which has no suffix.
        /// </summary>
        private readonly string CachePrefix = "_Cache";
        //用户成长数据（个人用户端）
        Dictionary<string, long> UserGrowthDataDict;
        /// <summary>
        /// Seeded with 0 for every type in Awake, so a rank of 0 means no rank has been fetched yet
        /// for that type.
        /// </summary>
        Dictionary<string, long> UserGrowthDataSelfRankDict;
        /// <summary>
        /// Keyed by the scoreType string from the server reply; nothing is stored here until a
        /// top-rank request succeeds.
        /// </summary>
        Dictionary<string, GetUserGrowthDataTopRankReturnEntity> UserGrowthDataTopRankDict;

        /// <summary>
        /// Raised with the robot's raw total on every report, before the increment logic runs and
        /// even while no baseline exists.
        /// </summary>
        public event Action<long> OnRobotDriveMileageChange;
        public event Action<long> OnRobotDriveDurationChange;

        /// <summary>
        /// Set from the connect event in OnRobotConnect.
        /// </summary>
        bool isRobotConnect = false;
        Base.CONTROL.IControl mController;
        /// <summary>
        /// Non-null only while the upload loop runs; OnReachabilityChanged uses it to avoid
        /// starting a second loop and to stop the current one.
        /// </summary>
        Coroutine mUploadCoroutine;
        /// <summary>
        /// Holds whichever instance ran Awake last; defaultManager returns null until some instance
        /// has run Awake.
        /// </summary>
        static BRIRERELUserGrowthManger s_BulletinManager = null;

        public static BRIRERELUserGrowthManger defaultManager()
        {
            return s_BulletinManager;
        }

        /// <summary>
        /// Both dictionaries are filled with every enum name at 0 here, so the indexers and +=
        /// calls elsewhere find their keys before any data is loaded or fetched.
        /// </summary>
        void Awake()
        {
            BRIRERELUserGrowthManger.s_BulletinManager = this;
            UserGrowthDataDict = new Dictionary<string, long>();
            foreach (UserGrowthDataType t in Enum.GetValues(typeof(UserGrowthDataType)))
            {
                UserGrowthDataDict.Add(t.ToString(), 0);
            }

            UserGrowthDataSelfRankDict = new Dictionary<string, long>();
            foreach (UserGrowthDataType t in Enum.GetValues(typeof(UserGrowthDataType)))
            {
                UserGrowthDataSelfRankDict.Add(t.ToString(), 0);
            }

            UserGrowthDataTopRankDict = new Dictionary<string, GetUserGrowthDataTopRankReturnEntity>();
        }

        /// <summary>
        /// LoadFromCache runs before any listener is added, so the first robot report adds onto the
        /// stored totals instead of being overwritten by them.
        /// </summary>
        void Start()
        {
            LoadFromCache();
            // Picks the simulated or real controller from the global simulator flag; the same
            // controller must be used in OnDestroy to remove these listeners.
            mController = Base.CONTROL.ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.SIMULATION : ConnectMode.USE);
            mController.AddListener(BRIRERELKeys.IS_ROBOT_CONNECTED, OnRobotConnect, this);
            mController.AddListener(BRIRERELKeys.ROBOMASTER_SYSTEM_TOTAL_MILEAGE, OnRobomasterSystemTotalMileage, this);
            mController.AddListener(BRIRERELKeys.ROBOMASTER_SYSTEM_TOTAL_DRIVING_TIME, OnRobomasterSystemTotalDrivingTime, this);
            EventMachine.Register(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnReachabilityChanged;
            // Called once by hand with the current state, because the reachability event only
            // fires on a change and the upload loop would otherwise not start while already
            // online.
            OnReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);
        } 

        /// <summary>
        /// Removes every listener and handler that Start added, on the same controller instance.
        /// </summary>
        void OnDestroy()
        {
            mController.RemoveListener(BRIRERELKeys.IS_ROBOT_CONNECTED, OnRobotConnect, this);
            mController.RemoveListener(BRIRERELKeys.ROBOMASTER_SYSTEM_TOTAL_MILEAGE, OnRobomasterSystemTotalMileage, this);
            mController.RemoveListener(BRIRERELKeys.ROBOMASTER_SYSTEM_TOTAL_DRIVING_TIME, OnRobomasterSystemTotalDrivingTime, this);
            EventMachine.Unregister(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged -= OnReachabilityChanged;
        }

        /// <summary>
        /// Reads each type's "_Cache" key for the account that is current at that moment; before a
        /// login the account part is empty.
        /// </summary>
        void LoadFromCache()
        {
            foreach (UserGrowthDataType type in Enum.GetValues(typeof(UserGrowthDataType)))
            {
                UserGrowthDataDict[type.ToString()] = BRIRERELPlayerPrefs.GetInt(GetCurrentAccount() + type.ToString() + CachePrefix);
            }
        }

        /// <summary>
        /// Writes the in-memory total as an int, so a value beyond int range is truncated in the
        /// stored copy.
        /// </summary>
        void SaveDataToCache(UserGrowthDataType type)
        {
            BRIRERELPlayerPrefs.SetInt(GetCurrentAccount() + type.ToString() + CachePrefix, (int)UserGrowthDataDict[type.ToString()]);
        }

        /// <summary>
        /// Maps a null account to "" so that the preference keys never contain the text "null".
        /// </summary>
        string GetCurrentAccount()
        {
            string Account = AccountManager.Instance.GetCurrentAccount();
            if (!string.IsNullOrEmpty(Account))
            {
                return Account;
            }
            return "";
        }

        /// <summary>
        /// On disconnect both baselines go back to -1, so the robot's first totals after a
        /// reconnect are not counted as driving done while apart.
        /// </summary>
        void OnRobotConnect(params System.Object[] args)
        {
            bool connected = (bool)args[0];
            if (!connected)
            {
                RobotDriveMileage = -1;
                RobotDriveDuration = -1;
            }
            isRobotConnect = connected;
        }

        /// <summary>
        /// Fetches totals from the server with no callbacks, only to refresh UserGrowthDataDict.
        /// </summary>
        void OnLoginSucess(params System.Object[] args)
        {
            GetUserGrowthData(null, null);
        }

        /// <summary>
        /// Going online refreshes totals when logged in and starts the upload loop; going offline
        /// stops the loop, and pending values stay in their keys until the next start.
        /// </summary>
        void OnReachabilityChanged(bool reachable)
        {
            if (reachable)
            {
                if (AccountManager.Instance.isLogin)
                {
                    GetUserGrowthData(null, null);
                }
                //开启上传云服务标记数据
                if (mUploadCoroutine == null)
                {
                    mUploadCoroutine = StartCoroutine(IUploadData());
                }
            }
            else
            {
                if (mUploadCoroutine != null)
                {
                    StopCoroutine(mUploadCoroutine);
                    mUploadCoroutine = null;
                }
            }
        }

        /// <summary>
        /// Every five seconds, and only while the MasteryTracker setting is on, each type with a
        /// positive pending value is cleared and sent as one request.
        /// </summary>
        IEnumerator IUploadData()
        {
            while (true)
            {
                yield return new WaitForSeconds(5);

                // When the setting is off the pending keys are left alone, so gains made meanwhile
                // are sent once it is turned on again.
                if (!SettingManager.GetValue<bool>(new string[] { "System", "MasteryTracker" }))
                {
                    continue;
                }

                foreach (UserGrowthDataType type in Enum.GetValues(typeof(UserGrowthDataType)))
                {
                    bool overwrite = false;
                    // These four types are sent with cover false, so the server adds the value;
                    // every other type is sent with cover true and replaces the stored value.
                    if (type == UserGrowthDataType.MasterRoadCompleteLevel || type == UserGrowthDataType.ChallengeTargetPracticeScore
                        || type == UserGrowthDataType.DrivingMileage || type == UserGrowthDataType.DrivingDuration)
                    {
                       overwrite = false;
                    }
                    else
                    {
                       overwrite = true;
                    }
                    //更新缓存数据到云服务
                    int CacheData = BRIRERELPlayerPrefs.GetInt(GetCurrentAccount() + type.ToString());

                    // Zero or negative pending values send nothing.
                    if (CacheData > 0)
                    {
                        // The key is cleared before the request goes out, so gains that arrive
                        // while it is in flight gather from 0 and are not sent twice.
                        BRIRERELPlayerPrefs.SetInt(GetCurrentAccount() + type.ToString(), 0);
                        // Each type gets its own coroutine, so the requests of one pass run side
                        // by side and may finish in any order.
                        UpdateUserGrowthData(type, CacheData, overwrite, (entity) => {
                            Debug.Log("masterboard update data sucess ==>");
                            for (int i = 0; i < entity.data.Count; i++)
                            {   
                                Debug.Log("type:" + entity.data[i].scoreType + ",socore:" + entity.data[i].score);
                            }
                            Debug.Log("=================");
                        }, ()=> {
                            //失败恢复缓存数据
                            int cache = BRIRERELPlayerPrefs.GetInt(GetCurrentAccount() + type.ToString());
                            // Adds the failed amount back onto whatever gathered since. Example:
                            // 30 pending is sent and cleared, 5 more arrive, the request fails,
                            // and the key becomes 35.
                            BRIRERELPlayerPrefs.SetInt(GetCurrentAccount() + type.ToString(), CacheData + cache);
                            Debug.Log("masterboard update data failed, recover: " + type + "," + cache);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Only a rise in the robot's running total counts. Example: a baseline of 1000 and a
        /// report of 1250 add 250 to both the pending key and the displayed total; a later report
        /// of 1200 adds nothing but moves the baseline down to 1200.
        /// </summary>
        void OnRobomasterSystemTotalMileage(params System.Object[] args)
        {
            long mileage = (long)args[0];
            if (OnRobotDriveMileageChange != null)
            {
                OnRobotDriveMileageChange.Invoke(mileage);
            }
            // The first report after a start or a reconnect finds -1 and only sets the baseline.
            if (RobotDriveMileage >= 0)
            {
                long increment = mileage - RobotDriveMileage;
                if (increment > 0)
                {
                    BRIRERELPlayerPrefs.SetInt(GetCurrentAccount() + UserGrowthDataType.DrivingMileage.ToString(), BRIRERELPlayerPrefs.GetInt(GetCurrentAccount() + UserGrowthDataType.DrivingMileage.ToString()) + (int)increment);
                    UserGrowthDataDict[UserGrowthDataType.DrivingMileage.ToString()] += increment;
                    SaveDataToCache(UserGrowthDataType.DrivingMileage);
                }
            }
            // The baseline moves on every report, including when the total fell, so the next
            // increment is measured from this value.
            RobotDriveMileage = mileage;
            Debug.Log("Debug RobomasterSystemTotalMileage" + mileage);
        }

        /// <summary>
        /// Works like the mileage handler, with DrivingDuration keys and the RobotDriveDuration
        /// baseline.
        /// </summary>
        void OnRobomasterSystemTotalDrivingTime(params System.Object[] args)
        {
            long drivingTime = (long)args[0];
            if (OnRobotDriveDurationChange != null)
            {
                OnRobotDriveDurationChange.Invoke(drivingTime);
            }
            // Skipped while no baseline exists, so a reconnect does not count the robot's whole
            // lifetime duration.
            if (RobotDriveDuration >= 0)
            {
                long increment = drivingTime - RobotDriveDuration;
                if (increment > 0)
                {
                    BRIRERELPlayerPrefs.SetInt(GetCurrentAccount() + UserGrowthDataType.DrivingDuration.ToString(), BRIRERELPlayerPrefs.GetInt(GetCurrentAccount() + UserGrowthDataType.DrivingDuration.ToString()) + (int)increment);
                    UserGrowthDataDict[UserGrowthDataType.DrivingDuration.ToString()] += increment;
                    SaveDataToCache(UserGrowthDataType.DrivingDuration);
                }
            }
            RobotDriveDuration = drivingTime;
            Debug.Log("Debug RobomasterSystemTotalDrivingTime " + drivingTime);
        }

        /// <summary>
        /// Start times keyed by event id, in seconds of Time.fixedTime.
        /// </summary>
        Dictionary<string, float> mEventDict = new Dictionary<string, float>();
        public void AnalyticToolEventBegin(string eventId)
        {
            if (string.IsNullOrEmpty(eventId))
            {
                return;
            }

            // A second Begin for the same id overwrites the earlier start time.
            mEventDict[eventId] = Time.fixedTime;
        }

        /// <summary>
        /// Ends a timed event and removes its start time; an End with no matching Begin does
        /// nothing.
        /// </summary>
        public void AnalyticToolEventEnd(string eventId, Dictionary<string, string> attributes = null)
        {
            if (string.IsNullOrEmpty(eventId))
            {
                return;
            }

            if (!mEventDict.ContainsKey(eventId))
            {
                return;
            }

            // Time.fixedTime moves in fixed-step ticks, and the cast to long drops the fraction.
            // Example: a start of 10.0 and an end of 75.6 give 65.6, sent on as 65.
            float duration = Time.fixedTime - mEventDict[eventId];
            mEventDict.Remove(eventId);
            if (attributes == null)
            {
                attributes = new Dictionary<string, string>();
            }

            // Both the "lab_myprograme" and "lab_road_to_mastery" labels add their duration to
            // CodeDuration; other ids and labels only clear the start time.
            if (eventId == "rm_app_function_stay_duration")
            {
                if (attributes.ContainsKey("label") && attributes["label"] == "lab_myprograme")
                {
                    UpdateUserCodeDurationWithIncrement((long)duration);
                }

                if (attributes.ContainsKey("label") && attributes["label"] == "lab_road_to_mastery")
                {
                    UpdateUserCodeDurationWithIncrement((long)duration);
                }
            }
        }

        /// <summary>
        /// Adds the line count to the pending key, the in-memory total and its "_Cache" copy; a
        /// negative count would lower all three.
        /// </summary>
        public void UpdateUserWriteCodeLineNumberWithIncrement(long lineNum)
        {
            BRIRERELPlayerPrefs.SetInt(GetCurrentAccount() + UserGrowthDataType.WriteCodeLineNumber.ToString(), BRIRERELPlayerPrefs.GetInt(GetCurrentAccount() + UserGrowthDataType.WriteCodeLineNumber.ToString()) + (int)lineNum);
            UserGrowthDataDict[UserGrowthDataType.WriteCodeLineNumber.ToString()] += lineNum;
            SaveDataToCache(UserGrowthDataType.WriteCodeLineNumber);
        }

        /// <summary>
        /// Works like the line-count method on CodeDuration keys, in whole seconds.
        /// </summary>
        public void UpdateUserCodeDurationWithIncrement(long duration)
        {
            BRIRERELPlayerPrefs.SetInt(GetCurrentAccount() + UserGrowthDataType.CodeDuration.ToString(), BRIRERELPlayerPrefs.GetInt(GetCurrentAccount() + UserGrowthDataType.CodeDuration.ToString()) + (int)duration);
            UserGrowthDataDict[UserGrowthDataType.CodeDuration.ToString()] += duration;
            SaveDataToCache(UserGrowthDataType.CodeDuration);
        }

        /// <summary>
        /// Keeps only a new best level, compared with the pending key rather than the displayed
        /// total.
        /// </summary>
        public void UpdateUserMasterRoadCompleteLevel(long level)
        {
            int cacheLevel = BRIRERELPlayerPrefs.GetInt(GetCurrentAccount() + UserGrowthDataType.MasterRoadCompleteLevel.ToString());
            // After an upload clears the pending key to 0, any positive level passes this check
            // again and is queued.
            if ((int)level > cacheLevel)
            {
                BRIRERELPlayerPrefs.SetInt(GetCurrentAccount() + UserGrowthDataType.MasterRoadCompleteLevel.ToString(), (int)level);
                UserGrowthDataDict[UserGrowthDataType.MasterRoadCompleteLevel.ToString()] = level;
                SaveDataToCache(UserGrowthDataType.MasterRoadCompleteLevel);
            }
        }

        /// <summary>
        /// Same best-only rule as the level method, applied to the target-practice score.
        /// </summary>
        public void UpdateUserChallengeShootScore(long sccore)
        {
            int cacheScore = BRIRERELPlayerPrefs.GetInt(GetCurrentAccount() + UserGrowthDataType.ChallengeTargetPracticeScore.ToString());
            if ((int)sccore > cacheScore)
            {
                BRIRERELPlayerPrefs.SetInt(GetCurrentAccount() + UserGrowthDataType.ChallengeTargetPracticeScore.ToString(), (int)sccore);
                UserGrowthDataDict[UserGrowthDataType.ChallengeTargetPracticeScore.ToString()] = sccore;
                SaveDataToCache(UserGrowthDataType.ChallengeTargetPracticeScore);
            }
        }

        /// <summary>
        /// Returns the displayed total, which LoadFromCache, the Update methods and server replies
        /// all write; unknown or missing keys give 0.
        /// </summary>
        public long GetUserGrowthDataFromCache(UserGrowthDataType userGrowthDataType)
        {
            if (UserGrowthDataDict != null && UserGrowthDataDict.ContainsKey(userGrowthDataType.ToString()))
            {
                return UserGrowthDataDict[userGrowthDataType.ToString()];
            }

            return 0L;
        }

        /// <summary>
        /// 100000 is returned only when the dictionary or key is missing; types with no fetched
        /// rank give 0 from the Awake seed.
        /// </summary>
        public long GetUserGrowthDataRankFromCache(UserGrowthDataType userGrowthDataType)
        {
            if (UserGrowthDataSelfRankDict != null && UserGrowthDataSelfRankDict.ContainsKey(userGrowthDataType.ToString()))
            {
                return UserGrowthDataSelfRankDict[userGrowthDataType.ToString()];
            }
            // Fallback rank used when the dictionary or key is missing.
            return 100000;
        }

        /// <summary>
        /// Returns -1 until the robot has reported a mileage since the last connect.
        /// </summary>
        public long GetRobotDriveMileage()
        {
            return RobotDriveMileage;
        }

        public long GetRobotDriveDuration()
        {
            return RobotDriveDuration;
        }


        /// <summary>
        /// 用户成长数据上传
        /// type: 成长类型
        /// data：成长数值
        /// isCover：是否覆盖旧数据
        /// sucessCallback：成功回调
        /// failCallback: 失败回调
        /// </summary>
        public void UpdateUserGrowthData(UserGrowthDataType type, long data, bool isCover, Action<UpdateOrGetUserGrowthDataReturnEntity> sucessCallback, Action failCallback)
        {
            StartCoroutine(IUpdateUserGrowthData(type, data, isCover, sucessCallback, failCallback));
        }

        /// <summary>
        /// Builds a one-item signed body, sends it with PUT, and on success copies every returned
        /// scoreType and score into UserGrowthDataDict.
        /// </summary>
        IEnumerator IUpdateUserGrowthData(UserGrowthDataType type, long data, bool isCover, Action<UpdateOrGetUserGrowthDataReturnEntity> sucessCallback, Action failCallback)
        {
            string url = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.BRIRERELServiceUserUpdateScore, NetworkConst.isDebug);

            //封装body包
            UpdateUserGrowthDataEntity body = new UpdateUserGrowthDataEntity();
            body.timestamp = GetTimeStamp();
            // The constructor takes the enum name, cover flag and value in that order.
            body.items.Add(new UpdateUserGrowthDataTypeEntity(type.ToString(), isCover, data));

            StringBuilder signatureContent = new StringBuilder();
            for (int i = 0; i < body.items.Count; i++)
            {
                // Each item adds name, lowercase true or false, and the value, and the timestamp
                // goes on the end. Example: CodeDuration, cover true and 120 give
                // "CodeDurationtrue120" followed by the timestamp digits.
                signatureContent.Append(body.items[i].scoreType + body.items[i].cover.ToString().ToLower() + body.items[i].score);
            }
            signatureContent.Append(body.timestamp);
            // The signature is set only after the timestamp and items, because it is computed from
            // both.
            body.signature = GetSignature(signatureContent.ToString());

            string json = JsonConvert.SerializeObject(body);

            // The token header is added only when a token exists, so requests made before login go
            // out without it.
            UnityWebRequest UWR = UnityWebRequest.Put(url, json);
            if (!string.IsNullOrEmpty(AccountManager.Instance.GetCurrentToken()))
            {
                UWR.SetRequestHeader("token", AccountManager.Instance.GetCurrentToken());
            }
            UWR.SetRequestHeader("Content-Type", "application/json");

            yield return UWR.SendWebRequest();

            string result = "N/A";
            // "N/A" marks an empty body, which the branches below treat as a failure.
            if (UWR.downloadedBytes > 0)
            {
                result = UWR.downloadHandler.text;
            }

            // Each callback is called only when its delegate has a target object; a delegate with
            // no target is skipped without notice.
            if (UWR.isHttpError)
            {
                Debug.Log("IUpdateUserGrowthData : isHttpError" + result);
                if (failCallback != null && failCallback.Target != null)
                {
                    failCallback();
                }
            }
            else if (UWR.isNetworkError)
            {
                Debug.Log("IUpdateUserGrowthData isNetworkError");

                if (failCallback != null && failCallback.Target != null)
                {
                    failCallback();
                }
            }
            else
            {
                // A transfer that succeeded with an empty body is reported as a failure.
                if (result == "N/A")
                {
                    if (failCallback != null && failCallback.Target != null)
                    {
                        failCallback();
                    }
                }
                else
                {
                    // A body that cannot be parsed leaves the entity's data list empty, so the
                    // cache is not changed while the success callback still runs.
                    UpdateOrGetUserGrowthDataReturnEntity UCID = new UpdateOrGetUserGrowthDataReturnEntity(result);
                    //更新缓存
                    foreach (var v in UCID.data)
                    {
                        // Reply types are written by name, so the reply sets the displayed total
                        // for its types; the "_Cache" preference keys are not rewritten here.
                        UserGrowthDataDict[v.scoreType] = v.score;
                    }

                    if (sucessCallback != null && sucessCallback.Target != null)
                    {
                        sucessCallback(UCID);
                    }
                }
            }
        }

        /// <summary>
        /// 用户成长数据获取（整体分数）
        /// sucessCallback：成功回调
        /// failCallback: 失败回调
        /// </summary>
        public void GetUserGrowthData(Action<UpdateOrGetUserGrowthDataReturnEntity> sucessCallback, Action failCallback)
        {
            StartCoroutine(IGetUserGrowthData(sucessCallback, failCallback));
        }

        /// <summary>
        /// Same send and reply handling as the update coroutine, but as a GET whose signature
        /// covers only the timestamp.
        /// </summary>
        IEnumerator IGetUserGrowthData(Action<UpdateOrGetUserGrowthDataReturnEntity> sucessCallback, Action failCallback)
        {
            string url = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.BRIRERELServiceUserGetScore, NetworkConst.isDebug);

            long timeStamp = GetTimeStamp();
            // The signed content is just the timestamp in decimal digits, as a string.
            string signature = GetSignature(timeStamp + "");

            // The query carries the same timestamp that was signed, so the two must come from the
            // single GetTimeStamp call above.
            string finalUrl = url + "?timestamp=" + timeStamp + "&signature=" + signature;

            UnityWebRequest UWR = UnityWebRequest.Get(finalUrl);

            if (!string.IsNullOrEmpty(AccountManager.Instance.GetCurrentToken()))
            {
                UWR.SetRequestHeader("token", AccountManager.Instance.GetCurrentToken());
            }
            UWR.SetRequestHeader("Content-Type", "application/json");

            yield return UWR.SendWebRequest();

            string result = "N/A";
            if (UWR.downloadedBytes > 0)
            {
                result = UWR.downloadHandler.text;
            }

            if (UWR.isHttpError)
            {
                Debug.Log("IGetUserGrowthData : isHttpError" + result);

                if (failCallback != null && failCallback.Target != null)
                {
                    failCallback();
                }
            }
            else if (UWR.isNetworkError)
            {
                Debug.Log("IGetUserGrowthData isNetworkError");

                if (failCallback != null && failCallback.Target != null)
                {
                    failCallback();
                }
            }
            else
            {
                if (result == "N/A")
                {
                    if (failCallback != null && failCallback.Target != null)
                    {
                        failCallback();
                    }
                }
                else
                {
                    // Every returned type overwrites its in-memory total, which replaces local
                    // gains made since that are still pending upload.
                    UpdateOrGetUserGrowthDataReturnEntity UCID = new UpdateOrGetUserGrowthDataReturnEntity(result);
                    //更新缓存
                    foreach (var v in UCID.data)
                    {
                        UserGrowthDataDict[v.scoreType] = v.score;
                    }

                    if (sucessCallback != null && sucessCallback.Target != null)
                    {
                        sucessCallback(UCID);
                    }
                }
            }
        }

        /// <summary>
        /// 用户成长数据获取（个人排名）
        /// sucessCallback：成功回调
        /// failCallback: 失败回调
        /// </summary>
        public void GetUserGrowthDataSelfRank(UserGrowthDataType type, Action<GetUserGrowthDataSelfRankReturnEntity> sucessCallback, Action failCallback)
        {
            StartCoroutine(IGetUserGrowthDataSelfRank(type, sucessCallback, failCallback));
        }

        /// <summary>
        /// GET for one type's own rank; the rank from the reply is stored in
        /// UserGrowthDataSelfRankDict under the returned scoreType.
        /// </summary>
        IEnumerator IGetUserGrowthDataSelfRank(UserGrowthDataType type, Action<GetUserGrowthDataSelfRankReturnEntity> sucessCallback, Action failCallback)
        {
            string url = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.BRIRERELServiceUserGetRank, NetworkConst.isDebug);

            string scoreTypeStr = type.ToString();

            long timeStamp = GetTimeStamp();
            // The signed content is the enum name directly followed by the timestamp, matching the
            // order of the query parameters.
            string signature = GetSignature(scoreTypeStr + timeStamp);

            string finalUrl = url + "?scoreType=" + scoreTypeStr + "&timestamp=" + timeStamp + "&signature=" + signature;

            UnityWebRequest UWR = UnityWebRequest.Get(finalUrl);
            if (!string.IsNullOrEmpty(AccountManager.Instance.GetCurrentToken()))
            {
                UWR.SetRequestHeader("token", AccountManager.Instance.GetCurrentToken());
            }
            UWR.SetRequestHeader("Content-Type", "application/json");

            yield return UWR.SendWebRequest();

            string result = "N/A";
            if (UWR.downloadedBytes > 0)
            {
                result = UWR.downloadHandler.text;
            }

            if (UWR.isHttpError)
            {
                Debug.Log("IGetUserGrowthDataSelfRank : isHttpError" + result);

                if (failCallback != null && failCallback.Target != null)
                {
                    failCallback();
                }
            }
            else if (UWR.isNetworkError)
            {
                Debug.Log("IGetUserGrowthDataSelfRank isNetworkError");

                if (failCallback != null && failCallback.Target != null)
                {
                    failCallback();
                }
            }
            else
            {
                if (result == "N/A")
                {
                    if (failCallback != null && failCallback.Target != null)
                    {
                        failCallback();
                    }
                }
                else
                {
                    GetUserGrowthDataSelfRankReturnEntity UCID = new GetUserGrowthDataSelfRankReturnEntity(result);
                    // The key comes from the reply, not from the type that was requested.
                    UserGrowthDataSelfRankDict[UCID.data.scoreType] = UCID.data.rank;
                    if (sucessCallback != null && sucessCallback.Target != null)
                    {
                        sucessCallback(UCID);
                    }
                }
            }
        }

        /// <summary>
        /// 用户成长数据获取（整体排名）
        /// sucessCallback：成功回调
        /// failCallback: 失败回调
        /// </summary>
        public void GetUserGrowthDataTopRank(UserGrowthDataType type, Action<GetUserGrowthDataTopRankReturnEntity> sucessCallback, Action failCallback)
        {
            StartCoroutine(IGetUserGrowthDataTopRank(type, sucessCallback, failCallback));
        }

        /// <summary>
        /// GET for the leaderboard of one type, signed the same way as the self-rank request; the
        /// whole reply entity is stored per scoreType.
        /// </summary>
        IEnumerator IGetUserGrowthDataTopRank(UserGrowthDataType type, Action<GetUserGrowthDataTopRankReturnEntity> sucessCallback, Action failCallback)
        {
            string url = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.BRIRERELServiceUserGetTopRank, NetworkConst.isDebug);

            string scoreTypeStr = type.ToString();

            long timeStamp = GetTimeStamp();
            string signature = GetSignature(scoreTypeStr + timeStamp);

            string finalUrl = url + "?scoreType=" + scoreTypeStr + "&timestamp=" + timeStamp + "&signature=" + signature;

            UnityWebRequest UWR = UnityWebRequest.Get(finalUrl);
            if (!string.IsNullOrEmpty(AccountManager.Instance.GetCurrentToken()))
            {
                UWR.SetRequestHeader("token", AccountManager.Instance.GetCurrentToken());
            }
            UWR.SetRequestHeader("Content-Type", "application/json");

            yield return UWR.SendWebRequest();

            string result = "N/A";
            if (UWR.downloadedBytes > 0)
            {
                result = UWR.downloadHandler.text;
            }

            if (UWR.isHttpError)
            {
                Debug.Log("IGetUserGrowthDataTopRank isHttpError" + result);

                if (failCallback != null && failCallback.Target != null)
                {
                    failCallback();
                }
            }
            else if (UWR.isNetworkError)
            {
                Debug.Log("IGetUserGrowthDataTopRank isNetworkError");
                if (failCallback != null && failCallback.Target != null)
                {
                    failCallback();
                }
            }
            else
            {
                if (result == "N/A")
                {
                    if (failCallback != null && failCallback.Target != null)
                    {
                        failCallback();
                    }
                }
                else
                {
                    GetUserGrowthDataTopRankReturnEntity UCID = new GetUserGrowthDataTopRankReturnEntity(result);
                    // A later reply for the same scoreType replaces the earlier one.
                    UserGrowthDataTopRankDict[UCID.data.scoreType] = UCID;
                    if (sucessCallback != null && sucessCallback.Target != null)
                    {
                        sucessCallback(UCID);
                    }
                }
            }
        }

        /// <summary>
        /// 用户成长数据删除
        /// sucessCallback：成功回调
        /// failCallback: 失败回调
        /// </summary>
        public void DeleteUserGrowthData(Action<DeleteUserGrowthDataReturnEntity> sucessCallback, Action failCallback)
        {
            StartCoroutine(IDeleteUserGrowthData(sucessCallback, failCallback));
        }

        /// <summary>
        /// DELETE signed with the timestamp only; it changes none of the local dictionaries or
        /// preference keys.
        /// </summary>
        IEnumerator IDeleteUserGrowthData(Action<DeleteUserGrowthDataReturnEntity> sucessCallback, Action failCallback)
        {
            string url = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.BRIRERELServiceUserDeleteScore, NetworkConst.isDebug);

            long timeStamp = GetTimeStamp();
            string signature = GetSignature(timeStamp + "");

            string finalUrl = url + "?timestamp=" + timeStamp + "&signature=" + signature;

            // No Content-Type header is set here, unlike the requests above.
            UnityWebRequest UWR = UnityWebRequest.Delete(finalUrl);

            if (!string.IsNullOrEmpty(AccountManager.Instance.GetCurrentToken()))
            {
                UWR.SetRequestHeader("token", AccountManager.Instance.GetCurrentToken());
            }

            yield return UWR.SendWebRequest();

            string result = "N/A";
            if (UWR.downloadedBytes > 0)
            {
                result = UWR.downloadHandler.text;
            }


            if (UWR.isHttpError)
            {
                Debug.Log("IDeleteUserGrowthData isHttpError" + result);

                if (failCallback != null && failCallback.Target != null)
                {
                    failCallback();
                }
            }
            else if (UWR.isNetworkError)
            {
                Debug.Log("IDeleteUserGrowthData isNetworkError");
                if (failCallback != null && failCallback.Target != null)
                {
                    failCallback();
                }
            }
            else
            {
                // There is no empty-body check in this branch, so on an empty reply the entity is
                // built from the "N/A" marker.
                if (sucessCallback != null && sucessCallback.Target != null)
                {
                    sucessCallback(new DeleteUserGrowthDataReturnEntity(result));
                }
            }
        }


        /// <summary>
        /// Keys HMAC-SHA1 with the ASCII bytes of the key from GetKey and hashes the ASCII bytes of
        /// the content; the 20-byte hash becomes 40 hex characters.
        /// </summary>
        string GetSignature(string content)
        {
            HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(GetKey()));
            return hexStringFromData(hmac.ComputeHash(Encoding.ASCII.GetBytes(content)));
        }

        /// <summary>
        /// The key chain index, and with it the key, follows the same debug flag used to pick the
        /// server URLs, so signature and server match.
        /// </summary>
        string GetKey()
        {
            if (NetworkConst.isDebug)
            {
                return BRIREREL.Robot.Service.BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIREREL.Robot.Service.BRIRERELKeyChainIndex.INDEX_MASTERY_TRACKING_DEBUG);
            }
            else
            {
                return BRIREREL.Robot.Service.BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIREREL.Robot.Service.BRIRERELKeyChainIndex.INDEX_MASTERY_TRACKING);
            }
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits, so a byte of 10 gives "0A"; null input gives
        /// "".
        /// </summary>
        string hexStringFromData(byte[] data)
        {
            var str = "";
            if (data != null)
            {
                for (var i = 0; i < data.Length; i++)
                {
                    str += data[i].ToString("X2");
                }
            }
            return str;
        }

        /// <summary>
        /// Subtracting the local UTC offset from local time gives Unix seconds in UTC. Example: at
        /// UTC+8, a local clock of 08:00:10 on the epoch day gives 10.
        /// </summary>
        long GetTimeStamp()
        {
            System.DateTime PerTime = new System.DateTime(1970, 1, 1);
            System.DateTime NowTime = System.DateTime.Now;
            System.TimeSpan DifDate = System.TimeZone.CurrentTimeZone.GetUtcOffset(NowTime);
            //获取差值秒数
            return (long)(NowTime - PerTime - DifDate).TotalSeconds;
        }
    }


}
