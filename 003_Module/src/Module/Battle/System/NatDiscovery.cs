/*
 * Runs LAN room discovery on top of Unity's NetworkDiscovery through a small state machine with
 * idle, listening (client) and broadcasting (host) states. A host builds a RoomInfo from the
 * HostInfo values in DataPool and advertises it as a "@@@"-separated string ending in '\0'. While
 * hosting, a coroutine rebuilds that string every frame and restarts the broadcast whenever its
 * text changes. On the listening side, each received packet is checked for the terminator and then
 * forwarded with the sender's address as an UpdateRoomInfo event. Awake starts the component in
 * the listening state, and OnDestroy returns it to idle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Base.TOOL;
using UnityEngine.Networking;
using COMMON;
using LOGIC;
using UnityEngine;
using System.Collections;

namespace Module.Battle.System
{
    public class NatDiscovery : NetworkDiscovery
    {
        #region Data Member

        /// <summary>
        /// Assigned in Awake, so it refers to the component whose Awake ran most recently.
        /// </summary>
        public static NatDiscovery Instance;
        private StateMachine<NatDiscovery> mStateMachine;
        /// <summary>
        /// Created only by StartBroadcast; the host state, UpdateBroadcast and IsPlaying all read
        /// it, so StartBroadcast must run before any of them.
        /// </summary>
        private RoomInfo mHostInfo;
        /// <summary>
        /// True from host Enter until host Exit; the delayed restart in UpdateBroadcast checks it
        /// so that it never restarts a server after hosting has ended.
        /// </summary>
        private bool mIsHosting;
        public int mPort = 47777;

        #endregion

        #region Data Structure

        /// <summary>
        /// Room settings advertised by a host, turned into the broadcast payload by GetBaseInfo.
        /// </summary>
        private class RoomInfo
        {
            private string mName;
            private string mMode;
            private int mTime;
            private int mHPMax;
            private int mMaxNum;
            private string mGuid;
            private int mBattleVersion;
            private bool mIsPlaying;

            /// <summary>
            /// Starts at 1 for the host itself; UpdateBroadcast overwrites it with
            /// NetworkManager.singleton.numPlayers before every rebuild.
            /// </summary>
            public int Num;
            private readonly List<string> PlayerNamesList = new List<string>();
            private readonly List<int> PlayerHeadsList = new List<int>();

            public RoomInfo(string name, string mode, int time, int hpMax, int maxNum, string guid, int battleVersion)
            {
                Name = name;
                Mode = mode;
                Time = time;
                HPMax = hpMax;
                MaxNum = maxNum;
                Num = 1;
                Guid = guid;
                BattleVersion = battleVersion;
            }

            public string Name { get { return mName; } set { mName = value; } }
            public string Mode { get { return mMode; } set { mMode = value; } }
            public int Time { get { return mTime; } set { mTime = value; } }
            public int HPMax { get { return mHPMax; } set { mHPMax = value; } }
            public int MaxNum { get { return mMaxNum; } set { mMaxNum = value; } }
            public string Guid { get { return mGuid; } set { mGuid = value; } }
            public int BattleVersion { get { return mBattleVersion; } set { mBattleVersion = value; } }
            public bool IsPlaying { get { return mIsPlaying; } set { mIsPlaying = value; } }

            private string GetPlayersInfo()
            {
                var list = new List<AutoLobbyPlayer>(FindObjectsOfType<AutoLobbyPlayer>());
                var info = new StringBuilder();
                for (var i = list.Count - 1; i >= 0; i--)
                    info.Append(string.Format("{0}@@@{1}@@@", new object[] { list[i].PlayerName, list[i].AvatarID }));
                return info.ToString();
            }
            public string GetBaseInfo()
            {
                return string.Format("{0}@@@{1}@@@{2}@@@{3}@@@{4}@@@{5}@@@{6}@@@{7}@@@", new[]
                {
                    Name,
                    Mode,
                    Time.ToString(),
                    Num.ToString(),
                    MaxNum.ToString(),
                    IsPlaying.ToString(),
                    HPMax.ToString(),
                    GetPlayersInfo() + Guid + "@@@" + BattleVersion.ToString()
                }) + "\0";
            }
        }
        #endregion

        #region Status Structure

        private enum State
        {
            State_None,
            State_Client,
            State_Host
        }

        /// <summary>
        /// Empty state used for State_None: it neither broadcasts nor listens.
        /// </summary>
        private class StateNode : State<NatDiscovery> { }

        /// <summary>
        /// 主机状态
        /// </summary>
        private class StateHost : State<NatDiscovery>
        {
            private Coroutine mBroadcastRoutine;

            /// <summary>
            /// Any running discovery is stopped first. The payload is then set before Initialize,
            /// so the data passed to Initialize is the current room and not a stale one.
            /// </summary>
            public override void Enter(NatDiscovery root)
            {
                if (root.running)
                {
                    root.StopBroadcast();
                }

                root.mIsHosting = true;
                root.SetBroadCastData();
                root.Initialize();

                root.StartAsServer();

                // Rebuilds the payload every frame so that player count and playing-flag changes
                // reach listeners; Exit stops this routine.
                mBroadcastRoutine = root.StartCoroutine(IBroadcast(root));
            }

            public override void Execute(NatDiscovery root)
            {
            }

            /// <summary>
            /// Clearing mIsHosting here cancels the effect of any one-second restart that
            /// UpdateBroadcast has already scheduled.
            /// </summary>
            public override void Exit(NatDiscovery root)
            {
                if (mBroadcastRoutine != null)
                {
                    root.StopCoroutine(mBroadcastRoutine);
                    mBroadcastRoutine = null;
                }

                root.mIsHosting = false;

                if (root.running)
                {
                    root.StopBroadcast();
                }
            }

            IEnumerator StartAsServer(NatDiscovery root)
            {
                if (root.running)
                {
                    yield return new WaitForSeconds(1f);
                }
                root.StartAsServer();
            }

            IEnumerator IBroadcast(NatDiscovery root)
            {
                while (true)
                {
                    root.UpdateBroadcast();
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 客机状态
        /// </summary>
        private class StateClient : State<NatDiscovery>
        {
            public override void Enter(NatDiscovery root)
            {
                if (root.running)
                {
                    root.StopBroadcast();
                }

                // Initialize runs before listening starts, because StartAsClient is only called
                // from the coroutine below.
                root.Initialize();

                root.StartCoroutine(StartAsClient(root));
            }

            public override void Exit(NatDiscovery root)
            {
                if (root.running)
                {
                    root.StopBroadcast();
                }
            }

            IEnumerator StartAsClient(NatDiscovery root)
            {
                // If the component still reports running after the stop above, listening is
                // delayed by one second.
                if (root.running)
                {
                    yield return new WaitForSeconds(1f);
                }
                root.StartAsClient();
            }
        }
        #endregion

        #region UNITY_CallBack

        /// <summary>
        /// The states must be registered before SetCurrentState, because it looks them up by key.
        /// Listening therefore begins as soon as the object wakes.
        /// </summary>
        private void Awake()
        {
            mStateMachine = new StateMachine<NatDiscovery>(this);
            mStateMachine.Add(State.State_None, new StateNode());
            mStateMachine.Add(State.State_Host, new StateHost());
            mStateMachine.Add(State.State_Client, new StateClient());
            mStateMachine.SetCurrentState(State.State_Client);

            Instance = this;
        }

        /// <summary>
        /// Drives the current state's per-frame hook after the frame's normal updates have run.
        /// </summary>
        private void LateUpdate()
        {
            mStateMachine.Update();
        }

        /// <summary>
        /// Moving to the idle state runs the active state's Exit, which stops any broadcast and the
        /// host coroutine.
        /// </summary>
        private void OnDestroy()
        {
            mStateMachine.ChangeState(State.State_None);
        }
        #endregion

        #region Public Function
        /// <summary>
        /// 启动广播，设为主机
        /// </summary>
        public void StartBroadcast()
        {
            // Every room setting comes from the DataPool path BattleData/HostInfo, so those values
            // must be filled in before hosting starts.
            var name = DataPool.FindChild(new[] { "BattleData", "HostInfo", "Name" }).GetValue<string>();
            var mode = DataPool.FindChild(new[] { "BattleData", "HostInfo", "Mode" }).GetValue<string>();
            var time = DataPool.FindChild(new[] { "BattleData", "HostInfo", "Time" }).GetValue<int>();
            var hpMax = DataPool.FindChild(new[] { "BattleData", "HostInfo", "HPMax" }).GetValue<int>();
            var maxNum = DataPool.FindChild(new[] { "BattleData", "HostInfo", "MaxNum" }).GetValue<int>();
            var guid = DataPool.FindChild(new[] { "BattleData", "HostInfo", "Guid" }).GetValue<string>();
            var battleVersion = DataPool.FindChild(new[] { "BattleData", "HostInfo", "BattleVersion" }).GetValue<int>();

            mHostInfo = new RoomInfo(name, mode, time, hpMax, maxNum, guid, battleVersion);
            // Entering the host state publishes the room just built.
            mStateMachine.ChangeState(State.State_Host);
        }

        /// <summary>
        /// 更新广播信息
        /// </summary>
        public void UpdateBroadcast()
        {
            if (NetworkManager.singleton == null)
            {
                return;
            }

            // The player count is refreshed before the payload is rebuilt, so a join or leave
            // counts as a change.
            mHostInfo.Num = NetworkManager.singleton.numPlayers;
            var str = broadcastData;
            var newData = mHostInfo.GetBaseInfo();

            // Only the text before '\0' is compared. Both strings come from GetBaseInfo, which
            // always appends the terminator, so IndexOf finds it.
            if (str.Substring(0, str.IndexOf('\0')) != newData.Substring(0, newData.IndexOf('\0')))
            {
                // Discovery must be stopped and re-initialised because the new payload only goes
                // out after Initialize is called again.
                if (isServer || isClient)
                {
                    StopBroadcast();
                }

                SetBroadCastData();
                Initialize();


                // The restart as server is delayed one second so the stopped broadcast has time to
                // wind down; the check inside skips the start if the host state was left or
                // something already made this a server in the meantime.
                Singleton<ClockMachine>.It.CreateClock(1.0f,()=>
                {
                    if (mIsHosting && isServer == false)
                    {
                        StartAsServer();
                    }
                });
            }
        }

        /// <summary>
        /// 关闭客机监听
        /// </summary>
        public void StopListener()
        {
            // Enters the same idle state as CloseDiscovery, so it also ends hosting if the
            // component is in the host state.
            mStateMachine.ChangeState(State.State_None);
        }

        /// <summary>
        /// 开启客机监听
        /// </summary>
        public void StartListener()
        {
            // Re-entering the client state also leaves hosting, through the host state's Exit.
            mStateMachine.ChangeState(State.State_Client);
        }

        /// <summary>
        /// 关闭广播、监听
        /// </summary>
        public void CloseDiscovery()
        {
            mStateMachine.ChangeState(State.State_None);
        }

        /// <summary>
        /// 是否响应游戏开始
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                // Reads the host's RoomInfo, so it works only after StartBroadcast has run. A
                // change appears in the broadcast on the next UpdateBroadcast pass.
                return mHostInfo.IsPlaying;
            }
            set
            {
                mHostInfo.IsPlaying = value;
            }
        }

        #endregion

        #region Private Function
        /// <summary>
        /// 将主机上传的信息包装
        /// </summary>
        private void SetBroadCastData()
        {
            // The payload keeps GetBaseInfo's '\0' terminator, which both UpdateBroadcast and
            // receivers rely on to find the end of the data.
            broadcastData = mHostInfo.GetBaseInfo();
        }

        public override void OnReceivedBroadcast(string formAddress, string data)
        {
            // The received string may carry extra characters after the payload, so only the part
            // up to '\0' is treated as data.
            var end = data.IndexOf('\0');
            // Drops packets with no terminator (IndexOf gives -1) or with fewer than three
            // characters before it, and any payload that does not end in "@@@" as GetBaseInfo's
            // output does.
            if (end < 3 || data.Substring(end - 3, 3) != "@@@")
                return;

            // Removes the IPv4-mapped IPv6 prefix of the sender address. This assumes every sender
            // address starts with "::ffff:".
            var address = formAddress.Substring("::ffff:".Length);
            // Listeners receive a single string: the sender address, "@@@", and then the full
            // received data, including the terminator and anything after it.
            EventMachine.SendEvent(BattleEventID.EventID_UpdateRoomInfo, new object[] { address + "@@@" + data });
        }
        #endregion
    }
}
