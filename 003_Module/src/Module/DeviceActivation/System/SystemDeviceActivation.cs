/*
 * Runs the device activation flow on a lazily created coroutine host object. start subscribes to
 * the robot's activation request and to four events. A NeedDeviceAction event arms the flow. A
 * later guidance event for "DeviceActivation" then syncs the speaker language, starts a
 * RobotChanged watcher and waits up to ten seconds for the robot's request before opening the
 * activation view. The UI's activation request runs three stages in order (internet check, server
 * validation, robot activation), each retrying through prompts until it passes or the user
 * cancels. Cancelling stops every coroutine on the host, and exiting destroys the host, which ends
 * them all.
 */
using System.Collections;
using System.Collections.Generic;
using COMMON;
using Base.CONTROL;
using Base.TOOL;
using BRIREREL;
using BRIREREL.Foundations;
using BRIREREL.Base.Service;
using Base;
using LOGIC;
using UnityEngine;
using System.Text;
using UnityEngine.Networking;
using Base.AppService;

namespace Module.DeviceActivation.System
{
    using InfoShow = COMMON.InfoShow;
    using Waitting = COMMON.Waitting;
    public class SystemDeviceActivation : ISystem
    {
        protected IControl mController;
        BRIRERELActivationController mActivationController;
        /// <summary>
        /// Every coroutine of the flow runs on this one component, so a single StopAllCoroutines
        /// call or destroying its GameObject ends the whole flow at once.
        /// </summary>
        protected CoroutineTool mCoroutineTool = null;
        /// <summary>
        /// 是否收到机器人激活请求
        /// </summary>
        bool mIsRecVRobotActivate = false;
        /// <summary>
        /// 设备是否需要激活
        /// </summary>
        bool mIsNeedDeviceActivation = false;

        /// <summary>
        /// Each delegate subscribed here is removed in stop with the same method, so the two lists
        /// must stay in step.
        /// </summary>
        public void start()
        {
            mController = ControllerFactory.GetControl(ConnectMode.Real);
            mActivationController = BRIRERELControllerManager.Instance().GetActivationController();
            mActivationController.GetRobotActivation().OnRecvRobotActivateRequest += OnRecVRobotActivateCallback;
            EventMachine.Register(DeviceActivationEventID.Event_UI2DeviceActivation, OnRequestDeviceActivation);
            EventMachine.Register(DeviceActivationEventID.Event_UI2Exit, OnCloseDeviceActivation);
            EventMachine.Register(CommonEventID.Event_Guidance, OnStartDeviceActivation);
            EventMachine.Register(CommonEventID.Event_NeedDeviceAction, OnNeedDeviceAction);
        }

        public void stop()
        {
            // Relies on start having set mActivationController; stop before start would fail here.
            mActivationController.GetRobotActivation().OnRecvRobotActivateRequest -= OnRecVRobotActivateCallback;
            EventMachine.Unregister(DeviceActivationEventID.Event_UI2DeviceActivation, OnRequestDeviceActivation);
            EventMachine.Unregister(DeviceActivationEventID.Event_UI2Exit, OnCloseDeviceActivation);
            EventMachine.Unregister(CommonEventID.Event_Guidance, OnStartDeviceActivation);
            EventMachine.Unregister(CommonEventID.Event_NeedDeviceAction, OnNeedDeviceAction);

            if (mCoroutineTool != null)
            {
                // Destroying the host stops any coroutine still running on it.
                GameObject.Destroy(mCoroutineTool.gameObject);
            }
        }
        public void update()
        {

        }

        /// <summary>
        /// Besides marking guidance state, it resets GuidanceStep to 0, reports step 1, and sets
        /// mIsRecVRobotActivate, which CreateDeviceActivationView polls to end its wait early.
        /// </summary>
        private void OnRecVRobotActivateCallback(string str)
        {

            GlobeValue.IsInGuidanceState = true;
            this.mIsNeedDeviceActivation = true;
            StatisticManager.Set(StatisticType.GuidanceStep, 0);
            EventMachine.SendEvent(CommonEventID.Event_GuidanceStep, "DeviceActivation", 1);
            mIsRecVRobotActivate = true;

        }

