/*
 * Watches the robot link while a battle room is open and sends the player to the lobby if the link
 * stays lost. Awake picks a simulator or USB controller and hooks the connect,
 * background/foreground and Wi-Fi SSID callbacks, and OnDestroy unhooks them. Start turns on the
 * battle flag and checks the link once. A lost link shows a prompt and starts a ten-second
 * countdown. A regained link stops the countdown and asks the controller for the battle status.
 */
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using BRIREREL.Base.Service;
using System.Collections;
using UnityEngine;

namespace Module.Battle
{
    /// <summary>
    /// 挂在BattleRoom下，负责监测互动系统掉线状态
    /// </summary>
    public class DeviceConnectListener : MonoBehaviour
    {
        /// <summary>
        /// The same controller both reports connect changes and answers the battle status pull.
        /// </summary>
        protected IControl mController;
        /// <summary>
        /// Gates every reaction to connect callbacks; Start sets it to true and backgrounding sets
        /// it to false, and nothing here sets it back to true.
        /// </summary>
        private bool isBattleState;
        private void Awake()
        {
            mController = ControllerFactory.GetControl(GlobeValue.IsSimulator? ConnectMode.Simulator : ConnectMode.USB);
            mController.AddListener(BRIRERELKeys.MASTER_CHASSIS_Connect, OnRobomasterSystemConnection,this);
            EventMachine.Register(CommonEventID.EventID_InBackground, OnInBackground);
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterBackground += OnEnterBackground;
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterForeground += OnEnterForeground;
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnWifiSSIDChange;
            // Called once by hand to record the current SSID; since mWifiName is still "none", no
            // change event is sent.
            OnWifiSSIDChange(BRIRERELNetworkManager.DefaultManager().SSID);
        }
        private void OnDestroy()
        {
            EventMachine.Unregister(CommonEventID.EventID_InBackground, OnInBackground);
            mController.RemoveListener(BRIRERELKeys.MASTER_CHASSIS_Connect, OnRobomasterSystemConnection,this);
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterBackground -= OnEnterBackground;
            BRIRERELControllerManager.Instance().GetNativeController().AppDidEnterForeground -= OnEnterForeground;
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnWifiSSIDChange;
        }

        private string mWifiName = "none";

        private void Start()
        {
            //假定第一次Start就是进入房间了
            //开局2秒后进行一次检测，如果没连上开始掉线倒计时
            isBattleState = true;
            // If IsConnect is still false after 2 seconds, the same prompt and countdown as a live
            // disconnect start.
            Singleton<ClockMachine>.It.CreateClock(2f, () =>
            {
                if (!mController.IsConnect())
                {
                    InfoShow.ShowPrompt(Languages.GetTextByKey("battle_loseconnect"),()=> {
                    }, Languages.GetTextByKey("common_popup_normal"), "");
                    // Started by name so that StopCoroutine with the same name in the reconnect
                    // branch can stop it.
                    StartCoroutine("DeviceDisconnectCountdown");
                }
            });
        }
        /// <summary>
        /// 进入后台改标志位，避免在房间内进入后台判定掉线
        /// </summary>
        /// <param name="args"></param>
        private void OnInBackground(params object[] args)
        {
            // Only the true sent by OnEnterBackground changes the flag; the false sent on
            // foreground leaves it as it is.
            if (((bool)args[0]))
            {
                isBattleState = false;
            }
        }
        /// <summary>
        /// 小车连接成功/失败回调
        /// </summary>
        /// <param name="args"></param>
        private void OnRobomasterSystemConnection(params object[] args)
        {
            bool isConnect = (bool)args[0];
            // While the flag is false, every connect or disconnect report is ignored, so no
            // countdown is started or stopped here.
            if (isBattleState)
            {
                if (!isConnect)
                {
                    InfoShow.ShowPrompt(Languages.GetTextByKey("battle_loseconnect"), () => { }, Languages.GetTextByKey("common_popup_normal"), "");
                    StartCoroutine("DeviceDisconnectCountdown");
                }
                else
                {
                    InfoShow.ClosePrompt();
                    StopCoroutine("DeviceDisconnectCountdown");
                    Debug.Log("DeviceConnectListener----->小车重新连接上了，获取游戏状态");
                    //小车连上了，向服务器发起获取游戏状态请求
                    mController.PullValue(BRIRERELKeys.BATTLE_STATUS, (objects)=> {
                        // A false first value means the battle is no longer running, so the room
                        // is left as when the countdown ends, but with a different prompt.
                        if(!((bool)objects[0]))
                        {
                            Debug.Log("DeviceConnectListener----->小车重新连接上了，状态错误，踢出房间");
                            //连上了，但是状态信息已经不是在对战中了，说明服务器已经把游戏结束掉了(大概率是被反作弊系统踢的)
                            EventMachine.SendEvent(BattleEventID.EventID_UI2EnterLobby);
                            InfoShow.ClosePrompt();
                            Singleton<ClockMachine>.It.CreateClock(0.5f, () =>
                            {
                                InfoShow.ShowPrompt(Languages.GetTextByKey("battle_check_robot_status"), () => { }, Languages.GetTextByKey("common_popup_normal"), "");
                            });
                        }
                        else
                        {
                            Debug.Log("DeviceConnectListener----->小车重新连接上了,状态正常");
                        }
                    });
                }
            }
        }

        IEnumerator DeviceDisconnectCountdown()
        {
            // Ten one-second waits give about 10 seconds to reconnect; a reconnect stops the
            // coroutine inside this loop, before the lobby event.
            for (int clock = 10; clock > 0; clock--)
            {
                yield return new WaitForSeconds(1.0f);
            }
            EventMachine.SendEvent(BattleEventID.EventID_UI2EnterLobby);
            InfoShow.ClosePrompt();
            Singleton<ClockMachine>.It.CreateClock(0.5f, () =>
            {
                InfoShow.ShowPrompt(Languages.GetTextByKey("battle_checkconnect"), () => { }, Languages.GetTextByKey("common_popup_normal"), "");
            });
        }
        void OnEnterBackground()
        {
            Debug.Log("[UC] APP Enter Background！！");
            // Passed on as an event instead of set directly, so OnInBackground and any other
            // listener get the same flag.
            EventMachine.SendEvent(CommonEventID.EventID_InBackground, true);
        }

        void OnEnterForeground()
        {
            Debug.Log("[UC] APP Enter Foreground！！");
            EventMachine.SendEvent(CommonEventID.EventID_InBackground, false);
        }

        /// <summary>
        /// 小车WifiSSID发生变化
        /// </summary>
        /// <param name="wifiName"></param>
        void OnWifiSSIDChange(string wifiName)
        {
            // Only a real change is handled. For example, "none"→"A" just stores "A", then "A"→"B"
            // sends the event with "B" and stores it.
            if(mWifiName!= wifiName)
            {
                if(mWifiName != "none")
                {
                    EventMachine.SendEvent(CommonEventID.EventID_WifiSSIDChange, wifiName);
                }
                mWifiName = wifiName;
            }

        }
    }
}
