/*
 * Runs the battle module as a four-state machine: Lobby, Room, Battle and Exit. start builds a
 * fresh BattleData tree, registers module-wide events and enters Lobby; stop reverses this. Each
 * state registers its UI and network event handlers in Enter and removes them in Exit, and Exit
 * also records itself in mLastState so the next state can tell where control came from. Lobby
 * handlers write the chosen room into BattleData/HostInfo before switching to Room. Room and
 * Battle then read HostInfo back to decide host or client role and which page to report.
 */
using System;
using System.Collections;
using Base.CONTROL;
using Base.TOOL;
using COMMON;
using BRIREREL;
using BRIREREL.Foundations;
using LOGIC;
using UnityEngine;
using UnityEngine.Networking;

namespace Module.Battle.System
{
	public class SystemBattle : ISystem
	{
		/// <summary>
		/// Keys for the state machine; the order matters because mLastState starts at the enum
		/// default, which is Lobby.
		/// </summary>
		private enum State
		{
			Lobby,
			Room,
			Battle,
			Exit
		}

		/// <summary>
		/// Lobby state: resets the networking stack on entry and turns create/join requests from
		/// the UI into HostInfo data plus a switch to Room.
		/// </summary>
		private class StateLobby : State<SystemBattle>
		{
			private SystemBattle mRoot;

			/// <summary>
			/// Set while InitNat is running so a second Enter during the reset returns at once
			/// instead of starting a parallel restart.
			/// </summary>
			private bool mIsNatReStartLock;

			/// <summary>
			/// The network reset runs as a coroutine, so the handlers below are live before the
			/// reset finishes.
			/// </summary>
			public override void Enter(SystemBattle root)
			{
				mRoot = root;
				mRoot.mCoroutineTool.StartCoroutine(InitNat());
				IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SIMULATION : ConnectMode.LIVE);
				control.SendCurrState(BRIRERELAppPage.BATTLE_LOBBY, BRIRERELAppScene.NONE_SCENE);
				EventMachine.Register(BattleEventID.EventID_UI2CreateRoom, OnCreateRoom);
				EventMachine.Register(BattleEventID.EventID_UI2EnterRoom, OnEnterRoom);
				EventMachine.Register(BattleEventID.EventID_UI2BackToMenu, OnBackToMenu);
				EventMachine.Register(BattleEventID.EventID_UIConfigurationDone, OnConfigurationDone);
				EventMachine.Register(BattleEventID.EventID_UIConfigurationRestore, OnConfigurationRestore);
			}

			public override void Exit(SystemBattle root)
			{
				EventMachine.Unregister(BattleEventID.EventID_UI2CreateRoom, OnCreateRoom);
				EventMachine.Unregister(BattleEventID.EventID_UI2EnterRoom, OnEnterRoom);
				EventMachine.Unregister(BattleEventID.EventID_UI2BackToMenu, OnBackToMenu);
				EventMachine.Unregister(BattleEventID.EventID_UIConfigurationDone, OnConfigurationDone);
				EventMachine.Unregister(BattleEventID.EventID_UIConfigurationRestore, OnConfigurationRestore);
				// StateRoom.Enter reads this value to decide whether a fresh host or client
				// connection is needed.
				mRoot.mLastState = State.Lobby;
			}

			/// <summary>
			/// Args are name, mode, time, hpMax, max and teamCount, optionally followed by a string
			/// and a version. An empty name becomes "Default Room". The local player hosts, so the
			/// address is always "localhost", which is what StateRoom.IsHost tests.
			/// </summary>
			private void OnCreateRoom(params object[] args)
			{
				string hostAddress = "localhost";
				string name = (string)args[0];
				name = ((name == "") ? "Default Room" : name);
				string mode = (string)args[1];
				int time = (int)args[2];
				int hpMax = (int)args[3];
				int max = (int)args[4];
				int teamCount = (int)args[5];
				string ip = "xxx";
				int battleVersion = 0;
				if (args.Length > 6)
				{
					ip = (string)args[6];
					battleVersion = (int)args[7];
				}
				// The ip argument is passed in CreateHostInfoData's guid position, so it ends up
				// under "Guid", not "IPAddress".
				mRoot.CreateHostInfoData(name, mode, time, hpMax, max, teamCount, hostAddress, ip, battleVersion);
				mRoot.mStateMachine.ChangeState(State.Room);
			}

