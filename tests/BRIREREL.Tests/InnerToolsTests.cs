using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Base.AppService;
using COMMON;
using LOGIC;
using Module.InnerTools.View;
using Module.RobotFactory.System;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J63-J68: the inner tools view made under the UI root after a start (nothing in the app
    /// opens it), a page shown by its menu toggle; J65's factory cross-activation on connect.</summary>
    public class InnerToolsTests : StandInTest
    {
        /// <summary>
        /// Instantiate names a copy after its prefab with "(Clone)", so this is the path of the
        /// view ShowPage makes.
        /// </summary>
        private const string Tools = "UIViewRoot/ViewInnerTools(Clone)";

        public override void Dispose()
        {
            // Find is repeated until nothing of that name is left, so every object with the name
            // is destroyed, not only the first one found.
            foreach (var name in new[] { "LogicRoot", "UIViewRoot", "BRIRERELControllerManager" })
            {
                GameObject kept;
                while ((kept = Host.Find(name)) != null) UnityEngine.Object.DestroyImmediate(kept);
            }
            // Clears the accounts the app stored during the test, both in the file and in memory,
            // before the event machine is dropped.
            BRIREREL.Foundations.Singleton<AccountManager>.Instance.DeleteModelsInFileAndMemory();
            EventMachine.SetNull();
            base.Dispose();
        }

        /// <summary>
        /// The preferences file is written before Host.Reset and before the roots are made, so it
        /// is in place when the app starts. The default gives only a stored user token, which J68
        /// expects to see sent to the server.
        /// </summary>
        private void StartApp(string prefs = "\"userToken\":\"stored-token\"", string web = null)
        {
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), "{" + prefs + "}");
            Host.Reset();
            StandIns.StartWebStandIn();
            if (web != null) Environment.SetEnvironmentVariable("BRIREREL_WEB_STANDIN", web);
            new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler)).AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LogicState>();
            // Runs the host for 3 so the start-up settles before a test touches the UI.
            Host.Run(3);
        }

        /// <summary>Makes the view and turns on the menu toggle of the page with that title.</summary>
        private static string ShowPage(string title, string page)
        {
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("ViewInnerTools"), Host.Find("UIViewRoot").transform);
            // Only active menu entries are matched, by the text of their UpText label, and setting
            // isOn on the match is what shows its page.
            foreach (Transform toggle in Host.Find(Tools + "/MenuScrollView/Viewport/Content").transform)
                if (toggle.gameObject.activeSelf && toggle.Find("UpText").GetComponent<Text>().text == title)
                    toggle.GetComponent<Toggle>().isOn = true;
            // One host step lets the toggle's change take effect before the page is checked.
            Host.Step();
            Assert.True(Host.Find(Tools + "/RightBar/" + page + "(Clone)").activeSelf);
            // The returned prefix ends in a slash, so callers append a node path such as
            // DeleteCacheNode/Button.
            return Tools + "/RightBar/" + page + "(Clone)/Viewport/Content/";
        }

        [Fact]
        public void J64_the_app_page_switches_the_simulator_on_deletes_the_firmware_cache_and_makes_and_removes_the_overlay()
        {
            string cache = Common.DataPath + "FirewareUpgrade/";
            // A version folder inside the cache gives the delete something to remove; the assert
            // then expects the whole cache folder to be gone, not just emptied.
            Directory.CreateDirectory(cache + "00.06.0200");
            StartApp();
            string page = ShowPage("APP", "ViewAPP");
            try
            {
                Host.Toggle(page + "SimulatorSwitchNode/Toggle", true);
                Assert.True(GlobeValue.IsSimulator);
                Host.Click(page + "DeleteCacheNode/Button");
                Assert.False(Directory.Exists(cache));

                // The debug overlay starts off. Turning on the On toggle makes
                // ViewDebugInfo(Clone) under the UI root, and a host step is needed before its FPS
                // text is there.
                Assert.True(Host.Find(page + "DebugInfoSwitchNode/OffToggle").GetComponent<Toggle>().isOn);
                Host.Toggle(page + "DebugInfoSwitchNode/OnToggle", true);
                Host.Step();
                Assert.Contains("FPS : ", Host.Find("UIViewRoot/ViewDebugInfo(Clone)/Text").GetComponent<Text>().text);
                Host.Toggle(page + "DebugInfoSwitchNode/OffToggle", true);
                Host.Step();
                Assert.Null(Host.Find("UIViewRoot/ViewDebugInfo(Clone)"));
            }
            finally
            {
                // IsSimulator is static, so it is set back even when an assert fails; otherwise
                // later tests would run in simulator mode.
                GlobeValue.IsSimulator = false;
            }
        }

        [Fact]
        public void J63_the_vision_page_shows_on_the_label_of_the_mode_the_robot_reports()
        {
            StartApp();
            string page = ShowPage("导航", "ViewVrsion");
            try
            {
                StandIns.StandInRobotSet(BRIRERELKeys.VisionSetting, "{\"type\":" + (int)BRIRERELDetectionType.Tracking + "}");
                // The label changes only after the app reads the reported setting, so the test
                // waits up to 60 instead of checking at once.
                Assert.True(Host.RunUntil(() => Host.Find(page + "VisionAutoFollowNode/Button/Text").GetComponent<Text>().text == "ON", 60));
                Assert.Equal("OFF", Host.Find(page + "VisionAutoAimNode/Button/Text").GetComponent<Text>().text);
            }
            finally
            {
                // Puts back the empty vision setting that the other tests start with.
                StandIns.StandInRobotSet(BRIRERELKeys.VisionSetting, "{}");
            }
        }

        [Fact]
        public void J66_the_lab_page_decrypts_the_dsp_projects_and_encrypts_them_again()
        {
            StartApp();
            string folder = Path.Combine(PersistentPath, "dsp_projects");
            Directory.CreateDirectory(folder);
            // The sample is encrypted with the lab page's own key and vector, so its decrypt
            // button can read it.
            string encrypted = AESCrypt.encryptAES("<dsp><title>one</title></dsp>", ViewLab.GetDspEncryptKey(), ViewLab.GetDspEncryptVector(), false);
            File.WriteAllText(Path.Combine(folder, "one.dsp"), encrypted);
            // A file without the .dsp extension, which the assert below expects not to be copied
            // into decrypted_project.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "left alone");
            string page = ShowPage("实验室", "ViewLab");

            Host.Click(page + "DecryptDspNode/Button");
            string decrypted = Path.Combine(folder, "decrypted_project", "one.dsp");
            Assert.Equal("<dsp><title>one</title></dsp>", File.ReadAllText(decrypted));
            Assert.False(File.Exists(Path.Combine(folder, "decrypted_project", "notes.txt")));

            Host.Click(page + "EncryptDspNode/Button");
            // Encrypting again rewrites the decrypted file in place and must give exactly the
            // first cipher text, so the same key and vector yield the same output.
            Assert.Equal(encrypted, File.ReadAllText(decrypted));
        }

        [Fact]
        public void J67_the_upgrade_test_tool_lists_the_servers_versions_and_downloads_a_versions_modules()
        {
            string folder = Common.DataPath + "TestFirewareUpgrade/";
            try
            {
                StartApp();
                string page = ShowPage("升级测试工具", "ViewUpgradeTestTool");
                var low = Host.Find(page + "FirmwareLowVersionSelectNode/Dropdown").GetComponent<Dropdown>();
                // The version list comes from the server, so the dropdown fills only after some
                // host time.
                Assert.True(Host.RunUntil(() => low.options.Count > 0, 60));
                Assert.Equal("00.06.0200", low.options[0].text);
                Assert.Equal("请下载固件包", Host.Find(page + "InfoNode").GetComponent<Text>().text);

                Host.Click(page + "DownButton");
                string module = folder + "00.06.0200/xw607_0100_00.06.0200.bin";
                Assert.True(Host.RunUntil(() => Host.Find(page + "InfoNode").GetComponent<Text>().text == "等待升级", 60));
                Assert.StartsWith("BRIREREL stand-in firmware", File.ReadAllText(module));
            }
            finally
            {
                // The downloads are removed even when the test fails, so a later run starts
                // without them.
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void J68_the_master_board_page_deletes_the_users_scores_on_the_server()
        {
            var listener = new HttpListener();
            string server = StandIns.UnansweredUrl();
            listener.Prefixes.Add(server + "/");
            listener.Start();
            string seen = null;
            Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                seen = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + context.Request.Headers["token"];
                context.Response.Close();
            });
            try
            {
                StartApp();
                string page = ShowPage("大师榜", "ViewMasterBoard");
                Environment.SetEnvironmentVariable("BRIREREL_WEB_STANDIN", server);
                Host.Click(page + "DeleteData/Button");
                Host.Step();
                // The delete asks for confirmation first; OK in the two-button panel sends it.
                Host.Click("UIViewRoot/InfoShowLayer/ViewInfoShow/BackGroundCopy/SelectPanel/OKButton");
                Assert.True(Host.RunUntil(() => Host.Tree("UIViewRoot").Contains("删除成功"), 60));
                // The token is the one StartApp's default preferences store.
                Assert.Equal("DELETE /api.example/api/v2/user/score stored-token", seen);
            }
            finally
            {
                listener.Stop();
                StandIns.StartWebStandIn();
            }
        }

        [Fact]
        public void J65_a_factory_users_cross_activation_goes_out_when_the_robot_connects_and_is_refused()
        {
            // The whitelist's bulletin is not reached, so the stored flags stand. The robot is an
            // activated one (an unactivated one would also start the activation's guidance).
            object result = null;
            // Registered before the app starts, so a result sent during start-up is not missed.
            EventMachine.Register(FactoryEventID.Event_CrossActivateResult, args => result = args[0]);
            uint activated = BRIRERELKeyHelper.GetKeyValueByKey(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated);
            StandIns.StandInRobotSet(activated, "{\"value\":true}");
            // The current SSID variable is saved so the finally block can put it back.
            string ssid = Environment.GetEnvironmentVariable("BRIREREL_WIFI_SSID");
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "ROBOT-AP");
            try
            {
                // The stored flags mark a factory user with cross activation pending and network
                // interface type 1, and the unanswered web address leaves the app without a server
                // reply.
                StartApp("\"userToken\":\"stored-token\",\"kNetworkInterfaceType\":1,\"IsCrossActivateKey\":1,\"isFactoryUserKey\":1", StandIns.UnansweredUrl());
                Assert.True(Host.RunUntil(() => result != null, 60));
                // result holds args[0] as an object, so the 2 compared here is a boxed int and
                // matches only if the app sent an int 2.
                Assert.Equal(2, result);
            }
            finally
            {
                StandIns.StandInRobotSet(activated, "{\"value\":false}");
                StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", ssid);
                StandIns.StartWebStandIn();
                // Both factory flags are static and are cleared so that later tests do not start
                // as a factory user.
                FactoryGlobalValue.isCrossActivate = FactoryGlobalValue.isFactoryUser = false;
            }
        }
    }
}
