/*
 * Serialized asset holding a gradient, an integer size defaulting to 16, and two flags.
 */
using UnityEngine;

public class RampAsset : ScriptableObject
{
    public bool up;
    public Gradient gradient = new Gradient();
    public int size = 16;

    public bool overwriteExisting = true;
}
