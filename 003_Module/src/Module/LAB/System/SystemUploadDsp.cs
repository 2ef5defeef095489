/*
 * Uploads lab programs to the device and installs them as skills. Event handlers either upload a
 * project's raw content directly or go through UploadDspWithFTP. That method first asks the device
 * whether its copy matches by md5; on a mismatch it asks which audio resources match, saves a
 * project file without the matched audio, and sends that file's path. When a connection is
 * reported or activation guidance reaches step 2, AutoInstallSkill uninstalls indices 10 and 0 and
 * then installs every project in SkillProjects. Install result callbacks wait in two parallel
 * queues until OnUploadScratchCallback receives a final result code for their guid. That callback
 * also deletes the temporary folders for the guid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Base.TOOL;
using COMMON;
using BRIREREL;
using BRIREREL.Foundations;
using LOGIC;
using Module.LAB.Virtual;
using UnityEngine;

namespace Module.LAB.System
{
    public class SystemUploadDsp : ISystem
    {
        /// <summary>
        /// This queue is parallel to installAPMKeyQueue. Both are filled together in
        /// InstallSkillWithGuid and emptied together, so the same position in each belongs to one
        /// install.
        /// </summary>
        private Queue<Action<bool>> installAPMResultCallBackQueue =  new Queue<Action<bool>>();
        private Queue<string> installAPMKeyQueue =  new Queue<string>();
        /// <summary>
        /// This holds the last connection value received on System_Connection.
        /// </summary>
        private bool mIsConnection;
        public void start()
        {
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.System_Connection, this, (result) =>
            {
                if (result.Succeeded)
                {
                    this.mIsConnection = result.Value.BoolValue;
                    if (this.mIsConnection)
                    {
                        // Every report of a connection triggers a full reinstall of the skill
                        // projects.
                        AutoInstallSkill();
                    }
                }
            },true);

            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StartListeningOnKey(BRIRERELKeys.Control_Scratch_Callback, this , (result) =>
            {
                if (result.Succeeded)
                {
                    BRIRERELScratchCallbackParamValue value = result.Value as BRIRERELScratchCallbackParamValue;
                    OnUploadScratchCallback(value);
                }
            },true);
            // stop must unregister exactly these handlers.
            EventMachine.Register(LABEventID.Event_UploadScratch, UploadProjectWithGuid);
            EventMachine.Register(LABEventID.Event_UploadScratchWithProject, UploadProject);
            EventMachine.Register(LABEventID.Event_InstallSkill, InstallSkillWithGuid);
            EventMachine.Register(LABEventID.Event_UninstallSkill, UninstallSkillWithSkillIndex);
            EventMachine.Register(LABEventID.Event_UploadDspWithFTP, OnUploadDspWithFTP);
            EventMachine.Register(CommonEventID.Event_GuidanceStep,OnDeviceActivationSucess);
            
        }
        
        public void update()
        {
            
        }
        
        public void stop()
        {
            // This removes the key listeners registered in start with this as the owner.
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.StopListening(this);
            
            EventMachine.Unregister(LABEventID.Event_UploadScratch, UploadProjectWithGuid);
            EventMachine.Unregister(LABEventID.Event_UploadScratchWithProject, UploadProject);
            EventMachine.Unregister(LABEventID.Event_InstallSkill, InstallSkillWithGuid);
            EventMachine.Unregister(LABEventID.Event_UninstallSkill, UninstallSkillWithSkillIndex);
            EventMachine.Unregister(LABEventID.Event_UploadDspWithFTP, OnUploadDspWithFTP);
            EventMachine.Unregister(CommonEventID.Event_GuidanceStep,OnDeviceActivationSucess);
        }
        

        void AutoInstallSkill()
        {
            // Each call passes a skill index and a null callback, so these uninstall results are
            // not observed.
            UninstallSkillWithSkillIndex(new object[] { 10 , null});
            UninstallSkillWithSkillIndex(new object[] { 0 , null});
            foreach (KeyValuePair<string, BRIRERELScratchProject> pair in BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.SkillProjects)
            {
                BRIRERELScratchProject project = pair.Value;
                Action<bool> resultCallBack = (b1) =>
                {
                    if (b1)
                    {
                        Debug.Log("SystemUploadDsp:install skill sucess:"+project.Title);
                    }
                    else
                    {
                        Debug.Log("SystemUploadDsp:install skill fail:"+project.Title);
                    }
                };
                // The SkillProjects key is parsed as the skill index, so "3" installs into index 3
                // and a non-numeric key throws FormatException. Sending an event instead of
                // calling directly routes the install through InstallSkillWithGuid, which queues
                // resultCallBack.
                EventMachine.SendEvent(LABEventID.Event_InstallSkill,(pair.Value.GuidNum),int.Parse(pair.Key), resultCallBack);
            }
        }
        void OnDeviceActivationSucess(params object[]  args)
        {
            string key = (string)args[0];
            int id = (int) args[1];
            // Only step 2 of the "DeviceActivation" guidance triggers the reinstall.
            if(key == "DeviceActivation" && id == 2)
            {
                AutoInstallSkill();
            }
        }

        #region Scratch
        //初始化dsp状态
        private void OnInitScratchState()
        {
            EventMachine.SendEvent(LABEventID.Event_UpdateScratch, -1);
        }
        //dsp上传状态返回监听
        void OnUploadScratchCallback(BRIRERELScratchCallbackParamValue value)
        {
            if (value == null)
            {
                Debug.Log("set mIsUploaded to false , callback null");
                Debug.Log("OnUploadScratchCallback: value  = null");
                return;
            }
            Debug.Log("OnUploadScratchCallback: " + value.resultCode);
            
            // Only SUCCESS counts as success here. APMSUCCESS and the other install codes report
            // false on this event.
            bool success = value.resultCode == BRIRERELScratchResult.SUCCESS;
            EventMachine.SendEvent(LABEventID.Event_DidUploadedScratch, success, value.key);
            BRIRERELScratchProject project = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.GetProjectByGuid(value.key);
            int index = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.ScratchProjects.IndexOf(project);
            EventMachine.SendEvent(LABEventID.Event_UpdateScratch , index);
            #region 清除ftp缓存
            
            // The temporary folders for this guid under both DspPath roots are removed. Files are
            // deleted first because Directory.Delete without the recursive flag needs an empty
            // folder. Exceptions are swallowed so a cleanup failure cannot stop the install-result
            // handling below.
            if (!string.IsNullOrEmpty(value.key))
            {
                try
                {
                    string folderPath = Common.GetPersistentDataPath + "/" + BRIRERELScratchGuideManager.DspPath + value.key;
                    if (Directory.Exists(folderPath))
                    {
                        string[] files = Directory.GetFiles(folderPath);
                        foreach (string file in files)
                        {
                            File.Delete(file);
                        }
                        Directory.Delete(folderPath);
                    }
                    
                    string folderPath2 = Common.GetPersistentDataPath + "/" + BRIRERELScratchCodeManager.DspPath + value.key;
                    if (Directory.Exists(folderPath2))
                    {
                        string[] files = Directory.GetFiles(folderPath2);
                        foreach (string file in files)
                        {
                            File.Delete(file);
                        }
                        Directory.Delete(folderPath2);
                    }
                }
                catch (Exception e)
                {
                }
            }
            #endregion
            #region 安装skill结果
            // Only these result codes close an install; each takes the queued entry whose guid
            // matches, and drops the older entries ahead of it, whose results never came.
            if (value.resultCode == BRIRERELScratchResult.APMSUCCESS||value.resultCode == BRIRERELScratchResult.APMFAIL||value.resultCode == BRIRERELScratchResult.FTPAIL||value.resultCode == BRIRERELScratchResult.MD5FAIL||value.resultCode == BRIRERELScratchResult.APPFAIL)
            {
                Action<bool> resultCallBack = null;
                string key = null;
                // The Contains check means the Peek loop reaches the guid before the queues empty.
                // For example, with [A, B, C] and a result for B, A is dropped, B's callback is
                // taken and C remains.
                if (installAPMResultCallBackQueue.Count> 0 && installAPMKeyQueue.Contains(value.key))
                {
                    while (installAPMKeyQueue.Peek() != value.key)
                    {
                        installAPMResultCallBackQueue.Dequeue();
                        installAPMKeyQueue.Dequeue();
                    }
                    resultCallBack =installAPMResultCallBackQueue.Dequeue();
                    key = installAPMKeyQueue.Dequeue();
                }
                // A result for a guid that is not queued leaves the queue as it is.
                if (resultCallBack != null && !String.IsNullOrEmpty(key) && key.Equals(value.key))
                {
                    // APMSUCCESS reports true. APMFAIL, FTPAIL, MD5FAIL and APPFAIL all report
                    // false.
                    if (value.resultCode == BRIRERELScratchResult.APMSUCCESS)
                    {
                        resultCallBack.Invoke(true);
                    }
                    else
                    {
                        resultCallBack.Invoke(false);
                    }
                    resultCallBack = null;
                    key = null;
                }

            }
            #endregion
        }

        /// <summary>
        /// args[0] is a guid that is looked up in the lab manager and args[1] is an optional
        /// callback. SkillIndex -1 is the value UploadDspWithFTP also treats as not installing into
        /// a slot.
        /// </summary>
        private void UploadProjectWithGuid(params object[] args)
        {
            string guid = (string) args[0];
            Debug.Log("upload dsp :"+guid);
            Action<bool> uploadCallBack = (Action<bool>)args[1];
            BRIRERELUploadScratchParamValue value = new BRIRERELUploadScratchParamValue();
            BRIRERELScratchProject project = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.GetProjectByGuid(guid);
            value.guid = guid;
            value.SkillIndex = -1;
            value.rawContent = project.RawContent;
            value.sign = project.Sign;
            Debug.Log("upload DSP: guid:" + value.guid + "    sign:" + value.sign + "    rawContent:" + value.rawContent);
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.Control_UploadScratch, value, (result) =>
            {
                if (uploadCallBack != null)
                {
                    // The callback gets only whether the command itself succeeded. Device result
                    // codes are handled in OnUploadScratchCallback.
                    uploadCallBack.Invoke(result.Succeeded);
                }
            });
        }
        /// <summary>
        /// This matches UploadProjectWithGuid but takes the project object in args[0], so no guid
        /// lookup is done.
        /// </summary>
        private void UploadProject(params object[] args)
        {
            BRIRERELScratchProject project = (BRIRERELScratchProject)args[0];
            Action <bool> uploadCallBack = (Action<bool>)args[1];
            Debug.Log("upload dsp project: " + project.GuidNum);
            BRIRERELUploadScratchParamValue value = new BRIRERELUploadScratchParamValue();
            value.guid = project.GuidNum;
            value.SkillIndex = -1;
            value.rawContent = project.RawContent;
            value.sign = project.Sign;
            
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.Control_UploadScratch, value, (result) =>
            {
                if (uploadCallBack != null)
                {
                    uploadCallBack.Invoke(result.Succeeded);
                }
            });
        }
        /// <summary>
        /// args[0] is the project and args[1] the folder to save into. Skill index -1 makes a
        /// device-side md5 match run the program instead of installing it.
        /// </summary>
        private void OnUploadDspWithFTP(params object[] args)
        {
            BRIRERELScratchProject project = (BRIRERELScratchProject)args[0];
            string folderPath = (string) args[1];
            UploadDspWithFTP(project, folderPath, -1);
        }
        
        
        /// <summary>
        /// The calls run in this order: the md5 inquiry at the bottom, then InquiryDspMd5CallBack,
        /// which on a match runs or installs without any transfer. On a mismatch it makes the audio
        /// md5 inquiry, then InquiryDspAudioMd5CallBack, which saves the file and sends its path
        /// over FTP. The lambdas are declared in reverse order because each one calls the next.
        /// </summary>
        void UploadDspWithFTP(BRIRERELScratchProject project , string folderPath, int skillIndex)
        {
            Action<int, List<BRIRERELInquiryDspResourceMd5AckStruct>> InquiryDspAudioMd5CallBack = (int retCode, List<BRIRERELInquiryDspResourceMd5AckStruct> resList) =>
            {
                BRIRERELScratchProject projectToUpload = null;
                projectToUpload = project;
                // With retCode 0 a copy is edited, so the stored project keeps its audio. Audio
                // entries the device reports as matching are marked unmodified and emptied. For
                // example, with fileIDs 1 (match 1) and 2 (match 0), only audio 2 keeps its data.
                if (retCode == 0)
                {
                    //有需要修改音频的情况
                    projectToUpload = project.CopyProject();
                    projectToUpload.GuidNum = project.GuidNum;
                    for (var i = 0; i < resList.Count; i++)
                    {
                        if (resList[i].match == 1)
                        {
                            projectToUpload.SetAudioModifyAttribute(resList[i].fileID.ToString(), false);
                            projectToUpload.SetAudioDataAttribute(resList[i].fileID.ToString(),"");
                        }
                    }

                    BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.SaveProjectForFTPTemp(projectToUpload, folderPath);
                }
                else
                {
                    // Any nonzero retCode, including the -1 from a failed inquiry, saves the
                    // unmodified project with all its audio.
                    BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.SaveProjectForFTPTemp(project, folderPath);
                }

                BRIRERELUploadScratchByFTPParamValue value = new BRIRERELUploadScratchByFTPParamValue();
                value.guid = project.GuidNum;
                value.SkillIndex = skillIndex;
                // folderPath is joined directly to the guid, so it must end with a separator. For
                // example, "/root/dsp/", "abc" and "Demo" give "/root/dsp/abc/Demo.dsp".
                value.filePath = String.Format("{0}{1}/{2}.dsp",folderPath,project.GuidNum,project.Title);
                value.sign = project.Sign;
                BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.Control_ScratchByFTP, value);
            };
            Action<bool> InquiryDspMd5CallBack = (bool match) =>
            {
                // A failed md5 inquiry is also passed here as false, so it leads to a full
                // transfer.
                if (!match)
                {
                    //拿取变脸的音频
                    List<BRIRERELScratchProject.CustomAudioAttribute> audioList = project.GetAudioDataList();
                    List<BRIRERELDspResourceMd5Struct> AudioList = new List<BRIRERELDspResourceMd5Struct>();
                    for (int i = 0; i < audioList.Count; i++)
                    {
                        AudioList.Add(new BRIRERELDspResourceMd5Struct(audioList[i].AudioID, audioList[i].Md5));
                    }
                    BRIRERELInquiryDspResourceMd5ParamValue value1 = new BRIRERELInquiryDspResourceMd5ParamValue(project.GuidNum, BRIRERELInquiryDspResourceMd5ParamValue.EResourceType.EAudio, AudioList);
                    BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.Control_InquiryDspResourceMd5, value1, result =>
                    {
                        if (result.Succeeded)
                        {
                            BRIRERELInquiryDspResourceMd5AckParamValue v1 = result.Value as BRIRERELInquiryDspResourceMd5AckParamValue;
                            Debug.Log("test dsp audio md5 2:"+ v1.type);
                            Debug.Log("test dsp audio md5 2:"+ v1.resList.Count);
                            InquiryDspAudioMd5CallBack.Invoke(v1.retCode, v1.resList);
                        }
                        else
                        {
                            // Passing -1 with a null list makes the audio callback save the whole
                            // project.
                            InquiryDspAudioMd5CallBack.Invoke(-1 , null);
                        }
                    });
                    return;
                }
                else
                {
                    // -1, from OnUploadDspWithFTP, runs the matching program already on the
                    // device. Any other index installs it into that slot without transferring a
                    // file.
                    if (skillIndex == -1)
                    {
                        U3DSingleton<VirtualControlManager>.Instance.RunCodeWithControlType(project.GuidNum, project.Sign);
                    }
                    else
                    {
                        BRIRERELInstallScratchSkillParamValue value = new BRIRERELInstallScratchSkillParamValue();
                        value.guid = project.GuidNum;
                        value.sign = project.Sign;
                        value.SkillIndex = skillIndex;
                        BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.Control_InstallScratchSkill, value);
                    }
                }
            };
            BRIRERELInquiryDspMd5ParamValue value = new BRIRERELInquiryDspMd5ParamValue(project.GuidNum, project.Sign);
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.SetValueForKey(BRIRERELKeys.Control_InquiryDspMd5, value , (result) =>
            {
                if (result.Succeeded)
                {
                    var v = result.Value as BRIRERELInquiryDspMd5AckParamValue;
                    Debug.Log($"test dsp md5 {v.retCode} / {v.match}");
                    // A match requires both retCode 0 and match 1.
                    InquiryDspMd5CallBack.Invoke(v.retCode == 0 && v.match == 1);
                }
                else
                {
                    InquiryDspMd5CallBack.Invoke(false);
                }         
            });
        }
        /// <summary>
        /// args are the guid, the int skill index and an optional callback. Without at least three
        /// arguments, or when the guid has no project, the call only logs an error and the callback
        /// is never invoked.
        /// </summary>
        void InstallSkillWithGuid(params object[] args)
        {
            if (args.Length >= 3)
            {
                string guid = (string)args[0];
                int skillIndex = (int)args[1];
                Action<bool> resultCallBack = (Action<bool>)args[2];
                Debug.Log("install dsp :" + guid+" at index : "+skillIndex.ToString());
                BRIRERELScratchProject project = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.GetProjectByGuid(guid);
                if (project == null)
                {
                    Debug.LogError("install skill failed : cannot find project , project guid : "+guid);
                    return;
                }
                UploadDspWithFTP(project, Common.GetPersistentDataPath+"/" + BRIRERELScratchCodeManager.DspPath , skillIndex);
                // Only non-null callbacks are queued, so installs without one are never matched in
                // OnUploadScratchCallback.
                if (resultCallBack != null)
                {
                    installAPMKeyQueue.Enqueue(guid);
                    installAPMResultCallBackQueue.Enqueue(resultCallBack);
                }
            }
            else
            {
                Debug.LogError("install skill failed : lack of parameter ");
            }
        }
        /// <summary>
        /// Callers pass two elements: the skill index as an int and a callback, which may be null.
        /// The index is sent as a long parameter.
        /// </summary>
        private void UninstallSkillWithSkillIndex(params object[] args)
        {
            if (args.Length <= 0)
            {
                return;
            }
            int skillIndex = (int)args[0];
            Action<bool> callback = (Action<bool>)args[1];
            BRIRERELLongParamValue value = new BRIRERELLongParamValue(skillIndex);
            BRIREREL.Foundations.Singleton<BRIRERELServiceManager>.Instance.Command.performAction(BRIRERELKeys.Control_UninstallProgramableSkill, value , (res) => {
                if (callback != null)
                {
                    callback(res.Succeeded);
                }
            });
        }
        
        #endregion

    }
}
