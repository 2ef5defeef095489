/*
 * Runs a course-guide web page and the robot script that the page starts. It turns page messages
 * into project saves, uploads, run commands and stop commands, and reports execution state back to
 * the page through jsbridge calls. Initialize creates the web view and loads either the bundled
 * page or an environment-specific server page. A run request stores code in the current editing
 * project, leaves low-power mode, then requests an upload; the matching upload result starts the
 * run. Subscribed block-state events then move m_currentScriptState through UpdateState, highlight
 * the executing block, and acknowledge the deferred run and guide-menu requests once the robot
 * reports idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRIREREL;
using Newtonsoft.Json;
using UnityEngine;
using Virtual;
using COMMON;
using BRIREREL.Foundations;

namespace Module.LAB.Virtual
{
	public class CourseModuleWebViewController : BaseWebViewController
	{
		/// <summary>
		/// Starts at Complete, so a stop before any run is treated as a no-op. It normally changes
		/// only through UpdateState; the stop-failure path in OnStopBlock is the one place that
		/// assigns it directly.
		/// </summary>
		LABScriptState m_currentScriptState = LABScriptState.Complete;
		/// <summary>
		/// Deferred acknowledgement for a guide-menu request made while a script was still active;
		/// the idle block state invokes it once and clears it.
		/// </summary>
		Action OnGoGuideMenuCallBack = null;
        /// <summary>
        /// Guid of the project whose upload OnRunBlock requested. Upload results for any other guid
        /// are ignored, and the field is cleared once the matching result arrives.
        /// </summary>
        string m_needRunScriptGuid = null;
        /// <summary>
        /// Guid reported with the executing block state. StopCode needs it to address the stop
        /// command, and it is null while idle.
        /// </summary>
        string m_runningScriptGuid = null;
		string m_UploadingStateTimerKey = "uploadingStateTimerKey";
		string m_StoppingStateTimerKey = "stoppingStateTimerKey";
		/// <summary>
		/// Set when a block starts executing, so that an idle state acknowledges only a run that
		/// actually got going.
		/// </summary>
		bool m_didEnterExecute = false;
		/// <summary>
		/// Set by any stop request so that a run the user stopped is not acknowledged as finished;
		/// cleared when a new run is accepted.
		/// </summary>
		bool m_manualStopExecute = false;

		/// <summary>
		/// Run request held until the script ends; a default value, whose RawMessage is null, means
		/// no run is waiting for acknowledgement.
		/// </summary>
		VirtualWebMessage m_runBlockMsg;

        /// <summary>
        /// The web view is created only once. Outside the test environment, a server probe runs as
        /// a coroutine on VirtualControlManager; the test environment loads the bundled page at
        /// once.
        /// </summary>
        public override void Initialize(RectTransform pParent)
		{
			base.Initialize(pParent);
			if (m_webView == null)
			{
				CreateWebView(pParent);
                if (Singleton <BRIRERELLabManager>.Instance.mCourseEnvironment != LabEnvironment.TestEnvironment)
                {
                    VirtualControlManager.Instance.StartCoroutine(LoadUrlAsync());                    
                }
                else
                {
                    LoadUrl();
                }
            }
		}

		/// <summary>
		/// The view starts hidden. The loaded callback raises CoursePageDidLoad so that other code
		/// can react to the page being ready, and page messages are forwarded to OnReceivedMessage.
		/// </summary>
		public void CreateWebView(RectTransform pParent)
		{
			m_webView = new BRIRERELWebViewObject("CourseModuleWebView", pParent);
			m_webView.Init(
				(msg) =>
				{
					OnReceivedMessage(msg);
				},
				true,
				"",
				(msg) =>
				{
					Debug.LogError(string.Format("CallOnError[{0}]", msg));
				},
				(msg) =>
				{
					Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
					EventMachine.SendEvent(WebViewControlEventType.CoursePageDidLoad);
                });
			m_webView.SetVisibility(false);
		}

		void LoadUrl()
		{
			var url = LocalWebAddress();
			m_webView.LoadURL(url);
		}

		/// <summary>
		/// Probes the server with a one-second timeout. Only an HTTP 200 reply picks a server page
		/// from the current course environment; a listed environment gets its own page, and any
		/// other environment keeps the local address. A failed or timed-out probe also loads the
		/// local page.
		/// </summary>
		IEnumerator LoadUrlAsync()
		{
			UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get("http://test.lab-server.example/workbench.html");  //测试服的地址
			request.timeout = 1;
			yield return request.SendWebRequest();
			if (request.responseCode == 200)
			{
                var url = LocalWebAddress();
				if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.DevelopmentEnvironment)
				{
					url = "http://dev.lab-server.example/workbench.html#/guide";
				}
				else if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.ExperienceEnvironment)
				{
					url = "http://exp.lab-server.example/workbench.html#/guide";
				}
				else if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.DevelopmentEnvironment_Kimmy)
				{
					url = "http://dev.lab-server.example/developer-a/workbench.html#/guide";
				}
				else if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.DevelopmentEnvironment_Gerry)
				{
					url = "http://dev.lab-server.example/developer-b/workbench.html#/guide";
				}
				else if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.DevelopmentEnvironment_Chester)
				{
					url = "http://dev.lab-server.example/developer-c/workbench.html#/guide";
				}
				else if (Singleton<BRIRERELLabManager>.Instance.mCourseEnvironment == LabEnvironment.DevelopmentEnvironment_Custom)
				{
					// The custom environment loads whatever address is stored in
					// GlobeTestValue.LabCustomUrlCourse.
					url = GlobeTestValue.LabCustomUrlCourse;
				}
				m_webView.LoadURL(url);
			}
			else
			{
				var url = LocalWebAddress();
				m_webView.LoadURL(url);
			}
		}

		/// <summary>
		/// Both pythonCode and scratchDescription must be present and non-null, or the request is
		/// dropped without an acknowledgement. A creates a project when none is being edited. The
		/// message itself is acknowledged only later, when the robot returns to idle after
		/// executing.
		/// </summary>
		protected override void OnRunBlock(VirtualWebMessage message)
		{
			if (message.Args.ContainsKey("pythonCode") && message.Args.ContainsKey("scratchDescription"))
			{
				string pythonCode = message.Args["pythonCode"];
				string scratchDescription = message.Args["scratchDescription"];
				if (pythonCode == null || scratchDescription == null)
				{
					return;
				}

				UpdateState(LABScriptState.Uploading);
				if (Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject == null)
				{
                    var project = new BRIRERELScratchProject();
                    Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = project;
				}
				Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.PythonCode = pythonCode;
				Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.ScratchDescription = scratchDescription;
				Singleton<BRIRERELLabManager>.Instance.SaveGuideProjectForFTPTemp(Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject);
				// The upload is requested only after the controller leaves low-power mode. The
				// same callback records the guid to wait for and the message to acknowledge, and
				// clears any earlier manual stop.
				mController.SetLowPowerConsumptionEnterOrExit(false, (res) =>{
					EventMachine.SendEvent(LABEventID.Event_UploadDspWithFTP , Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject , Common.GetPersistentDataPath + "/" + BRIRERELScratchGuideManager.DspPath);
					m_needRunScriptGuid = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.GuidNum;
					m_runBlockMsg = message;
					m_manualStopExecute = false;
				});
			}
		}

		/// <summary>
		/// Unlike a run request, a stop request is acknowledged at once.
		/// </summary>
		protected override void OnStopBlock(VirtualWebMessage message)
		{
			// On a failed stop, the state is forced back to Running. The field is assigned first
			// because UpdateState drops Running while the current state is Stopping; for example,
			// Stopping followed by a failure becomes Running, and the page is then told.
			Action<bool> stopCodeCallBack = (result) => {
				if (!result)
				{
					Debug.LogError("Course: OnStopBlock:stopCodeCallBack: stopcode fail");
					if (m_currentScriptState != LABScriptState.Complete)
					{
						Debug.LogError("lab:course----->本身的状态不是完成,发送的停止命令失败了");
						m_currentScriptState = LABScriptState.Running;
						UpdateState(LABScriptState.Running);
					}
				}
			}; 
			// StopCode returns true only when a stop command was actually sent to the robot.
			if (StopCode(stopCodeCallBack))
			{
				UpdateState(LABScriptState.Stopping);
			}
			m_manualStopExecute = true;
			ackMessageIfNeeded(message);
		}

		/// <summary>
		/// Every path acknowledges the message. A guide is saved only with a non-null description
		/// and a non-empty name.
		/// </summary>
		protected override void OnSaveGuide(VirtualWebMessage message)
		{
			if (!message.Args.ContainsKey("scratchDescription"))
			{
				ackMessageIfNeeded(message);
				return;
			}
			string scratchDescription = message.Args["scratchDescription"];
			string guideName = message.Args["guideName"];
			if (scratchDescription == null || guideName == null || guideName == "")
			{
				ackMessageIfNeeded(message);
				return;
			}
			Singleton<BRIRERELLabManager>.Instance.SaveGuideWithName(guideName, scratchDescription);
			ackMessageIfNeeded(message);
		}

		/// <summary>
		/// Makes the saved guide's project the current editing project and pushes its workspace to
		/// the page. JsonConvert.ToString turns the text into a quoted, escaped JavaScript string
		/// literal.
		/// </summary>
		protected override void OnLoadGuide(VirtualWebMessage message)
		{
			if (!message.Args.ContainsKey("guideName"))
			{
				ackMessageIfNeeded(message);
				return;
			}
			string guideName = message.Args["guideName"];
			if (guideName == null)
			{
				ackMessageIfNeeded(message);
				return;
			}
			Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = Singleton<BRIRERELLabManager>.Instance.GetGuideProjectByName(guideName);
			string guideXML = Singleton<BRIRERELLabManager>.Instance.GetGuideWithName(guideName);
			m_webView.EvaluateJS("jsbridge.loadWorkspace(" + JsonConvert.ToString(guideXML) + ")");
			ackMessageIfNeeded(message);
		}

		/// <summary>
		/// While an offline or custom skill runs, the request is acknowledged at once and no stop
		/// is sent. Otherwise a running script is stopped and the acknowledgement waits for the
		/// idle state. In every branch, the guide is saved if supplied, and the current editing
		/// project is then replaced by a new empty one.
		/// </summary>
		protected override void OnGoGuideMenu(VirtualWebMessage message)
		{
			if (m_currentScriptState == LABScriptState.OfflineSkillRunning  ||
				m_currentScriptState == LABScriptState.CustomSkillRunning)
			{
				OnGoGuideMenuCallBack = null;
				ackMessageIfNeeded(message);
			}
			else
			{
				if (m_currentScriptState != LABScriptState.Complete)
				{
					// The acknowledgement is deferred even when StopCode sends nothing, for
					// example when the state is already Stopping; it then fires on the next idle
					// state.
					StopCode(null);
					OnGoGuideMenuCallBack = () => {
						ackMessageIfNeeded(message);
					};
				}
				else
				{
					OnGoGuideMenuCallBack = null;
					ackMessageIfNeeded(message);
				}
			}

			if (message.Args.ContainsKey("guideName") && message.Args.ContainsKey("scratchDescription"))
			{
				string guideName = message.Args["guideName"];
				string scratchDescription = message.Args["scratchDescription"];
				Singleton<BRIRERELLabManager>.Instance.SaveGuideWithName(guideName, scratchDescription);
			}
			Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = new BRIRERELScratchProject();
		}

		/// <summary>
		/// All four arguments are required; if any is missing, the reply is an ArgumentIsMissing
		/// acknowledgement. Otherwise a new project is built with its title taken from
		/// GetUnusedTitle for the requested name, and saved as Python code.
		/// </summary>
		protected override void OnSaveFinishedGuideXml(VirtualWebMessage message)
		{
            BRIRERELScratchProject tmpProject = null;
            if (!message.Args.ContainsKey("guideName") || !message.Args.ContainsKey("scratchDescription") || !message.Args.ContainsKey("appMinVersion") || !message.Args.ContainsKey("pythonCode"))
            {
                VirtualWebAckMessage ackMessage = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, ackMessage);
                return;
            }

            tmpProject = Singleton<BRIRERELLabManager>.Instance.NewProject();

            tmpProject.Title = Singleton<BRIRERELLabManager>.Instance.GetUnusedTitle(message.Args["guideName"],"");
            tmpProject.ScratchDescription = message.Args["scratchDescription"];
            tmpProject.AppMinVersion = message.Args["appMinVersion"];
            tmpProject.PythonCode = message.Args["pythonCode"];
            tmpProject.CodeType = DspCodeType.PythonCode;
            Singleton<BRIRERELLabManager>.Instance.SaveProject(tmpProject);
        }

		/// <summary>
		/// Replies by calling the page callback registered under cb_id with the current
		/// LABScriptState as an integer. The object is serialized to JSON and then quoted as a
		/// string for JSON.parse. For cb_id "cb1", the call is jsbridge["cb1"](JSON.parse("...")).
		/// </summary>
		protected override void OnGetCarStatus(VirtualWebMessage message)
		{
			if (message.Args.ContainsKey("cb_id"))
			{
				var cb_id = message.Args["cb_id"];
				if (cb_id == null)
				{
					return;
				}

				var msg = new VirtualWebAckMessage(new VirtualWebAckGetCarStatusMessage((int)m_currentScriptState));
				string json = JsonConvert.SerializeObject(msg);

				string str = string.Format("jsbridge[{0}](JSON.parse({1}));", JsonConvert.ToString(cb_id), JsonConvert.ToString(json));
				m_webView.EvaluateJS(str);
			}
		}

		/// <summary>
		/// Subscribes to upload results, block states and toasts with an empty page callback name.
		/// The other types in the switch below are handled only when m_subscribedMap also holds
		/// them.
		/// </summary>
		protected override void RegisterEvent()
		{
			SubscribeEvent(WebViewSubscribeEventType.ScratchDidUpload, "");
			SubscribeEvent(WebViewSubscribeEventType.ScratchBlockState, "");
			SubscribeEvent(WebViewSubscribeEventType.ToastInfo, "");
		}

		/// <summary>
		/// Returns false for types missing from m_subscribedMap and true for the rest, even when a
		/// type has no handler here.
		/// </summary>
		protected override bool OnReceiveSubscribedEvent(WebViewSubscribeEventType eventType, params object[] args)
		{
			if (!m_subscribedMap.ContainsKey(eventType))
			{
				return false;
			}
			switch (eventType)
			{
				case WebViewSubscribeEventType.RobotBatteryPercent:
					OnGetBatteryPercent(args);
					break;
				case WebViewSubscribeEventType.GamePadBatteryPercent:
					OnGetGamePadBatteryPercent(args);
					break;
				case WebViewSubscribeEventType.RobotSignalQuality:
					OnGetSignalQuality(args);
					break;
				case WebViewSubscribeEventType.RobotConnection:
					OnGetSystemConnection(args);
					// A connection event both updates the page's connection status and, on
					// disconnect, forces the idle state.
					OnRobotConnect(args);
					break;
				case WebViewSubscribeEventType.RobotConnectionType:
					OnGetConnectionMode(args);
					break;
				case WebViewSubscribeEventType.ScratchDidUpload:
					OnScratchDidUpload(args);
					break;
				case WebViewSubscribeEventType.ScratchBlockState:
					OnUpdateScratchBlockState(args);
					break;
				case WebViewSubscribeEventType.ToastInfo:
					OnGetWebToast(args);
					break;
				case WebViewSubscribeEventType.OnlineModules:
					OnGetOnlineModules(args);
					break;
                // These types are accepted but trigger nothing in this controller.
                case WebViewSubscribeEventType.RobotAttitudeInfo:
                case WebViewSubscribeEventType.RobotGimbalAttitude:
                case WebViewSubscribeEventType.ScratchLog:
                case WebViewSubscribeEventType.ScratchExecutionState:
				case WebViewSubscribeEventType.CodePageTypeDidChanged:
				case WebViewSubscribeEventType.ScratchErrorInfo:
					break;
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// args[0] is the upload success flag and args[1] the project guid. On success the run
		/// starts with the current project's sign; on failure the state returns to Complete. In
		/// both cases the guid is cleared, so repeated results are ignored.
		/// </summary>
		void OnScratchDidUpload(params object[] args)
		{
			var result = (bool)args[0];
			var guid = (string)args[1];
			Debug.Log("OnDidUploadedScratch needkey: " + m_needRunScriptGuid + " uploadkey: " + guid);
			if (m_needRunScriptGuid != null && m_needRunScriptGuid == guid)
			{
				Debug.Log("OnDidUploadedScratch isUploaded: " + result.ToString());
				if (result)
				{
					string sign = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.Sign;
					VirtualControlManager.Instance.RunCodeWithControlType(guid, sign, null);
					m_needRunScriptGuid = null;
				}
				else
				{
					UpdateState(LABScriptState.Complete);
					m_needRunScriptGuid = null;
				}
			}
		}

		/// <summary>
		/// A disconnect is treated as the script going idle. Three arguments are passed so that the
		/// Length &gt; 2 check passes, which lets deferred acknowledgements and the page's step UI
		/// reset.
		/// </summary>
		void OnRobotConnect(params object[] args)
		{
			var connect = (bool)args[0];
			if (!connect)
			{
				OnUpdateScratchBlockState(BRIRERELScratchState.COMMAND_IDLE, null, null);
			}
		}

		/// <summary>
		/// Fewer than three arguments are ignored. The robot states map to LAB states: idle to
		/// Complete, an executing block to Running, ready to Uploading, and module execution to the
		/// skill states. Pretreatment and unknown states leave None, which is still passed to
		/// UpdateState.
		/// </summary>
		void OnUpdateScratchBlockState(params object[] args)
		{
			if (args.Length > 2)
			{
				var state = (BRIRERELScratchState)args[0];
				LABScriptState currentstate = LABScriptState.None;
				switch (state)
				{
					case BRIRERELScratchState.COMMAND_IDLE:
						currentstate = LABScriptState.Complete;
						// The run is acknowledged only if it began executing, was not stopped by
						// the user and a connection still exists. It is then cleared, so it is
						// acknowledged at most once.
						if (m_runBlockMsg.RawMessage != null && m_didEnterExecute && !m_manualStopExecute && CurrentConnectType != WebViewConnectionType.WebViewConnectNothing)
						{
							ackMessageIfNeeded(m_runBlockMsg);
							m_runBlockMsg = default(VirtualWebMessage);
						}
						m_didEnterExecute = false;
						break;
					case BRIRERELScratchState.COMMAND_UPLOADING:
						currentstate = LABScriptState.Running;
						m_didEnterExecute = true;
						break;
					case BRIRERELScratchState.COMMAND_READY:
						currentstate = LABScriptState.Uploading;
						break;
					case BRIRERELScratchState.ONLINE_MODULE_EXECUTION:
						currentstate = LABScriptState.CustomSkillRunning;
						break;
					case BRIRERELScratchState.OFFLINE_MODULE_EXECUTION:
						currentstate = LABScriptState.OfflineSkillRunning;
                        break;
                    case BRIRERELScratchState.PRETREATMENT:
                        break;
                    default:
						break;

				}
				UpdateState(currentstate);
				// This branch reads args[1], args[2] and args[5], so executing-block events must
				// carry at least six arguments.
				if (state == BRIRERELScratchState.COMMAND_UPLOADING)
				{
					var blockID = (string)args[2];
					var tmp = new VirtualWebAckMessage(new VirtualWebBlockStatePushMessage(blockID, (int)args[5]));
					string str = "jsbridge.glowBlock(" + JsonConvert.SerializeObject(tmp) + ");";
					m_webView.EvaluateJS(str);

					m_runningScriptGuid = (string)args[1];
					EventMachine.SendEvent(VirtualRealControlEvent.Start);
				}
				else if (state == BRIRERELScratchState.COMMAND_IDLE)
				{
					m_runningScriptGuid = null;
					EventMachine.SendEvent(VirtualRealControlEvent.Complete);
					m_webView.EvaluateJS("jsbridge.resetStepUi();");
					// A guide-menu request that was deferred while the script ran is answered
					// here, then cleared.
					if (OnGoGuideMenuCallBack != null)
					{
						OnGoGuideMenuCallBack.Invoke();
						OnGoGuideMenuCallBack = null;
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when a stop command was sent. It marks the stop as manual first, so
		/// the later idle state does not acknowledge the run. From Complete, it pushes Complete
		/// again and returns false. From Stopping, it returns false. With no running guid, the
		/// state is left at Stopping, which blocks Running updates, and nothing is sent.
		/// </summary>
		public bool StopCode(Action<bool> stopCodeCallBack)
		{
			m_manualStopExecute = true;
			if (this.m_currentScriptState == LABScriptState.Complete)
			{
				Debug.LogError("StopCode，此时的状态是："+this.m_currentScriptState+"，但是却接受到了StopCode的指令");
				
				UpdateState(LABScriptState.Complete);
				return false;
			}
			if (this.m_currentScriptState == LABScriptState.Stopping)
			{
				return false;
			}
			UpdateState(LABScriptState.Stopping);

			if (m_runningScriptGuid == null)
			{
				return false;
			}
            string sign = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.Sign;
            VirtualControlManager.Instance.StopCode(m_runningScriptGuid , sign , stopCodeCallBack);
            m_webView.EvaluateJS("jsbridge.resetStepUi();");
			
			return true;
		}

		/// <summary>
		/// Deletes the current editing project when one exists.
		/// </summary>
		void deleteCourseProject()
		{
			if (Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject != null)
			{
				Singleton<BRIRERELLabManager>.Instance.DeleteProject(Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject);
			}
		}

		/// <summary>
		/// Running cannot replace Stopping or either skill state, so late block events cannot undo
		/// a stop or hide a skill. Each accepted call pushes the state to the page callback named
		/// in the subscription, even when unchanged; only changes are stored. For example, Complete
		/// then Complete is pushed but not logged, while Stopping then Running is dropped entirely.
		/// </summary>
		void UpdateState(LABScriptState state)
		{
			if (state == LABScriptState.Running && m_currentScriptState == LABScriptState.Stopping)
			{
				return;
			}
			if (state == LABScriptState.Running && m_currentScriptState == LABScriptState.OfflineSkillRunning)
			{
				return;
			}
			if (state == LABScriptState.Running && m_currentScriptState == LABScriptState.CustomSkillRunning)
			{
				return;
			}
			if (m_subscribedMap.ContainsKey(WebViewSubscribeEventType.ScratchExecutionState))
			{
                string str = string.Format("jsbridge.{0}({1});", m_subscribedMap[WebViewSubscribeEventType.ScratchExecutionState], ((int)state).ToString());
                m_webView.EvaluateJS(str);
            }

			if (state == m_currentScriptState)
			{
				return;
			}
			Debug.Log("lab:course----->UpdateState:"+state);
			m_currentScriptState = state;
		}

		/// <summary>
		/// Stores code in the current editing project, creating one if needed, then asks for an
		/// upload through Event_UploadScratchWithProject; uploadCallBack receives the result.
		/// </summary>
		void SaveCourseContent(string pythonCode, string scratchDescription, Action<bool> uploadCallBack)
		{
			if (Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject == null)
			{
                var project = new BRIRERELScratchProject();
                Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = project;
			}
			Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.PythonCode = pythonCode;
            Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.ScratchDescription = scratchDescription;
            EventMachine.SendEvent(LABEventID.Event_UploadScratchWithProject , Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject , uploadCallBack);
        }

        string LocalWebAddress()
		{
			// Path.Combine joins the streaming-assets folder with the relative page and its
			// fragment, and the file scheme is prefixed so the web view loads it from disk.
			return "file://" + global::System.IO.Path.Combine(Application.streamingAssetsPath, "visual_programming/workbench.html#/guide");
		}

		protected override void OnConnectionTypeChanged(WebViewConnectionType connectionType)
		{
			// When the connection is lost, the pending run request is dropped, so it is never
			// acknowledged afterwards.
			if (connectionType == WebViewConnectionType.WebViewConnectNothing)
			{
				m_runBlockMsg = default(VirtualWebMessage);
			}
		}
	}
}
