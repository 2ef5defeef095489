/*
 * Filters robot exception codes and shows new ones as toasts. On start it loads a table of hex
 * code ranges into MessageEntity. It then listens on the controller for connection changes,
 * exception batches and working-device lists, and on EventMachine for a per-screen blacklist. Each
 * batch is filtered by the blacklist, a fixed unwanted list and the previous batch, reported to
 * analytics, limited to modules in the controller's working device list and shown by severity.
 * Losing the connection clears the previous batch, so codes show again after reconnecting.
 */
using System;
using System.Collections.Generic;
using Base.CONTROL;
using COMMON;
using BRIREREL;
using LOGIC;
using UnityEngine;
using UnityEngine.UI;

namespace Module.MessageCenter.System
{ 
    public class SystemMessageCenter : ISystem
    {
        private IControl mController;
        /// <summary>
        /// Each tuple is a start and end code read from the MessageTable resource; the same list is
        /// handed to MessageEntity's static field.
        /// </summary>
        private List<MyTuple<int, int>> scopeValues = new List<MyTuple<int, int>>();
        
        // 黑名单：当前界面需要屏蔽的异常
        private List<int> blackList;
        
        // 当前界面已经弹提示的异常
        private List<int> CurrentMessageIDs = new List<int>();

        private const int ServoInValidID = 4;
        
        // 不想要的异常消息：比如所有界面绑定失败的异常消息
        private List<int> NotWantToShow = new List<int>
        {
            0x03008201,0x03008202,0x01000010,0x01008004,0x0100C005,0x0100C00E, 0x0100C00F,0x18058001,0x18068001,
        };

        /// <summary>
        /// True when the latest batch held at least one type 3 code that passed the blacklist and
        /// unwanted filters, even if that code was not shown again.
        /// </summary>
        private bool HasErrorMsg;
        
        public void start()
        {
            // Loaded before the listeners are added, so the table is in place before any exception
            // batch is turned into MessageEntity objects.
            LoadMessageTable();
            
            mController = ControllerFactory.GetControl(COMMON.GlobeValue.IsSimulator ? ConnectMode.Simulator : ConnectMode.Usb);
            mController.AddListener(BRIRERELKeys.RobotIsConnect, OnRobotIsConnect, this);
            mController.AddListener(BRIRERELKeys.RobomasterSystemExceptions, OnRobomasterSystemExceptions, this);
            mController.AddListener(BRIRERELKeys.RobomasterSystemWorkingDevices, OnRobomasterSystemWorkingDevices, this);
            
            COMMON.EventMachine.Register(COMMON.CommonEventID.Event_MessageCenterBlackList, OnMessageCenterBlackList);
            
            // 对特殊产品屏蔽一些异常提示
            if (ProductIdentifyManager.defaultManager().ProductType == BRIRERELProductType.RMEDU)
            {
                NotWantToShow.Add(0x03008501);
            }
        }

        List<BRIRERELRobotDeviceType> WorkingDeviceList;

        List<BRIRERELRobotDeviceType> EDUOnlineModules = new List<BRIRERELRobotDeviceType>
        {
            BRIRERELRobotDeviceType.ESC, // 电机
            BRIRERELRobotDeviceType.Gimbal, // 云台
            BRIRERELRobotDeviceType.Battery, // 电池
            BRIRERELRobotDeviceType.Chassis, // 底盘
            BRIRERELRobotDeviceType.Arm, // 机械臂
            BRIRERELRobotDeviceType.Gripper, // 机械爪
            BRIRERELRobotDeviceType.LEDStrip, // 灯条
            BRIRERELRobotDeviceType.AI, // AI识别模块
            BRIRERELRobotDeviceType.RMVision1, // 视觉模块1
            BRIRERELRobotDeviceType.RMVision2, // 视觉模块2
            BRIRERELRobotDeviceType.Beast, // Beast模块
            BRIRERELRobotDeviceType.BeastMotor, // Beast电机
        };
        
        private static int MaxWorkingDevicesNum = 16;

        /// <summary>
        /// Removes the three controller listeners and the blacklist subscription added in start.
        /// </summary>
        public void stop()
        {
            COMMON.EventMachine.Unregister(COMMON.CommonEventID.Event_MessageCenterBlackList, OnMessageCenterBlackList);
            
            mController.RemoveListener(BRIRERELKeys.RobomasterSystemExceptions, OnRobomasterSystemExceptions, this);
            mController.RemoveListener(BRIRERELKeys.RobotIsConnect, OnRobotIsConnect, this);
            mController.RemoveListener(BRIRERELKeys.RobomasterSystemWorkingDevices, OnRobomasterSystemWorkingDevices, this);
        }

        public void update()
        {
        }
        

        private void OnRobotIsConnect(params object[] args)
        {
            var isConnect = (bool)args[0];
            if (!isConnect)
            {
                // 如果比赛机掉线，则需要清除状态
                CurrentMessageIDs = new List<int>(); 
                // With the previous batch cleared, every code in the next batch counts as new.
                COMMON.Toast.ClearCurrentResidentMessage();
            }
        }

        private void OnRobomasterSystemExceptions(params object[] args)
        {
            var messages = (List<int>)args[0];
            // 1.屏蔽黑名单和不想要的异常，
            // 2.本次定义的消息和上次的消息，若相同则只提示一次。
            // 3.这个接口的返回值有优先级,单个接口的优先级是:Robot数据>模块数据.
            Debug.Log("messagecenter----->:收到的消息长度:" + messages.Count);
            
            // This code raises Event_NeedDeviceAction before any filtering, although it is also in
            // NotWantToShow and so is never shown.
            if (messages.Contains(0x01000010))
            {
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_NeedDeviceAction);
            }
            
