/*
 * Bridges a robot control connection and up to three embedded web-view pages (code, course,
 * feedback) for the lab screen. On Awake it opens a real-mode control and subscribes to robot
 * telemetry, Scratch script events and app-wide events; each handler forwards its payload through
 * UpdateEventToExistingController to whichever code or course page is currently created and
 * visible. LoadWebPageWithType lazily builds each web-view controller once and makes it the
 * current one, and visibility, margin and animation calls then act on that current controller.
 * Imported .dsp files are turned into projects and rebroadcast as an event this same class listens
 * to. OnDestroy undoes the subscriptions and locks the control.
 */
using System;
using System.Collections.Generic;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using Module.LAB.Virtual;
using Newtonsoft.Json;
using UnityEngine;


namespace Module.LAB.Virtual
{
    using Toast = COMMON.Toast;
    /// <summary>
    /// Unity singleton that owns the control connection and the web-view controllers for the lab
    /// screen; it must live on a GameObject so that Awake, Update and OnDestroy run.
    /// </summary>
    public class VirtualControlManager : U3DSingleton<VirtualControlManager>
    {
        /// <summary>
        /// Assigned in Connect, which Awake calls before StartListener; every listener, run and
        /// stop call goes through it.
        /// </summary>
        IControl realControl;
        private CodeModuleWebViewController codeModuleController;
        private CourseModuleWebViewController courseModuleController;
        private FeedbackModuleWebViewController feedbackModuleController;
        /// <summary>
        /// The page that visibility, margin and animation calls act on: the controller most
        /// recently chosen by LoadWebPageWithType, or null before any page is loaded.
        /// </summary>
        private BaseWebViewController currentWebController;
        /// <summary>
        /// Backing field for CurrentCodePageType; the property setter also pushes the new value to
        /// the visible pages.
        /// </summary>
        private DspCodeType m_currentCodePageType;

        private void OnDestroy()
        {
            // Listeners are removed before the control is locked so that no further robot
            // callbacks reach the controllers that are uninitialized below.
            StopListener();
            realControl.ControlLock = true;
            // Each controller exists only if its page was loaded at least once, hence the null
            // checks.
            if (this.codeModuleController != null)
            {
                this.codeModuleController.Uninitialize();
            }
            if (this.courseModuleController != null)
            {
                this.courseModuleController.Uninitialize();
            }
            if (this.feedbackModuleController != null)
            {
                this.feedbackModuleController.Uninitialize();
            }
        }

        void Awake()
        {
            // Connect must run first because StartListener subscribes through realControl.
            Connect(VisualControlType.Real, "LAB Unreal");
            StartListener();
        }

        private void OnApplicationFocus(bool focus)
        {
            COMMON.EventMachine.SendEvent(LABEventID.Event_InBackground, focus);
        }

        private void Update()
        {
            // While the current page is animating, its margins are recomputed every frame.
            if(currentWebController != null && currentWebController.IsWebviewAnimating)
            {
                currentWebController.updateAnimatingMargins();
            }
        }

        public void Connect(VisualControlType type, string scene = "LAB Unreal")
        {
            // The type and scene arguments do not affect the connection; it is always obtained in
            // ConnectMode.Real.
            realControl = ControllerFactory.GetControl(ConnectMode.Real);
            realControl.CreateConnect("VirtualRobot", "Unreal Tournament");
            // Unlocked here and locked again in OnDestroy.
            realControl.ControlLock = false;
        }

        public DspCodeType CurrentCodePageType
        {
            set
            {
                m_currentCodePageType = value;
                // Only the code and course pages receive the change, and only when they are
                // visible, per UpdateEventToExistingController.
                UpdateEventToExistingController(WebViewSubscribeEventType.CodePageTypeDidChanged, value);
            }
            get
            {
                return m_currentCodePageType;
            }
        }
        