        private void OnNeedDeviceAction(params object[] args)
        {
           
            mIsNeedDeviceActivation = true;
        }
        private void OnStartDeviceActivation(params object[] args)
        {
            // Guidance events for other steps are ignored; args[0] must be a string or the cast
            // throws.
            if ((string)(args[0])!="DeviceActivation")
            {
                return;
            }
            if (mIsNeedDeviceActivation)
            {
                BRIRERELLanguageType type = Languages.CurrentLanguageType;
                // The device speaker receives plain zh for traditional Chinese, so zhHant is
                // mapped before sending.
                if(type== BRIRERELLanguageType.zhHant)
                {
                    type = BRIRERELLanguageType.zh;
                }
                mController.SendDeviceSpeakerLanguage(type);//使设备说话的语言，与app保持一致
                // A host left over from an earlier run is reused instead of creating a second
                // object.
                if (mCoroutineTool == null)
                {
                    GameObject gameObject = new GameObject("DeviceActivationObj");
                    mCoroutineTool = gameObject.AddComponent<CoroutineTool>();
                    mCoroutineTool.transform.parent = LogicRoot.Instance.transform;
                }
                // Both coroutines run side by side, so a RobotChanged code aborts the wait or any
                // later stage on the same host.
                mCoroutineTool.StartCoroutine(RobotChange());
                mCoroutineTool.StartCoroutine(CreateDeviceActivationView());
            }
        }

