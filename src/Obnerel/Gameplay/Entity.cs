using Obnerel.Extensions;
using UnityEngine;

namespace Obnerel.Gameplay
{
    /// <summary>
    /// Сущность: hands every Abillity on this object and its children its entity and finds them by
    /// type.
    /// </summary>
    public class Entity : MonoBehaviour
    {
        /// <summary>
        /// Абилки сущности
        /// </summary>
        protected Abillity[] abillities = new Abillity[0];

        /// <summary>
        /// Runs Init from Awake, so other scripts' Start already finds the abilities ready.
        /// </summary>
        protected virtual void Awake()
        {
            Init();
        }

        /// <summary>
        /// Gathers the abilities on this object and its children and calls Init(this) on each.
        /// </summary>
        protected virtual void Init()
        {
            abillities = GetComponentsInChildren<Abillity>();

            foreach (var abillity in abillities)
            {
                abillity.Init(this);
            }
        }

        /// <summary>
        /// First ability that is a T, subtypes included; default when none.
        /// </summary>
        public T FindAbillity<T>()
        {
            return abillities.FindByType<T>();
        }
    }
}
