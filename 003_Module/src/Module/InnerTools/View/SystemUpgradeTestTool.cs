/*
 * Runs a repeated firmware upgrade stress test against a connected robot from a Unity component
 * that is kept across scene loads. On start it probes the firmware server. If the server answers,
 * it fetches the version list and one signed cfg per version. If not, it reuses cached copies. It
 * then takes the last two listed versions as low and high and works out which module files are
 * still missing on disk. Downloads go to a shared download tool, whose completion callbacks shrink
 * the missing lists until the state becomes eWaitUpgrade. Each upgrade round packs one version
 * folder into a tar, hands it to the firmware upgrade controller, counts the reported result in a
 * timestamped log file and schedules the next round until mRepeatNum rounds are done.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using Base.TOOL.MiniJSON;
using Base.TOOL;
using System.Text;
using Module.FirmwareUpgrade;
using System.Xml;
using BRIREREL.Foundations;
using BRIREREL.Robot.Advance;
using COMMON;
using Module.RMConnection;
using BRIREREL.Base.Service;
using System;
using Base.AppService;
using System.IO;
using BRIREREL;
using BRIREREL.Robot.Service.Internal;
using Base.CONTROL;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Tar;
using Module.FirmwareUpgrade.View;
using BRIREREL.Robot;

/// <summary>
///系统版本下载
/// </summary>
namespace Module.InnerTools.View
{
    /// <summary>
    /// Test-tool component. Its public fields are the test settings and counters. Public OnClick
    /// methods start the download and upgrade phases, and private handlers react to robot, network
    /// and firmware events.
    /// </summary>
    public class SystemUpgradeTestTool : MonoBehaviour
    {
        /// <summary>
        /// Connection to the robot, chosen as TCP in the simulator and UART otherwise. Downloads
        /// can run without it, but StartUpgrade waits in 60-second steps until it reports
        /// connected.
        /// </summary>
        private IControl mControl;
        /// <summary>
        /// Static root folder for cached version lists, cfg files, module files and tar archives,
        /// set in Awake. Every path built below is "root + version + /" for a version's files or
        /// "root + version + .tar" for its archive.
        /// </summary>
        private static string FirmwareUpgradeDirectory;

        /// <summary>
        /// 固件升級
        /// </summary>
        private BRIRERELFirmwareUpgradeController mFirmwareUpgradeController;

        /// <summary>
        /// When true, the first failed upgrade result ends the whole test and writes the summary.
        /// </summary>
        public bool mFaildExit = false;
        /// <summary>
        /// When true, rounds alternate between the low and high versions and both sets of modules
        /// are downloaded. When false, only the low version is used.
        /// </summary>
        public bool mTwoVersionExchange = false;

        private long mStartTrasTime;
        private long mStartUpTime;
        /// <summary>
        /// Counters shown by the summary: failed results, successful results (status 1), transport
        /// timeouts (status -100) and all finished rounds.
        /// </summary>
        public int mFaildNum = 0;
        public int mSuccessNum = 0;
        public int mTransporFaildNum = 0;
        public int mUpgradeNum = 0;

        /// <summary>
        /// Set once the user changes the version choice through OnChangeVersion.
        /// </summary>
        public bool mSelectVersion = false;

        /// <summary>
        /// Account token and email used in every server request and signature. Awake replaces empty
        /// values with fixed placeholders.
        /// </summary>
        private string mToken = "";
        private string mNickName = "";
        /// <summary>
        /// Number of rounds to run. With mTwoVersionExchange on, each counted round is two
        /// upgrades, one to each version.
        /// </summary>
        public int mRepeatNum = 10;

        /// <summary>
        /// Modules of the low and high version whose files are not yet on disk. UpdateNeedDowload
        /// fills them and mudulesigComplete removes finished entries. The state moves to
        /// eWaitUpgrade only when both are empty.
        /// </summary>
        List<FirmwareModule> mLowNeedDownModulList = new List<FirmwareModule>();
        List<FirmwareModule> mHighNeedDownModulList = new List<FirmwareModule>();

        /// <summary>
        /// Stages of the test. eInit is 0 and eWaitDownload is set to 2, so 1 is never used, and
        /// the later members follow as 3, 4 and 5.
        /// </summary>
        public enum UpgradeState
        {
            /// <summary>
            /// 初始状态，没有做任何事
            /// </summary>
            eNone = -1,
            eInit,
            /// <summary>
            /// 等待下载
            /// </summary>
            eWaitDownload = 2,
            /// <summary>
            /// 下载中
            /// </summary>
            eDownloading,
            /// <summary>
            /// 等待升级
            /// </summary>
            eWaitUpgrade,
            /// <summary>
            /// 升级中
            /// </summary>
            eUpgrading,
            /// <summary>
            /// 升级完成
            /// </summary>
            eUpgradFinish,
        }

        /// <summary>
        /// Backing field. Code that must not notify listeners reads or compares this directly.
        /// </summary>
        private UpgradeState mupgradestate = UpgradeState.eNone;
        public UpgradeState mUpgradeState
        {
            get { return mupgradestate; }
            // Every assignment, including one that keeps the same value, raises
            // StateChangeCallback. Some handlers reassign eUpgrading only to notify listeners
            // again.
            set
            {
                mupgradestate = value;
                if (StateChangeCallback != null)
                {
                    StateChangeCallback(mupgradestate);
                }
            }
        }

        /// <summary>
        /// 设备固件版本
        /// </summary>
        public string mDeviceVersion = "00.00.00";

        /// <summary>
        /// Entries parsed from the server version list, in server order. InitVersionListUI takes
        /// the last two as the low and high versions.
        /// </summary>
        public List<VersionFile> mVersionFileList = new List<VersionFile>();

        /// <summary>
        /// 下载下来的低版本
        /// </summary>
        public string mLowVersion = "0.0.0";

        /// <summary>
        /// 下载下来的高版本
        /// </summary>
        public string mHighVersion = "0.0.0";

        /// <summary>
        /// Request constants. sProductid is switched in Awake by product type and is part of every
        /// signature string.
        /// </summary>
        static string sLoadconfigapi = "loadconfig/geturl";
        static string sProductid = "xw607";
        static string sServerKey = "YOUR_SERVER_KEY";


        /// <summary>
        /// Raised with the new state on each mUpgradeState assignment.
        /// </summary>
        public System.Action<UpgradeState> StateChangeCallback;

        /// <summary>
        /// Raised with the raw status of each firmware log result before OnGetLogCallback does its
        /// own handling.
        /// </summary>
        public System.Action<int> LogCallBack;

        void Awake()
        {
            // Picks the product id from the identified product type. The id goes into every
            // request and signature, so it must be set before TestServerConect starts.
            if (ProductIdentifyManager.defaultManager().ProductType==BRIRERELProductType.RoboMaster_S1_EDU)
            {
                sProductid = "xw607edu";
            }
            else
            {
                sProductid = "xw607";
            }
            // Keeps this object alive across scene loads, so the running test, its coroutines and
            // its open log file survive a scene change.
            DontDestroyOnLoad(this.gameObject);
            FirmwareUpgradeDirectory = Common.DataPath + "TestFirewareUpgrade/";
            mControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.TCP : ConnectMode.UART);
            // Needs the firmware upgrade controller from the service manager before the log
            // callback can be added below.
            mFirmwareUpgradeController = BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.FirmwareUpgrade;

            //固件
            mFirmwareUpgradeController.AddBRIRERELFirmwareUpgradeGetFirmwareLogResultCallback(OnGetLogCallback);
            // Each handler is registered before its matching query event is sent, so a reply given
            // at once is not missed. The connection state and device cfg requests fill
            // mDeviceVersion and the connection check.
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, OnRobomasterConnection);
            EventMachine.SendEvent(CommonEventID.Event_GetRobotIsConnect);
            EventMachine.Register(FUEventID.Event_GetDeviceCfgFinish, OnGetDeviceCfgEvent);
            EventMachine.SendEvent(FUEventID.Event_GetDeviceCfg);
            EventMachine.Register(FUEventID.Event_NetChange, OnNetChange);
            EventMachine.Register(FUEventID.Event_UploadStatus, OnUploadStatus);
            EventMachine.Register(FUEventID.Event_UpgradeStatus, OnUpgradeStatus);
            EventMachine.Register(RMConnectionEvent.WiFiSSIDChange, OnWifiSSIDChangeMethod);
            //监听固件下载出错
            FirmwareDownlaodFileTestTool._Instance.RegisteCompleteBack(sigDownError);
            // Uses the signed-in account's token and email. The placeholders below keep requests
            // and signatures from holding empty values when no one is signed in.
            mToken = BRIREREL.Foundations.Singleton<AccountManager>.Instance.SignProfileModel.token;
            mNickName = BRIREREL.Foundations.Singleton<AccountManager>.Instance.SignProfileModel.email;
            if (string.IsNullOrEmpty(mToken))
            {
                mToken = "11";
            }
            if (string.IsNullOrEmpty(mNickName))
            {
                mNickName = "test";
            }
            // Enters eInit, which OnWifiSSIDChangeMethod checks before retrying the server probe,
            // and then starts that probe.
            mUpgradeState = UpgradeState.eInit;
            StartCoroutine(TestServerConect());
        }

        /// <summary>
        /// Undoes every event registration made in Awake and closes the test log, so a destroyed
        /// instance gets no further events.
        /// </summary>
        void OnDestroy()
        {
            EventMachine.Unregister(FUEventID.Event_GetDeviceCfgFinish, OnGetDeviceCfgEvent);
            EventMachine.Unregister(CommonEventID.Event_RobotIsConnect, OnRobomasterConnection);
            EventMachine.Unregister(FUEventID.Event_NetChange, OnNetChange);
            EventMachine.Unregister(FUEventID.Event_UploadStatus, OnUploadStatus);
            EventMachine.Unregister(FUEventID.Event_UpgradeStatus, OnUpgradeStatus);
            EventMachine.Unregister(RMConnectionEvent.WiFiSSIDChange, OnWifiSSIDChangeMethod);
            mFirmwareUpgradeController.RemoveBRIRERELFirmwareUpgradeGetFirmwareLogResultCallback();
            CloseDataFile();
        }

        /// <summary>
        /// Runs when the device firmware log result comes back. If a transfer has failed during an
        /// upgrade, it starts a 300-second watchdog. If no upgrade status arrives in that time, the
        /// round is recorded as a transport failure.
        /// </summary>
        private void OnGetLogCallback(int status)
        {
            if (LogCallBack != null)
            {
                LogCallBack(status);
            }
            // isTransFaild is set by OnUploadStatus after a failed transfer, which also requests
            // the device log that leads here. Clearing the flag first means a second log result
            // does not start another watchdog.
            if (mupgradestate == UpgradeState.eUpgrading && isTransFaild == true)
            {
                isTransFaild = false;
                if (mWaitForUpgradeStatus != null)
                    StopCoroutine(mWaitForUpgradeStatus);
                mWaitForUpgradeStatus = StartCoroutine(WaitForUpgradeStatus());
            }

        }

        /// <summary>
        /// Watchdog: after 300 seconds it reports status -100, which OnUpgradeStatus counts in
        /// mTransporFaildNum. A real upgrade status stops this coroutine first.
        /// </summary>
        IEnumerator WaitForUpgradeStatus()
        {
            yield return new WaitForSeconds(300);
            OnUpgradeStatus(-100);
        }

        /// <summary>
        /// Probes the firmware server with a signed request. Its result only decides whether
        /// version data comes from the server or from the local cache.
        /// </summary>
        private IEnumerator TestServerConect()
        {

            Dictionary<string, string> paramDict = new Dictionary<string, string>();
            paramDict.Add("time", UserCenterManager.GetTimeStamp());
            paramDict.Add("os", "android");
            paramDict.Add("version", Application.version);
            StringBuilder builder = new StringBuilder();

            // Signature input is every parameter value, in the order the dictionary enumerates
            // them, followed by the server key. The signature itself is added afterwards, so it is
            // not part of its own input.
            foreach (var item in paramDict)
            {
                builder.Append(item.Value);
            }
            builder.Append(sServerKey);
            paramDict.Add("signature", GetSignature(builder.ToString()));

            string serverURL = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.FirmwareAddress, NetworkConst.isDebug);
            UnityWebRequest www = UnityWebRequest.Post(serverURL, paramDict);
            www.timeout = 30;
            yield return www.SendWebRequest();
            if (www.isNetworkError == false)
            {
                Debug.Log("请求成功：code:" + www.responseCode + " data:" + www.downloadHandler.text);
            }
            else
            {
                Debug.Log("请求失败：code:" + www.responseCode + " error:" + www.error);
            }

            // Only a network error counts as unreachable. A reply with an HTTP error status still
            // leads to the online path.
            GoToGetVersionList(!www.isNetworkError);
        }

        /// <summary>
        /// With the server reachable, downloads the version list and cfg files afresh. Otherwise it
        /// falls back to the cached list written by GetVersionList.
        /// </summary>
        void GoToGetVersionList(bool connectServer)
        {
            if (connectServer == true)
            {
                StartCoroutine(GetVersionList());
            }
            else
            {
                if (File.Exists(FirmwareUpgradeDirectory + @"localverlist.verlist"))
                {
                    //判断版本文件是否下载完整
                    StreamReader cfgStreamReader = new StreamReader(new FileStream(FirmwareUpgradeDirectory + @"localverlist.verlist",
                        FileMode.Open, FileAccess.Read, FileShare.Read), Encoding.GetEncoding("utf-8"));
                    // Reloads mVersionFileList from the cached list. If parsing fails, the loop
                    // below checks whatever entries were added before the failure.
                    ParseVersionList(cfgStreamReader.ReadToEnd());
                    // Despite its name, this flag stays true only when every listed version has
                    // its cfg.sig on disk. Version selection runs only then, so a partial cache
                    // leaves the state at eInit.
                    bool needreDown = true;
                    for (int i = 0; i < mVersionFileList.Count; i++)
                    {
                        StringBuilder cfgpathbuilder = new StringBuilder();
                        cfgpathbuilder.Append(FirmwareUpgradeDirectory);
                        cfgpathbuilder.Append(mVersionFileList[i].product_version);
                        cfgpathbuilder.Append("/");
                        cfgpathbuilder.Append(mVersionFileList[i].product_version);
                        cfgpathbuilder.Append(".cfg.sig");

                        if (!File.Exists(cfgpathbuilder.ToString()))
                        {
                            needreDown = false;
                        }
                    }
                    if (needreDown)
                    {
                        InitVersionListUI();
                    }
                }
            }
        }

        /// <summary>
        /// Left empty. All setup happens in Awake.
        /// </summary>
        void Start()
        {
            
        }

        void Update()
        {
            // Upgrade timeout check: more than 1800 seconds since the current round started while
            // still upgrading. The round is then reported as status 0, which counts as a failure.
            // mStartTime is reset so the timeout is not reported again on the next frame.
            if (Time.realtimeSinceStartup - mStartTime > 1800)
            {
                if (mupgradestate == UpgradeState.eUpgrading)
                {
                    AddTestData(string.Format("升级超时:{0}\n", Time.realtimeSinceStartup - mStartTime));
                    isTransFaild = false;
                    OnUpgradeStatus(0);
                    mStartTime = Time.realtimeSinceStartup;
                }
            }
        }
        /// <summary>
        /// A Wi-Fi network change repeats the server probe only while nothing has moved past eInit,
        /// for example after an earlier attempt failed.
        /// </summary>
        protected void OnWifiSSIDChangeMethod(params object[] args)
        {
            if (mUpgradeState == UpgradeState.eInit)
            {
                StartCoroutine(TestServerConect());
            }
        }
        /// <summary>
        /// Only calls IsConnect on the control and discards the result.
        /// </summary>
        private void OnRobomasterConnection(params object[] args)
        {
            mControl.IsConnect();
        }

        /// <summary>
        /// Handles the device cfg reply: args[0] is the check result and args[1] the firmware
        /// version string. mDeviceVersion later decides which version StartUpgrade installs.
        /// </summary>
        private void OnGetDeviceCfgEvent(params object[] args)
        {
            // When the check fails, the version is "00.00.00" if the robot is connected and "N/A"
            // otherwise. Neither matches a listed version, so the next round upgrades to the low
            // version.
            if ((CheckingState)args[0] != CheckingState.CheckSuccece)
            {
                if (ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.TCP : ConnectMode.UART).IsConnect())
                {
                    mDeviceVersion = "00.00.00";
                  
                }
                else
                {
                    mDeviceVersion = "N/A";
                }
                return;
            }

            string Version = (string)args[1];
            mDeviceVersion = Version;

        }

        /// <summary>
        /// Reports the end of the tar transfer. args[0] is 0 for success. transendtime marks the
        /// split between transfer time and device upgrade time in the log.
        /// </summary>
        void OnUploadStatus(params object[] args)
        {
            int statusResult = (int)args[0];
            transendtime = Time.realtimeSinceStartup;
            AddTestData(string.Format("传输固件耗时:{0} 传输状态:{1}:{2}\n", transendtime - mStartTime, statusResult==0?"成功":"失败",statusResult));
            // A failed transfer sets isTransFaild and asks the device for its log. The resulting
            // log callback starts the watchdog in OnGetLogCallback.
            if (statusResult != 0)
            {
                isTransFaild = true;
                OnDownDeviceLog();
                return;
            }
            isTransFaild = false;
            
        }
        /// <summary>
        /// 升级状态改变时的回调
        /// </summary>
        /// <param name="args">Arguments.</param>
        bool mIsStartUpgrading = false;
        /// <summary>
        /// Takes one upgrade result per round. args[0] is 1 for success, -100 for a transport
        /// timeout from the watchdog, and any other value is a failure. The 1800-second timeout in
        /// Update sends 0.
        /// </summary>
        void OnUpgradeStatus(params object[] args)
        {
            // mIsStartUpgrading is set only at the end of StartUpgrade. A result that arrives
            // before a round has started, or a duplicate result for the same round, is ignored.
            if (mIsStartUpgrading == false)
                return;
            mIsStartUpgrading = false;
            // A real result makes the pending watchdog unnecessary, so it is stopped to avoid
            // counting the round twice.
            if (mWaitForUpgradeStatus != null)
                StopCoroutine(mWaitForUpgradeStatus);
            // Results are only counted while testing. The reassignment raises StateChangeCallback
            // again without changing the state.
            if (mUpgradeState == UpgradeState.eUpgrading)
            {
                mUpgradeState = UpgradeState.eUpgrading;
            }
            else
            {
                return;
            }
            mUpgradeNum++;
            upgradeendtime = Time.realtimeSinceStartup;
            AddTestData(string.Format("升级固件耗时:{0}\n", upgradeendtime - transendtime));
            AddTestData(string.Format("升级总耗时耗时:{0}\n", upgradeendtime - mStartTime));
            int status = (int)args[0];
            AddTestData(string.Format("升级结果:{0}\n", status == 1 ? "成功" : "失败"));
            // Time stamp from the UTC fields, with 8 added to the hour value as written.
            AddTestData(string.Format("结束升级的时间{0}-{1}-{2}-{3}_{4}_{5}_{6}", DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, DateTime.UtcNow.Hour + 8, DateTime.UtcNow.Minute, DateTime.UtcNow.Second, DateTime.UtcNow.Millisecond));
            AddTestData("---------------------------------------------------------\n");
            if (status == 1)
            {
                mSuccessNum++;
            }
            else if (status == -100)
            {
                mTransporFaildNum++;
            }
            else
            {
                mFaildNum++;
                // With mFaildExit set, the state becomes eUpgradFinish here. The restart check at
                // the end therefore no longer sees eUpgrading, and no new round starts.
                if (mFaildExit == true)
                {
                    mUpgradeState = UpgradeState.eUpgradFinish;
                    AddTestData("测试失败中止");
                    FinisData();
                }
            }
            // Counts full rounds. With version exchange, two upgrades make one round: mUpgradeNum
            // 20 gives 20 / 2 = 10, which meets the default mRepeatNum of 10. An odd count rounds
            // down, so 19 gives 9.
            int UpgradeCount = 0;
            if (mTwoVersionExchange)
            {
                UpgradeCount = mUpgradeNum / 2;
            }
            else
            {
                UpgradeCount = mUpgradeNum;
            }
            if (UpgradeCount >= mRepeatNum)
            {
                mUpgradeState = UpgradeState.eUpgradFinish;
                FinisData();
                return;
            }
            // Schedules the next round 10 seconds later, replacing any pending StartUpgrade so
            // only one is waiting.
            if (mupgradestate == UpgradeState.eUpgrading)
            {
                mUpgradeState = UpgradeState.eUpgrading;
                if (mStartUpgrade != null)
                    StopCoroutine(mStartUpgrade);
                mStartUpgrade = StartCoroutine(StartUpgrade(10));
            }
        }

        /// <summary>
        /// Writes the summary counters, closes the test log and requests the device log. Lines
        /// added after this are dropped until OnClickUpgrade opens a new log file.
        /// </summary>
        private void FinisData()
        {
            AddTestData("---------------------------------------------------------");
            AddTestData(string.Format("循环升级次数:{0}\n", mTwoVersionExchange ? mUpgradeNum / 2 : mUpgradeNum));
            AddTestData(string.Format("升级总次数:{0}\n", mUpgradeNum));
            AddTestData(string.Format("升级成功次数:{0}\n", mSuccessNum));
            AddTestData(string.Format("升级失败次数:{0}\n", mFaildNum));
            AddTestData(string.Format("升级传输失败次数:{0}\n", mTransporFaildNum));
            CloseDataFile();
            OnDownDeviceLog();
        }

        /// <summary>
        /// Downloads the full version list for the product, caches it, and then fetches each
        /// version's cfg. It gives up at once when no account is signed in.
        /// </summary>
        private IEnumerator GetVersionList()
        {
            //登录成功之后才能下载升级信息
            if (BRIREREL.Foundations.Singleton<AccountManager>.Instance.isLogin == false)
            {
                yield break;
            }
            Dictionary<string, string> paramDict = new Dictionary<string, string>();
            paramDict.Add("product_id", sProductid);

            // Signature input is the server key, the product id and the token, in that order. The
            // server presumably recomputes it from the same fields.
            StringBuilder builder = new StringBuilder();
            builder.Append(sServerKey);
            builder.Append(sProductid);
            builder.Append(mToken);
            paramDict.Add("signature", GetSignature(builder.ToString()));

            paramDict.Add("token", mToken);
            paramDict.Add("account", mNickName);
            paramDict.Add("lan", "zh_cn");
            UnityWebRequest www = UnityWebRequest.Post("https://firmware-service.example/getfile/getallfile?need_upgrade_app=1", paramDict);
            www.timeout = 30;
            yield return www.SendWebRequest();
            if (www.isNetworkError == false)
            {
                Debug.Log("请求成功：code:" + www.responseCode + " data:" + www.downloadHandler.text);
                if (!Directory.Exists(FirmwareUpgradeDirectory))
                {
                    Directory.CreateDirectory(FirmwareUpgradeDirectory);
                }
                // The raw response is saved before parsing. The offline path in GoToGetVersionList
                // can then read the same list when the server cannot be reached.
                FileStream fileStream = new FileStream(FirmwareUpgradeDirectory + @"localverlist.verlist", FileMode.Create, FileAccess.Write, FileShare.Read);
                fileStream.Write(www.downloadHandler.data, 0, www.downloadHandler.data.Length);
                fileStream.Close();
                if (ParseVersionList(www.downloadHandler.text) == false)
                {
                    Debug.Log("解析版本文件出错");
                    yield break;
                }

                yield return StartCoroutine(GetSetverCFG());
            }
            else
            {
                Debug.Log("请求失败：code:" + www.responseCode + " error:" + www.error);
            }
        }

        /// <summary>
        /// For each listed version, downloads its signed cfg into "root/version/version.cfg.sig",
        /// creating the version folder as needed. Version selection runs only after every cfg
        /// arrives. A network error stops the loop and leaves later cfgs missing.
        /// </summary>
        IEnumerator GetSetverCFG()
        {
            for (int i = 0; i < mVersionFileList.Count; i++)
            {
                StringBuilder cfgpathbuilder = new StringBuilder();
                cfgpathbuilder.Append(FirmwareUpgradeDirectory);
                cfgpathbuilder.Append(mVersionFileList[i].product_version);
                cfgpathbuilder.Append("/");
                cfgpathbuilder.Append(mVersionFileList[i].product_version);
                cfgpathbuilder.Append(".cfg.sig");
                string dirpath = Path.GetDirectoryName(cfgpathbuilder.ToString());
                if (!Directory.Exists(dirpath))
                {
                    Directory.CreateDirectory(dirpath);
                }

                Dictionary<string, string> paramDict = new Dictionary<string, string>();
                paramDict.Add("product_id", sProductid);
                paramDict.Add("product_version", mVersionFileList[i].product_version);

                // Signature input is the server key, product id, product version and token, in
                // that order.
                StringBuilder builder = new StringBuilder();
                builder.Append(sServerKey);
                builder.Append(sProductid);
                builder.Append(mVersionFileList[i].product_version);
                builder.Append(mToken);
                paramDict.Add("signature", GetSignature(builder.ToString()));

                string fileIntegrityUrl = "https://firmware-service.example/getfile/download";
                paramDict.Add("token", mToken);
                paramDict.Add("account", mNickName);
                UnityWebRequest www = UnityWebRequest.Post(fileIntegrityUrl, paramDict);
                www.timeout = 30;
                yield return www.SendWebRequest();
                if (www.isNetworkError == false)
                {
                    FileStream fileStream = new FileStream(cfgpathbuilder.ToString(), FileMode.Create, FileAccess.Write, FileShare.Read);
                    fileStream.Write(www.downloadHandler.data, 0, www.downloadHandler.data.Length);
                    fileStream.Close();
                }
                else
                {
                    yield break;
                }

            }
            InitVersionListUI();
        }

        /// <summary>
        /// Request signature: the MD5 result from FilesHelper for the given text, lowercased.
        /// </summary>
        private string GetSignature(string info)
        {
            string signature = FilesHelper.md5(info).ToLower();
            return signature;

        }
        /// <summary>
        /// Parses the version list JSON, a top-level array of objects, into mVersionFileList. Each
        /// entry keeps product_version, flow and released_time as strings and release_note as a
        /// dictionary. A field that is missing stays unset.
        /// </summary>
        private bool ParseVersionList(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }

            // The old list is cleared even when parsing later fails. Because each entry is added
            // before its element is checked, a non-object element returns false and leaves a
            // partly filled list whose last entry is blank.
            mVersionFileList.Clear();
            List<object> root = Json.Deserialize(json) as List<object>;
            if (root == null)
            {
                return false;
            }

            for (int i = 0; i < root.Count; ++i)
            {
                VersionFile verFile = new VersionFile();
                mVersionFileList.Add(verFile);
                Dictionary<string, object> value = root[i] as Dictionary<string, object>;

                if (value == null)
                {
                    return false;
                }
                object v = null;
                value.TryGetValue("product_version", out v);
                if (v != null)
                {
                    verFile.product_version = v.ToString();
                }

                v = null;
                value.TryGetValue("flow", out v);
                if (v != null)
                {
                    verFile.flow = v.ToString();
                }

                v = null;
                value.TryGetValue("released_time", out v);
                if (v != null)
                {
                    verFile.released_time = v.ToString();
                }

                v = null;
                value.TryGetValue("release_note", out v);
                if (v != null)
                {
                    verFile.release_note = v as Dictionary<string, object>;
                }

            }

            return true;

        }
        /// <summary>
        /// Reads a .cfg.sig file. The XML starts at the "&lt;brirerel&gt;" tag, so any bytes before
        /// it and trailing NUL characters are cut away. A tag found at index 0 or not found at all
        /// is rejected.
        /// </summary>
        private bool ParserCFGByContent(string content, ref FirmwareRelease pCfgRelease)
        {
            if (pCfgRelease == null)
            {
                pCfgRelease = new FirmwareRelease();
            }
            // Only a missing "<brirerel>" tag is rejected. A tag at index 0 keeps the whole
            // string, and Trim removes NUL characters from both ends of what remains.
            int sPos = content.IndexOf("<brirerel>");
            if (sPos < 0)
            {
                Debug.Log("CFG 文件错误");
                return false;
            }
            content = content.Substring(sPos).Trim(new char[] { '\u0000' });
            XmlDocument docXml = new XmlDocument();
            // Turns off external entity resolution, so loading the cfg never fetches referenced
            // resources.
            docXml.XmlResolver = null;

            docXml.LoadXml(content);
            // The document's first child is the "<brirerel>" element. This variable holds that
            // element's first child, whose "id" attribute becomes the device id.
            XmlNode brirerel = docXml.FirstChild.FirstChild;
            if (brirerel != null)
            {
                pCfgRelease.deviceid = brirerel.Attributes["id"].Value;
                // The firmware node sits two levels further down, as the first child of the first
                // child. Its attributes give the release version and rollback and enforce
                // settings, and its children are the modules.
                XmlNode firmware = brirerel.FirstChild.FirstChild;
                if (firmware != null)
                {
                    pCfgRelease.version = firmware.Attributes["version"].Value;

                    pCfgRelease.antirollback = firmware.Attributes["antirollback"].Value;
                    pCfgRelease.antirollback_ext = firmware.Attributes["antirollback_ext"].Value;
                    pCfgRelease.enforce_ext = firmware.Attributes["enforce_ext"].Value;

                    pCfgRelease.enforce_time = firmware.Attributes["enforce_time"].Value;
                    pCfgRelease.from = firmware.Attributes["from"].Value;
                    pCfgRelease.expire = firmware.Attributes["expire"].Value;
                    pCfgRelease.mModuleList = new List<FirmwareModule>();
                    foreach (XmlNode module in firmware.ChildNodes)
                    {
                        FirmwareModule pModuleItem = new FirmwareModule();
                        pModuleItem.id = module.Attributes["id"].Value;
                        pModuleItem.version = module.Attributes["version"].Value;
                        pModuleItem.type = module.Attributes["type"].Value;
                        pModuleItem.group = module.Attributes["group"].Value;
                        int length = 0;
                        // A size that does not parse as an int leaves 0.
                        int.TryParse(module.Attributes["size"].Value, out length);
                        pModuleItem.size = length;
                        pModuleItem.md5 = module.Attributes["md5"].Value;


                        // A module's local path is "root + release version + /" followed by the
                        // element's text. Download, completion matching and the tar packing all
                        // rely on this path.
                        StringBuilder sb = new StringBuilder();
                        sb.Append(FirmwareUpgradeDirectory);
                        sb.Append(pCfgRelease.version);
                        sb.Append("/");
                        sb.Append(module.InnerText);
                        pModuleItem.filename = sb.ToString();

                        pCfgRelease.mModuleList.Add(pModuleItem);

                    }
                }
                else
                {
                    Debug.Log("解析CFG文件错误");
                    return false;
                }

            }
            else
            {
                Debug.Log("解析CFG文件错误");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only logs whether the network is reachable. It does not restart any request.
        /// </summary>
        private void OnNetChange(params object[] args)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("网络断开");
                return;
            }
            Debug.Log("网络连接");
        }

        /// <summary>
        /// Parses the cached cfgs of mLowVersion and mHighVersion and collects modules whose files
        /// are not yet on disk. It then sets eWaitDownload if any are missing and eWaitUpgrade
        /// otherwise.
        /// </summary>
        private void UpdateNeedDowload()
        {
            mLowNeedDownModulList.Clear();
            mHighNeedDownModulList.Clear();
            FirmwareRelease lowrelease = new FirmwareRelease();
            FirmwareRelease highrelease = new FirmwareRelease();
            //版本文件解析
            StreamReader cfgStreamReader;
            // If either cfg is missing, the method returns with both lists already cleared and the
            // state unchanged.
            if (File.Exists(FirmwareUpgradeDirectory + mLowVersion + "/" + mLowVersion + ".cfg.sig"))
            {
                cfgStreamReader = new StreamReader(new FileStream(FirmwareUpgradeDirectory + mLowVersion + "/" + mLowVersion + ".cfg.sig",
                FileMode.Open, FileAccess.Read, FileShare.Read), Encoding.GetEncoding("utf-8"));
                ParserCFGByContent(cfgStreamReader.ReadToEnd(), ref lowrelease);
            }
            else
            {
                return;
            }
            if (File.Exists(FirmwareUpgradeDirectory + mHighVersion + "/" + mHighVersion + ".cfg.sig"))
            {
                cfgStreamReader = new StreamReader(new FileStream(FirmwareUpgradeDirectory + mHighVersion + "/" + mHighVersion + ".cfg.sig",
                FileMode.Open, FileAccess.Read, FileShare.Read), Encoding.GetEncoding("utf-8"));
                ParserCFGByContent(cfgStreamReader.ReadToEnd(), ref highrelease);
            }
            else
            {
                return;
            }

            foreach (var item in lowrelease.mModuleList)
            {
                if (!string.IsNullOrEmpty(item.filename) && !File.Exists(item.filename))
                {
                    mLowNeedDownModulList.Add(item);
                }
            }
            foreach (var item in highrelease.mModuleList)
            {
                if (!string.IsNullOrEmpty(item.filename) && !File.Exists(item.filename))
                {
                    mHighNeedDownModulList.Add(item);
                }
            }
            // Without version exchange only the low version is installed, so missing high-version
            // modules are not downloaded.
            if (!mTwoVersionExchange)
            {
                mHighNeedDownModulList.Clear();
            }

            if (mLowNeedDownModulList.Count + mHighNeedDownModulList.Count > 0)
            {
                mUpgradeState = UpgradeState.eWaitDownload;
            }
            else
            {
                mUpgradeState = UpgradeState.eWaitUpgrade;
            }
        }

        /// <summary>
        /// Packs every top-level file in the current version's folder into "root + version + .tar"
        /// and then asks the controller to start the upgrade with that archive. Entry names have no
        /// folder part, and one frame passes after each entry is written.
        /// </summary>
        IEnumerator StartTar()
        {
            StringBuilder starbuilder = new StringBuilder();
            starbuilder.Append(FirmwareUpgradeDirectory);
            starbuilder.Append(mCurrentUpVersion);
            starbuilder.Append(".tar");

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(FirmwareUpgradeDirectory);
            stringBuilder.Append(mCurrentUpVersion);
            stringBuilder.Append("/");

            using (Stream outStream = File.Create(starbuilder.ToString()))
            {
                using (TarArchive archive = TarArchive.CreateOutputTarArchive(outStream, TarBuffer.DefaultBlockFactor))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(stringBuilder.ToString());
                    FileInfo[] filelist = dirInfo.GetFiles();
                    foreach (FileInfo file in filelist)
                    {
                        var tmp = file.Name;
                        if (CanCopy(tmp))
                        {
                            var entry = TarEntry.CreateEntryFromFile(file.FullName);
                            entry.Name = tmp;
                            archive.WriteEntry(entry, false);
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    archive.Close();
                }
                outStream.Close();
            }
            // Runs after both using blocks have closed the archive, so the controller is only
            // given the path of a finished file.
            mFirmwareUpgradeController.SendStartFirmwarmUpgrade(starbuilder.ToString());
        }


        /// <summary>
        /// File name endings left out of the tar. The check is case-sensitive.
        /// </summary>
        static string[] exts = { ".DS_Store", ".meta" };

        private static bool CanCopy(string filename)
        {
            foreach (var item in exts)
            {
                if (filename.EndsWith(item))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Picks the versions to test from the version list: the second-last entry becomes low and
        /// the last becomes high. With [a, b, c], low is b and high is c. With a single entry, both
        /// are set to it. With an empty list, the earlier values stay.
        /// </summary>
        private void InitVersionListUI()
        {
            List<string> versionlist = new List<string>();
            for (int i = 0; i < mVersionFileList.Count; i++)
            {
                versionlist.Add(mVersionFileList[i].product_version);
            }

            if (versionlist.Count >= 2)
            {
                mLowVersion = versionlist[versionlist.Count - 2];
                mHighVersion = versionlist[versionlist.Count - 1];
            }
            else if (versionlist.Count >= 1)
            {
                mLowVersion = versionlist[versionlist.Count - 1];
                mHighVersion = versionlist[versionlist.Count - 1];
            }
            UpdateNeedDowload();
        }



        /// <summary>
        /// Recomputes the missing modules after the user picks different versions.
        /// </summary>
        public void OnChangeVersion()
        {
            mSelectVersion = true;
            UpdateNeedDowload();
        }

        /// <summary>
        /// Restarts the download pass. The state becomes eDownloading at once, and
        /// mudulesigComplete moves it to eWaitUpgrade when the last file arrives.
        /// </summary>
        public void OnClickDowload()
        {
            if (mDownLoadCorotine != null)
                StopCoroutine(mDownLoadCorotine);
            mDownLoadCorotine = StartCoroutine(IDownLoad());
            mUpgradeState = UpgradeState.eDownloading;
        }

        /// <summary>
        /// Queues one download per missing module, low version first and then high. The lists are
        /// copied first because completion callbacks remove entries from them while downloads are
        /// running.
        /// </summary>
        private IEnumerator IDownLoad()
        {
            //先下载低版本
            yield return null;
            //防止在下载过程中更新错误了
            List<FirmwareModule> templist = new List<FirmwareModule>();
            templist.AddRange(mLowNeedDownModulList);
            foreach (FirmwareModule item in templist)
            {
                Dictionary<string, string> paramDict = new Dictionary<string, string>();
                // Signature input is the server key, product id, product version, module id,
                // module version and token, in that order.
                StringBuilder builder = new StringBuilder();
                builder.Append(sServerKey);
                builder.Append(sProductid);
                builder.Append(mLowVersion);
                builder.Append(item.id);
                builder.Append(item.version);
                builder.Append(mToken);
                paramDict.Add("signature", GetSignature(builder.ToString()));
                paramDict.Add("product_id", sProductid);
                paramDict.Add("product_version", mLowVersion);
                paramDict.Add("module_id", item.id);
                paramDict.Add("module_version", item.version);
                // The server is given only the file name. With forward slashes in place,
                // "x/1.0/m.bin" becomes "m.bin". The full local path remains the save target.
                string fileurl = item.filename.Replace('\\', '/');
                fileurl = fileurl.Substring(fileurl.LastIndexOf('/') + 1);
                paramDict.Add("filename", fileurl);
                paramDict.Add("token", mToken);
                paramDict.Add("account", mNickName);
                // The same handlers are registered on every download. The completion handler finds
                // the finished module by its full local path.
                FirmwareDownloadFileHandler tHandler = FirmwareDownlaodFileTestTool._Instance.StartDownload("https://firmware-service.example/getfile/firmware", item.filename, paramDict);
                if (tHandler != null)
                {
                    tHandler.RegisteProgressBack(Progress1);
                    tHandler.RegisteReceiveTotalLengthBack(Total);
                    tHandler.RegisteCompleteBack(mudulesigComplete);
                    tHandler.RegisteReceiveLength(ReceiveData);
                }
            }
            List<FirmwareModule> templist1 = new List<FirmwareModule>();
            templist1.AddRange(mHighNeedDownModulList);
            foreach (FirmwareModule item in templist1)
            {
                Dictionary<string, string> paramDict = new Dictionary<string, string>();
                StringBuilder builder = new StringBuilder();
                builder.Append(sServerKey);
                builder.Append(sProductid);
                builder.Append(mHighVersion);
                builder.Append(item.id);
                builder.Append(item.version);
                builder.Append(mToken);
                paramDict.Add("signature", GetSignature(builder.ToString()));
                paramDict.Add("product_id", sProductid);
                paramDict.Add("product_version", mHighVersion);
                paramDict.Add("module_id", item.id);
                paramDict.Add("module_version", item.version);
                string fileurl = item.filename.Replace('\\', '/');
                fileurl = fileurl.Substring(fileurl.LastIndexOf('/') + 1);
                paramDict.Add("filename", fileurl);
                paramDict.Add("token", mToken);
                paramDict.Add("account", mNickName);
                FirmwareDownloadFileHandler tHandler = FirmwareDownlaodFileTestTool._Instance.StartDownload("https://firmware-service.example/getfile/firmware", item.filename, paramDict);
                if (tHandler != null)
                {
                    tHandler.RegisteProgressBack(Progress1);
                    tHandler.RegisteReceiveTotalLengthBack(Total);
                    tHandler.RegisteCompleteBack(mudulesigComplete);
                    tHandler.RegisteReceiveLength(ReceiveData);
                }
            }
        }
        /// <summary>
        /// Called by the download tool when a download fails. Unity's overloaded equality makes the
        /// check true after this component is destroyed. The missing lists are then rebuilt from
        /// disk, so already saved files are not fetched again.
        /// </summary>
        private void sigDownError(string Path)
        {
            if (this== null)
                return;
            UpdateNeedDowload();
            mUpgradeState = UpgradeState.eWaitDownload;
            Debug.Log("固件下载错误,请重新下载");
        }
        /// <summary>
        /// Starts the stress test. It refuses with a warning when the robot is not connected, and
        /// otherwise opens a new log file, writes the settings and starts the first round after one
        /// second.
        /// </summary>
        public void OnClickUpgrade()
        {
            if (mControl.IsConnect()==false)
            {
                Toast.MakeMessage(Languages.GetTextByKey("single_device_not_connect"),ToastSheme.Warning);
                return;
            }
            CreateLogFile();
            AddTestData("开始升级压力测试\n" + string.Format("循环次数:{0}\n升级失败是否退出:{1}\n选择升级的版本:{2} -- {3}\n", mRepeatNum, mFaildExit ? "是" : "否", mLowVersion, mHighVersion));
            AddTestData("-------------------------------------------------------------------------");
            if (mStartUpgrade != null)
                StopCoroutine(mStartUpgrade);
            // Any pending round is replaced, so clicking again does not run two rounds at once.
            // The counters are reset after the coroutine is scheduled, but before its one-second
            // wait ends.
            mStartUpgrade = StartCoroutine(StartUpgrade(1));
            mUpgradeState = UpgradeState.eUpgrading;
            mUpgradeNum = 0;
            mFaildNum = 0;
            mSuccessNum = 0;
            
        }

        /// <summary>
        /// Asks the device for its firmware log as a tar, saved under a time-stamped name in the
        /// UpgradeTest folder. The time stamp uses the same UTC fields as the log lines.
        /// </summary>
        public void OnDownDeviceLog()
        {
            string logFilePath = Application.persistentDataPath + string.Format("/UpgradeTest/DeviceLog{0}-{1}-{2}-{3}_{4}_{5}_{6}.tar", DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, DateTime.UtcNow.Hour + 8, DateTime.UtcNow.Minute, DateTime.UtcNow.Second, DateTime.UtcNow.Millisecond);
            BRIRERELUnityEvent eventData = new BRIRERELUnityEvent(BRIRERELUnityEventType.FirmwareUpgrade, (uint)FirmwareCommand.DownloadFirmwareTarLog);
            BRIRERELUnityBridge.Instance().SendEvent(eventData,logFilePath,0);
        }
        /// <summary>
        /// Runs one upgrade round after the given delay, waiting in 60-second steps while the robot
        /// is disconnected.
        /// </summary>
        IEnumerator StartUpgrade(int second)
        {
            yield return new WaitForSeconds(second);
            while (mControl.IsConnect() == false)
            {
                yield return new WaitForSeconds(60);
            }
            //每次升级选择版本
            if (mDeviceVersion.Equals(mLowVersion))
            {
                mCurrentUpVersion = mHighVersion;
            }
            else
            {
                mCurrentUpVersion = mLowVersion;
            }
            // Without version exchange, the same low version is installed every round, whatever
            // the device reports.
            if (!mTwoVersionExchange)
            {
                mCurrentUpVersion = mLowVersion;
            }
            AddTestData(string.Format("第 {0} 升级测试", mUpgradeNum + 1));
            AddTestData(string.Format("小车固件版本:{0}  升级固件版本:{1}", mDeviceVersion, mCurrentUpVersion));
            AddTestData(string.Format("开始升级的时间{0}-{1}-{2}-{3}_{4}_{5}_{6}", DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, DateTime.UtcNow.Hour + 8, DateTime.UtcNow.Minute, DateTime.UtcNow.Second, DateTime.UtcNow.Millisecond));
            Debug.Log("开始升级到" + mCurrentUpVersion);
            if (mStartTar != null)
                StopCoroutine(mStartTar);
            mStartTar = StartCoroutine(StartTar());
            // Starts the round clock used by the Update timeout and the log durations.
            // mIsStartUpgrading then opens OnUpgradeStatus for exactly one result.
            mStartTime = Time.realtimeSinceStartup;
            mIsStartUpgrading = true;
        }

        float mStartTime;
        float transendtime;
        float upgradeendtime;
        /// <summary>
        /// Sets mLowVersion from the text of the chosen option of the low-version dropdown, found
        /// by its path under this object. The missing lists are not refreshed. OnChangeVersion does
        /// that.
        /// </summary>
        public void OnChangeLowVersion(int index)
        {
            string result = transform.Find("Viewport/Content/FirmwareLowVersionSelectNode/Dropdown").GetComponent<Dropdown>().options[index].text;
            mLowVersion = result;
        }

        /// <summary>
        /// Same as the low-version handler, but for the high-version dropdown.
        /// </summary>
        public void OnChangeHighVersion(int index)
        {
            string result = transform.Find("Viewport/Content/FirmwareHighVersionSelectNode/Dropdown").GetComponent<Dropdown>().options[index].text;
            mHighVersion = result;
        }

        private void Complete(string path)
        {
            Debug.Log("下载完成，文件路径=>" + path);
        }


        /// <summary>
        /// Registered as the total-length callback of each download. The length is ignored.
        /// </summary>
        private void Total(int length)
        {
        }

        private void Progress1(float progress)
        {
            Debug.Log("下载进度:" + progress);
        }

        /// <summary>
        /// Registered as the received-length callback of each download. The length is ignored.
        /// </summary>
        private void ReceiveData(int lenght)
        {
        }
        Coroutine mStartTar;
        Coroutine mStartUpgrade;
        /// <summary>
        /// Version installed by the current round, set by StartUpgrade and used by StartTar for the
        /// folder and archive name.
        /// </summary>
        public string mCurrentUpVersion = "";

        Coroutine mDownLoadCorotine;

        /// <summary>
        /// Completion callback for module downloads. It removes the module whose local path
        /// matches, from whichever list holds it. Once both lists are empty, the state becomes
        /// eWaitUpgrade.
        /// </summary>
        private void mudulesigComplete(string path)
        {
            Debug.Log("下载完成，文件路径=>" + path);
            FirmwareModule t1 = mLowNeedDownModulList.Find(s1 => s1.filename == path);
            if (t1 != null)
            {
                mLowNeedDownModulList.Remove(t1);
            }
            FirmwareModule t2 = mHighNeedDownModulList.Find(s1 => s1.filename == path);
            if (t2 != null)
            {
                mHighNeedDownModulList.Remove(t2);
            }
            if (mLowNeedDownModulList.Count <= 0 && mHighNeedDownModulList.Count <= 0)
            {
                Debug.Log("固件下载完成");
                mUpgradeState = UpgradeState.eWaitUpgrade;
            }
        }
        /// <summary>
        /// Writer for the current test log. It is null when no test is running or the file could
        /// not be created, and AddTestData then drops the line.
        /// </summary>
        System.IO.StreamWriter mTestDatasw = null;
        /// <summary>
        /// Creates the UpgradeTest folder and opens a new time-stamped TestData file. If an
        /// IOException occurs, only the message is printed and the writer stays null.
        /// </summary>
        void CreateLogFile()
        {
            try
            {
                string sLogPath = Path.GetDirectoryName(Application.persistentDataPath + "/UpgradeTest/");
                if (!Directory.Exists(sLogPath))
                {
                    Directory.CreateDirectory(sLogPath);
                }
                mTestDatasw = new System.IO.StreamWriter(new System.IO.FileStream(Application.persistentDataPath + string.Format("/UpgradeTest/TestData{0}-{1}-{2}-{3}_{4}_{5}_{6}.txt", DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, DateTime.UtcNow.Hour + 8, DateTime.UtcNow.Minute, DateTime.UtcNow.Second, DateTime.UtcNow.Millisecond), System.IO.FileMode.Create));

            }
            catch (System.IO.IOException e)
            {
                Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// Each line is flushed at once, so it reaches the file even if the app stops before
        /// CloseDataFile.
        /// </summary>
        void AddTestData(string mLog)
        {
            if (mTestDatasw != null)
            {
                mTestDatasw.WriteLine(mLog);
                mTestDatasw.Flush();
            }
        }

        /// <summary>
        /// Setting the writer to null makes a second call do nothing, for example OnDestroy after
        /// FinisData.
        /// </summary>
        void CloseDataFile()
        {
            if (mTestDatasw != null)
            {
                mTestDatasw.Close();
                mTestDatasw = null;
            }
        }

        /// <summary>
        /// Set after a failed transfer and cleared after a successful one or once the watchdog
        /// starts. It is also cleared by the Update timeout.
        /// </summary>
        bool isTransFaild = false;

        /// <summary>
        /// Handle of the 300-second watchdog, kept so a real upgrade result or a new log result can
        /// stop it.
        /// </summary>
        Coroutine mWaitForUpgradeStatus;
    }
}
