// Stand-in for the Unity engine (not Unity's code): sound. Nothing is heard: an AudioSource keeps
// its settings and counts as playing for its clip's length; the machine has no microphone.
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

    /// <summary>The desktop here has no microphone: no devices, and nothing records.</summary>
    public static class Microphone
    {
        public static string[] devices { get { return new string[0]; } }
        public static bool IsRecording(string deviceName) { return false; }
        public static int GetPosition(string deviceName) { return 0; }
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            Debug.LogError("Microphone.Start: no microphone " + deviceName);
            return null;
        }
        public static void End(string deviceName) { }
    }
}
