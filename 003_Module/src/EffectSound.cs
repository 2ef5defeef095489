/*
 * CreateSound instantiates the prefab at Resources path "Audio/" plus name. Each instance destroys
 * its own GameObject once its AudioSource stops playing.
 */
using UnityEngine;

public class EffectSound : MonoBehaviour
{
    private AudioSource mAudio;

    public static void CreateSound(string name, float volume = 1f)
    {
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Audio/" + name));
    }

    void Awake()
    {
        mAudio = GetComponent<AudioSource>();
    }

    void Update()
    {
        // If the source is not already playing on the first Update, the object is destroyed at
        // once.
        if (!mAudio.isPlaying)
        {
            GameObject.Destroy(this.gameObject);
        }
    }

}
