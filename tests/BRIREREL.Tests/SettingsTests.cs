using System.Collections.Generic;
using System.IO;
using System.Linq;
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J14, J48, J51-J53, J57-J59: what a person reaches from the menu's gear and help
    /// buttons, through the app started as the Player starts it, with the S1 or the EDU robot
    /// connected over its Wi-Fi.</summary>
    public class SettingsTests : StandInTest
    {
        private const string Setting = "UIViewRoot/ViewSetting";
        private const string Prompt = "UIViewRoot/InfoShowLayer/ViewInfoShow";
        /// <summary>
        /// Filled by the toast listener that StartConnected registers, with each toast's content;
        /// StartConnected's wait and J57 look in it.
        /// </summary>
        private readonly List<string> mToasts = new List<string>();

        public override void Dispose()
        {
            // Each name is looked up until none is left, so no root outlives the test.
            foreach (var name in new[] { "LogicRoot", "UIViewRoot", "BRIRERELControllerManager" })
            {
                GameObject kept;
                while ((kept = Host.Find(name)) != null) Object.DestroyImmediate(kept);
            }
            EventMachine.SetNull();
            // Tests read English texts, so English is set back even after a test changes the
            // language.
            Languages.SetCurrentLanguageType(BRIRERELLanguageType.en);
            StandIns.SetNativeVariable("BRIREREL_ROBOT_MODEL", "");
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated, "{\"value\":false}");
            StandIns.StandInRobotSet(BRIRERELKeys.WirelessLinkCountryCode, "{}");
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELWiFiLinkSNR, "{}");
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterServoOnlineModules, "{\"list\":[1,2]}");
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELWiFiLinkSSID, "{\"value\":\"RM-STANDIN\"}");
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELWiFiLinkPassword, "{\"value\":\"12345678\"}");
            base.Dispose();
        }

        /// <summary>
        /// The account token of this start, written into a new preferences file and expected in the
        /// feedback page's script and upload (J59).
        /// </summary>
        private string mToken;

        /// <summary>Starts the app at the menu with the robot (the model given) connected.</summary>
        private void StartConnected(string model = "S1")
        {
            StandIns.SetNativeVariable("BRIREREL_ROBOT_MODEL", model);
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated, "{\"value\":true}");
            // A token the sign-in stand-in knows, so the menu's token check (J04) asks nothing.
            mToken = StandIns.Register(System.Guid.NewGuid().ToString("N") + "@mail.test", "Secret123");
            // The preferences file is written only when none exists, so a second start in the same
            // test keeps the file, and its token, from the first start.
            if (!File.Exists(Path.Combine(PersistentPath, "PlayerPrefs.json")))
                File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), "{\"userToken\":\"" + mToken + "\",\"kNetworkInterfaceType\":1}");
            Host.Reset();
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "ROBOT-AP");
            StandIns.StartWebStandIn();
            // Toasts are recorded by content, and the connection toast arrives as its text key, so
            // the wait below looks for that key.
            EventMachine.Register(CommonEventID.Event_UIView_Toast, a => mToasts.Add(((ToastEntity)a[0]).content));
            new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler)).AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LogicState>();
            // All three must hold at once: the menu is built, the loading view is gone and the
            // connection toast was shown, with 60 as the wait's limit.
            Assert.True(Host.RunUntil(() => Host.Find("UIViewRoot/ViewMenu") != null && Host.Find("UIViewRoot/ViewLoading") == null
                && mToasts.Contains("common_connect_sucess_toast"), 60));
        }

        /// <summary>Opens the settings from the menu's gear, at the tab given.</summary>
        private void OpenSettings(string tab)
        {
            // The host runs 0.3 and then 0.5 between clicks, so the view and the tab's page are
            // shown before the caller looks for their nodes.
            Host.Click("UIViewRoot/ViewMenu/SettingButton");
            Host.Run(0.3);
            Host.Click(Setting + "/LeftBar/Viewport/Content/" + tab + "Toggle");
            Host.Run(0.5);
        }

        private static string Robot(BRIRERELKeys key)
        {
            return StandIns.StandInRobotGet(key);
        }

        private static void ConfirmPrompt()
        {
            // The prompt has two layouts: a select panel and a single panel, each with its own OK
            // button. The select panel's OK is used when it exists and is active; a missing node
            // counts as inactive through ?. and == true.
            Host.Click(Host.Find(Prompt + "/BackGroundCopy/SelectPanel/OKButton")?.activeInHierarchy == true
                ? Prompt + "/BackGroundCopy/SelectPanel/OKButton" : Prompt + "/BackGroundCopy/Panel/OKButton");
            Host.Run(0.3);
        }

        [Fact]
        public void J48_the_tabs_write_to_the_robot_keep_the_switches_and_save_on_close()
        {
            StartConnected();
            OpenSettings("Control");
            // Custom UI is off on the robot while the settings are open.
            Assert.Contains("\"id\":8,\"enable\":false", Robot(BRIRERELKeys.BRIRERELRobomasterSystemFunctionEnable));
            var control = Setting + "/RightBar/ControlScrollView/Viewport/Content/";
            Host.Toggle(control + "MoveSpeedNode/TapToggle/Toggle3", true);
            Host.Slide(control + "MoveSpeedNode/MoveNode/MoveFNode/Slider", 2.5f);
            Host.Toggle(control + "GyroNode/SwitchButton", true);
            Host.Slide(control + "GyroSensitivityNode/Slider", 80);
            // Half a second lets the writes reach the robot before the asserts; picking Toggle3 is
            // stored as speed level 4, and the slider's 2.5 as the maximum forward speed.
            Host.Run(0.5);
            Assert.Equal("{\"value\":4}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemChassisSpeedLevel));
            Assert.Equal("{\"value\":2.5}", Robot(BRIRERELKeys.BRIRERELMainControllerMaxSpeedForward));

            Host.Click(Setting + "/LeftBar/Viewport/Content/SystemToggle");
            Host.Run(0.5);
            var system = Setting + "/RightBar/SystemScrollView/Viewport/Content/";
            Host.Slide(system + "DeviceAudioNode/Slider", 70);
            Host.Toggle(system + "GPSNode/SwitchButton", true);
            Host.Run(0.5);
            Assert.Equal("{\"value\":70}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemSpeakerVolumn));

            Host.Click(Setting + "/LeftBar/Viewport/Content/DeviceToggle");
            Host.Run(0.5);
            // With the robot connected, the device tab shows the Normal child of RobotShow.
            Assert.True(Host.Find(Setting + "/RightBar/DeviceScrollView/RobotShow/Normal").activeSelf);

            Host.Click(Setting + "/CloseButton");
            Host.Run(0.5);
            Assert.Null(Host.Find(Setting));
            // Closing turns function id 8 back on and writes Setting.xml. Each setting is stored
            // there with its type and value, such as GPS as System.Boolean True and the
            // sensitivity 80 as System.Int32.
            Assert.Contains("\"id\":8,\"enable\":true", Robot(BRIRERELKeys.BRIRERELRobomasterSystemFunctionEnable));
            var saved = File.ReadAllText(Path.Combine(PersistentPath, "Setting.xml"));
            Assert.Contains("<GPS type=\"System.Boolean\" value=\"True\" />", saved);
            Assert.Contains("<GyroSensitivity type=\"System.Int32\" value=\"80\" />", saved);
        }

        [Fact]
        public void J48_the_edus_modules_page_identifies_a_servo_by_its_led_and_sets_the_arm_to_work()
        {
            StartConnected("EDU");
            OpenSettings("Modules");
            var modules = Setting + "/RightBar/ModulesScrollView/Viewport/";
            Assert.True(Host.Find(modules + "Content/ServoNode/Content/Node2").activeSelf);
            Assert.False(Host.Find(modules + "Content/ServoNode/Content/Node3").activeSelf);

            Host.Toggle(modules + "Content/ServoNode/Content/Node2", true);
            Host.Run(0.3);
            // Turning a servo's node on sets its LED to flash mode 3 for device 2; the test then
            // waits for the LED to be set back to mode 1.
            Assert.Contains("\"deviceID\":2,\"flashMode\":3", Robot(BRIRERELKeys.BRIRERELRobomasterServoLEDColor));
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.BRIRERELRobomasterServoLEDColor).Contains("\"flashMode\":1"), 60));

            Host.Click(modules + "ModulesInfo/ArmInfo/Mode/Button");
            Host.Run(0.3);
            // Switching the arm's mode asks for confirmation; once confirmed, the control mode
            // becomes 1, and the next step sets it back to 0 for later tests.
            ConfirmPrompt();
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.BRIRERELRobomasterArmControlMode) == "{\"value\":1}", 60));
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterArmControlMode, "{\"value\":0}");
        }

        [Fact]
        public void J14_the_robots_wifi_name_and_password_are_checked_then_sent_with_the_reboot()
        {
            StartConnected();
            OpenSettings("Connection");
            var content = Setting + "/RightBar/ConnectionScrollView/Viewport/Content/";
            var step1 = Setting + "/WifiInfoView/Step1/";
            // The page shows the robot's current SSID, RM-STANDIN, which is also the value Dispose
            // sets back.
            Assert.Equal("RM-STANDIN", Host.Find(content + "APPanel/WifiSSID/Text").GetComponent<InputField>().text);
            Host.Click(content + "APPanel/WifiSetButton");
            Host.Type(step1 + "SSIDInput", "RM_Home-1");
            Host.Type(step1 + "PasswordInput", "secret123");
            Host.Click(step1 + "OKButton");
            Host.Run(0.3);
            // OK sends the name and password to the robot at once and shows the reboot tip; the
            // reboot itself waits for the tip to be confirmed.
            Assert.Equal(Languages.GetTextByKey("setting_connect_ap_set_wifi_reboot_tips"), StandIns.ShownPrompt());
            Assert.Equal("{\"value\":\"RM_Home-1\"}", Robot(BRIRERELKeys.BRIRERELWiFiLinkSSID));
            Assert.Equal("{\"value\":\"secret123\"}", Robot(BRIRERELKeys.BRIRERELWiFiLinkPassword));
            var rebooted = new List<string>();
            // The handler is attached before confirming so that the reboot's log line is caught.
            Application.logMessageReceived += (text, stack, type) => { if (text.Contains("robot rebooting")) rebooted.Add(text); };
            ConfirmPrompt();
            Assert.True(Host.RunUntil(() => rebooted.Count > 0, 60));
            // After the reboot the Wi-Fi dialog is hidden, not destroyed, since Find still reaches
            // it.
            Assert.False(Host.Find(Setting + "/WifiInfoView").activeSelf);

            // Return on disconnect, and the channel chosen by hand, then automatically (with a reboot offered).
            Host.Click(content + "AutoBackDisconnectNode/SwitchButton");
            // The return switch was clicked just above, and both changes are checked after 0.3:
            // ReturnEnabled becomes false and the channel selection mode becomes 1 for manual.
            Host.Toggle(content + "WiFiSignalQualityPanel/TapToggle/Manual", true);
            Host.Run(0.3);
            Assert.Equal("{\"value\":1}", Robot(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode));
            Assert.Equal("{\"value\":false}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled));
            // The robot reports two channels with their signal values; the form lists one row per
            // channel, named "channel" plus its number.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELWiFiLinkSNR, "{\"channels\":[{\"channel\":36,\"value\":-80},{\"channel\":149,\"value\":-65}]}");
            Assert.True(Host.RunUntil(() => Host.Find(content + "WiFiSignalQualityPanel/Form/Viewport/Content/channel149") != null, 60));
            Host.Click(content + "WiFiSignalQualityPanel/Form/Viewport/Content/channel149");
            Host.Run(0.3);
            // Choosing a channel asks for confirmation, and the robot's current channel becomes
            // 149 only after it.
            ConfirmPrompt();
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.BRIRERELWiFiLinkCurrentChannelNumber) == "{\"value\":149}", 60));
            Host.Toggle(content + "WiFiSignalQualityPanel/TapToggle/Auto", true);
            Host.Run(0.3);
            Assert.Equal("{\"value\":0}", Robot(BRIRERELKeys.BRIRERELWiFiLinkChannelSelectionMode));
            // Going back to automatic writes mode 0 and offers a reboot through this prompt;
            // ReturnEnabled is then put back to true.
            Assert.Equal("setting_connect_channel_change_popup_content", StandIns.ShownPrompt());
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemReturnEnabled, "{\"value\":true}");
        }

        [Fact]
        public void The_wifi_name_takes_1_to_32_of_letters_digits_dash_underscore_and_the_password_8_to_16()
        {
            StartConnected();
            OpenSettings("Connection");
            Host.Click(Setting + "/RightBar/ConnectionScrollView/Viewport/Content/APPanel/WifiSetButton");
            var step1 = Setting + "/WifiInfoView/Step1/";
            var name = "setting_connect_ap_set_wifi_popup_name_waring";
            var password = "setting_connect_ap_set_wifi_popup_password_waring";
            // Five inputs are rejected, each showing its warning, which is confirmed before the
            // next: an empty name, a name with a space, 33 characters ("a" plus 32 "b"), a
            // 7-character password and a 17-character one.
            foreach (var (ssid, pass, warning) in new[] { ("", "secret123", name), ("bad name", "secret123", name),
                     ("a" + new string('b', 32), "secret123", name), ("RM-1", "1234567", password),
                     ("RM-1", "12345678901234567", password) })
            {
                Host.Type(step1 + "SSIDInput", ssid);
                Host.Type(step1 + "PasswordInput", pass);
                Host.Click(step1 + "OKButton");
                Host.Run(0.2);
                Assert.Equal(Languages.GetTextByKey(warning), StandIns.ShownPrompt());
                ConfirmPrompt();
            }
            // None of the rejected inputs reached the robot, so the SSID is unchanged.
            Assert.Equal("{\"value\":\"RM-STANDIN\"}", Robot(BRIRERELKeys.BRIRERELWiFiLinkSSID));
            // The upper limits are accepted: a 32-character name and a 16-digit password are
            // written to the robot.
            Host.Type(step1 + "SSIDInput", new string('x', 32));
            Host.Type(step1 + "PasswordInput", "1234567890123456");
            Host.Click(step1 + "OKButton");
            Host.Run(0.3);
            Assert.Equal("{\"value\":\"" + new string('x', 32) + "\"}", Robot(BRIRERELKeys.BRIRERELWiFiLinkSSID));
        }

        [Fact]
        public void Settings_are_kept_in_setting_xml_and_read_back_at_the_next_start()
        {
            StartConnected();
            OpenSettings("System");
            Host.Toggle(Setting + "/RightBar/SystemScrollView/Viewport/Content/MasteryTrackerNode/SwitchButton", true);
            Host.Click(Setting + "/CloseButton");
            Host.Run(0.3);
            // Only the two roots are destroyed and the event machine is cleared, so the second
            // start builds fresh ones.
            foreach (var name in new[] { "LogicRoot", "UIViewRoot" }) Object.DestroyImmediate(Host.Find(name));
            EventMachine.SetNull();
            // Cleared so the second start's wait needs a new connection toast rather than the one
            // kept from the first start.
            mToasts.Clear();

            // The first start's preferences file is kept, and the switch's on state has to come
            // back from Setting.xml.
            StartConnected();
            OpenSettings("System");
            Assert.True(Host.Find(Setting + "/RightBar/SystemScrollView/Viewport/Content/MasteryTrackerNode/SwitchButton").GetComponent<Toggle>().isOn);
        }

        [Fact]
        public void Choosing_the_app_language_switches_the_texts_and_is_kept()
        {
            StartConnected();
            OpenSettings("System");
            var current = Setting + "/RightBar/SystemScrollView/Viewport/Content/LanguageNode/CurrentLan";
            Assert.Equal("English", Host.Find(current).GetComponent<Text>().text);
            // Clicking the language row opens the multi-select prompt titled Language.
            Host.Click(Setting + "/RightBar/SystemScrollView/Viewport/Content/LanguageNode");
            Host.Run(0.2);
            Assert.Equal("Language", Host.Find(Prompt + "/MultiSelect/Title").GetComponent<Text>().text);
            // Cell0 picks the first row; the label, the looked-up texts and the saved
            // System/Language value zh all follow it.
            Host.Toggle(Prompt + "/MultiSelect/Scroll View/Viewport/Content/Cell0", true);
            Host.Click(Prompt + "/MultiSelect/SelectPanel/OKButton");
            Host.Run(0.2);
            Assert.Equal("简体中文", Host.Find(current).GetComponent<Text>().text);
            Assert.Equal("离线", Languages.GetTextByKey("setting_device_offline"));
            Assert.Equal("zh", SettingManager.GetValue<string>("System", "Language"));

            // Back to English, a row below the one on (J48).
            Host.Click(Setting + "/RightBar/SystemScrollView/Viewport/Content/LanguageNode");
            Host.Run(0.2);
            Host.Toggle(Prompt + "/MultiSelect/Scroll View/Viewport/Content/Cell1", true);
            Host.Click(Prompt + "/MultiSelect/SelectPanel/OKButton");
            Host.Run(0.2);
            Assert.Equal("en", SettingManager.GetValue<string>("System", "Language"));
        }

        [Fact]
        public void J51_a_servo_attached_while_addressing_gets_the_id_picked()
        {
            StartConnected("EDU");
            OpenSettings("System");
            Host.Click(Setting + "/RightBar/SystemScrollView/Viewport/Content/ServoAddressNode");
            Host.Run(0.3);
            var view = "UIViewRoot/ViewServoAddress/";
            // Addressing moves through Stage1 to Stage3; the start button leads to Stage2, which
            // waits for a servo to be attached.
            Host.Click(view + "Stage1/StartButton");
            Assert.True(Host.RunUntil(() => Host.Find(view + "Stage2")?.activeSelf == true, 60));
            // The person attaches a servo; the robot lists it first.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterServoOnlineModules, "{\"list\":[4,1,2]}");
            // A new ID in the robot's list moves the view to Stage3, where the IDs to choose from
            // appear as Item1 onward.
            Assert.True(Host.RunUntil(() => Host.Find(view + "Stage3")?.activeSelf == true, 60));
            // Item1 cannot be picked, but Item3 can. After confirming, the view closes and the
            // robot's list [4,1,2] becomes [1,2,3].
            Assert.False(Host.Find(view + "Stage3/ItemsPanel/Item1").GetComponent<Toggle>().interactable);
            Host.Toggle(view + "Stage3/ItemsPanel/Item3", true);
            Host.Click(view + "Stage3/ConfirmButton");
            Assert.True(Host.RunUntil(() => Host.Find("UIViewRoot/ViewServoAddress") == null, 60));
            Assert.Equal("{\"list\":[1,2,3]}", Robot(BRIRERELKeys.BRIRERELRobomasterServoOnlineModules));
        }

        [Fact]
        public void J62_usage_analytics_stop_when_product_improvement_is_turned_off()
        {
            StartConnected();
            OpenSettings("System");
            string toggle = Setting + "/RightBar/SystemScrollView/Viewport/Content/ProductImproveNode/SwitchButton";
            // The test counts this file's lines to tell whether an event was recorded.
            string events = Path.Combine(PersistentPath, "data", "events.jsonl");
            // The first click leaves product improvement on, so the event sent after it is
            // recorded.
            Host.Click(toggle);
            Host.Run(0.3);
            EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "single_challenge_shoot", true);
            int recorded = File.ReadAllLines(events).Length;
            Assert.Contains("single_challenge_shoot", File.ReadAllText(events));

            // The second click turns it off, and the same event then adds no line.
            Host.Click(toggle);
            Host.Run(0.3);
            EventMachine.SendEvent(CommonEventID.Event_Analytic, "rm_app_function_stay_duration", "single_challenge_shoot", true);
            Assert.Equal(recorded, File.ReadAllLines(events).Length);
        }

        [Fact]
        public void J52_the_chassis_then_the_gimbal_calibrate_step_by_step_to_success()
        {
            StartConnected();
            OpenSettings("System");
            Host.Click(Setting + "/RightBar/SystemScrollView/Viewport/Content/GimbalChassisCalibrateNode");
            Host.Run(0.3);
            var view = "UIViewRoot/ViewGimbalChassisCalibrate/";
            var steps = new List<string>();
            // Each step logs a line starting with "Calibratting:", 13 characters, which
            // Substring(13) strips to leave the step's name.
            Application.logMessageReceived += (text, stack, type) => { if (text.StartsWith("Calibratting:")) steps.Add(text.Substring(13)); };
            Host.Click(view + "Start/StartButton");
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == Languages.GetTextByKey("calibrate_popup_result_suc_desc"), 60));
            // Distinct drops repeated log lines of a step; the six names must come in this order:
            // chassis level, its four sides, then the gimbal.
            Assert.Equal(new[] { "EStepChassisHorizontal", "EStepChassisFront", "EStepChassisLeft", "EStepChassisBack", "EStepChassisRight", "EStepGimbal" },
                steps.Distinct());
            // The gimbal's progress slider stands at 100 once the success prompt is shown.
            Assert.Equal(100, Host.Find(view + "Calibratting/Gimbal").GetComponent<Slider>().value);
            ConfirmPrompt();
            Assert.Null(Host.Find("UIViewRoot/ViewGimbalChassisCalibrate"));
        }

        [Fact]
        public void J53_the_arm_is_installed_calibrated_and_uninstalled_and_the_gripper_installed()
        {
            StartConnected("EDU");
            OpenSettings("System");
            var system = Setting + "/RightBar/SystemScrollView/Viewport/Content/";
            Host.Click(system + "RoboticArmInstallNode");
            var panels = "UIViewRoot/ViewRoboticArmInstall/InstallPanel/";
            // The runs of 3.5 and 4.5 give each install panel time before the next action.
            Host.Run(3.5);
            // The arm's servos are silenced before step 1.
            Assert.Contains("\"Step\":" + (int)BRIRERELAddressingStep.Stop + ",", Robot(BRIRERELKeys.BRIRERELMainCtrlerGimbalAddressing));
            Host.Click(panels + "Panel1/OkButton");
            Host.Run(4.5);
            // Servos are attached one at a time: servo 3 enables Panel2's OK and servo 4 enables
            // Panel3's. The arm IDs then record 4 as main and 3 as vice.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterServoOnlineModules, "{\"list\":[1,2,3]}");
            Assert.True(Host.RunUntil(() => Host.Find(panels + "Panel2/OkButton").GetComponent<Button>().interactable, 60));
            Host.Click(panels + "Panel2/OkButton");
            Host.Run(4.5);
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterServoOnlineModules, "{\"list\":[1,2,3,4]}");
            Assert.True(Host.RunUntil(() => Host.Find(panels + "Panel3/OkButton").GetComponent<Button>().interactable, 60));
            Host.Click(panels + "Panel3/OkButton");
            Assert.True(Host.RunUntil(() => Host.Find(panels + "Panel5")?.activeSelf == true, 60));
            Assert.Equal("{\"MainServoID\":4,\"ViceServoID\":3}", Robot(BRIRERELKeys.BRIRERELMainControllerArmServoID));
            Assert.True(Host.RunUntil(() => Host.Find(panels + "Panel5/OkButton").GetComponent<Button>().interactable, 60));
            Host.Click(panels + "Panel5/OkButton");
            // Calibration ends with a success prompt, shown here as its text key, and confirming
            // it closes the install view.
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == "setting_system_robotic_arm_calibrate_arm_sucess", 60));
            ConfirmPrompt();
            Assert.Null(Host.Find("UIViewRoot/ViewRoboticArmInstall"));

            Host.Click(system + "RoboticArmUnInstallNode");
            Host.Run(0.2);
            ConfirmPrompt();
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == "setting_system_robotic_arm_unintsall_arm_sucess", 60));
            // Uninstalling writes 255 as the main servo ID.
            Assert.Contains("\"MainServoID\":255", Robot(BRIRERELKeys.BRIRERELMainControllerArmServoID));
            ConfirmPrompt();

            // The person takes the gripper off and puts it on again from the modules page.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterClawConnection, "{\"value\":false}");
            Host.Click(Setting + "/LeftBar/Viewport/Content/ModulesToggle");
            Host.Run(0.3);
            Host.Click(Setting + "/RightBar/ModulesScrollView/Viewport/Content/GripperNode/Content/AddNode");
            Host.Run(0.3);
            // While the claw is reported disconnected, Panel1's OK stays disabled; reporting it
            // connected enables it.
            Assert.False(Host.Find("UIViewRoot/ViewGripperInstall/InstallPanel/Panel1/OkButton").GetComponent<Button>().interactable);
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterClawConnection, "{\"value\":true}");
            Assert.True(Host.RunUntil(() => Host.Find("UIViewRoot/ViewGripperInstall/InstallPanel/Panel1/OkButton").GetComponent<Button>().interactable, 60));
            Host.Click("UIViewRoot/ViewGripperInstall/InstallPanel/Panel1/OkButton");
            Host.Run(0.2);
            Assert.Null(Host.Find("UIViewRoot/ViewGripperInstall"));
            // Sets the arm servo IDs to main 1 and vice 2 for the tests that follow.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELMainControllerArmServoID, "{\"MainServoID\":1,\"ViceServoID\":2}");
        }

        [Fact]
        public void J57_the_menus_tip_closes_and_comes_back_after_the_reset_in_the_settings()
        {
            StartConnected();
            var tip = "UIViewRoot/ViewTutorial/TutorialViewEnterMenuPatch";
            // The menu's tip opens by itself after connecting; it is closed, reopened from the
            // tutorial button and closed again.
            Assert.True(Host.RunUntil(() => Host.Find(tip)?.activeSelf == true, 60));
            Host.Click(tip + "/CloseButton");
            Host.Run(0.2);
            Assert.Null(Host.Find("UIViewRoot/ViewTutorial"));
            Host.Click("UIViewRoot/ViewMenu/TutorialButton");
            Host.Run(0.2);
            Host.Click(tip + "/CloseButton");
            Host.Run(0.2);
            Assert.Null(Host.Find("UIViewRoot/ViewTutorial"));

            OpenSettings("System");
            Host.Click(Setting + "/RightBar/SystemScrollView/Viewport/Content/ResetTutorialNode");
            Assert.Contains("The tutorials are reset", mToasts);
            // The reset sets the menu tip's statistic to 0, and reopening the menu then shows the
            // tip again.
            Assert.Equal(0, StatisticManager.GetStatisticValue(StatisticType.EnterMenuPatch));
            Host.Click(Setting + "/CloseButton");
            // The menu is reopened by event rather than by a click once the settings are closed.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Open, ModuleType.MT_Menu);
            Assert.True(Host.RunUntil(() => Host.Find(tip)?.activeSelf == true, 60));
        }

        [Fact]
        public void J58_the_after_sales_links_open_the_robots_pages()
        {
            StartConnected("EDU");
            Host.Click("UIViewRoot/ViewMenu/FeedbackButton");
            Host.Run(0.2);
            Host.Click("UIViewRoot/ViewSupport/Cells/CellItem1");
            // The first support cell opens the EDU model's page, and lastOpenedURL keeps the
            // address the app asked to open.
            Assert.Equal("https://www.product-site.example/support/product/robomaster-ep", Application.lastOpenedURL);
            Host.Click("UIViewRoot/ViewSupport/BackButton");
            Host.Run(0.2);
            Assert.Null(Host.Find("UIViewRoot/ViewSupport"));
        }

        [Fact]
        public void J59_the_feedback_page_uploads_the_log_with_the_token_to_the_feedback_server()
        {
            StartConnected();
            Host.Click("UIViewRoot/ViewMenu/FeedbackButton");
            Host.Run(0.2);
            // CellItem6 opens the feedback web view, which is given a script carrying the
            // account's token.
            Host.Click("UIViewRoot/ViewSupport/Cells/CellItem6");
            var web = "UIViewRoot/ViewFeedBack/FeedBackWebView/FeedbackModuleWebView";
            Assert.True(Host.RunUntil(() => Host.Find(web)?.GetComponent<WebViewObject>().Scripts.Contains("loadFeedBack('" + mToken + "')") == true, 60));

            var order = System.Guid.NewGuid().ToString("N");
            // Page hands the bridge message to the visible web view and returns true when one took
            // it; the random order id tells this run's stored form apart from others.
            Assert.True(WebViewObject.Page("control://uploadFeedbackLogFile?cb_id=cb1&order_id=" + order));
            // The app answers through the callback id cb1 with success once the upload is done.
            Assert.True(Host.RunUntil(() => Host.Find(web).GetComponent<WebViewObject>().Scripts.Contains("jsbridge.cb1(JSON.parse('{\"success\":true}'))"), 60));
            // Single fails unless exactly one form.json under the temp feedback folder holds this
            // order, even when forms from earlier runs remain.
            var kept = Directory.GetFiles(Path.Combine(Path.GetTempPath(), "brirerel-feedback"), "form.json", SearchOption.AllDirectories)
                .Select(File.ReadAllText).Single(form => form.Contains(order));
            Assert.Contains(mToken, kept);
        }
    }
}
