/*
 * Tests the framework the app logic runs on: a LogicRoot subclass with its own state table,
 * one-shot clocks from ClockMachine, handler registration with EventMachine, the AES text helpers,
 * and the single-player configuration file saved encrypted. Dispose clears the static event table
 * and destroys the root a test made. Both would otherwise carry over into the next test.
 */
using System.Collections.Generic;
using System.IO;
using Base.AppService;
using Base.TOOL;
using COMMON;
using LOGIC;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>The framework rules every job rests on: events, states, clocks, encrypted files.</summary>
    public class FrameworkTests : StandInTest
    {
        private enum Step { First, Second }

        /// <summary>The app's logic root with a state table of its own, as LogicState gives the app's.</summary>
        private class Root : LogicRoot
        {
            /// <summary>
            /// Filled by the Recording states, so a test can read the exact order of Enter, Execute
            /// and Exit.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            /// <summary>
            /// Gives this root its two states and starts it in First; the recorded "enter First"
            /// shows that First is entered without any ChangeState call.
            /// </summary>
            protected override void RegisterStates()
            {
                mStateMachine.Add(Step.First, new Recording("First"));
                mStateMachine.Add(Step.Second, new Recording("Second"));
                mStateMachine.SetCurrentState(Step.First);
            }

            private class Recording : State<LogicRoot>
            {
                private readonly string mName;
                public Recording(string name) { mName = name; }
                /// <summary>
                /// The owner arrives typed as LogicRoot, so the cast is needed to reach this Root's
                /// Calls; Recording is only ever added to a Root.
                /// </summary>
                public override void Enter(LogicRoot owner) { ((Root)owner).Calls.Add("enter " + mName); }
                public override void Execute(LogicRoot owner) { ((Root)owner).Calls.Add("execute " + mName); }
                public override void Exit(LogicRoot owner) { ((Root)owner).Calls.Add("exit " + mName); }
            }
        }

        private Root mRoot;

        private Root StartRoot()
        {
            // Kept in mRoot so Dispose can destroy it even when an assert fails partway.
            return mRoot = new GameObject("LogicRoot").AddComponent<Root>();
        }

        public override void Dispose()
        {
            // EventMachine is used statically, so a handler left registered would reach the next
            // test.
            EventMachine.SetNull();
            if (mRoot != null)
            {
                // The root keeps itself across scenes; each test makes its own.
                Object.DestroyImmediate(mRoot.gameObject);
            }
            base.Dispose();
        }

        [Fact]
        public void The_logic_root_changes_state_exiting_the_old_and_entering_the_new()
        {
            var root = StartRoot();
            Host.Step();
            root.ChangeState(Step.Second);
            Host.Step();
            // Across the two steps, First's Exit precedes Second's Enter, and First never executes
            // again.
            Assert.Equal(new[] { "enter First", "execute First", "exit First", "enter Second", "execute Second" }, root.Calls);
        }

        [Fact]
        public void A_clock_fires_once_after_its_delay()
        {
            StartRoot();
            int fired = 0;
            Singleton<ClockMachine>.It.CreateClock(0.5f, () => fired++);
            // 0.3 s of the 0.5 s delay has passed, so the clock has not fired.
            Host.Run(0.3);
            Assert.Equal(0, fired);
            Assert.True(Host.RunUntil(() => fired > 0, 60));
            // Another 0.6 s, longer than the 0.5 s delay, still leaves one call, so the clock does
            // not repeat.
            Host.Run(0.6);
            Assert.Equal(1, fired);
        }

        [Fact]
        public void An_event_reaches_its_handlers_until_they_unregister()
        {
            var got = new List<object>();
            EventMachine.OnEvent handler = args => got.Add(args[0]);
            EventMachine.Register(CommonEventID.Event_UIView_Toast, handler);
            EventMachine.SendEvent(CommonEventID.Event_UIView_Toast, "first");
            // A different event ID must not reach this handler.
            EventMachine.SendEvent(CommonEventID.Event_UIView_Watting, "other key");
            EventMachine.Unregister(CommonEventID.Event_UIView_Toast, handler);
            // After Unregister the same ID reaches nothing, so got holds only "first".
            EventMachine.SendEvent(CommonEventID.Event_UIView_Toast, "after");
            Assert.Equal(new object[] { "first" }, got);
        }

        [Fact]
        public void Aes_text_round_trips_and_a_wrong_key_reads_nothing()
        {
            const string key = "0123456789abcdef", iv = "fedcba9876543210";
            string hex = AESCrypt.encryptAES("robot settings", key, iv, true);
            Assert.Equal("robot settings", AESCrypt.decryptAES(hex, key, iv, true));
            // A wrong key yields the empty string rather than throwing.
            Assert.Equal("", AESCrypt.decryptAES(hex, "ffffffffffffffff", iv, true));
        }

        [Fact]
        public void The_judge_configuration_is_saved_encrypted_and_read_back()
        {
            // The file key comes from the robot bridge's key store, as at the app's start.
            BRIRERELServiceManager.Instance.Init();
            // Init is called before this, so the configuration load and save find the file key.
            string path = Common.DataPath + "/SinglePlayerConfiguration.xml";
            // Element names from the XML root down to the judge's Gun value.
            var gun = new[] { "SinglePlayerConfigurationData", "JudgeConfiguration", "Gun", "value" };
            try
            {
                ConfigurationManager.LoadConfigurationFormXml();
                ConfigurationManager.SetValue(0, gun);
                ConfigurationManager.SaveSinglePlayerSettingToXml();
                // The saved text holds no plain element names, showing the file is written
                // encrypted.
                Assert.DoesNotContain("JudgeConfiguration", File.ReadAllText(path));

                // Changing the value in memory and then reloading must bring back the 0 saved in
                // the file.
                ConfigurationManager.SetValue(1, gun);
                ConfigurationManager.LoadConfigurationFormXml();
                Assert.Equal(0, ConfigurationManager.GetValue<int>(gun));
            }
            finally
            {
                File.Delete(path);
                // Undoes Init, so the next test starts without the bridge.
                BRIRERELServiceManager.Instance.UnInitSingleton();
            }
        }
    }
}
