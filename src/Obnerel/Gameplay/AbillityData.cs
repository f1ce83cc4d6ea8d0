/*
 * Carries a ShootPoint transform as an ability on an Entity.
 */
using UnityEngine;

namespace Obnerel.Gameplay
{
    public class AbillityData : Abillity
    {
        public Transform ShootPoint;
    }
}
