using Obnerel.Extensions;
using UnityEngine;

namespace Obnerel.Gameplay
{
    /// <summary>
    /// Tells ground from air and switches the body collider by posture. A posture whose collider
    /// would overlap an obstacle is refused, so under a low ceiling the entity stays crouched.
    /// </summary>
    public class AbillityCollisioner : Abillity
    {
        /// <summary>
        /// Коллайдер под ногами, ищущий землю
        /// </summary>
        public Collider groundCheck;
        public LayerMask groundLayers = -1;
        /// <summary>
        /// Fraction the ground check's radius shrinks by.
        /// </summary>
        public float groundTolerance;

        /// <summary>
        /// Коллайдеры тела, по BodyPosition: Stand, Crouch, Lay
        /// </summary>
        public Collider[] bodyColliders;
        public LayerMask obstacleLayers = -1;
        /// <summary>
        /// Fraction the posture colliders' radii shrink by in the obstacle check.
        /// </summary>
        public float obstacleTolerance = 0.1f;

        public BodyPosition BodyPosition { get; protected set; }

        public bool IsGround()
        {
            return groundCheck.CheckCollider(groundLayers, QueryTriggerInteraction.Ignore, default, groundTolerance);
        }

        public bool IsAir()
        {
            return !IsGround();
        }

        /// <summary>
        /// Turns on the posture's collider and off the others, unless that collider overlaps an
        /// obstacle where it stands. Returns whether the entity is now in that posture.
        /// </summary>
        public bool TrySetBodyPosition(BodyPosition position)
        {
            if (position == BodyPosition)
                return true;

            if (bodyColliders[(int)position].CheckCollider(obstacleLayers, QueryTriggerInteraction.Ignore, default, obstacleTolerance))
                return false;

            for (var i = 0; i < bodyColliders.Length; i++)
            {
                bodyColliders[i].enabled = i == (int)position;
            }

            BodyPosition = position;
            return true;
        }
    }
}
