/*
 * Runs a Unity UNet lobby for battles. On host or client start it reads the battle mode from
 * LOGIC.DataPool to choose the player prefabs. When every AutoLobbyPlayer child is ready,
 * ChangeToBattle caps the room, assigns player IDs and runs a three-second countdown that switches
 * the server to the play scene. Client start registers event handlers and an SSID callback, and
 * OnDestroy removes them. Those handlers add or remove a DeviceConnectListener as lobby, room and
 * battle events arrive, and shut the network down when a logic state other than the module state
 * is entered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using COMMON;
using Base.TOOL;
using BRIREREL.Base.Service;

namespace Module.Battle.System
{
    public class AutoNetworkManager : NetworkLobbyManager
    {
        /// <summary>
        /// Unregisters the same six handlers and SSID callback that OnStartClient registers, so
        /// events raised after this object is destroyed no longer reach it.
        /// </summary>
        void OnDestroy()
        {
            EventMachine.Unregister(BattleEventID.EventID_RPCRoomReadySuccess, OnRoomReadySuccess);
            EventMachine.Unregister(BattleEventID.EventID_EnterLobby, OnDestroyDeviceConnectListener);
            EventMachine.Unregister(BattleEventID.EventID_EnterRoom, OnDestroyDeviceConnectListener);
            EventMachine.Unregister(BattleEventID.EventID_EnterBattle, OnCreateDeviceConnectListener);
            EventMachine.Unregister(CommonEventID.Event_Logic_StateEnter, OnExitBattleState);
            EventMachine.Unregister(BattleEventID.EventID_ChangeMaxPlayer, OnChangeMaxPlayer);

            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged -= OnWifiSSIDChange;
        }

        public override void OnStartHost()
        {
            Debug.Log("OnStartHost");

            // Capacity comes from HostInfo MaxNum. The prefabs are assigned before
            // base.OnStartHost so they are in place when the base lobby setup runs.
            base.maxPlayers = LOGIC.DataPool.FindChild("BattleData", "HostInfo", "MaxNum").GetValue<int>();
            base.minPlayers = 0;
            var mode = LOGIC.DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();
            base.gamePlayerPrefab = BattleJudge.GetPlayerPrefab(mode);
            // For a mode string M, the lobby prefab path becomes
            // "BattleJudge/BattleM/LobbyPlayerM", so each mode needs its own folder and prefab.
            base.lobbyPlayerPrefab = Resources.Load<NetworkLobbyPlayer>("BattleJudge/Battle" + mode + "/LobbyPlayer" + mode);

            base.OnStartHost();

            // The heartbeat test is created from a ClockMachine callback with a delay of 1, not
            // inside host startup itself.
            Singleton<ClockMachine>.It.CreateClock(1, () =>
            {
                NetHeartbetTest.CreateNetHeartbet();
            });
        }

        public override void OnStartClient(NetworkClient lobbyClient)
        {
            Debug.Log("OnStartClient");

            // The client reads the same HostInfo Mode as the host, so both sides pick the same
            // prefabs.
            var mode = LOGIC.DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();
            base.gamePlayerPrefab = BattleJudge.GetPlayerPrefab(mode);
            base.lobbyPlayerPrefab = Resources.Load<NetworkLobbyPlayer>("BattleJudge/Battle" + mode + "/LobbyPlayer" + mode);

            base.OnStartClient(lobbyClient);

            EventMachine.Register(BattleEventID.EventID_RPCRoomReadySuccess, OnRoomReadySuccess);
            EventMachine.Register(BattleEventID.EventID_EnterLobby, OnDestroyDeviceConnectListener);
            EventMachine.Register(BattleEventID.EventID_EnterRoom, OnDestroyDeviceConnectListener);
            EventMachine.Register(BattleEventID.EventID_EnterBattle, OnCreateDeviceConnectListener);
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, OnExitBattleState);
            EventMachine.Register(BattleEventID.EventID_ChangeMaxPlayer, OnChangeMaxPlayer);

            // Subscribing and then calling the handler directly seeds mWifiName with the current
            // SSID. Because mWifiName starts as "none", this first call records the name without
            // raising an event.
            BRIRERELNetworkManager.DefaultManager().OnSSIDChanged += OnWifiSSIDChange;
            OnWifiSSIDChange(BRIRERELNetworkManager.DefaultManager().SSID);
        }

        public override void OnStopClient()
        {
            base.OnStopClient();
            // Stopping the client announces EnterLobby. While the handlers are registered, this
            // also removes the DeviceConnectListener.
            EventMachine.SendEvent(BattleEventID.EventID_EnterLobby);
        }

        public override void OnLobbyClientDisconnect(NetworkConnection conn)
        {
            EventMachine.SendEvent(BattleEventID.EventID_Disconnect);
        }

        public override void OnLobbyClientAddPlayerFailed()
        {
            EventMachine.SendEvent(BattleEventID.EventID_AddRoomFailed);
        }

        /// <summary>
        /// The empty override keeps this callback from starting the battle. The move to the battle
        /// goes through ChangeToBattle instead.
        /// </summary>
        public override void OnLobbyServerPlayersReady()
        {
        }

        public override void OnLobbyServerDisconnect(NetworkConnection conn)
        {
            // Once the play scene is active, disconnects leave the battle alone.
            if (SceneManager.GetActiveScene().name == base.playScene)
            {
                return;
            }

            // After a 0.5 delay, readiness is checked again among the players that remain.
            Singleton<ClockMachine>.It.CreateClock(0.5f, () =>
            {
                if (IsAllPlayersReady())
                {
                    OnLobbyServerPlayersReady();
                }
            });
        }

        public override void OnLobbyClientExit()
        {
            base.OnLobbyClientExit();
            // Exits during the battle scene are ignored. In the lobby, ChangeToBattle is retried
            // after a 0.5 delay and proceeds only if all remaining players are ready.
            if (SceneManager.GetActiveScene().name == base.playScene)
            {
                return;
            }

            Singleton<ClockMachine>.It.CreateClock(0.5f, () =>
            {
                ChangeToBattle();
            });
        }

        public override void OnLobbyServerSceneChanged(string sceneName)
        {
            base.OnLobbyServerSceneChanged(sceneName);
            // Returning to RoomScene restores the configured MaxNum, undoing the cap that
            // ChangeToBattle set. Entering BattleScene creates the judge for the mode.
            if (sceneName == "RoomScene")
            {
                base.maxPlayers = LOGIC.DataPool.FindChild("BattleData", "HostInfo", "MaxNum").GetValue<int>();
            }
            else if (sceneName == "BattleScene")
            {
                BattleJudge.CreateJudge(LOGIC.DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>());
            }
        }

        IEnumerator Start2Battle()
        {
            // The starting value of 3 is sent with RoomAllReady and counted down by Time.deltaTime
            // each frame, so at 60 fps the loop runs about 180 frames. Any unready player ends the
            // loop early.
            float clock = 3;
            EventMachine.SendEvent(BattleEventID.EventID_RoomAllReady, clock);
            while (clock >= 0)
            {
                if (!IsAllPlayersReady())
                {
                    break;
                }

                clock -= Time.deltaTime;
                yield return null;
            }

            // Readiness is checked again after the loop, because the loop also ends on a break. On
            // failure the capacity lowered by ChangeToBattle goes back to MaxNum.
            if (IsAllPlayersReady())
            {
                base.ServerChangeScene(base.playScene);
            }
            else
            {
                base.maxPlayers = LOGIC.DataPool.FindChild("BattleData", "HostInfo", "MaxNum").GetValue<int>();
            }
        }

        bool IsAllPlayersReady()
        {
            // With no AutoLobbyPlayer children the loop does nothing and the method returns true.
            AutoLobbyPlayer[] players = GetComponentsInChildren<AutoLobbyPlayer>();
            for (int i = 0; i < players.Length; ++i)
            {
                var player = players[i];

                if (player.IsReady == false)
                {
                    Debug.Log("IsAllPlayersReady:" + player.PlayerName);
                    return false;
                }
            }
            return true;
        }

        void ConfigurationPlayerID()
        {
            var teamCount = LOGIC.DataPool.FindChild("BattleData", "HostInfo", "TeamCount").GetValue<int>();
            AutoLobbyPlayer[] players = GetComponentsInChildren<AutoLobbyPlayer>();
            Dictionary<int, int> teams = new Dictionary<int, int>();
            for (int i = 0; i < players.Length; i++)
            {
                var teamID = players[i].TeamID;
                if (!teams.ContainsKey(teamID))
                {
                    teams[teamID] = 0;
                }
                // The integer 16 / teamCount gives each team a block of IDs, and members take
                // consecutive slots in child order. With teamCount 3 the block is 5, so team 2
                // gets 10, 11 and so on. A TeamCount of 0 throws DivideByZeroException.
                var id = 16 / teamCount * teamID + teams[teamID];
                teams[teamID] += 1;
                players[i].CallCmdChangeID(id);
                players[i].CallCmdChangeTeamCount(teamCount);
                players[i].CallCmdSetSimulator();

                Debug.LogWarning("battle----->ConfigurationPlayerID: teamID" + teamID);
                Debug.LogWarning("battle----->ConfigurationPlayerID: id" + id);
                Debug.LogWarning("battle----->ConfigurationPlayerID: teamCount" + teamCount);
                Debug.LogWarning("battle----->ConfigurationPlayerID: teams[teamID]" + teams[teamID]);

            }
        }

        void OnRoomReadySuccess(params object[] args)
        {
            // args[0] must be a boxed bool. Only true tries to start the battle.
            bool flag = (bool)args[0];
            Debug.Log("OnRoomReadySuccess------------>" + flag.ToString());
            if (flag)
            {
                ChangeToBattle();
            }
        }

        void OnCreateDeviceConnectListener(params object[] args)
        {
            // No listener is added when the local player has no TeamID node or its TeamID is -1.
            // The GetComponent check below prevents a second copy.
            if (LOGIC.DataPool.FindChild("BattleData", "LocalPlayerData", "TeamID") == null)
            {
                return;
            }
            if (LOGIC.DataPool.FindChild("BattleData", "LocalPlayerData", "TeamID").GetValue<int>() == -1)
            {
                return;
            }
            if (base.gameObject.GetComponent<DeviceConnectListener>() == null)
            {
                base.gameObject.AddComponent<DeviceConnectListener>();
            }
        }

        void OnDestroyDeviceConnectListener(params object[] args)
        {
            if (base.gameObject.GetComponent<DeviceConnectListener>() != null)
            {
                // Only the first DeviceConnectListener found on this object is destroyed.
                Destroy(base.GetComponent<DeviceConnectListener>());
            }
        }

        void OnChangeMaxPlayer(params object[] args)
        {
            // args[0] must be a boxed int, or the cast throws.
            base.maxPlayers = (int)args[0];
        }

        void OnExitBattleState(params object[] args)
        {
            string stateType = (string)args[0];
            // The check compares the state's type name as a string. Entering StateModule keeps the
            // network up, and any other state starts the shutdown.
            if (stateType == "LOGIC.LogicState+StateModule")
            {
                return;
            }
            base.StartCoroutine(ShutdownNetwork());
        }

        IEnumerator ShutdownNetwork()
        {
            // Shows a waiting text, closes NAT discovery and shuts UNet down. It waits one second
            // only while NetworkManager.singleton is still non-null, then hides the waiting text
            // and destroys the discovery object.
            Waitting.ShowWaitting(Languages.GetTextByKey("battle_close_net"));
            NatDiscovery.Instance.CloseDiscovery();
            NetworkManager.Shutdown();
            if (NetworkManager.singleton != null)
            {
                yield return new WaitForSeconds(1);
            }
            Waitting.CloseWitting();
            Destroy(NatDiscovery.Instance.gameObject);
        }

        void ChangeToBattle()
        {
            AutoLobbyPlayer[] players = GetComponentsInChildren<AutoLobbyPlayer>();
            Debug.Log("OnLobbyServerPlayersReady:" + players.Length);

            // Nothing happens unless every child player is ready.
            if (!IsAllPlayersReady())
            {
                return;
            }

            Debug.Log("OnLobbyServerPlayersReady2:" + players.Length);
            if (players.Length == 1)
            {
                maxPlayers = players.Length;
                ConfigurationPlayerID();
                StartCoroutine(Start2Battle());
                return;
            }

            // Capacity is capped at the current player count before IDs are assigned and the
            // countdown starts. A failed countdown or the RoomScene change restores MaxNum.
            maxPlayers = players.Length;
            ConfigurationPlayerID();
            StartCoroutine(Start2Battle());
        }

        void OnWifiSSIDChange(string wifiName)
        {
            // Only a real change is handled. From "none" to "A" the name is just stored, and from
            // "A" to "B" the event is sent with "B".
            if (mWifiName != wifiName)
            {
                if (mWifiName != "none")
                {
                    EventMachine.SendEvent(CommonEventID.EventID_WifiSSIDChange, wifiName);
                }
                mWifiName = wifiName;
            }
        }
        /// <summary>
        /// Holds the last SSID seen. It is "none" until the first reading arrives.
        /// </summary>
        string mWifiName = "none";
    }
}
