/*
 * Tests local-network battle through the app, which hosts here, against a second party.
 * EnterBattle starts the app logged in, with the robot activated and carrying its devices, and
 * waits for the battle lobby; HostRoom then opens a room. The second party is either an in-process
 * NetworkDiscovery (AnnounceRoom announces, Listener hears) or a separate Player process from
 * StartClient. That process is driven by text commands written to its standard input, and
 * ClientShows reads its output. Dispose stops that process, shuts the networking down, destroys
 * the roots and resets the robot keys and the battle configuration, including its saved file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using COMMON;
using LOGIC;
using Module.Battle;
using Module.Battle.System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J31-J36: battle over the local network through SystemBattle and its views, as the menu's
    /// Battle tile enters it with the robot connected; this process is the host, and another Player's
    /// part is a second discovery announcing its room on this machine, or a second Player that joins.</summary>
    public class BattleTests : StandInTest
    {
        private const string View = "UIViewRoot/ViewBattle";
        private const string Lobby = View + "/LobbyPanel";
        private const string Room = View + "/RoomPanel";
        /// <summary>
        /// The numeric value of the activation key, written through the numeric overload of
        /// StandInRobotSet.
        /// </summary>
        private readonly uint mActivated = BRIRERELKeyHelper.GetKeyValueByKey(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated);
        /// <summary>
        /// The in-process discovery object of AnnounceRoom or J32's Listener; Dispose destroys it.
        /// </summary>
        private GameObject mOtherPlayer;
        private Process mClient;
        /// <summary>
        /// Filled from the process's output event on another thread, so every read and append is
        /// done under a lock on it.
        /// </summary>
        private readonly StringBuilder mClientOutput = new StringBuilder();
        private string mState;


        public override void Dispose()
        {
            if (mOtherPlayer != null) UnityEngine.Object.DestroyImmediate(mOtherPlayer);
            if (mClient != null)
            {
                // Asks the second Player to quit, then waits up to 10000 ms before killing it.
                if (!mClient.HasExited) mClient.StandardInput.WriteLine("quit");
                if (!mClient.WaitForExit(10000)) mClient.Kill();
            }
            // The networking is shut down before its objects are destroyed, so the loop below can
            // also remove AutoNetworkManager.
            NetworkManager.Shutdown();
            NetworkTransport.Shutdown();
            foreach (var name in new[] { "AutoNetworkManager", "LogicRoot", "UIViewRoot", "BRIRERELControllerManager" })
            {
                GameObject kept;
                while ((kept = Host.Find(name)) != null) UnityEngine.Object.DestroyImmediate(kept);
            }
            BRIREREL.Foundations.Singleton<global::Base.AppService.AccountManager>.Instance.DeleteModelsInFileAndMemory();
            StandIns.StandInRobotSet(mActivated, "{\"value\":false}");
            // Resets every key the battle tests write (channels, fire, zoom, hits, marker
            // sightings, skills) to an empty object.
            foreach (var key in new[] { BRIRERELKeys.BRIRERELRobomasterSystemChannelsControl, BRIRERELKeys.BRIRERELRobomasterSystemBarrelFire, BRIRERELKeys.BRIRERELCameraDigitalZoomLevel, BRIRERELKeys.BRIRERELArmorUnderAttack, BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, BRIRERELKeys.BRIRERELRobomasterSystemAbilitiesAttack }) StandIns.StandInRobotSet(key, "{}");
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "");
            // J33 and J34 change the judge settings and J34 saves them to
            // MultiPlayerConfiguration.xml; both are removed so the next test starts from the
            // defaults.
            ConfigurationManager.ResetAllConfiguration();
            File.Delete(Common.DataPath + "/MultiPlayerConfiguration.xml");
            EventMachine.SetNull();
            base.Dispose();
        }

        /// <summary>The app started with a stored login and the robot's Wi-Fi joined, then the menu's Battle tile.</summary>
        private void EnterBattle()
        {
            StandIns.StartWebStandIn();
            StandIns.StandInRobotSet(mActivated, "{\"value\":true}");
            // The robot carries its gimbal and blaster, which the rooms' guns need.
            StandIns.StandInRobotSet(BRIRERELKeyHelper.GetKeyValueByKey(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevices), "{\"list\":[1024,5888]}");
            // A token the sign-in stand-in knows, so the menu's token check (J04) asks nothing.
            string token = StandIns.Register(System.Guid.NewGuid().ToString("N") + "@mail.test", "Secret123");
            // The prefs hold only the token and interface type; unlike ActivationTests no user
            // email or id is stored.
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), "{\"userToken\":\"" + token + "\",\"kNetworkInterfaceType\":1}");
            Host.Reset();
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "ROBOT-AP");
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, args => mState = (string)args[0]);
            new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler)).AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LogicState>();
            // The menu view must exist before the Battle module is entered.
            Assert.True(Host.RunUntil(() => Host.Find("UIViewRoot/ViewMenu") != null, 60));
            bool lobby = false;
            // The lobby handler is registered before the enter-module event is sent, so its enter
            // event cannot be missed.
            EventMachine.Register(BattleEventID.EventID_EnterLobby, args => lobby = true);
            EventMachine.SendEvent(CommonEventID.Event_Logic_EnterModule, ModuleType.MT_Battle);
            // The lobby is entered once the network is ready and the rooms are listened for.
            Assert.True(Host.RunUntil(() => lobby && Host.Find(Lobby) != null && NatDiscovery.Instance.isClient, 60));
        }

        private void HostRoom(string mode)
        {
            // A mode's create button sits under "<mode>Node"; after the click the room shows and
            // numPlayers is 1, the host's own player.
            Host.Click(Lobby + "/BottomBar/Viewport/Content/" + mode + "Node/CreateButton");
            Assert.True(Host.RunUntil(() => Host.Find(Room + "/PlayersInfo") != null && NetworkManager.singleton.numPlayers == 1, 60));
        }

        /// <summary>Another Player on this machine announcing its room, as NatDiscovery writes it.</summary>
        private void AnnounceRoom(string room)
        {
            mOtherPlayer = new GameObject("OtherPlayer");
            var discovery = mOtherPlayer.AddComponent<NetworkDiscovery>();
            // The room text is NUL-terminated, as NatDiscovery writes it; J32's heard broadcast
            // ends with the same "\0".
            discovery.broadcastData = room + "\0";
            discovery.Initialize();
            discovery.StartAsServer();
        }

        /// <summary>A second Player on this machine (its own robot, activated, and its own account and
        /// data folder), typed to on its standard input as the README's two Players are.</summary>
        private void StartClient(string name)
        {
            // Each named Player gets its own data folder under this test's one, which
            // UNITY_PERSISTENT_DATA_PATH points the process at, so its prefs and account stay
            // apart from this app's.
            string data = Path.Combine(PersistentPath, name);
            Directory.CreateDirectory(data);
            string token = StandIns.Register(Guid.NewGuid().ToString("N") + "@mail.test", "Secret123");
            File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"userToken\":\"" + token + "\",\"kNetworkInterfaceType\":1,\"userName\":\"" + name + "\"}");
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "BRIREREL.Player.dll") + "\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.Environment["UNITY_PERSISTENT_DATA_PATH"] = data;
            start.Environment["UNITY_LOG"] = "0";
            mClient = Process.Start(start);
            // Both output streams are read asynchronously so the process never blocks on a full
            // pipe; error lines are read and dropped.
            mClient.OutputDataReceived += (sender, e) => { lock (mClientOutput) mClientOutput.AppendLine(e.Data); };
            mClient.ErrorDataReceived += (sender, e) => { };
            mClient.BeginOutputReadLine();
            mClient.BeginErrorReadLine();
            // AutoFlush is set before the first write so each command reaches the Player at once.
            // The first command marks its own robot activated.
            mClient.StandardInput.AutoFlush = true;
            mClient.StandardInput.WriteLine("robot BRIRERELRobomasterSystemIsActivated {\"value\":true}");
        }

        /// <summary>A second Player, Bob, enters the Battle tile and joins the host's room of this mode.</summary>
        private void BobJoins(string mode)
        {
            StartClient("Bob");
            Assert.True(ClientShows("UIViewRoot/ViewMenu", "ButtonEnterBattle", 60));
            mClient.StandardInput.WriteLine("click UIViewRoot/ViewMenu/Scroll View/Viewport/Content/ButtonEnterBattle");
            Assert.True(ClientShows(Lobby + "/BottomBar", mode + "[127.0.0.1]", 60));
            mClient.StandardInput.WriteLine("click " + Lobby + "/BottomBar/Viewport/Content/" + mode + "[127.0.0.1]/ClientPanel/Button");
        }

        /// <summary>Asks the second Player for its tree at path, about once a second while this app runs
        /// its frames, until it shows text.</summary>
        private bool ClientShows(string path, string text, double seconds)
        {
            // Each pass notes where the output ends, asks for the tree and runs this app for one
            // second so the host keeps serving, then searches only the output added since. Older
            // output never matches, and 60 seconds allow up to 60 requests.
            for (double waited = 0; waited < seconds; waited += 1)
            {
                int from;
                lock (mClientOutput) from = mClientOutput.Length;
                mClient.StandardInput.WriteLine("tree " + path);
                Host.Run(1);
                lock (mClientOutput) if (mClientOutput.ToString(from, mClientOutput.Length - from).Contains(text)) return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the last broadcast heard as "&lt;address&gt; &lt;data&gt;".
        /// </summary>
        private class Listener : NetworkDiscovery
        {
            public string Heard;
            public override void OnReceivedBroadcast(string fromAddress, string data) { Heard = fromAddress + " " + data; }
        }

        private static string RobotValue(BRIRERELKeys key)
        {
            return StandIns.StandInRobotGet(key);
        }

        /// <summary>The room's row of this app's player.</summary>
        private static string SelfRow()
        {
            // The player row is named "Player" plus the network id of the host's lobby player.
            return Room + "/PlayersInfo/Players/Viewport/Content/Player" + NetworkManager.singleton.GetComponentInChildren<AutoLobbyPlayer>().netId.Value;
        }

        /// <summary>
        /// Throws when the path is missing, unlike Shown, so a missing text fails the test at once.
        /// </summary>
        private static string TextAt(string path) { return Host.Find(path).GetComponent<Text>().text; }

        [Fact]
        public void J32_hosting_an_arena_room_opens_it_and_announces_it_on_the_network()
        {
            EnterBattle();
            HostRoom("Arena");
            // The host mark in the player's own row, and the StateModule state, show the room is
            // open in the battle module.
            Assert.True(Host.Find(SelfRow() + "/Name/host").activeInHierarchy);
            Assert.Equal("LOGIC.LogicState+StateModule", mState);

            mOtherPlayer = new GameObject("OtherPlayer");
            var listener = mOtherPlayer.AddComponent<Listener>();
            listener.Initialize();
            listener.StartAsClient();
            Assert.True(Host.RunUntil(() => listener.Heard != null, 60));
            // The broadcast comes from the IPv4-mapped loopback address, and its fields are joined
            // with "@@@". The check skips the fields between its start and its end.
            Assert.StartsWith("::ffff:127.0.0.1 ARENA@@@Arena@@@0@@@1@@@6@@@False@@@0@@@Player@@@0@@@", listener.Heard);
            Assert.EndsWith("@@@1@@@\0", listener.Heard);
        }

        [Fact]
        public void J31_a_room_another_player_announces_is_listed_in_the_lobby()
        {
            EnterBattle();
            AnnounceRoom("Bob's room@@@Arena@@@0@@@1@@@6@@@False@@@0@@@Bob@@@3@@@8d0c6a0e@@@1@@@");
            string node = Lobby + "/BottomBar/Viewport/Content/Arena[127.0.0.1]/ClientPanel";
            Assert.True(Host.RunUntil(() => Host.Find(node + "/Button") != null, 60));
            Assert.Equal("Bob", TextAt(node + "/Scroll View/Viewport/Slots/Content/player0/Name"));
            // With a room listed, the lobby's own Arena create node is hidden.
            Assert.False(Host.Find(Lobby + "/BottomBar/Viewport/Content/ArenaNode").activeSelf);
        }

        [Fact]
        public void A_room_of_another_battle_version_is_not_joined()
        {
            EnterBattle();
            // Differs from J31's announcement in its mode and two of its fields. Joining shows the
            // version-mismatch prompt, opens no room and leaves the network client inactive.
            AnnounceRoom("Bob's room@@@Team@@@0@@@1@@@7@@@False@@@0@@@Bob@@@3@@@8d0c6a0e@@@2@@@");
            string node = Lobby + "/BottomBar/Viewport/Content/Team[127.0.0.1]/ClientPanel/Button";
            Assert.True(Host.RunUntil(() => Host.Find(node) != null, 60));
            Host.Click(node);
            Host.Run(0.5);
            Assert.Contains("battle_lobby_version_mismatch_lower", Host.Tree("UIViewRoot/InfoShowLayer/ViewInfoShow"));
            Assert.Null(Host.Find(Room));
            Assert.False(NetworkClient.active);
        }

        [Fact]
        public void An_announcement_not_in_the_rooms_format_is_not_listed()
        {
            EnterBattle();
            // Text without the "@@@" fields is ignored: after two seconds no row for the address
            // exists and the create node is still shown.
            AnnounceRoom("HELLO");
            Host.Run(2);
            Assert.True(Host.Find(Lobby + "/BottomBar/Viewport/Content/ArenaNode").activeSelf);
            Assert.DoesNotContain("[127.0.0.1]", Host.Tree(Lobby));
        }

        [Fact]
        public void J33_the_hosts_settings_colour_and_ready_in_an_arena_room()
        {
            EnterBattle();
            HostRoom("Arena");
            string settings = Room + "/RoomSettingPanel/HostModeSetting/Viewport/Content";
            // One Next on the time setting shows "4" and stores 240000 in the judge configuration,
            // i.e. 4 × 60000.
            Host.Click(settings + "/Time/ButtonSelect/Next");
            Host.Run(0.2);
            Assert.Equal("4", TextAt(settings + "/Time/ButtonSelect/Text"));
            Assert.Equal(240000, ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value"));
            Color colour = GlobeValue.CommonRobotColors[0];
            // The robot's colour is the first of CommonRobotColors with each channel scaled to
            // 0-255 and truncated, e.g. r = 1.0 gives "R":255.
            Assert.Contains($"\"R\":{(int)(colour.r * 255)},\"G\":{(int)(colour.g * 255)},\"B\":{(int)(colour.b * 255)}", RobotValue(BRIRERELKeys.BRIRERELRobomasterSystemPlayerColor));

            // Ready is confirmed three ways: the button's black background, the Ready mark in the
            // player's own row, and IsReady on the lobby player.
            Host.Toggle(Room + "/ReadyButton", true);
            Assert.True(Host.RunUntil(() => Host.Find(Room + "/ReadyButton/BackgroundBlack") != null
                && Host.Find(SelfRow() + "/Ready").activeInHierarchy, 60));
            Assert.True(NetworkManager.singleton.GetComponentInChildren<AutoLobbyPlayer>().IsReady);
        }

        [Fact]
        public void J33_a_client_in_a_team_room_changes_seat_and_gets_the_hosts_settings()
        {
            EnterBattle();
            HostRoom("Team");
            BobJoins("Team");
            // Seats are named "PlayerInfo_Red_<n>"; Bob is placed in Red 1 on joining.
            string seats = Room + "/PlayersInfo/Content/PlayerInfo_Red_";
            Assert.True(ClientShows(seats + "1", "\"Bob\"", 60));

            // The seat change is asked for from the second Player's side and must show on both
            // trees.
            mClient.StandardInput.WriteLine("click " + seats + "2/JoinButton");
            Assert.True(Host.RunUntil(() => Host.Tree(seats + "2").Contains("\"Bob\""), 60));
            Assert.True(ClientShows(seats + "2", "\"Bob\"", 60));

            string settings = Room + "/RoomSettingPanel/HostModeSetting/Viewport/Content";
            Host.Click(settings + "/Time/ButtonSelect/Next");
            // The client shows the host's time as "4" followed by the minute label's key, in its
            // read-only panel.
            Assert.True(ClientShows(Room + "/RoomSettingPanel/ClientModeSetting/Viewport/Content/Time", "4battle_room_min", 60));
            // The host's panel is still its own: its next change is taken too.
            Host.Click(settings + "/Armor/ButtonSelect/Next");
            Assert.True(ClientShows(Room + "/RoomSettingPanel/ClientModeSetting/Viewport/Content/Armor", "1300", 60));
        }

        [Fact]
        public void J34_the_rules_are_saved_on_done_and_restored_to_the_defaults()
        {
            EnterBattle();
            HostRoom("Team");
            Host.Click(Room + "/TopBar/AdvancedButton");
            // One frame for the advanced panel to be made; it appears as a "(Clone)" child of the
            // room.
            Host.Step();
            string panel = Room + "/AdvancedPanel(Clone)";
            // Sliding to 120 stores 120000, and Done also writes the XML file.
            Host.Slide(panel + "/Background/AdvancedView/Viewport/Content/TimeNode/Slider", 120);
            Host.Click(panel + "/Background/DoneButton");
            Host.Step();
            Assert.Equal(120000, ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value"));
            Assert.True(File.Exists(Common.DataPath + "/MultiPlayerConfiguration.xml"));

            Host.Click(Room + "/TopBar/AdvancedButton");
            Host.Step();
            // Restore puts back 180000 at once, with no frame run, and moves the slider to 180.
            Host.Click(panel + "/Background/RestoreButton");
            Assert.Equal(180000, ConfigurationManager.GetValue<int>("MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value"));
            Assert.Equal("180", Host.Find(panel + "/Background/AdvancedView/Viewport/Content/TimeNode/Slider").GetComponent<Slider>().value.ToString());
        }

        [Fact]
        public void J35_a_match_plays_with_the_robots_hits_and_ends_in_the_rooms_results()
        {
            EnterBattle();
            HostRoom("Arena");
            int state = -1;
            // Judge states arrive as ints. These tests wait for 5 before play (Playing waits for
            // it too), and J35's referee test expects 7 when paused.
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, args => state = (int)args[0]);
            Host.Toggle(Room + "/ReadyButton", true);
            Assert.True(Host.RunUntil(() => Host.Find(View + "/BattlePanel") != null, 60));
            Assert.NotNull(Host.Find(View + "/FPVBattlePanel"));
            // A short match: the judge reads the time when the players are ready.
            ConfigurationManager.SetValue(4000, "MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value");
            Assert.True(Host.RunUntil(() => state == 5 && Host.Find(View + "/BattlePanel/HPPanel") != null, 60));

            // A 600-damage hit from player 7 leaves the robot dead; the judge's results then list
            // one death and a score of -50 in row Player@1.
            StandIns.StandInRobotSet(BRIRERELKeyHelper.GetKeyValueByKey(BRIRERELKeys.BRIRERELArmorUnderAttack), "{\"index\":1,\"damage\":600,\"playerID\":7,\"attackType\":0}");
            Assert.True(Host.RunUntil(() => Host.Find(View + "/BattlePanel/DeadPanelNode/DeadPanel") != null, 60));

            Assert.True(Host.RunUntil(() => Host.Find(View + "/BattlePanel/ResultPanelNode/ResultPanel") != null, 60));
            Assert.True(Host.RunUntil(() => Host.Find(View + "/AccountsPanel") != null, 60));
            Host.Step();
            string row = View + "/AccountsPanel/PlayersInfo/Players/Viewport/Content/Player@1";
            Assert.True(Host.RunUntil(() => Host.Find(row) != null, 60));
            Assert.Equal("1", TextAt(row + "/Death"));
            Assert.Equal("-50", TextAt(row + "/Score"));
            Assert.NotNull(Host.Find(Room));
        }

        [Fact]
        public void J35_keys_and_mouse_drive_and_fire_while_the_match_plays_not_while_paused_and_the_zoom_reaches_the_robot()
        {
            EnterBattle();
            // On the desktop the person drives with keys and mouse, chosen in the settings.
            SettingManager.SetValue(2, "Control", "Controller");
            HostRoom("Arena");
            int state = -1;
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, args => state = (int)args[0]);
            Host.Toggle(Room + "/ReadyButton", true);
            Assert.True(Host.RunUntil(() => state == 5 && Host.Find(View + "/FPVBattlePanel/JoystickPanel") != null, 60));
            // Parses the number after the first colon in the channels JSON and keeps its low 11
            // bits (& 0x7FF). Tests read 1354 while W is held and 1024 once it is released.
            Func<ulong> forward = () => { var json = RobotValue(BRIRERELKeys.BRIRERELRobomasterSystemChannelsControl); return ulong.Parse(json.Substring(json.IndexOf(':') + 1).TrimEnd('}')) & 0x7FF; };

            Host.Key("W", true);
            Host.Mouse(0, true);
            Host.Run(0.3);
            Assert.Equal(1354UL, forward());
            Assert.Equal("{\"value\":1}", RobotValue(BRIRERELKeys.BRIRERELRobomasterSystemBarrelFire));
            Host.Key("W", false);
            Host.Mouse(0, false);
            Host.Run(0.3);
            Assert.Equal(1024UL, forward());
            // The quit prompt pauses the match: W and the button pressed then reach the robot only once it closes.
            Host.Click(View + "/BattlePanel/QuitButton");
            Host.Key("W", true);
            Host.Mouse(0, true);
            Host.Run(0.3);
            Assert.Equal(1024UL, forward());
            Assert.Equal("{\"value\":0}", RobotValue(BRIRERELKeys.BRIRERELRobomasterSystemBarrelFire));
            Host.Click("UIViewRoot/InfoShowLayer/ViewInfoShow/BackGroundCopy/SelectPanel/CancelButton");
            Host.Run(0.3);
            Assert.Equal(1354UL, forward());
            Assert.Equal("{\"value\":1}", RobotValue(BRIRERELKeys.BRIRERELRobomasterSystemBarrelFire));
            Host.Key("W", false);
            Host.Mouse(0, false);

            Host.Click(View + "/FPVBattlePanel/ButtonDigitalZoom");
            // One click on the digital zoom button sets the robot's zoom level to 400.
            Assert.True(Host.RunUntil(() => RobotValue(BRIRERELKeys.BRIRERELCameraDigitalZoomLevel) == "{\"value\":400}", 60));
        }

        [Fact]
        public void J35_a_race_match_starts_with_its_voice_panel_and_no_exception()
        {
            EnterBattle();
            var thrown = new System.Collections.Generic.List<string>();
            // Any exception logged during the race start is collected, and the list must stay
            // empty.
            Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) thrown.Add(text); };
            HostRoom("Race");
            int state = -1;
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, args => state = (int)args[0]);
            Host.Toggle(Room + "/ReadyButton", true);
            Assert.True(Host.RunUntil(() => state == 5 && Host.Find(View + "/FPVBattlePanel/RecordAudioPanel")?.activeInHierarchy == true, 60));
            Assert.Empty(thrown);
        }

        [Fact]
        public void J35_a_referee_gets_the_judge_panel_and_pauses_the_match()
        {
            EnterBattle();
            HostRoom("Team");
            // Taking the judge seat sets the local player's TeamID to -1.
            Host.Click(Room + "/PlayersInfo/PlayerInfo_Judge/JoinButton");
            Assert.True(Host.RunUntil(() => DataPool.FindChild("BattleData", "LocalPlayerData", "TeamID")?.GetValue<int>() == -1, 60));
            int state = -1;
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, args => state = (int)args[0]);
            // A short run lets the seat change settle before ready is pressed.
            Host.Run(0.6);
            Host.Toggle(Room + "/ReadyButton", true);
            Assert.True(Host.RunUntil(() => Host.Find(View + "/BattlePanel") != null, 60));
            // A referee gets the judge team panel and no first-person panel.
            Assert.NotNull(Host.Find(View + "/BattlePanel").GetComponent<Module.Battle.View.ViewBattleJudgeTeam>());
            Assert.Null(Host.Find(View + "/FPVBattlePanel"));
            Assert.True(Host.RunUntil(() => state == 5, 60));

            // Toggling play on and then off pauses (state 7); on again resumes (state 5).
            Host.Toggle(View + "/BattlePanel/JudgeScreen/TogglePlay", true);
            Host.Toggle(View + "/BattlePanel/JudgeScreen/TogglePlay", false);
            Assert.True(Host.RunUntil(() => state == 7, 60));
            Host.Toggle(View + "/BattlePanel/JudgeScreen/TogglePlay", true);
            Assert.True(Host.RunUntil(() => state == 5, 60));
        }

        // The rules (issue 28): the robots' sightings, deaths and revivals judged on the host and shown on the Players.

        /// <summary>The robot sights a marker, as the single player's challenge reads it (x keeps each sighting a new value).</summary>
        private static void Sight(int marker, double x)
        {
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, "{\"Status\":3,\"Rects\":[{\"X\":" + x.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"Y\":0.5,\"Width\":0.1,\"Height\":0.1,\"Info\":" + marker + "}]}");
        }

        private static bool Shown(string path) { return Host.Find(path)?.activeInHierarchy == true; }

        /// <summary>
        /// Registers its own state handler on each call, toggles ready, and needs both the playing
        /// state and a shown Quit button.
        /// </summary>
        private bool Playing()
        {
            int state = -1;
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, args => state = (int)args[0]);
            Host.Toggle(Room + "/ReadyButton", true);
            return Host.RunUntil(() => state == 5, 60) && Host.RunUntil(() => Shown(View + "/BattlePanel/QuitButton"), 60);
        }

        [Fact]
        public void J35_a_race_of_two_laps_over_two_checkpoints_ranks_its_finisher_first_on_both_players()
        {
            EnterBattle();
            HostRoom("Race");
            string settings = Room + "/RoomSettingPanel/HostModeSetting/Viewport/Content";
            // Three clicks of Last on the checkpoint setting and one on the lap setting give the
            // two checkpoints and two laps the test name names.
            for (int i = 0; i < 3; i++) Host.Click(settings + "/CheckPoint/ButtonSelect/Last");
            Host.Click(settings + "/LAP/ButtonSelect/Last");
            BobJoins("Race");
            Assert.True(Host.RunUntil(() => NetworkManager.singleton.numPlayers == 2, 60));
            mClient.StandardInput.WriteLine("toggle " + Room + "/ReadyButton on");
            Assert.True(Playing());

            string race = View + "/BattlePanel";
            // Sighting 1 then 2 completes lap one. A second 2 in a row shows the wrong-checkpoint
            // warning and is not counted, and 1 then 2 completes lap two, so the rank shows 4
            // checkpoints.
            Sight(1, 0.1);
            Host.Run(1);
            Sight(2, 0.2);
            Assert.True(Host.RunUntil(() => TextAt(race + "/LAP/Image/Text") == "LAP    2 / 2", 60));
            Sight(2, 0.3);
            Assert.True(Host.RunUntil(() => Shown(race + "/CheckPointCatch/WrongCheckPoint/CheckPointBg2"), 60));
            Sight(1, 0.4);
            Host.Run(1);
            Sight(2, 0.5);
            Assert.True(Host.RunUntil(() => Shown(race + "/FinalCountDownPanel"), 60));
            int self = DataPool.FindChild("BattleData", "LocalPlayerData", "ID").GetValue<int>();
            // The rank cell is named after the local player's id from the battle data.
            Assert.Equal("4", TextAt(race + "/PlayerRank/RankPanel/Viewport/Content/RankCell" + self + "/RankInfo/CheckPointNum"));

            string first = View + "/AccountsPanel/PlayersInfo/Players/Viewport/Content/Player@1";
            Assert.True(Host.RunUntil(() => Shown(first + "/Rank"), 60));
            Assert.Equal("4", TextAt(first + "/CheckPointNum"));
            Assert.True(Shown(first + "/SelfBg"));
            // The second Player's results show the same count for the first-placed player.
            Assert.True(ClientShows(first, "CheckPointNum [Text \"4\"]", 60));
        }

        [Fact]
        public void J35_an_arena_robot_at_hp_0_is_dead_injured_and_revives_at_the_reviver_marker()
        {
            EnterBattle();
            HostRoom("Arena");
            Assert.True(Playing());
            string arena = View + "/BattlePanel";
            StandIns.StandInRobotSet(BRIRERELKeyHelper.GetKeyValueByKey(BRIRERELKeys.BRIRERELArmorUnderAttack), "{\"index\":1,\"damage\":600,\"playerID\":7,\"attackType\":0}");
            // A 600-damage hit shows the dead panel with its countdown.
            Assert.True(Host.RunUntil(() => Shown(arena + "/DeadPanelNode/DeadPanel/CD"), 60));
            // Not before the injury countdown ends.
            Sight(8, 0.5);
            Host.Run(0.5);
            Assert.False(Shown(arena + "/ReviveTipsPanel"));
            Assert.True(Host.RunUntil(() => Shown(arena + "/ReviveTipsPanel"), 60));
            Assert.False(Shown(arena + "/DeadPanelNode/DeadPanel"));

            // A second sighting of 8 revives the robot and the tips close.
            Sight(8, 0.6);
            Assert.True(Host.RunUntil(() => !Shown(arena + "/ReviveTipsPanel"), 60));
            // Invincible a while after the revival.
            StandIns.StandInRobotSet(BRIRERELKeyHelper.GetKeyValueByKey(BRIRERELKeys.BRIRERELArmorUnderAttack), "{\"index\":2,\"damage\":600,\"playerID\":7,\"attackType\":0}");
            // A new 600-damage hit within a second of reviving leaves no dead panel.
            Host.Run(1);
            Assert.False(Shown(arena + "/DeadPanelNode/DeadPanel"));
        }

        [Fact]
        public void J35_a_random_skill_from_a_skill_box_reaches_the_robot_when_used()
        {
            EnterBattle();
            HostRoom("Arena");
            Assert.True(Playing());
            string random = View + "/FPVBattlePanel/ButtonRandomSkill";
            // Marker 47 gives a random skill, shown as one of the Skill1101 to Skill1104 children.
            // FirstOrDefault yields 0 while none is shown, and the found id is kept in skill.
            Sight(47, 0.5);
            int skill = 0;
            Assert.True(Host.RunUntil(() => (skill = Enumerable.Range(1101, 4).FirstOrDefault(id => Shown(random + "/Skill" + id))) != 0, 60));
            Host.Click(random + "/Button");
            // Using the skill writes an attack carrying that same skill id to the robot.
            Assert.True(Host.RunUntil(() => RobotValue(BRIRERELKeys.BRIRERELRobomasterSystemAbilitiesAttack).Contains("\"skillID\":" + skill), 60));
        }

        [Fact]
        public void J35_a_team_stronghold_is_held_after_four_sightings_of_its_marker_and_counted_in_both_players_results()
        {
            EnterBattle();
            var thrown = new System.Collections.Generic.List<string>();
            Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) thrown.Add(text); };
            HostRoom("Team");
            BobJoins("Team");
            Assert.True(Host.RunUntil(() => NetworkManager.singleton.numPlayers == 2, 60));
            mClient.StandardInput.WriteLine("toggle " + Room + "/ReadyButton on");
            int state = -1;
            EventMachine.Register(BattleEventID.EventID_JudgeStateChange, args => state = (int)args[0]);
            Host.Toggle(Room + "/ReadyButton", true);
            Assert.True(Host.RunUntil(() => Host.Find(View + "/BattlePanel") != null, 60));
            // A short match: the judge reads the time when the players are ready.
            ConfigurationManager.SetValue(15000, "MultiPlayerConfigurationData", "JudgeConfiguration", "Time", "value");
            Assert.True(Host.RunUntil(() => state == 5 && Shown(View + "/BattlePanel/QuitButton"), 60));
            string stronghold = View + "/BattlePanel/StrongholdStatusPanel/Content/StrongholdA";
            // Each sighting of marker 20 fills the stronghold by a quarter: three give 0.75 with
            // no success banner, the fourth gives 1 and shows it.
            foreach (double x in new[] { 0.1, 0.2, 0.3 })
            {
                Sight(20, x);
                Host.Run(0.5);
            }
            Assert.Equal(0.75f, Host.Find(stronghold + "/Progress").GetComponent<Image>().fillAmount);
            Assert.False(Shown(View + "/BattlePanel/StrongholdSucce"));
            Sight(20, 0.4);
            Host.Run(0.5);
            Assert.Equal(1f, Host.Find(stronghold + "/Progress").GetComponent<Image>().fillAmount);
            Assert.True(Shown(View + "/BattlePanel/StrongholdSucce"));
            // Once stronghold A is held, the StrongholdC status is not shown.
            Assert.False(Shown(View + "/BattlePanel/StrongholdStatusPanel/Content/StrongholdC"));

            // The host's robot (blue) hits Bob's: blue wins on score.
            int self = DataPool.FindChild("BattleData", "LocalPlayerData", "ID").GetValue<int>();
            // The hit is given to the second Player's robot with the host's player id as attacker,
            // so the host's blue side wins 1 to 0 on score, and the other Player shows LOSE and
            // the same numbers.
            mClient.StandardInput.WriteLine("robot BRIRERELArmorUnderAttack {\"index\":1,\"damage\":600,\"playerID\":" + self + ",\"attackType\":0}");
            string title = View + "/AccountsPanel/Title";
            Assert.True(Host.RunUntil(() => Shown(title + "/WIN"), 60));
            Assert.Equal("1", TextAt(title + "/BluelTitle/Num"));
            Assert.Equal("0", TextAt(title + "/RedTitle/Num"));
            Assert.True(ClientShows(title, "LOSE", 60));
            Assert.True(ClientShows(title + "/BluelTitle/Num", "Num [Text \"1\"]", 60));
            Assert.True(ClientShows(title + "/RedTitle/Num", "Num [Text \"0\"]", 60));
            Assert.Empty(thrown);
        }

        [Fact]
        public void J36_leaving_the_lobby_shuts_the_network_and_returns_to_the_menu()
        {
            EnterBattle();
            Host.Click(Lobby + "/TopBar/BackButton");
            Assert.True(Host.RunUntil(() => mState == "LOGIC.LogicState+StateMenu" && Host.Find("UIViewRoot/ViewMenu") != null, 60));
            // Leaving the lobby clears the network manager singleton at once, but its object is
            // removed only after a further frame, hence the Step before the last check.
            Assert.Null(NetworkManager.singleton);
            Host.Step();
            Assert.Null(Host.Find("AutoNetworkManager"));
        }
    }
}
