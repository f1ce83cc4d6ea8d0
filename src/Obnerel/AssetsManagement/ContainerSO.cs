/*
 * Wraps a value in a ScriptableObject asset that callers read through the abstract Value property.
 */
using UnityEngine;

namespace Obnerel.AssetsManagement
{
    public abstract class ContainerSO<T> : ScriptableObject
    {
        public abstract T Value { get; }
    }

    public class ContainerSOBasic<T> : ContainerSO<T>
    {
        public T value;

        public override T Value => value;
    }

    /// <summary>
    /// Stores the concrete TValue but exposes it as its base type T.
    /// </summary>
    public class ContainerSOPolymorphic<TValue, T> : ContainerSO<T>
        where TValue : T
    {
        public TValue value;

        public override T Value => value;
    }
}
