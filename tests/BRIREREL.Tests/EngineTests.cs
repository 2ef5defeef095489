/*
 * Checks the host that runs MonoBehaviour components outside a player. It covers the order of
 * lifecycle messages, deferred destruction, coroutine waits on game time, and prefab text files
 * whose lines wire control events to component methods. Each test advances frames and time only
 * through Host, from the StandInTest base, and asserts what the components recorded in between.
 * LoadPrefab writes a prefab file, loads it and deletes it again, so a test leaves no file behind.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace BRIREREL.Tests
{
    public class EngineTests : StandInTest
    {
        private class Recorder : MonoBehaviour
        {
            /// <summary>
            /// Static, so the list is shared by every Recorder and outlives each component; the
            /// test clears it before adding one.
            /// </summary>
            public static readonly List<string> Calls = new List<string>();
            private void Awake() { Calls.Add("Awake"); }
            private void OnEnable() { Calls.Add("OnEnable"); }
            private void Start() { Calls.Add("Start"); }
            /// <summary>
            /// Update runs every frame, so only its first call is recorded; this keeps the expected
            /// list fixed however many frames a step runs.
            /// </summary>
            private void Update() { if (!Calls.Contains("Update")) Calls.Add("Update"); }
            private void OnDisable() { Calls.Add("OnDisable"); }
            private void OnDestroy() { Calls.Add("OnDestroy"); }
        }

        private class Waiter : MonoBehaviour
        {
            public float ResumedAt = -1f;
            /// <summary>
            /// A Start that returns IEnumerator runs as a coroutine, so the wait suspends only this
            /// method.
            /// </summary>
            private IEnumerator Start()
            {
                yield return new WaitForSeconds(0.3f);
                // Stays -1 until the wait ends; the tests read any value of 0 or more as
                // "resumed".
                ResumedAt = Time.time;
            }
        }

        [Fact]
        public void Component_messages_come_in_the_engine_order()
        {
            Recorder.Calls.Clear();
            var go = new GameObject("recorder");
            go.AddComponent<Recorder>();
            // Awake and OnEnable arrive within AddComponent itself, before any frame is stepped.
            Assert.Equal(new[] { "Awake", "OnEnable" }, Recorder.Calls);
            // Start and the first Update wait for the next frame.
            Host.Step();
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update" }, Recorder.Calls);
            go.SetActive(false);
            Object.Destroy(go);
            // Destroy is deferred: until the step, the object still compares as alive through
            // UnityEngine.Object's overloaded ==.
            Assert.False(go == null);
            Host.Step();
            // After the step the destroyed object compares equal to null, though the C# reference
            // is still held.
            Assert.True(go == null);
            // OnDisable from the deactivation comes before OnDestroy from the destroy.
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "OnDisable", "OnDestroy" }, Recorder.Calls);
        }

        [Fact]
        public void A_coroutine_waits_for_its_seconds()
        {
            var waiter = new GameObject("waiter").AddComponent<Waiter>();
            Host.Step();
            // One frame is far short of 0.3 s, so the coroutine must still be waiting.
            Assert.True(waiter.ResumedAt < 0);
            Assert.True(Host.RunUntil(() => waiter.ResumedAt >= 0, 60));
            // The value is game time at resumption, so a wait that ended early would show less
            // than 0.3.
            Assert.True(waiter.ResumedAt >= 0.3f);
        }

        private class WiringProbe : MonoBehaviour
        {
            public readonly List<string> Calls = new List<string>();
            public void OnTab(int index) { Calls.Add("tab " + index); }
            public void OnSwitch(bool on) { Calls.Add("switch " + on); }
        }

        /// <summary>Loads a prefab from a file written into the app's Resources folder for the test.</summary>
        private static GameObject LoadPrefab(string name, string text)
        {
            // The text is written under Application.dataPath/Resources, where Resources.Load looks
            // it up by name without extension.
            string file = Path.Combine(Application.dataPath, "Resources", name + ".prefab");
            File.WriteAllText(file, text);
            // finally deletes the file whether the load returns or throws.
            try { return Resources.Load<GameObject>(name); }
            finally { File.Delete(file); }
        }

        [Fact]
        public void A_prefab_files_calls_pass_their_fixed_argument_or_the_controls_value_and_follow_a_copy()
        {
            // Each line is a directive: "call PATH EVENT Type.Method [ARG]" wires a control's
            // event to a method, with ARG passed when given and the control's value otherwise;
            // "hide PATH" deactivates a child.
            var prefab = LoadPrefab("WiringProbe", "call Tabs/Tab2 onClick WiringProbe.OnTab 2\ncall Switch onValueChanged WiringProbe.OnSwitch\nhide Hidden\n");
            var copy = Object.Instantiate(prefab);
            copy.name = "Probe";
            Host.Click("Probe/Tabs/Tab2");
            Host.Toggle("Probe/Switch", true);
            // Tab2 passes its fixed 2; the switch passes the true it was set to.
            Assert.Equal(new[] { "tab 2", "switch True" }, copy.GetComponent<WiringProbe>().Calls);
            // The prefab's own component got nothing, so the wiring follows the copy made by
            // Instantiate.
            Assert.Empty(prefab.GetComponent<WiringProbe>().Calls);
            Assert.False(copy.transform.Find("Hidden").gameObject.activeSelf);
        }

        [Fact]
        public void A_prefab_line_naming_a_missing_method_fails_at_load()
        {
            var e = Assert.Throws<InvalidDataException>(() => LoadPrefab("WiringProbeBroken", "call Button onClick WiringProbe.OnNothing\n"));
            // The message carries the line number and the missing method, so a bad line fails when
            // the prefab is loaded rather than on a click.
            Assert.Contains(":1: WiringProbe has no method OnNothing", e.Message);
        }
    }
}
