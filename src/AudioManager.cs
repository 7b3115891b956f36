using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects with PlayOneShot on its own AudioSource; the clip for an AudioName is the one named after it.
/// backgroundMusic sits on another object with its AudioSource and AudioLowPassFilter.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;

    public static AudioManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AudioManager>();
            }
            return instance;
        }
    }

    public BackgroundMusic backgroundMusic;

    [SerializeField] private AudioSource seSource;
    [SerializeField] private List<AudioClip> clips = new List<AudioClip>();

    private void Awake()
    {
        instance = this;
        if (backgroundMusic == null)
        {
            backgroundMusic = GetComponentInChildren<BackgroundMusic>();
        }
        if (seSource == null)
        {
            seSource = GetComponent<AudioSource>();
        }
    }

    public void PlaySE(AudioName audioName)
    {
        string clipName = audioName.ToString();
        AudioClip clip = clips.Find(c => c != null && c.name == clipName);
        if (clip != null && seSource != null)
        {
            seSource.PlayOneShot(clip);
        }
    }
}
