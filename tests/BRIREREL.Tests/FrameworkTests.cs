using System.Collections.Generic;
using System.IO;
using Base.AppService;
using COMMON;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>The framework rules every job rests on: events, states, clocks, encrypted files.</summary>
    public class FrameworkTests : StandInTest
    {
        public override void Dispose()
        {
            EventMachine.SetNull();
            base.Dispose();
        }

        [Fact]
        public void An_event_reaches_its_handlers_until_they_unregister()
        {
            var got = new List<object>();
            EventMachine.OnEvent handler = args => got.Add(args[0]);
            EventMachine.Register(CommonEventID.Event_UIView_Toast, handler);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Toast, "first");
            EventMachine.SendEvent(CommonEventID.Event_UIView_Watting, "other key");
            EventMachine.Unregister(CommonEventID.Event_UIView_Toast, handler);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Toast, "after");
            Assert.Equal(new object[] { "first" }, got);
        }

        [Fact]
        public void Aes_text_round_trips_and_a_wrong_key_reads_nothing()
        {
            const string key = "0123456789abcdef", iv = "fedcba9876543210";
            string hex = AESCrypt.encryptAES("robot settings", key, iv, true);
            Assert.Equal("robot settings", AESCrypt.decryptAES(hex, key, iv, true));
            Assert.Equal("", AESCrypt.decryptAES(hex, "ffffffffffffffff", iv, true));
        }

        [Fact]
        public void The_judge_configuration_is_saved_encrypted_and_read_back()
        {
            // The file key comes from the robot bridge's key store, as at the app's start.
            BRIRERELServiceManager.Instance.Init();
            string path = Common.DataPath + "/SinglePlayerConfiguration.xml";
            var gun = new[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value" };
            try
            {
                ConfigurationManager.LoadConfigurationFormXml();
                ConfigurationManager.SetValue(0, gun);
                ConfigurationManager.SaveSinglePlayerSettingToXml();
                Assert.DoesNotContain("JudgeConfiguration", File.ReadAllText(path));

                ConfigurationManager.SetValue(1, gun);
                ConfigurationManager.LoadConfigurationFormXml();
                Assert.Equal(0, ConfigurationManager.GetValue<int>(gun));
            }
            finally
            {
                File.Delete(path);
                BRIRERELServiceManager.Instance.UnInitSingleton();
            }
        }
    }
}