			/// <summary>
			/// Same layout as OnCreateRoom but shifted by one for the host address at index 0.
			/// Index 7 is cast to bool and discarded, and indices 8 and 9 are optional.
			/// </summary>
			private void OnEnterRoom(params object[] args)
			{
				string ipAddress = (string)args[0];
				string name = (string)args[1];
				string mode = (string)args[2];
				int time = (int)args[3];
				int hpMax = (int)args[4];
				int max = (int)args[5];
				int teamCount = (int)args[6];
				_ = (bool)args[7];
				string ip = "xxx";
				int battleVersion = 0;
				if (args.Length > 8)
				{
					ip = (string)args[8];
					battleVersion = (int)args[9];
				}
				// Only an exact version match joins. For example, with a local version of 3, a
				// room at 4 or 2 shows one of the two prompts and the state stays Lobby.
				if (battleVersion > GlobeValue.BattleVersion)
				{
					InfoShow.ShowPrompt(Languages.GetTextByKey("battle_lobby_version_mismatch_lower"), null, Languages.GetTextByKey("common_popup_normal"));
				}
				else if (battleVersion < GlobeValue.BattleVersion)
				{
					InfoShow.ShowPrompt(Languages.GetTextByKey("battle_lobby_version_mismatch_higher"), null, Languages.GetTextByKey("common_popup_normal"));
				}
				else
				{
					mRoot.CreateHostInfoData(name, mode, time, hpMax, max, teamCount, ipAddress, ip, battleVersion);
					mRoot.mStateMachine.ChangeState(State.Room);
				}
			}

			/// <summary>
			/// Does not change state itself; the coroutine ends by sending the event that returns
			/// to the menu.
			/// </summary>
			private void OnBackToMenu(params object[] args)
			{
				mRoot.mCoroutineTool.StartCoroutine(ShutdownNetwork());
			}

			private void OnConfigurationDone(params object[] args)
			{
				ConfigurationManager.SaveSettingToXml();
			}

			private void OnConfigurationRestore(params object[] args)
			{
				ConfigurationManager.ResetAllConfiguration();
			}

			/// <summary>
			/// Shuts down discovery, the network manager and the transport, then reinitialises the
			/// transport and spawns a new BattleNetworkManager prefab before starting the discovery
			/// listener. Each wait is a single conditional delay, not a poll, so the steps run in a
			/// fixed order with short pauses for teardown to settle. EventID_EnterLobby is sent
			/// only at the end.
			/// </summary>
			private IEnumerator InitNat()
			{
				if (mIsNatReStartLock)
				{
					yield break;
				}
				mIsNatReStartLock = true;
				Waitting.ShowWaitting(Languages.GetTextByKey("battle_init_net"));
				yield return new WaitForSeconds(0.5f);
				if (NatDiscovery.Instance != null)
				{
					NatDiscovery.Instance.CloseDiscovery();
				}
				if (NetworkManager.singleton != null)
				{
					NetworkManager.Shutdown();
				}
				if (NetworkManager.singleton != null)
				{
					yield return new WaitForSeconds(0.25f);
				}
				NetworkTransport.Shutdown();
				if (NetworkTransport.IsStarted)
				{
					yield return new WaitForSeconds(0.5f);
				}
				NetworkTransport.Init();
				if (NatDiscovery.Instance != null)
				{
					// The old discovery object is destroyed so that the instance created from the
					// prefab below is the one NatDiscovery.Instance refers to.
					UnityEngine.Object.Destroy(NatDiscovery.Instance.gameObject);
				}
				if (UnityEngine.Object.FindObjectOfType<NatDiscovery>() != null)
				{
					yield return new WaitForSeconds(0.25f);
				}
				UnityEngine.Object.Instantiate(Resources.Load("BattleNetworkManager")).name = "AutoNetworkManager";
				if (!NetworkTransport.IsStarted)
				{
					yield return new WaitForSeconds(0.25f);
				}
				NatDiscovery.Instance.StartListener();
				if (!NetworkTransport.IsBroadcastDiscoveryRunning())
				{
					yield return new WaitForSeconds(0.25f);
				}
				EventMachine.SendEvent(BattleEventID.EventID_EnterLobby);
				Waitting.CloseWitting();
				mIsNatReStartLock = false;
			}

			/// <summary>
			/// Stops discovery and networking, waits one second if the manager still exists, then
			/// destroys the discovery object before returning to the menu.
			/// </summary>
			private IEnumerator ShutdownNetwork()
			{
				Waitting.ShowWaitting(Languages.GetTextByKey("battle_close_net"));
				NatDiscovery.Instance.CloseDiscovery();
				NetworkManager.Shutdown();
				if (NetworkManager.singleton != null)
				{
					yield return new WaitForSeconds(1f);
				}
				UnityEngine.Object.Destroy(NatDiscovery.Instance.gameObject);
				EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
				Waitting.CloseWitting();
			}
		}

