/*
 * Each Awake stores its instance statically; PlayAudio plays every clip whose name matches on one
 * shared source, so the last match wins.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;
    public AudioSource source;
    public AudioClip[] clips;

    void Awake()
    {
        instance = this;
    }

    // Play the sound of that name
    public void PlayAudio(string name)
    {
        foreach (AudioClip clip in clips)
        {
            if (clip.name == name)
            {
                source.clip = clip;
                source.Play();
            }
        }
    }
}
