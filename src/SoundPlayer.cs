using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Plays one-off sounds on spawned copies of a prefab, each of which destroys itself once its
/// AudioSource stops. The prefab is loaded from Resources on first use and cached in a static field
/// for all later calls.
/// </summary>
public class SoundPlayer : MonoBehaviour
{
    public AudioSource source;

    public static SoundPlayer prefab;

    public void Init(AudioResource resource, float volume = 1f, float spatialBlend = 0f)
    {
        source.resource = resource;
        source.volume = volume;
        source.spatialBlend = spatialBlend;
        source.Play();
    }

    private void Update()
    {
         // Init starts playback in the same frame it spawns, so this only fires after the clip
         // ends or is stopped.
         if (source.isPlaying == false)
        {
            Destroy(gameObject);
        }
    }

    public static SoundPlayer Play(AudioResource resource, float volume = 1f, float spatialBlend = 0f)
    {
        // Spawns at the world origin; with the default spatialBlend of 0 the sound is 2D, so the
        // position does not matter.
        return Play(resource, Vector3.zero, Quaternion.identity, volume, spatialBlend);
    }

    public static SoundPlayer Play(AudioResource resource, Vector3 position, Quaternion rotation, float volume = 1f, float spatialBlend = 0f)
    {
        if (prefab == null)
        {
            // The prefab at Resources path SoundPlayer must carry this component with its source
            // set.
            prefab = Resources.Load<SoundPlayer>("SoundPlayer");
        }

        SoundPlayer player = Instantiate(prefab, position, rotation);
        player.Init(resource, volume, spatialBlend);

        return player;
    }
}
