using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace BRIREREL.Tests
{
    public class EngineTests : StandInTest
    {
        private class Recorder : MonoBehaviour
        {
            public static readonly List<string> Calls = new List<string>();
            private void Awake() { Calls.Add("Awake"); }
            private void OnEnable() { Calls.Add("OnEnable"); }
            private void Start() { Calls.Add("Start"); }
            private void Update() { if (!Calls.Contains("Update")) Calls.Add("Update"); }
            private void OnDisable() { Calls.Add("OnDisable"); }
            private void OnDestroy() { Calls.Add("OnDestroy"); }
        }

        private class Waiter : MonoBehaviour
        {
            public float ResumedAt = -1f;
            private IEnumerator Start()
            {
                yield return new WaitForSeconds(0.3f);
                ResumedAt = Time.time;
            }
        }

        [Fact]
        public void Component_messages_come_in_the_engine_order()
        {
            Recorder.Calls.Clear();
            var go = new GameObject("recorder");
            go.AddComponent<Recorder>();
            Assert.Equal(new[] { "Awake", "OnEnable" }, Recorder.Calls);
            Host.Step();
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update" }, Recorder.Calls);
            go.SetActive(false);
            Object.Destroy(go);
            Assert.False(go == null);
            Host.Step();
            Assert.True(go == null);
            Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "OnDisable", "OnDestroy" }, Recorder.Calls);
        }

        [Fact]
        public void A_coroutine_waits_for_its_seconds()
        {
            var waiter = new GameObject("waiter").AddComponent<Waiter>();
            Host.Step();
            Assert.True(waiter.ResumedAt < 0);
            Assert.True(Host.RunUntil(() => waiter.ResumedAt >= 0, 3));
            Assert.True(waiter.ResumedAt >= 0.3f);
        }
    }
}