        IEnumerator CreateDeviceActivationView()
        {
            Waitting.ShowWaitting(Languages.GetTextByKey("deviceActivation_waiting_info1"));

            // Polls once per second: with clock at 10 the loop gives up after about ten seconds,
            // or leaves at the next check after the activation request arrives.
            int clock = 10;
            while (!mIsRecVRobotActivate && clock>0)
            {
                yield return new WaitForSeconds(1);
                clock--;
            }
            Waitting.CloseWitting();
            
            if (mIsRecVRobotActivate)
            {
                EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_DeviceActivation);
                //加载SN、account到UI
                string username = AccountManager.Instance.GetCurrentUserName();
                string sn = mActivationController.GetRobotActivation().SerialNumber;
                // The 0 is sent together with the account name and the serial number the robot
                // reported.
                EventMachine.SendEvent(DeviceActivationEventID.Event_DeviceActivationInfo, 0, username, sn);
               
            }
            else
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("deviceActivation_infoshow11_info"));
            }
        }


        private void OnCloseDeviceActivation(params object[] args)
        {
            // Destroying the host ends every coroutine on it, including the RobotChange watcher;
            // nulling the field lets the next guidance event build a new host.
            GameObject.Destroy(mCoroutineTool.gameObject);
            mCoroutineTool = null;
            mActivationController.GetRobotActivation().CancelRobotActivate();
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_DeviceActivation);
            // Step 3 tells the guidance flow that activation was closed without reaching step 2.
            EventMachine.SendEvent(CommonEventID.Event_GuidanceStep, "DeviceActivation", 3);
        }

        /// <summary>
        /// 开始激活
        /// </summary>
        /// <param name="args"></param>
        private void OnRequestDeviceActivation(params object[] args)
        {
            // Runs on the host made by OnStartDeviceActivation, so this handler needs that event
            // to have come first.
            mCoroutineTool.StartCoroutine(RequestDeviceActivation());
        }

        /// <summary>
        /// Polls every 0.25 s until the activation reports RobotActivateTimeout, then stops the
        /// flow and offers a prompt whose button closes the activation.
        /// </summary>
        IEnumerator IsActivateTimeOut()
        {
            while (mActivationController.GetRobotActivation().errorCode != RMActivationErrorCode.RobotActivateTimeout)
            {
                yield return new WaitForSeconds(0.25f);
            }
            // StopAllCoroutines also stops this coroutine, but the rest of the current step still
            // runs, so the prompt below is shown.
            mCoroutineTool.StopAllCoroutines();
            InfoShow.ShowPrompt(
                GetMessageText(mActivationController.GetRobotActivation().errorCode),
                () => {
                    OnCloseDeviceActivation();
                }, Languages.GetTextByKey("deviceActivation_infoshow10_title"), Languages.GetTextByKey("deviceActivation_infoshow10_button_action"));
        }

        /// <summary>
        /// Watches for the robot being swapped during the flow; when that happens it stops every
        /// coroutine on the host and its prompt's confirm closes the activation.
        /// </summary>
        IEnumerator RobotChange()
        {
            while (mActivationController.GetRobotActivation().errorCode != RMActivationErrorCode.RobotChanged)
            {
                yield return new WaitForSeconds(0.25f);
            }
            mCoroutineTool.StopAllCoroutines();
            InfoShow.ShowPrompt(
                GetMessageText(mActivationController.GetRobotActivation().errorCode),
                () => {
                    OnCloseDeviceActivation();
                }, Languages.GetTextByKey("common_popup_title_tip"), Languages.GetTextByKey("common_confirm"));
            
        }

        /// <summary>
        /// 设备激活
        /// </summary>
        /// <returns></returns>
        IEnumerator RequestDeviceActivation()
        {
            // Each yield on a nested StartCoroutine waits for that stage to end, so the stages run
            // strictly in order with 0.1 s gaps; a cancel inside a stage stops this coroutine too,
            // so the close event below is then never sent.
            InfoShowConnect.Instance.ShowPrompt(0);
            yield return null;
            yield return mCoroutineTool.StartCoroutine(ConnectToInternet());
            yield return new WaitForSeconds(0.1f);
            yield return mCoroutineTool.StartCoroutine(ServerValidation());
            yield return new WaitForSeconds(0.1f);
            yield return mCoroutineTool.StartCoroutine(Activation());
            yield return new WaitForSeconds(0.1f);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_DeviceActivation);
        }

        /// <summary>
        /// 连接到互联网
        /// </summary>
        /// <returns></returns>
        IEnumerator ConnectToInternet()
        {

            // Retry pattern used by every stage: the flag is cleared at the top of each pass and
            // only a retry callback sets it again, so the loop ends after a pass where no retry
            // was chosen.
            bool isReTest = true;
            while (isReTest)
            {
                isReTest = false;
                InfoShowConnect.Instance.ShowPrompt(2);

                yield return new WaitForSeconds(1f);

                Dictionary<string, string> body = new Dictionary<string, string>();
                // Builds the form body; the signature is the MD5 of the values concatenated in
                // enumeration order plus a fixed string, in lower case.
                body.Add("time", UserCenterManager.GetTimeStamp());
                body.Add("os", "android");
                body.Add("version", Application.version);

                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> item in body)
                {
                    sb.Append(item.Value);
                }
                sb.Append("SIGNATURE_SECRET_PLACEHOLDER");

                // The signature is added after the string is built, so it is not part of its own
                // hash.
                body.Add("signature", FilesHelper.md5(sb.ToString()).ToLower());
                string url = BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.FirmwareAddress, NetworkConst.isDebug);

                UnityWebRequest www = UnityWebRequest.Post(url, body);
                // Timeout in seconds for the whole request.
                www.timeout = 5;   //超时
                yield return www.SendWebRequest();//发布请求
                // Only network-level errors lead to a retry; an HTTP error response is treated
                // like success and the stage ends.
                if (www.isNetworkError)
                {
                    // The first callback opens the Wi‑Fi settings and asks for another pass; the
                    // second stops the whole flow, and its return only leaves the lambda.
                    InfoShowConnect.Instance.ShowPrompt(1, () =>
                    {
                        BRIRERELControllerManager.Instance().GetNativeController().OpenSettingsView(BRIRERELOpenAppSettingPage.Wifi);
                        isReTest = true;
                    }, () =>
                    {
                        mCoroutineTool.StopAllCoroutines();
                        return;
                    });
                    // Waits one frame at a time until the user picks retry; after a cancel the
                    // coroutine is stopped and never resumes.
                    while (!isReTest)
                    {
                        yield return 0;
                    }
                }
            }
        }

        /// <summary>
        /// 服务器验证
        /// </summary>
        /// <returns></returns>
        IEnumerator ServerValidation()
        {
            bool isReTest = true;
            while (isReTest)
            {
                isReTest = false;
                // Starts the server check and polls its completed flag every 0.1 s; the error
                // codes below are read only once it is done.
                mActivationController.GetRobotActivation().StartServerActivate();
                InfoShowConnect.Instance.ShowPrompt(2);
                while (!mActivationController.GetRobotActivation().isServerActivateCompleted)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                // Unreachable server shows only the retry prompt; the four error codes after it
                // also show their localized message first.
                if (mActivationController.GetRobotActivation().errorCode == RMActivationErrorCode.ServerNotReachable)
                {
                    InfoShowConnect.Instance.ShowPrompt(3,
                        () =>
                        {
                            isReTest = true;
                        },
                        () =>
                        {
                            mCoroutineTool.StopAllCoroutines();
                        });
                    while (!isReTest)
                    {
                        yield return 0;
                    }
                }
                if (mActivationController.GetRobotActivation().errorCode == RMActivationErrorCode.ServerActivateFailed)
                {
                    InfoShow.ShowPrompt(GetMessageText(mActivationController.GetRobotActivation().errorCode));
                    InfoShowConnect.Instance.ShowPrompt(3,
                        () =>
                        {
                            isReTest = true;
                        },
                        () =>
                        {
                            mCoroutineTool.StopAllCoroutines();
                        });
                    while (!isReTest)
                    {
                        yield return 0;
                    }
                }
                if (mActivationController.GetRobotActivation().errorCode == RMActivationErrorCode.ServerResponseDataError)
                {
                    InfoShow.ShowPrompt(GetMessageText(mActivationController.GetRobotActivation().errorCode));
                    InfoShowConnect.Instance.ShowPrompt(3,
                        () =>
                        {
                            isReTest = true;
                        },
                        () =>
                        {
                            mCoroutineTool.StopAllCoroutines();
                        });
                    while (!isReTest)
                    {
                        yield return 0;
                    }
                }
                if (mActivationController.GetRobotActivation().errorCode == RMActivationErrorCode.ServerRequestParamError)
                {
                    InfoShow.ShowPrompt(GetMessageText(mActivationController.GetRobotActivation().errorCode));
                    InfoShowConnect.Instance.ShowPrompt(3,
                        () =>
                        {
                            isReTest = true;
                        },
                        () =>
                        {
                            mCoroutineTool.StopAllCoroutines();
                        });
                    while (!isReTest)
                    {
                        yield return 0;
                    }
                }
                if (mActivationController.GetRobotActivation().errorCode == RMActivationErrorCode.ServerUnknownError)
                {
                    InfoShow.ShowPrompt(GetMessageText(mActivationController.GetRobotActivation().errorCode));
                    InfoShowConnect.Instance.ShowPrompt(3,
                        () =>
                        {
                            isReTest = true;
                        },
                        () =>
                        {
                            mCoroutineTool.StopAllCoroutines();
                        });

                    while (!isReTest)
                    {
                        yield return 0;
                    }
                }
                // Any other non-None code is only logged; without a retry the loop ends and the
                // flow goes on to robot activation with that code still set.
                if (mActivationController.GetRobotActivation().errorCode != RMActivationErrorCode.None)
                {
                    Debuger.LogError("Server Activation Info : " + mActivationController.GetRobotActivation().errorCode);
                }
            }
        }


        /// <summary>
        /// 激活校验
        /// </summary>
        /// <returns></returns> 
        IEnumerator Activation()
        {
            // First phase: after four seconds it checks the robot connection, and if it is missing
            // prompt 5 offers only a retry that opens the Wi‑Fi settings.
            bool isReTest = true;
            while (isReTest)
            {
                isReTest = false;
                InfoShowConnect.Instance.ShowPrompt(4);
                yield return new WaitForSeconds(4f);
                if (!mController.IsConnect())
                {
                    InfoShowConnect.Instance.ShowPrompt(5, () =>
                    {
                        BRIRERELControllerManager.Instance().GetNativeController().OpenSettingsView(BRIRERELOpenAppSettingPage.Wifi);
                        isReTest = true;
                    }, null);
                    while (!isReTest)
                    {
                        yield return 0;
                    }
                }
            }
            // Second phase: starts robot activation and polls its completed flag every 0.1 s.
            isReTest = true;
            while (isReTest)
            {
                isReTest = false;
                mActivationController.GetRobotActivation().StartRobotActivate();
                InfoShowConnect.Instance.ShowPrompt(4);
                while (!mActivationController.GetRobotActivation().isRobotActivateCompleted)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                // A timeout gives a prompt with only a retry, since its cancel callback is null.
                if (mActivationController.GetRobotActivation().errorCode == RMActivationErrorCode.RobotActivateTimeout)
                {
                    Debuger.Log("激活失败：" + GetMessageText(RMActivationErrorCode.RobotActivateTimeout));
                    InfoShowConnect.Instance.ShowPrompt(7, () =>
                    {
                        isReTest = true;
                    }, null);
                    while (!isReTest)
                    {
                        yield return null;
                    }
                }
                // Failure, bad data or a swapped robot give prompt 8, where the user can retry or
                // stop the whole flow.
                if (mActivationController.GetRobotActivation().errorCode == RMActivationErrorCode.RobotActivateFailed || mActivationController.GetRobotActivation().errorCode == RMActivationErrorCode.RobotActivateDataError || mActivationController.GetRobotActivation().errorCode == RMActivationErrorCode.RobotChanged)
                {
                    Debuger.Log("激活失败：" + GetMessageText(RMActivationErrorCode.RobotActivateTimeout));
                    InfoShowConnect.Instance.ShowPrompt(8, () =>
                    {
                        isReTest = true;
                    }, () =>
                    {
                        mCoroutineTool.StopAllCoroutines();
                    });
                    while (!isReTest)
                    {
                        yield return null;
                    }
                }
            }

            // Success waits for the user to confirm prompt 6 before reporting guidance step 2 and
            // sending the analytics event with the serial number.
            bool isFinish = false;
            InfoShowConnect.Instance.ShowPrompt(6, () =>
            {
                isFinish = true;
            }, null);
            while (!isFinish)
            {
                yield return 0;
            }
            Debuger.Log("激活成功！");
            EventMachine.SendEvent(CommonEventID.Event_GuidanceStep, "DeviceActivation", 2);
            Dictionary<string, string> client = new Dictionary<string, string>();
            string sn = mActivationController.GetRobotActivation().SerialNumber;
            client.Add("sn", sn);
            EventMachine.SendEvent(CommonEventID.Event_AnalyticEventWithDict, "rm_app_robot_activate", client);
        }

        /// <summary>
        /// 获取提示信息
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        string GetMessageText(RMActivationErrorCode errorCode)
        {
            // Maps each activation error to its localized message; Unknown and any code not
            // listed, such as None, share the last message.
            switch (errorCode) {
            case RMActivationErrorCode.ServerActivateFailed:
                return Languages.GetTextByKey("deviceActivation_message1");
            case RMActivationErrorCode.ServerNotReachable:
                return Languages.GetTextByKey("deviceActivation_message2");
            case RMActivationErrorCode.ServerRequestParamError:
                return Languages.GetTextByKey("deviceActivation_message3");
            case RMActivationErrorCode.ServerResponseDataError:
                return Languages.GetTextByKey("deviceActivation_message4");
            case RMActivationErrorCode.ServerUnknownError:
                return Languages.GetTextByKey("deviceActivation_message5");
            case RMActivationErrorCode.ServerActivating:
                return Languages.GetTextByKey("deviceActivation_message6");
            case RMActivationErrorCode.RobotActivateFailed:
                return Languages.GetTextByKey("deviceActivation_message7");
            case RMActivationErrorCode.RobotActivateDataError:
                return Languages.GetTextByKey("deviceActivation_message8");
            case RMActivationErrorCode.RobotChanged:
                return Languages.GetTextByKey("deviceActivation_message9");
            case RMActivationErrorCode.RobotActivating:
                return Languages.GetTextByKey("deviceActivation_message10");
            case RMActivationErrorCode.RobotActivateTimeout:
                return Languages.GetTextByKey("deviceActivation_message11");
            case RMActivationErrorCode.ActivationResultNotExist:
                return Languages.GetTextByKey("deviceActivation_message12");
            case RMActivationErrorCode.ActivationRequestNotExist:
                return Languages.GetTextByKey("deviceActivation_message13");
            case RMActivationErrorCode.Unknown:
                return Languages.GetTextByKey("deviceActivation_message14");
            default:
                return Languages.GetTextByKey("deviceActivation_message14");
            }

        }
    }
}
