/*
 * Bridges a web page shown in a web view with the native app and the robot. Raw strings from the
 * page enter through OnReceivedMessage, are parsed into VirtualWebMessage, and only the "control"
 * scheme goes on; RelayMessage dispatches them by path to virtual handlers, and the abstraction
 * layer then sees the same message. Replies are JavaScript calls on the page's jsbridge object,
 * named by the message's cb_id and run through m_webView.EvaluateJS. The page opts into pushed
 * values through "book"/"close" messages that store a JavaScript function name per event type in
 * m_subscribedMap, and UpdateSubscribedEvent pushes values only for stored types. Initialize
 * creates the coroutine tool used by the output flush loop and by log uploads, and Uninitialize
 * removes what Initialize registered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using Newtonsoft.Json;
using Virtual;
using Base.CONTROL;
using System.IO;
using System;
using Base.TOOL;
using Module.Account;
using CoroutineTool = BRIREREL.Foundations.CoroutineTool;


namespace Module.LAB.Virtual
{
    /// <summary>
    /// A plain class, not a component, so it is built with new. Its constructor already needs the
    /// scene object "UIViewRoot", and replying handlers call m_webView without a null check, so the
    /// web view must be set before messages or pushes arrive.
    /// </summary>
    public class BaseWebViewController
    {
        /// <summary>
        /// 事件处理回调映射
        /// Key: event被监听类型
        /// Value: web端定义的处理该类型event的方法
        /// </summary>
        protected Dictionary<WebViewSubscribeEventType, string> m_subscribedMap;

        /// <summary>
        /// webview实现接口
        /// </summary>
        protected COMMON.BRIRERELWebViewObject m_webView;

        /// <summary>
        /// web与虚拟形象通信的内部抽象层
        /// </summary>
        protected VisualControlAbstraction m_virtualAbstraction;

        /// <summary>
        /// 连接状态（通信方式）
        /// </summary>
        private WebViewConnectionType m_currentConnectType;

        /// <summary>
        /// 机器控制者
        /// </summary>
        protected Base.CONTROL.IControl mController;

        /// <summary>
        /// Gates updateAnimatingMargins: while false that method returns without touching the
        /// margins. Only outside code changes it, through IsWebviewAnimating.
        /// </summary>
        private bool m_IsWebviewAnimating = false;

        public bool IsWebviewAnimating{
			set{
                m_IsWebviewAnimating = value;
			}
			get{
				return m_IsWebviewAnimating;
			}
		}


        /// <summary>
        /// Every assignment calls OnConnectionTypeChanged, even when the value is unchanged.
        /// OnGetSystemConnection and OnGetConnectionMode are the callers here, so a subclass
        /// override runs on every connection report.
        /// </summary>
        protected WebViewConnectionType CurrentConnectType
        {
            get
            {
                return m_currentConnectType;
            }
            set
            {
                m_currentConnectType = value;
                OnConnectionTypeChanged(value);
            }
        }

		/// <summary>
		/// Picks a layout mode and a default right margin by comparing the screen's aspect ratio
		/// with 16:9. For a 2400x1080 screen, 2.22 &gt; 1.78, so the height branch runs; with a UI
		/// root of 1600x900, 0.7 * 900 gives 630. On a 4:3 screen the width branch runs, and
		/// 630/1600 * 1600 also gives 630. Both formulas give the same margin at a 1600x900
		/// reference size.
		/// </summary>
		public BaseWebViewController()
		{	
            // GameObject.Find returns null when no active object has this name, and GetComponent
            // then throws. The controller therefore cannot be created before the UI root exists.
            ScreenSizeDelta = GameObject.Find("UIViewRoot").GetComponent<RectTransform>().sizeDelta; 
            float uiAspectRatio = 16f/9f;
            // Both sides are cast to float. Integer division would truncate the ratio, for example
            // 2400/1080 to 2.
            if(((float)Screen.width /(float)Screen.height) > uiAspectRatio){
                matchWidthOrHeight = false;
                defaultRightMargin = (int)((7f/10f)*ScreenSizeDelta.y);
            }else{
                matchWidthOrHeight = true;
                defaultRightMargin = (int)((630f/1600f)*ScreenSizeDelta.x);
            }
			// The map and the abstraction layer are created here, not in Initialize. Book/close
			// handling and OnReceivedMessage need them even if Initialize is delayed.
			m_subscribedMap = new Dictionary<WebViewSubscribeEventType, string>();
			m_virtualAbstraction = new VisualControlAbstraction();
            // The simulator flag picks the virtual or the native connection mode. The controller
            // is used later for the online module list in OnBookOnlineModules.
            mController = Base.CONTROL.ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.CONNECT_GLOBAL_VIRTUAL : ConnectMode.CONNECT_GLOBAL_NATIVE);
        }

		/// <summary>
		/// 初始化webview
		/// </summary>
        public virtual void Initialize(RectTransform pParent)
        {
			// The subclass hook runs first, before the flush coroutine starts and before the
			// global event registrations.
			RegisterEvent();

            // The tool is named after the runtime type's full name, so each subclass gets its own
            // host for coroutines.
            string name = GetType().FullName;
            mCoroutineTool = CoroutineTool.CreateCoroutineTool(name);
            // Starts the endless output-flush loop and keeps its handle. Uninitialize needs the
            // handle to stop the loop before it deletes the tool.
            mTimerUpdateCoroutine = mCoroutineTool.StartCoroutine(UpdateScratchOutputInfo());

            // Each += and Register here has a matching -= and Unregister in Uninitialize. Calling
            // Initialize twice without Uninitialize would register every handler twice.
            BRIREREL.BRIRERELControllerManager.Instance().GetNativeController().OnRequestReadStoragePermissionCallback += OnRequestReadStoragePermissionCallback;
            COMMON.EventMachine.Register(LABEventID.Event_InBackground, OnInBackground);
            COMMON.EventMachine.Register(LABEventID.TestURL, OnTestURL);

        }

        public virtual void Uninitialize()
        {
            // The loop is stopped before its host tool is deleted. After this,
            // OnUploadFeedbackLogFile cannot start uploads until Initialize runs again.
            mCoroutineTool.StopCoroutine(mTimerUpdateCoroutine);
            CoroutineTool.DeleteCoroutineTool(mCoroutineTool);

			BRIREREL.BRIRERELControllerManager.Instance().GetNativeController().OnRequestReadStoragePermissionCallback -= OnRequestReadStoragePermissionCallback;
            COMMON.EventMachine.Unregister(LABEventID.Event_InBackground, OnInBackground);
            COMMON.EventMachine.Unregister(LABEventID.TestURL, OnTestURL);
        }

        /// <summary>
        /// 添加监听
        /// </summary>
        protected void SubscribeEvent(WebViewSubscribeEventType eventType, string functionName = "")
        {
            // The first subscription for a type wins. A second book message with a different
            // function name is ignored until a close message removes the entry.
            if (m_subscribedMap.ContainsKey(eventType))
            {
                return;
            }

            m_subscribedMap.Add(eventType, functionName);
        }

        /// <summary>
        /// 取消监听
        /// </summary>
        protected void UnsubscribeEvent(WebViewSubscribeEventType evenType)
        {
            // Unsubscribing a type that was never booked returns silently.
            if (!m_subscribedMap.ContainsKey(evenType))
            {
                return;
            }

            m_subscribedMap.Remove(evenType);
        }

        /// <summary>
        /// 更新事件
        /// </summary>
        public bool UpdateSubscribedEvent(WebViewSubscribeEventType eventType, params object[] args)
        {
            // Returns false when the page has not booked this type. Otherwise it returns what
            // OnReceiveSubscribedEvent returns, which is true for every stored type, even types
            // whose push does nothing.
            if (!m_subscribedMap.ContainsKey(eventType))
            {
                return false;
            }

            return OnReceiveSubscribedEvent(eventType, args);
        }

        /// <summary>
        /// Sends an ack with no payload. It reaches the page only when the message carries a cb_id,
        /// because AckMessage checks for it.
        /// </summary>
        protected void ackMessageIfNeeded(VirtualWebMessage message)
        {
            // let base instance ack
            VirtualWebAckMessage ackMessage = new VirtualWebAckMessage();
            AckMessage(message, ackMessage);
        }

        public void AckMessage(VirtualWebMessage message,VirtualWebAckMessage ackMessage)
        {
            // Without a cb_id nothing is sent, so callers can ack every message unconditionally.
            // With cb_id "cb7" the page runs jsbridge.cb7({...}); with the ack JSON as an object
            // literal. This differs from most handlers below, which wrap the JSON in
            // JSON.parse('...').
            if (message.Args.ContainsKey("cb_id"))
            {
                string cbID = message.Args["cb_id"];
                if (cbID != null)
                {
                    string json = JsonConvert.SerializeObject(ackMessage);
                    string code = "jsbridge." + cbID + "(" + json + ");";
                    m_webView.EvaluateJS(code);
                }
            }
        }

        #region virtual callback

        /// <summary>
        /// 事件监听注册，子类根据需要进行相应修改
        /// </summary>
        protected virtual void RegisterEvent()
        {
        }

        /// <summary>
        /// 设置webview显示当前界面
        /// </summary>
        public void SetVisibility(bool visibility)
		{
			// Both visibility methods tolerate a missing web view. The getter reports false in
			// that case.
			if(m_webView != null)
            {
				m_webView.SetVisibility(visibility);
			}
		}

        public bool GetVisibility(){
            if(m_webView == null) return false;
            return m_webView.GetVisibility();
        }


        /// <summary>
		/// 设置webview宽高
		/// </summary>
		/// <param name="left">左边偏移值</param>
		/// <param name="top">顶部偏移值</param>
		/// <param name="right">右边偏移值</param>
		/// <param name="bottom">底部偏移值</param>
		public void SetMargins(int left, int top, int right, int bottom)
        {
			// The four values go to the web view unchanged; updateAnimatingMargins computes them
			// from the parent's layout.
			if(m_webView != null)
            {
				m_webView.SetMargins(left, top, right, bottom);
			}
		}
        /// <summary>
        /// The parent is recorded only when a web view exists. updateAnimatingMargins reads
        /// webviewParentTran, so this call must succeed before animation starts, or that method
        /// dereferences null.
        /// </summary>
        public void SetWebviewParent(RectTransform webviewParent){
            if(m_webView != null){
                m_webView.SetParent(webviewParent);
                webviewParentTran = webviewParent;
			}
        }


        /// <summary>
        /// Picks the margin formula in updateAnimatingMargins: 1 and 2 for sliding out, 3 and 4 for
        /// sliding in. Any other value is only logged.
        /// </summary>
        public int AnimID;
        RectTransform webviewParentTran;
        /// <summary>
        /// Size of the UI root's RectTransform, read once in the constructor. All margin formulas
        /// measure against it.
        /// </summary>
        Vector2 ScreenSizeDelta;
        bool matchWidthOrHeight;    //true:match height, false:match width
        /// <summary>
        /// Right margin of the web view at rest, set in the constructor and public so outside code
        /// can change it. Cases 2, 3 and 4 use it as a cap or a floor.
        /// </summary>
        public int defaultRightMargin;


        /// <summary>
        /// While an animation runs, turns the parent's anchored x position and width into web view
        /// margins, so the native web view follows the animated parent. Top and bottom are always
        /// 0, so the view fills the height.
        /// </summary>
        public void updateAnimatingMargins(){
            if(IsWebviewAnimating){
                int webviewOutCenterX = (int)webviewParentTran.anchoredPosition.x;
                int webviewOutParentWidth = (int)webviewParentTran.sizeDelta.x;
                switch(AnimID){
                    case 1:
                    {//out-----left,上下填满->width
                            // Sliding out left: the right margin is the part of the screen width
                            // the parent no longer covers. With a width of 1600 and a parent 1000
                            // wide, the right margin is 600. The cap keeps it at most the full
                            // screen width.
                            int rightMargin = (int)ScreenSizeDelta.x-webviewOutParentWidth;
                            rightMargin = (rightMargin <= ScreenSizeDelta.x)?rightMargin:(int)ScreenSizeDelta.x;

                            SetMargins(0, 0, rightMargin, 0);
                        }
                        break;
                    case 2:
                    {//out-----right,上下填满->width
                            // Same as case 1, but capped at the default margin. With a default of
                            // 630, a 1000-wide parent gives 600, and a 900-wide parent gives 700,
                            // which is cut to 630.
                            int rightMargin = (int)ScreenSizeDelta.x-webviewOutParentWidth;
                            rightMargin = (rightMargin <= defaultRightMargin)?rightMargin:defaultRightMargin;

                            SetMargins(0, 0, rightMargin, 0);
                        }
                        break;
                    case 3:
                    {//in-----left ,上下填满->width
                            // The right margin is at least the default: any x at or above 0 gives
                            // the default. With x = -200 and a default of 630, right is 830 and
                            // left is -200, so the width stays 1600 + 200 - 830 = 970, the same as
                            // 1600 - 630 at rest.
                            int rightMargin = defaultRightMargin-webviewOutCenterX;
                            rightMargin = (rightMargin <= defaultRightMargin) ? defaultRightMargin : rightMargin;

                            int leftMargin = (webviewOutCenterX <= 0) ? webviewOutCenterX : 0;
                            SetMargins(leftMargin, 0, rightMargin, 0);
                        }
                        break;
                    case 4:
                    {//in-----right,上下填满->width
                            // Same arithmetic as case 3: the left margin follows a negative x and
                            // the right margin grows by the same amount.
                            int rightMargin = defaultRightMargin-webviewOutCenterX;
                            rightMargin = (rightMargin <= defaultRightMargin)?defaultRightMargin:rightMargin;

                            int leftMargin = (webviewOutCenterX <= 0)?webviewOutCenterX:0;
                            SetMargins(leftMargin, 0, rightMargin, 0);
                        }
                        break;
                    default:
                        Debug.LogWarning("lab----->unkonwn AnimID");
                        break;
                }
            }
        }

        /// <summary>
		/// 收到webview消息
		/// </summary>
		/// <param name="msg">消息内容</param>
		protected virtual void OnReceivedMessage(string msg)
		{
			// Parsing happens before any check. Messages with no scheme, or with any scheme other
			// than "control", are dropped with no reply.
			VirtualWebMessage message = new VirtualWebMessage(msg);
			if(message.Scheme == null)
            {
				return;
			}

			if(message.Scheme != "control")
            {
				return;
			}

			// Each control message goes to the local handlers first and then to the abstraction
			// layer, so both act on the same message.
			RelayMessage(message);
			m_virtualAbstraction.OnReceivedMessage(message);
		}

		/// <summary>
		/// 根据具体的消息类型响应
		/// </summary>
		/// <param name="msg"></param>
		private void RelayMessage(VirtualWebMessage msg)
        {
			UnityEngine.Debug.Log("lab: on receive web message + " + msg.Path);

			// Dispatch is by exact, case-sensitive path. Unknown paths and "loginExpired" are
			// dropped. Some paths map to differently named handlers: "getPassport" to OnGetToken,
			// "downloadDsp" to OnGetDspUrl, and "closeConnectionStatus" closes what
			// "bookConnectStatus" opened.
			switch(msg.Path){
                case "runBlock":
					OnRunBlock(msg);
					break;
                case "stopBlock":
					OnStopBlock(msg);
					break;
				case "goMenu": 
					OnGoMenu(msg);
					break;
				case "saveGuideXml":
					OnSaveGuide(msg);
					break;
				case "loadGuideXml":
					OnLoadGuide(msg);
					break;
                case "playAudio":
                    OnPlayAudio(msg);
                    break;
                case "setMasteryLevelCompleted":
                    OnSetMasteryLevelCompleted(msg);
                    break;
                case "getLang":
                    OnGetLanguage(msg);
                    break;
                case "getEnv":
                    OnGetEnv(msg);
                    break;
                case "getProductType":
                    OnGetProductType(msg);
                    break;
                case "getNotchHeight":
                    OnGetNotchHeight(msg);
                    break;
                case "getCarStatus":
					OnGetCarStatus(msg);
					break;
                case "resetNoviceGuide":
                    OnResetNoviceGuide(msg);
                    break;
                case "resetNoviceProgram":
                    OnResetNoviceProgram(msg);
                    break;
                case "connectCar": 
					OnGoConnect(msg);
					break;
                case "bookBattery": 
					OnBookBattery(msg);
					break;
                case "closeBattery": 
					OnCloseBattery(msg);
					break;
                case "bookOnlineModules": 
					OnBookOnlineModules(msg);
					break;
                case "closeOnlineModules": 
					OnCloseOnlineModules(msg);
					break;
                case "bookGamepad": 
					OnBookGamepad(msg);
					break;
                case "closeGamepad": 
					OnCloseGamepad(msg);
					break;
                case "bookWifiSignal": 
					OnBookWifiSignal(msg);
					break;
                case "closeWifiSignal": 
					OnCloseWifiSignal(msg);
					break;
                case "bookCarStatus": 
					OnBookCarStatus(msg);
					break;
                case "closeCarStatus": 
					OnCloseCarStatus(msg);
					break;
                case "bookConnectStatus": 
					OnBookConnectStatus(msg);
					break;
                case "closeConnectionStatus":
                    OnCloseConnectStatus(msg);
                    break;
                case "toggleWebPageFullScreen":
					OnToggeleWebPageFullScreen(msg);
					break;
				case "logEvent":
					OnLogEvent(msg);
					break;
				case "logEventWithDictionary":
					OnLogEventWithDictionary(msg);
					break;
                case "logEventWithList":
                    OnLogEventWithList(msg);
                    break;
                case "logEventBegin":
					OnLogEventBegin(msg);
					break;
				case "logEventEnd":
					OnLogEventEnd(msg);
					break;
				case "debugLog":
					OnDebugLog(msg);
					break;
				case "runInBackground":
					OnRunInBackground(msg);
					break;
                case "gohome":
                    OnGoHome(msg);
                    break;
                case "getSystemInfo":
                    OnGetSystemInfo(msg);
                    break;
                case "loginExpired":
                    break;
                case "getScratchListData":
                    OnGetScratchListData(msg);
                    break;
                case "getPythonListData":
                    OnGetPythonListData(msg);
                    break;
                case "setProgramType":
                    OnSetProgramType(msg);
                    break;
                case "shareProgram":
                    OnShareProgram(msg);
                    break;
                case "deleteProgram":
                    OnDeleteProgram(msg);
                    break;
                case "getProgramContent":
                    OnGetProgramContent(msg);
                    break;
                case "renameProgram":
                    OnRenameProgram(msg);
                    break;
                case "getRawDspContent":
                    OnGetRawDspContent(msg);
                    break;
                case "getPassport":
                    OnGetToken(msg);
                    break;
                case "downloadDsp":
                    OnGetDspUrl(msg);
                    break;
                case "saveDsp":
                    OnSaveDsp(msg);
                    break;
                case "goGuideMenu":
                    OnGoGuideMenu(msg);
                    break;
                case "saveFinishedGuideXml":
                    OnSaveFinishedGuideXml(msg);
                    break;
                case "getDeviceFirmwareVersion":
                    OnGetDeviceFirmwareVersion(msg);
                    break;
                case "dspIntoLab":
                    OnDspIntoLab(msg);
                    break;
                case "checkFeedbackLog":
                    OnCheckFeedbackLog(msg);
                    break;
                case "uploadFeedbackLogFile":
                    OnUploadFeedbackLogFile(msg);
                    break;
                case "createDsp":
                    OnCreateDsp(msg);
                    break;
                case "deleteCustomAudio":
                    OnDeleteCustomAudio(msg);
                    break;
                case "getDspAudioList":
                    OnGetDspAudioList(msg);
                    break;
                case "getRecordAudioList":
                    OnGetRecordAudioList(msg);
                    break;
                case "importRecordAudio":
                    OnImportRecordAudio(msg);
                    break;
                case "playCustomAudio":
                    OnPlayCustomAudio(msg);
                    break;
                case "playRecordAudio":
                    OnPlayRecordAudio(msg);
                    break;
                case "renameCustomAudio":
                    OnRenameCustomAudio(msg);
                    break;
                case "stopCustomAudio":
                    OnStopCustomAudio(msg);
                    break;
                case "stopRecordAudio":
                    OnStopRecordAudio(msg);
                    break;
                default:
					break;
			}
		}

		/// <summary>
		/// This and the other empty virtual handlers send no ack. Unless a subclass overrides them,
		/// the page gets no callback for these paths.
		/// </summary>
		protected virtual void OnRunBlock(VirtualWebMessage message)
        {
		}

        protected virtual void OnStopBlock(VirtualWebMessage message)
        {
        }

        protected virtual void OnGoMenu(VirtualWebMessage message)
		{
		}

        protected virtual void OnSaveGuide(VirtualWebMessage message)
		{
		}

        protected virtual void OnLoadGuide(VirtualWebMessage message)
		{
		}

        protected virtual void OnGetCarStatus(VirtualWebMessage message)
		{
		}

        /// <summary>
        /// Ids "1" to "5" map to fixed UI sound clips. Any id that parses to 100 or more maps to a
        /// numbered piano clip, so "112" gives Audios/Piano/sfx_piano_112.
        /// </summary>
        protected virtual void OnPlayAudio(VirtualWebMessage message)
        {
            string audioID = "";
            if (message.Args.ContainsKey("id"))
            {
                audioID = message.Args["id"];
            }
            else
            {
                // A message with no id returns without an ack. An empty id skips playback but is
                // still acked.
                return;
            }
            if (!string.IsNullOrEmpty(audioID))
            {
                string audioPath = "";
                switch (audioID)
                {
                    case "1":
                        audioPath = "Audios/sfx_ui_click";
                        break;
                    case "2":
                        audioPath = "Audios/sfx_common_window_popup";
                        break;
                    case "3":
                        audioPath = "Audios/sfx_common_toast";
                        break;
                    case "4":
                        audioPath = "Audios/sfx_block_click";
                        break;
                    case "5":
                        audioPath = "Audios/sfx_block_delete";
                        break;
                    default:
                        break;
                }
                int audioIndex = 100;
                // TryParse always writes its out value, 0 on failure, so the start value 100 never
                // decides the branch. "2" parses to 2 and keeps its popup path, and "abc" parses
                // to 0 and plays nothing.
                int.TryParse(audioID, out audioIndex);
                if (audioIndex >= 100)
                {
                    audioPath = "Audios/Piano/sfx_piano_" + audioIndex;
                }

                if(!string.IsNullOrEmpty(audioPath))
                {
                    // Resources.Load returns null for a missing clip, so an unknown piano number
                    // is skipped silently. Clips play once at the UI root's position at half
                    // volume.
                    AudioClip clip = Resources.Load<AudioClip>(audioPath);
                    if(clip!=null)
                    {
                        AudioSource.PlayClipAtPoint(clip, GameObject.Find("UIViewRoot").transform.position, 0.5f);
                    }
                }
            }
            // The ack is sent whether or not a clip was found or played.
            ackMessageIfNeeded(message);
        }

        /// <summary>
        /// A missing levelNum returns without an ack. A present but non-numeric value parses to 0,
        /// and 0 is still passed to the growth manager.
        /// </summary>
        protected virtual void OnSetMasteryLevelCompleted(VirtualWebMessage message)
        {
            string masteryLevel = "";
            if (message.Args.ContainsKey("levelNum"))
            {
                masteryLevel = message.Args["levelNum"];
            }
            else
            {
                return;
            }
            if (!string.IsNullOrEmpty(masteryLevel))
            {
                int level = 0;
                int.TryParse(masteryLevel, out level);
                BRIRERELUserGrowthManger.defaultManager().UpdateUserMasterRoadCompleteLevel(level);
            }
            ackMessageIfNeeded(message);
        }

        /// <summary>
        /// The serialized ack is placed inside a single-quoted JavaScript string and parsed on the
        /// page. The language goes as the integer value of the current language enum. A message
        /// without cb_id gets no reply.
        /// </summary>
        protected virtual void OnGetLanguage(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("cb_id"))
            {
                string cbID = message.Args["cb_id"];
                if (cbID == null)
                {
                    return;
                }
                VirtualWebAckMessage ackMessage = new VirtualWebAckMessage(new VirtualWebAckGetLanguageMessage((int)COMMON.Languages.CurrentLanguageType));
                string msg = JsonConvert.SerializeObject(ackMessage);
                string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
                m_webView.EvaluateJS(code);
            }
        }

        /// <summary>
        /// The environment value sent is always 0.
        /// </summary>
        protected virtual void OnGetEnv(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("cb_id"))
            {
                string cbID = message.Args["cb_id"];
                if (cbID == null)
                {
                    return;
                }
                VirtualWebAckMessage ackMessage = new VirtualWebAckMessage(new VirtualWebAckGetEnvMessage((int)0));
                string msg = JsonConvert.SerializeObject(ackMessage);
                string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
                m_webView.EvaluateJS(code);
            }
        }

        /// <summary>
        /// The product type goes as the name of its enum value, not as a number.
        /// </summary>
        protected virtual void OnGetProductType(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("cb_id"))
            {
                string cbID = message.Args["cb_id"];
                if (cbID == null)
                {
                    return;
                }

                VirtualWebAckMessage ackMessage = new VirtualWebAckMessage(new VirtualWebAckGetProductType(BRIREREL.ProductIdentifyManager.defaultManager().ProductType.ToString()));

                string msg = JsonConvert.SerializeObject(ackMessage);
                string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
                m_webView.EvaluateJS(code);
            }
        }

        /// <summary>
        /// The height sent is always 0.
        /// </summary>
        protected virtual void OnGetNotchHeight(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("cb_id"))
            {
                string cbID = message.Args["cb_id"];
                if (cbID == null)
                {
                    return;
                }

                int height = 0;

                VirtualWebAckMessage ackMessage = new VirtualWebAckMessage(new VirtualWebAckGetNotchHeightMessage(height));
                string msg = JsonConvert.SerializeObject(ackMessage);
                string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
                m_webView.EvaluateJS(code);
            }
        }

        /// <summary>
        /// Reads the pending reset counter before zeroing it, so the page sees a requested reset
        /// once. A stored 1 is reported on the first call and 0 on later calls. Swapping the two
        /// steps would always report 0.
        /// </summary>
        protected virtual void OnResetNoviceGuide(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("cb_id"))
            {
                string cbID = message.Args["cb_id"];
                if (cbID == null)
                {
                    return;
                }
                VirtualWebAckResetNoviceGuideMessage resetMessage
                = new VirtualWebAckResetNoviceGuideMessage(COMMON.StatisticManager.GetStatisticValue(COMMON.StatisticType.ResetNoviceGuide));

                COMMON.StatisticManager.Set(COMMON.StatisticType.ResetNoviceGuide, 0);
                VirtualWebAckMessage ackMessage = new VirtualWebAckMessage(resetMessage);
                string msg = JsonConvert.SerializeObject(ackMessage);
                string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
                m_webView.EvaluateJS(code);
            }
        }

        /// <summary>
        /// Same read-then-clear sequence as OnResetNoviceGuide, for the program counter. It reuses
        /// the guide reply type as the payload.
        /// </summary>
        protected virtual void OnResetNoviceProgram(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("cb_id"))
            {
                string cbID = message.Args["cb_id"];
                if (cbID == null)
                {
                    return;
                }
                VirtualWebAckResetNoviceGuideMessage resetMessage
                = new VirtualWebAckResetNoviceGuideMessage(COMMON.StatisticManager.GetStatisticValue(COMMON.StatisticType.ResetNoviceProgram));
                
                COMMON.StatisticManager.Set(COMMON.StatisticType.ResetNoviceProgram, 0);
                VirtualWebAckMessage ackMessage = new VirtualWebAckMessage(resetMessage);
                string msg = JsonConvert.SerializeObject(ackMessage);
                string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
                m_webView.EvaluateJS(code);
            }
        }

        /// <summary>
        /// The base class only acks. Any connect behaviour must come from an override.
        /// </summary>
        protected virtual void OnGoConnect(VirtualWebMessage message)
		{
			ackMessageIfNeeded(message);
        }

        protected virtual void OnToggeleWebPageFullScreen(VirtualWebMessage message)
        {
            ackMessageIfNeeded(message);
        }

        /// <summary>
        /// Stores the page's function name, then asks the service for the current robot power. The
        /// callback pushes it through OnGetBatteryPercent, which reads that stored name. The ack
        /// does not depend on the query result, and without "evt" nothing is stored and no ack is
        /// sent.
        /// </summary>
        protected virtual void OnBookBattery(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("evt"))
            {
                string jsFunctionName = message.Args["evt"];
                SubscribeEvent(WebViewSubscribeEventType.RobotBatteryPercent, jsFunctionName);

                BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.RobotPower, (BRIRERELResult result) =>
                {
                    if (result.Succeeded)
                    {
                        // Boxed as int because OnGetBatteryPercent unboxes with (int). A long here
                        // would throw InvalidCastException.
                        OnGetBatteryPercent(new object[] { (int)result.Value.IntValue });
                    }
                });

                ackMessageIfNeeded(message);
            }
        }

        /// <summary>
        /// Close messages get no ack. Later pushes of this type are refused by
        /// UpdateSubscribedEvent.
        /// </summary>
        protected virtual void OnCloseBattery(VirtualWebMessage message)
        {
            UnsubscribeEvent(WebViewSubscribeEventType.RobotBatteryPercent);
        }

        protected virtual void OnBookOnlineModules(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("evt"))
            {
                string jsFunctionName = message.Args["evt"];
                SubscribeEvent(WebViewSubscribeEventType.OnlineModules, jsFunctionName);

                // Unlike the battery query, the module list is read from the controller at once
                // and pushed before the ack.
                OnGetOnlineModules(new object[] { mController.GetWorkingDeviceIDList() });
                ackMessageIfNeeded(message);
            }
        }

        protected virtual void OnCloseOnlineModules(VirtualWebMessage message)
        {
            UnsubscribeEvent(WebViewSubscribeEventType.OnlineModules);
        }

        protected virtual void OnBookGamepad(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("evt"))
            {
                string jsFunctionName = message.Args["evt"];
                SubscribeEvent(WebViewSubscribeEventType.GamePadBatteryPercent, jsFunctionName);

                BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.RemoteControllerPower, (BRIRERELResult result) =>
                {
                    if (result.Succeeded)
                    {
                        // Boxed as long because OnGetGamePadBatteryPercent unboxes with (long).
                        // Unboxing must use the exact stored type.
                        OnGetGamePadBatteryPercent(new object[] { (long)result.Value.LongValue });
                    }
                });
                ackMessageIfNeeded(message);
            }
        }

        protected virtual void OnCloseGamepad(VirtualWebMessage message)
        {
            UnsubscribeEvent(WebViewSubscribeEventType.GamePadBatteryPercent);
        }

        protected virtual void OnBookWifiSignal(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("evt"))
            {
                string jsFunctionName = message.Args["evt"];
                SubscribeEvent(WebViewSubscribeEventType.RobotSignalQuality, jsFunctionName);

                BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.WifiSignalQuality, (BRIRERELResult result) =>
                {
                    if (result.Succeeded)
                    {
                        // The raw signal value is pushed as int. OnGetSignalQuality converts it to
                        // a level before sending.
                        OnGetSignalQuality(new object[] { (int)result.Value.IntValue });
                    }
                });
                ackMessageIfNeeded(message);
            }
        }

        protected virtual void OnCloseWifiSignal(VirtualWebMessage message)
        {
            UnsubscribeEvent(WebViewSubscribeEventType.RobotSignalQuality);
        }

        /// <summary>
        /// Only subscribes; no current state is sent. The page waits for the first
        /// ScratchExecutionState push.
        /// </summary>
        protected virtual void OnBookCarStatus(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("evt"))
            {
                string jsFunctionName = message.Args["evt"];
                SubscribeEvent(WebViewSubscribeEventType.ScratchExecutionState, jsFunctionName);
                ackMessageIfNeeded(message);
            }
        }

        protected virtual void OnCloseCarStatus(VirtualWebMessage message)
        {
            UnsubscribeEvent(WebViewSubscribeEventType.ScratchExecutionState);
        }

        protected virtual void OnBookConnectStatus(VirtualWebMessage message)
        {
            if (message.Args.ContainsKey("evt"))
            {
                string jsFunctionName = message.Args["evt"];
                // One function name is stored under two types, so connection pushes and
                // connection-type pushes reach the same page function. OnGetConnectionMode relies
                // on this, because it writes to the RobotConnection entry.
                SubscribeEvent(WebViewSubscribeEventType.RobotConnection, jsFunctionName);
                SubscribeEvent(WebViewSubscribeEventType.RobotConnectionType, jsFunctionName);


                // 通知外部查询机器是否连接
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_GetRobotIsConnect);

                // The stored mode is reported through OnGetConnectionMode, which also updates
                // CurrentConnectType. Whether the robot is connected arrives separately, as an
                // answer to the event sent above.
                BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.WifiConnectMode, (BRIRERELResult result) =>
                {
                    if (result.Succeeded)
                    {
                        OnGetConnectionMode(new object[] { (int)result.Value.IntValue });
                    }
                });
                ackMessageIfNeeded(message);
            }
        }

        /// <summary>
        /// Both entries from OnBookConnectStatus are removed together so neither keeps pushing.
        /// </summary>
        protected virtual void OnCloseConnectStatus(VirtualWebMessage message)
        {
            UnsubscribeEvent(WebViewSubscribeEventType.RobotConnection);
            UnsubscribeEvent(WebViewSubscribeEventType.RobotConnectionType);
        }

		/// <summary>
		/// eventId is required; without it nothing is logged. When the label is missing or empty,
		/// the event goes with an empty attribute dictionary; otherwise with {"label": label}. For
		/// example, eventId "open", label "menu" sends "open" with label=menu.
		/// </summary>
		protected virtual void OnLogEvent(VirtualWebMessage message){
            string eventId = "";
			string label = "";
            if (message.Args.ContainsKey("eventId")){
                eventId = message.Args["eventId"];
            }else{
                return;
            }
            if(message.Args.ContainsKey("label")){
                label = message.Args["label"];
            }
			if(label == ""){
				COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, eventId, new Dictionary<string, string>());
				return;
			}
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            attributes.Add("label", label);
            COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, eventId, attributes);
        }

		/// <summary>
		/// Needs at least two args, "eventId" and "dictionary". The dictionary is a JSON object of
		/// string values forwarded as event attributes. The deserialize call is outside any try
		/// block, so invalid JSON throws out of this handler.
		/// </summary>
		protected virtual void OnLogEventWithDictionary(VirtualWebMessage message){
			UnityEngine.Debug.Log("lab : log event with dictionary "+ message.RawMessage);
            if (message.Args.Count < 2)
            {
                // 非法参数
                return;
            }
            string eventID = "";
            string attribute = "";
            if (message.Args.ContainsKey("eventId") && !message.Args.ContainsValue("dictionary"))
            {
                eventID = message.Args["eventId"];
                attribute = message.Args["dictionary"];
                if (string.IsNullOrEmpty(eventID) || string.IsNullOrEmpty(attribute))
                {
                    UnityEngine.Debug.Log("lab : log dictionary fail : eventid" + eventID + " attribute :" + attribute);
                    return;
                }
                Dictionary<string, string> attributes = JsonConvert.DeserializeObject<Dictionary<string, string>>(attribute);
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, eventID, attributes);
                // One specific event whose type attribute is "python_new_line" also adds one to
                // the user's count of written code lines. Every other event is only forwarded.
                if (eventID == "rm_app_lab_function_usage"
                    && attributes.ContainsKey("type") && attributes["type"] == "python_new_line")
                {//新行统计编码
                    BRIRERELUserGrowthManger.defaultManager().UpdateUserWriteCodeLineNumberWithIncrement(1);
                }
            }
        }

        /*
         * 解释搜集广播次数有数组打包的.
         */
        protected virtual void OnLogEventWithList(VirtualWebMessage message)
        {
            UnityEngine.Debug.Log("lab : log event with list " + message.RawMessage);
            if (message.Args.Count < 2)
            {
                // 非法参数
                return;
            }
            string eventID = "";
            string attribute = "";
            if (message.Args.ContainsKey("eventId") && !message.Args.ContainsValue("dictionary"))
            {
                eventID = message.Args["eventId"];
                attribute = message.Args["dictionary"];

                if (string.IsNullOrEmpty(eventID) || string.IsNullOrEmpty(attribute))
                {
                    UnityEngine.Debug.Log("lab : log list fail : eventid" + eventID + " attribute :" + attribute);
                    return;
                }
                try
                {
                    Dictionary<string, object> bulker = JsonConvert.DeserializeObject<Dictionary<string, object>>(attribute);
                    string type = "";
                    // A first pass finds "type" before any event is sent, because the JSON may
                    // list "type" after the other keys. Without "type" the value stays "".
                    foreach (KeyValuePair<String, object> item in bulker)
                    {
                        string key = item.Key;
                        object value = item.Value;
                        if (key == "type")
                        {
                            type = value.ToString();
                        }
                    }
                    foreach (KeyValuePair<String, object> item in bulker)
                    {
                        string key = item.Key;
                        object value = item.Value;
                        if (key != "type")
                        {
                            // value.ToString() gives JSON text for an array and raw text for a
                            // string, so both an array and a string holding a JSON array parse
                            // here. Any other shape throws into the catch below.
                            List<string> items = JsonConvert.DeserializeObject<List<string>>(value.ToString());
                            for (int i = 0; i < items.Count; i++)
                            {
                                Dictionary<string, string> attr = new Dictionary<string, string>();
                                attr.Add("type", type);
                                attr.Add(key, items[i]);
                                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, eventID, attr);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are only logged. Events sent before the failing key or element remain
                    // sent.
                    UnityEngine.Debug.LogError("lab----->OnLogEventWithList: Exception:" + e);
                }
            }
        }

        /// <summary>
        /// The begin event takes only the eventId. It is sent both to the event machine and to the
        /// growth manager, whose end call happens in OnLogEventEnd.
        /// </summary>
        protected virtual void OnLogEventBegin(VirtualWebMessage message){
			string eventId = "";
			string label = "";
            if (message.Args.ContainsKey("eventId"))
            {
                eventId = message.Args["eventId"];
            }
            else
            {
                return;
            }
            if (message.Args.ContainsKey("label")){
                label = message.Args["label"];
            }
			COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventBeginOrEnd, true, eventId);
            BRIRERELUserGrowthManger.defaultManager().AnalyticToolEventBegin(eventId);
        }

		protected virtual void OnLogEventEnd(VirtualWebMessage message){
			string eventId = "";
			string label = "";
            if (message.Args.ContainsKey("eventId"))
            {
                eventId = message.Args["eventId"];
            }else{
                return;
            }
            if (message.Args.ContainsKey("label")){
                label = message.Args["label"];
            }
            // With no label, only the event machine gets the end event and the method returns
            // early. The growth manager end call runs only when a label is present.
            if(label == ""){
				Dictionary<string, string> attributes = new Dictionary<string, string>();
				COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventBeginOrEnd, false, eventId, attributes);
                return;
            }
            Dictionary<string, string> attributes2 = new Dictionary<string, string>();
            attributes2.Add("label", label);
			COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventBeginOrEnd, false, eventId, attributes2);
            BRIRERELUserGrowthManger.defaultManager().AnalyticToolEventEnd(eventId, attributes2);
        }

        /// <summary>
        /// Level "0", "1" and "2" log as info, warning and error. Other numbers are dropped, and a
        /// non-numeric level parses to 0 and logs as info. A missing content arg logs nothing.
        /// </summary>
        protected virtual void OnDebugLog(VirtualWebMessage message)
        {
            string content = "";
            string level = "0";
            if (message.Args.ContainsKey("content"))
            {
                content = message.Args["content"];
                content = "[Web View Log] : " + content;
            }
            else
            {
                return;
            }
            if (message.Args.ContainsKey("level"))
            {
                level = message.Args["level"];
            }
            int logLevel = 0;
            int.TryParse(level,out logLevel);
            switch (logLevel)
            {
                case 0:
                    UnityEngine.Debug.Log(content);
                    break;
                case 1:
                    UnityEngine.Debug.LogWarning(content);
                    break;
                case 2:
                    UnityEngine.Debug.LogError(content);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Type "0" hides the native window and "1" shows it. Any other value, or a missing or
        /// empty type, does nothing, and no ack is sent.
        /// </summary>
        protected virtual void OnRunInBackground(VirtualWebMessage message)
        {
            string type = "";
            if (message.Args.ContainsKey("type"))
            {
                type = message.Args["type"];
            }
            else
            {
                return;
            }
            if (!string.IsNullOrEmpty(type))
            {
                if (type.Equals("0"))
                {
                    BRIRERELControllerManager.Instance().GetNativeController().HideWindow();
                }
                else if (type.Equals("1"))
                {
                    BRIRERELControllerManager.Instance().GetNativeController().ShowWindow();
                }
            }
        }

        protected virtual void OnGoHome(VirtualWebMessage message)
        {

        }

        protected virtual void OnGetSystemInfo(VirtualWebMessage message)
        {

        }

        protected virtual void OnGetScratchListData(VirtualWebMessage message)
        {

        }

        protected virtual void OnGetPythonListData(VirtualWebMessage message)
        {

        }

        protected virtual void OnSetProgramType(VirtualWebMessage message)
        {

        }

        protected virtual void OnShareProgram(VirtualWebMessage message)
        {

        }

        protected virtual void OnDeleteProgram(VirtualWebMessage message)
        {

        }

        protected virtual void OnGetProgramContent(VirtualWebMessage message)
        {

        }

        protected virtual void OnRenameProgram(VirtualWebMessage message)
        {

        }

        protected virtual void OnGetRawDspContent(VirtualWebMessage message)
        {

        }

        /// <summary>
        /// Sends the account manager's current token, serialized in a TokenParam, as an object
        /// literal to the cb_id function. Without cb_id nothing is sent.
        /// </summary>
        protected virtual void OnGetToken(VirtualWebMessage message)
        {
            string cbID = "";
            if (message.Args.ContainsKey("cb_id"))
            {
                cbID = message.Args["cb_id"];
            }
            else
            {
                return;
            }

            TokenParam param = new TokenParam(BRIREREL.Foundations.Singleton<Base.AppService.AccountManager>.Instance.GetCurrentToken());
            m_webView.EvaluateJS("jsbridge." + cbID + "(" + JsonConvert.SerializeObject(param) + ");");
        }

        protected virtual void OnGetDspUrl(VirtualWebMessage message)
        {

        }

        protected virtual void OnSaveDsp(VirtualWebMessage message)
        {

        }

        protected virtual void OnGoGuideMenu(VirtualWebMessage message)
        {

        }

        protected virtual void OnSaveFinishedGuideXml(VirtualWebMessage message)
        {

        }

        protected virtual void OnGetDeviceFirmwareVersion(VirtualWebMessage message)
        {

        }

        /// <summary>
        /// Only logs the result; a denial does not change any state here.
        /// </summary>
        protected virtual void OnRequestReadStoragePermissionCallback(bool allow)
        {
            UnityEngine.Debug.Log("OnRequestReadStoragePermissionCallback:" + allow.ToString());
            if(!allow)
            {
                UnityEngine.Debug.Log("未打开读存储权限");
            }
        }

        /// <summary>
        /// Asks the native side for a file picker with the "dsp" argument. No ack is sent from
        /// here.
        /// </summary>
        protected virtual void OnDspIntoLab(VirtualWebMessage message)
        {
            BRIRERELControllerManager.Instance().GetNativeController().ShowOpenFileDialog("dsp");
        }

        /// <summary>
        /// Replies with the boolean setting at path System/PrintLog. Without cb_id nothing is sent.
        /// </summary>
        protected virtual void OnCheckFeedbackLog(VirtualWebMessage message)
        {
            string cbID = "";
            if (message.Args.ContainsKey("cb_id"))
            {
                cbID = message.Args["cb_id"];
            }
            else
            {
                return;
            }
            VirtualWebAckMessage ackMessage = new VirtualWebAckMessage(new VirtualWebCheckFeedbackLogMessage(COMMON.SettingManager.GetValue<bool>(new string[] { "System", "PrintLog" })));
            string msg = JsonConvert.SerializeObject(ackMessage);
            string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
            m_webView.EvaluateJS(code);
        }

        /// <summary>
        /// Both cb_id and order_id are required, and a missing one aborts silently. The upload runs
        /// on mCoroutineTool, which exists only between Initialize and Uninitialize.
        /// </summary>
        protected virtual void OnUploadFeedbackLogFile(VirtualWebMessage message)
        {
            string cbID = "", orderId = "";
            if (message.Args.ContainsKey("cb_id"))
            {
                cbID = message.Args["cb_id"];
                UnityEngine.Debug.Log("upload cb_id: " + cbID);
            }
            else
            {
                return;
            }
            if(message.Args.ContainsKey("order_id"))
            {
                orderId = message.Args["order_id"];
                UnityEngine.Debug.Log("upload order_id: " + orderId);
            }
            else
            {
                return;
            }
            mCoroutineTool.StartCoroutine(UploadFeedbackLogFileToServer(cbID,orderId));
        }

        /// <summary>
        /// Posts a multipart form with the account token, the order id and the current log file to
        /// the feedback endpoint. It then passes the server's reply, or a failure object, to the
        /// page's callback.
        /// </summary>
        IEnumerator UploadFeedbackLogFileToServer(string callbackId,string orderId)
        {
            UnityEngine.Networking.UnityWebRequest www;

            WWWForm postForm = new WWWForm();
            postForm.AddField("dataSource", "YOUR_DATA_SOURCE_ID");
            string token = BRIREREL.Foundations.Singleton<Base.AppService.AccountManager>.Instance.GetCurrentToken();
            // The token and order id are joined into a JSON string by hand, without escaping.
            postForm.AddField("paramsData","{\"token\":\""+ token +"\",\"orderId\":\""+orderId+"\"}");
            byte[] logBytes = global::System.Text.Encoding.ASCII.GetBytes("Cannot find a log file.");
            // When no log file exists, a short ASCII notice is uploaded in its place. Logging is
            // paused before the read so the file is not written while it is read.
            if (File.Exists(U3DSingleton<UnityOutLog>.Instance.getOutPath()))
            {
                U3DSingleton<UnityOutLog>.Instance.PauseLog();
                logBytes = File.ReadAllBytes(U3DSingleton<UnityOutLog>.Instance.getOutPath());
            }
            // The attachment name is the local time with underscores in place of colons, e.g.
            // "2024-01-31 14_05_09 Log.txt".
            string filename = DateTime.Now.ToString("yyyy-MM-dd HH_mm_ss")+ " Log.txt";
            postForm.AddBinaryData("orderFiles", logBytes, filename);

            www = UnityEngine.Networking.UnityWebRequest.Post("https://feedback.example/feedback/upload/order", postForm);

            // Yielding the request suspends the coroutine until the request finishes.
            yield return www.SendWebRequest();

            string uploadResult = "waiting for upload result";
            if (www.downloadedBytes > 0)
            {
                uploadResult = www.downloadHandler.text;
            }
            // On a network or HTTP error the reply is replaced by {"success":false}. Otherwise it
            // is the response text, or the waiting text when no bytes came back.
            if (www.isNetworkError || www.isHttpError)
            {
                UnityEngine.Debug.Log("LogFile upload error: " + www.error);
                uploadResult = "{\"success\":false}";
            }
            else
            {
                UnityEngine.Debug.Log("LogFile upload complete: " + uploadResult);
            }
            string code = "jsbridge." + callbackId + "(JSON.parse('" + uploadResult + "'));";
            m_webView.EvaluateJS(code);
            // Logging resumes after the callback runs, including when no file was found and
            // logging was never paused.
            U3DSingleton<UnityOutLog>.Instance.ResumeLog();
        }

        protected virtual void OnCreateDsp(VirtualWebMessage message)
        {

        }

        /// <summary>
        /// Argument errors are reported through AckMessage, which needs cb_id. A message lacking
        /// cb_id is therefore dropped with no reply. With no project being edited, it only logs and
        /// the page gets no callback.
        /// </summary>
        protected virtual void OnDeleteCustomAudio(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("guid") || !message.Args.ContainsKey("audio_id") || !message.Args.ContainsKey("cb_id"))
            {
                VirtualWebAckMessage ackMsg = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ackMsg);
                return;
            }
            string cbID = message.Args["cb_id"];
            string guid = message.Args["guid"];
            string audioId = message.Args["audio_id"];
            BRIRERELScratchProject editingProject = COMMON.BRIRERELLabManager.Instance.CurrentEditingProject;
            if (editingProject == null)
            {
                UnityEngine.Debug.Log("guid is not equals with current edit dsp");
                return;
            }
            // The audio id is deleted from the project currently being edited.
            editingProject.DeleteAudioByID(audioId);
            string msg = JsonConvert.SerializeObject(new VirtualWebAckMessage());
            string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
            m_webView.EvaluateJS(code);
        }

        protected virtual void OnGetDspAudioList(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("guid") || !message.Args.ContainsKey("cb_id"))
            {
                VirtualWebAckMessage ackMsg = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ackMsg);
                return;
            }
            string cbID = message.Args["cb_id"];
            string guid = message.Args["guid"];
            BRIRERELScratchProject editingProject = COMMON.BRIRERELLabManager.Instance.CurrentEditingProject;
            if (editingProject == null)
            {
                UnityEngine.Debug.Log("guid is not equals with current edit dsp");
                return;
            }
            // Copies name, id and length of each custom audio into reply nodes. An empty project
            // gives an empty list.
            List<BRIRERELScratchProject.CustomAudioAttribute> datas = editingProject.GetAudioDataList();

            List<VirtualWebAudioNodeMessage> audioInfoList = new List<VirtualWebAudioNodeMessage>();
            for (int i = 0; i < datas.Count; i++)
            {
                VirtualWebAudioNodeMessage vwrm = new VirtualWebAudioNodeMessage(datas[i].AudioNmae, datas[i].AudioID, datas[i].AudioLength);
                audioInfoList.Add(vwrm);
            }
            // 更改数据结构 录音 自定义音频 列表的数据结构
            string msg = JsonConvert.SerializeObject(new VirtualWebAckMessage(new VirtualWebAudioNodeListDataMessage(audioInfoList)));
            // Only this reply escapes backslashes and single quotes before embedding the JSON in a
            // single-quoted JavaScript string. A name such as it's becomes it\'s, so the string
            // literal does not end early.
            string code = "jsbridge." + cbID + "(JSON.parse('" + msg.Replace("\\", "\\\\").Replace("'", "\\'") + "'));";
            m_webView.EvaluateJS(code);
        }

        // 与web端约定事件返回值为时长 单位为秒
        protected virtual void OnGetRecordAudioList(VirtualWebMessage message)
        {
            string cbID = "";
            if (message.Args.ContainsKey("cb_id"))
            {
                cbID = message.Args["cb_id"];
            }
            else
            {
                return;
            }
            List<VirtualWebRecordAudioNodeMessage> vwramList = new List<VirtualWebRecordAudioNodeMessage>();
            // CreateDirectory does nothing when the folder exists. The scan below therefore always
            // has a directory to read, and a fresh install gives an empty list.
            Directory.CreateDirectory(COMMON.Common.DataPath + "RecordAudio/");
            DirectoryInfo di = new DirectoryInfo(COMMON.Common.DataPath + "RecordAudio/");
            foreach (FileInfo file in di.GetFiles("*.opus"))
            {
                if (File.Exists(file.FullName))
                {
                    // The name sent is the file name without ".opus", and the length is the number
                    // after its first underscore. For example, "clip_45.opus" gives name "clip_45"
                    // and length 45, and names without such a number report 1.
                    string fileName = file.Name.Replace(".opus", "");
                    int length = GetTimeFromFileName(fileName);
                    VirtualWebRecordAudioNodeMessage vwrm = new VirtualWebRecordAudioNodeMessage(fileName, length.ToString());
                    vwramList.Add(vwrm);
                }
            }
            string msg = JsonConvert.SerializeObject(new VirtualWebAckMessage(new VirtualWebRecordAudioListDataMessage(vwramList)));
            string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
            m_webView.EvaluateJS(code);
        }

        /// <summary>
        /// Imports recorded .opus files into the project being edited, as base64 custom audio
        /// nodes. It acks with an empty success reply once the list is processed.
        /// </summary>
        protected virtual void OnImportRecordAudio(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("cb_id"))
            {
                VirtualWebAckMessage ackMsg = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ackMsg);
                return;
            }
            string cbID = message.Args["cb_id"];
            string list = message.Args["list"];
            // 增加对于[]的处理
            if (!string.IsNullOrEmpty(list) && list.Length > 2)
            {
                if (list[0].Equals('['))
                {
                    if (list[list.Length - 1].Equals(']'))
                    {
                        list = list.Substring(1, list.Length - 2);
                    }
                }
            }
            BRIRERELScratchProject editingProject = COMMON.BRIRERELLabManager.Instance.CurrentEditingProject;
            if (editingProject == null)
            {
                UnityEngine.Debug.Log("guid is not equals with current edit dsp");
                return;
            }
            try
            {
                // Each value in the object is a record name. Names that GetRecordAudioPath
                // rejects, or whose file does not exist, are skipped.
                Dictionary<string, string> audios = JsonConvert.DeserializeObject<Dictionary<string, string>>(list);
                foreach (KeyValuePair<string, string> kv in audios)
                {
                    string path = GetRecordAudioPath(kv.Value);
                    if (path != null && File.Exists(path))
                    {
                        FileStream fs = new FileStream(path, FileMode.Open);
                        byte[] audioData = new byte[fs.Length];
                        fs.Read(audioData, 0, (int)fs.Length);
                        fs.Close();
                        string tempPath = kv.Value;
                        int bias = 0;
                        // Finds a free node name by appending a counter. If "rec" and "rec(1)"
                        // exist, the new node is "rec(2)". The length still comes from the
                        // original name.
                        while(AudioNameInProjectsExist(tempPath, editingProject))
                        {
                            bias++;
                            tempPath = String.Format("{0}({1})", kv.Value, bias);
                        }
                        editingProject.AddAudioNode(tempPath, "opus", GetTimeFromFileName(kv.Value).ToString(), global::System.Convert.ToBase64String(audioData));
                    }
                }
			}
			catch (Exception e)
			{
                // A parse or read error stops the loop; nodes added before it stay in the project,
                // and the success ack below is still sent.
                UnityEngine.Debug.LogError(e);
			}

            string msg = JsonConvert.SerializeObject(new VirtualWebAckMessage());
            string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
            m_webView.EvaluateJS(code);
        }

        private bool AudioNameInProjectsExist(string name, BRIRERELScratchProject project)
        {
            if(project.GetAudioNode(name)!=null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the audio's base64 data and type in the project being edited, decodes it, and
        /// asks the player to play it. Progress integers are forwarded to the page's "evt"
        /// function. The ack is sent whether or not data was found.
        /// </summary>
        protected virtual void OnPlayCustomAudio(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("guid") || !message.Args.ContainsKey("cb_id") || !message.Args.ContainsKey("audio_id") || !message.Args.ContainsKey("evt"))
            {
                VirtualWebAckMessage ackMsg = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ackMsg);
                return;
            }
            string cbID = message.Args["cb_id"];
            string guid = message.Args["guid"];
            string audioId = message.Args["audio_id"];
            string evt = message.Args["evt"];
            BRIRERELScratchProject editingProject = COMMON.BRIRERELLabManager.Instance.CurrentEditingProject;
            if (editingProject == null)
            {
                UnityEngine.Debug.Log("guid is not equals with current edit dsp");
                return;
            }
            string audioData = editingProject.GetAudioDataByAudioId(audioId);
            string type = editingProject.GetAudioDataTypeByAudioId(audioId);
            if (!string.IsNullOrEmpty(audioData))
            {
                // Convert.FromBase64String throws FormatException on invalid data, and this
                // handler does not catch it.
                byte[] rawData = global::System.Convert.FromBase64String(audioData);
                Action<int> cb = (progress) =>
                {
                    string innerCode = "jsbridge." + evt + "(JSON.parse('" + progress.ToString() + "'));";
                    m_webView.EvaluateJS(innerCode);
                };
                COMMON.EventMachine.SendEvent(LABEventID.PlayCustomAudio, type, rawData, cb);
            }
            

            string msg = JsonConvert.SerializeObject(new VirtualWebAckMessage());
            string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
            m_webView.EvaluateJS(code);
        }

        /// <summary>
        /// Plays a recorded file by name as "opus", through the same play event as custom audio. A
        /// rejected path, a missing file or a read error skips playback, but the success ack is
        /// still sent.
        /// </summary>
        protected virtual void OnPlayRecordAudio(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("cb_id") || !message.Args.ContainsKey("audio_name")  || !message.Args.ContainsKey("evt"))
            {
                VirtualWebAckMessage ackMsg = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ackMsg);
                return;
            }
            string cbID = message.Args["cb_id"];
            string audioName = message.Args["audio_name"];
            string evt = message.Args["evt"];
            string path = GetRecordAudioPath(audioName);
            if (path != null && File.Exists(path))
            {
                try
                {
                    FileStream fs = new FileStream(path, FileMode.Open);
                    byte[] rawData = new byte[fs.Length];
                    fs.Read(rawData, 0, (int)fs.Length);
                    fs.Close();
                    Action<int> cb = (progress) =>
                    {
                        string innerCode = "jsbridge." + evt + "(JSON.parse('" + progress.ToString() + "'));";
                        m_webView.EvaluateJS(innerCode);
                    };
                    COMMON.EventMachine.SendEvent(LABEventID.PlayCustomAudio, "opus", rawData, cb);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e);
                }
            }

            string msg = JsonConvert.SerializeObject(new VirtualWebAckMessage());
            string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
            m_webView.EvaluateJS(code);
        }

        /// <summary>
        /// Renames the audio in the project being edited. Missing args are acked with an error;
        /// with no project the page gets no callback.
        /// </summary>
        protected virtual void OnRenameCustomAudio(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("guid") || !message.Args.ContainsKey("cb_id") || !message.Args.ContainsKey("audio_id") || !message.Args.ContainsKey("audio_name"))
            {
                VirtualWebAckMessage ackMsg = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ackMsg);
                return;
            }
            string cbID = message.Args["cb_id"];
            string guid = message.Args["guid"];
            string audioId = message.Args["audio_id"];
            string audioName = message.Args["audio_name"];
            BRIRERELScratchProject editingProject = COMMON.BRIRERELLabManager.Instance.CurrentEditingProject;
            if (editingProject == null)
            {
                UnityEngine.Debug.LogError("guid is not equals with current edit dsp");
                return;
            }
            editingProject.ChangeAudioFileName(audioId, audioName);

            string msg = JsonConvert.SerializeObject(new VirtualWebAckMessage());
            string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
            m_webView.EvaluateJS(code);
        }

        /// <summary>
        /// Sends a stop event that carries no id, so whatever the player is playing stops.
        /// </summary>
        protected virtual void OnStopCustomAudio(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("guid") || !message.Args.ContainsKey("cb_id") || !message.Args.ContainsKey("audio_id"))
            {
                VirtualWebAckMessage ackMsg = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ackMsg);
                return;
            }
            string cbID = message.Args["cb_id"];
            string guid = message.Args["guid"];
            COMMON.EventMachine.SendEvent(LABEventID.StopCustomAudio);

            string msg = JsonConvert.SerializeObject(new VirtualWebAckMessage());
            string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
            m_webView.EvaluateJS(code);
        }

        /// <summary>
        /// Uses the same stop event as OnStopCustomAudio. audio_name is required but does not
        /// select what stops.
        /// </summary>
        protected virtual void OnStopRecordAudio(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("audio_name") || !message.Args.ContainsKey("cb_id"))
            {
                VirtualWebAckMessage ackMsg = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ackMsg);
                return;
            }
            string cbID = message.Args["cb_id"];
            COMMON.EventMachine.SendEvent(LABEventID.StopCustomAudio);

            string msg = JsonConvert.SerializeObject(new VirtualWebAckMessage());
            string code = "jsbridge." + cbID + "(JSON.parse('" + msg + "'));";
            m_webView.EvaluateJS(code);
        }

        /// <summary>
        /// 事件接收
        /// </summary>
        protected virtual bool OnReceiveSubscribedEvent(WebViewSubscribeEventType eventType, params object[] args)
        {
            if (!m_subscribedMap.ContainsKey(eventType))
            {
                return false;
            }

            switch(eventType)
            {
                case WebViewSubscribeEventType.RobotBatteryPercent:
                    OnGetBatteryPercent(args);
                    break;
                case WebViewSubscribeEventType.RobotSignalQuality:
                    OnGetSignalQuality(args);
                    break;
                case WebViewSubscribeEventType.GamePadBatteryPercent:
                    OnGetGamePadBatteryPercent(args);
                    break;
                case WebViewSubscribeEventType.RobotConnection:
                    OnGetSystemConnection(args);
                    break;
                case WebViewSubscribeEventType.RobotConnectionType:
                    OnGetConnectionMode(args);
                    break;
                case WebViewSubscribeEventType.ToastInfo:
                    OnGetWebToast(args);
                    break;
                case WebViewSubscribeEventType.OuputInfo:
                    OnGetScratchOutputInfo(args);
                    break;
                case WebViewSubscribeEventType.OnlineModules:
                    OnGetOnlineModules(args);
                    break;
                case WebViewSubscribeEventType.OnReceiveDsp:
                    break;
                case WebViewSubscribeEventType.OnEnterProgramList:
                    break;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// args[0] must be a boxed bool. When it is true, the page is told to show its failed-input
        /// toast.
        /// </summary>
        private void OnInBackground(params object[] args)
        {
            bool value = (bool)args[0];
            if(value)
            {
                m_webView.EvaluateJS("jsbridge.toastFailedInput();");
            }
        }

        /// <summary>
        /// When the TestURL event fires, a fixed control message goes straight to the import
        /// handler, skipping OnReceivedMessage.
        /// </summary>
        private void OnTestURL(params object[] args)
        {
            OnImportRecordAudio(new VirtualWebMessage("control://importRecordAudio?&list=%5B%7B%22audio_name%22%3A%221586482597_60%22%7D%5D&cb_id=importRecordAudio9080837790"));
        }

        /// <summary>
        /// The subscribed function name is read from the map, which throws KeyNotFoundException if
        /// the type is not booked. Callers reach here only after SubscribeEvent or through
        /// OnReceiveSubscribedEvent.
        /// </summary>
        protected virtual void OnGetBatteryPercent(params object[] args)
        {
            if (args.Length == 0)
            {
                return;
            }

            int value = (int)args[0];
            string code = "jsbridge." + m_subscribedMap[WebViewSubscribeEventType.RobotBatteryPercent] + "(" + value.ToString() + ");";
            m_webView.EvaluateJS(code);
        }

        protected virtual void OnGetOnlineModules(params object[] args)
        {
            if (args.Length == 0)
            {
                return;
            }
            // Each device type enum value is sent as its integer, as a JSON array such as [2,5].
            // An empty list sends [].
            List<BRIRERELRobotDeviceType> value = (List<BRIRERELRobotDeviceType>)args[0];
            List<int> phases = new List<int>();
            for (int i = 0; i < value.Count; i++)
            {
                phases.Add((int)value[i]);
            }
            string data = JsonConvert.SerializeObject(phases);
            string code = "jsbridge." + m_subscribedMap[WebViewSubscribeEventType.OnlineModules] + "(" + data + ");";
            m_webView.EvaluateJS(code);
        }

        protected virtual void OnGetGamePadBatteryPercent(params object[] args)
        {
            if (args.Length == 0)
            {
                return;
            }

            long value = (long)args[0];
            string code = "jsbridge." + m_subscribedMap[WebViewSubscribeEventType.GamePadBatteryPercent] + "(" + value.ToString() + ");";
            m_webView.EvaluateJS(code);
            UnityEngine.Debug.Log("js:" + code);
        }

        protected virtual void OnGetSignalQuality(params object[] args)
        {
            if (args.Length == 0)
            {
                return;
            }

            // The raw value is turned into a level with integer division. 0 stays 0, 1 to 19 give
            // 1, 45 gives 3 and 100 gives 6.
            int value = (int)args[0];
            int signalQuality = 0;

            if (value == 0)
            {
                signalQuality = 0;
            }
            else
            {
                signalQuality = value / 20 + 1;
            }

            string code = "jsbridge." + m_subscribedMap[WebViewSubscribeEventType.RobotSignalQuality] + "(" + signalQuality.ToString() + ");";

            m_webView.EvaluateJS(code);
        }

        protected virtual void OnGetSystemConnection(params object[] args)
        {
            if (args.Length == 0)
            {
                return;
            }

            // When connected, the mode is fetched asynchronously, and the page and
            // CurrentConnectType are updated only if the query succeeds. When disconnected, 0 is
            // pushed and stored at once.
            bool value = (bool)args[0];
            int connected = 0;

            if (value)
            {
                // 连接状态
                BRIRERELServiceManager.Instance.Command.GetValueForKey(BRIRERELKeys.WifiConnectMode, (BRIRERELResult result) =>
                {
                    if (result.Succeeded)
                    {
                        int mode = result.Value.IntValue;
                        int webViewMode = (int)WebViewConnectionType.WIFI;
                        // Only the BM service mode maps to the BM type; every other mode is
                        // reported as WIFI.
                        if (mode == (int)BRIRERELConnectMode.BM)
                        {
                            webViewMode = (int)WebViewConnectionType.BM;
                        }
                        connected = webViewMode;
                        CurrentConnectType = (WebViewConnectionType)connected;
                        string innerCode = "jsbridge." + m_subscribedMap[WebViewSubscribeEventType.RobotConnection] + "(" + webViewMode.ToString() + ");";
                        UnityEngine.Debug.Log("lab : " + GetType().FullName + " update connection status : " + innerCode);
                        m_webView.EvaluateJS(innerCode);
                    }
                });
            }
            else
            {
                string code = "jsbridge." + m_subscribedMap[WebViewSubscribeEventType.RobotConnection] + "(" + connected.ToString() + ");";
                CurrentConnectType = (WebViewConnectionType)connected;
                UnityEngine.Debug.Log("lab : " + GetType().FullName + " update connection status : " + code);
                m_webView.EvaluateJS(code);
            }
        }

        protected virtual void OnGetConnectionMode(params object[] args)
        {
            if (args.Length == 0)
            {
                return;
            }

            // value enum ref class BRIRERELConnectMode
            int value = (int)args[0];
            // Starts at 1 and changes only for BM, so every non-BM value is stored and reported as
            // 1. The push uses the RobotConnection name, which OnBookConnectStatus stores under
            // both connection types.
            int mode = 1;

            if (value == (int)BRIRERELConnectMode.BM)
            {
                mode = (int)WebViewConnectionType.BM;
            }

            CurrentConnectType = (WebViewConnectionType)mode;
            string code = "jsbridge." + m_subscribedMap[WebViewSubscribeEventType.RobotConnection] + "(" + mode.ToString() + ");";
            UnityEngine.Debug.Log("lab : " + GetType().FullName + " update connection status : " + code);
            m_webView.EvaluateJS(code);
        }

        protected virtual void OnGetWebToast(params object[] args)
        {
            // Needs a boxed int type at args[0] and a string at args[1]. The page function is
            // always jsbridge.toast, not a booked name.
            if (args.Length <= 1)
            {
                return;
            }

            int type = (int)args[0];
            string content = (string)args[1];

            ToastInfoParam param = new ToastInfoParam();
            param.type = type;
            param.content = content;
            string data = JsonConvert.SerializeObject(param);
            string code = "jsbridge.toast(" + data + ");";
            UnityEngine.Debug.Log("lab : OnGetWebToast : " + code);
            m_webView.EvaluateJS(code);
        }

        protected virtual void OnGetScratchOutputInfo(params object[] args)
        {
            // Needs at least three args: boxed int type, boxed int level and string content. The
            // message is queued for UpdateScratchOutputInfo, not sent at once.
            if (args.Length <= 2)
            {
                return;
            }

            int type = (int)args[0];
            int level = (int)args[1];
            string content = (string)args[2];
            ScratchOuputInfoParam param = new ScratchOuputInfoParam();
            param.type = type;
            param.level = level;
            param.content = content;
            string message = JsonConvert.SerializeObject(param);
            mScratchOutputInfos.Add(message);
        }

        /// <summary>
        /// Queue of serialized output messages, filled by OnGetScratchOutputInfo and emptied by
        /// UpdateScratchOutputInfo.
        /// </summary>
        private List<string> mScratchOutputInfos = new List<string>();

        private CoroutineTool mCoroutineTool;
        private Coroutine mTimerUpdateCoroutine;

        /// <summary>
        /// Every 0.2 seconds, sends all queued messages in one printMessage call. Two queued items
        /// give jsbridge.printMessage([{...},{...}]);, which limits script evaluations when output
        /// is frequent. The queue is cleared only after the call, and the loop ends only when
        /// Uninitialize stops it.
        /// </summary>
        private IEnumerator UpdateScratchOutputInfo()
        {
            while (true)
            {
                if (mScratchOutputInfos.Count > 0)
                {
                    global::System.Text.StringBuilder builder = new global::System.Text.StringBuilder();
                    builder.Append("jsbridge.printMessage([");
                    for (int i = 0; i < mScratchOutputInfos.Count; i++)
                    {
                        string message = mScratchOutputInfos[i];
                        builder.Append(message);
                        if (i < mScratchOutputInfos.Count - 1)
                        {
                            builder.Append(",");
                        }
                    }
                    //construct complete
                    builder.Append("]);");                    
					UnityEngine.Debug.Log(builder.ToString());
                    m_webView.EvaluateJS(builder.ToString());
                    //clear cache
                    mScratchOutputInfos.Clear();
                }
                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// args[0] must be a BRIRERELScratchProject. Any code type other than Scratch is reported
        /// as "Python". The project's guid and type go to jsbridge.onReceiveDsp as an object
        /// literal.
        /// </summary>
        protected virtual void OnReceiveDsp(params object[] args)
        {
            if (args.Length == 0)
            {
                return;
            }

            BRIRERELScratchProject project = (BRIRERELScratchProject)args[0];
            string type;
            if (project.CodeType == DspCodeType.Scratch)
            {
                type = "Scratch";
            }
            else
            {
                type = "Python";
            }
            string data = JsonConvert.SerializeObject(new VirtualWebAckMessage(new VirtualWebAckDownloadDspMessage(project.GuidNum, type)));
            string code = "jsbridge.onReceiveDsp(" + data + ");";
            UnityEngine.Debug.Log(code);
            m_webView.EvaluateJS(code);
        }

        protected virtual void OnEnterProgramList(params object[] args)
        {
            string code = "jsbridge.enterProgramList();";
            UnityEngine.Debug.Log(code);
            m_webView.EvaluateJS(code);
        }

        #endregion virtual callback

        #region event handler

        /// <summary>
        /// Called on every CurrentConnectType assignment; empty in the base class.
        /// </summary>
        protected virtual void OnConnectionTypeChanged(WebViewConnectionType connectionType)
        {

        }

        #endregion event handler

        #region Private

        /// <summary>
        /// Returns the full path of "&lt;name&gt;.opus" in the RecordAudio folder. It returns null
        /// when the resolved path does not start with that folder, or when path resolution throws.
        /// A name such as "../x" resolves outside the folder and gives null.
        /// </summary>
        private string GetRecordAudioPath(string audioName)
        {
            try
            {
                string baseDir = Path.GetFullPath(COMMON.Common.DataPath + "RecordAudio/");
                // The trailing separator makes the prefix check match the folder itself. Without
                // it, a sibling folder whose name starts with "RecordAudio" would also pass.
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseDir.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(String.Format("{0}RecordAudio/{1}.opus", COMMON.Common.DataPath, audioName));
                if (!fullPath.StartsWith(baseDir, StringComparison.Ordinal))
                {
                    return null;
                }
                return fullPath;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a length in seconds from a name of the form "&lt;prefix&gt;_&lt;number&gt;",
        /// returning 1 when there is none. Any directory part and extension are cut first, when at
        /// least one character lies between them.
        /// </summary>
        private int GetTimeFromFileName(string filename)
        {
            int result = 1;
            string newFileName = filename.Replace('\\', '/');
            int posLastSlash = newFileName.LastIndexOf('/');
            int posLastDot = newFileName.LastIndexOf('.');
            if(posLastDot - posLastSlash - 1 > 0)
            {
                newFileName = newFileName.Substring(posLastSlash + 1, posLastDot - posLastSlash - 1);
            }
            // This is the first underscore. The whole rest must parse as an int, so "rec_45" gives
            // 45 and "a_b_3" gives 1. A name starting with an underscore, or ending right after
            // it, also gives 1.
            int posLastUnderLine = newFileName.IndexOf('_');
            if(posLastUnderLine > 0 && posLastUnderLine + 1 < newFileName.Length)//_之后还有数字
            {
                if(!int.TryParse(newFileName.Substring(posLastUnderLine + 1), out result))
                {
                    result = 1;
                }
            }
            return result;
        }

        #endregion
    }
}
