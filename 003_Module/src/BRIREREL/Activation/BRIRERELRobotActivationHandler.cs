/*
 * Relays robot activation between the robot and an activation server. A request that arrives
 * through the native bridge is posted to the server as a signed HTTP form POST, and the server's
 * result is sent back to the robot. OnEventCallback receives native events, stores the serial
 * number, and dispatches requests and status reports onto the main thread. Callers drive the
 * foreground flow with StartServerActivate and then StartRobotActivate, and poll errorCode and the
 * two completion flags. The background flow keeps each serial number's request and result in a
 * JSON cache in player prefs, resends pending requests when the network returns, and reports
 * progress through OnOfflineActivateStatusChanged.
 */
using BRIREREL.Robot.Service.Internal;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using Base.AppService;
using ValnoRex;
using BRIRERELThreading = ValnoRex.BRIRERELThreading;
using Base.TOOL;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Events;
using Newtonsoft.Json;
using COMMON;

namespace BRIREREL.Activation
{
    public class BRIRERELRobotActivationHandler : IEventHandler
    {
        /// <summary>
        /// Player-prefs key under which SaveToCache stores the whole m_Cache dictionary as one JSON
        /// string and LoadFromCache reads it back.
        /// </summary>
        private const string ACTIVATION_CACHE_KEY = "5ef31196-526f-11e8-9c2d-fa7ae01bbebc";
        /// <summary>
        /// Set only by RecvSerialNumber events. Each flow refuses to start, or ignores robot
        /// status, while it is null or empty. Server replies compare their tag against it to decide
        /// whether they belong to the robot currently connected.
        /// </summary>
        private string m_CurrentSerialNumber;
        /// <summary>
        /// Foreground server result. StartServerActivate clears it, OnServerActivateSucceeded fills
        /// it, and StartRobotActivate requires it to be non-empty.
        /// </summary>
        private string m_CurrentActivationResult;
        /// <summary>
        /// Background store keyed by serial number. An entry with an empty result is still waiting
        /// for the server. An entry with a result is replayed to the robot when the same request
        /// arrives again. LoadFromCache may replace the whole dictionary.
        /// </summary>
        private Dictionary<string, BRIRERELActivationMessage> m_Cache = new Dictionary<string, BRIRERELActivationMessage>();

        /// <summary>
        /// Server requests in flight. Their Tag holds the serial number, so StartServerActivation
        /// can keep it to one request per serial number. OnHttpServiceCompleted removes each entry
        /// when its request finishes.
        /// </summary>
        private List<BRIRERELHttpService> mHttpServices = new List<BRIRERELHttpService>();
        private CoroutineTool mCoroutineTool;
        /// <summary>
        /// Handle of the running ActivateTimeoutTimer, kept so a status report or a cancel can stop
        /// it early.
        /// </summary>
        private Coroutine mCoroutine;
        /// <summary>
        /// Selects which flow handles the robot statuses and server replies that follow. It starts
        /// true, a RequestForegroundActivate status sets it to true, and DoBackgroundActivation
        /// sets it to false.
        /// </summary>
        private bool m_IsMainActivation = true;

        /// <summary>
        /// Built lazily on the first call to GetErrorDesc.
        /// </summary>
        private Dictionary<int, string> m_ErrorDict;

        /// <summary>
        /// The cache is loaded before the reachability call at the end, because that call with
        /// reachable true immediately resends every cached request whose result is still empty. The
        /// app version is also sent to the native side here through SetAPPVersion.
        /// </summary>
        public BRIRERELRobotActivationHandler()
        {
            mCoroutineTool = CoroutineTool.CreateCoroutineTool("BRIRERELRobotActivationHandler");
            LoadFromCache();
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.BRIRERELActivationEventType);

