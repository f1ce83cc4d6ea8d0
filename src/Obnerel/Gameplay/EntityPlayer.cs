using UnityEngine;

namespace Obnerel.Gameplay
{
    /// <summary>
    /// Сущность игрока
    /// </summary>
    public class EntityPlayer : Entity
    {
        /// <summary>
        /// Сущность игрока с локальной камерой
        /// </summary>
        public static EntityPlayer ObservingEntity { get; protected set; }

        protected override void Init()
        {
            // Set before base.Init so anything it calls already sees this entity; the last player
            // initialised wins.
            ObservingEntity = this;
            base.Init();
        }
    }
}
