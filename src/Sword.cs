using UnityEngine;

public class Sword : ScriptableObject, IItem
{
    [field: SerializeField]
    public string Name { get; protected set; }

    [field: SerializeField]
    public string Description { get; protected set; }

    [field: SerializeField]
    public Sprite Icon { get; protected set; }

    [field: SerializeField]
    public int Id { get; protected set; }

    public Material material;

    /// <summary>
    /// Scales the attack's damage.
    /// </summary>
    public float damageMultiplier = 1;

    /// <summary>
    /// Attack playback speed and the block blend's divisor, so it must never be 0.
    /// </summary>
    public float speedMultiplier = 1;

    static Sword[] swords;

    /// <summary>
    /// Loads every Sword asset in any Resources folder on first access, then keeps them in a
    /// static field.
    /// </summary>
    public static Sword[] Swords
    {
        get
        {
            if (swords == null)
            {
                swords = Resources.LoadAll<Sword>("");
            }
            return swords;
        }
    }
}
