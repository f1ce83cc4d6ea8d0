using UnityEngine;

namespace Obnerel.Gameplay
{
    /// <summary>
    /// Камера сущности: the head that AbillityMovement tilts and ProjectileFollow aims at.
    /// </summary>
    public class AbillityCamera : Abillity
    {
        /// <summary>
        /// Голова
        /// </summary>
        public Transform head;

        public Transform GetHead()
        {
            return head;
        }
    }
}
