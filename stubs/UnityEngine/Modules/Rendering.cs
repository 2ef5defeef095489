// Stand-in for the Unity engine (not Unity's code): renderers and animation with nothing drawn.
// A renderer keeps its material and points, an animator the state it was told to play (and ends
// the states its prefab file gives animation events, a second after they are played).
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

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, string> mStates = new Dictionary<int, string>();
        private readonly Dictionary<string, int> mIntegers = new Dictionary<string, int>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // The animation events at the end of a state's clip, from the prefab file (call PATH
        // Animator.STATE TARGET.METHOD). There are no clips: such a state ends a second after it is
        // played, and the first one named is the state the object starts in when it is enabled.
        private List<string> mClipStates = new List<string>();
        private List<Events.UnityEvent> mClipEnds = new List<Events.UnityEvent>();

        internal Events.UnityEvent ClipEnd(string state)
        {
            int i = mClipStates.IndexOf(state);
            if (i >= 0) return mClipEnds[i];
            mClipStates.Add(state);
            mClipEnds.Add(new Events.UnityEvent());
            return mClipEnds[mClipEnds.Count - 1];
        }

        internal void Enabled() { if (mClipStates.Count > 0) Play(mClipStates[0]); }

        public void Play(string stateName) { Play(stateName, 0); }
        public void Play(string stateName, int layer)
        {
            mStates[layer < 0 ? 0 : layer] = stateName;
            int i = mClipStates.IndexOf(stateName);
            if (i < 0) return;
            double end = Engine.Clock.Elapsed.TotalSeconds + 1;
            System.Action tick = null;
            tick = () =>
            {
                if (!destroyed && Engine.Clock.Elapsed.TotalSeconds < end) return;
                Engine.FrameEnd -= tick;
                if (!destroyed && gameObject.activeInHierarchy && mStates[layer < 0 ? 0 : layer] == stateName) mClipEnds[i].Invoke();
            };
            Engine.FrameEnd += tick;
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
    [System.Serializable]
    public class AnimationCurve
    {
        public AnimationCurve() : this(new Keyframe[0]) { }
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
