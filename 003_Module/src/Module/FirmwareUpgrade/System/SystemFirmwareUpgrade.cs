/*
 * Runs the firmware upgrade flow for a connected robot with a state machine. Each check compares
 * three releases: the server's newest, the one cached on the phone, and the one reported by the
 * device. `StateCheckingCfg.CompareVersion` uses them to choose between downloading, offering a
 * download, offering an install, or reporting the latest version. Server data comes through a
 * chain of coroutines on `LogicRoot`: API map, then per-language version lists, then the signed
 * release config. `LoadLolcalCfg` runs on a worker thread and posts its results back to the main
 * thread. The owner must call `start` before `update` and `stop`; `start` wires every event and
 * controller callback and `stop` removes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using Base.TOOL;
using Base.TOOL.MiniJSON;
using Base.AppService;
using COMMON;
using ValnoRex;
using LOGIC;
using Base.CONTROL;
using BRIREREL;
using BRIREREL.Robot.Advance;
using ICSharpCode.SharpZipLib.Tar;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using UnityEngine;
using UnityEngine.Networking;
using BRIRERELThreading = ValnoRex.BRIRERELThreading;


namespace Module.FirmwareUpgrade.System
{
    using InfoShow = COMMON.InfoShow;
    using Toast = COMMON.Toast;
    /// <summary>
    /// Owner calls `start`, `update` each frame, then `stop`. `update` calls
    /// `mStateMachine.Update()` with no null check, so it must not run before `start` has created
    /// the state machine.
    /// </summary>
    public class SystemFirmwareUpgrade : ISystem
    {
        /// <summary>
        /// Overwritten by `SetCurrentProductID`. It is sent as `product_id` and appended to every
        /// signature after `GetAPI`, so changing it changes which server catalogue and file
        /// signatures are used.
        /// </summary>
        private static string sProductid = "xw607";
        /// <summary>
        /// In the API request and the connection test it is appended after the form values. In the
        /// later requests it comes first, before product id, version fields and token.
        /// </summary>
        private static string sServerKey = "YOUR_SERVER_KEY";
        /// <summary>
        /// These four paths are static, so `SetCurrentProductID` rewrites them for the whole
        /// process. `FirmwareUpgradeDirectory` and `AppLocalCfgPath` pick the plain or the
        /// encrypted pair by `mIsEncrypted`.
        /// </summary>
        private static string sFirmwareUpgradeDirectory = Common.DataPath + "FirmwareUpgrade/";
        private static string sAppLocalCfgPath = Common.DataPath + "FirmwareUpgrade/applocalcfg.cfg";

        private static string sEncryptedFirmwareUpgradeDirectory = Common.DataPath + "FirmwareUpgradeEncrypted/";
        private static string sEncryptedAppLocalCfgPath = Common.DataPath + "FirmwareUpgradeEncrypted/applocalcfg.cfg";
        /// <summary>
        /// Filled by `ParseConfigRespose` under the keys `config`, `firm`, `allfile`, `test` and
        /// `down`. Each coroutine checks `ContainsKey` before using an entry and fails the check if
        /// it is absent.
        /// </summary>
        private Dictionary<string, string> mFirmwareUpgradeAPIS = new Dictionary<string, string>();
        /// <summary>
        /// One version list per language, created on demand by `GetVersionFileListByLanguageType`.
        /// `start` and `stop` clear the lists but keep the keys, so list instances handed out
        /// earlier stay valid.
        /// </summary>
        private Dictionary<BRIRERELLanguageType, List<VersionFile>> mVersionFileDic = new Dictionary<BRIRERELLanguageType, List<VersionFile>>();
        /// <summary>
        /// Modules whose file is not yet on disk, rebuilt by `CalculateNeedDownModule` in ascending
        /// size order. `mudulesigComplete` removes finished ones, and the last removal raises
        /// `Event_DownloadFinih`.
        /// </summary>
        private List<FirmwareModule> mNeedDownModulList = new List<FirmwareModule>();
        /// <summary>
        /// `isValid` on the server release is set only by `StateCheckingCfg.OnGetServerCfgEvent`
        /// and cleared by `StateDownloading` when the server test fails, not by the download
        /// coroutines themselves.
        /// </summary>
        private FirmwareRelease mServerFirmwareRelease = new FirmwareRelease();
        /// <summary>
        /// Filled from the config the device sends. It is reset on disconnect and on every new cfg
        /// or failure status.
        /// </summary>
        private FirmwareRelease mDeviceFirmwareRelease = new FirmwareRelease();
        /// <summary>
        /// The cached release parsed from `AppLocalCfgPath`. It is valid only after `LoadLolcalCfg`
        /// has matched every module file's md5.
        /// </summary>
        private FirmwareRelease mAppFirmwareRelease = new FirmwareRelease();
        protected StateMachine<SystemFirmwareUpgrade> mStateMachine;
        private BRIRERELFirmwareUpgradeController mFirmwareUpgradeController;
        private IControl mController;
        /// <summary>
        /// Starts as `NotReachable`. `update` compares it with `Application.internetReachability`
        /// each frame and raises `Event_NetChange` on a difference; `StateInitialize.Enter`
        /// refreshes it without raising the event.
        /// </summary>
        private NetworkReachability mNetworkState = NetworkReachability.NotReachable;
        /// <summary>
        /// Byte totals for the current download. `StateDownloading` reports `mHadDownTotalSize /
        /// mNeedDownTotalSize` as progress, and `CheckDownLoadTimeOut` watches `mHadDownTotalSize`
        /// for stalls.
        /// </summary>
        public int mNeedDownTotalSize = 0;
        public int mHadDownTotalSize = 0;
        /// <summary>
        /// Both progress values are written by controller callbacks and read each frame by the
        /// `Execute` of `StateUpLoadtoDevice` and `StateDeviceUpgradeing`.
        /// </summary>
        public int mUpdataUploadProgress = 0;
        public int mUpdateUpgradeProgress = 0;
        /// <summary>
        /// Reset to 0 on disconnect. `OnDeviceRequestUpgrade` ignores device requests while it is
        /// 50 or less, so no request is acted on until a battery report above 50 arrives.
        /// </summary>
        private int mBatteryPowerPercent = 0;
        /// <summary>
        /// While true, `StateCheckingCfg` holds back `CompareVersion` until its one-second
        /// countdown clock clears the flag.
        /// </summary>
        public bool mNeedWaitChecking = true;//产品需求 固件准备装备中
        /// <summary>
        /// Read by `StateWaitDeviceReboot`: 1 selects a 300-second reboot countdown, any other
        /// value 60 seconds.
        /// </summary>
        public int mRebootType = 1;
        /// <summary>
        /// Set while a device-initiated upgrade prompt is scheduled or open. It stops `update` from
        /// polling device messages and `OnDeviceRequestUpgrade` from stacking a second prompt.
        /// </summary>
        private bool mIsDeviceReqestUpgrade = false;
        /// <summary>
        /// Whether the firmware view is open. Upgrade progress and status arriving while it is
        /// closed are turned into a request to open the upgrade UI instead of going straight to the
        /// states.
        /// </summary>
        private bool mIsOpenFirmwareView = false;
        public bool mIsUserClickDownload = false;//主要是给状态机使用的  表示是用户点击进入的升级界面
        private bool mIsLogin = false;
        private string mToken = "";
        private string mNickName = "";
        private bool mIsEncrypted = true;
        private bool mDeviceIsEncrypted = false;
        /// <summary>
        /// Frame counter for the 60-frame message poll in `update`. It is reset after passing 1000
        /// and on each accepted device request.
        /// </summary>
        private int mFrame = 0;
        private BRIRERELProductType mCurrentProducType;
        /// <summary>
        /// Hold an upgrade status that arrived while the view was closed. `OnLogicFirmwareUpgrade`
        /// delivers it once when the upgrade UI is entered.
        /// </summary>
        private bool mNeedSowUpgradeStatus = false;
        private int mUpgradeStatus = 0;
        /// <summary>
        /// Set when a gamepad upgrade starts, so the next gamepad connect can report success.
        /// </summary>
        private bool mGamePadRebooting = false;
        /// <summary>
        /// Set by `LoadLolcalCfg` when a downloaded module fails its md5 check, and cleared on each
        /// entry to `StateDownloading`. The counter is compared with 5 in `CompareVersion` to stop
        /// automatic re-downloads.
        /// </summary>
        public bool DownLoadSigFileCheckFaild = false;
        public int DownLoadSigFileCheckFaildNum = 0;
        /// <summary>
        /// Handle of the running `DownloadSIG` coroutine, kept so a restart can stop the previous
        /// one first.
        /// </summary>
        private Coroutine mDownloadSIGCoroutine = null;
        /// <summary>
        /// Guard so that only one `TestServerConnect` runs at a time, however many download errors
        /// arrive.
        /// </summary>
        private bool mStartTestServerConnect = false;
        /// <summary>
        /// Device state codes; if any working device reports one of them,
        /// `GetChassisAddressConflict` returns true.
        /// </summary>
        private List<int> NotWantToShow = new List<int>() { 16809994, 16809995, 16809996, 16809997 };
        private bool mGamePadisConect = false;
        /// <summary>
        /// Last gamepad version reported by the device. This default is kept until a query answers.
        /// </summary>
        private string mGamePadVersion = "00.00.00.00";
        /// <summary>
        /// All cached firmware, version lists and the tar archive live under this directory, which
        /// follows the product type and the encrypted flag.
        /// </summary>
        private string FirmwareUpgradeDirectory
        {
            get
            {
                if (mIsEncrypted)
                {
                    return sEncryptedFirmwareUpgradeDirectory;
                }
                return sFirmwareUpgradeDirectory;
            }
        }
        /// <summary>
        /// Holds the text of the last server release config. `LoadLolcalCfg` parses it to rebuild
        /// `mAppFirmwareRelease`.
        /// </summary>
        private string AppLocalCfgPath
        {
            get
            {
                if (mIsEncrypted)
                {
                    return sEncryptedAppLocalCfgPath;
                }
                return sAppLocalCfgPath;
            }
        }
        /// <summary>
        /// Sent as the last argument of every `Event_UIChangeState`, so the UI can tell a
        /// user-started download from an automatic one.
        /// </summary>
        public bool IsUserClickDownload
        {
            get
            {
                return mIsUserClickDownload;
            }
            set
            {
                mIsUserClickDownload = value;
            }
        }
        // 切换了产品就要重新检测  只有登陆了  才可以真正检测
        public void start()
        {
            // Credentials are cached here. The token and the email (stored as nickname) go into
            // every request after `GetAPI`, so they must be current before `LoadServerCfg` runs.
            mIsLogin = BRIREREL.Foundations.Singleton<AccountManager>.Instance.CheckIsLogin();
            mToken = BRIREREL.Foundations.Singleton<AccountManager>.Instance.SignProfileModel.token;
            mNickName = BRIREREL.Foundations.Singleton<AccountManager>.Instance.SignProfileModel.email;

            // Drops API entries, version lists and the pending download list from any earlier
            // session, so a restart does not reuse stale server data.
            mFirmwareUpgradeAPIS.Clear();
            foreach (KeyValuePair<BRIRERELLanguageType, List<VersionFile>> pair in mVersionFileDic)
            {
                if (pair.Value != null)
                {
                    pair.Value.Clear();
                }
            }
            mNeedDownModulList.Clear();
      
            mFirmwareUpgradeController = BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.FirmwareUpgrade;
            mController = ControllerFactory.GetControl(ConnectMode.Real);
            // The state machine is created and its states registered before `SetCurrentState`
            // below, because setting a state needs the registered keys.
            mStateMachine = new StateMachine<SystemFirmwareUpgrade>(this);
            RegisterStates();
            // Resets all three releases and points the paths at the current product's directories
            // before `Initialize` loads the cache.
            SetCurrentProductID(ProductIdentifyManager.defaultManager().ProductType);
            // Without a login the flow does not start here; `OnLoginSucess` or `OnProductChanged`
            // later move it to `Initialize`.
            if (mIsLogin)
            {
                mStateMachine.SetCurrentState(FirmwareUpgradeState.Initialize);
            }
            // Every subscription below is undone in `stop` with the same delegate, so handlers
            // added here must be mirrored there.
            ProductIdentifyManager.defaultManager().OnProductChangedAction += OnProductChanged;
            EventMachine.Register(CommonEventID.Event_Logic_EnterFirmwareUpgrade, OnLogicFirmwareUpgrade);
            EventMachine.Register(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
            EventMachine.Register(CommonEventID.Event_UIView_Open, OnOpenFirmwareUpgradeView);
            EventMachine.Register(FUEventID.Event_UI2Exit, OnCloseFirmwareUpgrade);
            EventMachine.Register(FUEventID.Event_GetCurrentState, OnGetCurrentState);
            EventMachine.Register(FUEventID.Event_GetDeviceCfg, OnGetDeviceCfg);
            EventMachine.Register(FUEventID.Event_GetAppCacheCfg, OnGetAppCacheCfg);
            EventMachine.Register(FUEventID.Event_UIGetGamePadAppFirmVersion, OnGetAppGamePadVersion);
            EventMachine.Register(CommonEventID.Event_GamePadIsConnect, OnGamePadConnect);
            EventMachine.Register(CommonEventID.Event_UIView_DeviceRequestUpgrade, OnDeviceRequestUpgrade);
            // Two handlers share `ISCONNECT`: `OnDeviceConnectChange` updates device state and
            // raises UI events, and `OnRobomasterConnection` pulls the encryption flag or resets
            // the controller's upgrade result.
            mController.AddListener(BRIRERELKeys.ISCONNECT, OnDeviceConnectChange, this);
            mController.AddListener(BRIRERELKeys.BATTETYPERSENT, OnRobomasterBatteryPowerPercent, this);
            mController.AddListener(BRIRERELKeys.ISCONNECT, OnRobomasterConnection, this);
            mFirmwareUpgradeController.AddFirmwareUpgradeCfgCallback(OnReceiveDeviceCfg);
            mFirmwareUpgradeController.AddFirmwareUpgradeCfgStatusCallback(OnReceiveDeviceCfgStatus);
            mFirmwareUpgradeController.AddFirmwareUpgradeTransforCallback(OnReceiveUploadProgress);
            mFirmwareUpgradeController.AddFirmwareUpgradeTransforStatusCallback(OnReceiveUploadStatus);
            mFirmwareUpgradeController.AddFirmwareUpgradeProgressCallback(OnReceiveUpgradeProgress);
            mFirmwareUpgradeController.AddFirmwareUpgradeStatusCallback(OnReceiveUpgradeStatus);
            mFirmwareUpgradeController.AddFirmwareUpgradeRebootCallback(OnDeviceReboot);
            mFirmwareUpgradeController.AddGamePadFirmwareUpgradeStatusCallback(OnGamePadUpgradeStatus);
            // Download errors reach `sigDownError`, which may start a server reachability test
            // while downloading.
            FirmwareDownlaodFile._Instance.RegisteCompleteBack(sigDownError);

            // Runs the connection handler once for a device that is already connected. The handler
            // ignores its argument and asks `mController.IsConnect()` itself.
            OnRobomasterConnection(mController.IsConnect());
        }
    
        public void stop()
        {
            // Clears the same caches as `start` and removes every subscription. Coroutines already
            // started on `LogicRoot` are not stopped here.
            mFirmwareUpgradeAPIS.Clear();
            foreach (KeyValuePair<BRIRERELLanguageType, List<VersionFile>> pair in mVersionFileDic)
            {
                if (pair.Value != null)
                {
                    pair.Value.Clear();
                }
            }
            mNeedDownModulList.Clear();

            ProductIdentifyManager.defaultManager().OnProductChangedAction -= OnProductChanged; 
            EventMachine.Unregister(CommonEventID.Event_Logic_EnterFirmwareUpgrade, OnLogicFirmwareUpgrade);
            EventMachine.Unregister(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
            EventMachine.Unregister(CommonEventID.Event_UIView_Open, OnOpenFirmwareUpgradeView);
            EventMachine.Unregister(FUEventID.Event_UI2Exit, OnCloseFirmwareUpgrade);
            EventMachine.Unregister(FUEventID.Event_GetCurrentState, OnGetCurrentState);
            EventMachine.Unregister(FUEventID.Event_GetDeviceCfg, OnGetDeviceCfg);
            EventMachine.Unregister(FUEventID.Event_GetAppCacheCfg, OnGetAppCacheCfg);
            EventMachine.Unregister(FUEventID.Event_UIGetGamePadAppFirmVersion, OnGetAppGamePadVersion);
            EventMachine.Unregister(CommonEventID.Event_GamePadIsConnect, OnGamePadConnect);
            EventMachine.Unregister(CommonEventID.Event_UIView_DeviceRequestUpgrade, OnDeviceRequestUpgrade);

            mController.RemoveListener(BRIRERELKeys.ISCONNECT, OnDeviceConnectChange, this);
            mController.RemoveListener(BRIRERELKeys.BATTETYPERSENT, OnRobomasterBatteryPowerPercent,this);
            mController.RemoveListener(BRIRERELKeys.ISCONNECT, OnRobomasterConnection, this);
            mFirmwareUpgradeController.RemoveFirmwareUpgradeCfgCallback();
            mFirmwareUpgradeController.RemoveFirmwareUpgradeCfgStatusCallback();
            mFirmwareUpgradeController.RemoveFirmwareUpgradeTransforCallback();
            mFirmwareUpgradeController.RemoveFirmwareUpgradeTransforStatusCallback();
            mFirmwareUpgradeController.RemoveFirmwareUpgradeProgressCallback();
            mFirmwareUpgradeController.RemoveFirmwareUpgradeStatusCallback();
            mFirmwareUpgradeController.RemoveFirmwareUpgradeRebootCallback();
            mFirmwareUpgradeController.RemoveGamePadFirmwareUpgradeStatusCallback();
            FirmwareDownlaodFile._Instance.UnRegisteCompleteBack(sigDownError);
        }

        public void update()
        {
            // The state machine is ticked before the connection checks, so state `Execute` methods
            // run every frame even with no device connected.
            mStateMachine.Update();
            // A network change is raised once per transition, not every frame; the states listen
            // for `Event_NetChange` to retry.
            if (mNetworkState != Application.internetReachability)
            {
                mNetworkState = Application.internetReachability;
                EventMachine.SendEvent(FUEventID.Event_NetChange);
            }
            // Everything below needs a connected device and no pending device-initiated prompt.
            if (mController == null || !mController.IsConnect())
            {
                return;
            }
            if (mIsDeviceReqestUpgrade)
            {
                return;
            }
            // Every 60th frame the working device message list is checked. When the first listed
            // code is absent and the second is present, `Event_UIView_DeviceRequestUpgrade` is
            // raised, which `OnDeviceRequestUpgrade` handles.
            mFrame++;
            if (mFrame % 60 == 0)
            {
                if (!mController.GetWorkingDeviceMessageList().Contains(16777232))
                {
                    if (mController.GetWorkingDeviceMessageList().Contains(16809988))
                    {
                        EventMachine.SendEvent(CommonEventID.Event_UIView_DeviceRequestUpgrade);
                    }
                }
            }
            // The wrap at 1000 is not a multiple of 60, so one poll gap is longer. The poll fires
            // at 960, the counter resets after 1001, and the next poll comes at 60 again, 101
            // frames after the one at 960.
            if (mFrame > 1000)
            {
                mFrame = 0;
            }
        }

        /// <summary>
        /// Acts only on a real product change. It reselects ids and directories and restarts from
        /// `Initialize`, so the cache for the new product is loaded before any comparison.
        /// </summary>
        private void OnProductChanged(BRIRERELProductCategory category, BRIRERELProductType productType)
        {
            if (mCurrentProducType != productType)
            {
                Debug.Log("切换了产品:" + productType);
                SetCurrentProductID(productType);
                mStateMachine.ChangeState(FirmwareUpgradeState.Initialize);
            }
        }
        /// <summary>
        /// Every listed case resets all three releases, so no version from the previous product
        /// survives. `Unknown` and the first product type share one id and directory set; the
        /// `_EDU` type gets its own, so cached files of the two never mix. Any other type leaves
        /// id, paths and releases untouched.
        /// </summary>
        private void SetCurrentProductID(BRIRERELProductType productType)
        {
            mCurrentProducType = productType; 
            Debug.Log("切换到 " + productType + " 的设备固件升级");
            switch (productType)
            {
                case BRIRERELProductType.Unknown:
                    sProductid = "xw607";
                    mServerFirmwareRelease.Reset();
                    mDeviceFirmwareRelease.Reset();
                    mAppFirmwareRelease.Reset();
                    sFirmwareUpgradeDirectory = Common.DataPath + "FirmwareUpgrade/";
                    sAppLocalCfgPath = Common.DataPath + "FirmwareUpgrade/applocalcfg.cfg";
                    sEncryptedFirmwareUpgradeDirectory = Common.DataPath + "FirmwareUpgradeEncrypted/";
                    sEncryptedAppLocalCfgPath = Common.DataPath + "FirmwareUpgradeEncrypted/applocalcfg.cfg";
                    break;
                case BRIRERELProductType.RoboMaster_S1:
                    sProductid = "xw607";
                    mServerFirmwareRelease.Reset();
                    mDeviceFirmwareRelease.Reset();
                    mAppFirmwareRelease.Reset();
                    sFirmwareUpgradeDirectory = Common.DataPath + "FirmwareUpgrade/";
                    sAppLocalCfgPath = Common.DataPath + "FirmwareUpgrade/applocalcfg.cfg";
                    sEncryptedFirmwareUpgradeDirectory = Common.DataPath + "FirmwareUpgradeEncrypted/";
                    sEncryptedAppLocalCfgPath = Common.DataPath + "FirmwareUpgradeEncrypted/applocalcfg.cfg";
                    break;
                case BRIRERELProductType.RoboMaster_S1_EDU:
                    sProductid = "xw607edu";
                    mServerFirmwareRelease.Reset();
                    mDeviceFirmwareRelease.Reset();
                    mAppFirmwareRelease.Reset();
                    sFirmwareUpgradeDirectory = Common.DataPath + "FirmwareUpgrade_EDU/";
                    sAppLocalCfgPath = Common.DataPath + "FirmwareUpgrade_EDU/applocalcfg.cfg";
                    sEncryptedFirmwareUpgradeDirectory = Common.DataPath + "FirmwareUpgradeEncrypted_EDU/";
                    sEncryptedAppLocalCfgPath = Common.DataPath + "FirmwareUpgradeEncrypted_EDU/applocalcfg.cfg";
                    break;
            }
        }

        /// <summary>
        /// Reached through `Event_UI2Exit`. It tells the logic layer to leave the upgrade UI and
        /// clears both the view flag and the global upgrading flag.
        /// </summary>
        private void OnCloseFirmwareUpgrade(params object[] args)
        {
            EventMachine.SendEvent(CommonEventID.Event_Logic_FirmwareUpgrade, false);
            mIsOpenFirmwareView = false;
            GlobeValue.IsInUpgrading = false;
        }

        /// <summary>
        /// Lets the UI resynchronise by resending the current state key together with the
        /// user-click flag.
        /// </summary>
        private void OnGetCurrentState(params object[] args)
        {
            EventMachine.SendEvent(FUEventID.Event_UIChangeState, mStateMachine.CurrentStateKey(),IsUserClickDownload);
        }

        /// <summary>
        /// Reports success whenever any device cfg response arrived, even one that failed to parse
        /// or came with an error status. In those cases the version sent is whatever `Reset` left.
        /// </summary>
        private void OnGetDeviceCfg(params object[] args)
        {
            if (mDeviceFirmwareRelease.isReceiveCfg)
            {
                EventMachine.SendEvent(FUEventID.Event_GetDeviceCfgFinish, CheckingState.CheckSuccece, mDeviceFirmwareRelease.version);
            }
            else
            {
                EventMachine.SendEvent(FUEventID.Event_GetDeviceCfgFinish, CheckingState.CheckFailed);
            }
        }

        /// <summary>
        /// A cache that is missing or has not passed the md5 check is reported as version
        /// "00.00.00".
        /// </summary>
        private void OnGetAppCacheCfg(params object[] args)
        {
            if (mAppFirmwareRelease.isValid)
            {
                EventMachine.SendEvent(FUEventID.Event_UIUpdateAppCacheVersion, mAppFirmwareRelease.version);
            }
            else
            {
                EventMachine.SendEvent(FUEventID.Event_UIUpdateAppCacheVersion, "00.00.00");
            }
             
        }

        /// <summary>
        /// Delivers a stored upgrade status at most once, because the pending flag is cleared
        /// before sending.
        /// </summary>
        private void OnLogicFirmwareUpgrade(params object[] args)
        {
            if (mNeedSowUpgradeStatus)
            {
                mNeedSowUpgradeStatus = false;
                EventMachine.SendEvent(FUEventID.Event_UpgradeStatus, mUpgradeStatus);
            }
        }
     
        /// <summary>
        /// After login the credentials are refreshed and the product directories reapplied. The
        /// flow then restarts from `Initialize`, since `GetVersionList` refuses to run without a
        /// login.
        /// </summary>
        public void OnLoginSucess(params object[] args)
        {
            Debug.Log("登陆成功");
            mIsLogin = true;
            mToken = BRIREREL.Foundations.Singleton<AccountManager>.Instance.SignProfileModel.token;
            mNickName = BRIREREL.Foundations.Singleton<AccountManager>.Instance.SignProfileModel.email;
            SetCurrentProductID(mCurrentProducType);
            mStateMachine.ChangeState(FirmwareUpgradeState.Initialize);
        }

        private void OnOpenFirmwareUpgradeView(params object[] args)
        {
            if ((ModuleType)args[0] == ModuleType.MT_FirmwareUpgrade)
            {
                mIsOpenFirmwareView = true;
                // In the four idle result states, opening the view reruns the check so the user
                // sees fresh data. Coming from `LoadCheckCfgFailed` also turns on
                // `mNeedWaitChecking`, so the checking screen stays up for at least the countdown.
                // In busy states such as downloading or uploading the view only receives the
                // current state.
                if (((FirmwareUpgradeState)mStateMachine.CurrentStateKey() == FirmwareUpgradeState.LoadCheckCfgFailed ||
                   (FirmwareUpgradeState)mStateMachine.CurrentStateKey() == FirmwareUpgradeState.LastVersion ||
                   (FirmwareUpgradeState)mStateMachine.CurrentStateKey() == FirmwareUpgradeState.HaveNewCfgDown ||
                   (FirmwareUpgradeState)mStateMachine.CurrentStateKey() == FirmwareUpgradeState.WaitInstall))
                {
                    if ((FirmwareUpgradeState)mStateMachine.CurrentStateKey() == FirmwareUpgradeState.LoadCheckCfgFailed)
                    {
                        mNeedWaitChecking = true;
                    } 
                    //重新检测版本
                    mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                }
                else
                {
                    EventMachine.SendEvent(FUEventID.Event_UIChangeState, mStateMachine.CurrentStateKey(), IsUserClickDownload);
                }
            }
        }

        /// <summary>
        /// On disconnect the device release and battery are dropped, the device check is reported
        /// failed, and any pending device-request prompt is closed. `Event_DeviceConectChange` is
        /// raised for both directions because most states react to it.
        /// </summary>
        private void OnDeviceConnectChange(params object[] args)
        {
            bool isConnect = (bool)args[0];
            if (!isConnect)
            {
                mDeviceFirmwareRelease.Reset();
                mBatteryPowerPercent = 0;
                EventMachine.SendEvent(FUEventID.Event_GetDeviceCfgFinish, CheckingState.CheckFailed);
                if (mIsDeviceReqestUpgrade)
                {
                    mIsDeviceReqestUpgrade = false;
                    InfoShow.ClosePrompt();
                }
            } 
            EventMachine.SendEvent(FUEventID.Event_DeviceConectChange, isConnect);
        }

        /// <summary>
        /// On connect the device's encryption flag is requested asynchronously. On disconnect the
        /// controller's stored upgrade result is reset.
        /// </summary>
        private void OnRobomasterConnection(params object[] args)
        {
            if (mController.IsConnect())
            {
                mController.PullValue(BRIRERELKeys.ROBOENCRYPTED, OnCallbackDeviceEncryted);
            }
            else
            {
                mFirmwareUpgradeController.ResetReceiveUpgradeResult();
            }
        }

        private void OnRobomasterBatteryPowerPercent(params object[] args)
        {
            // A local variable with the field's name shadows it here, so the field is assigned
            // explicitly through `this`.
            int mBatteryPowerPercent = (int)args[0];
            Debug.Log("SystemFirmwareUpgrade: OnRobomasterBatteryPowerPercent:" + mBatteryPowerPercent);
            this.mBatteryPowerPercent = mBatteryPowerPercent;
            EventMachine.SendEvent(FUEventID.Event_DeviceBatteryChange, mBatteryPowerPercent);
        }
        /// <summary>
        /// The release is reset and marked received before parsing. A config that fails to parse
        /// therefore still counts as received, which `StateCheckingCfg.Exit` uses to mark the
        /// device check finished.
        /// </summary>
        private void OnReceiveDeviceCfg(string args)
        {
            Debug.Log("收到设备cfg"); 
            mDeviceFirmwareRelease.Reset();
            mDeviceFirmwareRelease.isReceiveCfg = true;
            // Success sends the version to the checking state and to analytics.
            // `Event_RobotDeviceCfg` below is raised in both branches with whatever version the
            // reset and the parse left.
            if (!FirmwareUtils.ParserCFGByContent(args, FirmwareUpgradeDirectory, ref mDeviceFirmwareRelease))
            {
                mDeviceFirmwareRelease.isValid = false;
                EventMachine.SendEvent(FUEventID.Event_GetDeviceCfgFinish, CheckingState.CheckFailed);
            }
            else
            {
                mDeviceFirmwareRelease.isValid = true;
                EventMachine.SendEvent(FUEventID.Event_GetDeviceCfgFinish, CheckingState.CheckSuccece, mDeviceFirmwareRelease.version);
                Dictionary<string, string> analyticdict = new Dictionary<string, string>();
                analyticdict.Add("version",mDeviceFirmwareRelease.version);
                EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_firmware_version",analyticdict);
            }
            EventMachine.SendEvent(CommonEventID.Event_RobotDeviceCfg, mDeviceFirmwareRelease.version);
        }

        /// <summary>
        /// A nonzero status means the device could not deliver its cfg. It is recorded as received
        /// but invalid, so the checking state stops waiting for the device.
        /// </summary>
        private void OnReceiveDeviceCfgStatus(int args)
        {
            if (args != 0)
            {
                mDeviceFirmwareRelease.Reset();
                mDeviceFirmwareRelease.isReceiveCfg = true;
                mDeviceFirmwareRelease.isValid = false;
                EventMachine.SendEvent(FUEventID.Event_GetDeviceCfgFinish, CheckingState.CheckFailed);
                EventMachine.SendEvent(CommonEventID.Event_RobotDeviceCfg, mDeviceFirmwareRelease.version);
            }
        }

        /// <summary>
        /// Only stored; `StateUpLoadtoDevice.Execute` reads it every frame.
        /// </summary>
        private void OnReceiveUploadProgress(int args)
        {
            mUpdataUploadProgress = args;
        }

        /// <summary>
        /// Forwarded as `Event_UploadStatus`, to which `StateUpLoadtoDevice.OnUploadStatus`
        /// listens.
        /// </summary>
        private void OnReceiveUploadStatus(int status)
        {
            EventMachine.SendEvent(FUEventID.Event_UploadStatus, status);
        }

        /// <summary>
        /// Progress arriving outside `DeviceUpgradeing` and `WaitDeviceReboot` means the device is
        /// upgrading without this flow having led there. After 1.1 seconds the flow switches to
        /// `DeviceUpgradeing`, and if the view is closed the upgrade UI is requested. Each such
        /// progress report within that delay schedules its own clock.
        /// </summary>
        private void OnReceiveUpgradeProgress(int args)
        {
            mUpdateUpgradeProgress = args;
            if ((FirmwareUpgradeState)mStateMachine.CurrentStateKey() != FirmwareUpgradeState.DeviceUpgradeing &&
                 (FirmwareUpgradeState)mStateMachine.CurrentStateKey() != FirmwareUpgradeState.WaitDeviceReboot)
            {
                Base.TOOL.Singleton<ClockMachine>.It.CreateClock(1.1f, () =>
                {
                    mStateMachine.ChangeState(FirmwareUpgradeState.DeviceUpgradeing);
                    if (!mIsOpenFirmwareView)
                    {
                        EventMachine.SendEvent(CommonEventID.Event_Logic_FirmwareUpgrade, true);
                        GlobeValue.IsInUpgrading = true;
                    } 
                }
                );
            }
        }

        /// <summary>
        /// With the view closed, the status is kept for `OnLogicFirmwareUpgrade` and the upgrade UI
        /// is requested after 1.1 seconds. With the view open it goes straight to
        /// `Event_UpgradeStatus`, which `StateDeviceUpgradeing` and `StateWaitDeviceReboot` handle.
        /// </summary>
        private void OnReceiveUpgradeStatus(int status)
        {
            if (!mIsOpenFirmwareView)
            {
                Base.TOOL.Singleton<ClockMachine>.It.CreateClock(1.1f, () =>
                {
                    EventMachine.SendEvent(CommonEventID.Event_Logic_FirmwareUpgrade, true);
                    mNeedSowUpgradeStatus = true;
                    mUpgradeStatus = status;
                    GlobeValue.IsInUpgrading = true;
                }
                );
            }
            else
            {
                EventMachine.SendEvent(FUEventID.Event_UpgradeStatus, status);
            }
        }

        /// <summary>
        /// Passed through to the UI unchanged.
        /// </summary>
        private void OnDeviceReboot(int status)
        {
            EventMachine.SendEvent(FUEventID.Event_DeviceReboot, status);
        }

        /// <summary>
        /// A device asks to be upgraded. Each guard below returns without sending any
        /// acknowledgement: guidance mode, not on the home page, battery 50 or lower (50 is
        /// rejected, 51 passes), a chassis state code match, a missing motor, or an upgrade already
        /// running.
        /// </summary>
        private void OnDeviceRequestUpgrade(params object[] args)
        {
            if (GlobeValue.IsInGuidanceState)
            {
                return;
            }

            if (mController.GetCurrState() != BRIRERELAppPage.PAGE_HOME)
            {
                return;
            }

            if (mBatteryPowerPercent <= 50)
            {
               return;
            }

            if (GetChassisAddressConflict() || !GetMotorDeviceAllOnline())
            {
                return;
            }

            if (GlobeValue.IsInUpgrading)
            {
                return;
            }

            // Only one request is handled at a time. The flag pauses polling in `update` until the
            // user answers, the request is refused, or a disconnect clears it.
            if (!mIsDeviceReqestUpgrade)
            {
		// Restarting the frame counter keeps the next poll a full 60 frames away once the flag is
		// cleared.
		mFrame = 0;
                ///一切的基础是保证 OnRobomasterBatteryPowerPercent
                mIsDeviceReqestUpgrade = true;
                // After 1.1 seconds the page is checked again, and leaving home sends a refusal
                // (0). If the device is activating the callback returns early, which leaves
                // `mIsDeviceReqestUpgrade` set until `OnDeviceConnectChange` clears it on
                // disconnect.
                Base.TOOL.Singleton<ClockMachine>.It.CreateClock(1.1f, () =>
                {
                    if (mController.GetCurrState() != BRIRERELAppPage.PAGE_HOME)
                    {
                        mFirmwareUpgradeController.DeviceRequestUpgradeAck(0);
                        mIsDeviceReqestUpgrade = false;
                    }
                    if (GlobeValue.IsDeviceActivating)
                    {
                        return;
                    }
                    // Any web view is hidden before the prompt. Confirming sends 1 and marks the
                    // app as upgrading so that later requests are ignored; cancelling sends 0.
                    EventMachine.SendEvent(CommonEventID.Event_Logic_WebViewHide,false);
                    InfoShow.ShowSelectPrompt(Languages.GetTextByKey("firmware_upgrade_device_request_desc"),
                     () =>
                     {
                         mFirmwareUpgradeController.DeviceRequestUpgradeAck(1);
                         mIsDeviceReqestUpgrade = false;
                         GlobeValue.IsInUpgrading =  true;
                     }
                     ,
                     () =>
                     {
                         mFirmwareUpgradeController.DeviceRequestUpgradeAck(0);
                         mIsDeviceReqestUpgrade = false;
                     }
                     , Languages.GetTextByKey("firmware_upgrade_device_request_title"), Languages.GetTextByKey("common_cancel"), Languages.GetTextByKey("setting_system_gamepad_firmware_upgrade_btn")
                    );
                });
            }
        }

        /// <summary>
        /// Status 0 means the gamepad upgrade started, so the flags are set that `OnGamePadConnect`
        /// checks to show success after it reboots. -1 shows a timeout toast and any other value a
        /// failure prompt. The version info is resent in every case.
        /// </summary>
        private void OnGamePadUpgradeStatus(int status)
        {
            Debug.Log("OnGamePadUpgradeStatus:" + status);
            if (status == 0)
            {
                mFirmwareUpgradeController.mGamePadIsUpgrading = true;
                mGamePadRebooting = true;
            }
            else if (status == -1)
            {
                Toast.MakeMessage(Languages.GetTextByKey("firmware_upgrade_gamepad_timeout"), ToastSheme.Warning);
            }
            else
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("firmware_upgrade_gamepad_faild_desc"), null, Languages.GetTextByKey("firmware_upgrade_gamepad_faild_title"), "");
            } 
            UpdateGamePadVersionInfo();
        }

        /// <summary>
        /// The flag is taken from the reply to the `ROBOENCRYPTED` query that
        /// `OnRobomasterConnection` starts.
        /// </summary>
        private void OnCallbackDeviceEncryted(params object[] args)
        {
            BRIRERELResult brireRelResult = (BRIRERELResult)args[0];
            mDeviceIsEncrypted = brireRelResult.Value.BoolValue;
            Debug.Log("OnCallbackDeviceEncryted:" + mDeviceIsEncrypted);
        }

        /// <summary>
        /// Each key is bound to one state object that lives as long as the state machine. Fields
        /// kept inside a state, such as the check results in `StateCheckingCfg`, therefore persist
        /// between visits. This must run before any state is set.
        /// </summary>
        protected virtual void RegisterStates()
        {
            mStateMachine.Add(FirmwareUpgradeState.Initialize, new StateInitialize());
            mStateMachine.Add(FirmwareUpgradeState.LoadCheckingCfg, new StateCheckingCfg());
            mStateMachine.Add(FirmwareUpgradeState.LastVersion, new StateLastVersion());
            mStateMachine.Add(FirmwareUpgradeState.LoadCheckCfgFailed, new StateLoadCheckCfgFailed());
            mStateMachine.Add(FirmwareUpgradeState.HaveNewCfgDown, new StateHaveNewCfgDown());
            mStateMachine.Add(FirmwareUpgradeState.Downloading, new StateDownloading());
            mStateMachine.Add(FirmwareUpgradeState.WaitInstall, new StateWaitInstall());
            mStateMachine.Add(FirmwareUpgradeState.UpLoadtoDevice, new StateUpLoadtoDevice());
            mStateMachine.Add(FirmwareUpgradeState.DeviceUpgradeing, new StateDeviceUpgradeing());
            mStateMachine.Add(FirmwareUpgradeState.WaitDeviceReboot, new StateWaitDeviceReboot()); 
        }

        /// <summary>
        /// Runs on a worker thread (started by `StateInitialize` and `StateDownloading`), so every
        /// event it raises is posted to the main thread. It rebuilds `mAppFirmwareRelease` from the
        /// cached config and marks it valid only if every module file exists and matches its md5.
        /// It then reloads the cached version lists.
        /// </summary>
        private void LoadLolcalCfg()
        {
            FirmwareUtils.ParserCFGByFileNmae(AppLocalCfgPath, FirmwareUpgradeDirectory, ref mAppFirmwareRelease);
            mAppFirmwareRelease.isValid = false;
            // A missing or unparsable config, or one without modules, ends the load at once. The
            // cache stays invalid and the cached version lists are not reloaded.
            if (string.IsNullOrEmpty(mAppFirmwareRelease.version) || mAppFirmwareRelease.mModuleList == null || mAppFirmwareRelease.mModuleList.Count <= 0)
            {
                //没有AppLocalCfg或者解析出错  直接上报cache失败
                BRIRERELThreading.DispatchOnMainThread(() =>
               {
                   EventMachine.SendEvent(FUEventID.Event_AppCacheCfgFinish);
               });
                return;
            }
            bool isValied = true;
            // An empty filename stops the check at once. A missing file or an md5 mismatch only
            // marks the cache invalid and keeps checking the rest, deleting each mismatched file
            // so the next download fetches it again.
            foreach (FirmwareModule item in mAppFirmwareRelease.mModuleList)
            {
                if (string.IsNullOrEmpty(item.filename))
                {
                    isValied = false;
                    break;
                } 
                if (!File.Exists(item.filename) || FilesHelper.md5file(item.filename) != item.md5)
                {
                    if (File.Exists(item.filename))
                    {
                        Debug.Log("下载的固件文件校验失败");
                        DownLoadSigFileCheckFaild = true;
                        File.Delete(item.filename);
                    }
                    isValied = false;
                }
            }
            // The flag is cleared only when `StateDownloading` is entered, so this counter counts
            // the loads that ran while it was set. `CompareVersion` stops automatic downloads once
            // the counter reaches 5.
            if (DownLoadSigFileCheckFaild)
            {
                DownLoadSigFileCheckFaildNum++;
            }
            mAppFirmwareRelease.isValid = isValied;
            if (mAppFirmwareRelease.isValid)
            {
                BRIRERELThreading.DispatchOnMainThread(() =>
               {
                   EventMachine.SendEvent(FUEventID.Event_UIUpdateAppCacheVersion, mAppFirmwareRelease.version);
               });
            }
            // Reads the per-language version lists that `GetVersionList` saved, so release notes
            // and the newest version are known without the network. A missing file gives empty
            // content, which leaves that language's list unchanged.
            foreach (BRIRERELLanguageType item in Enum.GetValues(typeof(BRIRERELLanguageType)))
            {
                string content = FirmwareUtils.LoadFile(FirmwareUpgradeDirectory + string.Format("localverlist_{0}.verlist", item));
                ParseVersionList(content, GetVersionFileListByLanguageType(item));
            }
            BRIRERELThreading.DispatchOnMainThread(() =>
           {
               EventMachine.SendEvent(FUEventID.Event_AppCacheCfgFinish);
           });
        } 

        /// <summary>
        /// Starts the chain `GetAPI`, then `GetVersionList`, then `GetSetverCFG`. Each step either
        /// raises `Event_GetServerCfgFinish` with failure or starts the next, and only the last
        /// step reports success.
        /// </summary>
        private void LoadServerCfg()
        {
             U3DSingleton<LogicRoot>.Instance.StartCoroutine(GetAPI());
        }

        /// <summary>
        /// Any running download coroutine is stopped first, so re-entering or retrying never runs
        /// two `DownloadSIG` loops. It is called on entering `Downloading`, when the network
        /// returns, and when the server answers the test.
        /// </summary>
        private void StartDownloadSig()
        { 
            if (mDownloadSIGCoroutine != null)
            {
                U3DSingleton<LogicRoot>.Instance.StopCoroutine(mDownloadSIGCoroutine);
            } 
            mDownloadSIGCoroutine = U3DSingleton<LogicRoot>.Instance.StartCoroutine(DownloadSIG());  
        }

        /// <summary>
        /// The request keys are copied first so the loop does not enumerate `listRequest` while
        /// `StopDownload` is called on it. The module list and both byte counters are then cleared.
        /// </summary>
        private void StopDownloadSig()
        {
            if (mDownloadSIGCoroutine != null)
            {
                U3DSingleton<LogicRoot>.Instance.StopCoroutine(mDownloadSIGCoroutine);
                mDownloadSIGCoroutine = null;
            }
            List<string> stopPaths =  new List<string>();
            stopPaths.AddRange(FirmwareDownlaodFile._Instance.listRequest.Keys);
            for (int i = 0; i < stopPaths.Count; i++)
            {
                FirmwareDownlaodFile._Instance.StopDownload(stopPaths[i]);
            }
            mNeedDownModulList.Clear();
            mNeedDownTotalSize = 0;
            mHadDownTotalSize = 0;
        }
        /// <summary>
        /// The signature is built from the form values in the dictionary's enumeration order (time,
        /// os, version), followed by the server key, hashed by `GetSignature`. It is added to the
        /// form only after it has been computed.
        /// </summary>
        private IEnumerator GetAPI()
        {
            Debug.Log(Application.internetReachability);
            Debug.Log("开始获取API");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("time", UserCenterManager.GetTimeStamp());
            dic.Add("os", "android");
            dic.Add("version", Application.version);
            StringBuilder info = new StringBuilder();
            foreach (KeyValuePair<string, string> item in dic)
            {
                info.Append(item.Value);
            }
            info.Append(sServerKey);
            dic.Add("signature", GetSignature(info.ToString()));

            string url = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.FirmwareAddress, NetworkConst.isDebug);
            UnityWebRequest uwr = UnityWebRequest.Post(url, dic);
            // Five-second timeout. Only a network error counts as failure here; an HTTP error body
            // goes to `ParseConfigRespose`, which fails if the body has no `apis` object.
            uwr.timeout = 5;
            yield return uwr.SendWebRequest();

            if (!uwr.isNetworkError)
            {
                Debug.Log("请求成功：code:" + uwr.responseCode);
                if (!ParseConfigRespose(uwr.downloadHandler.text))
                {
                    Debug.Log("解析数据错误");
                    EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                    yield break;
                }
            }
            else
            {
                Debug.Log("请求失败：code:" + uwr.responseCode + " error:" + uwr.error);
                EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                yield break;
            }
            U3DSingleton<LogicRoot>.Instance.StartCoroutine(GetVersionList());
        }
     
        /// <summary>
        /// Needs a login and the `allfile` API. It fetches one version list per language value, one
        /// after another, stops at the first failure, and then starts `GetSetverCFG`.
        /// </summary>
        private IEnumerator GetVersionList()
        {
            Debug.Log("开始获取版本列表");
            if (!mIsLogin)
            {
                Debug.Log("没有登陆");
                EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                yield break;
            }
            if (!mFirmwareUpgradeAPIS.ContainsKey("allfile"))
            {
                Debug.Log("没有获取到allfile的api");
                EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                yield break;
            }
            foreach (BRIRERELLanguageType pType in Enum.GetValues(typeof(BRIRERELLanguageType)))
            {
                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("product_id", sProductid);
                StringBuilder signatureInfo = new StringBuilder();
                signatureInfo.Append(sServerKey);
                signatureInfo.Append(sProductid);
                signatureInfo.Append(mToken);
                dic.Add("signature", GetSignature(signatureInfo.ToString()));
                dic.Add("token", mToken);
                dic.Add("account", mNickName);
                // Server language codes: `en` and `ja` map directly, both Chinese variants use
                // `zh_cn`, and every other language asks for `en`.
                if (pType == BRIRERELLanguageType.en)
                {
                    dic.Add("lan", "en");
                }
                else if (pType == BRIRERELLanguageType.ja)
                {
                    dic.Add("lan", "ja");
                }
                else if (pType == BRIRERELLanguageType.zh || pType == BRIRERELLanguageType.zhHant)
                {
                    dic.Add("lan", "zh_cn");
                }
                else
                {
                    dic.Add("lan", "en");
                }

                UnityWebRequest versionlisturl = UnityWebRequest.Post(mFirmwareUpgradeAPIS["allfile"], dic);
                versionlisturl.timeout = 5;
                yield return versionlisturl.SendWebRequest();

                if (!versionlisturl.isNetworkError)
                {
                    Debug.Log("请求成功：code:" + versionlisturl.responseCode);
                    if (!Directory.Exists(FirmwareUpgradeDirectory))
                    {
                        Directory.CreateDirectory(FirmwareUpgradeDirectory);
                    }
                    // The raw response is saved before parsing, so `LoadLolcalCfg` can rebuild the
                    // lists offline. A body that later fails to parse is still saved.
                    Stream stream = new FileStream(FirmwareUpgradeDirectory + string.Format("localverlist_{0}.verlist", pType), FileMode.Create, FileAccess.Write, FileShare.Read);
                    stream.Write(versionlisturl.downloadHandler.data, 0, versionlisturl.downloadHandler.data.Length);
                    stream.Close();
                    if (!ParseVersionList(versionlisturl.downloadHandler.text, GetVersionFileListByLanguageType(pType)))
                    {
                        Debug.Log("解析版本文件出错");
                        EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                        yield break;
                    }
                }
                else
                {
                    Debug.Log("请求失败：code:" + versionlisturl.responseCode + " error:" + versionlisturl.error);
                    EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                    yield break;
                }
            }
            U3DSingleton<LogicRoot>.Instance.StartCoroutine(GetSetverCFG());
        }

        /// <summary>
        /// Always returns the same list instance for a language, creating it on first use.
        /// `ParseVersionList` clears and fills that instance in place.
        /// </summary>
        private List<VersionFile> GetVersionFileListByLanguageType(BRIRERELLanguageType type)
        {
            if (mVersionFileDic.ContainsKey(type))
            {
                return mVersionFileDic[type];
            }
            else
            {
                mVersionFileDic.Add(type, new List<VersionFile>());
                return mVersionFileDic[type];
            }
        }
        /// <summary>
        /// Uses only the current UI language's list and asks the server for the release config of
        /// its highest version. The response is written both as the app's local config and as a
        /// signed copy in that version's folder.
        /// </summary>
        private IEnumerator GetSetverCFG()
        {
            List<VersionFile> mVersionFileList = GetVersionFileListByLanguageType(Languages.CurrentLanguageType);
            if (mVersionFileList.Count < 1)
            {
                Debug.Log("没有获取到版本列表文件");
                EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                yield break;
            }
            VersionFile target = getHigestVersionFile(mVersionFileList);
            if (target == null)
            {
                target = new VersionFile();
                target.product_version = "00.00.0000";
            }
            // For version "01.02.0300" the path is `<dir>01.02.0300/01.02.0300.cfg.sig`.
            // `IsUnderDirectory` rejects any version string whose resolved path would fall outside
            // the firmware directory, and the check then fails.
            StringBuilder cfgpathbuilder = new StringBuilder();
            cfgpathbuilder.Append(FirmwareUpgradeDirectory);
            cfgpathbuilder.Append(target.product_version);
            cfgpathbuilder.Append("/");
            cfgpathbuilder.Append(target.product_version);
            cfgpathbuilder.Append(".cfg.sig");

            if (!IsUnderDirectory(cfgpathbuilder.ToString(), FirmwareUpgradeDirectory))
            {
                Debug.Log("版本号无效");
                EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                yield break;
            }
            if (File.Exists(cfgpathbuilder.ToString()))
            {
                File.Delete(cfgpathbuilder.ToString());
            }
            string cfgpath = Path.GetDirectoryName(cfgpathbuilder.ToString());
            if (!Directory.Exists(cfgpath))
            {
                Directory.CreateDirectory(cfgpath);
            }
            if (!mFirmwareUpgradeAPIS.ContainsKey("config"))
            {
                Debug.Log("没有获取到config的api");
                EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                yield break;
            }
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("product_id", sProductid);
            dic.Add("product_version", target.product_version);
            StringBuilder signatureInfo = new StringBuilder();
            signatureInfo.Append(sServerKey);
            signatureInfo.Append(sProductid);
            signatureInfo.Append(target.product_version);
            signatureInfo.Append(mToken);
            dic.Add("signature", GetSignature(signatureInfo.ToString()));
            dic.Add("token", mToken);
            dic.Add("account", mNickName);

            // Signature input is the server key, product id, chosen version and token, in that
            // order; the same token and account are also sent as fields.
            UnityWebRequest sigcfgurl = UnityWebRequest.Post(mFirmwareUpgradeAPIS["config"], dic);
            sigcfgurl.timeout = 5;
            yield return sigcfgurl.SendWebRequest();
            if (sigcfgurl.isDone)
            {
                if (!sigcfgurl.isNetworkError)
                {
                    Debug.Log("请求成功：code:" + sigcfgurl.responseCode + " data:" + sigcfgurl.downloadHandler.text);
                    // The server release is filled here but not yet marked valid;
                    // `StateCheckingCfg` does that when it receives the success event.
                    if (!FirmwareUtils.ParserCFGByContent(sigcfgurl.downloadHandler.text, FirmwareUpgradeDirectory, ref mServerFirmwareRelease))
                    {
                        Debug.Log("解析CFG错误");
                        EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                        yield break;
                    }
                    // When a cached config exists and its version differs from the server's in
                    // either direction, that version's folder, its tar and the cached config are
                    // deleted. The `finally` marks the cache invalid even if a delete throws.
                    if (File.Exists(AppLocalCfgPath))
                    {
                        int strut = FirmwareUtils.CompareVersion(mAppFirmwareRelease.version, mServerFirmwareRelease.version);
                        StringBuilder mAppFirmwareReleaseDirectory = new StringBuilder();
                        StringBuilder mAppFirmwareReleaseTarPath = new StringBuilder();
                        mAppFirmwareReleaseDirectory.Append(FirmwareUpgradeDirectory);
                        mAppFirmwareReleaseDirectory.Append(mAppFirmwareRelease.version);
                        mAppFirmwareReleaseTarPath.Append(FirmwareUpgradeDirectory);
                        mAppFirmwareReleaseTarPath.Append(mAppFirmwareRelease.version);
                        mAppFirmwareReleaseTarPath.Append(".tar");
                        if (strut != 0)
                        {
                            try
                            {
                                if (IsUnderDirectory(mAppFirmwareReleaseDirectory.ToString(), FirmwareUpgradeDirectory) && Directory.Exists(mAppFirmwareReleaseDirectory.ToString()))
                                {
                                    Directory.Delete(mAppFirmwareReleaseDirectory.ToString(), true);
                                }
                                if (IsUnderDirectory(mAppFirmwareReleaseTarPath.ToString(), FirmwareUpgradeDirectory) && File.Exists(mAppFirmwareReleaseTarPath.ToString()))
                                {
                                    File.Delete(mAppFirmwareReleaseTarPath.ToString());
                                }
                                File.Delete(AppLocalCfgPath);
                            }
                            finally
                            {
                                mAppFirmwareRelease.isValid = false;
                            }
                        }
                    }
                    // The server config text replaces the local config. The next `LoadLolcalCfg`
                    // therefore describes the server release, and becomes valid once the
                    // downloaded modules match their md5.
                    Stream strm1 = new FileStream(AppLocalCfgPath, FileMode.Create, FileAccess.Write, FileShare.Read);
                    StreamWriter sw = new StreamWriter(strm1, Encoding.GetEncoding("utf-8"));
                    sw.Write(sigcfgurl.downloadHandler.text);
                    sw.Close();
                    strm1.Close();
                    Stream strm2 = new FileStream(cfgpathbuilder.ToString(), FileMode.Create, FileAccess.Write, FileShare.Read);
                    strm2.Write(sigcfgurl.downloadHandler.data, 0, sigcfgurl.downloadHandler.data.Length);
                    strm2.Close();
                }
                else
                {
                    Debug.Log("请求失败：code:" + sigcfgurl.responseCode + " error:" + sigcfgurl.error);
                    EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                    yield break;
                }
            }
            else
            {
                Debug.Log("请求失败：code:" + sigcfgurl.responseCode + " error:" + sigcfgurl.error);
                EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckFailed);
                yield break;
            }
            EventMachine.SendEvent(FUEventID.Event_GetServerCfgFinish, CheckingState.CheckSuccece);
        }

        /// <summary>
        /// Rebuilds the list of missing modules and starts one download per module with signed
        /// headers. The loop has no `yield`, so all downloads start in the coroutine's first step.
        /// Without the `firm` API it ends silently and the download timeout in `StateDownloading`
        /// then takes over.
        /// </summary>
        private IEnumerator DownloadSIG()
        {
            CalculateNeedDownModule();
            Debug.Log("开始下载固件");
            if (!mFirmwareUpgradeAPIS.ContainsKey("firm"))
            {
                Debug.Log("没有获取到firm的api");
                yield break;
            }
            if (mNeedDownModulList.Count > 0)
            {
                foreach (FirmwareModule item in mNeedDownModulList)
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    // Signature input: server key, product id, server release version, module id,
                    // module version and token, in that order.
                    StringBuilder signatureInfo = new StringBuilder();
                    signatureInfo.Append(sServerKey);
                    signatureInfo.Append(sProductid);
                    signatureInfo.Append(mServerFirmwareRelease.version);
                    signatureInfo.Append(item.id);
                    signatureInfo.Append(item.version);
                    signatureInfo.Append(mToken);
                    headers.Add("signature", GetSignature(signatureInfo.ToString()));
                    headers.Add("product_id", sProductid);
                    headers.Add("product_version", mServerFirmwareRelease.version);
                    headers.Add("module_id", item.id);
                    headers.Add("module_version", item.version);
                    // Only the last path segment is sent as the file name, after backslashes
                    // become slashes; for example `a\b\m.bin` becomes `m.bin`.
                    string filename = item.filename.Replace('\\', '/');
                    filename = filename.Substring(filename.LastIndexOf('/') + 1);
                    headers.Add("filename", filename);
                    headers.Add("token", mToken);
                    headers.Add("account", mNickName);
                    FirmwareDownloadFileHandler s = FirmwareDownlaodFile._Instance.StartDownload(mFirmwareUpgradeAPIS["firm"], item.filename, headers);
                    // A null handle gets no callbacks, and its module stays in the pending list.
                    if (s != null )
                    {
                        s.RegisteProgressBack(Progress1);
                        s.RegisteReceiveTotalLengthBack(Total);
                        s.RegisteCompleteBack(mudulesigComplete);
                        s.RegisteReceiveLength(ReceiveData);
                    }
                }
            }
            
        }
        /// <summary>
        /// With a valid server release it sums the sizes of all named modules into the total. The
        /// downloaded count takes the full size of files already present plus the length of any
        /// partial `.temp` file. For example, 100 bytes present and 300 missing with a 120-byte
        /// `.temp` gives total 400, downloaded 220, and one module pending.
        /// </summary>
        public void CalculateNeedDownModule()
        {
            mNeedDownModulList.Clear();
            if (mServerFirmwareRelease != null && mServerFirmwareRelease.isValid)
            {
                mNeedDownTotalSize = 0;
                mHadDownTotalSize = 0;
                foreach (FirmwareModule item in mServerFirmwareRelease.mModuleList)
                {
                    if (!string.IsNullOrEmpty(item.filename))
                    {
                        mNeedDownTotalSize += item.size;
                        if (!File.Exists(item.filename))
                        {
                            mNeedDownModulList.Add(item);
                            if (File.Exists(item.filename + ".temp"))
                            {
                                FileInfo mFileInfo = null;
                                try
                                {
                                    mFileInfo = new FileInfo(item.filename + ".temp");
                                    if (mFileInfo != null && mFileInfo.Exists)
                                    {
                                        mHadDownTotalSize += (int)mFileInfo.Length;
                                    } 
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        else
                        {
                            mHadDownTotalSize += item.size;
                        }
                    }
                }
                // Pending modules are ordered smallest first; all of them are started together, so
                // this only sets the order in which downloads are requested.
                mNeedDownModulList.Sort((s1, s2) => { return s1.size.CompareTo(s2.size); });
            }
            else if (mAppFirmwareRelease != null && mAppFirmwareRelease.isValid)
            {
                mNeedDownTotalSize = 0;
                foreach (FirmwareModule item in mAppFirmwareRelease.mModuleList)
                {
                    if (!string.IsNullOrEmpty(item.filename))
                    {
                        mNeedDownTotalSize += item.size;
                    }
                }
            }
        }
        /// <summary>
        /// Takes the release note of the highest version in the current language's list. Chinese
        /// variants read `zh_cn`, English `en`, Japanese `ja`, and all others `en`. The note is
        /// URL-unescaped, and an empty string is returned when there is no list, no note, or no
        /// matching key.
        /// </summary>
        private string GetReleaseNote()
        {
            List<VersionFile> mVersionFileList = GetVersionFileListByLanguageType(Languages.CurrentLanguageType);
            if (mVersionFileList.Count < 1)
            {
                return "";
            }
            VersionFile target = getHigestVersionFile(mVersionFileList);
            if (target == null || target.release_note == null)
            {
                return "";
            }
            object o = null;
            if (Languages.CurrentLanguageType == BRIRERELLanguageType.zh || Languages.CurrentLanguageType == BRIRERELLanguageType.zhHant)
            {
                target.release_note.TryGetValue("zh_cn", out o);
            }
            else if (Languages.CurrentLanguageType == BRIRERELLanguageType.en)
            {
                target.release_note.TryGetValue("en", out o);
            }
            else if (Languages.CurrentLanguageType == BRIRERELLanguageType.ja)
            {
                target.release_note.TryGetValue("ja", out o);
            }
            else
            {
                target.release_note.TryGetValue("en", out o);//暂时给默认设置为英文
            }
            string result = "";
            if (o != null)
            {
                result = o.ToString();
                result = WWW.UnEscapeURL(result);
            }
            return result;
        }
        /// <summary>
        /// Fills the download offer with the server version, total size, `from` field and release
        /// note.
        /// </summary>
        public void UpdateWaitDownInfo()
        {
            CalculateNeedDownModule();
            string firmwareUpgradeInfo = GetReleaseNote();
            EventMachine.SendEvent(FUEventID.Event_UIUpdateWaitDownInfo, mServerFirmwareRelease.version,
              mNeedDownTotalSize, mServerFirmwareRelease.from, firmwareUpgradeInfo);
        }

        /// <summary>
        /// Fills the install offer with battery level, cached version, size, `from` field and
        /// release note; `StateWaitInstall` calls it again on every battery change.
        /// </summary>
        public void UpdateWaitInstallInfo()
        {
            CalculateNeedDownModule();
            string firmwareUpgradeInfo = GetReleaseNote();
            EventMachine.SendEvent(FUEventID.Event_UIUpdateWaitInstallInfo, mBatteryPowerPercent, mAppFirmwareRelease.version,
            mNeedDownTotalSize, mAppFirmwareRelease.from, firmwareUpgradeInfo);
        }

        /// <summary>
        /// Deletes any earlier archive for the cached version, then builds a new one in a
        /// coroutine. When the archive is complete, `Event_TarFinish` carries its path.
        /// </summary>
        public void TarSig()
        {
            StringBuilder tatFilePath = new StringBuilder();
            tatFilePath.Append(FirmwareUpgradeDirectory);
            tatFilePath.Append(mAppFirmwareRelease.version);
            tatFilePath.Append(".tar");
            if (File.Exists(tatFilePath.ToString()))
            {
                File.Delete(tatFilePath.ToString());
            }
            U3DSingleton<LogicRoot>.Instance.StartCoroutine(StartTar());
        }

        /// <summary>
        /// Every request signature is the lowercased result of `FilesHelper.md5` over the
        /// concatenated fields.
        /// </summary>
        private string GetSignature(string info)
        {
           return FilesHelper.md5(info).ToLower();
        }

        /// <summary>
        /// Both paths are resolved to full form first, so `..` segments are applied before
        /// comparing. A separator is appended to the root so that `.../FirmwareUpgrade_EDU/x` does
        /// not count as under `.../FirmwareUpgrade`. The comparison is ordinal and case-sensitive,
        /// and any path error returns false.
        /// </summary>
        private static bool IsUnderDirectory(string path, string directory)
        {
            try
            {
                string root = Path.GetFullPath(directory);
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }
                return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Needs a top-level object with an `apis` object. Each of the five known keys is copied
        /// only if present, so a key missing now keeps any value stored earlier in the session.
        /// </summary>
        private bool ParseConfigRespose(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }
            Dictionary<string, object> resultdic;
            resultdic = Json.Deserialize(json) as Dictionary<string, object>;
            if (resultdic == null)
            {
                return false;
            }
            object value = null;
            resultdic.TryGetValue("apis", out value);
            if (value != null)
            {
                Dictionary<string, object> apisdic = value as Dictionary<string, object>;
                if (apisdic != null)
                {
                    object apivalue = null;
                    apisdic.TryGetValue("config", out apivalue);
                    if (apivalue != null)
                    {
                        mFirmwareUpgradeAPIS["config"] = apivalue.ToString();
                    }
                    apivalue = null;
                    apisdic.TryGetValue("firm", out apivalue);
                    if (apivalue != null)
                    {
                        mFirmwareUpgradeAPIS["firm"] = apivalue.ToString();
                    }
                    apivalue = null;
                    apisdic.TryGetValue("allfile", out apivalue);
                    if (apivalue != null)
                    {
                        mFirmwareUpgradeAPIS["allfile"] = apivalue.ToString();
                    }
                    apivalue = null;
                    apisdic.TryGetValue("test", out apivalue);
                    if (apivalue != null)
                    {
                        mFirmwareUpgradeAPIS["test"] = apivalue.ToString();
                    }
                    apivalue = null;
                    apisdic.TryGetValue("down", out apivalue);
                    if (apivalue != null)
                    {
                        mFirmwareUpgradeAPIS["down"] = apivalue.ToString();
                    }

                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty string returns false and leaves the list as it was. Otherwise the list is
        /// cleared first, so invalid JSON leaves it empty. A non-object element stops parsing with
        /// false after a blank entry has been added, leaving the earlier entries in the list.
        /// </summary>
        private bool ParseVersionList(string json, List<VersionFile> mVersionFileList)
        {
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }
            mVersionFileList.Clear();
            List<object> resultlist;
            resultlist = Json.Deserialize(json) as List<object>;
            if (resultlist == null)
            {
                return false;
            }
            for (int i = 0; i < resultlist.Count; i++)
            {
                VersionFile item = new VersionFile();
                mVersionFileList.Add(item);
                Dictionary<string, object> resultdic = resultlist[i] as Dictionary<string, object>;
                if (resultdic == null)
                {
                    return false;
                }
                object value = null;
                resultdic.TryGetValue("product_version", out value);
                if (value != null)
                {
                    item.product_version = value.ToString();
                }
                value = null;
                resultdic.TryGetValue("flow", out value);
                if (value != null)
                {
                    item.flow = value.ToString();
                }
                value = null;
                resultdic.TryGetValue("released_time", out value);
                if (value != null)
                {
                    item.released_time = value.ToString();
                }
                value = null;
                resultdic.TryGetValue("release_note", out value);
                if (value != null)
                {
                    item.release_note = value as Dictionary<string, object>;
                }
            }
            return true;
        }

        /// <summary>
        /// Starts from the first entry and replaces it only when `CompareVersion(candidate,
        /// current)` returns 1. An entry that compares equal never replaces, so the earliest of
        /// equal versions is kept; an empty or null list gives null.
        /// </summary>
        private VersionFile getHigestVersionFile(List<VersionFile> pList)
        {
            if (pList == null || pList.Count <= 0)
            {
                return null;
            }
            if (pList.Count == 1)
            {
                return pList[0];
            }
            VersionFile result = pList[0];
            for (int i = 0; i < pList.Count; i++)
            {
                int compareResult = FirmwareUtils.CompareVersion(pList[i].product_version, result.product_version);
                if (compareResult == 1)
                {
                    result = pList[i];
                }
            }
            return result;
        }
        private void Complete(string path)
        {
            Debug.Log("下载完成，文件路径=>" + path);
        }
        private void Total(int length)
        {
        }
        private void Progress1(float progress)
        {
        }
        /// <summary>
        /// Adds each received chunk to the downloaded count, which drives both the progress bar and
        /// the 60-second stall check.
        /// </summary>
        private void ReceiveData(int lenght)
        {
            mHadDownTotalSize += lenght;
        }
        /// <summary>
        /// The downloader reports the path it was given, which is `item.filename`, so matching is
        /// by exact string. An unknown path is ignored. Removing the last pending module raises
        /// `Event_DownloadFinih`, which starts verification in `StateDownloading`.
        /// </summary>
        private void mudulesigComplete(string path)
        {
            Debug.Log("下载完成，文件路径=>" + path);
            FirmwareModule target = mNeedDownModulList.Find(s1 => { return s1.filename == path; });
            if (target == null)
            {
                return;
            }
            mNeedDownModulList.Remove(target);
            if (mNeedDownModulList.Count <= 0)
            {
                Debug.Log("aaaa dddd cccc");
                EventMachine.SendEvent(FUEventID.Event_DownloadFinih);
            }
        }
        /// <summary>
        /// A failed file only matters while downloading. One reachability test is started, and its
        /// result either restarts the downloads or sends the flow back to checking.
        /// </summary>
        private void sigDownError(string Path)
        {
 
            if ((FirmwareUpgradeState)mStateMachine.CurrentStateKey() == FirmwareUpgradeState.Downloading)
            {
                if (!mStartTestServerConnect)
                {
                    mStartTestServerConnect = true;
                    U3DSingleton<LogicRoot>.Instance.StartCoroutine(TestServerConnect());
                }
            }
        }

        /// <summary>
        /// Sends the same signed request as `GetAPI` and reports only whether a network error
        /// occurred; an HTTP error status still counts as reachable. The guard is cleared
        /// afterwards so a later error can test again.
        /// </summary>
        private IEnumerator TestServerConnect()
        {
            Debug.Log("测试服务器是否可以连接");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("time", UserCenterManager.GetTimeStamp());
            dic.Add("os", "android");
            dic.Add("version", Application.version);
            StringBuilder info = new StringBuilder();
            foreach (KeyValuePair<string, string> item in dic)
            {
                info.Append(item.Value);
            }
            info.Append(sServerKey);
            dic.Add("signature", GetSignature(info.ToString()));

            string url = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.FirmwareAddress, NetworkConst.isDebug);
            UnityWebRequest uwr = UnityWebRequest.Post(url, dic);
            uwr.timeout = 5;
            yield return uwr.SendWebRequest();
            EventMachine.SendEvent(FUEventID.Event_GetServerConnectStatus, !uwr.isNetworkError);
            mStartTestServerConnect = false;
        }

        /// <summary>
        /// Archives the files of the cached version's folder that `FirmwareUtils.CanCopy` accepts.
        /// Entries are stored flat by file name with blocking factor 20. Yielding after each entry
        /// spreads the work over frames, and the finished archive path goes to
        /// `StateUpLoadtoDevice` through `Event_TarFinish`.
        /// </summary>
        IEnumerator StartTar()
        {
            StringBuilder starbuilder = new StringBuilder();
            starbuilder.Append(FirmwareUpgradeDirectory) ;
            starbuilder.Append(mAppFirmwareRelease.version);
            starbuilder.Append(".tar");
            StringBuilder appfilepath = new StringBuilder();
            appfilepath.Append(FirmwareUpgradeDirectory);
            appfilepath.Append(mAppFirmwareRelease.version);
            appfilepath.Append("/");
            Stream outStream = File.Create(starbuilder.ToString());
            using (TarArchive archive = TarArchive.CreateOutputTarArchive(outStream, 20))
            {
                DirectoryInfo mDirectoryInfo = new DirectoryInfo(appfilepath.ToString());
                var files = mDirectoryInfo.GetFiles();
                foreach (FileInfo file in files)
                {
                    string filename = file.Name;
                    if (FirmwareUtils.CanCopy(filename))
                    {
                        TarEntry entry = TarEntry.CreateEntryFromFile(file.FullName);
                        entry.Name = filename;
                        archive.WriteEntry(entry, false);
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
            outStream.Close();
            EventMachine.SendEvent(FUEventID.Event_TarFinish, starbuilder.ToString());
        }

        /// <summary>
        /// True only when all four `ESC` device types are in the working list; any missing one
        /// blocks a device-requested upgrade and triggers a prompt before install.
        /// </summary>
        private bool GetMotorDeviceAllOnline()
        {
            List<BRIRERELRobotDeviceType> onlineDeivce = mController.GetWorkingDeviceIDList();
            if (onlineDeivce.Contains(BRIRERELRobotDeviceType.ESC0) &&
                onlineDeivce.Contains(BRIRERELRobotDeviceType.ESC1) &&
                onlineDeivce.Contains(BRIRERELRobotDeviceType.ESC2) &&
                onlineDeivce.Contains(BRIRERELRobotDeviceType.ESC3))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks every device type's state codes and returns true at the first code listed in
        /// `NotWantToShow`. The state dictionary is fetched again for each type.
        /// </summary>
        private bool GetChassisAddressConflict()
        {

            foreach (BRIRERELRobotDeviceType djidevicetype in Enum.GetValues(typeof(BRIRERELRobotDeviceType)))
            {
                Dictionary<BRIRERELRobotDeviceType, List<int>> mPackAll = mController.GetWorkingDeviceState();
                if (mPackAll[djidevicetype].Count > 0)
                {
                    for (int j = 0; j < mPackAll[djidevicetype].Count; j++)
                    {
                        if (NotWantToShow.Contains(mPackAll[djidevicetype][j]))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A connect after a started gamepad upgrade shows the success toast and clears both
        /// upgrade flags, and then the version is queried. A disconnect only resends the info with
        /// the stored version.
        /// </summary>
        private void OnGamePadConnect(params object[] args)
        {
            Debug.Log("SystemFirmwareUpgrade OnGamePadConnect");
            mGamePadisConect = (bool)args[0];
            if (mGamePadisConect)
            {
                if (mGamePadRebooting)
                {
                    if (mFirmwareUpgradeController.mGamePadIsUpgrading)
                    {
                        mGamePadRebooting = false;
                        mFirmwareUpgradeController.mGamePadIsUpgrading = false;
                        Toast.MakeMessage(Languages.GetTextByKey("firmware_upgrade_gamepad_suc"), ToastSheme.Sucess);
                    }
                }
                mController.PullValue(BRIRERELKeys.GAMEPADQueryVersion, GamePadVersion);
            }
            else
            {
                UpdateGamePadVersionInfo();
            }
        }

        /// <summary>
        /// Replies that arrive while the gamepad is upgrading are ignored, so the stored version is
        /// not replaced by a mid-upgrade value.
        /// </summary>
        private void GamePadVersion(params object[] args)
        {
            Debug.Log("GamePadVersion:" + args[0]);
            if (!mFirmwareUpgradeController.mGamePadIsUpgrading)
            {
                BRIRERELResult result = (BRIRERELResult)args[0];
                mGamePadVersion = result.Value.StringValue;
                UpdateGamePadVersionInfo();
            }
        }

        private void OnGetAppGamePadVersion(params object[] args)
        {
            UpdateGamePadVersionInfo();
        }

        private void UpdateGamePadVersionInfo()
        {
            string remoteGamePadVersion = "0.0.0.0";
            string downLoadPath = "";
            if (mAppFirmwareRelease.isValid)
            {
                for (int i = 0; i < mAppFirmwareRelease.mModuleList.Count; i++)
                {
                    if (mAppFirmwareRelease.mModuleList[i].id == "0600")
                    {
                        remoteGamePadVersion = mAppFirmwareRelease.mModuleList[i].version;
                        downLoadPath = mAppFirmwareRelease.mModuleList[i].filename;
                        break;
                    }
                }
            }
            EventMachine.SendEvent(FUEventID.Event_GamePadAppFrimVersionInfo, mFirmwareUpgradeController.mGamePadIsUpgrading, mGamePadisConect, mGamePadVersion, FirmwareUtils.CompareVersion(remoteGamePadVersion, mGamePadVersion), downLoadPath);
        }

        /// <summary>
        /// Waits for the server check and the device cfg, plus an optional minimum display time,
        /// then chooses the next state in `CompareVersion`. The check results are fields of a
        /// single long-lived instance, so they carry over to the next visit.
        /// </summary>
        private class StateCheckingCfg : State<SystemFirmwareUpgrade>
        {
            private SystemFirmwareUpgrade mRoot;
            private CheckingState mServerCfgCheckState = CheckingState.Start;
            private CheckingState mDeviceCfgCheckState = CheckingState.Start;
            private float mStartRealTime;
            /// <summary>
            /// Seconds left of the minimum wait, counted down by `UpdataTime`.
            /// </summary>
            private float mTimedown = 1;

            public override void Enter(SystemFirmwareUpgrade root)
            {
                Debug.Log("检测版本中");
                mRoot = root;
                mStartRealTime = Time.realtimeSinceStartup;

                EventMachine.Register(FUEventID.Event_GetServerCfgFinish, OnGetServerCfgEvent);
                EventMachine.Register(FUEventID.Event_GetDeviceCfgFinish, OnGetDeviceCfgEvent);
                EventMachine.Register(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
                // The server is asked again only if it was never asked, the last attempt failed,
                // or the server release is invalid; a still-valid result from an earlier visit is
                // reused.
                if (mServerCfgCheckState == CheckingState.Start || mServerCfgCheckState == CheckingState.CheckFailed ||
                    !mRoot.mServerFirmwareRelease.isValid)
                {
                    mServerCfgCheckState = CheckingState.Checking;
                    root.LoadServerCfg();
                }
                // The device cfg is not requested here. The state only waits for it when a device
                // is connected and no cfg has arrived yet, and the answer comes through
                // `Event_GetDeviceCfgFinish` from the controller callbacks.
                if (mDeviceCfgCheckState == CheckingState.Start || mDeviceCfgCheckState == CheckingState.CheckFailed)
                {
                    if (mRoot.mController.IsConnect() && !mRoot.mDeviceFirmwareRelease.isReceiveCfg)
                    {
                        mDeviceCfgCheckState = CheckingState.Checking;
                    }
                }
                if (mServerCfgCheckState == CheckingState.Checking || mDeviceCfgCheckState == CheckingState.Checking || mRoot.mNeedWaitChecking)
                {
                    EventMachine.SendEvent(FUEventID.Event_UIChangeState, FirmwareUpgradeState.LoadCheckingCfg, mRoot.IsUserClickDownload);
                }
                // Starts a one-second loop clock that clears `mNeedWaitChecking`; until then
                // `CompareVersion` is held back, so the checking screen stays visible.
                if (mRoot.mNeedWaitChecking)
                {
                    mTimedown = 1;
                    Base.TOOL.Singleton<ClockMachine>.It.CreateLoopClock("StateWaitChecking", 1f, UpdataTime);
                }
            }

            /// <summary>
            /// Catches the case where nothing was pending on entry. `CompareVersion` changes state,
            /// so this fires at most once per visit.
            /// </summary>
            public override void Execute(SystemFirmwareUpgrade root)
            {
                if (mServerCfgCheckState != CheckingState.Checking && mDeviceCfgCheckState != CheckingState.Checking && !mRoot.mNeedWaitChecking)
                {
                    CompareVersion();
                }
            }

            /// <summary>
            /// An unfinished server request is marked failed so the next entry asks again. The
            /// device result is taken from whether any cfg arrived, not from this state's own
            /// tracking.
            /// </summary>
            public override void Exit(SystemFirmwareUpgrade root)
            {
                EventMachine.Unregister(FUEventID.Event_GetServerCfgFinish, OnGetServerCfgEvent);
                EventMachine.Unregister(FUEventID.Event_GetDeviceCfgFinish, OnGetDeviceCfgEvent);
                EventMachine.Unregister(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
                if (mServerCfgCheckState == CheckingState.Checking)
                {
                    mServerCfgCheckState = CheckingState.CheckFailed;
                }
                if (mRoot.mDeviceFirmwareRelease.isReceiveCfg)
                {
                    mDeviceCfgCheckState = CheckingState.CheckSuccece;
                }
                else
                {
                    mDeviceCfgCheckState = CheckingState.CheckFailed;
                }
            }

            /// <summary>
            /// Elapsed time is truncated to whole seconds. A tick after 1.02 s subtracts 1 and
            /// brings the count to 0, and the next tick ends the wait. A tick after 0.98 s
            /// subtracts 0, so the wait lasts at least two ticks.
            /// </summary>
            private void UpdataTime()
            {
                if (mTimedown > 0)
                {
                    mTimedown -= (int)(Time.realtimeSinceStartup - mStartRealTime);
                    mStartRealTime = Time.realtimeSinceStartup;
                }
                else
                {
                    mRoot.mNeedWaitChecking = false;
                    if (mServerCfgCheckState != CheckingState.Checking && mDeviceCfgCheckState != CheckingState.Checking)
                    {
                        CompareVersion();
                    }
                    Base.TOOL.Singleton<ClockMachine>.It.DestroyClock("StateWaitChecking");
                }
            }

            /// <summary>
            /// The server release's validity comes from this event alone. A comparison is made once
            /// the device side and the minimum wait are both done.
            /// </summary>
            private void OnGetServerCfgEvent(params object[] args)
            {
                mServerCfgCheckState = (CheckingState)args[0];
                if (mServerCfgCheckState == CheckingState.CheckFailed)
                {
                    mRoot.mServerFirmwareRelease.isValid = false;
                }
                else if (mServerCfgCheckState == CheckingState.CheckSuccece)
                {
                    mRoot.mServerFirmwareRelease.isValid = true;
                }
                Debug.Log("获取到服务器版本" + mServerCfgCheckState);
                if (mDeviceCfgCheckState != CheckingState.Checking && !mRoot.mNeedWaitChecking)
                {
                    CompareVersion();
                }
            }

            private void OnGetDeviceCfgEvent(params object[] args)
            {
                mDeviceCfgCheckState = (CheckingState)args[0];
                Debug.Log("获取到设备版本" + mDeviceCfgCheckState);
                if (mServerCfgCheckState != CheckingState.Checking && !mRoot.mNeedWaitChecking)
                {
                    CompareVersion();
                }
            }

            /// <summary>
            /// If the device disconnects while its cfg is awaited, the device release is reset and
            /// the device check reported failed so the comparison is not blocked. The device state
            /// then goes back to `Start` for the next visit.
            /// </summary>
            private void OnDeviceConectChange(params object[] args)
            {
                if (!(bool)args[0])
                {
                    if (mDeviceCfgCheckState == CheckingState.Checking)
                    {
                        mRoot.mDeviceFirmwareRelease.Reset();
                        EventMachine.SendEvent(FUEventID.Event_GetDeviceCfgFinish, CheckingState.CheckFailed);
                    }
                    mDeviceCfgCheckState = CheckingState.Start;
                }
            }

            /// <summary>
            /// If the cache is invalid or the server is newer (compare result 1), the next state
            /// depends on the network. On Wi-Fi or LAN with a valid server release it downloads
            /// automatically, unless 5 verification failures have already been counted, in which
            /// case it offers a manual download. On mobile data it offers a download; otherwise it
            /// fails.
            /// </summary>
            private void CompareVersion()
            {
                int strut = FirmwareUtils.CompareVersion(mRoot.mServerFirmwareRelease.version, mRoot.mAppFirmwareRelease.version);
                if (!mRoot.mAppFirmwareRelease.isValid || strut == 1)
                {
                    if (mRoot.mNetworkState == NetworkReachability.ReachableViaLocalAreaNetwork && mRoot.mServerFirmwareRelease.isValid)
                    {
                        if (mRoot.DownLoadSigFileCheckFaild && mRoot.DownLoadSigFileCheckFaildNum >= 5)
                        {
                            mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.HaveNewCfgDown);
                        }
                        else
                        {
                            mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.Downloading);
                        }
                    }
                    else if (mRoot.mNetworkState == NetworkReachability.ReachableViaCarrierDataNetwork && mRoot.mServerFirmwareRelease.isValid)
                    {
                        mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.HaveNewCfgDown);
                    }
                    else
                    {
                        Debug.Log("LoadCheckCfgFailed 1");
                        mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckCfgFailed);
                    }
                    
                }
                else
                {
                    // With a current cache the device is compared against it. A newer cache means
                    // install if connected, otherwise the latest-version screen. Equal versions
                    // give the latest-version screen if the server answered, otherwise failure. A
                    // newer device gives the same choice.
                    int strutdevice = FirmwareUtils.CompareVersion(mRoot.mAppFirmwareRelease.version, mRoot.mDeviceFirmwareRelease.version);
                    if (strutdevice == 1)
                    {
                        if (mRoot.mController.IsConnect())
                        {
                            mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.WaitInstall);
                        }
                        else
                        {
                            mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LastVersion);
                        }
                    }
                    else if (strutdevice == 0)
                    {
                        if (!mRoot.mServerFirmwareRelease.isValid)
                        {
                            Debug.Log("LoadCheckCfgFailed 2");
                            mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckCfgFailed);
                        }
                        else
                        {
                            mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LastVersion);
                        }
                    }
                    else
                    {
                        if (mRoot.mServerFirmwareRelease.isValid)
                        {
                            Debug.Log("LoadCheckCfgFailed 3"); 
                            mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LastVersion);
                        }
                        else
                        {
                            Debug.Log("LoadCheckCfgFailed 4");
                            mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckCfgFailed);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the device's progress until the device reports a result. It also watches for the
        /// phone's Wi-Fi changing during the upgrade.
        /// </summary>
        private class StateDeviceUpgradeing : State<SystemFirmwareUpgrade>
        {
            private SystemFirmwareUpgrade mRoot;
            private string mTartSSID;
            private string mTartIP;
            private bool hadPopupTips;
            /// <summary>
            /// Records the SSID and IP at entry for later comparison, and resets the one-time SSID
            /// warning.
            /// </summary>
            public override void Enter(SystemFirmwareUpgrade root)
            {
                Debug.Log("设备升级中");
                mRoot = root;
                EventMachine.Register(FUEventID.Event_UpgradeStatus, OnUpgradeStatus);
                BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnWiFiSSIDChanged;
                EventMachine.SendEvent(FUEventID.Event_UIChangeState, FirmwareUpgradeState.DeviceUpgradeing, mRoot.IsUserClickDownload);
                EventMachine.Register(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
                mTartSSID = BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Connection.CurrentSSID;
                mTartIP = BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Connection.CurrentConnectIP;
                hadPopupTips = false;
            }

            public override void Execute(SystemFirmwareUpgrade root)
            {
                EventMachine.SendEvent(FUEventID.Event_UpgradeProgress, mRoot.mUpdateUpgradeProgress);
            }

            public override void Exit(SystemFirmwareUpgrade root)
            {
                EventMachine.Unregister(FUEventID.Event_UpgradeStatus, OnUpgradeStatus);
                EventMachine.Unregister(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
                BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnWiFiSSIDChanged;
            }

            /// <summary>
            /// Status 1 means the upgrade succeeded and leads to the latest-version screen; any
            /// other status reruns the check.
            /// </summary>
            private void OnUpgradeStatus(params object[] args)
            {
                if ((int)args[0] == 1)
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LastVersion);
                }
                else
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                }

            }

            /// <summary>
            /// On reconnect the current connection is compared with the one recorded at entry. A
            /// difference reruns the check and raises `Event_UI2Exit`, whose handler clears the
            /// view and upgrading flags.
            /// </summary>
            private void OnDeviceConectChange(params object[] args)
            {
                if ((bool)args[0])
                {
                    string ssid = BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Connection.CurrentSSID;
                    string ip = mTartIP = BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Connection.CurrentConnectIP;
                    if (!string.Equals(mTartSSID, ssid) || !string.Equals(mTartIP, ip))
                    {
                        mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                        EventMachine.SendEvent(FUEventID.Event_UI2Exit);
                    }
                }
            }
            /// <summary>
            /// Warns once per visit, and only in station link mode, when the phone joins a
            /// different network than at entry.
            /// </summary>
            public void OnWiFiSSIDChanged(string newSSID)
            {
                if (mRoot.mController.GetLinkMode() == LinkMode.Station)
                {
                    if (!string.Equals(mTartSSID, newSSID) && !hadPopupTips)
                    {
                        hadPopupTips = true;
                        InfoShow.ShowPrompt(Languages.GetTextByKey("firmware_upgrade_popup_ssid_change_desc"), null, Languages.GetTextByKey("firmware_upgrade_popup_ssid_change_title"), "");
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the server release's modules and stalls out after 60 seconds without progress.
        /// When all files arrive it verifies them on a worker thread, then returns to checking,
        /// which decides whether to install or retry.
        /// </summary>
        private class StateDownloading : State<SystemFirmwareUpgrade>
        {
            private SystemFirmwareUpgrade mRoot;
            private int mLastHadDownTotalSize;//记录上次已经下载长度
            private float mLastUpdateHadDownTotalSizeTime;//记录更新下载长度的时间
            private Thread mCulateTrhead;
            /// <summary>
            /// The verification failure flag is cleared before starting, so only a failure found in
            /// this round counts toward the limit of 5.
            /// </summary>
            public override void Enter(SystemFirmwareUpgrade root)
            {
                Debug.Log("固件下载中");
                mRoot = root;
                EventMachine.Register(FUEventID.Event_DownloadFinih, OnDownloadFinish);
                EventMachine.Register(FUEventID.Event_NetChange, OnNetChange);
                EventMachine.Register(FUEventID.Event_AppCacheCfgFinish, OnLoadLocalCfgFinish);
                EventMachine.Register(FUEventID.Event_GetServerConnectStatus, OnGetServerConnectCallback);
                mRoot.DownLoadSigFileCheckFaild = false;
                mRoot.StartDownloadSig();
                EventMachine.SendEvent(FUEventID.Event_UIChangeState, FirmwareUpgradeState.Downloading, mRoot.IsUserClickDownload);
                mLastHadDownTotalSize = mRoot.mHadDownTotalSize;
                mLastUpdateHadDownTotalSizeTime = Time.realtimeSinceStartup;
            }
            /// <summary>
            /// Progress is a float division of downloaded by total, for example 220 / 400 = 0.55.
            /// With both at 0 the float division yields NaN rather than throwing.
            /// </summary>
            public override void Execute(SystemFirmwareUpgrade root)
            {
                EventMachine.SendEvent(FUEventID.Event_DownlaodProgress, (float)mRoot.mHadDownTotalSize / (float)mRoot.mNeedDownTotalSize, mRoot.mServerFirmwareRelease.version,
                 mRoot.mNeedDownTotalSize, mRoot.mServerFirmwareRelease.from, mRoot.GetReleaseNote());
                CheckDownLoadTimeOut();
            }
            /// <summary>
            /// Stops all downloads and waits for any verification thread to finish, so
            /// `mAppFirmwareRelease` is not still being written when the next state reads it.
            /// </summary>
            public override void Exit(SystemFirmwareUpgrade root)
            {
                Debug.Log("固件下载中 exit");
                EventMachine.Unregister(FUEventID.Event_DownloadFinih, OnDownloadFinish);
                EventMachine.Unregister(FUEventID.Event_NetChange, OnNetChange);
                EventMachine.Unregister(FUEventID.Event_AppCacheCfgFinish, OnLoadLocalCfgFinish);
                EventMachine.Unregister(FUEventID.Event_GetServerConnectStatus, OnGetServerConnectCallback);
                mRoot.StopDownloadSig();
                if (mCulateTrhead != null)
                {
                    mCulateTrhead.Join();
                    mCulateTrhead = null;
                }
            }

            /// <summary>
            /// Any change in the downloaded count resets the timer. 60 seconds without a change
            /// leaves for checking, and leaving stops all downloads.
            /// </summary>
            private void CheckDownLoadTimeOut()
            {
                if (mRoot.mHadDownTotalSize != mLastHadDownTotalSize)
                {
                    mLastHadDownTotalSize = mRoot.mHadDownTotalSize;
                    mLastUpdateHadDownTotalSizeTime = Time.realtimeSinceStartup;
                }
                if (Time.realtimeSinceStartup - mLastUpdateHadDownTotalSizeTime > 60f)
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                }
            }

            private void OnDownloadFinish(params object[] args)
            {
                // Verification reuses `LoadLolcalCfg`. A file with a bad md5 is deleted and the
                // cache stays invalid, so the next comparison downloads again until the failure
                // limit is reached.
                Debug.Log("固件下载完成");
                //开启线程 检测下载文件是否正确
                mCulateTrhead = new Thread(mRoot.LoadLolcalCfg);
                mCulateTrhead.Start();
            }

            private void OnLoadLocalCfgFinish(params object[] args)
            {
                mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
            }
            /// <summary>
            /// When the network returns the downloads restart. `CalculateNeedDownModule` skips
            /// files already present and counts partial `.temp` files, so finished work is not
            /// fetched again.
            /// </summary>
            private void OnNetChange(params object[] args)
            { 
                if (mRoot.mNetworkState == NetworkReachability.NotReachable)
                {
                    Debug.Log("网络断开");
                }
                else
                { 
                    Debug.Log("网络连接");
                    mRoot.StartDownloadSig();
                }

            }

            /// <summary>
            /// The test answers a download error. A reachable server restarts the downloads; an
            /// unreachable one invalidates the server release and reruns the check, which then
            /// cannot choose to download.
            /// </summary>
            private void OnGetServerConnectCallback(params object[] args)
            {
                if ((bool)args[0])
                {
                    mRoot.StartDownloadSig();
                }
                else
                {
                    mRoot.mServerFirmwareRelease.isValid = false;
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                }
            }

        }

        /// <summary>
        /// Offers a download the user must start, used on mobile data or after repeated
        /// verification failures.
        /// </summary>
        private class StateHaveNewCfgDown : State<SystemFirmwareUpgrade>
        {
            private SystemFirmwareUpgrade mRoot;
            public override void Enter(SystemFirmwareUpgrade root)
            {
                Debug.Log("有新固件可以下载");
                mRoot = root;
                EventMachine.Register(FUEventID.Event_NetChange, OnNetChange);
                EventMachine.Register(FUEventID.Event_UIClickDown, OnClickDownBtn);
                EventMachine.SendEvent(FUEventID.Event_UIChangeState, FirmwareUpgradeState.HaveNewCfgDown, mRoot.IsUserClickDownload);
                mRoot.UpdateWaitDownInfo();
                UpdataWaitDownTips();
            }

            public override void Execute(SystemFirmwareUpgrade root)
            {

            }

            public override void Exit(SystemFirmwareUpgrade root)
            {
                EventMachine.Unregister(FUEventID.Event_NetChange, OnNetChange);
                EventMachine.Unregister(FUEventID.Event_UIClickDown, OnClickDownBtn);
            }

            /// <summary>
            /// A move to Wi-Fi or LAN reruns the check, which may start an automatic download; any
            /// other network change only refreshes the tip text.
            /// </summary>
            private void OnNetChange(params object[] args)
            {
                if (mRoot.mNetworkState == NetworkReachability.ReachableViaLocalAreaNetwork)
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                }
                else
                {
                    UpdataWaitDownTips();
                }
            }

            /// <summary>
            /// Starting manually resets the failure counter, so automatic downloads are allowed
            /// again in later checks.
            /// </summary>
            private void OnClickDownBtn(params object[] args)
            {
                if (mRoot.mNetworkState == NetworkReachability.NotReachable)
                {
                    InfoShow.ShowPrompt(Languages.GetTextByKey("firmware_upgrade_network_noconnect"), () =>
                    {}, Languages.GetTextByKey("common_popup_normal"), Languages.GetTextByKey("common_return_btn"));
                }
                else
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.Downloading);
                    mRoot.IsUserClickDownload = true;
                    mRoot.DownLoadSigFileCheckFaildNum = 0;
                }
            }

            /// <summary>
            /// Mobile data gets the mobile-data tip; every other network state gets the no-network
            /// tip.
            /// </summary>
            private void UpdataWaitDownTips()
            {
                string tips = "";
                if (mRoot.mNetworkState == NetworkReachability.ReachableViaCarrierDataNetwork)
                {
                    tips = Languages.GetTextByKey("firmware_upgrade_waitdown_4g_tips");
                }
                else
                {
                    tips = Languages.GetTextByKey("firmware_upgrade_waitdown_nonetwork_tips");
                }
                EventMachine.SendEvent(FUEventID.Event_UIUpdateWaitDownTips, tips);
            }
        }

        /// <summary>
        /// The first state after login or product change. It loads and verifies the local cache on
        /// a worker thread and moves to checking when the load reports completion.
        /// </summary>
        public class StateInitialize : State<SystemFirmwareUpgrade>
        {
            private SystemFirmwareUpgrade mRoot;
            private Thread mCulateTrhead;
            public override void Enter(SystemFirmwareUpgrade root)
            {
                mRoot = root;
                mRoot.mNetworkState = Application.internetReachability;
                EventMachine.Register(FUEventID.Event_AppCacheCfgFinish, OnLoadLocalCfgFinish);
                
                // The load runs off the main thread because it hashes every cached module file.
                mCulateTrhead = new Thread(root.LoadLolcalCfg);
                mCulateTrhead.Start();
            }

            public override void Execute(SystemFirmwareUpgrade root)
            {
            }

            private void OnLoadLocalCfgFinish(params object[] args)
            {
                mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
            }

            /// <summary>
            /// Joining here means the worker thread has finished updating the cache before checking
            /// starts.
            /// </summary>
            public override void Exit(SystemFirmwareUpgrade root)
            {
                EventMachine.Unregister(FUEventID.Event_AppCacheCfgFinish, OnLoadLocalCfgFinish);
                if (mCulateTrhead != null)
                {
                    mCulateTrhead.Join();
                    mCulateTrhead = null;
                }
            }
             
        }

        /// <summary>
        /// Shows the version in use: the device's if its cfg was valid, otherwise the cached one.
        /// </summary>
        private class StateLastVersion : State<SystemFirmwareUpgrade>
        {
            private SystemFirmwareUpgrade mRoot;
            public override void Enter(SystemFirmwareUpgrade root)
            {
                Debug.Log("最新固件状态");
                mRoot = root;
                mRoot.CalculateNeedDownModule();
                EventMachine.Register(FUEventID.Event_NetChange, OnNetChange);
                EventMachine.Register(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
                EventMachine.SendEvent(FUEventID.Event_UIChangeState, FirmwareUpgradeState.LastVersion, mRoot.IsUserClickDownload);
                if (mRoot.mDeviceFirmwareRelease.isValid)
                {
                    EventMachine.SendEvent(FUEventID.Event_UILastVersionInfo, mRoot.mController.IsConnect(), mRoot.mDeviceFirmwareRelease.version, mRoot.mNeedDownTotalSize,
                     mRoot.mAppFirmwareRelease.from, mRoot.GetReleaseNote());
                }
                else
                {
                    EventMachine.SendEvent(FUEventID.Event_UILastVersionInfo, mRoot.mController.IsConnect(), mRoot.mAppFirmwareRelease.version, mRoot.mNeedDownTotalSize,
                     mRoot.mAppFirmwareRelease.from, mRoot.GetReleaseNote());
                }

            }

            public override void Execute(SystemFirmwareUpgrade root)
            {

            }

            public override void Exit(SystemFirmwareUpgrade root)
            {
                EventMachine.Unregister(FUEventID.Event_NetChange, OnNetChange);
                EventMachine.Unregister(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
            }

            /// <summary>
            /// Once the network returns, a server that never answered is asked again; a valid
            /// server result is kept.
            /// </summary>
            private void OnNetChange(params object[] args)
            {
                if (mRoot.mNetworkState != NetworkReachability.NotReachable)
                {
                    if (!mRoot.mServerFirmwareRelease.isValid)
                    {
                        mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                    }
                }
            }

            /// <summary>
            /// Any connect or disconnect reruns the check, because the device version takes part in
            /// the comparison.
            /// </summary>
            private void OnDeviceConectChange(params object[] args)
            {
                mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
            }

        }

        /// <summary>
        /// Shown when the server could not be reached or gave no usable data. It retries when the
        /// network returns or a device connects.
        /// </summary>
        private class StateLoadCheckCfgFailed : State<SystemFirmwareUpgrade>
        {
            private SystemFirmwareUpgrade mRoot;
            public override void Enter(SystemFirmwareUpgrade root)
            {
                Debug.Log("获取服务器版本失败");
                mRoot = root;
                EventMachine.Register(FUEventID.Event_NetChange, OnNetChange);
                EventMachine.Register(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
                EventMachine.SendEvent(FUEventID.Event_UIChangeState, FirmwareUpgradeState.LoadCheckCfgFailed, mRoot.IsUserClickDownload);
            }

            public override void Execute(SystemFirmwareUpgrade root)
            {

            }

            public override void Exit(SystemFirmwareUpgrade root)
            {
                EventMachine.Unregister(FUEventID.Event_NetChange, OnNetChange);
                EventMachine.Unregister(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
            }

            private void OnNetChange(params object[] args)
            {
                if (mRoot.mNetworkState != NetworkReachability.NotReachable)
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                } 
            }

            private void OnDeviceConectChange(params object[] args)
            {
                if ((bool)args[0])
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                }
            }
        }

        /// <summary>
        /// Packs the cached release into a tar, then hands it to the controller for upload. The
        /// upload status decides whether the device moves on to upgrading or the flow goes back to
        /// checking.
        /// </summary>
        private class StateUpLoadtoDevice : State<SystemFirmwareUpgrade>
        {
            private SystemFirmwareUpgrade mRoot;

            public override void Enter(SystemFirmwareUpgrade root)
            {
                Debug.Log("上传固件中");
                mRoot = root;
                mRoot.mUpdataUploadProgress = 0;
                EventMachine.Register(FUEventID.Event_TarFinish, OnTarFinish);
                EventMachine.Register(FUEventID.Event_UploadStatus, OnUploadStatus);
                EventMachine.Register(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
                EventMachine.SendEvent(FUEventID.Event_UIChangeState, FirmwareUpgradeState.UpLoadtoDevice, mRoot.IsUserClickDownload);
                // The size is recomputed before packing so the upload screen shows the total for
                // the cache.
                mRoot.CalculateNeedDownModule();
                mRoot.TarSig();
            }

            public override void Execute(SystemFirmwareUpgrade root)
            {
                EventMachine.SendEvent(FUEventID.Event_UploadProgress, mRoot.mUpdataUploadProgress, mRoot.mAppFirmwareRelease.version,
                  mRoot.mNeedDownTotalSize, mRoot.mAppFirmwareRelease.from, mRoot.GetReleaseNote());
            }

            public override void Exit(SystemFirmwareUpgrade root)
            {
                EventMachine.Unregister(FUEventID.Event_TarFinish, OnTarFinish);
                EventMachine.Unregister(FUEventID.Event_UploadStatus, OnUploadStatus);
                EventMachine.Unregister(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
            }
            /// <summary>
            /// Upload starts only after the archive is fully written, because the archive path
            /// comes from `Event_TarFinish`.
            /// </summary>
            private void OnTarFinish(params object[] args)
            {
                string TarfirmwarePath = (string)args[0];
                Debug.Log("开始上传固件:" + TarfirmwarePath);
                mRoot.mFirmwareUpgradeController.SendStartFirmwarmUpgrade(TarfirmwarePath);
            }
            /// <summary>
            /// Status 0 means the upload finished and the device is upgrading; any other status
            /// resets progress, reruns the check and shows a retry prompt.
            /// </summary>
            private void OnUploadStatus(params object[] args)
            {
                if ((int)args[0] == 0)
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.DeviceUpgradeing);
                }
                else
                {
                    mRoot.mUpdataUploadProgress = 0;
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                    string strDesc = Languages.GetTextByKey("firmware_upgrade_install_popup_trans_error_desc");
                    string strTitle = Languages.GetTextByKey("firmware_upgrade_install_popup_trans_error_title");
                    string strBtn = Languages.GetTextByKey("firmware_upgrade_install_popup_trans_error_retry_btn");
                    InfoShow.ShowPrompt(strDesc, null, strTitle, strBtn);
                }
            }

            /// <summary>
            /// Losing the device mid-upload sends the flow back to checking and explains the break.
            /// </summary>
            private void OnDeviceConectChange(params object[] args)
            {
                if (!(bool)args[0])
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                    string strDesc = Languages.GetTextByKey("firmware_upgrade_install_popup_trans_break_desc");
                    string strTitle = Languages.GetTextByKey("firmware_upgrade_install_popup_trans_break_title");
                    string strBtn = Languages.GetTextByKey("firmware_upgrade_install_popup_trans_break_retry_btn");
                    InfoShow.ShowPrompt(strDesc, () =>
                    {}, strTitle, strBtn);
                }
            }
        }

        /// <summary>
        /// Counts down while the device reboots and leaves for checking on timeout, on reconnect,
        /// or on any upgrade status.
        /// </summary>
        private class StateWaitDeviceReboot : State<SystemFirmwareUpgrade>
        {
            private SystemFirmwareUpgrade mRoot;
            private float mStartRealTime;
            private int totaltime = 300;
            private int timedown = 300;
            /// <summary>
            /// The countdown restarts at 300 or 60 seconds on each entry, chosen by `mRebootType`.
            /// `UpdataTime` is called once right away so the UI shows the full time before the
            /// first tick.
            /// </summary>
            public override void Enter(SystemFirmwareUpgrade root)
            {
                Debug.Log("设备重启中");
                mRoot = root;
                mStartRealTime = Time.realtimeSinceStartup;
                if (mRoot.mRebootType == 1)
                {
                    totaltime = 300;
                    timedown = 300;
                }
                else
                {
                    totaltime = 60;
                    timedown = 60;
                }
                EventMachine.Register(FUEventID.Event_UpgradeStatus, OnUpgradeStatus);
                EventMachine.Register(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
                EventMachine.SendEvent(FUEventID.Event_UIChangeState, FirmwareUpgradeState.WaitDeviceReboot, mRoot.IsUserClickDownload);
                UpdataTime();
                Base.TOOL.Singleton<ClockMachine>.It.CreateLoopClock("StateWaitDeviceReboot", 1, UpdataTime);
            }

            public override void Execute(SystemFirmwareUpgrade root)
            {

            }

            public override void Exit(SystemFirmwareUpgrade root)
            {
                Debug.Log("设备重启中 Exit");
                EventMachine.Unregister(FUEventID.Event_UpgradeStatus, OnUpgradeStatus);
                EventMachine.Unregister(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
                Base.TOOL.Singleton<ClockMachine>.It.DestroyClock("StateWaitDeviceReboot");
            }
            private void OnDeviceConectChange(params object[] args)
            {
                if ((bool)args[0])
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                }
            }

            /// <summary>
            /// Each tick subtracts the whole seconds elapsed since the last one and clamps at 0
            /// before reporting. Ticks shorter than one second subtract nothing, so the display can
            /// lag. The tick after reaching 0 leaves for checking.
            /// </summary>
            private void UpdataTime()
            {
                if (timedown > 0)
                {
                    timedown -= (int)(Time.realtimeSinceStartup - mStartRealTime);
                    mStartRealTime = Time.realtimeSinceStartup;

                    if (timedown < 0)
                    {
                        timedown = 0;
                    }
                    EventMachine.SendEvent(FUEventID.Event_DeviceReBootProgress, timedown, totaltime);
                }
                else
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                }
            }

            private void OnUpgradeStatus(params object[] args)
            {
                mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
            }
        }

        /// <summary>
        /// Offers to install the cached release on the connected device and checks the chassis
        /// before starting the upload.
        /// </summary>
        private class StateWaitInstall : State<SystemFirmwareUpgrade>
        {
            private SystemFirmwareUpgrade mRoot;
            private bool bHadPopupd = false;
            public override void Enter(SystemFirmwareUpgrade root)
            {
                Debug.Log("有新固件可以安装");
                mRoot = root;
                EventMachine.Register(FUEventID.Event_NetChange, OnNetChange);
                EventMachine.Register(FUEventID.Event_UIClickUpdate, OnClickInstallBtn);
                EventMachine.Register(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
                EventMachine.Register(FUEventID.Event_DeviceBatteryChange, OnDeviceBatteryChange);
                EventMachine.SendEvent(FUEventID.Event_UIChangeState, FirmwareUpgradeState.WaitInstall, mRoot.IsUserClickDownload);
                mRoot.UpdateWaitInstallInfo();
            }

            public override void Execute(SystemFirmwareUpgrade root)
            {

            }

            public override void Exit(SystemFirmwareUpgrade root)
            {
                EventMachine.Unregister(FUEventID.Event_NetChange, OnNetChange);
                EventMachine.Unregister(FUEventID.Event_UIClickUpdate, OnClickInstallBtn);
                EventMachine.Unregister(FUEventID.Event_DeviceConectChange, OnDeviceConectChange);
                EventMachine.Unregister(FUEventID.Event_DeviceBatteryChange, OnDeviceBatteryChange);
            }

            private void OnNetChange(params object[] args)
            {
                if (mRoot.mNetworkState != NetworkReachability.NotReachable)
                {
                    if (!mRoot.mServerFirmwareRelease.isValid)
                    {
                        mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                    }
                }
            }

            /// <summary>
            /// Missing motors give a confirm prompt whose confirm button starts the upload anyway.
            /// A listed chassis state code gives an information prompt, and both prompts can appear
            /// together. Only when neither prompt is shown does the upload start at once.
            /// </summary>
            private void OnClickInstallBtn(params object[] args)
            {
                bHadPopupd = false;
                if (!mRoot.GetMotorDeviceAllOnline())
                {
                    {
                        bHadPopupd = true;
                        InfoShow.ShowSelectPrompt(Languages.GetTextByKey("setting_system_firmwareupgrade_motor_popup"),
                        () =>
                        {
                            mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.UpLoadtoDevice);
                        },
                        () =>
                        {
                        },
                                          Languages.GetTextByKey("common_popup_normal"),
                                          Languages.GetTextByKey("common_confirm"),
                                          Languages.GetTextByKey("setting_system_firmwareupgrade_motor_continueupgrade_btn"));
                    }
                }
                if (mRoot.GetChassisAddressConflict())
                {
                    bHadPopupd = true;
                    InfoShow.ShowPrompt(Languages.GetTextByKey("setting_system_firmwareupgrade_armor_popup"), null, Languages.GetTextByKey("common_popup_normal"), "");
                }
                if (!bHadPopupd)
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.UpLoadtoDevice);
                } 
            }

            /// <summary>
            /// A disconnect reruns the check, because installing needs the device.
            /// </summary>
            private void OnDeviceConectChange(params object[] args)
            {
                if (!(bool)args[0])
                {
                    mRoot.mStateMachine.ChangeState(FirmwareUpgradeState.LoadCheckingCfg);
                }
            }

            /// <summary>
            /// Battery changes refresh the install screen, so the battery level shown stays
            /// current.
            /// </summary>
            private void OnDeviceBatteryChange(params object[] args)
            {
                mRoot.UpdateWaitInstallInfo();
            }
        }
    }
}
