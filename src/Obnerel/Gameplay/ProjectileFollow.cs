/*
 * Projectile turned toward the observing player's camera head at launch.
 */
using System.Collections;
using UnityEngine;

namespace Obnerel.Gameplay
{
    /// <summary>
    /// Снаряд, летящий к централи камеры
    /// </summary>
    public class ProjectileFollow : Projectile
    {
        public override void Init(IEnumerable owner, float force)
        {
            // Runs before base.Init because that applies the launch impulse along
            // transform.forward.
            transform.rotation = Quaternion.LookRotation((EntityPlayer.ObservingEntity.FindAbillity<AbillityCamera>().GetHead().position - transform.position).normalized);
            base.Init(owner, force);
        }
    }
}
