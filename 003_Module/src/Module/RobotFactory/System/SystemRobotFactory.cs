/*
 * Decides whether the signed-in account is a factory user and, if it is, raises the cross-activate
 * event when the robot connects. The factory whitelist is fetched as bulletin data when the
 * internet becomes reachable or a login succeeds. ParseFactoryWhiteListData rebuilds the list and
 * sets FactoryGlobalValue.isFactoryUser when the current account is in it. Both flags are loaded
 * from BRIRERELPlayerPrefs in start and written back whenever this class changes them; logout or
 * an invalid token clears both. The command itself is sent only by OnSendCrossActivate, and its
 * outcome comes back as Event_CrossActivateResult and is shown in a prompt.
 */
using System.Collections.Generic;
using Base.AppService;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using BRIREREL.Base.Service;
using BRIREREL.Features;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service.Internal;
using LOGIC;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Module.RobotFactory.System
{
    public class SystemRobotFactory : ISystem
    {
        /// <summary>
        /// Picked the same way as elsewhere, from GlobeValue.IsSimulator. stop must remove the
        /// listener from this same instance.
        /// </summary>
        private IControl mController;

        /// <summary>
        /// Accounts from the latest whitelist bulletin. The list is replaced, not appended to, on
        /// each parse that gets past the empty check and on logout.
        /// </summary>
        private List<string> FactoryWhiteList = new List<string>();
        private bool isRobotConnect = false; // 机器是否连接
        
        public void start()
        {
            // Any nonzero stored value counts as true.
            FactoryGlobalValue.isCrossActivate = BRIRERELPlayerPrefs.GetInt(FactoryGlobalValue.IsCrossActivateBRIRERELPlayerPrefsKey) != 0;
            FactoryGlobalValue.isFactoryUser = BRIRERELPlayerPrefs.GetInt(FactoryGlobalValue.isFactoryUserBRIRERELPlayerPrefsKey) != 0;
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.NativeSDK : ConnectMode.Telnet);
            
            EventMachine.Register(FactoryEventID.Event_SendCrossActivate,OnSendCrossActivate);
            EventMachine.Register(FactoryEventID.Event_CrossActivateResult, OnCrossActivateResult);
            EventMachine.Register(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
            EventMachine.Register(CommonEventID.Event_Logic_Logout,OnUserLogoutOrTokenInvaild);
            EventMachine.Register(CommonEventID.Event_Logic_TokenInvalid,OnUserLogoutOrTokenInvaild);
            
            mController.AddListener(BRIRERELKeys.ConnectionState, OnRobotConnect, this);
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged += OnReachabilityChanged;
            // Called once with the current reachability, so the fetch starts at once if the app is
            // already online.
            OnReachabilityChanged(BRIRERELNetworkManager.DefaultManager().InternetReachable);
        }

        public void stop()
        {
            EventMachine.Unregister(FactoryEventID.Event_SendCrossActivate,OnSendCrossActivate);
            EventMachine.Unregister(FactoryEventID.Event_CrossActivateResult, OnCrossActivateResult);
            EventMachine.Unregister(CommonEventID.Event_Logic_LoginSucess, OnLoginSucess);
            EventMachine.Unregister(CommonEventID.Event_Logic_Logout,OnUserLogoutOrTokenInvaild);
            EventMachine.Unregister(CommonEventID.Event_Logic_TokenInvalid,OnUserLogoutOrTokenInvaild);
            
            mController.RemoveListener(BRIRERELKeys.ConnectionState, OnRobotConnect, this);
            BRIRERELNetworkManager.DefaultManager().OnReachabilityChanged -= OnReachabilityChanged;
        }

        public void update()
        {
        }

        /// <summary>
        /// Acts only on a disconnected-to-connected change, raising Event_SendCrossActivate when
        /// both flags are set. Repeated true values do nothing more. A false value resets
        /// isRobotConnect, so the next connection triggers again.
        /// </summary>
        private void OnRobotConnect(params object[] args)
        {
            bool isConnect = (bool) args[0];
            if (!isRobotConnect && isConnect)
            {
                // Set before the event is raised, because OnSendCrossActivate refuses to send
                // while isRobotConnect is false.
                isRobotConnect = true;
                if (FactoryGlobalValue.isFactoryUser && FactoryGlobalValue.isCrossActivate)
                {
                    // 不中断工厂的免激活操作
                    EventMachine.SendEvent(FactoryEventID.Event_SendCrossActivate);
                }
            }

            isRobotConnect = isConnect; 
        }
        
        /// <summary>
        /// The event can also be raised from other code, so the same three checks are repeated
        /// here. This handler sends nothing while the robot is disconnected or either flag is
        /// false.
        /// </summary>
        private void OnSendCrossActivate(params object[] args)
        {
            // 机器人连接，并且是工厂的账号，并且进入了工厂模式 发送免激活指令
            if (isRobotConnect && FactoryGlobalValue.isFactoryUser && FactoryGlobalValue.isCrossActivate)
            {
                var order = new BRIRERELUnityEvent(BRIRERELUnityEventType.RCLOST, 12);
                // The command goes out through the Unity bridge rather than through mController.
                BRIRERELUnityBridge.Instance().SendEvent(order);
            }
        }
        
        /// <summary>
        /// Maps the result code to a prompt: 1 and 2 give the two failure texts, and any other
        /// value, including 0 or a negative number, is reported as success.
        /// </summary>
        private void OnCrossActivateResult(params object[] args)
        {
            int result = (int)args[0];
            string des;
            if (result == 1)
            {
                des = "免激活失败";
            }
            else if (result == 2)
            {
                des = "小车是激活状态，免激活失败";
            }
            else
            {
                des = "免激活成功";
            }

            InfoShow.ShowPrompt(des, null, "提示");
        }
        
        /// <summary>
        /// Fetches only when the app becomes reachable. Losing connectivity keeps the current list
        /// and flags.
        /// </summary>
        private void OnReachabilityChanged(bool reachable)
        {
            if (reachable)
            {
                BRIRERELBulletinManager.DefaultManager().FetchBulletinsData(FactoryGlobalValue.FactoryWhiteListNameSpace, ParseFactoryWhiteListData);
            }
        }

        /// <summary>
        /// Fetches again after login so the new account is checked against the list. isFactoryUser
        /// changes only when the fetch callback runs.
        /// </summary>
        private void OnLoginSucess(params object[] args)
        {
            BRIRERELBulletinManager.DefaultManager().FetchBulletinsData(FactoryGlobalValue.FactoryWhiteListNameSpace, ParseFactoryWhiteListData);
        }

        private void OnUserLogoutOrTokenInvaild(params object[] args)
        {
            // Both logout and an invalid token end in the same full reset.
            ClearData();
        }

        /// <summary>
        /// Resets the list and both flags in memory and in BRIRERELPlayerPrefs, so the next start
        /// also loads them as false.
        /// </summary>
        private void ClearData()
        {
            FactoryWhiteList = new List<string>();
            FactoryGlobalValue.isCrossActivate = false;
            FactoryGlobalValue.isFactoryUser = false;
            BRIRERELPlayerPrefs.SetInt(FactoryGlobalValue.IsCrossActivateBRIRERELPlayerPrefsKey, 0);
            BRIRERELPlayerPrefs.SetInt(FactoryGlobalValue.isFactoryUserBRIRERELPlayerPrefsKey, 0);
        }
        
        /// <summary>
        /// The expected shape, as the checks below require, is
        /// {"result":{"code":0},"data":{"FactoryWhiteList":{"k":["a","b"]}}}, where each inner
        /// value is a JSON array given directly or as a string. Null or empty input returns before
        /// anything is reset, so the previous list and flag are kept.
        /// </summary>
        private void ParseFactoryWhiteListData(string serverData)
        {
            Debug.Log("SystemRobotFactory:ParseFactoryWhiteListData: data:" + serverData);
            if (string.IsNullOrEmpty(serverData))
            {
                return;
            }
            // Reset before parsing, so any error return from here on leaves the account marked as
            // not a factory user.
            FactoryWhiteList = new List<string>();
            FactoryGlobalValue.isFactoryUser = false;
            BRIRERELPlayerPrefs.SetInt(FactoryGlobalValue.isFactoryUserBRIRERELPlayerPrefsKey, 0);
            
            JObject jsonObject = null;
            try
            {
                // The cast throws when the top level is not an object, such as an array, and that
                // is caught below in the same way as a syntax error.
                jsonObject = (JObject) JsonConvert.DeserializeObject(serverData);
            }
            catch (global::System.Exception e)
            {
                Debug.Log("SystemRobotFactory Parse Error: " + e.Message);
                return;
            }

            if (jsonObject == null)
            {
                return;
            }
            
            JToken token1 = jsonObject["result"];
            if (token1 == null)
            {
                return;
            }
            JToken jCode = token1["code"];
            // Only code 0 is accepted, as a number or a string. A missing code also counts as an
            // error, and any message is logged.
            if (jCode == null || jCode.ToString() != "0")
            {
                string message  = "error";
                if (token1["message"] != null)
                {
                    message = token1["message"].ToString();
                }
                Debug.Log("SystemRobotFactory Result Error: " + message);
                return;
            }
            JToken jData = jsonObject["data"];
            if (jData != null && jData.HasValues)
            {
                JToken token = null;
                // Only the FactoryWhiteList property of data is used; other properties are skipped
                // and the first match wins.
                foreach (JToken obj in jData.Children())
                {
                    if (obj is JProperty)
                    {
                        var property = obj as JProperty;
                        if (property.Name == FactoryGlobalValue.FactoryWhiteListNameSpace)
                        {
                            token = property.Value;
                            break;
                        }
                    }
                }

                if (token != null && token.HasValues)
                {
                    foreach (JToken obj in token.Children())
                    {
                        if (obj is JProperty)
                        {
                            var property = obj as JProperty;
                            Debug.Log("SystemRobotFactory Name = " + property.Name + "  Value = " + property.Value.ToString());
                            // Each entry is parsed in its own try, so one bad entry is logged and
                            // skipped while the rest are still added.
                            try
                            {
                                string itemValue = property.Value.ToString();
                                if (!string.IsNullOrEmpty(itemValue))
                                {
                                    JArray itemArray = JArray.Parse(itemValue);
                                    if (itemArray != null)
                                    {
                                        for (int j = 0; j < itemArray.Count; j++)
                                        {
                                            string valueItem = itemArray[j].ToString();
                                            // Empty items are dropped. Duplicates are kept, which
                                            // does not affect the membership check below.
                                            if(!string.IsNullOrEmpty(valueItem)) {
                                                FactoryWhiteList.Add(valueItem);
                                            }
                                        }
                                    }
                                }
                            }
                            catch (global::System.Exception e)
                            {
                                Debug.LogFormat("SystemRobotFactory[{0}] Parse Error: {1}", property.Name, e.Message);
                            }
                        }
                    }
                }
            }
            
            var userAccount = AccountManager.Instance.GetCurrentAccount();
            // Without a current account the list is kept, but isFactoryUser stays false.
            if (string.IsNullOrEmpty(userAccount))
            {
                return;
            }
            Debug.Log("SystemRobotFactory: OnLoginSucess: userAccount:" + userAccount);
            for (int i = 0; i < FactoryWhiteList.Count; i++)
            {
                // string.Equals is an ordinal, case-sensitive comparison, so "Abc" does not match
                // "abc".
                if (string.Equals(FactoryWhiteList[i], userAccount))
                {
                    Debug.Log("SystemRobotFactory: 该用户：" + userAccount + " 是工厂用户");
                    FactoryGlobalValue.isFactoryUser = true;
                    BRIRERELPlayerPrefs.SetInt(FactoryGlobalValue.isFactoryUserBRIRERELPlayerPrefsKey, 1);
                    return;
                }
            }
        }
    }
}
