using System.Collections.Generic;
using System.IO;
using System.Linq;
using Base.CONTROL;
using COMMON;
using LOGIC;
using Module.Account;
using Module.SinglePlayer;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J23-J28, J30: the single player entered from the menu tile of the app started as the
    /// Player starts it, with the robot stand-in (S1, or the EDU) connected over its Wi-Fi.</summary>
    public class SinglePlayerTests : StandInTest
    {
        /// <summary>
        /// Scene path of the single-player view; every UI path below is built on it.
        /// </summary>
        private const string View = "UIViewRoot/ViewSinglePlayer";
        /// <summary>
        /// Path of the shooting game that StartShootingChallenge instantiates under the challenger
        /// panel.
        /// </summary>
        private const string Game = View + "/ChallengerPanel/ViewChallenger/Games/ChallengerShootGame(Clone)";
        /// <summary>
        /// Content of every toast raised since the app started, filled by the handler that
        /// EnterSinglePlayer registers.
        /// </summary>
        private readonly List<string> mToasts = new List<string>();
        /// <summary>
        /// Set by the single-player play event; EnterSinglePlayer waits on it before returning.
        /// </summary>
        private bool mPlaying;

        /// <summary>
        /// Runs after each test: it removes the app's objects first, then writes the robot keys
        /// back to their defaults, and calls base.Dispose last.
        /// </summary>
        public override void Dispose()
        {
            // Roots the app keeps alive between scenes, which would otherwise remain in the next
            // test's host.
            foreach (var name in new[] { "LogicRoot", "UIViewRoot", "BRIRERELControllerManager", "BRIRERELLabManager" })
            {
                // Find returns one object at a time, so the loop repeats until no object of that
                // name is left, duplicates included.
                GameObject kept;
                while ((kept = Host.Find(name)) != null) Object.DestroyImmediate(kept);
            }
            // Clears the handlers, including the toast and play handlers that EnterSinglePlayer
            // registered.
            EventMachine.SetNull();
            StandIns.SetNativeVariable("BRIREREL_ROBOT_MODEL", null);
            StandIns.SetNativeVariable("BRIREREL_ROBOT_GAMEPAD", null);
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", null);
            // Both HP keys go back to 1200, the value J23 changes.
            foreach (var key in new[] { BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, BRIRERELKeys.BRIRERELRobomasterSystemTotalHP })
                StandIns.StandInRobotSet(key, "{\"value\":1200}");
            // Card, gyro subscription and audio flags go back to false, the values J24 and J30
            // change.
            foreach (var key in new[] { BRIRERELKeys.BRIRERELCameraSDCardIsInserted, BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe, BRIRERELKeys.BRIRERELCameraAudio })
                StandIns.StandInRobotSet(key, "{\"value\":false}");
            // Status and camera keys become empty objects, so a later test starts with no stale
            // rects, zoom or sight bead.
            foreach (var key in new[] { BRIRERELKeys.BRIRERELVisionTrackingRunningStatus, BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, BRIRERELKeys.BRIRERELCameraMode, BRIRERELKeys.BRIRERELCameraDigitalZoomLevel, BRIRERELKeys.BRIRERELCameraSightBeadPosition, BRIRERELKeys.BRIRERELGimbalAttitude })
                StandIns.StandInRobotSet(key, "{}");
            // An empty buff list, so no custom skill appears to be running when the next test
            // starts.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, "{\"Buffs\":[]}");
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated, "{\"value\":false}");
            base.Dispose();
        }

        /// <summary>Starts the app at the menu (the robot of that model connected, or none) and taps the
        /// SinglePlayer tile; returns once the module plays.</summary>
        private void EnterSinglePlayer(string model = "S1", bool robot = true, System.Action atMenu = null)
        {
            // Model and SSID are written before Host.Reset so that the app reads them when it
            // starts; a null SSID means no robot network.
            StandIns.SetNativeVariable("BRIREREL_ROBOT_MODEL", model);
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", robot ? "ROBOT-AP" : null);
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemIsActivated, "{\"value\":true}");
            // Stored preferences carry a user token, and only with a robot the network interface
            // type 1, so the app starts already signed in.
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), "{\"userToken\":\"stored-token\"" + (robot ? ",\"kNetworkInterfaceType\":1}" : "}"));
            Host.Reset();
            StandIns.StartWebStandIn();
            // Both handlers are registered before the roots are created so that no toast or play
            // event raised during start-up is missed.
            EventMachine.Register(CommonEventID.Event_UIView_Toast, a => mToasts.Add(((ToastEntity)a[0]).content));
            EventMachine.Register(SPEventID.Event_StatePlay, a => mPlaying = true);
            // Creating the UI root and then the logic root starts the app on the host.
            new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler)).AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LogicState>();
            // With a robot the start must also have raised the connect-success toast; without one,
            // the menu alone is enough. Each wait is bounded by 60.
            Assert.True(Host.RunUntil(() => Host.Find("UIViewRoot/ViewMenu") != null && (!robot || mToasts.Contains("common_connect_sucess_toast")), 60));
            // On the desktop the person drives with keys and mouse, chosen in the settings.
            SettingManager.SetValue(2, "Control", "Controller");
            // Lets a test prepare state, such as LAB projects, after the menu is shown and before
            // the module opens.
            atMenu?.Invoke();
            Host.Click("UIViewRoot/ViewMenu/Scroll View/Viewport/Content/ButtonEnterSinglePlayer");
            // Single player counts as entered only once the play event fires; the half second
            // after lets the HUD settle.
            Assert.True(Host.RunUntil(() => mPlaying, 60));
            Host.Run(0.5);
        }

        private static string Robot(BRIRERELKeys key)
        {
            return StandIns.StandInRobotGet(key);
        }

        /// <summary>
        /// Takes the text after the first colon and trims closing braces, so it only parses a flat
        /// single number such as {"value":42} into 42.
        /// </summary>
        private static ulong RobotNumber(BRIRERELKeys key)
        {
            var json = Robot(key);
            return ulong.Parse(json.Substring(json.IndexOf(':') + 1).TrimEnd('}'));
        }

        /// <summary>The four 11-bit stick channels and the two touch bits the app packs for the robot.</summary>
        private static ulong[] Sticks()
        {
            // Channel layout: bits 0-10, 11-21, 22-32 and 33-43 hold the sticks and bits 44 and 45
            // the touch flags. The centre is 1024 and the ends are 364 and 1684.
            ulong v = RobotNumber(BRIRERELKeys.BRIRERELRobomasterSystemChannelsControl);
            return new[] { v & 0x7FF, (v >> 11) & 0x7FF, (v >> 22) & 0x7FF, (v >> 33) & 0x7FF, (v >> 44) & 1, (v >> 45) & 1 };
        }

        /// <summary>
        /// Null when nothing is found at the path.
        /// </summary>
        private static string Text(string path)
        {
            return Host.Find(path)?.GetComponent<Text>().text;
        }

        [Fact]
        public void J23_keys_and_mouse_drive_aim_and_fire_and_the_HUD_follows_the_robot()
        {
            // Entering sets safe mode to 2 and the first-person screen must already have received
            // frames at 1280x720.
            EnterSinglePlayer();
            Assert.Equal("{\"value\":2}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemSafeMode));
            Assert.Matches("Screen \\[Image texture 1280x720 RGB24, [1-9][0-9]* frames", Host.Tree(View + "/FPVScreen"));

            Host.Key("W", true);
            Host.Axis("Mouse X", 0.5f);
            Host.Mouse(0, true);
            Host.Run(0.3);
            // With W held and mouse X at 0.5, the first channel is 1354 (330 above 1024) and the
            // fourth 1189 (165 above). Both touch bits are set and the blaster key reads 1.
            Assert.Equal(new ulong[] { 1354, 1024, 1024, 1189, 1, 1 }, Sticks());
            Assert.Equal("{\"value\":1}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemBarrelFire));
            Host.Key("W", false);
            Host.Axis("Mouse X", 0f);
            Host.Mouse(0, false);
            Host.Run(0.3);
            // After release every stick channel falls back to 1024 and both touch bits clear.
            Assert.Equal(new ulong[] { 1024, 1024, 1024, 1024, 0, 0 }, Sticks());
            Assert.Equal("{\"value\":0}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemBarrelFire));

            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemCurrentHP, "{\"value\":300}");
            // The HUD label follows the robot's current HP, here "HP 300".
            Assert.True(Host.RunUntil(() => Text(View + "/HPPanel/Num") == "HP 300", 60));

            SettingManager.SetValue("#FF0000FF", "Display", "RobotColor");
            // The display colour setting #FF0000FF reaches the robot as R 255, G 0, B 0.
            Assert.Equal("{\"R\":255,\"G\":0,\"B\":0}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemPlayerColor));
            // The robot's sight sits right of the centre; zoomed four times, the reticle moves four times as far.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELCameraDigitalZoomLevel, "{\"value\":100}");
            // Waits until the reticle has moved right of centre and keeps that offset as the
            // unzoomed reference.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELCameraSightBeadPosition, "{\"zoomOutSightBeadPositionX\":6000,\"zoomOutSightBeadPositionY\":5000}");
            var reticle = Host.Find(View + "/ReticlePanel/reticleA").GetComponent<RectTransform>();
            Assert.True(Host.RunUntil(() => reticle.anchoredPosition.x > 0, 60));
            float unzoomed = reticle.anchoredPosition.x;
            Host.Click(View + "/ButtonDigitalZoom");
            // One tap of the zoom button raises the robot's zoom level from 100 to 400.
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.BRIRERELCameraDigitalZoomLevel) == "{\"value\":400}", 60));
            // For example, an unzoomed offset of 12 must become 48 within 0.01.
            Assert.True(Host.RunUntil(() => Mathf.Abs(reticle.anchoredPosition.x - unzoomed * 4) < 0.01f, 60));
        }

        [Fact]
        public void J24_photo_video_and_sound_reach_the_robots_camera_once_it_has_a_card()
        {
            EnterSinglePlayer();
            // Parent path of the photo, record and voice buttons.
            const string media = View + "/CommonMediaPanel/CommonMediaPanel";
            // No card and camera mode 1; the first photo tap must only raise the missing-card
            // prompt.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELCameraSDCardIsInserted, "{\"value\":false}");
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELCameraMode, "{\"value\":1}");
            Host.Run(0.3);
            Host.Click(media + "/TakePhotoButton");
            Assert.Equal("media_toast_sdcard_not_connect_photo", StandIns.ShownPrompt());

            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELCameraSDCardIsInserted, "{\"value\":true}");
            Host.Run(0.3);
            Host.Click(media + "/TakePhotoButton");
            // Once a card is present, a photo tap switches the camera to mode 0, and starting a
            // recording switches it back to mode 1.
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.BRIRERELCameraMode) == "{\"value\":0}", 60));
            Host.Click(media + "/StartRecordButton");
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.BRIRERELCameraMode) == "{\"value\":1}", 60));
            // The robot reports the recording's time as it goes, and the label counts it.
            Assert.True(Host.RunUntil(() => Text(media + "/StopRecordButton/TimeText") != "00:00", 60));
            Host.Click(media + "/StopRecordButton");
            // The first voice tap turns the robot's audio on.
            Host.Click(media + "/VoiceButton");
            Assert.Equal("{\"value\":true}", Robot(BRIRERELKeys.BRIRERELCameraAudio));
            // The robot's sound comes back to the button: it turns it off, then on again.
            foreach (var sound in new[] { "{\"value\":false}", "{\"value\":true}" })
            {
                // The short run lets the button take up the robot's current audio value before the
                // next tap flips it.
                Host.Run(0.2);
                Host.Click(media + "/VoiceButton");
                Assert.Equal(sound, Robot(BRIRERELKeys.BRIRERELCameraAudio));
            }
        }

        [Fact]
        public void J25_the_installed_skill_runs_and_stops_the_claw_moves_and_a_tapped_target_is_followed()
        {
            // A program the user set as the custom skill in LAB.
            BRIRERELScratchProject skill = null;
            // The try block makes sure the LAB project created at the menu is deleted even when an
            // assertion fails.
            try
            {
                EnterSinglePlayer("EDU", atMenu: () =>
                {
                    // The LAB's manager (kept across scenes) reads this data folder's projects.
                    if (Host.Find("BRIRERELLabManager") != null) Object.DestroyImmediate(Host.Find("BRIRERELLabManager"));
                    // The singleton instance is taken again after the destroy, so the manager it
                    // returns works on this test's data folder.
                    var lab = BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance;
                    // The projects folder must exist before NewProject and SaveProject write into
                    // it.
                    Directory.CreateDirectory(Path.Combine(PersistentPath, "dsp_projects"));
                    skill = lab.NewProject();
                    lab.SaveProject(skill);
                    // Marks the saved project as the first-person custom skill, the one that
                    // ButtonCustomSkill runs.
                    lab.SetSkillProjectType(skill, BrirerelScratchProjectSkillType.FpvSkill);
                });
                Host.Click(View + "/ButtonCustomSkill");
                Assert.True(Host.RunUntil(() => Host.Find(View + "/CustomSkillPanel").activeSelf, 60));
                // Opening the panel sends an attack ability with skill ID 1200.
                Assert.Contains("\"skillID\":1200", Robot(BRIRERELKeys.BRIRERELRobomasterSystemAbilitiesAttack));
                // A buff sent from skill 1200 is the robot's report that the skill is running.
                StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, "{\"Buffs\":[{\"buffID\":1600,\"fromPlayer\":0,\"fromSkill\":1200}]}");
                Host.Run(0.3);
                Host.Click(View + "/CustomSkillPanel/Close");
                // Closing the panel sends a custom stop for the same skill ID, 1200.
                Assert.Equal("{\"value\":1200}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemAbilitiesCustomStop));
                StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemBuffs, "{\"Buffs\":[]}");
                // Clearing the buffs ends the run, and the panel's loading indicator must then
                // hide.
                Assert.True(Host.RunUntil(() => !Host.Find(View + "/CustomSkillPanel/Loading").activeSelf, 60));
            }
            finally
            {
                if (skill != null) BRIREREL.Foundations.Singleton<BRIRERELLabManager>.Instance.DeleteProject(skill);
            }

            // The claw's slider held open: open at full speed, no height change.
            Host.Find(View + "/ClawPanel/OpenCloseSlider").GetComponent<Slider>().value = 1f;
            // Expected value: 1024 shifted left by 16 (centre in the upper field) joined with 1684
            // (full) in the low bits.
            Assert.Equal("{\"value\":" + ((1024UL << 16) | 1684) + "}", Robot(BRIRERELKeys.BRIRERELRobomasterClawControl));

            Host.Click(View + "/ButtonAutoFollow");
            // The follow button turns on vision detection of type 3.
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.BRIRERELVisionDetectionEnable) == "{\"type\":3}", 60));
            // Status 2 with one rect; the panel must draw a clickable box for it.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELVisionTrackingRunningStatus, "{\"Status\":2,\"Rects\":[{\"X\":0.4,\"Y\":0.5,\"Width\":0.2,\"Height\":0.4,\"Info\":2}]}");
            const string boxes = View + "/FollowPanel/FollowPanel(Clone)/ViewFollow/AutoFollowPanel/VisionDetection";
            Assert.True(Host.RunUntil(() => Host.Find(boxes + "/Rect(Clone)") != null, 60));
            Host.Click(boxes + "/Rect(Clone)");
            // Tapping the box sends the robot a tracking rect that starts at the reported X 0.4
            // and Y 0.5.
            Assert.StartsWith("{\"X\":0.4,\"Y\":0.5", Robot(BRIRERELKeys.BRIRERELVisionUserTrackingRect));
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELVisionTrackingRunningStatus, "{\"Status\":3,\"Rects\":[]}");
            Host.Run(0.2);
            Host.Key("W", true);
            Host.Run(0.5);
            Host.Key("W", false);
            // Holding W for half a second while following leaves the tracking distance at 50.
            Assert.Equal("{\"value\":50}", Robot(BRIRERELKeys.BRIRERELVisionTrackingDistance));
        }

        /// <summary>The robot's vision reports a marker of that number in the middle, the blaster fires
        /// at it, and the marker falls.</summary>
        private static void ShootMarker(int number)
        {
            // Marker rects carry 10 plus the marker number in Info, so marker 3 is sent as 13. The
            // rect sits in the middle of the view.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, "{\"Status\":3,\"Rects\":[{\"X\":0.5,\"Y\":0.5,\"Width\":0.1,\"Height\":0.1,\"Info\":" + (10 + number) + "}]}");
            Host.Run(0.1);
            Host.Mouse(0, true);
            Host.Run(0.1);
            Host.Mouse(0, false);
            // The marker leaves the robot's view before the half-second run.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, "{\"Status\":3,\"Rects\":[]}");
            Host.Run(0.5);
        }

        private static void StartShootingChallenge()
        {
            // Two taps, start and then the info panel's start, are needed before the game spawns a
            // marker.
            Host.Click(View + "/ChallengerPanel/ViewChallenger/ChallengerButtons/ChallengerStartButton");
            Host.Run(0.2);
            Host.Click(View + "/ChallengerPanel/ViewChallenger/InfoPanel(Clone)/GameInfoShoot/StartButton");
            Assert.True(Host.RunUntil(() => Host.Find(Game + "/PlayState/Markers/Marker(Clone)") != null, 60));
        }

        [Fact]
        public void J26_the_robots_hits_score_until_the_time_runs_out_and_the_best_goes_to_growth()
        {
            EnterSinglePlayer();
            StartShootingChallenge();
            // While the gimbal turns fast, the markers the robot sees are not drawn.
            var seen = Host.Find(View + "/ChallengerPanel/ViewChallenger/Games/VisionDetection").GetComponentsInChildren<UI.VisionRectMarker>(true);
            // With yaw speed 20 no marker may be shown as detected, even though one is reported in
            // view.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELGimbalAttitude, "{\"yawSpeed\":20}");
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELVisionMarkerRunningStatus, "{\"Status\":3,\"Rects\":[{\"X\":0.5,\"Y\":0.5,\"Width\":0.1,\"Height\":0.1,\"Info\":11}]}");
            Host.Run(0.2);
            Assert.DoesNotContain(seen, marker => marker.Status == UI.Marker_Status.Detected);
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELGimbalAttitude, "{\"yawSpeed\":0}");
            string shown = Text(Game + "/PlayState/Markers/Marker(Clone)/Text");
            // Shoots a different number first: shown 5 gives 1 and 3 gives 4, so the score must
            // stay 0.
            ShootMarker(int.Parse(shown) % 5 + 1);
            Assert.Equal("0", Text(Game + "/PlayState/ScorePanel/Score"));
            ShootMarker(int.Parse(shown));
            // Hitting the shown number scores 100.
            Assert.Equal("100", Text(Game + "/PlayState/ScorePanel/Score"));

            // The wait lasts until the game's time runs out and the end state appears.
            Assert.True(Host.RunUntil(() => Host.Find(Game + "/EndState").activeInHierarchy, 60));
            Assert.Equal("100", Text(Game + "/EndState/ResultPanel/Score"));
            Host.Type(Game + "/EndState/ResultPanel/InputField", "Ann");
            Host.Click(Game + "/EndState/ResultPanel/OkButton");
            Assert.Equal("Ann", Text(Game + "/EndState/RankingPanel/List/Viewport/Content/Cell(Clone)/Name"));
            // The best score is also cached as the target-practice growth value.
            Assert.Equal(100, BRIRERELUserGrowthManger.defaultManager().GetUserGrowthDataFromCache(UserGrowthDataType.ChallengeTargetPracticeScore));
        }

        [Fact]
        public void J27_a_held_record_button_sends_the_clip_to_the_robot_to_play()
        {
            EnterSinglePlayer();
            // The button is held for 2.3 seconds before release.
            Host.Press(View + "/RecordAudioPanel/mRecordAudioBtn", true);
            Host.Run(2.3);
            Host.Press(View + "/RecordAudioPanel/mRecordAudioBtn", false);
            // Play and transfer both use ID 65536, and the file path must end in digits followed
            // by _2.opus.
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.MediaFilePlaybackCtrlPlay).Contains("\"SoundID\":65536"), 60));
            Assert.Matches("\"FilePath\":\".*RecordAudio/[0-9]+_2\\.opus\",\"FileID\":65536", Robot(BRIRERELKeys.MediaFilePlaybackTransformFile));
        }

        [Fact]
        public void J28_the_edus_arm_panel_moves_the_arm_and_claw_by_keys_and_position_sliders()
        {
            // The arm panel is only used with the EDU model.
            EnterSinglePlayer("EDU");
            const string panel = View + "/RoboticArmControlPanelRoot/RoboticArmControlPanel";
            Host.Click(panel + "/OpenButton");
            Host.Key("Space", true);
            Host.Key("W", true);
            Host.Mouse(1, true);
            Host.Run(0.3);
            // Sampled while Space, W and the right mouse button are still held.
            ulong pose = RobotNumber(BRIRERELKeys.BRIRERELRobomasterArmControl);
            Host.Key("W", false);
            Host.Mouse(1, false);
            Host.Key("Space", false);
            // Fields: bits 0-3 all set, bit 4 clear, bits 20-30 at 1684, bits 31-41 at 1024 and
            // bits 53 and up at 1684.
            Assert.Equal(new ulong[] { 0xF, 0, 1684, 1024, 1684 }, new[] { pose & 0xF, (pose >> 4) & 1, (pose >> 20) & 0x7FF, (pose >> 31) & 0x7FF, pose >> 53 });

            Host.Toggle(panel + "/ControlPanel/Type2", true);
            // In the second control type, slider 1 at 0.5 sets bit 4, and puts 694 (halfway
            // between 364 and 1024) and 364 in the next two fields.
            Host.Slide(panel + "/ControlPanel/RoboticArmControlType2/Slider1", 0.5f);
            Host.Run(0.2);
            pose = RobotNumber(BRIRERELKeys.BRIRERELRobomasterArmControl);
            Assert.Equal(new ulong[] { 1, 694, 364 }, new[] { (pose >> 4) & 1, (pose >> 20) & 0x7FF, (pose >> 31) & 0x7FF });
        }

        [Fact]
        public void J29_the_gamepads_right_button_zooms_the_fpv()
        {
            // Set before entering so that the app starts with a gamepad; Dispose clears it.
            StandIns.SetNativeVariable("BRIREREL_ROBOT_GAMEPAD", "1");
            EnterSinglePlayer();
            StandIns.StandInRobotSet(BRIRERELKeys.GAMEPAD_MOUSERIGHTBUTTON, "{\"value\":true}");
            // The gamepad's right button zooms to level 400 as the on-screen button does.
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.BRIRERELCameraDigitalZoomLevel) == "{\"value\":400}", 60));
            // Dispose does not reset this gamepad key, so the test releases it here.
            StandIns.StandInRobotSet(BRIRERELKeys.GAMEPAD_MOUSERIGHTBUTTON, "{\"value\":false}");
        }

        [Fact]
        public void J30_a_robot_subscribing_to_the_gyro_gets_the_desktops_attitude_until_it_stops()
        {
            EnterSinglePlayer();
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe, "{\"value\":true}");
            // While the robot subscribes, the app writes the desktop's attitude as all zero.
            Assert.True(Host.RunUntil(() => Robot(BRIRERELKeys.BRIRERELRobomasterSystemMobileGyroAttitudeAngleInfo) == "{\"X\":0.0,\"Y\":0.0,\"Z\":0.0}", 60));
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemEnableGyroAttitudeAngleSubscribe, "{\"value\":false}");
            Host.Run(0.2);
            // The value is cleared after unsubscribing, and it must still be empty 0.3 seconds
            // later, so the app has stopped writing it.
            StandIns.StandInRobotSet(BRIRERELKeys.BRIRERELRobomasterSystemMobileGyroAttitudeAngleInfo, "{}");
            Host.Run(0.3);
            Assert.Equal("{}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemMobileGyroAttitudeAngleInfo));
        }

        [Fact]
        public void The_back_button_returns_to_the_menu_and_tells_the_robot()
        {
            EnterSinglePlayer();
            Host.Click(View + "/BackButton");
            // Leaving needs a confirmation in the info dialog.
            Host.Click("UIViewRoot/InfoShowLayer/ViewInfoShow/BackGroundCopy/SelectPanel/OKButton");
            Assert.True(Host.RunUntil(() => Host.Find("UIViewRoot/ViewMenu") != null, 60));
            Assert.Null(Host.Find(View));
            // On leaving, the robot gets safe mode 0 and an app status that reports page 0, device
            // 1 and scene 4.
            Assert.Equal("{\"value\":0}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemSafeMode));
            Assert.Equal("{\"currentPage\":0,\"deviceName\":1,\"currentScene\":4}", Robot(BRIRERELKeys.BRIRERELRobomasterSystemAppStatus));
        }

        [Fact]
        public void Sticks_pack_into_eleven_bit_channels_and_a_locked_control_sends_the_middle()
        {
            EnterSinglePlayer();
            // The controller for the real connection, the one that sends the channels to the
            // robot.
            var control = ControllerFactory.GetControl(ConnectMode.Real);
            Object.DestroyImmediate(Host.Find(View + "/JoystickPanel"));
            // Full forward 1 packs to 1684, -1 to 364, 0.5 to 1354 and 0 to 1024; the first touch
            // flag is set.
            control.SendPose(1f, -1f, 0.5f, 0f, true, false, 0, 0);
            Assert.Equal(new ulong[] { 1684, 364, 1354, 1024, 1, 0 }, Sticks());
            control.ControlLock = true;
            control.SendPose(1f, -1f, 0.5f, 0f, true, false, 0, 0);
            // When locked, every stick is sent as the centre 1024, while the touch flag still goes
            // through.
            Assert.Equal(new ulong[] { 1024, 1024, 1024, 1024, 1, 0 }, Sticks());
        }

        [Fact]
        public void Without_a_robot_the_module_asks_for_one_and_zoom_is_refused()
        {
            EnterSinglePlayer(robot: false);
            // With no robot network, entering shows the not-connected prompt.
            Assert.Equal("single_device_not_connect", StandIns.ShownPrompt());
            Host.Click(View + "/ButtonDigitalZoom");
            // The refused zoom shows its reason as a toast, not as a prompt.
            Assert.Contains("single_device_not_connect", mToasts);
        }
    }
}
