/*
 * Instance follows the same find-or-create pattern as the controller manager. Awake gives the
 * object a looping AudioSource. The two flags are combined by Apply whenever either one changes,
 * so calls can come in any order.
 */
using UnityEngine;

namespace BRIREREL.Robot.Advance
{
    /// <summary>
    /// The robot's sound beside the FPV video, played through an AudioSource on the logic root:
    /// it plays between StartPlayAudio and StopPlayAudio while the user's audio switch is on.
    /// </summary>
    public class BRIRERELAudioController : MonoBehaviour
    {
        private static BRIRERELAudioController sInstance;
        private AudioSource mAudioSource;
        private bool mIsPlaying;
        /// <summary>
        /// Starts on, so StartPlayAudio alone is enough to play.
        /// </summary>
        private bool mIsSwitchOn = true;

        public static BRIRERELAudioController Instance()
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType<BRIRERELAudioController>();
                if (sInstance == null)
                {
                    var go = new GameObject(typeof(BRIRERELAudioController).Name);
                    DontDestroyOnLoad(go);
                    sInstance = go.AddComponent<BRIRERELAudioController>();
                }
            }
            return sInstance;
        }

        private void Awake()
        {
            // Only the first component becomes the instance. A later one keeps running but is not
            // handed out.
            if (sInstance == null)
            {
                sInstance = this;
            }
            // Every component adds its own source, whether or not it is the one handed out.
            mAudioSource = gameObject.AddComponent<AudioSource>();
            mAudioSource.loop = true;
        }

        private void OnDestroy()
        {
            if (sInstance == this)
            {
                sInstance = null;
            }
        }

        public void SettingAudioSwitch(bool isOn)
        {
            mIsSwitchOn = isOn;
            Apply();
        }

        public void StartPlayAudio()
        {
            mIsPlaying = true;
            Apply();
        }

        public void StopPlayAudio()
        {
            mIsPlaying = false;
            Apply();
        }

        private void Apply()
        {
            if (mIsPlaying && mIsSwitchOn)
            {
                // Without this check, toggling the switch while sound plays would restart the loop
                // from the beginning.
                if (!mAudioSource.isPlaying)
                {
                    mAudioSource.Play();
                }
            }
            else
            {
                // Either flag being false stops the sound. If the switch goes off and back on
                // during playback, play resumes because mIsPlaying is still true.
                mAudioSource.Stop();
            }
        }
    }
}
