/*
 * Drives the Windows desktop natives through variables the native side reads, set with
 * SetNativeVariable so they reach that side too. The first test reads and watches the Wi-Fi name
 * and answers an open-file dialog; the second checks that two dialogs in a row each get only their
 * own answer.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BRIREREL.Native;
using Xunit;

namespace BRIREREL.Tests
{
    /// <summary>J76: the Windows desktop natives through the app's bridge.</summary>
    public class NativeTests : StandInTest
    {
        [Fact]
        public void J76_the_windows_bridge_reads_the_wifi_hears_it_change_and_answers_an_open_dialog()
        {
            // Set before Init so the first read already sees it.
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "lab-wifi");
            BRIRERELNative.Init();
            var wifi = BRIRERELNative.Windows.WiFi;
            Assert.Equal("lab-wifi", wifi.SSID);

            var heard = new ConcurrentQueue<string>();
            // The change is delivered by the native side, so the queue is concurrent and the test
            // polls it with SpinWait for up to 3000 ms instead of stepping the host.
            wifi.OnWiFiChanged += heard.Enqueue;
            StandIns.SetNativeVariable("BRIREREL_WIFI_SSID", "lab-wifi-5g");
            Assert.True(SpinWait.SpinUntil(() => heard.Contains("lab-wifi-5g"), 3000));
            wifi.OnWiFiChanged -= heard.Enqueue;

            string chosen = Path.Combine(PersistentPath, "square.dsp");
            StandIns.SetNativeVariable("BRIREREL_OPEN_FILE", chosen);
            BRIRERELNativeResult result = BRIRERELNativeResult.Failed;
            string[] files = null;
            // The callback has run by the time the call returns, since the asserts read its values
            // right away.
            BRIRERELNative.Windows.ShowOpenFileDialog("dsp", (r, f) => { result = r; files = f; });
            Assert.Equal(BRIRERELNativeResult.Succeeded, result);
            Assert.Equal(new[] { chosen }, files);
        }

        [Fact]
        public void Each_open_dialog_answers_only_its_own_request()
        {
            BRIRERELNative.Init();
            var answers = new List<(BRIRERELNativeResult result, string[] files)>();
            // An empty answer comes back as Canceled with null files; "a.dsp|b.dsp" comes back as
            // two files split at the bar, and a count of 2 shows neither callback ran twice.
            StandIns.SetNativeVariable("BRIREREL_OPEN_FILE", "");
            BRIRERELNative.Windows.ShowOpenFileDialog("dsp", (r, f) => answers.Add((r, f)));
            StandIns.SetNativeVariable("BRIREREL_OPEN_FILE", "a.dsp|b.dsp");
            BRIRERELNative.Windows.ShowOpenFileDialog("dsp", (r, f) => answers.Add((r, f)));

            Assert.Equal(2, answers.Count);
            Assert.Equal((BRIRERELNativeResult.Canceled, (string[])null), answers[0]);
            Assert.Equal(BRIRERELNativeResult.Succeeded, answers[1].result);
            Assert.Equal(new[] { "a.dsp", "b.dsp" }, answers[1].files);
        }
    }
}
