// Stand-in for the Unity engine (not Unity's code): sound. Nothing is heard: an AudioSource keeps
// its settings and counts as playing for its clip's length; the microphone hears silence.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private float mStarted = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        /// <summary>Playing from Play until the clip's length has passed (always, when looping), or Stop.</summary>
        public bool isPlaying
        {
            get { return mStarted >= 0 && clip != null && (loop || Time.time - mStarted < clip.length / Mathf.Max(pitch, 0.01f)); }
        }
        /// <summary>Where the playing clip is, in seconds.</summary>
        public float time
        {
            get { return mStarted < 0 || clip == null || clip.length <= 0 ? 0f : ((Time.time - mStarted) * pitch) % clip.length; }
            set { mStarted = Time.time - value / Mathf.Max(pitch, 0.01f); }
        }

        public void Play() { mStarted = Time.time; }
        public void Stop() { mStarted = -1f; }
        public void PlayOneShot(AudioClip clip) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    /// <summary>One microphone that hears silence: from Start until End (or the clip's length) it
    /// records zeros into its clip, as many samples as the time held, at the asked frequency.</summary>
    public static class Microphone
    {
        private static AudioClip sClip;
        private static float sStarted;
        private static bool sLoop;

        public static string[] devices { get { return new[] { "Microphone" }; } }
        public static bool IsRecording(string deviceName) { return sClip != null && (sLoop || Elapsed() < sClip.samples); }
        public static int GetPosition(string deviceName) { return sClip == null ? 0 : sLoop ? Elapsed() % sClip.samples : System.Math.Min(Elapsed(), sClip.samples); }
        /// <summary>0 and 0: any frequency.</summary>
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            sClip = AudioClip.Create(deviceName, lengthSec * frequency, 1, frequency, false);
            sStarted = Time.realtimeSinceStartup;
            sLoop = loop;
            return sClip;
        }
        public static void End(string deviceName) { sClip = null; }
        private static int Elapsed() { return (int)((Time.realtimeSinceStartup - sStarted) * sClip.frequency); }
    }
}
