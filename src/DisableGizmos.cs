/*
 * Declares an empty component flagged with ExecuteInEditMode; it has no members of its own.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DisableGizmos : MonoBehaviour { }
