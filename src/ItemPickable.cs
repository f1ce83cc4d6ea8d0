/*
 * Pickup that spins its model and, on contact with the player, fires OnPickup, spawns an unlock
 * effect and destroys itself. Items with an index above 0 are recorded as unlocked and do not
 * reappear later; index 0 is always respawned.
 */
using Obnerel.Extensions;
using Obnerel.Gameplay;
using UnityEngine;
using UnityEngine.Events;

public class ItemPickable : MonoBehaviour
{
    public int itemIndex;
    public Transform model;
    public float rotateSpeed = 1f;
    public GameObject unlockPrefab;

    public UnityEvent OnPickup;
    public UnityEvent OnDestroy;

    protected void Start()
    {
        // Items already unlocked are removed at load, with OnDestroy raised as if they were
        // collected.
        if(itemIndex > 0 && AbillityAmmunition.ItemUnlocked(itemIndex))
        {
            OnDestroy?.Invoke();
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        float angle = MathE.LerpToSpeed(model.eulerAngles.y, 720f, Time.deltaTime, rotateSpeed);

        // Keeps the written yaw under 360, the range eulerAngles reads back in.
        if (angle >= 360f)
        {
            angle -= 360f;
        }

        model.eulerAngles = new Vector3(0f, angle, 0f);
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent(out EntityPlayer _))
        {
            OnPickup?.Invoke();
            Instantiate(unlockPrefab, transform.position, transform.rotation);
            // Destroy is deferred to the end of the frame, so the unlock below still runs.
            Destroy(gameObject);

            if (itemIndex > 0) // Если не 0 (сигареты)
            {
                AbillityAmmunition.UnlockItem(itemIndex);
            }
        }
    }
}
