using System.Collections.Generic;
using System.IO;
using System.Text;
using BRIREREL.Foundations;
using BRIREREL.Robot.Service;
using COMMON;
using LOGIC;
using Module.GamePadStatus.View;
using Module.RMConnection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace BRIREREL.Tests
{
    /// <summary>J03, J13, J15, J16, J29, J54, J55: the robot as a person meets it, through the app
    /// started as the Player starts it, with the robot's Wi-Fi joined (wireless interface) and the
    /// robot stand-in changing its values by itself.</summary>
    public class ConnectionTests : StandInTest
    {
        /// <summary>
        /// Collects the content of every toast raised after StartConnected registers its listener;
        /// xUnit makes a new instance per test, so each test sees only its own toasts.
        /// </summary>
        private readonly List<string> mToasts = new List<string>();

        public override void Dispose()
        {
            // Destroys every object found under each root name, looping until Find returns null,
            // so no root from this test survives into the next one.
            foreach (var name in new[] { "LogicRoot", "UIViewRoot", "BRIRERELControllerManager" })
            {
                GameObject kept;
                while ((kept = Host.Find(name)) != null) Object.DestroyImmediate(kept);
            }
            EventMachine.SetNull();
            // The J03 tests leave this at 1 or -1, and the next StartConnected expects 0.
            GlobeValue.VersionComparison = 0;
            // Setting the native variables to null removes the model and gamepad flags that
            // StartConnected set.
            StandIns.SetNativeVariable("BRIREREL_ROBOT_MODEL", null);
            StandIns.SetNativeVariable("BRIREREL_ROBOT_GAMEPAD", null);
            ClearRobotValues();
            // Puts back the firmware the menu start treats as matching (VersionComparison 0),
            // since the J03 tests replace it with older or newer versions.
            StandIns.StandInRobotSet(BRIRERELKeys.FirmwareVersion, "{\"value\":\"00.06.0100\"}");
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated, "{\"value\":false}");
            base.Dispose();
        }

        /// <summary>The robot's values outlive a bridge: those the tests set or read start empty.</summary>
        private static void ClearRobotValues()
        {
            // Every key a test sets or asserts on is reset to "{}", the empty value that the
            // country-switch test expects to find still unchanged.
            foreach (var key in new[] { BRIRERELKeys.RobomasterSystemExceptions, BRIRERELKeys.WirelessLinkCountryCode, BRIRERELKeys.WiFiMode })
                StandIns.StandInRobotSet(key, "{}");
        }

        /// <summary>Starts the app at the menu with the robot (the model given) connected.</summary>
        private void StartConnected(string model = "S1", string prefs = "", bool gamepad = false)
        {
            // Cleared before the app starts, so values left by an earlier bridge cannot trigger a
            // toast or a country write at connect.
            ClearRobotValues();
            StandIns.SetNativeVariable("BRIREREL_ROBOT_MODEL", model);
            StandIns.SetNativeVariable("BRIREREL_ROBOT_GAMEPAD", gamepad ? "1" : null);
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated, "{\"value\":true}");
            // A token the sign-in stand-in knows, so the menu's token check (J04) asks nothing.
            string token = StandIns.Register(System.Guid.NewGuid().ToString("N") + "@mail.test", "Secret123");
            // The prefs argument goes inside the JSON object and must start with a comma. For
            // example, ",\"WiFiCountryCodeSwitch\":0" gives
            // {"userToken":"…","kNetworkInterfaceType":1,"WiFiCountryCodeSwitch":0}.
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), "{\"userToken\":\"" + token + "\",\"kNetworkInterfaceType\":1" + prefs + "}");
            // The prefs file is written before the reset, so the app starts from these values.
            Host.Reset();
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "ROBOT-AP");
            StandIns.StartWebStandIn();
            // Registered before the roots exist, so the connect toast raised during startup is
            // caught.
            EventMachine.Register(CommonEventID.Event_UIView_Toast, a => mToasts.Add(((ToastEntity)a[0]).content));
            new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler)).AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LogicState>();
            // Both conditions must hold within the limit: the menu view exists and the connect
            // toast was raised.
            Assert.True(Host.RunUntil(() => Host.Find("UIViewRoot/ViewMenu") != null && mToasts.Contains("common_connect_sucess_toast"), 60));
        }

        /// <summary>The network (SSID, password) in the QR code an image shows, read as the robot reads
        /// BRIRERELNetworkQRMessage's text: lengths, app id, country, SSID, password, encrypted, base64.</summary>
        private static (string, string) ReadQRCode(string path)
        {
            // Copies the sprite's pixels into RGB24 triples and drops alpha, because the luminance
            // source reads three bytes per pixel. A 256×256 texture gives 65,536 pixels and
            // 196,608 bytes.
            var texture = Host.Find(path).GetComponent<Image>().sprite.texture;
            var pixels = texture.GetPixels32();
            var rgb = new byte[pixels.Length * 3];
            for (int i = 0; i < pixels.Length; i++)
            {
                rgb[i * 3] = pixels[i].r;
                rgb[i * 3 + 1] = pixels[i].g;
                rgb[i * 3 + 2] = pixels[i].b;
            }
            var source = new RGBLuminanceSource(rgb, texture.width, texture.height, RGBLuminanceSource.BitmapFormat.RGB24);
            var text = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source))).Text;
            // The QR text is base64. Once decoded and passed through SimpleDecrypt, it gives the
            // packed body read below.
            var body = BRIRERELCommonAlgorithm.SimpleDecrypt(System.Convert.FromBase64String(text));
            // The first two bytes are a little-endian field holding both lengths: bits 0–5 give
            // the SSID length (0–63) and bits 6–10 give the password length (0–31). For "ROBOT-AP"
            // (8) and "pass word 1" (11), lengths is 8 | 11<<6 = 712.
            int lengths = System.BitConverter.ToUInt16(body, 0), ssid = lengths & 0x3F, password = (lengths >> 6) & 0x1F;
            // The SSID starts at byte 12 and the password follows it directly, so for the example
            // the password spans bytes 20 to 30.
            return (Encoding.UTF8.GetString(body, 12, ssid), Encoding.UTF8.GetString(body, 12 + ssid, password));
        }

        [Fact]
        public void J12_router_mode_makes_the_qr_code_and_keeps_the_password_once_the_robot_joins()
        {
            StartConnected();
            const string view = "UIViewRoot/ViewRMConnection/ViewRMConnectionPCNew";
            const string intro = view + "/ModePage/StationPanel/Step1/IntroText";
            Host.Click("UIViewRoot/ViewMenu/RMConnectionButton");
            // Gives the connection view half a second to open before its cells are clicked.
            Host.Run(0.5);
            Host.Click(view + "/SelectPage/StationModeCell");
            Host.Type(intro + "/WirelessWifiInfoText/PasswordInputField", "pass word 1");
            Host.Run(0.5);
            // The SSID comes from the BRIREREL_WIFI_SSID native variable set in StartConnected;
            // the password is what was typed.
            Assert.Equal(("ROBOT-AP", "pass word 1"), ReadQRCode(intro + "/QRCodeImage"));

            // The robot read it and joined the router: the password is kept for that network.
            StandIns.StandInRobotSet(BRIRERELKeys.WiFiMode, "{\"value\":2}");
            // The view closing is the sign that the app noticed the robot's new mode.
            Assert.True(Host.RunUntil(() => Host.Find(view) == null, 60));
            // The password is stored under a key made from the prefix plus the SSID, here
            // "ROBOT-AP".
            Assert.Equal("pass word 1", BRIRERELPlayerPrefs.GetString("connect_prefix_wifi_pwdROBOT-AP"));

            // The wired way: the interface follows the toggle; the network typed is kept as the last.
            Host.Click("UIViewRoot/ViewMenu/RMConnectionButton");
            Host.Run(0.5);
            Host.Click(view + "/SelectPage/StationModeCell");
            // The interface switches to Ethernet as soon as the toggle flips, before OK is
            // pressed.
            Host.Toggle(intro + "/TapToggle/WireToggle", true);
            Assert.Equal(BRIRERELNetworkInterfaceType.Ethernet, BRIRERELServiceManager.Instance.Connection.NetworkInterfaceType);
            Host.Type(intro + "/WirePanel/WifiNameInputField", "OFFICE");
            Host.Type(intro + "/WirePanel/PassInputField", "wired");
            Host.Click(intro + "/WirePanel/OkButton");
            // After OK, the typed network name is stored as the latest one, and the QR code is
            // rebuilt from the wired fields.
            Assert.Equal("OFFICE", BRIRERELPlayerPrefs.GetString("connect_latest_wifi_name_pc_key"));
            Assert.Equal(("OFFICE", "wired"), ReadQRCode(intro + "/QRCodeImage"));
        }

        [Fact]
        public void J13_connection_state_toasts_and_the_cached_answers()
        {
            StartConnected();
            var answers = new List<object>();
            EventMachine.Register(CommonEventID.Event_RobotIsConnect, a => answers.Add(a[0]));
            EventMachine.Register(RMConnectionEvent.BatteryPowerPercentChange, a => answers.Add(a[0]));
            // The answers are asserted without running the host, so both replies arrive during
            // SendEvent from the values already cached at connect.
            EventMachine.SendEvent(RMConnectionEvent.GetIsConnect);
            EventMachine.SendEvent(RMConnectionEvent.GetBatteryPowerPercent);
            Assert.Equal(new object[] { true, 100 }, answers);

            StandIns.StandInRobotSet(BRIRERELKeys.LowerPowerConsumption, "{\"value\":true}");
            Assert.True(Host.RunUntil(() => mToasts.Contains("setting_system_autosleep_toast"), 60));
            // Set back here because Dispose does not reset this key.
            StandIns.StandInRobotSet(BRIRERELKeys.LowerPowerConsumption, "{\"value\":false}");
        }

        [Fact]
        public void J15_the_geoip_country_reaches_the_robots_radio_region()
        {
            StartConnected();
            Assert.True(Host.RunUntil(() => StandIns.StandInRobotGet(BRIRERELKeys.WirelessLinkCountryCode) == "{\"countryCode\":\"DE\",\"isSupport5G\":true}", 60));
        }

        [Fact]
        public void J15_with_the_country_switch_off_the_robot_gets_no_country()
        {
            StartConnected(prefs: ",\"WiFiCountryCodeSwitch\":0");
            // Runs two seconds, enough time for the write seen in the other J15 test, and then
            // checks that the key still holds the "{}" left by ClearRobotValues.
            Host.Run(2);
            Assert.Equal("{}", StandIns.StandInRobotGet(BRIRERELKeys.WirelessLinkCountryCode));
        }

        [Fact]
        public void J16_the_robots_product_and_modules_pick_the_edu()
        {
            StartConnected("EDU");
            // With the EDU model, the product resolves to S1 EDU, which has the arm and no water
            // gun.
            Assert.True(Host.RunUntil(() => ProductIdentifyManager.defaultManager().ProductType == BRIRERELProductType.RoboMaster_S1_EDU, 60));
            Assert.True(BRIRERELProductManager.defaultManager().HasComponent(BRIRERELRobotDeviceType.Arm));
            Assert.False(BRIRERELProductManager.defaultManager().HasComponent(BRIRERELRobotDeviceType.WaterGun));
        }

        [Fact]
        public void J03_a_firmware_below_the_table_asks_for_an_upgrade_and_blocks_the_tiles()
        {
            StartConnected();
            // The baseline firmware from Dispose matches, so there is no prompt and the comparison
            // is 0.
            Assert.Equal(0, GlobeValue.VersionComparison);

            // The robot comes back with an older firmware (as after a reboot): its configuration first.
            ClearRobotValues();
            StandIns.StandInRobotSet(BRIRERELKeys.FirmwareVersion, "{\"value\":\"00.05.0100\"}");
            // Dropping the connection and raising it again after half a second makes the app treat
            // it as a new connection and compare the firmware again.
            StandIns.StandInRobotSet(BRIRERELKeys.ConnectionState, "{\"value\":false}");
            Host.Run(0.5);
            StandIns.StandInRobotSet(BRIRERELKeys.ConnectionState, "{\"value\":true}");
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == "version_comparison_info2", 60));
            Assert.Equal(1, GlobeValue.VersionComparison);

            // OK closes the prompt. Tapping the LAB tile then shows the same prompt again instead
            // of opening the tile, and after a second the menu is still there.
            Host.Click("UIViewRoot/InfoShowLayer/ViewInfoShow/BackGroundCopy/Panel/OKButton");
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == null, 60));
            Host.Click("UIViewRoot/ViewMenu/Scroll View/Viewport/Content/ButtonEnterLAB");
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == "version_comparison_info2", 60));
            Host.Run(1);
            Assert.NotNull(Host.Find("UIViewRoot/ViewMenu"));
        }

        [Fact]
        public void J03_a_firmware_above_the_table_asks_for_a_newer_app()
        {
            StartConnected();
            ClearRobotValues();
            StandIns.StandInRobotSet(BRIRERELKeys.FirmwareVersion, "{\"value\":\"00.07.0100\"}");
            StandIns.StandInRobotSet(BRIRERELKeys.ConnectionState, "{\"value\":false}");
            Host.Run(0.5);
            StandIns.StandInRobotSet(BRIRERELKeys.ConnectionState, "{\"value\":true}");
            Assert.True(Host.RunUntil(() => StandIns.ShownPrompt() == "version_comparison_info1", 60));
            Assert.Equal(-1, GlobeValue.VersionComparison);
        }

        [Fact]
        public void J29_a_plugged_gamepad_its_low_battery_and_its_buttons()
        {
            StartConnected(gamepad: true);
            const string status = "UIViewRoot/ViewGamePadStatus";
            // The null-conditional operators let the poll run before the status view or its text
            // exists.
            Assert.True(Host.RunUntil(() => Host.Find(status + "/ConnectStatus/Text")?.GetComponent<Text>().text == "popup_status_info_gamepad_connect", 60));

            // Its low battery waits for the popup to close by its clips' events, then shows.
            StandIns.StandInRobotSet(BRIRERELKeys.GAMEPAD_BATTERYWARNING, "{\"value\":true}");
            // Half a second after the warning, the connect popup is still showing; the low-battery
            // text appears only after it closes.
            Host.Run(0.5);
            Assert.NotNull(Host.Find(status + "/ConnectStatus"));
            Assert.True(Host.RunUntil(() => Host.Find(status + "/LowBattery/Text")?.GetComponent<Text>().text == "popup_status_info_gamepad_lowbattery", 60));

            var fired = new List<object>();
            EventMachine.Register(CommonEventID.Event_GamePadFire, a => fired.Add(a[0]));
            // A pressed fire button reaches listeners as a GamePadFire event carrying true.
            StandIns.StandInRobotSet(BRIRERELKeys.GAMEPAD_FIRE, "{\"value\":true}");
            Assert.True(Host.RunUntil(() => fired.Contains(true), 60));
        }

        [Fact]
        public void J54_on_connect_the_arm_and_gripper_are_addressed_and_announced()
        {
            StartConnected("EDU");
            Assert.True(Host.RunUntil(() => mToasts.Contains("setting_modules_robotic_arm_connected") && mToasts.Contains("setting_modules_gripper_connected"), 60));
            // Both addressing values carry a "Step" field once the app has sent its addressing
            // commands on connect.
            Assert.Contains("\"Step\":", StandIns.StandInRobotGet(BRIRERELKeys.BRIRERELRobomasterClawAddressing));
            Assert.Contains("\"Step\":", StandIns.StandInRobotGet(BRIRERELKeys.BRIRERELMainCtrlerGimbalAddressing));
        }

        [Fact]
        public void J55_an_exception_code_toasts_once_a_connection()
        {
            StartConnected();
            StandIns.StandInRobotSet(BRIRERELKeys.RobomasterSystemExceptions, "{\"list\":[50380801]}");
            Assert.True(Host.RunUntil(() => mToasts.Contains("0x0300C001"), 60));
            // The second list repeats the first code and adds another, so a second toast for the
            // repeated code would break Assert.Single.
            StandIns.StandInRobotSet(BRIRERELKeys.RobomasterSystemExceptions, "{\"list\":[50380801,50331665]}");
            Host.Run(1);
            Assert.Single(mToasts, "0x0300C001");
            // A debug-level code (type 0) is no toast.
            Assert.DoesNotContain("0x03000011", mToasts);
            // The robot leaves and comes back reporting its codes again: a toast on the new connection.
            StandIns.StandInRobotSet(BRIRERELKeys.ConnectionState, "{\"value\":false}");
            Host.Run(0.5);
            StandIns.StandInRobotSet(BRIRERELKeys.ConnectionState, "{\"value\":true}");
            // After the reconnect, the same list produces the toast again, so the count reaches
            // two.
            Assert.True(Host.RunUntil(() => mToasts.FindAll(t => t == "0x0300C001").Count == 2, 60));
        }

        [Fact]
        public void J55_a_black_listed_code_gives_no_toast()
        {
            StartConnected();
            // The black list is sent before the codes arrive. The other code's toast appearing
            // shows the list was processed, and the black-listed one is left out.
            EventMachine.SendEvent(CommonEventID.Event_MessageCenterBlackList, new List<int> { 50380801 });
            StandIns.StandInRobotSet(BRIRERELKeys.RobomasterSystemExceptions, "{\"list\":[50380801,50348033]}");
            Assert.True(Host.RunUntil(() => mToasts.Contains("0x03004001"), 60));
            Assert.DoesNotContain("0x0300C001", mToasts);
        }
    }
}
