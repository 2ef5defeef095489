using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J01: the first scene's objects started as the Player starts them (the LogicState root,
    /// UIViewRoot on the canvas), routed after a second by the stored login.</summary>
    public class StartTests : StandInTest
    {
        private string mState;

        public override void Dispose()
        {
            // The start's objects are kept across scenes; the test removes them (its root, the canvas
            // and the controller manager the canvas asked for) and signs the process-wide account out.
            // The process-wide services' own objects stay, as in the app. A prompt left open (the menu's
            // token check refusing a stored token, J04) is closed first, as its layer counts its opens.
            InfoShow.ClosePrompt();
            foreach (var name in new[] { "LogicRoot", "UIViewRoot", "BRIRERELControllerManager" })
            {
                GameObject kept;
                while ((kept = Host.Find(name)) != null) Object.DestroyImmediate(kept);
            }
            BRIREREL.Foundations.Singleton<global::Base.AppService.AccountManager>.Instance.DeleteModelsInFileAndMemory();
            EventMachine.SetNull();
            base.Dispose();
        }

        private void StartApp()
        {
            StandIns.StartWebStandIn();
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, args => mState = (string)args[0]);
            new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler)).AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LogicState>();
            Host.Run(3);
        }

        private static int RunningSystems()
        {
            var systems = typeof(SystemManager).GetField("mSystemList", BindingFlags.Instance | BindingFlags.NonPublic);
            return ((IList)systems.GetValue(global::Base.TOOL.U3DSingleton<SystemManager>.Instance)).Count;
        }

        [Fact]
        public void J01_with_no_stored_login_the_start_opens_the_login_view()
        {
            StartApp();
            Assert.Equal("LOGIC.LogicState+StateLoginAndRegister", mState);
            Assert.NotNull(Host.Find("UIViewRoot/ViewLoginAndRegister"));
            Assert.Equal(16 + 1, RunningSystems());
        }

        [Fact]
        public void The_login_views_buttons_reach_their_handlers_through_its_prefab_file()
        {
            StartApp();
            const string login = "UIViewRoot/ViewLoginAndRegister";
            Host.Click(login + "/ViewPrivacyPolicy(Clone)/AgreeButton");
            Host.Step();
            Assert.True(BRIREREL.Foundations.BRIRERELPlayerPrefs.HasKey("PrivacyPolicy"));
            Assert.Null(Host.Find(login + "/ViewPrivacyPolicy(Clone)"));
            Assert.False(Host.Find(login + "/LoginRoot").activeSelf);

            Host.Click(login + "/Entrance/LoginButton");
            Assert.True(Host.Find(login + "/LoginRoot/Step1/Mask/MoveRoot/CellList/LoginButton").activeInHierarchy);
            Assert.False(Host.Find(login + "/Entrance").activeSelf);
        }

        [Fact]
        public void J02_Esc_in_the_menu_asks_to_quit_no_stays_and_yes_quits()
        {
            // A token the sign-in stand-in knows, so the menu's token check (J04) asks nothing.
            string token = StandIns.Register(System.Guid.NewGuid().ToString("N") + "@mail.test", "Secret123");
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), "{\"userToken\":\"" + token + "\"}");
            Host.Reset();
            StartApp();
            const string prompt = "UIViewRoot/InfoShowLayer/ViewInfoShow";
            void Escape()
            {
                Host.Key("Escape", true);
                Host.Step();
                Host.Key("Escape", false);
            }
            // No stays in the app, and the menu asks again.
            Escape();
            Assert.Equal("menu_popup_quit_desc", Host.Find(prompt + "/BackGround/ContentText").GetComponent<Text>().text);
            Host.Click(prompt + "/BackGroundCopy/SelectPanel/CancelButton");
            Assert.True(Host.RunUntil(() => Host.Find(prompt) == null, 60));
            Escape();
            Host.Click(prompt + "/BackGroundCopy/SelectPanel/OKButton");
            Assert.True(Host.RunUntil(() => Host.QuitRequested, 60));
        }

        [Fact]
        public void J01_with_a_stored_token_the_start_opens_the_menu()
        {
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), "{\"userToken\":\"stored-token\"}");
            Host.Reset();
            StartApp();
            Assert.Equal("LOGIC.LogicState+StateMenu", mState);
            Assert.NotNull(Host.Find("UIViewRoot/ViewMenu"));
            Assert.Equal(16 + 1, RunningSystems());
        }

        [Fact]
        public void J01_with_the_robot_reachable_at_start_the_start_still_opens_the_menu()
        {
            // An activated robot's Wi-Fi joined and the wireless interface chosen before the start:
            // the robot connects while the start's systems come up (the LAB's reinstalls its skills).
            uint activated = BRIRERELKeyHelper.GetKeyValueByKey(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated);
            StandIns.StandInRobotSet(activated, "{\"value\":true}");
            string ssid = System.Environment.GetEnvironmentVariable("BRIREREL_WIFI_SSID");
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), "{\"userToken\":\"stored-token\",\"kNetworkInterfaceType\":1}");
            Host.Reset();
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "ROBOT-AP");
            bool connected = false;
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, args => connected |= (bool)args[0]);
            try
            {
                StartApp();
                Assert.True(connected);
                Assert.Equal("LOGIC.LogicState+StateMenu", mState);
                Assert.NotNull(Host.Find("UIViewRoot/ViewMenu"));
                Assert.Equal(16 + 1, RunningSystems());
            }
            finally
            {
                StandIns.StandInRobotSet(activated, "{\"value\":false}");
                StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", ssid);
            }
        }
    }
}
