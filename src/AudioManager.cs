/*
 * Scene sound player reached through its static instance.
 */
using UnityEngine;

public class AudioManager : AdvStaticComponent<AudioManager>
{
    [SerializeField]
    AudioSource source;

    public static void PlaySound(AudioClip clip)
    {
        instance.source.PlayOneShot(clip);
    }
}
