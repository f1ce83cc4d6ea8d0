/*
 * Turns a sphere, wheel, capsule or box collider into the matching Physics query at its current
 * world pose, either filling a caller's buffer with overlapping colliders or just testing for any
 * overlap. Both methods share the same shape conversion, add centerOffset in world space after
 * transforming the local center, and throw NotSupportedException for other collider types;
 * CheckCollider can also shrink round shapes by a tolerance fraction.
 */
using System;
using Unity.Burst;
using UnityEngine;

namespace Obnerel.Extensions
{
    [BurstCompile]
    public static class PhysicsE
    {
        /// <summary>
        /// Returns how many hits were written into colliders, with no more stored than the buffer
        /// holds; the default layers of -1 sets every bit, so all layers are tested.
        /// </summary>
        public static int OverlapColliderNonAlloc(
            this Collider collider, 
            Collider[] colliders, 
            int layers = -1, 
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal,
            Vector3 centerOffset = default)
        {
            switch (collider)
            {
                case SphereCollider sphereCollider:
                    return Physics.OverlapSphereNonAlloc(
                        sphereCollider.transform.TransformPoint(sphereCollider.center) + centerOffset, 
                        sphereCollider.radius, 
                        colliders, 
                        layers, 
                        queryTriggerInteraction);
                    
                // A wheel is queried as a sphere of its radius around its center.
                case WheelCollider wheelCollider:
                    return Physics.OverlapSphereNonAlloc(
                        wheelCollider.transform.TransformPoint(wheelCollider.center) + centerOffset, 
                        wheelCollider.radius, 
                        colliders, 
                        layers, 
                        queryTriggerInteraction);
                    
                case CapsuleCollider capsuleCollider:
                    // Maps the axis index (0 x, 1 y, 2 z) to a local direction; any other value
                    // falls back to up.
                    Vector3 capsuleDirection = capsuleCollider.direction switch
                    {
                        0 => Vector3.right,
                        1 => Vector3.up,
                        2 => Vector3.forward,
                        _ => Vector3.up
                    };
                    
                    // Distance from center to each end-cap sphere; e.g. height 2, radius 0.5 gives
                    // 0.5, so the caps span the full height of 2.
                    float capsuleHalfHeight = (capsuleCollider.height / 2f) - capsuleCollider.radius;
                    // Endpoints are built in local space and then transformed, so the collider's
                    // rotation sets the capsule axis.
                    Vector3 capsulePoint1 = capsuleCollider.transform.TransformPoint(capsuleCollider.center - capsuleDirection * capsuleHalfHeight) + centerOffset;
                    Vector3 capsulePoint2 = capsuleCollider.transform.TransformPoint(capsuleCollider.center + capsuleDirection * capsuleHalfHeight) + centerOffset;
                    
                    return Physics.OverlapCapsuleNonAlloc(
                        capsulePoint1, 
                        capsulePoint2, 
                        capsuleCollider.radius, 
                        colliders, 
                        layers, 
                        queryTriggerInteraction);
                    
                case BoxCollider boxCollider:
                    Vector3 boxCenter = boxCollider.transform.TransformPoint(boxCollider.center) + centerOffset;
                    // Box queries take half extents, hence halving size; the transform's rotation
                    // orients the box.
                    Vector3 boxHalfExtents = boxCollider.size * 0.5f;

                    return Physics.OverlapBoxNonAlloc(
                        boxCenter,
                        boxHalfExtents,
                        colliders,
                        boxCollider.transform.rotation,
                        layers,
                        queryTriggerInteraction);
                    
                default:
                    // Any other collider type, such as a mesh collider, is rejected.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns true on any overlap without collecting hits; tolerance shrinks sphere, wheel and
        /// capsule radii by that fraction.
        /// </summary>
        public static bool CheckCollider(
            this Collider collider,
            int layers = -1, 
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal, 
            Vector3 centerOffset = default,
            float tolerance = 0f)
        {
            // E.g. tolerance 0.1 gives scale 0.9, so radius 0.5 is tested as 0.45; tolerance 1
            // makes the radius zero.
            float scale = 1f - tolerance;
            
            switch (collider)
            {
                case SphereCollider sphereCollider:
                    return Physics.CheckSphere(
                        sphereCollider.transform.TransformPoint(sphereCollider.center) + centerOffset, 
                        sphereCollider.radius * scale, 
                        layers, 
                        queryTriggerInteraction);
                    
                case WheelCollider wheelCollider:
                    return Physics.CheckSphere(
                        wheelCollider.transform.TransformPoint(wheelCollider.center) + centerOffset, 
                        wheelCollider.radius * scale, 
                        layers, 
                        queryTriggerInteraction);
                    
                case CapsuleCollider capsuleCollider:
                    Vector3 capsuleDirection = capsuleCollider.direction switch
                    {
                        0 => Vector3.right,
                        1 => Vector3.up,
                        2 => Vector3.forward,
                        _ => Vector3.up
                    };
                    
                    float scaledRadius = capsuleCollider.radius * scale;
                    // Subtracting the scaled radius keeps the cap tips at the original ends:
                    // height 2, radius 0.5, tolerance 0.2 give radius 0.4 and half height 0.6,
                    // still reaching 1.0 from center, so only thickness shrinks.
                    float capsuleHalfHeight = (capsuleCollider.height / 2f) - scaledRadius;
                    Vector3 capsulePoint1 = capsuleCollider.transform.TransformPoint(capsuleCollider.center - capsuleDirection * capsuleHalfHeight) + centerOffset;
                    Vector3 capsulePoint2 = capsuleCollider.transform.TransformPoint(capsuleCollider.center + capsuleDirection * capsuleHalfHeight) + centerOffset;
                    
                    return Physics.CheckCapsule(
                        capsulePoint1, 
                        capsulePoint2, 
                        scaledRadius, 
                        layers, 
                        queryTriggerInteraction);
                    
                // The box is checked at full size; tolerance is not applied here.
                case BoxCollider boxCollider:
                    Vector3 boxCenter = boxCollider.transform.TransformPoint(boxCollider.center) + centerOffset;
                    Vector3 boxHalfExtents = boxCollider.size * 0.5f;

                    return Physics.CheckBox(
                        boxCenter,
                        boxHalfExtents,
                        boxCollider.transform.rotation,
                        layers,
                        queryTriggerInteraction);
                    
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
