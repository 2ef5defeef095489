// Stand-in for the Unity engine (not Unity's code): renderers and animation with nothing drawn.
// A renderer keeps its material and points, an animator the state it was told to play (and calls
// its clips' animation events).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material mMaterial;
        public bool enabled { get; set; } = true;
        /// <summary>The renderer's own material, made on first use as Unity does.</summary>
        public Material material { get { return mMaterial ?? (mMaterial = new Material()); } set { mMaterial = value; } }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        private Vector3[] mPositions = new Vector3[0];
        public int positionCount
        {
            get { return mPositions.Length; }
            set { System.Array.Resize(ref mPositions, Mathf.Max(0, value)); }
        }
        public void SetPosition(int index, Vector3 position) { mPositions[index] = position; }
    }

    public static class Graphics
    {
        public static Rendering.GraphicsTier activeTier { get; set; } = Rendering.GraphicsTier.Tier3;
    }

    public class RuntimeAnimatorController : Object { }

    /// <summary>An animator keeps the state it was told to play. A clip's animation events (a prefab
    /// file's anim lines) are called the given seconds after their state starts to play.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, string> mStates = new Dictionary<int, string>();
        private readonly Dictionary<string, int> mIntegers = new Dictionary<string, int>();
        private readonly List<string> mEventStates = new List<string>();
        private readonly List<float> mEventTimes = new List<float>();
        private readonly List<Events.UnityEvent> mEventCalls = new List<Events.UnityEvent>();
        [System.NonSerialized] private readonly List<(float at, Events.UnityEvent call)> mPending = new List<(float, Events.UnityEvent)>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        internal Events.UnityEvent AddEvent(string state, float seconds)
        {
            mEventStates.Add(state);
            mEventTimes.Add(seconds);
            mEventCalls.Add(new Events.UnityEvent());
            return mEventCalls[mEventCalls.Count - 1];
        }

        public void Play(string stateName) { Play(stateName, 0); }
        public void Play(string stateName, int layer)
        {
            mStates[layer < 0 ? 0 : layer] = stateName;
            for (int i = 0; i < mEventStates.Count; i++)
            {
                if (mEventStates[i] != stateName) continue;
                if (mPending.Count == 0) Engine.FrameEnd += Tick;
                mPending.Add((Time.time + mEventTimes[i], mEventCalls[i]));
            }
        }

        private void Tick()
        {
            foreach (var due in mPending.FindAll(p => p.at <= Time.time || this == null))
            {
                mPending.Remove(due);
                if (this != null) due.call.Invoke();
            }
            if (mPending.Count == 0) Engine.FrameEnd -= Tick;
        }
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName, layer); }
        public void StopPlayback() { }
        public void SetInteger(string name, int value) { mIntegers[name] = value; }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
        public float time { get; set; }
        public float value { get; set; }
    }

    /// <summary>A curve through its keys, straight from one to the next (no tangents), flat
    /// before the first and after the last; with no keys it is 0.</summary>
    public class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public Keyframe[] keys { get; set; }

        public float Evaluate(float time)
        {
            var k = keys ?? new Keyframe[0];
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
                if (time <= k[i].time)
                    return Mathf.Lerp(k[i - 1].value, k[i].value, Mathf.InverseLerp(k[i - 1].time, k[i].time, time));
            return k[k.Length - 1].value;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsTier { Tier1 = 0, Tier2 = 1, Tier3 = 2 }
}
