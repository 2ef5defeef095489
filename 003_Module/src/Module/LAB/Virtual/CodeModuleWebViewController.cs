/*
 * Connects a code-editing web page hosted in a web view to the lab's project store and to the
 * device that runs the scripts. The override handlers take VirtualWebMessage requests from the
 * page, read string arguments, and load, save, rename or delete projects through the lab manager
 * singleton. They answer with AckMessage or by evaluating jsbridge calls. A run has two phases:
 * OnRunBlock saves the project, sets Uploading, asks for an FTP upload and records
 * m_needRunScriptGuid, and OnScratchDidUpload starts the script once that guid reports uploaded.
 * State pushes routed through OnReceiveSubscribedEvent then keep m_currentScriptState in step, and
 * a Complete push flushes errors and any deferred menu acknowledgement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using COMMON;
using BRIREREL;
using BRIREREL.Foundations;
using BRIREREL.Native;
using Virtual;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.LAB.Virtual
{
    using Toast = COMMON.Toast;
    public class CodeModuleWebViewController : BaseWebViewController
    {
        /// <summary>
        /// Local mirror of the script state. It starts at Complete, so StopCode refuses until the
        /// device has reported a run. It is changed through UpdateState, except in OnStopBlock's
        /// failure callback.
        /// </summary>
        private LABScriptState m_currentScriptState = LABScriptState.Complete;
        /// <summary>
        /// Guid of the project whose upload must finish before it is run. It is set in OnRunBlock's
        /// low-power callback and cleared by OnScratchDidUpload after either outcome, so a later
        /// upload of the same guid does not start it again.
        /// </summary>
        private string m_needRunScriptGuid;
        /// <summary>
        /// Script guid taken from args[1] of a Running state push. StopCode needs it to address the
        /// stop command. On Complete, a non-null value tells OnUpdateScratchBlockState that a run
        /// result should be pushed to the page.
        /// </summary>
        private string m_runningScriptGuid;
        /// <summary>
        /// Collects the error code, line and message from ScratchErrorInfo events during one run.
        /// It is serialized to the page when the run completes and then replaced with a fresh
        /// instance.
        /// </summary>
        private ScriptExecuteResultParam m_scriptExecuteResultParam = new ScriptExecuteResultParam();
        /// <summary>
        /// Deferred acknowledgement for a GoMenu request that arrived while a script was still
        /// running. It is invoked once by the next Complete state push and then set to null.
        /// </summary>
        private Action OnGoMenuCallBack;
        private readonly string m_StoppingStateTimerKey = "stoppingStateTimerKey";
        private readonly string m_UploadingStateTimerKey = "uploadingStateTimerKey";
        public CodeModuleWebViewController()
        {
        }

        public override void Initialize(RectTransform pParent)
        {
            base.Initialize(pParent);
            // The web view and its page are created only on the first Initialize, so
            // re-initializing keeps the loaded page.
            if (m_webView == null)
            {
                CreateWebView(pParent);
                // The test environment loads the bundled page at once. Every other environment
                // goes through the coroutine, which picks a remote page per environment and falls
                // back to the bundled one.
                if (Singleton<BRIRERELLabManager>.Instance.mLabEnvironment == LabEnvironment.TestEnvironment)
                {
                    LoadUrl();
                }
                else
                {
                    // The coroutine is started on the VirtualControlManager singleton because that
                    // singleton supplies StartCoroutine here.
                    Base.TOOL.U3DSingleton<VirtualControlManager>.Instance.StartCoroutine(LoadUrlAsync());
                }
            }

            // Subscribes on every Initialize call, and Uninitialize removes one subscription.
            // Calls must therefore stay paired, or each save result shows more than one toast.
            BRIRERELControllerManager.Instance().GetNativeController().OnSaveFileResult += OnSaveFileResult;
        }

        public override void Uninitialize()
        {
            base.Uninitialize();
            BRIRERELControllerManager.Instance().GetNativeController().OnSaveFileResult -= OnSaveFileResult;
        }
        /// <summary>
        /// Turns the native save-file outcome, which follows the dialog opened by OnShareProgram,
        /// into a success or error toast. Any other result value shows nothing.
        /// </summary>
        public void OnSaveFileResult(BRIRERELNativeResult result)
        {
            switch (result)
            {
                case BRIRERELNativeResult.Succeeded:
                    Toast.MakeDirectMessage(Languages.GetTextByKey("common_save_file_sucess"),
                        ToastSheme.Sucess);
                    break;
                case BRIRERELNativeResult.Failed:
                    Toast.MakeDirectMessage(Languages.GetTextByKey("common_save_file_failed"),
                        ToastSheme.Error);
                    break;
                case BRIRERELNativeResult.NoPermission:
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_share_no_permission"),
                        ToastSheme.Error);
                    break;
                default:
                    break;
            }
        }
        
        public void CreateWebView(RectTransform pParent)
        {
            // The page's messages go to OnReceivedMessage, errors are only logged, and the load
            // callback raises CodePageDidLoad so listeners know the page is ready for bridge
            // calls.
            m_webView = new BRIRERELWebViewObject("CodeModuleWebView", pParent);
            m_webView.Init(msg => OnReceivedMessage(msg), true, string.Empty, msg =>
            {
                Debug.LogError(string.Format("CallOnError[{0}]", msg));
            }, msg =>
             {
                 Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
                 EventMachine.SendEvent(WebViewControlEventType.CodePageDidLoad);
             }
            );
            // The view starts hidden; this controller never shows it.
            m_webView.SetVisibility(false);
        }

        private void LoadUrl()
        {
            // Uses the bundled workbench page from streaming assets.
            string url = LocalWebAddress();
            m_webView.LoadURL(url);
        }

        private IEnumerator LoadUrlAsync()
        {
            // Probes the test page before choosing a URL. The request has a one-second timeout, so
            // the page load waits at most about that long for the probe.
            string testUrl = "http://robot-test.example/workbench.html";
            UnityWebRequest request = UnityWebRequest.Get(testUrl);
            request.timeout = 1;
            yield return request.SendWebRequest();
            // The response code is only written to the log; the URL choice below does not depend
            // on it.
            long code = request.responseCode;
            Debug.Log("实验室加载测试环境的get请求测试code:" + code);
            // Starts from the bundled page, so any environment not matched below keeps the local
            // file.
            string url = LocalWebAddress();
            if (Singleton<BRIRERELLabManager>.Instance.mLabEnvironment == LabEnvironment.DevelopmentEnvironment)
            {
                url = "http://robot-dev.example/workbench.html";
            }
            else if (Singleton<BRIRERELLabManager>.Instance.mLabEnvironment == LabEnvironment.ExperienceEnvironment)
            {
                url = "http://robot-exp.example/workbench.html";
            }
            else if (Singleton<BRIRERELLabManager>.Instance.mLabEnvironment == LabEnvironment.DevelopmentEnvironment_Kimmy)
            {
                url = "http://robot-dev.example/user-a/workbench.html";
            }
            else if (Singleton<BRIRERELLabManager>.Instance.mLabEnvironment == LabEnvironment.DevelopmentEnvironment_Chester)
            {
                url = "http://robot-dev.example/user-b/workbench.html";
            }
            else if (Singleton<BRIRERELLabManager>.Instance.mLabEnvironment == LabEnvironment.DevelopmentEnvironment_Gerry)
            {
                url = "http://robot-dev.example/user-c/workbench.html";
            }
            else if (Singleton<BRIRERELLabManager>.Instance.mLabEnvironment == LabEnvironment.DevelopmentEnvironment_Custom)
            {
                // The custom environment reads its URL from GlobeTestValue instead of a fixed
                // address.
                url = GlobeTestValue.LabCustomUrlCode;
            }
            m_webView.LoadURL(url);
        }
        
        protected override void OnSaveDsp(VirtualWebMessage message)
        {
            // All four arguments are required. If any is absent the page gets ArgumentIsMissing
            // and nothing is saved.
            if (!message.Args.ContainsKey("pythonCode") ||
                !message.Args.ContainsKey("scratchDescription") ||
                !message.Args.ContainsKey("codeType") ||
                !message.Args.ContainsKey("guid"))
            {
                var result = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, result);
                return;
            }
            var pythonCode = message.Args["pythonCode"];
            var scratchDescription = message.Args["scratchDescription"];
            // codeType arrives as a decimal string and is cast to the enum, so "1" becomes
            // (DspCodeType)1; a non-numeric string makes int.Parse throw.
            var codeType = (DspCodeType)int.Parse(message.Args["codeType"]);
            var guid = message.Args["guid"];
            var appMinVersion = "";

            // appMinVersion is optional and stays empty when absent.
            if (message.Args.ContainsKey("appMinVersion"))
            {
                appMinVersion = message.Args["appMinVersion"];
            }

            // Saves without requesting an upload. An empty guid creates a new project, and an
            // unknown guid with no current project makes SaveScratchContent return null without
            // saving.
            SaveScratchContent(pythonCode, scratchDescription, codeType, guid, appMinVersion, false);
            // The acknowledgement is sent whether or not the save found a project.
            ackMessageIfNeeded(message);
        }

        protected override void OnRunBlock(VirtualWebMessage message)
        {
            if (!message.Args.ContainsKey("pythonCode") ||
                !message.Args.ContainsKey("scratchDescription") ||
                !message.Args.ContainsKey("codeType") ||
                !message.Args.ContainsKey("guid"))
            {
                var result = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, result);
                return;
            }
            var pythonCode = message.Args["pythonCode"];
            var scratchDescription = message.Args["scratchDescription"];
            var guid = message.Args["guid"];
            var codeType = (DspCodeType)int.Parse(message.Args["codeType"]);
            var appMinVersion = "";
            if (message.Args.ContainsKey("appMinVersion"))
            {
                appMinVersion = message.Args["appMinVersion"];
            }
            
            // Null code strings end the request without any acknowledgement to the page.
            if (pythonCode == null || scratchDescription == null)
            {
                return;
            }

            // Uploading is pushed before the save and upload, so the page shows the upload state
            // at once.
            UpdateState(LABScriptState.Uploading);
            // The saved project becomes the current editing project, which the upload event and
            // the guid bookkeeping in the callback read.
            Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = SaveScratchContent(pythonCode, scratchDescription, codeType, guid, appMinVersion, false);
            // Leaves low-power mode first (false means exit). The callback continues whatever the
            // result flag says.
            mController.SetLowPowerConsumptionEnterOrExit(false, (bool res) =>
            {
                // Raises the FTP upload with the project and the DSP directory under the
                // persistent data path. The upload outcome comes back as a ScratchDidUpload event.
                EventMachine.SendEvent(LABEventID.Event_UploadDspWithFTP, Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject, Common.GetPersistentDataPath + "/" + BRIRERELScratchCodeManager.DspPath);
                // Recording the guid here is what lets OnScratchDidUpload recognise this upload
                // and start the script.
                m_needRunScriptGuid = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.GuidNum;
                // The page is acknowledged with the project guid once the upload has been
                // requested, not when the script starts.
                var result = new VirtualWebAckMessage(new VirtualWebAckRunBlockMessage(Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject.GuidNum));
                AckMessage(message, result);
            });
            
            // 此方法先通过ftp将dsp文件传输到无人机上，然后通过指令运行脚本
        }

        public static string LoadFile(string fileName)
        {
            // Returns the whole file decoded as UTF-8, opened with read sharing. A missing file
            // gives an empty string, the same result as an empty file.
            if (File.Exists(fileName))
            {
                Stream streamOut = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                var reader = new StreamReader(streamOut, Encoding.GetEncoding("utf-8"));
                var data = reader.ReadToEnd();
                reader.Close();
                streamOut.Close();
                return data;
            }

            return string.Empty;
        }


        protected override void OnStopBlock(VirtualWebMessage message)
        {
            // Runs when the device answers the stop command. On failure with a run still active,
            // the state goes back to Running.
            Action<bool> stopCodeCallBack = (result) =>
            {
                if (!result)
                {
                    Debug.LogError("OnStopBlock:stopCodeCallBack: stopcode fail");
                    
                    if (m_currentScriptState != LABScriptState.Complete)
                    {
                        Debug.LogError("lab:code----->本身的状态不是完成,发送的停止命令失败了");
                        // Setting the field directly skips UpdateState's rule that drops Running
                        // while Stopping. The following UpdateState then sees the same state and
                        // only pushes Running to the page.
                        m_currentScriptState = LABScriptState.Running;
                        UpdateState(LABScriptState.Running);
                    }
                }
            };
            // StopCode returns true only when a stop command was actually sent, and only then does
            // the state move to Stopping.
            var stop = StopCode(stopCodeCallBack);
            if (stop)
            {
                UpdateState(LABScriptState.Stopping);
            }
            // The page is acknowledged right away; the final state arrives later through state
            // pushes.
            ackMessageIfNeeded(message);
        }

        protected override void OnGoMenu(VirtualWebMessage message)
        {
            // 离开当前街机课程页面
            // 当前正在运行的课程,C#通知chrome执行停止操作
            if (m_currentScriptState == LABScriptState.OfflineSkillRunning ||
                m_currentScriptState == LABScriptState.CustomSkillRunning)
            {
                // A running skill is left alone and the page is acknowledged at once.
                OnGoMenuCallBack = null;
                ackMessageIfNeeded(message);
            }
                
            else if (m_currentScriptState != LABScriptState.Complete)
            {
                // The script is stopped, and the acknowledgement waits in OnGoMenuCallBack until a
                // Complete state push arrives.
                StopCode(null);
                OnGoMenuCallBack = () =>
                {
                    ackMessageIfNeeded(message);
                };
            }
            else
            {
                OnGoMenuCallBack = null;
                ackMessageIfNeeded(message);
            }

            // The optional arguments below default to null, an empty guid, code type 0 and an
            // empty version.
            string pythonCode = null;
            if (message.Args.ContainsKey("pythonCode"))
            {
                pythonCode = message.Args["pythonCode"];
            }
            string scratchDescription = null;
            if (message.Args.ContainsKey("scratchDescription"))
            {
                scratchDescription = message.Args["scratchDescription"];
            }
            var guid = "";
            if (message.Args.ContainsKey("guid"))
            {
                guid = message.Args["guid"];
            }
            var codeType = (DspCodeType)0;
            if (message.Args.ContainsKey("codeType"))
            {
                codeType = (DspCodeType)int.Parse(message.Args["codeType"]);
            }
            var appMinVersion = "";

            if (message.Args.ContainsKey("appMinVersion"))
            {
                appMinVersion = message.Args["appMinVersion"];
            }

            // The current editing project is preferred, and the guid in the message is used only
            // when there is none.
            var project = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject;

            if (project == null)
            {
                project = GetProjectFromMessage(message);
            }

            if (pythonCode != null && scratchDescription != null)
            {
                // Both code strings present: a skill project is saved with needUpload true, which
                // raises an upload event; any other project is saved only.
                if (Singleton<BRIRERELLabManager>.Instance.IsSkill(project))
                {
                    SaveScratchContent(pythonCode, scratchDescription, codeType, guid, appMinVersion, true);
                }
                else
                {
                    SaveScratchContent(pythonCode, scratchDescription, codeType, guid, appMinVersion, false);
                }
            }
            else
            {
                // Without code strings the project is persisted unchanged.
                Singleton<BRIRERELLabManager>.Instance.SaveProject(project);
            }

            // Leaves a fresh empty project as current, not null. The null checks in
            // SaveScratchContent and OnGetDspAudioList therefore find this object rather than
            // falling back to a guid lookup.
            Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = new BRIRERELScratchProject();
        }

        protected override void OnGetCarStatus(VirtualWebMessage message)
        {
            // Answers only when a callback id is given. The reply carries the current state as its
            // integer value.
            if (message.Args.ContainsKey("cb_id"))
            {
                string callBackID = message.Args["cb_id"];
                if (callBackID == null) return;
                string result = JsonConvert.SerializeObject(new VirtualWebAckMessage(new VirtualWebAckGetCarStatusMessage((int)m_currentScriptState)));
                // Builds a call such as jsbridge.cb7(JSON.parse('{...}')), so the page's callback
                // receives the parsed acknowledgement object.
                string script = "jsbridge." + callBackID + "(JSON.parse('" + result + "'));";
                m_webView.EvaluateJS(script);
            }
        }

        protected override void OnGetScratchListData(VirtualWebMessage message)
        {
            // A request without cb_id is dropped silently.
            if (message.Args.ContainsKey("cb_id"))
            {
                string callbackID = message.Args["cb_id"];
            }
            else
            {
                return;
            }
            var datas = new List<ProgramListModuleParam>();
            // Every block project is wrapped as list metadata and returned in a single
            // acknowledgement.
            foreach (var project in Singleton<BRIRERELLabManager>.Instance.BlockProjects)
            {
                var metadata = new ProgramListModuleParam(project);
                datas.Add(metadata);
            }

            var result = new VirtualWebAckMessage(new VirtualWebAckGetListDataMessage(datas));
        
            AckMessage(message, result);
        }

        protected override void OnGetPythonListData(VirtualWebMessage message)
        {
            // Same flow as the block list, but it returns the Python projects.
            if (message.Args.ContainsKey("cb_id"))
            {
                string callbackID = message.Args["cb_id"];
            }
            else
            {
                return;
            }
            var datas = new List<ProgramListModuleParam>();
            foreach (var project in Singleton<BRIRERELLabManager>.Instance.PythonProjects)
            {
                var metadata = new ProgramListModuleParam(project);
                datas.Add(metadata);
            }
            var result = new VirtualWebAckMessage(new VirtualWebAckGetListDataMessage(datas));
            AckMessage(message, result);
        }

        protected override void OnSetProgramType(VirtualWebMessage message)
        {
            // GetProjectFromMessage has already acknowledged a missing guid argument; here a null
            // result is answered with GuidNotExist.
            var project = GetProjectFromMessage(message);
            if (project == null)
            {
                var result = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, result);
                return;
            }

            var type = "0";
            if (message.Args.ContainsKey("type"))
            {
                type = message.Args["type"];
            }
            else
            {
                var result = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, result);
                return;
            }

            BrirerelScratchProjectSkillType skillType = BrirerelScratchProjectSkillType.Normal;
            // "0" maps to Normal, "1" to FpvSkill and "2" to ApmSkill. Any other string, for
            // example "3", stays Normal.
            switch (type)
            {
                case "0":
                    skillType = BrirerelScratchProjectSkillType.Normal;
                    break;
                case "1":
                    skillType = BrirerelScratchProjectSkillType.FpvSkill;
                    break;
                case "2":
                    skillType = BrirerelScratchProjectSkillType.ApmSkill;
                    break;
                default:
                    break;
            }

            // A project that is already a skill is uninstalled first, whatever the new type, so
            // changing the skill kind or returning to Normal removes the old installation.
            if (Singleton<BRIRERELLabManager>.Instance.IsSkill(project))
            {
                // 取消启用
                EventMachine.SendEvent(LABEventID.Event_UninstallSkill, (int)Singleton<BRIRERELLabManager>.Instance.SkillTypeForProject(project), null);
            }

            if (skillType != BrirerelScratchProjectSkillType.Normal)
            {
                // The type is recorded only after a successful install, and the page is
                // acknowledged just before that. A failed install answers InstallAPMFailed and
                // leaves the type unchanged.
                Action<bool> installCallBack = (bool b) =>
                {
                    Debug.Log("install callback:" + b + "  " + skillType);
                    if (b)
                    {
                        ackMessageIfNeeded(message);
                        Singleton<BRIRERELLabManager>.Instance.SetSkillProjectType(project, skillType);
                    }
                    else
                    {
                        var result = new VirtualWebAckMessage(WebAckErrorType.InstallAPMFailed);
                        AckMessage(message, result);
                    }
                };
                EventMachine.SendEvent(LABEventID.Event_InstallSkill, project.GuidNum, (int)skillType, installCallBack);
            }
            else
            {
                // Normal needs no install, so the type is stored and acknowledged at once.
                Singleton<BRIRERELLabManager>.Instance.SetSkillProjectType(project, skillType);
                ackMessageIfNeeded(message);
            }
        }

        protected override void OnShareProgram(VirtualWebMessage message)
        {
            var project = GetProjectFromMessage(message);
            if (project == null)
            {
                var result = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, result);
                return;
            }
            // Saves before opening the native save dialog, so the file at PathForProject holds the
            // latest content.
            Singleton<BRIRERELLabManager>.Instance.SaveProject(project);
            var projectPath = Singleton<BRIRERELLabManager>.Instance.PathForProject(project);
            BRIRERELControllerManager.Instance().GetNativeController().ShowSaveFileDialog(projectPath);
            // Acknowledged straight away; the dialog's outcome arrives through OnSaveFileResult as
            // a toast.
            ackMessageIfNeeded(message);
        }

        // 责任 1、删除 guid 2、修改列表
        // guid 被删除会触发 当前编辑页面的状态，返回列表之后刷新列表
        protected override void OnDeleteProgram(VirtualWebMessage message)
        {
            var project = GetProjectFromMessage(message);
            if (project == null)
            {
                var result = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, result);
                return;
            }

            // An installed skill is uninstalled before its project is deleted.
            if (Singleton<BRIRERELLabManager>.Instance.IsSkill(project))
            {
                // 取消启用
                EventMachine.SendEvent(LABEventID.Event_UninstallSkill, (int)Singleton<BRIRERELLabManager>.Instance.SkillTypeForProject(project), null);
            }
            
            // The project is saved, then the delete event is raised with its guid and Sign while
            // the project still exists, then it is removed from the store.
            Singleton<BRIRERELLabManager>.Instance.SaveProject(project);
            EventMachine.SendEvent(LABEventID.Event_DeleteScratch, project.GuidNum, project.Sign);
            Singleton<BRIRERELLabManager>.Instance.DeleteProject(project);
            ackMessageIfNeeded(message);
        }

        protected override void OnGetProgramContent(VirtualWebMessage message)
        {
            // The project becomes current even when it is null, so an unknown guid also clears the
            // current editing project.
            var project = GetProjectFromMessage(message);
            //说明用户本次载入了一个新的课程
            Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = project;

            if (project == null)
            {
                var result = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, result);
                return;
            }
            Singleton<BRIRERELLabManager>.Instance.SaveProject(project);
            var callBackID = "";
            if (message.Args.ContainsKey("cb_id"))
            {
                callBackID = message.Args["cb_id"];
            }
            else
            {
                return;
            }
            // The serialized content is embedded as a JavaScript object literal rather than passed
            // through JSON.parse.
            string programContentJsonString = JsonConvert.SerializeObject(new ProgramContentParam(project));
            string script = "jsbridge." + callBackID + "(" + programContentJsonString + ");";
            m_webView.EvaluateJS(script);
            // After the content is sent, listeners reload the audio list for the newly opened
            // project.
            EventMachine.SendEvent(LABEventID.RefreshAudioList);
        }
        
        
        protected override void OnRenameProgram(VirtualWebMessage message)
        {
            var project = GetProjectFromMessage(message);
            if (project == null)
            {
                var result = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, result);
                return;
            }
            string title = "";
            if (message.Args.ContainsKey("title"))
            {
                title = message.Args["title"];
            }
            else
            {
                var result = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, result);
                return;
            }

            // Renaming to the current title acknowledges the request without touching any file.
            if (project.Title == title)
            {
                ackMessageIfNeeded(message);
                return;
            }

            if (project.Title == title)
            {
                ackMessageIfNeeded(message);
                return;
            }
            
            // The project is saved under its old title and that file is deleted. The title is then
            // replaced with an unused one derived from the request and the project guid, and the
            // second save writes the project under its new title.
            Singleton<BRIRERELLabManager>.Instance.SaveProject(project);
            Singleton<BRIRERELLabManager>.Instance.DeleteProjectFile(project);
            project.Title = Singleton<BRIRERELLabManager>.Instance.GetUnusedTitle(title, project.GuidNum);
            // 保存一次
            Singleton<BRIRERELLabManager>.Instance.SaveProject(project);
            ackMessageIfNeeded(message);
        }

        protected override void OnGetRawDspContent(VirtualWebMessage message)
        {
            var project = GetProjectFromMessage(message);
            if (project == null)
            {
                var result = new VirtualWebAckMessage(WebAckErrorType.GuidNotExist);
                AckMessage(message, result);
                return;
            }
            // The project is saved first, so the raw content sent back reflects the stored state.
            Singleton<BRIRERELLabManager>.Instance.SaveProject(project);
            var callBackID = "";
            if (message.Args.ContainsKey("cb_id"))
            {
                callBackID = message.Args["cb_id"];
            }
            else
            {
                return;
            }
            // The raw content is passed into the callback as an object literal, as in
            // OnGetProgramContent.
            string dspContentJsonString = JsonConvert.SerializeObject(new RawScratchContentParam(project));
            string script = "jsbridge." + callBackID + "(" + dspContentJsonString + ");";
            m_webView.EvaluateJS(script);
        }

        protected override void OnGetDspUrl(VirtualWebMessage message)
        {
            var url = "";
            // Without a url argument the request is dropped without any acknowledgement.
            if (message.Args.ContainsKey("url"))
            {
                url = message.Args["url"];
                Debug.Log("lab : download url : " + url);
            }
            else
            {
                return;
            }

            var handler = new DspDownloadHandler();
            // Percent-encoding in the URL is decoded before the download starts.
            url = UnityEngine.WWW.UnEscapeURL(url);
            handler.DownloadDsp(url, (content) =>
                {
                    // A downloaded DSP becomes a new project, and IsValid decides between success
                    // and DspDownloadFailed.
                    var project = Singleton<BRIRERELLabManager>.Instance.NewProjectWithContent(content);
                    if (!project.IsValid())
                    {
                        Debug.LogError("lab : download dsp failed. " + content);
                        var result = new VirtualWebAckMessage(WebAckErrorType.DspDownloadFailed);
                        AckMessage(message, result);
                        return;
                    }
                    Debug.Log("lab : download dsp succeed. ");
                    string scriptType;
                    // Scratch projects are reported as "Scratch", and every other code type as
                    // "Python".
                    if (project.CodeType == DspCodeType.Scratch)
                    {
                        scriptType = "Scratch";
                    }
                    else
                    {
                        scriptType = "Python";
                    }
                    var result1 = new VirtualWebAckMessage(new VirtualWebAckDownloadDspMessage(project.GuidNum, scriptType));
                    AckMessage(message, result1);
                },
                (code) =>
                {
                    Debug.LogError("lab : download dsp timeout.");
                    var result = new VirtualWebAckMessage(WebAckErrorType.DspDownloadTimeout);
                    AckMessage(message, result);
                });
        }

        protected override void OnGetDeviceFirmwareVersion(VirtualWebMessage message)
        {
            // Returns the firmware version string stored in player prefs under the shared firmware
            // key.
            var result = new VirtualWebAckMessage(new VirtualWebAckDeviceFirmwareVersionMessage(BRIRERELPlayerPrefs.GetString(Common.FirmwareVersionKey)));
            AckMessage(message, result);
        }

        protected override void OnCreateDsp(VirtualWebMessage message)
        {
            string cb_id;
            if (message.Args.ContainsKey("cb_id"))
            {
                cb_id = message.Args["cb_id"];
            }
            else
            {
                return;
            }
            // Format "N" gives 32 hex digits without hyphens, and that string becomes the new
            // project's guid.
            VirtualWebAckCreateDspMessage item = new VirtualWebAckCreateDspMessage(Guid.NewGuid().ToString("N"));
            string result = JsonConvert.SerializeObject(new VirtualWebAckMessage(item));
            string script = "jsbridge." + cb_id + "(JSON.parse('" + result + "'));";
            m_webView.EvaluateJS(script);
            // The reply is sent before the project exists; the new project is then created with
            // that guid and made current.
            Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = Singleton<BRIRERELLabManager>.Instance.NewProject(item.guid);
        }
        

        protected override void OnGetDspAudioList(VirtualWebMessage message)
        {
            // Both guid and cb_id are required, and ArgumentIsMissing is answered otherwise.
            if (!message.Args.ContainsKey("guid") ||
                !message.Args.ContainsKey("cb_id"))
            {
                var result1 = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, result1);
                return;
            }
            var guid = message.Args["guid"];

            // Only fills the current project when none is set, so the base handler works on a
            // project even if the page skipped opening one.
            if (Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject == null)
            {
                Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = Singleton<BRIRERELLabManager>.Instance.GetProjectByGuid(guid);
            }
            base.OnGetDspAudioList(message);
        }

        protected override void RegisterEvent()
        {
            // Subscribes eight event types. UpdateState pushes state only when
            // ScratchExecutionState is in m_subscribedMap, and this list does not add it.
            SubscribeEvent(WebViewSubscribeEventType.ScratchDidUpload);
            SubscribeEvent(WebViewSubscribeEventType.ScratchBlockState);
            SubscribeEvent(WebViewSubscribeEventType.CodePageTypeDidChanged);
            SubscribeEvent(WebViewSubscribeEventType.ScratchErrorInfo);
            SubscribeEvent(WebViewSubscribeEventType.ToastInfo);
            SubscribeEvent(WebViewSubscribeEventType.OuputInfo);
            SubscribeEvent(WebViewSubscribeEventType.OnReceiveDsp);
            SubscribeEvent(WebViewSubscribeEventType.OnEnterProgramList);
            
        }

        protected override bool OnReceiveSubscribedEvent(WebViewSubscribeEventType eventType, params object[] args)
        {
            // Event types not in m_subscribedMap are refused with false. Any subscribed type
            // returns true, even one without a case below.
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
                    // A connection event updates the connection status and also lets
                    // OnRobotConnect end a run on disconnect.
                    OnGetSystemConnection(args);
                    OnRobotConnect(args);
                    break;
                case WebViewSubscribeEventType.RobotConnectionType:
                    OnGetConnectionMode(args);
                    break;
                case WebViewSubscribeEventType.OnlineModules:
                    OnGetOnlineModules(args);
                    break;
                case WebViewSubscribeEventType.ScratchDidUpload:
                    OnScratchDidUpload(args);
                    break;
                case WebViewSubscribeEventType.ScratchBlockState:
                    OnUpdateScratchBlockState(args);
                    break;
                case WebViewSubscribeEventType.CodePageTypeDidChanged:
                    OnChangeCodePageType(args);
                    break;
                case WebViewSubscribeEventType.ScratchErrorInfo:
                    OnUpdateScratchErrorInfo(args);
                    break;
                case WebViewSubscribeEventType.ToastInfo:
                    OnGetWebToast(args);
                    break;
                case WebViewSubscribeEventType.OuputInfo:
                    OnGetScratchOutputInfo(args);
                    break;
                case WebViewSubscribeEventType.OnReceiveDsp:
                    OnReceiveDsp(args);
                    break;
                case WebViewSubscribeEventType.OnEnterProgramList:
                    OnEnterProgramList(args);
                    break;
            }
            return true;
        }

        private void OnScratchDidUpload(params object[] args) {
            // args[0] is the upload success flag and args[1] is the uploaded project guid.
            bool isUploaded = (bool)args[0];
            string key = (string)args[1];
            Debug.Log("OnDidUploadedScratch needkey: " + m_needRunScriptGuid + " uploadkey: " + key + " isUploaded:" + isUploaded.ToString());
            // Only the upload requested by OnRunBlock is acted on. Uploads of other guids, such as
            // skill uploads from OnGoMenu, are ignored here.
            if (m_needRunScriptGuid != null)
            {
                if (m_needRunScriptGuid == key)
                {
                    Debug.Log("OnDidUploadedScratch isUploaded: " + isUploaded.ToString());
                    if (isUploaded)
                    {
                        // Success runs the script, addressed by guid and the project Sign. The
                        // state stays Uploading until the device pushes Running.
                        var sign = Singleton<BRIRERELLabManager>.Instance.GetProjectByGuid(key).Sign;

                        // 此方法先通过ftp将dsp文件传输到无人机上，然后通过指令运行脚本
                        Base.TOOL.U3DSingleton<VirtualControlManager>.Instance.RunCodeWithControlType(key, sign);

                        m_needRunScriptGuid = null;
                        Debug.Log("upload guid: " + m_needRunScriptGuid);
                    }
                    else
                    {
                        // A failed upload pushes Complete, so the page leaves the Uploading state.
                        UpdateState(LABScriptState.Complete);
                        m_needRunScriptGuid = null;
                        Debug.Log("upload guid failed, set need run guid to nil");
                    }
                }
            }
        }

        private void OnRobotConnect(params object[] args)
        {
            bool connected = (bool)args[0];
            if (!connected)
            {
                // A disconnect is turned into a Complete push. The three-element array passes the
                // length check, and the Complete branch reads only args[0].
                OnUpdateScratchBlockState(new object[] { BRIRERELScratchState.Complete, null, null});
            }
        }

        private void OnUpdateScratchBlockState(params object[] args)
        {
            // Expected layout: args[0] is the state, args[1] the script guid, args[2] the block id
            // and args[5] the Python line number. A Running push must therefore carry at least six
            // entries.
            if (args.Length > 2) {
                BRIRERELScratchState state = (BRIRERELScratchState)args[0];
                LABScriptState labScriptState = LABScriptState.None;
                switch (state)
                {
                    case BRIRERELScratchState.Complete:
                        labScriptState = LABScriptState.Complete;
                        break;
                    case BRIRERELScratchState.Running:
                        labScriptState = LABScriptState.Running;
                        break;
                    case BRIRERELScratchState.Uploading:
                        labScriptState = LABScriptState.Uploading;
                        break;
                    case BRIRERELScratchState.CustomSkillRunning:
                        labScriptState = LABScriptState.CustomSkillRunning;
                        break;
                    case BRIRERELScratchState.OfflineSkillRunning:
                        labScriptState = LABScriptState.OfflineSkillRunning;
                        break;
                    // Stopping keeps the initial None, so None is what UpdateState receives for
                    // it.
                    case BRIRERELScratchState.Stopping:
                        break;
                }
                UpdateState(labScriptState);

                // Each Running push highlights the current block through glowBlock, stores the
                // running guid and raises Start again.
                if (state == BRIRERELScratchState.Running) {
                    string blockID = (string)args[2];
                    int blockLineNumInPythonCode = (int)args[5];
                    var message = new VirtualWebAckMessage(new VirtualWebBlockStatePushMessage(blockID, blockLineNumInPythonCode));
                    string scriptString = "jsbridge.glowBlock(" + JsonConvert.SerializeObject(message) + ");";
                    m_webView.EvaluateJS(scriptString);
                    m_runningScriptGuid = (string)args[1];

                    EventMachine.SendEvent(VirtualRealControlEvent.Start);
                }
                else if (state == BRIRERELScratchState.Complete) {
                    // A result is pushed only when a Running state was seen first; the error
                    // collector is then reset for the next run.
                    if (m_runningScriptGuid != null) {
                        UpdateScriptExecuteResult();
                        m_scriptExecuteResultParam = new ScriptExecuteResultParam();
                    }
                    m_runningScriptGuid = null;
                    EventMachine.SendEvent(VirtualRealControlEvent.Complete);
                    //ui恢复
                    m_webView.EvaluateJS("jsbridge.resetStepUi();");
                    //课程完成之后再返回菜单
                    if (OnGoMenuCallBack != null)
                    {
                        OnGoMenuCallBack();
                        OnGoMenuCallBack = null;
                    }
                }
            }
        }

        private void OnChangeCodePageType(params object[] args)
        {
            if (args.Length > 0)
            {
                // args[0] is the code type. Python routes the page to "python", and every other
                // type routes it to "scratch".
                var type = (DspCodeType)args[0];
                var pageType = "scratch";
                if (type == DspCodeType.Python)
                {
                    pageType = "python";
                }
                string scriptString = "jsbridge.routerGo('" + pageType + "');";
                m_webView.EvaluateJS(scriptString);
            }
        }

        private void OnUpdateScratchErrorInfo(params object[] args)
        {
            if (args.Length > 0)
            {
                // Code 1 marks the run as failed. Line and message come from args[1] and args[2],
                // and a later error in the same run overwrites them.
                m_scriptExecuteResultParam.code = 1;
                m_scriptExecuteResultParam.line = (int)args[1];
                m_scriptExecuteResultParam.msg = (string)args[2];
            }
        }

        private BRIRERELScratchProject SaveScratchContent(string pythonCode, string scratchDescription, DspCodeType codeType, string guid, string appMinVersion, bool needUpload, Action<bool> uploadCallBack = null)
        {
            BRIRERELScratchProject project;
            // An empty guid always creates a new project.
            if (guid == "")
            {
                project = Singleton<BRIRERELLabManager>.Instance.NewProject();
            }
            else
            {
                // A non-empty guid uses the current editing project when one is set, whatever its
                // guid; the guid lookup happens only when none is current.
                project = Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject;
                if (project == null)
                {
                    project = Singleton<BRIRERELLabManager>.Instance.GetProjectByGuid(guid);
                }
                if (project == null)
                {
                    // Nothing is saved or raised when no project can be found, and callers receive
                    // null.
                    return null;
                }
            }

            project.PythonCode = pythonCode;
            project.ScratchDescription = scratchDescription;
            project.CodeType = codeType;
            project.AppMinVersion = appMinVersion;
            Singleton<BRIRERELLabManager>.Instance.SaveProject(project);

            // Tells listeners the stored scripts changed, passing -1 as the event argument.
            EventMachine.SendEvent(LABEventID.Event_UpdateScratch, -1);
            // The upload event carries the guid and the optional callback. The callers here pass
            // no callback.
            if (needUpload)
            {
                EventMachine.SendEvent(LABEventID.Event_UploadScratch, project.GuidNum, uploadCallBack);
            }
            
            // Runs after the save, with the project's current state.
            Singleton<BRIRERELLabManager>.Instance.DeleteOldNameProject(project);
            return project;
        }

        public bool StopCode(Action<bool> stopCodeCallback)
        {
            // A stop in Complete state re-pushes Complete to the page and reports that nothing was
            // sent.
            if (m_currentScriptState == LABScriptState.Complete)
            {
                Debug.LogError("StopCode，此时的状态是：" + m_currentScriptState + "，但是却接受到了StopCode的指令");
                UpdateState(LABScriptState.Complete);
                return false;
            }

            // A stop that is already in progress is not sent twice.
            if (m_currentScriptState == LABScriptState.Stopping)
            {
                return false;
            }
            // Without a guid from a Running push there is no script to address.
            if(m_runningScriptGuid == null)
            {
                return false;
            }
            var sign = Singleton<BRIRERELLabManager>.Instance.GetProjectByGuid(m_runningScriptGuid).Sign;
            // The callback passed in, such as the one from OnStopBlock, receives the device's
            // answer. The step UI is reset right away without waiting for it.
            Base.TOOL.U3DSingleton<VirtualControlManager>.Instance.StopCode(m_runningScriptGuid, sign, stopCodeCallback);
            m_webView.EvaluateJS("jsbridge.resetStepUi();");
            return true;
        }

        private void UpdateState(LABScriptState state)
        {
            //isStopping进行中，还没收到使用STOP返回的run状态，直接跳出。
            if (state == LABScriptState.Running && m_currentScriptState == LABScriptState.Stopping)
            {
                return;
            }
            //isRuning进行中，非skill，还没收到使用运行skill返回的run状态，直接跳出。
            if (state == LABScriptState.Running && m_currentScriptState == LABScriptState.OfflineSkillRunning)
            {
                return;
            }

            if (state == LABScriptState.Running && m_currentScriptState == LABScriptState.CustomSkillRunning)
            {
                return;
            }

            // The page is notified with the integer state before the equality check, so repeated
            // identical states still reach it.
            if (m_subscribedMap.ContainsKey(WebViewSubscribeEventType.ScratchExecutionState))
            {
                var scriptString = "jsbridge." + m_subscribedMap[WebViewSubscribeEventType.ScratchExecutionState] + "(" + (int)state + ");";
                m_webView.EvaluateJS(scriptString);
            }

            // The stored state changes only when it differs from the incoming one.
            if (state == m_currentScriptState)
            {
                return;
            }
            Debug.Log("lab:code----->UpdateState:" + state);
            m_currentScriptState = state;
        }

        private void UpdateScriptExecuteResult()
        {
            // Sends the collected code, line and message to the page's pythonCodeResult handler.
            string executeResult = JsonConvert.SerializeObject(m_scriptExecuteResultParam);
            string scriptString = "jsbridge.pythonCodeResult(" + executeResult + ");";
            m_webView.EvaluateJS(scriptString);
        }

        private string LocalWebAddress() {
            // The "#/" suffix keeps the page's hash route at its root; Path.Combine joins it to
            // the streaming assets path.
            string htmlName = "visual_programming/workbench.html#/";
            return "file://" + Path.Combine(Application.streamingAssetsPath, htmlName);
        }

        /// <summary>
        /// 根据消息返回对应的项目
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private BRIRERELScratchProject GetProjectFromMessage(VirtualWebMessage message)
        {
            // A missing guid argument is answered with ArgumentIsMissing here, and null is
            // returned. A present guid returns the lookup result, which is null for an unknown
            // guid.
            string projectGuid;
            if (message.Args.ContainsKey("guid"))
            {
                projectGuid = message.Args["guid"];
            }
            else
            {
                var result = new VirtualWebAckMessage(WebAckErrorType.ArgumentIsMissing);
                AckMessage(message, result);
                return null;
            }
            return Singleton<BRIRERELLabManager>.Instance.GetProjectByGuid(projectGuid);
        }
    }
}
