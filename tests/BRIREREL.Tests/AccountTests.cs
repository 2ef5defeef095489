using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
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
        private const string View = "UIViewRoot/ViewLoginAndRegister/";
        private const string Login = View + "LoginRoot/Step1/Mask/MoveRoot/CellList/";
        private const string Step2 = View + "RegisterRoot/Step2/";
        private const string Code = Server.Accounts.TestCode;
        private const string LoggedOut = "{\"PrivacyPolicy\":1,\"Statistic_GuidanceStep\":5}";
        private string mState;

        public override void Dispose()
        {
            StopApp();
            base.Dispose();
        }

        /// <summary>Removes the start's objects (kept across scenes) and signs the process-wide account out.</summary>
        private void StopApp()
        {
            foreach (var name in new[] { "LogicRoot", "UIViewRoot", "BRIRERELControllerManager" })
            {
                GameObject kept;
                while ((kept = Host.Find(name)) != null) UnityEngine.Object.DestroyImmediate(kept);
            }
            BRIREREL.Foundations.Singleton<global::Base.AppService.AccountManager>.Instance.DeleteModelsInFileAndMemory();
            EventMachine.SetNull();
            // Left set by a run that ended in the guidance (its state's Exit clears them).
            GlobeValue.IsInGuidanceState = false;
            GlobeValue.IsDeviceActivating = false;
        }

        /// <summary>Starts the app on the given prefs and runs until its first view is up.</summary>
        private void StartApp(string prefs)
        {
            File.WriteAllText(Path.Combine(PersistentPath, "PlayerPrefs.json"), prefs);
            Host.Reset();
            StandIns.StartWebStandIn();
            EventMachine.Register(CommonEventID.Event_Logic_StateEnter, args => mState = (string)args[0]);
            new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler)).AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LogicState>();
            Host.Run(3);
        }

        /// <summary>An account registered straight at the stand-in (a plain password); its login token.</summary>
        private static string Register(string email, string password)
        {
            using (var client = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "email", email }, { "password", password } });
                var reply = client.PostAsync(StandIns.StartWebStandIn() + "/account-api.example/apis/apprest/v1/email_register_with_login", form).Result;
                return Newtonsoft.Json.Linq.JObject.Parse(reply.Content.ReadAsStringAsync().Result)["data"]["token"].ToString();
            }
        }

        private static bool Shown(string path) { return Host.Find(path)?.activeInHierarchy == true; }

        private static string NewEmail() { return Guid.NewGuid().ToString("N") + "@mail.test"; }

        private static string Pref(string key) { return BRIREREL.Foundations.BRIRERELPlayerPrefs.GetString(key); }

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
            StartApp("{\"PrivacyPolicy\":1,\"Statistic_GuidanceStep\":5,\"userToken\":\"forgotten-token\"}");
            Assert.Equal("LOGIC.LogicState+StateMenu", mState);
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/InfoShowLayer/ViewInfoShow"), 5));

            Host.Click("UIViewRoot/InfoShowLayer/ViewInfoShow/BackGroundCopy/Panel/OKButton");
            Assert.True(Host.RunUntil(() => Shown(View + "Entrance/LoginButton"), 5));
            Assert.Equal("LOGIC.LogicState+StateLoginAndRegister", mState);
            Assert.False(BRIREREL.Foundations.BRIRERELPlayerPrefs.HasKey("userToken"));
        }

        [Fact]
        public void J05_login_keeps_the_token_and_goes_to_the_menu_after_a_wrong_password_is_refused()
        {
            string email = NewEmail();
            Register(email, "Right123");
            StartApp(LoggedOut);

            LogIn(email, "Wrong123");
            Host.Run(1);
            Assert.Contains("account_err_code_305", Host.Tree("UIViewRoot"));
            Assert.Equal("LOGIC.LogicState+StateLoginAndRegister", mState);

            Host.Type(Login + "PasswordInputField", "Right123");
            Host.Type(Login + "CodeImageCell/CodeImageInputField", Code);
            Host.Click(Login + "LoginButton");
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/ViewMenu"), 5));
            Assert.Equal(email, Pref("userEamil"));
            Assert.False(string.IsNullOrEmpty(Pref("userToken")));
        }

        [Fact]
        public void J05_a_first_login_goes_to_the_guidance()
        {
            string email = NewEmail();
            Register(email, "Right123");
            StartApp("{\"PrivacyPolicy\":1}");
            LogIn(email, "Right123");
            Assert.True(Host.RunUntil(() => mState == "LOGIC.LogicState+StateGuidance", 5));
        }

        /// <summary>Register step 2: avatar, nickname, sex, terms, OK.</summary>
        private void CompleteProfile(string nickname)
        {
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
            Host.RunUntil(() => Shown(Step2 + "Mask/MoveRoot/CellList/Avatar"), 3);
            CompleteProfile("Ann");

            Assert.True(Host.RunUntil(() => Pref("userName") == "Ann" && Pref("userAvatarID") == "3", 5));
            Assert.Equal(email, Pref("userEamil"));
            Assert.Equal("2", Pref("userGender"));
            Assert.Equal("LOGIC.LogicState+StateMenu", mState);
        }

        [Fact]
        public void J06_J07_register_by_phone_then_reset_its_password_with_the_SMS_code()
        {
            string phone = "139" + new System.Random().Next(10000000, 99999999);
            StartApp(LoggedOut);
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
                Host.RunUntil(() => Shown(china + "Page3/Mask/MoveRoot/PasswordInputField"), 3);
                Host.Type(china + "Page3/Mask/MoveRoot/PasswordInputField", "Phone123");
                Host.Click(china + "Page3/Mask/MoveRoot/NextButton");
                Host.RunUntil(() => Shown(Step2 + "Mask/MoveRoot/CellList/Avatar"), 3);
                CompleteProfile("Li");
                Assert.True(Host.RunUntil(() => Pref("userName") == "Li", 5));
                Assert.Equal(phone, Pref("userPhone"));
            }
            finally
            {
                BRIREREL.Base.Service.BRIRERELCountryCodeManager.defaultManager().ForceUpdateWithString("DE");
            }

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
            Host.RunUntil(() => Shown(reset + "Page3/Mask/MoveRoot/OkButton"), 3);
            Host.Type(reset + "Page3/Mask/MoveRoot/PasswordInputField", "NewPass456");
            Host.Type(reset + "Page3/Mask/MoveRoot/ConfirmPasswordInputField", "NewPass456");
            Host.Click(reset + "Page3/Mask/MoveRoot/OkButton");
            Assert.True(Host.RunUntil(() => !Shown(View + "LoginRoot/ForgetPassword"), 3));

            Host.Type(Login + "CodeImageCell/CodeImageInputField", Code);
            Host.Click(Login + "LoginButton");
            Assert.True(Host.RunUntil(() => Pref("userPhone") == phone, 5));
        }

        [Fact]
        public void J07_an_e_mail_reset_after_a_failed_login_asks_for_the_captcha_then_sends_the_mail()
        {
            string email = NewEmail();
            Register(email, "Right123");
            StartApp(LoggedOut);
            LogIn(email, "Wrong123");
            Host.Run(1);

            const string page = View + "LoginRoot/ForgetPassword/Step2/Email/Page1/Mask/MoveRoot/";
            Host.Click(View + "LoginRoot/Step1/TopBar/ForgetPasswordBtn");
            Host.Click(View + "LoginRoot/ForgetPassword/Step1/EmailButton");
            Assert.False(Shown(page + "CodeImageCell"));
            Host.Type(page + "MailInputField", email);
            Host.Click(page + "OkButton");
            Assert.True(Host.RunUntil(() => Shown(page + "CodeImageCell"), 3));

            Host.Type(page + "CodeImageCell/CodeImageInputField", Code);
            Host.Click(page + "OkButton");
            Assert.True(Host.RunUntil(() => Shown("UIViewRoot/InfoShowLayer/ViewInfoShow"), 3));
            Assert.Contains("account_resetpswtoemail_sucess_toast", Host.Tree("UIViewRoot/InfoShowLayer"));
        }

        [Fact]
        public void J11_the_privacy_policy_shows_until_agreed_and_the_register_terms_open_the_policy()
        {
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
            Host.RunUntil(() => Shown(Step2 + "Mask/MoveRoot/TermsButton"), 3);
            Host.Click(Step2 + "Mask/MoveRoot/TermsButton");
            Host.Click(View + "RegisterRoot/Step3/PrivacyLabel");
            Assert.StartsWith("https://content.example/agreement/robomaster/privacy-policy", Application.lastOpenedURL);
        }
    }
}
