using UnityEngine;

/// <summary>
/// Item asset for a cigarette, with a lazily built static list of every Cigarette asset found under
/// any Resources folder.
/// </summary>
public class Cigarette : ScriptableObject, IItem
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

    static Cigarette[] cigarettes;

    public static Cigarette[] Cigarettes
    {
        get
        {
            // The empty path loads from all Resources folders, and the array is cached for all
            // later reads.
            if (cigarettes == null)
            {
                cigarettes = Resources.LoadAll<Cigarette>("");
            }
            return cigarettes;
        }
    }
}
