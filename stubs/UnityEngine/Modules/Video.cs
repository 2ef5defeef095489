// Stand-in for the Unity engine (not Unity's code): video and timelines. Nothing is decoded or
// shown: a VideoPlayer keeps its source and position and reports itself prepared at the end of the
// frame after Play or Prepare; a PlayableDirector's time runs with the frames while it plays.
using System;

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }

    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private string mUrl;
        private VideoClip mClip;
        private bool mPrepared, mPreparing;
        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public string url { get { return mUrl; } set { if (mUrl != value) { mUrl = value; mPrepared = false; } } }
        public VideoClip clip { get { return mClip; } set { if (mClip != value) { mClip = value; mPrepared = false; } } }
        public VideoRenderMode renderMode { get; set; }
        public double time { get; set; }
        public bool isPlaying { get; private set; }
        public Texture texture { get { return null; } }
        public long frame { get { return 0; } }
        public ulong frameCount { get { return 0; } }
        public float frameRate { get { return 0f; } }

        /// <summary>Play and Pause prepare the source first: prepareCompleted at the end of the frame.</summary>
        public void Play() { isPlaying = true; Prepare(); }
        public void Pause() { isPlaying = false; Prepare(); }
        public void Stop() { isPlaying = false; time = 0; }

        private void Prepare()
        {
            if (mPrepared || mPreparing || (mUrl == null && mClip == null)) return;
            mPreparing = true;
            Action done = null;
            done = () =>
            {
                Engine.FrameEnd -= done;
                mPreparing = false;
                if (destroyed) return;
                mPrepared = true;
                prepareCompleted?.Invoke(this);
            };
            Engine.FrameEnd += done;
        }
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        private Action mTick;
        public double time { get; set; }

        public void Play()
        {
            if (mTick != null) return;
            mTick = () => { if (destroyed) Pause(); else time += Time.deltaTime; };
            Engine.FrameEnd += mTick;
        }
        public void Pause()
        {
            if (mTick != null) Engine.FrameEnd -= mTick;
            mTick = null;
        }
    }
}
