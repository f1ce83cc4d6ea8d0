using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays one track of its list at a time; tracks are chosen by their index.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public AudioSource source;
    public AudioResource[] music;

    public int defaultMusic;
    public int agressiveMusic;

    static MusicManager instance;

    void Awake()
    {
        instance = this;
    }

    public void PlayMusic(int index)
    {
        source.resource = music[index];
        source.Play();
    }

    /// <summary>
    /// Plays track index on the scene's manager.
    /// </summary>
    public static void SetMusic(int index)
    {
        instance.PlayMusic(index);
    }
}