		/// <summary>
		/// Room state: connects as host or client when coming from Lobby and reports the room page
		/// for the current mode.
		/// </summary>
		private class StateRoom : State<SystemBattle>
		{
			private SystemBattle mRoot;

			/// <summary>
			/// Set by EventID_EnterRoom; StartClient waits on it as its final join step.
			/// </summary>
			private bool _isEnterRoom;

			public override void Enter(SystemBattle root)
			{
				mRoot = root;
				_isEnterRoom = false;
				// When returning from Battle, the existing connection is kept, so no host or
				// client is started.
				if (mRoot.mLastState == State.Lobby)
				{
					if (IsHost)
					{
						mRoot.mCoroutineTool.StartCoroutine(StartHost());
					}
					else
					{
						mRoot.mCoroutineTool.StartCoroutine(StartClient());
					}
				}
				// Mode is written by CreateHostInfoData. Only "Race", "Arena" and "Team" map to a
				// page, and any other value is logged.
				string value = DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();
				if (value.Equals("Race"))
				{
					IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SIMULATION : ConnectMode.LIVE);
					control.SendCurrState(BRIRERELAppPage.BATTLE_RACE, BRIRERELAppScene.BATTLE_USER);
				}
				else if (value.Equals("Arena"))
				{
					IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SIMULATION : ConnectMode.LIVE);
					control.SendCurrState(BRIRERELAppPage.BATTLE_ARENA, BRIRERELAppScene.BATTLE_USER);
				}
				else if (value.Equals("Team"))
				{
					IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SIMULATION : ConnectMode.LIVE);
					control.SendCurrState(BRIRERELAppPage.BATTLE_TEAM, BRIRERELAppScene.BATTLE_USER);
				}
				else
				{
					Debug.LogError("----->:unknown mode:" + value);
				}
				EventMachine.Register(BattleEventID.EventID_UI2EnterLobby, OnBackToLobby);
				// A failed join is handled exactly like the user leaving: back to Lobby.
				EventMachine.Register(BattleEventID.EventID_AddRoomFailed, OnBackToLobby);
				EventMachine.Register(BattleEventID.EventID_EnterBattle, OnEnterBattle);
				EventMachine.Register(BattleEventID.EventID_EnterRoom, OnEnterRoom);
				// The rules panel (BattleViews/AdvancedPanel) is opened from a room.
				EventMachine.Register(BattleEventID.EventID_UIConfigurationDone, OnConfigurationDone);
				EventMachine.Register(BattleEventID.EventID_UIConfigurationRestore, OnConfigurationRestore);
			}

			public override void Exit(SystemBattle root)
			{
				EventMachine.Unregister(BattleEventID.EventID_UI2EnterLobby, OnBackToLobby);
				EventMachine.Unregister(BattleEventID.EventID_AddRoomFailed, OnBackToLobby);
				EventMachine.Unregister(BattleEventID.EventID_EnterBattle, OnEnterBattle);
				EventMachine.Unregister(BattleEventID.EventID_EnterRoom, OnEnterRoom);
				EventMachine.Unregister(BattleEventID.EventID_UIConfigurationDone, OnConfigurationDone);
				EventMachine.Unregister(BattleEventID.EventID_UIConfigurationRestore, OnConfigurationRestore);
				mRoot.mLastState = State.Room;
			}

			private void OnConfigurationDone(params object[] args)
			{
				ConfigurationManager.SaveSettingToXml();
			}

			private void OnConfigurationRestore(params object[] args)
			{
				ConfigurationManager.ResetAllConfiguration();
			}

			private void OnBackToLobby(params object[] args)
			{
				mRoot.mStateMachine.ChangeState(State.Lobby);
			}

			private void OnEnterBattle(params object[] args)
			{
				mRoot.mStateMachine.ChangeState(State.Battle);
			}

			private void OnEnterRoom(params object[] args)
			{
				_isEnterRoom = true;
			}

			/// <summary>
			/// True when the stored address is "localhost", which only OnCreateRoom writes.
			/// </summary>
			private bool IsHost
			{
				get
				{
					return DataPool.FindChild("BattleData", "HostInfo", "IPAddress").GetValue<string>() == "localhost";
				}
			}

			/// <summary>
			/// Loads RoomScene fully before starting the host, then starts broadcasting and keeps
			/// the waiting dialog up until the network becomes active.
			/// </summary>
			private IEnumerator StartHost()
			{
				Waitting.ShowWaitting(Languages.GetTextByKey("battle_creating_room"));
				AsyncOperation asyn = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("RoomScene");
				while (!asyn.isDone)
				{
					yield return null;
				}
				NetworkManager.singleton.StartHost();
				NatDiscovery.Instance.StartBroadcast();
				while (!NetworkManager.singleton.isNetworkActive)
				{
					yield return null;
				}
				Waitting.CloseWitting();
			}

			/// <summary>
			/// Joins in three stages, each with a budget of about four one-second ticks held in
			/// clock. Stage 1 waits for the manager, stage 2 for the connection, and stage 3 for
			/// the enter-room event. The budget resets to 4 only when the previous stage succeeded,
			/// so once a stage times out the later loops are skipped and the failure prompt is
			/// shown.
			/// </summary>
			private IEnumerator StartClient()
			{
				Waitting.ShowWaitting(Languages.GetTextByKey("battle_joining_room"));
				if (DataPool.FindChild("BattleData", "HostInfo", "IPAddress") == null)
				{
					yield break;
				}
				string value = DataPool.FindChild("BattleData", "HostInfo", "IPAddress").GetValue<string>();
				// Stops listening for broadcasts before connecting to the stored address.
				NatDiscovery.Instance.StopListener();
				NetworkManager.singleton.networkAddress = value;
				NetworkManager.singleton.StartClient();
				int clock;
				for (clock = 4; NetworkManager.singleton == null && clock > 0; clock--)
				{
					yield return new WaitForSeconds(1f);
				}
				Debug.Log("Battle : Enter Room Step 1, Clock : " + clock + "\tNetworkManager : " + NetworkManager.singleton);
				if (clock > 0)
				{
					clock = 4;
				}
				// Example: connected on the second poll means clock goes from 4 to 3, the loop
				// breaks with 3, and clock is reset to 4 for stage 3. If the manager or client is
				// missing, the coroutine closes the dialog and ends without changing state.
				while (clock > 0)
				{
					if (NetworkManager.singleton == null)
					{
						yield return new WaitForSeconds(1.5f);
						Waitting.CloseWitting();
						yield break;
					}
					if (NetworkManager.singleton.client == null)
					{
						yield return new WaitForSeconds(1.5f);
						Waitting.CloseWitting();
						yield break;
					}
					if (NetworkManager.singleton.client.isConnected)
					{
						break;
					}
					clock--;
					yield return new WaitForSeconds(1f);
				}
				Debug.Log("Battle : Enter Room Step 2, Clock : " + clock + "\tclient : " + NetworkManager.singleton.client);
				if (clock > 0)
				{
					clock = 4;
				}
				while (!_isEnterRoom && clock > 0)
				{
					clock--;
					yield return new WaitForSeconds(1f);
				}
				Debug.Log("Battle : Enter Room Step 3, Clock : " + clock + "\t_isEnterRoom : " + _isEnterRoom);
				// Reached with clock 0 when any stage timed out; the user is prompted and sent
				// back to Lobby.
				if (clock <= 0)
				{
					InfoShow.ShowPrompt(Languages.GetTextByKey("battle_join_room_failed_net"), null, Languages.GetTextByKey("common_popup_normal"));
					mRoot.mStateMachine.ChangeState(State.Lobby);
				}
				yield return new WaitForSeconds(0.25f);
				Waitting.CloseWitting();
			}
		}

		/// <summary>
		/// Battle state: flags play on the server, reports the playing page, starts stay-duration
		/// analytics and pushes judge settings to the controller.
		/// </summary>
		private class StateBattle : State<SystemBattle>
		{
			private SystemBattle mRoot;

			public override void Enter(SystemBattle root)
			{
				mRoot = root;
				// IsPlaying is only touched on the server side, and Exit clears it under the same
				// condition.
				if (NatDiscovery.Instance.isServer)
				{
					NatDiscovery.Instance.IsPlaying = true;
				}
				string value = DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();
				if (value.Equals("Race"))
				{
					IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SIMULATION : ConnectMode.LIVE);
					control.SendCurrState(BRIRERELAppPage.BATTLE_RACE_PLAYING, BRIRERELAppScene.BATTLE_USER);
					// The true flag opens the stay-duration measurement; Exit sends the same key
					// with false.
					EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_race", true);
				}
				else if (value.Equals("Arena"))
				{
					IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SIMULATION : ConnectMode.LIVE);
					control.SendCurrState(BRIRERELAppPage.BATTLE_ARENA_PLAYING, BRIRERELAppScene.BATTLE_USER);
					EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_arena", true);
				}
				else if (value.Equals("Team"))
				{
					IControl control = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SIMULATION : ConnectMode.LIVE);
					control.SendCurrState(BRIRERELAppPage.BATTLE_TEAM_PLAYING, BRIRERELAppScene.BATTLE_USER);
					EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_team", true);
				}
				else
				{
					Debug.LogError("----->:unknown mode:" + value);
				}
				// Sets three MultiPlayer judge switches to 0 before the whole MultiPlayer table is
				// sent, so every battle starts with these values. The callback passed with it is
				// empty.
				ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "ArmorEnable", "value");
				ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "BloodCalcEnable", "value");
				ConfigurationManager.SetValue(0, "MultiPlayerConfigurationData", "JudgeConfiguration", "StickEnable", "value");
				IControl judgeControl = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.SIMULATION : ConnectMode.LIVE);
				judgeControl.SendJudgeConfiguration(ConfigurationManager.GetConfigurationTable(ConfigurationType.MultiPlayer), delegate
				{
				});
				EventMachine.Register(BattleEventID.EventID_UI2EnterLobby, OnBackToLobby);
				EventMachine.Register(BattleEventID.EventID_ReturnToRoom, OnBackToRoom);
			}

			public override void Exit(SystemBattle root)
			{
				if (NatDiscovery.Instance.isServer)
				{
					NatDiscovery.Instance.IsPlaying = false;
				}
				// Returns the lobby manager to its lobby scene on any exit from Battle, whether
				// going to Room or Lobby.
				NetworkManager.singleton.GetComponent<NetworkLobbyManager>().ServerReturnToLobby();
				EventMachine.Unregister(BattleEventID.EventID_UI2EnterLobby, OnBackToLobby);
				EventMachine.Unregister(BattleEventID.EventID_ReturnToRoom, OnBackToRoom);
				// Checks that Mode exists before reading it, since HostInfo may be missing by the
				// time Battle is left.
				if (DataPool.FindChild("BattleData", "HostInfo", "Mode") != null)
				{
					string value = DataPool.FindChild("BattleData", "HostInfo", "Mode").GetValue<string>();
					if (value.Equals("Race"))
					{
						EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_race", false);
					}
					else if (value.Equals("Arena"))
					{
						EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_arena", false);
					}
					else if (value.Equals("Team"))
					{
						EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "battle_team", false);
					}
					else
					{
						Debug.LogError("----->:unknown mode:" + value);
					}
				}
				mRoot.mLastState = State.Battle;
			}

			private void OnBackToLobby(params object[] args)
			{
				// Sends BattleEnd with 0 before leaving, so listeners see it while still in
				// Battle.
				EventMachine.SendEvent(BattleEventID.EventID_BattleEnd, 0);
				mRoot.mStateMachine.ChangeState(State.Lobby);
			}

			/// <summary>
			/// Going back to Room sets mLastState to Battle, so StateRoom.Enter keeps the current
			/// connection.
			/// </summary>
			private void OnBackToRoom(params object[] args)
			{
				mRoot.mStateMachine.ChangeState(State.Room);
			}
		}

		/// <summary>
		/// Has no behaviour; stop switches to it so the active state's Exit runs and unregisters
		/// its handlers.
		/// </summary>
		private class StateExit : State<SystemBattle>
		{
		}

		protected CoroutineTool mCoroutineTool;

		/// <summary>
		/// Frame rate in effect before start, restored by stop.
		/// </summary>
		private int _frameRate;

		private State mLastState;

		private StateMachine<SystemBattle> mStateMachine;

		/// <summary>
		/// Order matters: BattleData is deleted and recreated before the UI opens and before the
		/// state machine starts, so any earlier HostInfo or JudgeData is discarded. The frame rate
		/// is forced to 60 for the life of the module.
		/// </summary>
		public void start()
		{
			Loading.SetTipInfo(ModuleType.MT_Battle);
			mCoroutineTool = CoroutineTool.CreateCoroutineTool("SystemBattleObj");
			mCoroutineTool.transform.parent = U3DSingleton<LogicRoot>.Instance.transform;
			// Deleting first keeps only one BattleData child.
			DataPool.DeleteChild("BattleData");
			DataPool.CreateChildData("BattleData", "BattleData", false);
			EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Battle);
			EventMachine.Register(BattleEventID.EventID_Disconnect, OnDisconnect);
			EventMachine.Register(CommonEventID.EventID_InBackground, OnBackground);
			EventMachine.Register(CommonEventID.EventID_WifiSSIDChange, OnWifiSSIDChange);
			EventMachine.Register(BattleEventID.EventID_UI2ClearJudgeData, OnClearJudgeData);
			InitState();
			_frameRate = Application.targetFrameRate;
			Application.targetFrameRate = 60;
		}

		public void update()
		{
		}

		/// <summary>
		/// Unregisters module events and closes the UI before switching to Exit, then deletes the
		/// coroutine host.
		/// </summary>
		public void stop()
		{
			EventMachine.Unregister(BattleEventID.EventID_Disconnect, OnDisconnect);
			EventMachine.Unregister(CommonEventID.EventID_InBackground, OnBackground);
			EventMachine.Unregister(CommonEventID.EventID_WifiSSIDChange, OnWifiSSIDChange);
			EventMachine.Unregister(BattleEventID.EventID_UI2ClearJudgeData, OnClearJudgeData);
			EventMachine.SendEvent(CommonEventID.Event_UIView_Close, ModuleType.MT_Battle);
			ExitState();
			// Deleting the coroutine host after ExitState, so that it happens last, presumably
			// ends any join or reset coroutine still running.
			CoroutineTool.DeleteCoroutineTool(mCoroutineTool);
			Application.targetFrameRate = _frameRate;
		}

		/// <summary>
		/// Replaces HostInfo wholesale: any existing node is deleted first, so repeated create or
		/// join calls leave a single HostInfo with nine children.
		/// </summary>
		private void CreateHostInfoData(string name, string mode, int time, int hpMax, int max, int teamCount, string ip, string guid, int battleVersion)
		{
			if (DataPool.FindChild("BattleData", "HostInfo") != null)
			{
				DataPool.FindChild("BattleData").DeleteChildData("HostInfo");
			}
			Data data = DataPool.FindChild("BattleData").CreatChildData("HostInfo", "HostInfo");
			data.CreatChildData("Name", name);
			data.CreatChildData("Mode", mode);
			data.CreatChildData("Time", time);
			data.CreatChildData("HPMax", hpMax);
			data.CreatChildData("MaxNum", max);
			data.CreatChildData("TeamCount", teamCount);
			data.CreatChildData("IPAddress", ip);
			data.CreatChildData("Guid", guid);
			data.CreatChildData("BattleVersion", battleVersion);
		}

		/// <summary>
		/// Only a true first argument moves to Lobby; false does nothing.
		/// </summary>
		private void OnBackground(params object[] args)
		{
			if ((bool)args[0])
			{
				mStateMachine.ChangeState(State.Lobby);
			}
		}

		/// <summary>
		/// Closes any prompt already showing, then warns the user; the move to Lobby happens only
		/// when the prompt's callback runs.
		/// </summary>
		private void OnWifiSSIDChange(params object[] args)
		{
			InfoShow.ClosePrompt();
			InfoShow.ShowPrompt(Languages.GetTextByKey("battle_can_not_change_network_desc"), delegate
			{
				mStateMachine.ChangeState(State.Lobby);
			}, Languages.GetTextByKey("common_popup_warning"));
		}

		/// <summary>
		/// Removes JudgeData if present; with no JudgeData it does nothing.
		/// </summary>
		private void OnClearJudgeData(params object[] args)
		{
			if (DataPool.FindChild("BattleData", "JudgeData") != null)
			{
				DataPool.FindChild("BattleData").DeleteChildData("JudgeData");
			}
		}

		/// <summary>
		/// Any disconnect sends the machine to Lobby, whose Enter resets the network.
		/// </summary>
		private void OnDisconnect(params object[] args)
		{
			mStateMachine.ChangeState(State.Lobby);
		}

		/// <summary>
		/// All four states are added before Lobby is made current.
		/// </summary>
		private void InitState()
		{
			mStateMachine = new StateMachine<SystemBattle>(this);
			mStateMachine.Add(State.Lobby, new StateLobby());
			mStateMachine.Add(State.Room, new StateRoom());
			mStateMachine.Add(State.Battle, new StateBattle());
			mStateMachine.Add(State.Exit, new StateExit());
			mStateMachine.SetCurrentState(State.Lobby);
		}

		private void ExitState()
		{
			mStateMachine.ChangeState(State.Exit);
		}
	}
}
