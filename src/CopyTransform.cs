/*
 * Copies position, rotation and optionally scale from From onto this object each frame, with
 * offsets, in the update phase chosen by UpdateMode. ExecuteAlways makes it run in the editor too.
 * Rotation is copied before position because the local position offset is turned by the freshly
 * copied rotation.
 */
using UnityEngine;

public enum CopyTransformSpace
{
    Local,
    World
}

public enum CopyTransformUpdateMethod
{
    Update,
    FixedUpdate,
    LateUpdate
}

[ExecuteAlways]
public class CopyTransform : MonoBehaviour
{
    public Transform Target => transform;

    public CopyTransformUpdateMethod UpdateMode = CopyTransformUpdateMethod.LateUpdate;

    public Transform From;

    public bool Position = true;
    public bool Rotation = true;
    public bool Scale;

    public Vector3 PositionOffset;
    public Quaternion RotationOffset = Quaternion.identity;
    public Vector3 ScaleOffset;

    public CopyTransformSpace PositionOffsetSpace;
    public CopyTransformSpace RotationOffsetSpace;

    protected virtual void Update()
    {
        // Each of the three callbacks copies only when it matches UpdateMode, and none of them
        // copies while From is unset.
        if (From != null && UpdateMode == CopyTransformUpdateMethod.Update)
        {
            Copy();
        }
    }

    protected virtual void FixedUpdate()
    {
        if (From != null && UpdateMode == CopyTransformUpdateMethod.FixedUpdate)
        {
            Copy();
        }
    }

    protected virtual void LateUpdate()
    {
        if (From != null && UpdateMode == CopyTransformUpdateMethod.LateUpdate)
        {
            Copy();
        }
    }

    protected virtual void Copy()
    {
        if (Rotation)
        {
            Target.rotation = From.rotation;
            if (RotationOffsetSpace == CopyTransformSpace.Local)
            {
                // Multiplying on the right applies the offset about the object's own axes.
                Target.localRotation *= RotationOffset;
            }
            else
            {
                // A world offset is applied before the copied rotation, so it turns about the
                // world axes.
                Target.rotation = RotationOffset * Target.rotation;
            }
        }
        if (Position)
        {
            Target.position = From.position;
            if (PositionOffsetSpace == CopyTransformSpace.Local)
            {
                // The offset is turned by the rotation just copied and added in parent space, so
                // it follows the source's facing.
                Target.localPosition += Target.localRotation * PositionOffset;
            }
            else
            {
                Target.position += PositionOffset;
            }
        }
        if (Scale)
        {
            // Additive, so the default zero ScaleOffset gives an exact copy of the source's local
            // scale.
            Target.localScale = From.localScale + ScaleOffset;
        }
    }
}
