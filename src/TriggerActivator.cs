using Obnerel.Gameplay;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Raises enterEvent when a collider carrying EntityPlayer enters, only the first time by default,
/// and exitEvent on every exit. The component must sit on the entering collider's own GameObject.
/// </summary>
public class TriggerActivator : MonoBehaviour
{
    public bool onlyOnce = true;

    public UnityEvent enterEvent;
    public UnityEvent exitEvent;

    protected bool activated;

    public void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent(out EntityPlayer player))
        {
            // With onlyOnce off it fires on every entry, and activated is still set but has no
            // effect.
            if (!onlyOnce || !activated)
            {
                enterEvent?.Invoke();
                activated = true;
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.TryGetComponent(out EntityPlayer player))
        {
            // Exit events ignore onlyOnce and fire on every exit.
            exitEvent?.Invoke();
        }
    }
}
