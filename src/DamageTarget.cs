using Obnerel.Gameplay;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Damage receiver that accepts every hit and raises onDamage; it never reports a parry and ignores
/// the amount.
/// </summary>
public class DamageTarget : MonoBehaviour, IDamageReciever
{
    [field: SerializeField]
    public DamageRecieverMaterial Material { get; protected set; }

    public UnityEvent onDamage;

    public bool AddDamage(float damage, bool canBlock, out bool parried)
    {
        parried = false;

        onDamage?.Invoke();

        return true;
    }
}
