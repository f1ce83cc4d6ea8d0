using UnityEngine;

/// <summary>
/// World copies global position and rotation; Local copies values relative to the parent.
/// </summary>
public enum CopyTransformSpace
{
    World,
    Local
}

public enum CopyTransformUpdateMethod
{
    Update,
    FixedUpdate,
    LateUpdate
}
