/*
 * Singleton component that lazily caches the AudioSource on its own GameObject and keeps a field
 * for the current music name.
 */
using Base.TOOL;
using UnityEngine;

public class EffectMusic : U3DSingleton<EffectMusic>
{
    private AudioSource mAudio;

    private AudioSource Audio
    {
        get
        {
            // The lookup runs only while the cache is null, so later reads reuse the same
            // component.
            if (mAudio == null)
            {
                mAudio = GetComponent<AudioSource>();
            }
            return mAudio;
        }
    }


    private string mCurrMusicName;


    public static void Play(string name)
    {
    }
}