            HasErrorMsg = false;
            for (int i = 0; i < messages.Count; i++)
            {
                if (blackList != null && blackList.Count > 0 && blackList.Contains(messages[i]))
                {
                    Debug.Log("messagecenter----->黑名单:0x" + messages[i].ToString("X8"));
                    continue;
                }

                if (NotWantToShow.Contains(messages[i]))
                {
                    Debug.Log("messagecenter----->不想要的提示：0x" + messages[i].ToString("X8"));
                    continue;
                }

                var cellItem = new MessageEntity(messages[i]);

                if (cellItem.MessageType == 3)
                    HasErrorMsg = true;
                // CurrentMessageIDs holds the whole previous batch, so batches [A,B], then [B,C],
                // then [A] show A and B, then only C, then A again, because A was absent from the
                // batch before.
                if (CurrentMessageIDs.Contains(messages[i]))
                {
                    Debug.Log("messagecenter----->提示过的0x" + messages[i].ToString("X8"));
                    continue;
                }

                // 埋点
                Dictionary<string, string> eventMap = new Dictionary<string, string>();
                // Every new code that passes the filters is sent to analytics before the
                // working-device check, so codes from unlisted modules are still logged.
                eventMap.Add("msg_id", cellItem.MessageId);
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_AnalyticEventWithDict, "rm_app_robot_exception_msg", eventMap);

                //只提示添加设备列表里的异常
                //设备连接的状态信息产生的异常时间，会再异常消息提示完成后产生

                if(!mController.GetWorkingDeviceIDList().Contains((BRIRERELRobotDeviceType)cellItem.ModuleId)){
                    // Codes whose ModuleId, cast to a device type, is missing from the
                    // controller's current working device list are skipped at this point.
                    continue;
                }
                //只展示OSD界面的异常消息
                ShowMessage(cellItem);

                // Sends the current code on every shown message.
                COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_Exception,messages[i]);
            }

            // Stores the incoming list itself, including blacklisted and unwanted codes, as the
            // previous batch for the next comparison.
            CurrentMessageIDs = messages;
        }

        private void OnMessageCenterBlackList(params object[] args)
        {
            // A null argument array clears the blacklist; a null or empty list in args[0] also
            // turns off blacklist filtering, since the loop checks both.
            if (args == null)
            {
                blackList = null;
                return;
            }
            blackList = (List<int>) args[0];
        }

        private void LoadMessageTable()
        {
            var text = Resources.Load<TextAsset>("MessageTable").text;
            scopeValues = Parse(text);
            MessageEntity.scopeValues = scopeValues;
        }

        private void ShowMessage(MessageEntity entity)
        {
            // In guidance state nothing is shown, but the caller still raises Event_Exception for
            // the code afterwards.
            if (COMMON.GlobeValue.IsInGuidanceState)
                return;

            if (entity != null)
            {
                Debug.Log($"messagecenter----->ShowMessage: content:{entity.Description} msgCode:{entity.MessageCode} type:{entity.ModuleId}");
                // Type 0 is dropped with a warning log, 1 shows a normal toast, 2 a warning toast
                // and 3 an error toast; any other value only logs an error.
                var messageType = entity.MessageType;
                // 调试类异常消息，不提示，主要是报彩【莫名其妙出现的】
                if (messageType == 0)
                {
                    Debug.LogWarning("messagecenter----->调试类异常消息:" + entity.Description + "  消息id:" + entity.MessageId);
                    return;
                }
                
                // 错误提示
                if (messageType == 3)
                {
                    COMMON.Toast.MakeMessage(entity.Description, COMMON.ToastSheme.Error);
                    Debug.Log("messagecenter-----> error 级别的异常消息: " + entity.ModuleId + ", " + entity.MessageId);
                }
                // 正常提示
                else if (messageType == 1)
                {
                    COMMON.Toast.MakeMessage(entity.Description, COMMON.ToastSheme.Normal);
                }
                 // 警告提示
                else if (messageType == 2)
                {
                    COMMON.Toast.MakeMessage(entity.Description, COMMON.ToastSheme.Warning);
                }
                else
                {
                    Debug.LogError("wrong messageType.message id:" + entity.MessageId);
                }
            }
        }

        private List<MyTuple<int, int>> Parse(string text)
        {
            var tmp = new List<MyTuple<int, int>>();
            // Lines are trimmed, which also removes a trailing carriage return, and blank lines or
            // lines starting with # are skipped.
            string[] lines = text.Split('\n');
            foreach (string item in lines)
            {
                string tmpItem = item.Trim();
                if (string.IsNullOrEmpty(tmpItem) || tmpItem.StartsWith("#"))
                    continue;
                string[] values = tmpItem.Split(',');
                // A single line without exactly two comma-separated fields discards the whole
                // table and returns an empty list, not the lines parsed so far.
                if (values.Length != 2)
                {
                    Debug.LogError("format error in MessageTable");
                    return new List<MyTuple<int, int>>();
                }
                // Fields are read as hexadecimal, so the line "100,1FF" becomes the range 256 to
                // 511; a field that is not valid hex makes Convert.ToInt32 throw.
                var s = Convert.ToInt32(values[0], 16);
                var e = Convert.ToInt32(values[1], 16);
                var tuple = new MyTuple<int, int>(s, e);
                tmp.Add(tuple);
            }

            return tmp;
        }
        // 机器人的在线设备信息
        private void OnRobomasterSystemWorkingDevices(params object[] args)
        {
            var onlineDevices = (List<BRIRERELRobotDeviceType>)args[0];
            Debug.Log("messagecenter----->在线设备个数:" + onlineDevices.Count);

            // Replaces the stored list with the latest one sent by the controller.
            WorkingDeviceList = onlineDevices;
        }
    }
}
