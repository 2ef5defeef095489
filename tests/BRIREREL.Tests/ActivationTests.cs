/*
 * Drives the app through activation, the first-run guidance, the firmware and gamepad upgrades,
 * and the motor and armor addressing, then asserts on view paths, robot keys and recorded events.
 * Most tests begin with StartApp. It registers a fresh account over HTTP, writes PlayerPrefs.json,
 * resets the host, joins the robot's Wi-Fi and builds the UI and logic roots. Its event handlers
 * fill mState, mToasts and mUpgradeStates, which the tests poll with Host.RunUntil. J18 builds its
 * own LogicRoot and service manager instead. Dispose destroys the roots, clears the account, the
 * event machine and the global flags, and returns the robot keys and the Wi-Fi variable to their
 * starting values.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Base.AppService;
using BRIREREL.Activation;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using COMMON;
using LOGIC;
using Module.FirmwareUpgrade;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J17-J22, J49, J50: activation, the first-run guidance, the firmware upgrades and the
    /// motor and armor addressing, through the app started as the Player starts it, with the robot
    /// stand-in (its Wi-Fi joined) and the web stand-in's activation and firmware servers.</summary>
    public class ActivationTests : StandInTest
    {
        /// <summary>
        /// Path prefix of the prompt layer; Answer appends a button path under it, e.g.
        /// "BackGroundCopy/Panel/OKButton".
        /// </summary>
        private const string Prompt = "UIViewRoot/InfoShowLayer/ViewInfoShow/";
        private const string Guidance = "UIViewRoot/ViewGuidance/";
        /// <summary>
        /// Folder the downloaded firmware package lands in. J20 and the md5 test read the module
        /// file from its "00.06.0200" subfolder.
        /// </summary>
        private static readonly string Firmware = Path.Combine(Application.streamingAssetsPath, "FirmwareUpgradeEncrypted");
        /// <summary>
        /// Each toast's content, filled by the Event_UIView_Toast handler that StartApp registers.
        /// </summary>
        private readonly List<string> mToasts = new List<string>();
        /// <summary>
        /// Upgrade UI states as strings (ToString of the event argument), so tests compare names
        /// such as "WaitInstall", "Downloading" and "DeviceUpgradeing".
        /// </summary>
        private readonly List<string> mUpgradeStates = new List<string>();
        /// <summary>
        /// Name of the last logic state entered, in nested-type form such as
        /// "LOGIC.LogicState+StateMenu"; null until StartApp's handler first fires.
        /// </summary>
        private string mState;
        /// <summary>
        /// Read once from the process environment at construction, so Dispose can restore the SSID
        /// that StartApp and J18 overwrite through SetNativeVariable; it is null if the variable is
        /// unset.
        /// </summary>
        private readonly string mSsid = System.Environment.GetEnvironmentVariable("BRIREREL_WIFI_SSID");

        public ActivationTests()
        {
            // Other tests' starts download the package too; each of these starts without it.
            if (Directory.Exists(Firmware)) Directory.Delete(Firmware, true);
        }

        /// <summary>
        /// Teardown order matters: the scene roots go before the account and event machine are
        /// cleared, so no live component reacts to a half-reset state.
        /// </summary>
        public override void Dispose()
        {
            // The while loop destroys every object of each name, not only the first. A test may
            // leave more than one, e.g. J18's LogicRoot beside another; Host.Find returning null
            // ends the loop.
            foreach (var name in new[] { "LogicRoot", "UIViewRoot", "BRIRERELControllerManager" })
            {
                GameObject kept;
                while ((kept = Host.Find(name)) != null) Object.DestroyImmediate(kept);
            }
            // Drops the logged-in account from file and memory so the next StartApp reads only the
            // prefs it writes.
            Singleton<AccountManager>.Instance.DeleteModelsInFileAndMemory();
            // Removes the handlers StartApp registered; their lambdas capture this test instance
            // and would otherwise keep writing into it.
            EventMachine.SetNull();
            // These static flags outlive the test instance, so a test that stops mid-activation or
            // mid-upgrade would otherwise leak its state into the next one.
            GlobeValue.IsInGuidanceState = false;
            GlobeValue.IsDeviceActivating = false;
            GlobeValue.IsInUpgrading = false;
            GlobeValue.VersionComparison = 0;
            // J18 and J22 set the gamepad variable to "1"; the empty string puts the robot back
            // without one.
            StandIns.SetNativeVariable("BRIREREL_ROBOT_GAMEPAD", "");
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", mSsid);
            // Restores the robot to unactivated at version 00.06.0100 for both robot and gamepad.
            // J20 and J22 raise these to 00.06.0200, and J17 expects to start from false.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated, "{\"value\":false}");
            StandIns.StandInRobotSet(BRIRERELKeys.FirmwareVersion, "{\"value\":\"00.06.0100\"}");
            StandIns.StandInRobotSet(BRIRERELKeys.GAMEPADQueryVersion, "{\"value\":\"00.06.0100\"}");
            // Empties the keys tests write, such as the working-devices list J21 sets to raise an
            // upgrade request.
            foreach (var key in new[] { BRIRERELKeys.RobomasterSystemExceptions, BRIRERELKeys.WirelessLinkCountryCode, BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevicesState })
                StandIns.StandInRobotSet(key, "{}");
            // Deleted on both sides of a test, here and in the constructor, so a package left by
            // any test is never reused by the next.
            if (Directory.Exists(Firmware)) Directory.Delete(Firmware, true);
            base.Dispose();
        }

        /// <summary>Starts the app with the robot's Wi-Fi joined, logged in (a token the sign-in stand-in
        /// knows) or, first, at the login; prefs adds to the prefs file, e.g. the guidance's step.</summary>
        private void StartApp(bool activated, string prefs = ",\"Statistic_GuidanceStep\":5", bool logIn = false)
        {
            // A new random email on every start keeps the registrations from colliding. The
            // register call also logs in, so its reply's data.token is a token the sign-in server
            // already knows.
            string server = StandIns.StartWebStandIn(), email = System.Guid.NewGuid().ToString("N") + "@mail.test", token;
            using (var client = new HttpClient())
            {
                // The same password is typed at the login when logIn is true.
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "email", email }, { "password", "Right123" } });
                // Blocks on .Result, so the account exists before the prefs that name it are
                // written.
                var reply = client.PostAsync(server + "/account-api.example/apis/apprest/v1/email_register_with_login", form).Result;
                token = Newtonsoft.Json.Linq.JObject.Parse(reply.Content.ReadAsStringAsync().Result)["data"]["token"].ToString();
            }
            // Cleared before the prefs are written, so the app takes its login only from the file
            // below.
            Singleton<AccountManager>.Instance.DeleteModelsInFileAndMemory();
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated, activated ? "{\"value\":true}" : "{\"value\":false}");
            // prefs is spliced in before the closing brace, so it must be empty or begin with a
            // comma. StartApp(activated: false) writes
            // {"PrivacyPolicy":1,"kNetworkInterfaceType":1,"userToken":"…","userEamil":"…","userID":"100001","Statistic_GuidanceStep":5}.
            // With logIn the three user entries are left out, so the app opens at its login.
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), "{\"PrivacyPolicy\":1,\"kNetworkInterfaceType\":1" +
                (logIn ? "" : ",\"userToken\":\"" + token + "\",\"userEamil\":\"" + email + "\",\"userID\":\"100001\"") + prefs + "}");
            // The reset comes before the SSID and the roots, so the new run starts from an empty
            // scene with the robot's Wi-Fi already joined.
            Host.Reset();
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "ROBOT-AP");
            // The handlers go in before the roots are made, so the first state the app enters is
            // already caught.
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, a => mState = (string)a[0]);
            EventMachine.Register(CommonEventID.Event_UIView_Toast, a => mToasts.Add(((ToastEntity)a[0]).content));
            EventMachine.Register(FUEventID.Event_UIChangeState, a => mUpgradeStates.Add(a[0].ToString()));
            // Builds the two roots as the Player builds them: a UI root with Canvas and
            // CanvasScaler, then the logic root whose LogicState runs the app.
            new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler)).AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LogicState>();
            // Logged in from the prefs, the start counts as done once the menu state is entered,
            // waited for up to 60 seconds. With logIn it returns right after the login click, and
            // the test does its own waiting.
            if (!logIn)
            {
                Assert.True(Host.RunUntil(() => mState == "LOGIC.LogicState+StateMenu", 60));
                return;
            }
            const string login = "UIViewRoot/ViewLoginAndRegister/LoginRoot/Step1/Mask/MoveRoot/CellList/";
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/ViewLoginAndRegister/Entrance/LoginButton"), 60));
            Host.Click("UIViewRoot/ViewLoginAndRegister/Entrance/LoginButton");
            Host.Type(login + "MailInputField", email);
            Host.Type(login + "PasswordInputField", "Right123");
            // The code the accounts server accepts, taken from Server.Accounts.TestCode.
            Host.Type(login + "CodeImageCell/CodeImageInputField", Server.Accounts.TestCode);
            Host.Click(login + "LoginButton");
        }

        [Fact]
        public void J17_the_robots_activation_request_opens_the_activation_whose_server_refuses_retry_and_cancel_leave_it_unactivated()
        {
            // View root of the activation, under which the disclaimer, confirmation and connect
            // pages sit.
            const string view = "UIViewRoot/ViewDeviceActivation/";
            StartApp(activated: false);
            // The robot asks for its activation: the guidance comes up and reaches its activation step.
            Assert.True(Host.RunUntil(() => Shown(Guidance + "Page1/StepButton") && Guided() == 2, 60));
            Host.Click(Guidance + "Page1/StepButton");
            Assert.True(Host.RunUntil(() => Shown(view + "PageDisclaimer/AgreeButton"), 60));
            // The confirmation page shows the serial the robot reports; the refused-activation
            // test below waits for the same serial on the controller.
            Assert.Equal("STANDIN00000001", Host.Find(view + "PageConfirmation/SN/Text").GetComponent<Text>().text);

            Host.Click(view + "PageDisclaimer/AgreeButton");
            Answer("BackGroundCopy/SelectPanel/OKButton");
            Host.Click(view + "PageConfirmation/ActivationButton");
            // Once activation is pressed, the server refuses and the app shows the prompt keyed
            // "deviceActivation_message3"; ShownPrompt returns that key.
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == "deviceActivation_message3", 60));
            // Retry: refused again.
            Answer("BackGroundCopy/Panel/OKButton");
            // Retry through the connect panel's OK button; the server refuses again and the same
            // prompt returns.
            Host.Click(view + "ConnectPanel/Panel/OKButton");
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == "deviceActivation_message3", 60));
            Answer("BackGroundCopy/Panel/OKButton");

            // Cancel, then leave the activation: the guidance stays at its activation step.
            Host.Click(view + "ConnectPanel/Panel/CancelButton");
            Host.Click(view + "ExitButton");
            Answer("BackGroundCopy/SelectPanel/OKButton");
            Assert.True(Host.RunUntil(() => Host.Find("UIViewRoot/ViewDeviceActivation") == null, 60));
            // One more second lets the guidance view come back after the activation view is gone.
            Host.Run(1);
            Assert.True(Shown(Guidance + "Page1/StepButton"));
            // After both refusals and the exit, the robot's activation key still holds false.
            Assert.Equal("{\"value\":false}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated));
        }

        [Fact]
        public void J18_an_unactivated_gamepads_request_waits_in_the_prefs_while_offline_and_is_refused_when_the_network_returns()
        {
            // Prefs key the gamepad's offline activation requests are kept under, as the
            // assertions below read it.
            const string cache = "3e45eca1-e265-40ec-a637-10869973b1d2";
            var network = BRIRERELNetworkManager.DefaultManager();
            // A unique SSID on each run, so the process-wide network manager always sees a change
            // even if an earlier test left it with the same value.
            string ssid = "j18-" + System.Guid.NewGuid().ToString("N");
            var root = new GameObject("LogicRoot");
            root.AddComponent<BRIRERELThreading>();
            // Points the web calls at a URL that never answers, so the network manager finds no
            // internet once the SSID changes.
            System.Environment.SetEnvironmentVariable("BRIREREL_WEB_STANDIN", StandIns.UnansweredUrl());
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", ssid + "-offline");
            // Waits until the manager has taken the offline SSID and marked the internet
            // unreachable; the gamepad request must be queued while offline.
            Assert.True(Host.RunUntil(() => !network.InternetReachable && network.SSID == ssid + "-offline", 60));
            StandIns.SetNativeVariable("BRIREREL_ROBOT_GAMEPAD", "1");
            // Initialised by hand because there is no StartApp here; the finally block undoes it
            // even when an assertion fails.
            BRIRERELServiceManager.Instance.Init();
            try
            {
                // As the start joins them; the login hands the gamepad's activation the user.
                root.AddComponent<BRIRERELControllerManager>();
                var activation = BRIRERELControllerManager.Instance().GetActivationController();
                // The user values the login would otherwise pass on; without them the gamepad has
                // no user to send.
                activation.GetGamePadActivation().SetUserInfo("100001", "me@mail.test", "token");
                // The request carrying the gamepad's serial "STANDINGP0000001" is stored in the
                // prefs while the network is down.
                Assert.True(Host.RunUntil(() => BRIRERELPlayerPrefs.GetString(cache).Contains("STANDINGP0000001"), 60));

                // Serving again and switching back to the plain SSID lets the manager find the
                // internet, which sends the stored request.
                StandIns.StartWebStandIn();
                StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", ssid);
                // The entry leaves the prefs once sent, even though the server refuses it.
                Assert.True(Host.RunUntil(() => !BRIRERELPlayerPrefs.GetString(cache).Contains("STANDINGP0000001"), 60));
                Assert.Contains("GamePad: Recv Activate Result From Server, Error = activation refused", activation.GetOfflineActivateLogs());
                // The refusal reaches the robot as an IsActivated of false in its gamepad
                // activation settings.
                Assert.Contains("\"IsActivated\":false", Robot(BRIRERELKeys.RobomasterGamePadActivationSettings));
            }
            finally
            {
                BRIRERELServiceManager.Instance.UnInitSingleton();
            }
        }

        [Fact]
        public void J19_a_first_login_runs_the_guidance_with_the_robots_host_detection_off_then_on_and_ends_in_the_menu()
        {
            // An activated robot that needs no setup: the guidance waits five connected seconds, then ends.
            StartApp(activated: true, prefs: "", logIn: true);
            // No stored guidance step (prefs is empty) and a typed first login lead into the
            // guidance state.
            Assert.True(Host.RunUntil(() => mState == "LOGIC.LogicState+StateGuidance", 60));
            // Function id 7 is first written as disabled and later enabled; the two waits run in
            // that order, so the test needs this order.
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.BRIRERELRobomasterSystemFunctionEnable).Contains("{\"id\":7,\"enable\":false}"), 60));
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.BRIRERELRobomasterSystemFunctionEnable).Contains("{\"id\":7,\"enable\":true}"), 60));
            // The guidance view must be gone as well as the menu state entered, so a menu state
            // with the guidance still open fails.
            Assert.True(Host.RunUntil(() => mState == "LOGIC.LogicState+StateMenu" && Host.Find("UIViewRoot/ViewGuidance") == null, 60));
        }

        [Fact]
        public void J20_the_badge_opens_the_upgrade_of_the_downloaded_package_the_robot_installs_it_reboots_with_its_version_and_the_menu_returns()
        {
            StartApp(activated: true);
            // The release the server lists is downloaded into the data folder, its md5s checked: ready to install.
            Assert.True(Host.RunUntil(() => mUpgradeStates.Contains("WaitInstall") && Shown("UIViewRoot/ViewMenu/FirmwareUpgradeStateInfo/ImageBg"), 60));
            Assert.Contains("Downloading", mUpgradeStates);
            // The module written to disk must hash to the expected md5; the damaged-package test
            // checks the same value.
            Assert.Equal("e089255062342388cd49fa7750b10abe", global::Base.TOOL.FilesHelper.md5file(Path.Combine(Firmware, "00.06.0200", "xw607_0100_00.06.0200.bin")));

            Host.Click("UIViewRoot/ViewMenu/FirmwareUpgradeStateInfo/ImageBg");
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/ViewFirmwareUpgrade/PageWaitInstall/Root/ButtonOK"), 60));
            Host.Click("UIViewRoot/ViewFirmwareUpgrade/PageWaitInstall/Root/ButtonOK");
            // Pressing OK starts the install; the success prompt comes after the DeviceUpgradeing
            // state has been recorded.
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == "firmware_upgrade_suc_desc", 60));
            Assert.Contains("DeviceUpgradeing", mUpgradeStates);
            // The robot reports the installed version once it is back.
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.FirmwareVersion) == "{\"value\":\"00.06.0200\"}", 60));

            Answer("BackGroundCopy/Panel/OKButton");
            Assert.True(Host.RunUntil(() => mState == "LOGIC.LogicState+StateMenu" && Shown("UIViewRoot/ViewMenu"), 60));
        }

        [Fact]
        public void J21_the_robots_upgrade_request_on_the_home_page_asks_and_an_accepted_one_upgrades_the_robot()
        {
            StartApp(activated: true);
            // Writing one entry into the working-devices list is what raises the robot's upgrade
            // request prompt.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevicesState, "{\"list\":[16809988]}");
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == "firmware_upgrade_device_request_desc", 60));
            Answer("BackGroundCopy/SelectPanel/OKButton");
            // The robot takes the answer: its request goes, it upgrades and reboots; the app follows it.
            Assert.Equal("{\"list\":[]}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevicesState));
            Assert.True(Host.RunUntil(() => mUpgradeStates.Contains("DeviceUpgradeing") && Host.Find("UIViewRoot/ViewFirmwareUpgrade") != null, 60));
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == "firmware_upgrade_suc_desc", 60));
        }

        [Fact]
        public void A_declined_upgrade_request_is_withdrawn_by_the_robot_and_not_asked_again()
        {
            StartApp(activated: true);
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevicesState, "{\"list\":[16809988]}");
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == "firmware_upgrade_device_request_desc", 60));
            Answer("BackGroundCopy/SelectPanel/CancelButton");
            Assert.Equal("{\"list\":[]}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemWorkingDevicesState));
            // Four seconds with no new prompt and no DeviceUpgradeing state show the declined
            // request is not raised again and the app stays in the menu.
            Host.Run(4);
            Assert.Null(StandIns.ShownPrompt());
            Assert.DoesNotContain("DeviceUpgradeing", mUpgradeStates);
            Assert.Equal("LOGIC.LogicState+StateMenu", mState);
        }

        [Fact]
        public void J22_the_gamepads_upgrade_with_the_downloaded_module_brings_it_back_with_the_new_version()
        {
            // Set before StartApp so the gamepad is present from the app's first frame.
            StandIns.SetNativeVariable("BRIREREL_ROBOT_GAMEPAD", "1");
            StartApp(activated: true);
            Assert.True(Host.RunUntil(() => mUpgradeStates.Contains("WaitInstall"), 60));
            // What Settings' gamepad row shows: the gamepad's version against the package's, and the file.
            object[] info = null;
            // The handler replaces info with each new event's arguments, so the wait at the end
            // reads the latest payload, not the first.
            EventMachine.Register(FUEventID.Event_GamePadAppFrimVersionInfo, a => info = a);
            EventMachine.SendEvent(FUEventID.Event_UIGetGamePadAppFirmVersion);
            // The first four arguments compare element by element (info[..4] is a C# range);
            // info[4] is the package file that is sent below.
            Assert.Equal(new object[] { false, true, "00.06.0100", 1 }, info[..4]);

            // Its upgrade button (ViewSettingSystem.OnUpgradeGamePad) sends the file.
            BRIRERELServiceManager.Instance.FirmwareUpgrade.SendStartGamePadFirmwareUpgrade((string)info[4]);
            Assert.True(Host.RunUntil(() => mToasts.Contains("firmware_upgrade_gamepad_suc"), 60));
            // After the gamepad upgrade another version event arrives with "00.06.0200" and a
            // fourth value of 0 where it was 1.
            Assert.True(Host.RunUntil(() => (string)info[2] == "00.06.0200" && (int)info[3] == 0, 60));
            Assert.Equal("{\"value\":\"00.06.0200\"}", Robot(BRIRERELKeys.GAMEPADQueryVersion));
        }

        [Fact]
        public void J49_motor_addressing_the_robot_addresses_each_wheel_then_each_spins_in_the_test()
        {
            const string view = "UIViewRoot/ViewMotorAddress/";
            // A guidance left at its motor step resumes when the robot connects.
            StartApp(activated: true, prefs: ",\"Statistic_GuidanceStep\":3");
            Assert.True(Host.RunUntil(() => Shown(Guidance + "Page2/StepButton"), 60));
            Host.Click(Guidance + "Page2/StepButton");
            Assert.True(Host.RunUntil(() => Shown(view + "Stage0/Step0/OkButton"), 60));
            // Nothing is addressed before the person's OK.
            Assert.NotEqual("{\"value\":1}", Robot(BRIRERELKeys.BRIRERELMainControllerEscEncodingFlag));
            Host.Click(view + "Stage0/Step0/OkButton");
            // After OK the robot's encoding status reads state 1 at 50 percent, and the stage 1
            // image highlights Motor3.
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.EscEncodingStatus) == "{\"state\":1,\"percent\":50}" && Shown(view + "Stage1/RobotImage/Motor3/HighlightImage"), 60));
            Assert.True(Host.RunUntil(() => Shown(view + "Stage2/RobotImage/Motor1/TestImage"), 60));

            // Wheels 1 to 4 are tested in turn. Each click must drive a speed of 200 onto the
            // robot within 0.2 seconds, and that wheel's OK image must then appear.
            for (int wheel = 1; wheel <= 4; wheel++)
            {
                Host.Click(view + "Stage2/RobotImage/Motor" + wheel + "/TestImage");
                Host.Run(0.2);
                Assert.Contains(":200", Robot(BRIRERELKeys.BRIRERELMainControllerWheelSpeed));
                Assert.True(Host.RunUntil(() => Shown(view + "Stage2/RobotImage/Motor" + wheel + "/OkImage"), 60));
            }
            // Once every wheel's test is done, all four wheel speeds are back to zero.
            Assert.Equal("{\"wheelSpeedRightFront\":0,\"wheelSpeedLeftFront\":0,\"wheelSpeedLeftRear\":0,\"wheelSpeedRightRear\":0}", Robot(BRIRERELKeys.BRIRERELMainControllerWheelSpeed));
            Host.Click(view + "Stage2/OkButton");
            // Finishing the addressing moves the guidance step to 4 and closes the view.
            Assert.True(Host.RunUntil(() => Guided() == 4 && Host.Find("UIViewRoot/ViewMotorAddress") == null, 60));
        }

        [Fact]
        public void J50_armor_addressing_each_plate_hit_gets_the_next_id_then_the_guidance_finishes_in_the_menu()
        {
            const string view = "UIViewRoot/ViewArmorAddress/";
            // Step 4 in the prefs resumes at the armor page (Page3).
            StartApp(activated: true, prefs: ",\"Statistic_GuidanceStep\":4");
            Assert.True(Host.RunUntil(() => Shown(Guidance + "Page3/StepButton"), 60));
            Host.Click(Guidance + "Page3/StepButton");
            // The view enters addressing; a person hits the plates one by one.
            Assert.True(Host.RunUntil(() => Shown(view + "RightBar/Content/OKButton"), 60));
            // Each hit on plate n must set the robot's next armor id to n, so the ids follow the
            // order the plates are hit: 1, 2, 3, 4.
            for (int plate = 1; plate <= 4; plate++)
            {
                StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELArmorUnderAttack, "{\"index\":" + plate + "}");
                Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.ARMORRESETIDNEXT) == "{\"value\":" + plate + "}", 60));
            }
            Assert.True(Host.RunUntil(() => Shown(view + "RightBar/Info_Success"), 60));
            Host.Click(view + "RightBar/FinishButton");
            // Finishing the armor step moves the guidance to 5 and shows its last page, whose
            // Finish button leads to the menu.
            Assert.True(Host.RunUntil(() => Guided() == 5 && Shown(Guidance + "Page4/FinishButton"), 60));
            Host.Click(Guidance + "Page4/FinishButton");
            Assert.True(Host.RunUntil(() => mState == "LOGIC.LogicState+StateMenu" && Shown("UIViewRoot/ViewMenu"), 60));
        }

        [Fact]
        public void A_refused_activation_leaves_no_result_to_give_the_robot_which_stays_unactivated()
        {
            StartApp(activated: false);
            var activation = BRIRERELControllerManager.Instance().GetActivationController().GetRobotActivation();
            // The controller's serial comes from the robot after connection, so the wait makes
            // sure it is read before the server call.
            Assert.True(Host.RunUntil(() => activation.SerialNumber == "STANDIN00000001", 60));
            activation.StartServerActivate();
            // The server call runs in the background; its completed flag is polled, and the
            // refusal sets the ServerRequestParamError code.
            Assert.True(Host.RunUntil(() => activation.isServerActivateCompleted, 60));
            Assert.Equal(RMActivationErrorCode.ServerRequestParamError, activation.errorCode);
            // With no server result the robot step finishes at once, without a wait, and reports
            // ActivationResultNotExist; the robot key stays false.
            activation.StartRobotActivate();
            Assert.True(activation.isRobotActivateCompleted);
            Assert.Equal(RMActivationErrorCode.ActivationResultNotExist, activation.errorCode);
            Assert.Equal("{\"value\":false}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated));
        }

        [Fact]
        public void A_downloaded_package_whose_md5_does_not_match_is_dropped_and_downloaded_again()
        {
            // A package left from an earlier download, its module file damaged.
            string cfg;
            // Asks the firmware server for the same config the app would download, so the
            // left-behind package looks complete except for its damaged files.
            using (var client = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "product_id", "xw607" }, { "product_version", "00.06.0200" } });
                cfg = client.PostAsync(StandIns.StartWebStandIn() + "/flight.example/loadconfig/config", form).Result.Content.ReadAsStringAsync().Result;
            }
            // Both module files of version 00.06.0200 are written with the text "damaged", so
            // neither can match its listed md5.
            string module = Path.Combine(Firmware, "00.06.0200", "xw607_0100_00.06.0200.bin");
            Directory.CreateDirectory(Path.GetDirectoryName(module));
            File.WriteAllText(Path.Combine(Firmware, "applocalcfg.cfg"), cfg);
            File.WriteAllText(module, "damaged");
            File.WriteAllText(Path.Combine(Firmware, "00.06.0200", "xw607_0600_00.06.0200.bin"), "damaged");

            // The start must find the md5 mismatch, record Downloading again and reach WaitInstall
            // with the module replaced by a file of the right hash.
            StartApp(activated: true);
            Assert.True(Host.RunUntil(() => mUpgradeStates.Contains("WaitInstall"), 60));
            Assert.Contains("Downloading", mUpgradeStates);
            Assert.Equal("e089255062342388cd49fa7750b10abe", global::Base.TOOL.FilesHelper.md5file(module));
        }

        /// <summary>
        /// False when the path is missing or any parent is inactive; the null-conditional keeps a
        /// missing object from throwing.
        /// </summary>
        private static bool Shown(string path) { return Host.Find(path)?.activeInHierarchy == true; }

        /// <summary>A prompt's button, once the prompt has come in.</summary>
        private static void Answer(string button)
        {
            // The half second gives the prompt time to appear before its button is clicked; the
            // click does not wait for it.
            Host.Run(0.5);
            Host.Click(Prompt + button);
        }

        /// <summary>
        /// Returns the robot's raw JSON for the key, so tests compare whole strings such as
        /// "{\"value\":false}".
        /// </summary>
        private static string Robot(BRIRERELKeys key) { return StandIns.StandInRobotGet(key); }

        /// <summary>
        /// Reads the guidance step statistic that the prefs' Statistic_GuidanceStep starts.
        /// </summary>
        private static int Guided() { return StatisticManager.GetStatisticValue(StatisticType.GuidanceStep); }
    }
}
