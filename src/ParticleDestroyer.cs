/*
 * Destroys its own GameObject destroyAfter seconds after Start.
 */
using UnityEngine;

public class ParticleDestroyer : MonoBehaviour
{
    public float destroyAfter = 1f;

    protected virtual void Start()
    {
        Destroy(gameObject, destroyAfter);
    }
}
