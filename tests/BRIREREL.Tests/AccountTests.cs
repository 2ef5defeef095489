/*
 * Drives the app through its views the way a user would and checks the outcome in prefs, texts,
 * opened links and the logic state. StartApp writes the prefs file, resets the host, starts the
 * web service, hooks a listener that records each state entered into mState, builds UIViewRoot and
 * LogicRoot, and runs until the entrance or the menu is up. Tests then click, type and toggle by
 * slash-separated object paths, waiting with Host.RunUntil. StopApp undoes the start (from
 * Dispose, and mid-test before a second StartApp), because the roots, the account and several
 * managers outlive a scene or a test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>The account jobs (J04-J11), bulletins (J56) and the questionnaire (J60): the app started as
    /// the Player starts it, driven through its views, against the web stand-in's sign-in service.</summary>
    public class AccountTests : StandInTest
    {
        /// <summary>
        /// Object paths are built by joining these prefixes with child names, so a renamed object
        /// in the view hierarchy breaks every path that uses its prefix.
        /// </summary>
        private const string View = "UIViewRoot/ViewLoginAndRegister/";
        private const string Login = View + "LoginRoot/Step1/Mask/MoveRoot/CellList/";
        private const string Step2 = View + "RegisterRoot/Step2/";
        /// <summary>
        /// Typed into every captcha and SMS verification field, so the sign-in service accepts each
        /// code step.
        /// </summary>
        private const string Code = Server.Accounts.TestCode;
        /// <summary>
        /// Prefs for a logged-out start with the policy agreed; J05's first-login test leaves
        /// Statistic_GuidanceStep out and lands in StateGuidance, while LogInToMenu with these
        /// prefs reaches the menu.
        /// </summary>
        private const string LoggedOut = "{\"PrivacyPolicy\":1,\"Statistic_GuidanceStep\":5}";
        /// <summary>
        /// Full type name of the last logic state entered, e.g. "LOGIC.LogicState+StateMenu",
        /// written by the listener StartApp registers.
        /// </summary>
        private string mState;

        /// <summary>
        /// Runs after every test, failed ones included, so the next test starts with no kept roots
        /// and no signed-in account.
        /// </summary>
        public override void Dispose()
        {
            StopApp();
            base.Dispose();
        }

        /// <summary>Removes the start's objects (kept across scenes) and signs the process-wide account out.</summary>
        private void StopApp()
        {
            InfoShow.ClosePrompt();
            // Find returns one object at a time, so the loop repeats until none of that name is
            // left. DestroyImmediate removes it at once; Destroy would wait for the frame's end
            // and Find would keep returning the same object, so the loop would never end.
            foreach (var name in new[] { "LogicRoot", "UIViewRoot", "BRIRERELControllerManager" })
            {
                GameObject kept;
                while ((kept = Host.Find(name)) != null) UnityEngine.Object.DestroyImmediate(kept);
            }
            BRIREREL.Foundations.Singleton<global::Base.AppService.AccountManager>.Instance.DeleteModelsInFileAndMemory();
            // Clears the event machine before the next StartApp registers its listener.
            EventMachine.SetNull();
            // Left set by a run that ended in the guidance (its state's Exit clears them).
            GlobeValue.IsInGuidanceState = false;
            GlobeValue.IsDeviceActivating = false;
        }

        /// <summary>Starts the app on the given prefs and runs until its first view is up.</summary>
        private void StartApp(string prefs)
        {
            // An earlier test class may have left its account in memory.
            BRIREREL.Foundations.Singleton<global::Base.AppService.AccountManager>.Instance.DeleteModelsInFileAndMemory();
            // Written before Host.Reset and the roots are made, so the app reads these prefs as it
            // starts: LoggedOut opens at the entrance, a userToken opens at the menu.
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), prefs);
            Host.Reset();
            // Started before the roots exist, so the app's first requests, such as the token check
            // in J04, have a service to reach.
            StandIns.StartWebStandIn();
            // Registered before LogicRoot is created, so even the first state entered is recorded;
            // args[0] holds the state's name.
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, args => mState = (string)args[0]);
            new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler)).AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LogicState>();
            // The entrance shows for a logged-out start and the menu for one with a token; this
            // wait is not asserted, and each test checks the state it expects afterwards.
            Host.RunUntil(() => Shown(View + "Entrance") || Shown("UIViewRoot/ViewMenu"), 60);
            // The network manager is process-wide: an earlier test may have left it offline. A Wi-Fi
            // joined makes it test the internet again (the bulletins and the growth uploads wait for it).
            var network = BRIREREL.Base.Service.BRIRERELNetworkManager.DefaultManager();
            if (!network.InternetReachable)
            {
                // A new GUID each time guarantees the SSID differs from any value an earlier test
                // set.
                StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "home-" + Guid.NewGuid().ToString("N"));
                Host.RunUntil(() => network.InternetReachable, 60);
            }
            Host.Run(1);
        }

        /// <summary>
        /// False both when the path finds nothing and when the object is inactive: the ?. gives
        /// null, and null == true is false.
        /// </summary>
        private static bool Shown(string path) { return Host.Find(path)?.activeInHierarchy == true; }

        /// <summary>
        /// 32 hex digits from the GUID's "N" form, so accounts registered in the shared service
        /// never clash between tests.
        /// </summary>
        private static string NewEmail() { return Guid.NewGuid().ToString("N") + "@mail.test"; }

        private static string Pref(string key) { return BRIREREL.Foundations.BRIRERELPlayerPrefs.GetString(key); }

        /// <summary>
        /// Fills mail, password and captcha and presses login without waiting; callers follow with
        /// Run or RunUntil.
        /// </summary>
        private void LogIn(string account, string password)
        {
            Host.Click(View + "Entrance/LoginButton");
            Host.Type(Login + "MailInputField", account);
            Host.Type(Login + "PasswordInputField", password);
            Host.Type(Login + "CodeImageCell/CodeImageInputField", Code);
            Host.Click(Login + "LoginButton");
        }

        [Fact]
        public void J04_a_token_the_sign_in_service_no_longer_knows_sends_the_menu_back_to_login()
        {
            // The token is unknown to the service: the app still enters the menu, then shows a
            // prompt, and its OK button leads back to login with the userToken key removed.
            StartApp("{\"PrivacyPolicy\":1,\"Statistic_GuidanceStep\":5,\"userToken\":\"forgotten-token\"}");
            Assert.Equal("LOGIC.LogicState+StateMenu", mState);
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/InfoShowLayer/ViewInfoShow"), 60));

            Host.Click("UIViewRoot/InfoShowLayer/ViewInfoShow/BackGroundCopy/Panel/OKButton");
            Assert.True(Host.RunUntil(() => Shown(View + "Entrance/LoginButton"), 60));
            Assert.Equal("LOGIC.LogicState+StateLoginAndRegister", mState);
            Assert.False(BRIREREL.Foundations.BRIRERELPlayerPrefs.HasKey("userToken"));
        }

        [Fact]
        public void J05_login_keeps_the_token_and_goes_to_the_menu_after_a_wrong_password_is_refused()
        {
            string email = NewEmail();
            StandIns.Register(email, "Right123");
            StartApp(LoggedOut);

            LogIn(email, "Wrong123");
            Host.Run(1);
            // After a one-second run the view tree holds the error's text key, and the state is
            // still login.
            Assert.Contains("account_err_code_305", Host.Tree("UIViewRoot"));
            Assert.Equal("LOGIC.LogicState+StateLoginAndRegister", mState);

            // Only password and captcha are typed again; the mail field keeps what the failed
            // attempt left in it.
            Host.Type(Login + "PasswordInputField", "Right123");
            Host.Type(Login + "CodeImageCell/CodeImageInputField", Code);
            Host.Click(Login + "LoginButton");
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/ViewMenu"), 60));
            Assert.Equal(email, Pref("userEamil"));
            Assert.False(string.IsNullOrEmpty(Pref("userToken")));
        }

        [Fact]
        public void J05_a_first_login_goes_to_the_guidance_whose_questionnaire_stays_open()
        {
            string email = NewEmail();
            StandIns.Register(email, "Right123");
            // No Statistic_GuidanceStep here, so the login goes to the guidance; two more seconds
            // prove the questionnaire does not close by itself.
            StartApp("{\"PrivacyPolicy\":1}");
            LogIn(email, "Right123");
            Assert.True(Host.RunUntil(() => mState == "LOGIC.LogicState+StateGuidance", 60));
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/ViewQuestionnaire"), 60));
            Host.Run(2);
            Assert.True(Shown("UIViewRoot/ViewQuestionnaire"));
        }

        /// <summary>Register step 2: avatar, nickname, sex, terms, OK.</summary>
        private void CompleteProfile(string nickname)
        {
            // Picks Avatar3 and Female, which J06 later reads back as userAvatarID "3" and
            // userGender "2".
            Host.Click(Step2 + "Mask/MoveRoot/CellList/Avatar");
            Host.Toggle(Step2 + "AvatarsGroup/Scroll View/Viewport/Content/Avatar3", true);
            Host.Click(Step2 + "AvatarsGroup/OkButton");
            Host.Type(Step2 + "Mask/MoveRoot/CellList/NameInputField", nickname);
            Host.Click(Step2 + "Mask/MoveRoot/CellList/SexCell");
            Host.Toggle(Step2 + "SexToggleGroup/Scroll View/Viewport/Content/Female", true);
            Host.Toggle(Step2 + "Mask/MoveRoot/SubscribeToggle", true);
            Host.Click(Step2 + "Mask/MoveRoot/CellList/OkButton");
        }

        [Fact]
        public void J06_register_by_e_mail_logs_in_with_the_profile_given()
        {
            string email = NewEmail();
            StartApp(LoggedOut);
            const string page = View + "RegisterRoot/Step1/Other/Page1/Mask/MoveRoot/";
            Host.Click(View + "Entrance/RegisterButton");
            Host.Type(page + "MailInputField", email);
            Host.Type(page + "PasswordInputField", "Secret123");
            Host.Click(page + "NextButton");
            Host.RunUntil(() => Shown(Step2 + "Mask/MoveRoot/CellList/Avatar"), 60);
            CompleteProfile("Ann");

            // Both prefs are awaited together, because the profile is written only once
            // registration completes.
            Assert.True(Host.RunUntil(() => Pref("userName") == "Ann" && Pref("userAvatarID") == "3", 60));
            Assert.Equal(email, Pref("userEamil"));
            Assert.Equal("2", Pref("userGender"));
            Assert.Equal("LOGIC.LogicState+StateMenu", mState);
        }

        [Fact]
        public void J06_J07_register_by_phone_then_reset_its_password_with_the_SMS_code()
        {
            // "139" plus eight digits: Next excludes its upper bound, so the suffix runs 10000000
            // to 99999998, e.g. 13912345678, always eleven digits.
            string phone = "139" + new System.Random().Next(10000000, 99999999);
            StartApp(LoggedOut);
            // CN makes the register view use its China branch, with phone and SMS code; the
            // finally puts DE back for tests that use the Step1/Other pages.
            BRIREREL.Base.Service.BRIRERELCountryCodeManager.defaultManager().ForceUpdateWithString("CN");
            try
            {
                const string china = View + "RegisterRoot/Step1/China/";
                Host.Click(View + "Entrance/RegisterButton");
                Host.Type(china + "Page1/Mask/MoveRoot/PhoneInputField", phone);
                Host.Click(china + "Page1/Mask/MoveRoot/SendVerificationCodeButton");
                Host.Run(0.5);
                Host.Type(china + "Page1/Mask/MoveRoot/VerificationCode", Code);
                Host.Click(china + "Page1/Mask/MoveRoot/NextButton");
                Host.RunUntil(() => Shown(china + "Page3/Mask/MoveRoot/PasswordInputField"), 60);
                Host.Type(china + "Page3/Mask/MoveRoot/PasswordInputField", "Phone123");
                Host.Click(china + "Page3/Mask/MoveRoot/NextButton");
                Host.RunUntil(() => Shown(Step2 + "Mask/MoveRoot/CellList/Avatar"), 60);
                CompleteProfile("Li");
                Assert.True(Host.RunUntil(() => Pref("userName") == "Li", 60));
                Assert.Equal(phone, Pref("userPhone"));
            }
            finally
            {
                BRIREREL.Base.Service.BRIRERELCountryCodeManager.defaultManager().ForceUpdateWithString("DE");
            }

            // A second start while the phone account, registered in the service, is kept; StopApp
            // first removes the first run's roots and account.
            StopApp();
            StartApp(LoggedOut);
            const string reset = View + "LoginRoot/ForgetPassword/Step2/Phone/";
            Host.Click(View + "Entrance/LoginButton");
            Host.Click(View + "LoginRoot/Step1/TopBar/ForgetPasswordBtn");
            Host.Click(View + "LoginRoot/ForgetPassword/Step1/PhoneButton");
            Host.Type(reset + "Page1/Mask/MoveRoot/PhoneInputField", phone);
            Host.Click(reset + "Page1/Mask/MoveRoot/SendVerificationCodeButton");
            Host.Run(0.5);
            Host.Type(reset + "Page1/Mask/MoveRoot/VerificationCode", Code);
            Host.Click(reset + "Page1/Mask/MoveRoot/NextButton");
            Host.RunUntil(() => Shown(reset + "Page3/Mask/MoveRoot/OkButton"), 60);
            Host.Type(reset + "Page3/Mask/MoveRoot/PasswordInputField", "NewPass456");
            Host.Type(reset + "Page3/Mask/MoveRoot/ConfirmPasswordInputField", "NewPass456");
            Host.Click(reset + "Page3/Mask/MoveRoot/OkButton");
            Assert.True(Host.RunUntil(() => !Shown(View + "LoginRoot/ForgetPassword"), 60));

            // Only the captcha is typed before logging in; the pref check that follows shows the
            // login went through with the phone account and what the fields held after the reset.
            Host.Type(Login + "CodeImageCell/CodeImageInputField", Code);
            Host.Click(Login + "LoginButton");
            Assert.True(Host.RunUntil(() => Pref("userPhone") == phone, 60));
        }

        [Fact]
        public void J07_an_e_mail_reset_after_a_failed_login_asks_for_the_captcha_then_sends_the_mail()
        {
            string email = NewEmail();
            StandIns.Register(email, "Right123");
            StartApp(LoggedOut);
            // A failed login first; after it the e-mail reset page hides its captcha cell until
            // the first OK, and the second OK with the code sends the mail and shows the success
            // toast.
            LogIn(email, "Wrong123");
            Host.Run(1);

            const string page = View + "LoginRoot/ForgetPassword/Step2/Email/Page1/Mask/MoveRoot/";
            Host.Click(View + "LoginRoot/Step1/TopBar/ForgetPasswordBtn");
            Host.Click(View + "LoginRoot/ForgetPassword/Step1/EmailButton");
            Assert.False(Shown(page + "CodeImageCell"));
            Host.Type(page + "MailInputField", email);
            Host.Click(page + "OkButton");
            Assert.True(Host.RunUntil(() => Shown(page + "CodeImageCell"), 60));

            Host.Type(page + "CodeImageCell/CodeImageInputField", Code);
            Host.Click(page + "OkButton");
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/InfoShowLayer/ViewInfoShow"), 60));
            Assert.Contains("account_resetpswtoemail_sucess_toast", Host.Tree("UIViewRoot/InfoShowLayer"));
        }

        [Fact]
        public void J11_the_privacy_policy_shows_until_agreed_and_the_register_terms_open_the_policy()
        {
            // Empty prefs have no PrivacyPolicy, so the policy view is shown; one Step after Agree
            // is enough for it to hide and for PrivacyPolicy to read 1.
            StartApp("{}");
            Host.Click(View + "ViewPrivacyPolicy(Clone)/AgreeButton");
            Host.Step();
            Assert.False(Shown(View + "ViewPrivacyPolicy(Clone)"));
            Assert.Equal(1, BRIREREL.Foundations.BRIRERELPlayerPrefs.GetInt("PrivacyPolicy"));

            const string page = View + "RegisterRoot/Step1/Other/Page1/Mask/MoveRoot/";
            Host.Click(View + "Entrance/RegisterButton");
            Host.Type(page + "MailInputField", NewEmail());
            Host.Type(page + "PasswordInputField", "Secret123");
            Host.Click(page + "NextButton");
            Host.RunUntil(() => Shown(Step2 + "Mask/MoveRoot/TermsButton"), 60);
            Host.Click(Step2 + "Mask/MoveRoot/TermsButton");
            Host.Click(View + "RegisterRoot/Step3/PrivacyLabel");
            // Application.lastOpenedURL records the link the terms label opened; only its start is
            // compared.
            Assert.StartsWith("https://content.example/agreement/robomaster/privacy-policy", Application.lastOpenedURL);
        }
    
        private const string Account = "UIViewRoot/ViewAccount/";
        private const string Prompt = "UIViewRoot/InfoShowLayer/ViewInfoShow/";

        /// <summary>A new account logged in through the login view, up to the menu; its e-mail.</summary>
        private string LogInToMenu()
        {
            string email = NewEmail();
            StandIns.Register(email, "Right123");
            StartApp(LoggedOut);
            LogIn(email, "Right123");
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/ViewMenu"), 60));
            return email;
        }

        [Fact]
        public void J08_the_profile_editor_saves_the_nickname_and_avatar()
        {
            LogInToMenu();
            Host.Click("UIViewRoot/ViewMenu/customButton");
            Host.RunUntil(() => Shown(Account + "ProfilePage/LeftPanel/EditProfileButton"), 60);
            Host.Click(Account + "ProfilePage/LeftPanel/EditProfileButton");
            Host.Type(Account + "EditProfilePage/Mask/MoveRoot/CellList/NameInputField", "Annie");
            Host.Click(Account + "EditProfilePage/Mask/MoveRoot/CellList/Avatar");
            Host.Toggle(Account + "EditProfilePage/AvatarsGroup/Scroll View/Viewport/Content/Avatar5", true);
            Host.Click(Account + "EditProfilePage/AvatarsGroup/OkButton");
            Host.Click(Account + "EditProfilePage/TopBar/SaveButton");

            // Both prefs are awaited together; then the profile page and the menu button must show
            // the new name too.
            Assert.True(Host.RunUntil(() => Pref("userName") == "Annie" && Pref("userAvatarID") == "5", 60));
            Assert.Equal("Annie", Host.Find(Account + "ProfilePage/LeftPanel/NickNameText").GetComponent<Text>().text);
            Assert.Equal("Annie", Host.Find("UIViewRoot/ViewMenu/customButton/Text").GetComponent<Text>().text);
        }

        [Fact]
        public void J09_logout_asks_then_goes_back_to_login_without_the_token()
        {
            LogInToMenu();
            Host.Click("UIViewRoot/ViewMenu/customButton");
            Host.RunUntil(() => Shown(Account + "ProfilePage/TopBar/LogoutButton"), 60);
            Host.Click(Account + "ProfilePage/TopBar/LogoutButton");
            // The prompt's OK confirms the logout; the state must return to login with the token
            // removed.
            Host.Click(Prompt + "BackGroundCopy/SelectPanel/OKButton");

            Assert.True(Host.RunUntil(() => Shown(View + "Entrance/LoginButton"), 60));
            Assert.Equal("LOGIC.LogicState+StateLoginAndRegister", mState);
            Assert.False(BRIREREL.Foundations.BRIRERELPlayerPrefs.HasKey("userToken"));
        }

        /// <summary>A score given straight to the growth stand-in for the token's account.</summary>
        private static void PutScore(string token, string type, long score)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                // StartWebStandIn's returned string serves as the base address the path is
                // appended to.
                var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Put, StandIns.StartWebStandIn() + "/api.example/api/v2/user/score");
                request.Headers.Add("token", token);
                request.Content = new System.Net.Http.StringContent("{\"items\":[{\"scoreType\":\"" + type + "\",\"cover\":true,\"score\":" + score + "}]}");
                client.SendAsync(request).Result.EnsureSuccessStatusCode();
            }
        }

        /// <summary>The growth stand-in's scores for the token's account.</summary>
        private static string Scores(string token)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                client.DefaultRequestHeaders.Add("token", token);
                return client.GetStringAsync(StandIns.StartWebStandIn() + "/api.example/api/v2/user/score").Result;
            }
        }

        [Fact]
        public void J10_a_challenge_score_is_uploaded_once_tracking_is_agreed_and_ranked_on_the_rank_page()
        {
            // Another account gets 1000000 before the tested one logs in, so the rank shows two
            // rows: the other first, the tested account with 999999 second.
            PutScore(StandIns.Register(NewEmail(), "Other123"), "ChallengeTargetPracticeScore", 1000000);
            LogInToMenu();
            try
            {
                // The score is set on the growth manager first; the upload is awaited only after
                // the MasterButton prompt is confirmed.
                Module.Account.BRIRERELUserGrowthManger.defaultManager().UpdateUserChallengeShootScore(999999);
                Host.Click("UIViewRoot/ViewMenu/customButton");
                Host.RunUntil(() => Shown(Account + "ProfilePage/RightPanel/MasterButton"), 60);
                Host.Click(Account + "ProfilePage/RightPanel/MasterButton");
                Host.Click(Prompt + "BackGroundCopy/SelectPanel/OKButton");
                Assert.True(Shown(Account + "RankPage"));
                // The upload loop sends the pending score within five seconds.
                Assert.True(Host.RunUntil(() => Scores(Pref("userToken")).Contains("999999"), 60));

                const string content = Prompt + "MultiSelect/Scroll View/Viewport/Content/";
                Host.Click(Account + "RankPage/RightPanel/RankPanel/TopPanel/ViewOtherRanksButton");
                Host.Toggle(content + "Cell4", true);
                Host.Click(Prompt + "MultiSelect/SelectPanel/OKButton");
                const string rows = Account + "RankPage/RightPanel/RankPanel/DataList/Viewport/Content/";
                // Waiting for the second row means both ranks arrived; only the tested account's
                // row shows SelfBg.
                Assert.True(Host.RunUntil(() => Shown(rows + "RankCell2"), 60));
                Assert.Equal("1000000", Host.Find(rows + "RankCell1/DataText").GetComponent<Text>().text);
                Assert.Equal("999999", Host.Find(rows + "RankCell2/DataText").GetComponent<Text>().text);
                Assert.True(Shown(rows + "RankCell2/SelfBg"));
                Assert.False(Shown(rows + "RankCell1/SelfBg"));
            }
            finally
            {
                // Turns the MasteryTracker setting back off even if an assert failed, so later
                // tests do not start with it agreed.
                SettingManager.SetValue(false, "System", "MasteryTracker");
            }
        }

        [Fact]
        public void J56_the_unexpired_bulletin_is_listed_and_read_once_opened()
        {
            // The token Register returns is put straight into the prefs, so the app starts logged
            // in at the menu.
            StartApp("{\"PrivacyPolicy\":1,\"Statistic_GuidanceStep\":5,\"userToken\":\"" + StandIns.Register(NewEmail(), "Right123") + "\"}");
            const string badge = "UIViewRoot/ViewMenu/BulletinButton/badageNumberSingle";
            Assert.True(Host.RunUntil(() => Shown(badge), 60));
            // The badge counts unread bulletins; "1" means one.
            Assert.Equal("1", Host.Find(badge + "/Text").GetComponent<Text>().text);

            const string list = "UIViewRoot/ViewBulletin/LeftBar/Viewport/Content/";
            Host.Click("UIViewRoot/ViewMenu/BulletinButton");
            // One Step lets the bulletin view build its cells before they are counted.
            Host.Step();
            var cells = Host.Find(list.TrimEnd('/')).GetComponentsInChildren<Button>();
            // Exactly one button in the list: only one bulletin is listed.
            Assert.Single(cells);
            Assert.Equal("New firmware 00.06.0200", Host.Find(list + "BulletinCell(Clone)/Panel/Title").GetComponent<Text>().text);
            Assert.True(Shown(list + "BulletinCell(Clone)/ReadMark"));
            Host.Click(list + "BulletinCell(Clone)");
            // Opening the cell hides its ReadMark at once, with no extra step.
            Assert.False(Shown(list + "BulletinCell(Clone)/ReadMark"));
            Assert.Contains("The S1 and S1 EDU firmware", Host.Find("UIViewRoot/ViewBulletin/RightBar/Viewport/Content/ContentText").GetComponent<Text>().text);
            Host.Click("UIViewRoot/ViewBulletin/RightBar/LinkButton");
            Assert.Equal("https://site.example/robomaster-s1/downloads", Application.lastOpenedURL);

            Host.Click("UIViewRoot/ViewBulletin/TopBar/BackButton");
            // After Back and one Step the badge is gone, and the bulletin's pref records HasRead
            // true.
            Host.Step();
            Assert.False(Shown(badge));
            Assert.Contains("\"HasRead\":true", Pref("4e0ec5fe-ae7a-7acf14e36d80"));
        }

        [Fact]
        public void J60_the_questionnaire_shows_after_login_until_answered()
        {
            string email = LogInToMenu();
            const string step2 = "UIViewRoot/ViewQuestionnaire/ContentPanel/Step2/Scroll View/Viewport/Content/";
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/ViewQuestionnaire"), 60));
            // One Step before Start so the questionnaire's first page is ready for the click.
            Host.Step();
            Host.Click("UIViewRoot/ViewQuestionnaire/ContentPanel/Step1/StartButton");
            Host.Toggle(step2 + "QuestionPanel1/ChociesPanel/Choice2", true);
            Host.Toggle(step2 + "QuestionPanel2/ChociesPanel/Choice1", true);
            Host.Toggle(step2 + "QuestionPanel3/ChociesPanel/Choice3", true);
            Host.Click(step2 + "OKButton");
            // Waits until the view is destroyed, not merely hidden: Find returns null only then.
            Assert.True(Host.RunUntil(() => Host.Find("UIViewRoot/ViewQuestionnaire") == null, 60));

            // Same account after a restart: four seconds at the menu and no questionnaire, so
            // answering it once keeps it away on that account's next login.
            StopApp();
            StartApp(LoggedOut);
            LogIn(email, "Right123");
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/ViewMenu"), 60));
            Host.Run(4);
            Assert.Null(Host.Find("UIViewRoot/ViewQuestionnaire"));
        }
    }
}
