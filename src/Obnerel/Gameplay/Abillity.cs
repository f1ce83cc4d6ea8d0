/*
 * Base for components owned by an Entity: Init(entity) stores the owner, runs the parameterless
 * Init hook so subclasses can already read Entity, and only then sets IsInit.
 */
using UnityEngine;

namespace Obnerel.Gameplay
{
    public abstract class Abillity : MonoBehaviour
    {
        public Entity Entity { get; private set; }

        public bool IsInit { get; protected set; }

        public virtual void Init(Entity entity)
        {
            Entity = entity;
            
            Init();
            
            IsInit = true;
        }

        protected virtual void Init()
        {
        }
    }
}
