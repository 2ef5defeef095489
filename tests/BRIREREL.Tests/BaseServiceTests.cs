/*
 * Checks the base services on their own, with no app started. The network manager follows SSID
 * changes and finds the internet, or loses it when web calls go unanswered. The country code
 * manager takes its code from the web server. The analytics writes its events as JSON lines under
 * the persistent data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRIREREL.Base.Service;
using BRIREREL.Foundations;
using UnityEngine.StandIn;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J75: the base services over the web stand-in and the natives.</summary>
    public class BaseServiceTests : StandInTest
    {
        [Fact]
        public void J75_after_a_wifi_change_the_internet_is_found_through_the_web_stand_in_and_the_country_code_follows()
        {
            StandIns.StartWebStandIn();
            var threading = BRIRERELThreading.Instance; // made on the main thread, as the app's start does
            var network = BRIRERELNetworkManager.DefaultManager();
            // A unique SSID, so the wait below cannot pass on a value left by an earlier test.
            string ssid = "j75-" + Guid.NewGuid().ToString("N");
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", ssid);
            // The manager is process-wide: an earlier start may have made it, reachable already.
            Assert.True(Host.RunUntil(() => network.InternetReachable && network.SSID == ssid, 60));

            var countryCode = BRIRERELCountryCodeManager.defaultManager();
            // The country code comes from the web server's reply once the internet is reachable.
            Assert.True(Host.RunUntil(() => countryCode.CountryCode == "DE", 60));

            // Unanswered web calls plus a new SSID make the manager recheck and mark the internet
            // unreachable. StartWebStandIn afterwards makes the web calls answered again for later
            // tests.
            Environment.SetEnvironmentVariable("BRIREREL_WEB_STANDIN", StandIns.UnansweredUrl());
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", ssid + "-offline");
            Assert.True(Host.RunUntil(() => !network.InternetReachable, 60));
            StandIns.StartWebStandIn();
        }

        [Fact]
        public void J75_an_analytics_event_is_recorded()
        {
            var analytics = new BRIRERELAnalytics("app", "secret");
            analytics.Start();
            analytics.Event("rm_app_enter_menu", new Dictionary<string, string> { { "label", "menu" } });
            analytics.Stop();

            // Single() fails unless the file holds exactly one event line, so an extra or missing
            // event breaks the test.
            string line = File.ReadAllLines(Path.Combine(PersistentPath, "data", "events.jsonl")).Single();
            Assert.Contains("\"name\":\"rm_app_enter_menu\"", line);
            Assert.Contains("\"info\":{\"label\":\"menu\"}", line);
        }

        [Fact]
        public void A_timed_event_is_recorded_once_with_its_duration()
        {
            var analytics = new BRIRERELAnalytics("app", "secret");
            analytics.Start();
            analytics.EventBegin("rm_app_function_stay_duration");
            Host.Run(0.3);
            analytics.EventEnd("rm_app_function_stay_duration");
            // The second EventEnd for the same name writes nothing; only one line is expected.
            analytics.EventEnd("rm_app_function_stay_duration");
            analytics.Stop();

            string line = File.ReadAllLines(Path.Combine(PersistentPath, "data", "events.jsonl")).Single();
            // The duration is written as a quoted decimal string. After 0.3 seconds of run time,
            // anything from 0.25 to 2 seconds is accepted.
            var duration = System.Text.RegularExpressions.Regex.Match(line, "\"__duration__\":\"([0-9.]+)\"");
            Assert.True(duration.Success);
            Assert.InRange(float.Parse(duration.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 0.25f, 2f);
        }
    }
}