        public void WebToast(string content, ToastSheme sheme)
        {
            // Enum-to-enum cast by underlying value, so each ToastSheme member maps to the
            // WebToastType member with the same number.
            WebToastType sch = (WebToastType) sheme;
            Debug.Log("WebToast----->:" + content);
            UpdateEventToExistingController(WebViewSubscribeEventType.ToastInfo, sch, content);
        }

        /// <summary>
        /// Handlers pass their own object[] straight through, and C# params then uses that array as
        /// args rather than nesting it. A single value such as a long or a List is wrapped into a
        /// one-element array. The feedback page never receives these events, and a hidden or
        /// not-yet-created page simply misses them with no queueing.
        /// </summary>
        private void UpdateEventToExistingController(WebViewSubscribeEventType eventType, params object[] args)
        {
            if (codeModuleController != null && codeModuleController.GetVisibility())
            {
                codeModuleController.UpdateSubscribedEvent(eventType, args);
            }
            if (courseModuleController != null && courseModuleController.GetVisibility())
            {
                courseModuleController.UpdateSubscribedEvent(eventType, args);
            }
        }

        void StartListener()
        {
            realControl.AddListener(BRIRERELKeys.GimbalAttitude, OnUpdateGimbalAttitude, this);
            realControl.AddListener(BRIRERELKeys.ScratchState, OnUpdateScratchState, this);
            realControl.AddListener(BRIRERELKeys.ScratchExecutionLog, onGetScratchExecuteLog, this);
            realControl.AddListener(BRIRERELKeys.BatteryPercent, onGetBatteryPercent, this);
            realControl.AddListener(BRIRERELKeys.SignalQuality, onGetSignalQuality, this);
            // Subscriptions come from two sources: realControl keys for robot data and
            // COMMON.EventMachine for app events. StopListener must remove each one with the same
            // delegate.
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_RobotIsConnect, onGetSystemConnection);
            COMMON.EventMachine.Register(LABEventID.Event_DidUploadedScratch, OnDidUploadedScratch);
            realControl.AddListener(BRIRERELKeys.SystemConnectionType, OnDidUploadWifiMode, this);
            realControl.AddListener(BRIRERELKeys.ScratchErrorInformation, OnUpdateScratchErrorInfo, this);
            realControl.AddListener(BRIRERELKeys.ScratchOutputInformation, OnUpdateScratchOutputInfo, this);
            COMMON.EventMachine.Register(DspReceiverEvent.GetDspPath, OnReceiveDsp);
            COMMON.EventMachine.Register(LABEventID.EnterProgramList, OnEnterProgramList);
            realControl.AddListener(BRIRERELKeys.GamepadBatteryPercent, this.onGetGamepadBatteryPercent, this);
            realControl.AddListener(BRIRERELKeys.IsGamepadConnected, onGetGamepadConnection, this);
            // The native controller delivers file paths opened from outside the app, such as an
            // import of .dsp files.
            BRIRERELControllerManager.Instance().GetNativeController().OnOpenFiles += OnOpenFiles;
            realControl.AddListener(BRIRERELKeys.OnlineModules, onGetOnlineModules, this);
        }

