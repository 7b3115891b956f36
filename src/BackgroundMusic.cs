using UnityEngine;

/// <summary>
/// The music player: Volume is its AudioSource's volume. The AudioLowPassFilter on the same object dims it.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class BackgroundMusic : MonoBehaviour
{
    private AudioSource audioSource;

    public float Volume
    {
        get { return Source.volume; }
        set { Source.volume = value; }
    }

    private AudioSource Source
    {
        get
        {
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }
            return audioSource;
        }
    }

    private void Start()
    {
        if (Source.clip != null && !Source.isPlaying)
        {
            Source.Play();
        }
    }
}
