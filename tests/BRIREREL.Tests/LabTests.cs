using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>The LAB (J37-J46) from the menu's tile: the app started with a stored login, the
    /// programming page's side given as the page's bridge would give it (WebViewObject.Page),
    /// its answers read from the scripts the app gives the page, and the robot stand-in answering.</summary>
    public class LabTests : StandInTest
    {
        private const string Lab = "UIViewRoot/ViewLAB";
        private const string CodePage = Lab + "/ModulesRoot/ModuleCodeView/LabWorkPanel/CodePage";
        /// <summary>
        /// The course tab's page sits under ModuleCourseView but keeps the CodePage name below it.
        /// </summary>
        private const string CoursePage = Lab + "/ModulesRoot/ModuleCourseView/LabWorkPanel/CodePage";
        /// <summary>
        /// Robot keys the tests read or set, by the names the tests use.
        /// </summary>
        private const uint Transfer = 0x05000017, Install = 0x05000019, SystemConnection = 0x05000001, Activated = 0x0500004b;
        private WebViewObject mPage;
        /// <summary>
        /// mCallback numbers each request's cb_id; mMark holds how many scripts had been given
        /// before the last message, so Await sees only newer ones.
        /// </summary>
        private int mCallback, mMark;


        public override void Dispose()
        {
            // These roots survive scene changes and more than one of a name may exist, so each
            // name is destroyed until Find returns null.
            foreach (var name in new[] { "LogicRoot", "UIViewRoot", "BRIRERELControllerManager", "BRIRERELLabManager" })
            {
                GameObject kept;
                while ((kept = Host.Find(name)) != null) UnityEngine.Object.DestroyImmediate(kept);
            }
            // Removes the stored account, so the login EnterLab made does not reach the next test.
            BRIREREL.Foundations.Singleton<global::Base.AppService.AccountManager>.Instance.DeleteModelsInFileAndMemory();
            EventMachine.SetNull();
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "");
            // Activation goes back to false, as EnterLab and J40 may set it true.
            StandIns.StandInRobotSet(Activated, "{\"value\":false}");
            base.Dispose();
        }

        private static string Robot(uint key)
        {
            return StandIns.StandInRobotGet(key);
        }

        /// <summary>The menu's LAB tile, then the entrance's button (CodeButton, CourseButton); with
        /// the robot's Wi-Fi joined, the robot connects as the app starts.</summary>
        private void EnterLab(string button, string page = CodePage + "/Left/webpage/CodeModuleWebView", bool robot = false)
        {
            // Activation is set before the app starts, so the start already finds it on.
            if (robot) StandIns.StandInRobotSet(Activated, "{\"value\":true}");
            // A token the sign-in stand-in knows, so the token check (J04) asks nothing.
            string token = StandIns.Register(System.Guid.NewGuid().ToString("N") + "@mail.test", "Secret123");
            // PlayerPrefs.json holds the token; with robot it also sets kNetworkInterfaceType to
            // 1.
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), "{\"userToken\":\"" + token + "\"" + (robot ? ",\"kNetworkInterfaceType\":1}" : "}"));
            // Comes after the prefs file is written and before any root is made, so the app's
            // start finds the stored login.
            Host.Reset();
            // With robot, the joined Wi-Fi reports the name ROBOT-AP.
            if (robot) StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "ROBOT-AP");
            StandIns.StartWebStandIn();
            new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler)).AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LogicState>();
            // The menu appears only after the app has started, so the test waits up to 60 s for
            // its LAB button.
            Assert.True(Host.RunUntil(() => Host.Find("UIViewRoot/ViewMenu/Scroll View/Viewport/Content/ButtonEnterLAB") != null, 60));
            Host.Click("UIViewRoot/ViewMenu/Scroll View/Viewport/Content/ButtonEnterLAB");
            Assert.True(Host.RunUntil(() => Host.Find(Lab + "/EntrancePanel/" + button) != null, 60));
            Host.Click(Lab + "/EntrancePanel/" + button);
            // 0.3 s lets the chosen page open before its WebViewObject is looked up; Find
            // returning null here would throw.
            Host.Run(0.3);
            mPage = Host.Find(page).GetComponent<WebViewObject>();
        }

        /// <summary>The page sends control://PATH?ARGS&cb_id=..; the app's answer to it.</summary>
        private string Page(string path, string args = "")
        {
            // Example: the third request gets cb_id=cb3, and its answer is the script that
            // contains "jsbridge.cb3(".
            string id = "cb" + ++mCallback;
            Send("control://" + path + "?" + args + (args.Length > 0 ? "&" : "") + "cb_id=" + id);
            return Await("jsbridge." + id + "(");
        }

        private void Send(string message)
        {
            // Records the count of scripts given so far, so Await looks only at those given after
            // this message.
            mMark = mPage.StandInScriptsGiven;
            // Page must report that the message was taken; otherwise the test fails here, not in a
            // later wait.
            Assert.True(WebViewObject.Page(message));
        }

        /// <summary>The first script holding text that the app gave the page after its last message,
        /// waiting for it.</summary>
        private string Await(string text, double seconds = 60)
        {
            string found = null;
            // StandInScripts may keep fewer scripts than were given, so new ones are counted back
            // from its end. With 10 given before, 13 now and 5 kept, it skips 5 - 3 = 2 and
            // searches the last 3. Max keeps the skip at 0 when more are new than kept.
            Host.RunUntil(() => (found = mPage.StandInScripts.Skip(Math.Max(0, mPage.StandInScripts.Count - (mPage.StandInScriptsGiven - mMark))).FirstOrDefault(s => s.Contains(text))) != null, seconds);
            // Null if nothing matched in time.
            return found;
        }

        private static string Guid(string answer)
        {
            // Empty string when the answer has no guid field.
            return Regex.Match(answer, "\"guid\":\"(\\w+)\"").Groups[1].Value;
        }

        private string NewProject(int codeType, string code)
        {
            // createDsp answers with the new project's guid; saveDsp then stores its code type,
            // code and an empty Scratch description.
            string guid = Guid(Page("createDsp"));
            // The code is URL-escaped here; the Scratch description is given already escaped.
            Page("saveDsp", "guid=" + guid + "&codeType=" + codeType + "&pythonCode=" + Uri.EscapeDataString(code) + "&scratchDescription=%3Cxml%3E%3C%2Fxml%3E");
            return guid;
        }

        [Fact]
        public void J37_the_academy_links_open_and_the_code_and_course_tabs_load_their_pages()
        {
            EnterLab("CourseButton", CoursePage + "/Left/webpage/CourseModuleWebView");
            // The course tab loads the guide route of the workbench page.
            Assert.Contains("workbench.html#/guide", Host.Tree(CoursePage + "/Left"));
            // getLang answers with a languageID field.
            Assert.Contains("\"languageID\"", Page("getLang"));

            // goHome carries no cb_id and gets no answer, so Send is used instead of Page.
            Send("control://goHome");
            Assert.True(Host.Find(Lab + "/EntrancePanel").activeSelf);
            foreach (var link in new[] { "VideoCourseButton", "BlockGuideButton", "PythonAPIDocButton" })
            {
                Host.Click(Lab + "/EntrancePanel/" + link);
                // Each link opens an https address in the browser; Application.lastOpenedURL keeps
                // only the last one.
                Assert.StartsWith("https://", Application.lastOpenedURL);
            }
            Assert.Contains("python", Application.lastOpenedURL);
            Host.Click(Lab + "/EntrancePanel/CodeButton");
            // Entering the code tab afterwards shows its page visible and loaded.
            Assert.Contains("CodeModuleWebView [WebViewObject visible, loaded workbench.html#/", Host.Tree(CodePage + "/Left"));
        }

        [Fact]
        public void J38_projects_are_saved_listed_renamed_and_deleted_and_outlive_a_restart()
        {
            EnterLab("CodeButton");
            string blocks = NewProject(0, "print(1)\n");
            Page("goMenu", "guid=" + blocks);
            string python = NewProject(1, "print(2)\n");
            Page("renameProgram", "guid=" + blocks + "&title=Car%20Dance");
            // Two projects give two .dsp files under dsp_projects.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(PersistentPath, "dsp_projects"), "*.dsp").Length);
            // The rename shows up in the Scratch list by its new title.
            Assert.Contains("\"title\":\"Car Dance\"", Page("getScratchListData"));
            Assert.Contains(python, Page("getPythonListData"));

            Page("deleteProgram", "guid=" + python);
            // A new start reads the projects from their files.
            UnityEngine.Object.DestroyImmediate(Host.Find("BRIRERELLabManager"));
            // With the lab manager gone, this list can only come from the project files.
            string list = Page("getScratchListData");
            Assert.Contains(blocks, list);
            Assert.Contains("Car Dance", list);
            // The deleted project stays gone after the restart.
            Assert.DoesNotContain(python, Page("getPythonListData"));
            // The renamed project's file takes its title as its name.
            Assert.True(File.Exists(Path.Combine(PersistentPath, "dsp_projects", "Car Dance.dsp")));
        }

        [Fact]
        public void J39_a_program_is_sent_to_the_robot_runs_completes_and_stops()
        {
            EnterLab("CodeButton");
            // Books carStatus events, which the app answers as jsbridge.carStatus(N) scripts.
            Page("bookCarStatus", "evt=carStatus");
            string guid = Guid(Page("createDsp"));
            // Shared tail of the runBlock query: codeType 1, escaped code print(1) with a newline,
            // empty Scratch description.
            string code = "&codeType=1&pythonCode=print(1)%0A&scratchDescription=";
            Assert.Contains(guid, Page("runBlock", "guid=" + guid + code));
            // The page must get carStatus(2) and then carStatus(4) for this run.
            Assert.NotNull(Await("jsbridge.carStatus(2)"));
            Assert.NotNull(Await("jsbridge.carStatus(4)"));
            // The transfer value the app set on the robot names the project and its file under
            // dsp_projects.
            string sent = Robot(Transfer);
            Assert.Contains(guid, sent);
            Assert.Contains("dsp_projects/" + guid, sent);

            // The robot holds it now (the md5 check matches): it runs at once, and a stop ends it.
            Page("runBlock", "guid=" + guid + code);
            Assert.NotNull(Await("jsbridge.carStatus(2)"));
            Page("stopBlock");
            // After stopBlock, carStatus(4) must come within 1 s.
            Assert.NotNull(Await("jsbridge.carStatus(4)", 1));
            // The transfer value is unchanged, so no second transfer was made.
            Assert.Equal(sent, Robot(Transfer));
        }

        [Fact]
        public void An_edited_program_fails_the_robots_md5_check_and_is_sent_again()
        {
            EnterLab("CodeButton");
            Page("bookCarStatus", "evt=carStatus");
            string guid = Guid(Page("createDsp"));
            Page("runBlock", "guid=" + guid + "&codeType=1&pythonCode=print(1)%0A&scratchDescription=");
            Assert.NotNull(Await("jsbridge.carStatus(4)"));
            string first = Robot(Transfer);

            // Same guid with changed code: the transfer value must change, so the program is sent
            // again.
            Page("runBlock", "guid=" + guid + "&codeType=1&pythonCode=print(2)%0A&scratchDescription=");
            Assert.NotNull(Await("jsbridge.carStatus(2)"));
            Assert.Contains(guid, Robot(Transfer));
            Assert.NotEqual(first, Robot(Transfer));
        }

        [Fact]
        public void J40_a_program_set_as_a_skill_is_installed_in_its_slot_and_again_on_connect()
        {
            EnterLab("CodeButton");
            string guid = NewProject(1, "print(1)\n");
            // setProgramType with type=1 answers code 0, and the list then shows the project as
            // type 1.
            Assert.Contains("\"code\":0", Page("setProgramType", "guid=" + guid + "&type=1"));
            Assert.Contains("\"type\":1", Page("getPythonListData"));
            // The transfer puts the program in skill slot 0.
            Assert.Contains("\"SkillIndex\":0", Robot(Transfer));
            // The skill is kept in skills.xml by its guid.
            Assert.Contains("<guid>" + guid + "</guid>", File.ReadAllText(Path.Combine(PersistentPath, "skills.xml")));

            StandIns.StandInRobotSet(Activated, "{\"value\":true}");
            try
            {
                StandIns.StandInRobotSet(SystemConnection, "{\"value\":true}");
                // ?. gives null until an install value exists, and == true turns that into false
                // so the wait goes on.
                Assert.True(Host.RunUntil(() => Robot(Install)?.Contains(guid) == true, 60));
                Assert.Contains("\"SkillIndex\":0", Robot(Install));
            }
            finally
            {
                // Both robot flags are reset even when the wait fails.
                StandIns.StandInRobotSet(SystemConnection, "{\"value\":false}");
                StandIns.StandInRobotSet(Activated, "{\"value\":false}");
            }
        }

        [Fact]
        public void J41_a_project_is_exported_through_the_save_dialog_and_imported_through_the_open_dialog()
        {
            string file = Path.Combine(PersistentPath, "shared.dsp");
            // The save and open dialogs are given the same path, so the export writes the file the
            // import reads.
            StandIns.SetNativeVariable("BRIREREL_SAVE_FILE", file);
            StandIns.SetNativeVariable("BRIREREL_OPEN_FILE", file);
            try
            {
                EnterLab("CodeButton");
                string guid = NewProject(1, "print(1)\n");
                Page("shareProgram", "guid=" + guid);
                // The export writes the file within the wait.
                Assert.True(Host.RunUntil(() => File.Exists(file), 60));

                // dspIntoLab carries no cb_id; its result comes back as a jsbridge.onReceiveDsp
                // script.
                Send("control://dspIntoLab");
                string received = Await("jsbridge.onReceiveDsp(");
                Assert.NotNull(received);
                string copy = Guid(received);
                // The import gets a new guid, so it adds a copy beside the exported project.
                Assert.NotEqual(guid, copy);
                Assert.Contains(copy, Page("getPythonListData"));
            }
            finally
            {
                // Clears both dialog paths even when an assert fails.
                StandIns.SetNativeVariable("BRIREREL_SAVE_FILE", null);
                StandIns.SetNativeVariable("BRIREREL_OPEN_FILE", null);
            }
        }

        [Fact]
        public void Importing_a_file_that_is_no_dsp_adds_no_project()
        {
            string file = Path.Combine(PersistentPath, "notes.txt");
            File.WriteAllText(file, "not a program");
            StandIns.SetNativeVariable("BRIREREL_OPEN_FILE", file);
            try
            {
                EnterLab("CodeButton");
                Send("control://dspIntoLab");
                // The failure shows in the UI tree as lab_import_dsp_fail1.
                Assert.True(Host.RunUntil(() => Host.Tree("UIViewRoot").Contains("lab_import_dsp_fail1"), 60));
                // No project was added.
                Assert.Contains("\"list\":[]", Page("getPythonListData"));
            }
            finally
            {
                StandIns.SetNativeVariable("BRIREREL_OPEN_FILE", null);
            }
        }

        [Fact]
        public void A_corrupt_project_file_is_left_out_of_the_list()
        {
            Directory.CreateDirectory(Path.Combine(PersistentPath, "dsp_projects"));
            // Plain text where an encrypted project file is expected.
            File.WriteAllText(Path.Combine(PersistentPath, "dsp_projects", "broken.dsp"), "not encrypted xml");
            EnterLab("CodeButton");
            string guid = NewProject(0, "print(1)\n");
            // Removing the manager makes the next request read the list from the files.
            UnityEngine.Object.DestroyImmediate(Host.Find("BRIRERELLabManager"));
            string list = Page("getScratchListData");
            Assert.Contains(guid, list);
            // Only one guid in the list: the broken file is left out, and the list still loads.
            Assert.Single(Regex.Matches(list, "\"guid\""));
        }

        [Fact]
        public void J42_a_guided_course_is_kept_run_on_the_robot_and_its_level_handed_to_growth()
        {
            EnterLab("CourseButton", CoursePage + "/Left/webpage/CourseModuleWebView");
            Page("bookCarStatus", "evt=carStatus");
            // The guide is stored as guide_projects/lesson1.dsp.
            Page("saveGuideXml", "guideName=lesson1&scratchDescription=%3Cxml%3Elesson%3C%2Fxml%3E");
            Assert.True(File.Exists(Path.Combine(PersistentPath, "guide_projects", "lesson1.dsp")));
            Page("loadGuideXml", "guideName=lesson1");
            // loadGuideXml hands the saved workspace back, unescaped, through
            // jsbridge.loadWorkspace.
            Assert.NotNull(Await("jsbridge.loadWorkspace(\"<xml>lesson</xml>\")"));

            // runBlock without a guid runs the guide's code, and its transfer path points into
            // guide_projects.
            Send("control://runBlock?pythonCode=print(1)%0A&scratchDescription=%3Cxml%3E%3C%2Fxml%3E");
            Assert.NotNull(Await("jsbridge.carStatus(2)"));
            Assert.Contains("guide_projects/", Robot(Transfer));
            Assert.NotNull(Await("jsbridge.carStatus(4)"));

            Page("setMasteryLevelCompleted", "levelNum=3");
            // The level reaches the growth manager's cache as MasterRoadCompleteLevel.
            Assert.Equal(3, global::Module.Account.BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(global::Module.Account.UserGrowthDataType.MasterRoadCompleteLevel));
        }

        [Fact]
        public void J43_a_recorded_clip_is_added_to_a_project_and_played()
        {
            // A clip as the recorder keeps it: Opus frames of 20 ms, each after its 2-byte length.
            var encoder = new Concentus.Structs.OpusEncoder(48000, 1, Concentus.Enums.OpusApplication.OPUS_APPLICATION_VOIP);
            // The clip is a stream of 2-byte lengths, each followed by that many bytes of Opus
            // frame.
            var clip = new MemoryStream();
            var packet = new byte[400];
            for (int frame = 0; frame < 10; frame++)
            {
                // 960 samples at 48 kHz is 20 ms; the sine steps 0.05 rad per sample, at amplitude
                // 8000, and runs on across frames.
                var pcm = Enumerable.Range(0, 960).Select(i => (short)(8000 * Math.Sin((frame * 960 + i) * 0.05))).ToArray();
                int length = encoder.Encode(pcm, 0, 960, packet, 0, packet.Length);
                // BitConverter writes the length in the machine's byte order.
                clip.Write(BitConverter.GetBytes((short)length), 0, 2);
                clip.Write(packet, 0, length);
            }
            EnterLab("CodeButton");
            // The Windows player keeps its data in StreamingAssets (Common.DataPath).
            string clips = Path.Combine(Application.streamingAssetsPath, "RecordAudio");
            // Written after EnterLab, into the RecordAudio folder.
            Directory.CreateDirectory(clips);
            File.WriteAllBytes(Path.Combine(clips, "hello_1.opus"), clip.ToArray());
            try
            {
                string guid = NewProject(0, "print(1)\n");
                // The recording list shows the clip by its file name without extension.
                Assert.Contains("hello_1", Page("getRecordAudioList"));
                // The list argument is URL-escaped JSON naming the clip to add.
                Page("importRecordAudio", "list=" + Uri.EscapeDataString("[{\"audio_name\":\"hello_1\"}]"));
                // The project's audio list gives the AudioId under which the clip was added.
                string audio = Regex.Match(Page("getDspAudioList", "guid=" + guid), "\"AudioId\":\"(\\w+)\"").Groups[1].Value;
                Assert.NotEmpty(audio);

                Page("playCustomAudio", "guid=" + guid + "&audio_id=" + audio + "&evt=played");
                // The app answers the "played" event with the value 100.
                Assert.NotNull(Await("jsbridge.played(JSON.parse('100'))"));
                var played = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.GetAudioSource().clip;
                // 10 frames of 960 samples decode to 9600 samples.
                Assert.Equal(9600, played.samples);
            }
            finally
            {
                // The clip is deleted even when an assert fails.
                File.Delete(Path.Combine(clips, "hello_1.opus"));
            }
        }

        [Fact]
        public void J44_the_status_panel_shows_the_robots_values_and_the_FPV_button_opens_the_FPV_tool()
        {
            EnterLab("CodeButton", robot: true);
            Page("bookBattery", "evt=battery");
            // The booked battery event arrives as jsbridge.battery(100).
            Assert.NotNull(Await("jsbridge.battery(100)"));
            // The gimbal attitude set through its key shows on the status panel's pitch cell as
            // 12.5 with a degree sign.
            StandIns.StandInRobotSet(BRIRERELKeyHelper.GetKeyValueByKey(BRIRERELKeys.GimbalAttitude), "{\"pitch\":12.5,\"yaw\":0,\"roll\":0,\"yawOpposite\":-30}");
            var pitch = Host.Find(CodePage + "/Right/StatusPanelRoot/StatusPanel(Clone)/Scroll View/Viewport/Content/PitchCell/ValueText").GetComponent<Text>();
            Assert.True(Host.RunUntil(() => pitch.text == "12.5°", 60));
            // "{}" clears the attitude again.
            StandIns.StandInRobotSet(BRIRERELKeyHelper.GetKeyValueByKey(BRIRERELKeys.GimbalAttitude), "{}");

            // The robot's camera on the code page's FPV panel and in the FPV tool.
            Assert.True(Host.RunUntil(() => Regex.IsMatch(Host.Tree(CodePage + "/Right/LabFPVPanelRoot"), "Screen \\[Image texture 1280x720 RGB24, [1-9]"), 60));
            // The FPV button opens the tool, and one step lets it build.
            Host.Click(CodePage + "/TopBar/TopButtons/FPVButton");
            Host.Step();
            // The screen must show a 1280x720 RGB24 texture whose next number starts with a digit
            // from 1 to 9.
            Assert.True(Host.RunUntil(() => Regex.IsMatch(Host.Tree("UIViewRoot/ViewFPVTool/FPVScreen"), "Screen \\[Image texture 1280x720 RGB24, [1-9]"), 60));
            // The page is hidden while the tool is open and visible again once its exit button
            // closes it.
            Assert.False(mPage.GetVisibility());
            Host.Click("UIViewRoot/ViewFPVTool/BackImage/ExistButton");
            Host.Run(0.2);
            Assert.Null(Host.Find("UIViewRoot/ViewFPVTool"));
            Assert.True(mPage.GetVisibility());
        }

        [Fact]
        public void J46_the_simulators_connect_leaves_the_robots_controller_unlocked()
        {
            EnterLab("CodeButton");
            // Entering without the robot leaves the Real controller's ControlLock off.
            Assert.False(global::Base.CONTROL.ControllerFactory.GetControl(global::Base.CONTROL.ConnectMode.Real).ControlLock);
        }
    }
}