        void StopListener()
        {
            realControl.RemoveListener(BRIRERELKeys.GimbalAttitude, OnUpdateGimbalAttitude, this);
            realControl.RemoveListener(BRIRERELKeys.ScratchState, OnUpdateScratchState, this);
            realControl.RemoveListener(BRIRERELKeys.ScratchExecutionLog, onGetScratchExecuteLog, this);
            realControl.RemoveListener(BRIRERELKeys.BatteryPercent, onGetBatteryPercent, this);
            realControl.RemoveListener(BRIRERELKeys.SignalQuality, onGetSignalQuality, this);
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_RobotIsConnect, onGetSystemConnection);
            COMMON.EventMachine.Unregister(LABEventID.Event_DidUploadedScratch, OnDidUploadedScratch);
            realControl.RemoveListener(BRIRERELKeys.SystemConnectionType, OnDidUploadWifiMode, this);
            realControl.RemoveListener(BRIRERELKeys.ScratchErrorInformation, OnUpdateScratchErrorInfo, this);
            realControl.RemoveListener(BRIRERELKeys.ScratchOutputInformation, OnUpdateScratchOutputInfo, this);
            COMMON.EventMachine.Unregister(DspReceiverEvent.GetDspPath, OnReceiveDsp);
            COMMON.EventMachine.Unregister(LABEventID.EnterProgramList, OnEnterProgramList);
            realControl.RemoveListener(BRIRERELKeys.GamepadBatteryPercent, this.onGetGamepadBatteryPercent, this);
            realControl.RemoveListener(BRIRERELKeys.IsGamepadConnected, onGetGamepadConnection, this);
            BRIRERELControllerManager.Instance().GetNativeController().OnOpenFiles -= OnOpenFiles;
            realControl.RemoveListener(BRIRERELKeys.OnlineModules, onGetOnlineModules, this);
        }

        void OnUpdateGimbalAttitude(params object[] args)
        {
            UpdateEventToExistingController(WebViewSubscribeEventType.RobotGimbalAttitude, args);
        }

        void OnUpdateScratchState(params object[] args)
        {
            UpdateEventToExistingController(WebViewSubscribeEventType.ScratchBlockState, args);
        }

        void onGetScratchExecuteLog(params object[] args)
        {
            
        }

        void onGetCommonPushInfo(params object[] args)
        {
            
        }

        void onGetBatteryPercent(params object[] args)
        {
            UpdateEventToExistingController(WebViewSubscribeEventType.RobotBatteryPercent, args);
        }
        
        void onGetGamepadBatteryPercent(params object[] args)
        {
            // The unboxing cast needs args[0] to be a boxed long; a boxed int would throw
            // InvalidCastException. Non-positive readings are turned into -1, so 0 becomes -1
            // while 57 stays 57.
            long value = (long)args[0];
            if (value <= 0)
            {
                value = -1;
            }
            UpdateEventToExistingController(WebViewSubscribeEventType.GamePadBatteryPercent, value);
        }

        void onGetGamepadConnection(params object[] args)
        {
            bool connection = (bool) args[0];
            // A disconnect sends the same -1 as a zero battery reading; a reconnect sends nothing
            // until the next battery value arrives.
            if (!connection)
            {
                UpdateEventToExistingController(WebViewSubscribeEventType.GamePadBatteryPercent, -1L);
            }
        }

        void onGetOnlineModules(params object[] args)
        {
            // The cast needs args[0] to be a List<BRIRERELRobotDeviceType>; the list is then
            // forwarded as the single event argument.
            List<BRIRERELRobotDeviceType> onlineModules = (List<BRIRERELRobotDeviceType>) args[0];
            UpdateEventToExistingController(WebViewSubscribeEventType.OnlineModules, onlineModules);
        }

        void onGetSignalQuality(params object[] args)
        {
            UpdateEventToExistingController(WebViewSubscribeEventType.RobotSignalQuality, args);
        }

        void onGetSystemConnection(params object[] args)
        {
            UpdateEventToExistingController(WebViewSubscribeEventType.RobotConnection, args);
            // Logs only args[0], so the event must carry at least one argument.
            Debug.Log("lab : update system connection status : " + args[0]);
        }

        void OnDidUploadedScratch(params object[] args)
        {
            UpdateEventToExistingController(WebViewSubscribeEventType.ScratchDidUpload, args);
        }

        void OnDidUploadWifiMode(params object[] args)
        {
            UpdateEventToExistingController(WebViewSubscribeEventType.RobotConnectionType, args);
        }

        void OnUpdateScratchErrorInfo(params object[] args)
        {
            UpdateEventToExistingController(WebViewSubscribeEventType.ScratchErrorInfo, args);
        }

        void OnUpdateScratchOutputInfo(params object[] args)
        {
            UpdateEventToExistingController(WebViewSubscribeEventType.OuputInfo, args);
        }

        void OnReceiveDsp(params object[] args)
        {
            // Receives the GetDspPath events that OnOpenFiles sends, so every imported project
            // reaches the visible pages.
            UpdateEventToExistingController(WebViewSubscribeEventType.OnReceiveDsp, args);
        }

        void OnEnterProgramList(params object[] args)
        {
            UpdateEventToExistingController(WebViewSubscribeEventType.OnEnterProgramList, args);
        }

        void OnOpenFiles(List<string> files)
        {
            var successNum = 0;
            var failNum = 0;
            // Each path is counted as either a success or a failure, so successNum + failNum
            // equals files.Count.
            for (int i = 0; i < files.Count; i++)
            {
                string path = files[i];
                Debug.Log($"dsp:did receive dsp {i}, path{path}");
                // Any path containing ".dsp" anywhere passes this check, not just one ending in
                // it; null or empty paths count as failures.
                if (string.IsNullOrEmpty(path) || !path.Contains(".dsp"))
                {
                    failNum++;
                    continue;
                }
                // A null project from the lab manager means that file could not be imported.
                BRIRERELScratchProject project = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.OnReceivedDspFile(path);
                if (project != null)
                {
                    COMMON.EventMachine.SendEvent(DspReceiverEvent.GetDspPath, project);
                    successNum++;
                }
                else
                {
                    failNum++;
                }
            }

            // Picks one toast for the whole batch. For 3 files with 2 failures and 1 success, the
            // second branch shows the partial-failure text. With all 3 failing, the first branch
            // shows the full-failure text. An empty list has both counts at 0, so it falls through
            // to the success toast.
            if (failNum > 0 && successNum == 0)
            {
                Toast.MakeDirectMessage(Languages.GetTextByKey("lab_import_dsp_fail1 _toast"),ToastSheme.Error);
                return;
            }
            if (failNum > 0 && successNum > 0)
            {
                Toast.MakeDirectMessage(Languages.GetTextByKey("lab_import_dsp_fail2 _toast"),ToastSheme.Error);
                return;
            }

            Toast.MakeDirectMessage(Languages.GetTextByKey("lab_import_dsp_sucess_toast"),ToastSheme.Sucess);
        }

        //Enable
        public void SetVisibility(bool visibility)
        {
            // Silently does nothing when no page has been loaded yet.
            if(currentWebController != null)
            {
                currentWebController.SetVisibility(visibility);
            }
        }

        //GetEnble
        public bool GetVisbility()
        {
            if(currentWebController == null)
            {
                return false;
            }
            return currentWebController.GetVisibility();
        }

        //Margins
        public void SetMargins(int left, int top, int right, int bottom)
        {
            // Needs a loaded page, because there is no null check here; the same holds for the two
            // animation methods below.
            currentWebController.SetMargins(left, top, right, bottom);
        }

        public void SetWebviewAnimating(bool isAnimating, int AnimID)
        {
            // Update reads IsWebviewAnimating every frame, so setting it to true starts per-frame
            // margin updates until it is set back to false.
            currentWebController.IsWebviewAnimating = isAnimating;
            currentWebController.AnimID = AnimID;
        }

        public void UpdateWebviewAnimatingMargins()
        {
            currentWebController.updateAnimatingMargins();
        }

        /// <summary>
        /// 切换webview内容
        /// </summary>
        /// <param name="type">webview类型</param>
        /// <param name="left">left嵌入webview位置</param>
        /// <param name="top">top嵌入webview位置</param>
        /// <param name="right">right嵌入webview位置</param>
        /// <param name="bottom">bottom嵌入webview位置</param>
        /// <param name="webviewParent">webview嵌入webview父节点</param>
        public void LoadWebPageWithType(WebPageType type, int left, int top, int right, int bottom, RectTransform webviewParent)
        {
            // Each controller is created and initialized with the given parent only on first use;
            // later calls reuse it, and SetWebviewParent below rebinds it to the parent passed
            // this time.
            switch (type)
            {
                case WebPageType.CoursePage:
                if(courseModuleController == null)
                {
                    courseModuleController = new CourseModuleWebViewController();
                    courseModuleController.Initialize(webviewParent);
                }
                    currentWebController = courseModuleController;
                    break;
                case WebPageType.CodePage:
                if(codeModuleController == null)
                {
                    codeModuleController = new CodeModuleWebViewController();
                    codeModuleController.Initialize(webviewParent);
                }
                    currentWebController = codeModuleController;
                    break;
                case WebPageType.FeedbackPage:
                    if (feedbackModuleController == null)
                    {
                        feedbackModuleController = new FeedbackModuleWebViewController();
                        feedbackModuleController.Initialize(webviewParent);
                    }
                    currentWebController = feedbackModuleController;
                    break;    
            }
            // Runs for whichever controller is current, so loading a page always makes it visible
            // with the new margins, even if it was hidden before.
            currentWebController.SetVisibility(true);
            currentWebController.SetMargins(left,top,right,bottom);
            currentWebController.SetWebviewParent(webviewParent);
        }

        /// <summary>
        /// Runs the code with type.
        /// </summary>
        /// <returns><c>true</c>, if code with type was sent , <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        /// <param name="sign">Sign.</param>
        public bool RunCodeWithControlType(string key, string sign, Action<bool> callback = null)
        {
            // The true flag starts the script and StopCode passes false with the same key and
            // sign. The method returns true as soon as the request is handed off; the actual
            // result arrives through the callback.
            realControl.SendRunScript(key, sign, true, callback:callback);
            return true;
        }

        /// <summary>
        /// Stops the code.
        /// </summary>
        /// <returns><c>true</c>, if code was stoped , <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        /// <param name="sign">Sign.</param>
        /// <param name="callback">Callback.</param>
        public bool StopCode(string key, string sign, Action<bool> callback)
        {
            realControl.SendRunScript(key, sign, false, callback: callback);
            return true;
        }

        public void Init()
        {
            // Clears the lab manager's editing project before the pages are set up.
            BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = null;
            // Pre-creates the code page and then hides it. SetVisibility targets the current
            // controller, so each hide must come right after its own load. After Init the course
            // page is current and both pages are hidden.
            LoadWebPageWithType(WebPageType.CodePage, 0, 0, 0, 0, GameObject.Find("ViewLAB").GetComponent<RectTransform>());
            this.SetVisibility(false);
            LoadWebPageWithType(WebPageType.CoursePage, 0, 0, 0, 0, GameObject.Find("ViewLAB").GetComponent<RectTransform>());
            this.SetVisibility(false);
        }
    }

    /// <summary>
    /// JSON-serializable output record with type, level and content fields; the constructor gives
    /// zeros and an empty string as defaults.
    /// </summary>
    class ScratchOuputInfoParam
    {
        [JsonProperty]
        public int type;
        [JsonProperty]
        public int level;
        [JsonProperty]
        public string content;
        public ScratchOuputInfoParam()
        {
            type = 0;
            level = 0;
            content = "";
        }
    }

    /// <summary>
    /// JSON-serializable toast payload with a numeric type and a text content, defaulting to 0 and
    /// an empty string.
    /// </summary>
    class ToastInfoParam 
    {
        [JsonProperty]
        public int type;
        [JsonProperty]
        public string content;

        public ToastInfoParam()
        {
            type = 0;
            content = "";
        }
    }

    /// <summary>
    /// Wraps a token string so that it serializes as the single field pz.
    /// </summary>
    class TokenParam 
    {
        [JsonProperty]
        public string pz;

        public TokenParam(string token) 
        {
            pz = token;
        }
    }
}