            BRIRERELUnityEvent regEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.BRIRERELActivationEventType);
            string version = Application.version;
            regEvent.ResetSubType((uint)BRIRERELActivationEventSubTypes.SetAPPVersion);
            BRIRERELUnityBridge.Instance().SendEvent(regEvent, version, 0);

            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnServerReachabilityChanged;
            // Called once with the current state, so a request cached in an earlier session is
            // resent at startup when the network is already up rather than waiting for the next
            // change.
            OnServerReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);
        }

        /// <summary>
        /// Undoes the constructor's subscriptions and deletes the coroutine tool. After this the
        /// handler receives no native events or reachability changes.
        /// </summary>
        public void Destroy()
        {
            CoroutineTool.DeleteCoroutineTool(mCoroutineTool);
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged -= OnServerReachabilityChanged;
            BRIRERELUnityBridge.Instance().UnregisterEventHandler(this);
            BRIRERELServiceManager.Instance.Command.StopListening(this);
        }

        /// <summary>
        /// Raised with the serial number when the robot asks for foreground activation, except
        /// while errorCode is RobotActivating.
        /// </summary>
        public event Action<string> OnRecvRobotActivationRequest;
        /// <summary>
        /// Raised through UpdateOfflineActivateStatus. StartServerActivation and
        /// OnServerActivateSucceeded raise it in either flow, while every other caller raises it
        /// only when m_IsMainActivation is false.
        /// </summary>
        public event Action<BRIRERELOfflineActivateStatus, string> OnOfflineActivateStatusChanged;
                
        /// <summary>
        /// Polled after StartServerActivate. It is false while the server step runs, and becomes
        /// true on success, on failure for the current serial number, on an early return, or on
        /// cancel; errorCode then tells which.
        /// </summary>
        public bool isServerActivateCompleted
        {
            get;
            internal set;
        }

        /// <summary>
        /// Polled after StartRobotActivate. It becomes true on a robot status report, on the
        /// 5-second timeout, on an early return, or on cancel.
        /// </summary>
        public bool isRobotActivateCompleted
        {
            get;
            internal set;
        }

        /// <summary>
        /// Also serves as the state of the foreground flow. ServerActivating and RobotActivating
        /// mark the step in progress, and each Start method checks them so it does not overlap the
        /// other step or itself.
        /// </summary>
        public RMActivationErrorCode errorCode { get; set; }


        /// <summary>
        /// A call made while the robot step runs only marks the server step complete and leaves
        /// errorCode unchanged. A repeat call while the server step runs is ignored. Otherwise the
        /// native side is asked to activate through ActivateServer, and completion is later set by
        /// OnServerActivateSucceeded or OnServerActivateFailed.
        /// </summary>
        public void StartServerActivate()
        {
            if (errorCode == (RMActivationErrorCode.RobotActivating))
            {
                isServerActivateCompleted = true;
                return;
            }else if (errorCode == (RMActivationErrorCode.ServerActivating))
            {
                return;
            }

            errorCode = RMActivationErrorCode.ServerActivating;
            isServerActivateCompleted = false;

            if (String.IsNullOrEmpty(m_CurrentSerialNumber))
            {
                isServerActivateCompleted = true;
                errorCode = RMActivationErrorCode.ActivationRequestNotExist;
                return;
            }
            Debug.Log("[RDK] RobotActivation: User Send Activation Request To Server ");
            // Cleared so StartRobotActivate cannot send a result from an earlier run before the
            // new server reply arrives.
            m_CurrentActivationResult = null;
            BRIRERELUnityEvent activateEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.BRIRERELActivationEventType,
                (uint)BRIRERELActivationEventSubTypes.ActivateServer);
            BRIRERELUnityBridge.Instance().SendEvent(activateEvent);
        }

        /// <summary>
        /// Uses the same guards as StartServerActivate, with the roles of the two steps swapped. It
        /// needs both a serial number and a server result, sends that result to the robot, and then
        /// waits for a RobotActivateStatus event, which UpdateActivationStatus applies.
        /// </summary>
        public void StartRobotActivate()
        {
            if (errorCode == (RMActivationErrorCode.ServerActivating))
            {
                isRobotActivateCompleted = true;
                return;
            }
            else if (errorCode == (RMActivationErrorCode.RobotActivating))
            {
                return;
            }

            errorCode = RMActivationErrorCode.RobotActivating;
            isRobotActivateCompleted = false;
            if (String.IsNullOrEmpty(m_CurrentSerialNumber))
            {
                errorCode = RMActivationErrorCode.ActivationRequestNotExist;
                isRobotActivateCompleted = true;
                return;
            }

            if (String.IsNullOrEmpty(m_CurrentActivationResult))
            {
                errorCode = RMActivationErrorCode.ActivationResultNotExist;
                isRobotActivateCompleted = true;
                return;
            }
            Debug.Log("[RDK] RobotActivation: User Send Activation Result To Device ");
            DoRobotActivateWithResult(m_CurrentActivationResult);
            // Started after the result is sent. If no status report ends the step within 5
            // seconds, ActivateTimeoutTimer sets RobotActivateTimeout.
            mCoroutine = mCoroutineTool.StartCoroutine(ActivateTimeoutTimer());
        }

        /// <summary>
        /// Resets errorCode to None and marks both steps complete so pollers stop waiting. It then
        /// stops the timeout and sends ActivateCancel to the native side. HTTP requests already in
        /// flight are left running, and their replies are still handled when they arrive.
        /// </summary>
        public void CancelRobotActivate()
        {
            errorCode = RMActivationErrorCode.None;
            isRobotActivateCompleted = true;
            isServerActivateCompleted = true;
            if (mCoroutine != null)
            {
                mCoroutineTool.StopCoroutine(mCoroutine);
                mCoroutine = null;
            }
            BRIRERELUnityEvent activateEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.BRIRERELActivationEventType,
                (uint)BRIRERELActivationEventSubTypes.ActivateCancel);
            BRIRERELUnityBridge.Instance().SendEvent(activateEvent, null, 0);
            Debug.Log("[RDK] RobotActivation: Cancel Activate... ");
        }

        /// <summary>
        /// Returns null until the first RecvSerialNumber event has arrived.
        /// </summary>
        public string GetSerialNumber()
        {
            Debug.Log("[RDK] RobotActivation: GetSerialNumber SN = " + m_CurrentSerialNumber);
            return m_CurrentSerialNumber;
        }

        /// <summary>
        /// This method, SetFirmwarePackageVersion and SetProductType only forward their string to
        /// the native side under their own subtype, and keep no local state.
        /// </summary>
        public void SetUserToken(string token)
        {
            Debug.Log("RobotActivation: SetUserToken");
            BRIRERELUnityEvent activateEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.BRIRERELActivationEventType,
                (uint)BRIRERELActivationEventSubTypes.SetUserToken);
            BRIRERELUnityBridge.Instance().SendEvent(activateEvent, token, 0);

        }
        public void SetFirmwarePackageVersion(string version)
        {
            Debug.Log("[RDK] RobotActivation: SetFirmwarePackageVersion " + version);
            BRIRERELUnityEvent activateEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.BRIRERELActivationEventType,
                (uint)BRIRERELActivationEventSubTypes.SetFirmwareVersion);
            BRIRERELUnityBridge.Instance().SendEvent(activateEvent, version, 0);
        }

        public void SetProductType(string productType)
        {
            Debug.Log("[RDK] RobotActivation: SetProductType " + productType);
            BRIRERELUnityEvent activateEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.BRIRERELActivationEventType,
                (uint)BRIRERELActivationEventSubTypes.SetProduceType);
            BRIRERELUnityBridge.Instance().SendEvent(activateEvent, productType, 0);
        }
        /// <summary>
        /// Applies a status reported by the robot, and does nothing until a serial number is known.
        /// RequestForegroundActivate switches to the foreground flow. In the foreground flow, any
        /// other status counts only while errorCode is RobotActivating, that is after
        /// StartRobotActivate; at other times it is dropped. In the background flow, every other
        /// status ends the offline process.
        /// </summary>
        private void UpdateActivationStatus(RMActivationStatus status)
        {
            if (String.IsNullOrEmpty(m_CurrentSerialNumber))
            {
                Debug.Log("[RDK] RobotActivation: Update Activation Status, SN is Empty, Skip handle status " +
                          status);
                return;
            }

            Debug.Log("[RDK] RobotActivation: Update Activation Status " + status);
            if (status == RMActivationStatus.RequestForegroundActivate)
            {
                // This removes the entry from memory only. Player prefs still hold it until the
                // next SaveToCache.
                if (m_Cache.ContainsKey(m_CurrentSerialNumber))
                {
                    m_Cache.Remove(m_CurrentSerialNumber);
                }

                m_IsMainActivation = true;
                // Not raised while a result is already being sent to the robot, so listeners are
                // not prompted again during that step.
                if (errorCode != RMActivationErrorCode.RobotActivating && OnRecvRobotActivationRequest != null)
                {
                    Debug.Log("[RDK] RobotActivation: OnRecvRobotActivationRequest SN = " + m_CurrentSerialNumber);
                    OnRecvRobotActivationRequest(m_CurrentSerialNumber);
                }
            }
            else
            {
                if (m_IsMainActivation)
                {
                    if (errorCode == RMActivationErrorCode.RobotActivating)
                    {
                        // Maps robot status to the final error code. For example, 2 gives None, 5
                        // gives RobotActivateDataError, 4 gives RobotActivateFailed and 3 gives
                        // RobotChanged. Any other int cast from the native payload, such as 7,
                        // gives Unknown.
                        if (status == RMActivationStatus.RobotActivateSucceeded)
                        {
                            errorCode = RMActivationErrorCode.None;
                        }
                        else if (status == RMActivationStatus.ActivationDataInvalid)
                        {
                            errorCode = RMActivationErrorCode.RobotActivateDataError;
                        }
                        else if (status == RMActivationStatus.RobotActivateFailed)
                        {
                            errorCode = RMActivationErrorCode.RobotActivateFailed;
                        }
                        else if (status == RMActivationStatus.ActivateTargetChanged)
                        {
                            errorCode = RMActivationErrorCode.RobotChanged;
                        }
                        else
                        {
                            errorCode = RMActivationErrorCode.Unknown;
                        }

                        // Stopping the timer here keeps ActivateTimeoutTimer from replacing this
                        // final code; the timer also checks isRobotActivateCompleted before it
                        // writes.
                        isRobotActivateCompleted = true;
                        if (mCoroutine != null)
                        {
                            mCoroutineTool.StopCoroutine(mCoroutine);
                            mCoroutine = null;
                        }
                    }
                }
                else
                {
                    if (status == RMActivationStatus.RobotActivateSucceeded)
                    {
                        // The entry is dropped once the robot confirms activation, and the cache
                        // is written only if an entry existed.
                        if (m_Cache.ContainsKey(m_CurrentSerialNumber))
                        {
                            m_Cache.Remove(m_CurrentSerialNumber);
                            SaveToCache();
                        }
                        UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSuccess,
                            "Robot: Activate Success, SN = " + m_CurrentSerialNumber);
                    }
                    else if (status == RMActivationStatus.RobotActivateFailed)
                    {
                        UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateFailed,
                            "Robot: Activate Failed, SN = " + m_CurrentSerialNumber);
                    }
                    else
                    {
                        UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateFailed,
                            "Robot: Activate Failed, Status = " + status);
                    }
                }
            }
        }

        //Handle active action from driver library (mcu)
        private void DoForegroundActivation(string request)
        {
            // Writes nothing to the cache, because the foreground flow keeps its result in
            // m_CurrentActivationResult. If a request for this serial number is already in flight,
            // StartServerActivation returns without sending another.
            StartServerActivation(m_CurrentSerialNumber, request);             
        }

        //Handle activation request from driver library (mcu)
        private void DoBackgroundActivation(string request)
        {
            // Set first, so the robot statuses and server replies that follow take the background
            // branches.
            m_IsMainActivation = false;
            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvRequest,
                "Robot: Recv Activate Request, SN = " + m_CurrentSerialNumber);
            Debug.Log("[RDK] RobotActivation: Do Background Activation, SN = " + m_CurrentSerialNumber);
            if (m_Cache.ContainsKey(m_CurrentSerialNumber))
            {
                BRIRERELActivationMessage message = m_Cache[m_CurrentSerialNumber];
                // The same request with a stored result is answered from the cache without
                // contacting the server. For example, if the robot sends request R and the cache
                // holds R with result X, then X is sent straight back. A different request
                // replaces the old one and clears its result, so the server is asked again.
                if (message.request == request)
                {
                    // The same request whose result is still empty falls through to the server
                    // call below.
                    if (!String.IsNullOrEmpty(message.result))
                    {
                        DoRobotActivateWithResult(message.result);
                        return;
                    }
                }
                else
                {
                    message.request = request;
                    message.result = "";
                    SaveToCache();
                }
            }
            else
            {
                BRIRERELActivationMessage message = new BRIRERELActivationMessage();
                message.request = request;
                message.result = "";
                m_Cache[m_CurrentSerialNumber] = message;
                SaveToCache();
            }

            // When the network is down, the request stays cached with an empty result, and
            // OnServerReachabilityChanged sends it once connectivity returns.
            if (BRIRERELNetworkManager.DefaultManager().InternetReachable)
            {
                StartServerActivation(m_CurrentSerialNumber, request);             
            }
        }

        /// <summary>
        /// Each payload is copied out of the native pointer here, and only that managed copy is
        /// captured by the lambda that runs later on the main thread. Events of other types, and
        /// subtypes not listed here, are ignored.
        /// </summary>
        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr data, int length, ulong tag)
        {
            BRIRERELUnityEventType type = e.Type;
            if (type == BRIRERELUnityEventType.BRIRERELActivationEventType)
            {
                BRIRERELActivationEventSubTypes activationSubType = (BRIRERELActivationEventSubTypes)e.SubType;
                switch (activationSubType)
                {
                    case BRIRERELActivationEventSubTypes.RequestForegroundActivation:
                        //call dispatch to avoid long native call
                        string request = BRIRERELTextCoding.StringFromPtr(data);
                        BRIRERELThreading.DispatchOnMainThread(() => {
                            DoForegroundActivation(request);
                        });
                        break;
                    case BRIRERELActivationEventSubTypes.RequestBackgroundActivation:
                        string request2 = BRIRERELTextCoding.StringFromPtr(data);
                        BRIRERELThreading.DispatchOnMainThread(() =>
                        {
                            DoBackgroundActivation(request2);
                        });
                        break;
                    case BRIRERELActivationEventSubTypes.RecvSerialNumber:
                        // Stored immediately rather than dispatched, so main-thread work queued
                        // after this event already sees the new serial number.
                        m_CurrentSerialNumber = BRIRERELTextCoding.StringFromPtr(data);
                        Debug.Log("[RDK] RobotActivation: RecvActiationSerialNumber SN = " + m_CurrentSerialNumber);
                        break;
                    case BRIRERELActivationEventSubTypes.RobotActivateStatus:
                        // The payload is a 32-bit int cast to RMActivationStatus without a range
                        // check. Values outside 1 to 5 reach UpdateActivationStatus and take its
                        // Unknown or failed branches.
                        int p = Marshal.ReadInt32(data);
                        RMActivationStatus s = (RMActivationStatus)p;
                        BRIRERELThreading.DispatchOnMainThread(() =>
                        {
                            UpdateActivationStatus(s);
                        });
                        break;
                    // The int is only forwarded as a factory event on the main thread; this
                    // handler keeps none of it.
                    case BRIRERELActivationEventSubTypes.CrossActivateResult:
                        int val = Marshal.ReadInt32(data);
                        BRIRERELThreading.DispatchOnMainThread(() =>
                        {
                            EventMachine.SendEvent(Module.RobotFactory.System.FactoryEventID.Event_CrossActivateResult, val);
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// Losing the network does nothing. When the network returns, every cached request without
        /// a result is sent, for every serial number and not only the current one. Entries that
        /// already hold a result are not resent, and requests already in flight are skipped by
        /// StartServerActivation.
        /// </summary>
        public void OnServerReachabilityChanged(bool reachable)
        {

            Debug.Log("[RDK] RobotActivation: Server Reachable Changed: " + reachable.ToString());
            if (reachable)
            {
                foreach (var item in m_Cache)
                {
                    if (String.IsNullOrEmpty(item.Value.result))
                    {
                        StartServerActivation(item.Key, item.Value.request);
                    }
                }
            }
        }

        /// <summary>
        /// Shared by both flows, but only the background flow reports progress here. The robot
        /// answers later with a RobotActivateStatus event.
        /// </summary>
        private void DoRobotActivateWithResult(string result)
        {
            if (!m_IsMainActivation)
            {
                UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSendResult,
                    "Robot: Send Activate Result To Device, SN = " + m_CurrentSerialNumber);
            }
            Debug.Log("[RDK] RobotActivation: Send activation Result to robot = " + result);
            BRIRERELUnityEvent resultEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.BRIRERELActivationEventType,
                (uint)BRIRERELActivationEventSubTypes.DoActivation);
            BRIRERELUnityBridge.Instance().SendEvent(resultEvent, result, 0);
        }

        /// <summary>
        /// Computes HMAC-SHA1 over "data=" plus info, using the HTTP access key from the keychain;
        /// key and text are both ASCII-encoded. The 20-byte digest becomes 40 uppercase hex
        /// characters, because BitConverter produces "0A-1B-…" and Replace strips the dashes.
        /// </summary>
        private string GetHMAC(string info)
        {
            // 获取秘钥
            string key = BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELKeyChainIndex_HTTP_Access);
            // The signed text matches the form body, which sends the request under the parameter
            // name data.
            string KEY = "data=" + info;
            HMACSHA1 myhmac = new HMACSHA1(Encoding.ASCII.GetBytes(key));
            byte[] digest = myhmac.ComputeHash(Encoding.ASCII.GetBytes(KEY));
            return BitConverter.ToString(digest).Replace("-", "").ToUpper();
        }

        /// <summary>
        /// Sends one form-encoded POST per serial number. Tag carries the serial number so
        /// OnHttpServiceCompleted can route the reply, and the service stays in mHttpServices until
        /// it completes.
        /// </summary>
        private void StartServerActivation(string sn, string request)
        {
            // A request for this serial number is already in flight, so nothing is sent. This
            // stops reconnect retries and repeated robot requests from creating duplicates.
            foreach (BRIRERELHttpService service in mHttpServices)
            {
                if (service.Tag == sn)
                {
                    return;
                }
            }

            Dictionary<string, string> param = new Dictionary<string, string>();
            param["data"] = request;

            string signature = GetHMAC(request);
            Debug.Log("[RDK] RobotActivation: Start Server Activation SN = " + sn + "  Request = " + request + "  Signature = " + signature);
            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateSendRequest,
                "Robot: Send Activate Request To Server, SN = " + m_CurrentSerialNumber);
            BRIRERELHttpService httpService = new BRIRERELHttpService(
                BRIRERELServerURLManager.defaultManager().GetURLString(BRIRERELServerURL.RobotActivation, NetworkConst.isDebug));
            httpService.SendParams = param;
            httpService.Tag = sn;
            httpService.ContentType = "application/x-www-form-urlencoded";
            httpService.Signature = GetHMAC(request);
            httpService.Method = "POST";
            httpService.OnHttpCompleted += OnHttpServiceCompleted;
            httpService.Start();
            mHttpServices.Add(httpService);

        }

        /// <summary>
        /// The service is destroyed and removed first, so a new request for the same serial number
        /// can start again. A body with status "200" and a message key succeeds with that message
        /// as the result; a 200 body without a message key ends here with no callback. Any other
        /// numeric status gives ServerRequestParamError; for example, {"status":"1107"} passes the
        /// GetErrorDesc text for 1107. A missing status key, a null body, non-JSON or a non-numeric
        /// status gives ServerResponseDataError.
        /// </summary>
        private void OnHttpServiceCompleted(BRIRERELHttpService service, BRIRERELHttpError error, string message)
        {
            Debug.Log("[RDK] RobotActivation: Http Completed With Result: " + message + "  Error: " + error);

            service.Destroy();
            if (mHttpServices.Contains(service))
            {
                mHttpServices.Remove(service);
            }

            if (error == BRIRERELHttpError.None && !String.IsNullOrEmpty(message))
            {
                try
                {
                    Dictionary<string, string> responseData =
                        JsonConvert.DeserializeObject<Dictionary<string, string>>(message);
                    if (responseData != null)
                    {
                        if (responseData.ContainsKey("status"))
                        {
                            string status = responseData["status"];
                            int code = Int32.Parse(status);
                            if (code == 200)
                            {
                                Debug.Log("[RDK] RobotActivation: Server Activation Response Parse Succeeded: " +
                                          message + " SN = " + service.Tag);
                                if (responseData.ContainsKey("message"))
                                {
                                    string result = responseData["message"];
                                    OnServerActivateSucceeded(service.Tag, result);
                                }
                            }
                            else
                            {
                                Debug.Log("[RDK] RobotActivation: Server Activation Response Parse Error: " +
                                          "status = " + status + " message = " + message + " SN = " + service.Tag);
                                OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerRequestParamError,
                                    GetErrorDesc(code));
                            }
                        }
                        else
                        {
                            Debug.Log(
                                "[RDK] RobotActivation: Server Activation Response Not contain status key !!! " +
                                message + " SN = " + service.Tag);
                            OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerResponseDataError,
                                "Server Activation Response Not contain status key ");
                        }
                    }
                    else
                    {
                        Debug.Log("[RDK] RobotActivation: Server activation response parse error, null!");
                        OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerResponseDataError,
                            "Server activation response parse error, null!");
                    }
                }
                catch (Exception)
                {
                    Debug.Log("[RDK] RobotActivation: Server activation response parse error, Not json data! SN = " +
                        service.Tag + "  Message = " + message);
                    OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerResponseDataError,
                        "Server activation response parse error, Not json data!");
                }
            }
            else
            {
                Debug.Log("[RDK] RobotActivation: Server Activation Response Error: " + message + " SN = " + service.Tag);
                // Transport errors are mapped by kind: ServerError gives ServerActivateFailed,
                // NetworkError gives ServerNotReachable, and anything else gives
                // ServerUnknownError.
                if (error == BRIRERELHttpError.ServerError)
                {
                    OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerActivateFailed, message);
                }
                else if (error == BRIRERELHttpError.NetworkError)
                {
                    OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerNotReachable, message);
                }
                else
                {
                    OnServerActivateFailed(service.Tag, RMActivationErrorCode.ServerUnknownError, message);
                }
            }
        }

        /// <summary>
        /// A foreground reply for the current robot stores the result for StartRobotActivate and
        /// ends the server step. Any other reply, from the background flow or for a serial number
        /// that is no longer current, is written into its cache entry if one exists. It is sent to
        /// the robot right away only when its serial number is still current; otherwise it waits
        /// until that robot repeats the same request.
        /// </summary>
        private void OnServerActivateSucceeded(string sn, string result)
        {
            UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvResult,
                "Robot: Recv Activate Result From Server, SN = " + sn);
            bool isCurrentActivation = m_CurrentSerialNumber == sn;
            if (m_IsMainActivation && isCurrentActivation)
            {
                Debug.Log("[RDK] RobotActivation: Server Activate Succeeded!");
                m_CurrentActivationResult = result;
                errorCode = RMActivationErrorCode.None;
                isServerActivateCompleted = true;
            }
            else
            {
                if (m_Cache.ContainsKey(sn))
                {
                    m_Cache[sn].result = result;
                }
                SaveToCache();
                Debug.Log("[RDK] RobotActivation: Activation result Saved");

                if (isCurrentActivation)
                {
                    Debug.Log("[RDK] RobotActivation: Activation result is current activation");
                    DoRobotActivateWithResult(result);
                }
            }
        }

        /// <summary>
        /// In the foreground flow, only a failure for the current serial number sets errorCode and
        /// ends the server step; failures for other serial numbers are only logged. In the
        /// background flow, parameter and response-data errors delete the cache entry, so
        /// reconnects do not resend it. Network and server errors keep the entry with an empty
        /// result so it is retried.
        /// </summary>
        private void OnServerActivateFailed(string sn, RMActivationErrorCode code, string message)
        {
            Debug.Log("[RDK] " + "RobotActivation: OnServerActivateFailed SN = " + sn + "  ErrorCode = " + code +
                      "  Message = " + message);
            if (m_IsMainActivation)
            {
                if (sn == m_CurrentSerialNumber)
                {
                    errorCode = code;
                    isServerActivateCompleted = true;
                }
            }
            else
            {
                UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus.OfflineActivateRecvResult,
                    "Robot: Server Activate Failed, SN = " + sn + " Code = " + code + " Message = " + message);
                if (code == RMActivationErrorCode.ServerRequestParamError ||
                    code == RMActivationErrorCode.ServerResponseDataError)
                {
                    if (m_Cache.ContainsKey(sn))
                    {
                        m_Cache.Remove(sn);
                        SaveToCache();
                    }
                }
            }
        }

        /// <summary>
        /// A missing or empty stored string keeps the empty dictionary from the field initializer.
        /// A string that fails to parse is replaced with a new empty dictionary.
        /// </summary>
        private void LoadFromCache()
        {
            string cacheInfo = BRIRERELPlayerPrefs.GetString(ACTIVATION_CACHE_KEY);
            if (!string.IsNullOrEmpty(cacheInfo))
            {
                try
                {
                    m_Cache = JsonConvert.DeserializeObject<Dictionary<string, BRIRERELActivationMessage>>(cacheInfo);
                    Debug.Log("[RDK] RobotActivation: Load Cache Succeeded! Count = " + m_Cache.Count);
                }
                catch (Exception e)
                {
                    Debug.Log("[RDK] RobotActivation: Load Cache Failed! Error = " + e);
                    m_Cache = new Dictionary<string, BRIRERELActivationMessage>();
                }
            }
        }

        /// <summary>
        /// Writes the whole dictionary each time and flushes it with Save, so pending requests
        /// survive a restart for the startup retry in the constructor.
        /// </summary>
        private void SaveToCache()
        {
            if (m_Cache == null)
            {
                return;
            }

            string cacheInfo = JsonConvert.SerializeObject(m_Cache);
            BRIRERELPlayerPrefs.SetString(ACTIVATION_CACHE_KEY, cacheInfo);
            BRIRERELPlayerPrefs.Save();
            Debug.Log("[RDK] RobotActivation: Save To Cache Succeeded! Count = " + m_Cache.Count);
        }

        /// <summary>
        /// Builds the code-to-text table on first use and returns the text for the server status
        /// code. A code not in the table, such as 404, gives "Unknown Error(404)".
        /// </summary>
        private string GetErrorDesc(int code)
        {
            if (m_ErrorDict == null)
            {
                m_ErrorDict = new Dictionary<int, string>();
                m_ErrorDict[0] = "激活成功！";
                m_ErrorDict[1] = "服务器数据错误（1）！";
                m_ErrorDict[2] = "网络未连接（2）！";
                m_ErrorDict[3] = "请求服务器失败（3）!";
                m_ErrorDict[4] = "设备激活失败（4）!";
                m_ErrorDict[5] = "激活数据解析错误（5）!";
                m_ErrorDict[1000] = "信息不全（1000），激活失败";
                m_ErrorDict[1002] = "参数错误（1002），激活失败";
                m_ErrorDict[1003] = "信息不全（1003），激活失败";
                m_ErrorDict[1100] = "信息不全（1100），激活失败";
                m_ErrorDict[1101] = "信息不全（1101），激活失败";
                m_ErrorDict[1102] = "信息不全（1102），激活失败";
                m_ErrorDict[1103] = "信息不全（1103），激活失败";
                m_ErrorDict[1105] = "您的设备被禁止激活，请联系客服";
                m_ErrorDict[1106] = "该状态码未应用在APP激活（1106）";
                m_ErrorDict[1107] = "不支持该产品，请联系客服（1107）";
                m_ErrorDict[1108] = "手机号验证错误，请重启APP后重试（1108）";
                m_ErrorDict[1111] = "不支持的模块（1111）";
            }

            if (m_ErrorDict.ContainsKey(code))
            {
                return m_ErrorDict[code];
            }
            else
            {
                return "Unknown Error(" + code + ")";
            }
        }

        private void ShowMessageBox(string msg)
        {
        }

        /// <summary>
        /// Does nothing when no listener is subscribed.
        /// </summary>
        private void UpdateOfflineActivateStatus(BRIRERELOfflineActivateStatus status, string message)
        {
            if (OnOfflineActivateStatusChanged != null)
            {
                OnOfflineActivateStatusChanged(status, message);
            }
        }

        /// <summary>
        /// Waits 5 seconds and sets RobotActivateTimeout only if the step is still RobotActivating
        /// and not complete. A status report or a cancel that ended the step first leaves errorCode
        /// untouched; both of those also stop this coroutine through mCoroutine.
        /// </summary>
        private IEnumerator ActivateTimeoutTimer()
        {
            Debug.Log("[RDK] Start ActivateTimeoutTimer");
            yield return new WaitForSeconds(5);
            if ((errorCode == RMActivationErrorCode.RobotActivating) && !isRobotActivateCompleted)
            {
                errorCode = RMActivationErrorCode.RobotActivateTimeout;
                isRobotActivateCompleted = true;
            }

            Debug.Log("[RDK] Activate Timeout ...");
            yield return true;
        }

    }
}
