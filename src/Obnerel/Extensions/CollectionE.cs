/*
 * Extension lookups that scan a non-generic sequence and return the first element matching a type.
 */
using System;
using System.Collections;
using Unity.Burst;

namespace Obnerel.Extensions
{
    [BurstCompile]
    public static class CollectionE
    {
        /// <summary>
        /// Uses an is test, so derived types and interface implementers match; returns default(T)
        /// when nothing does.
        /// </summary>
        public static T FindByType<T>(this IEnumerable enumerable)
        {
            foreach (var element in enumerable)
            {
                if (element is T t)
                {
                    return t;
                }
            }
            return default;
        }
        
        public static object FindByType(this IEnumerable enumerable, Type type)
        {
            foreach (var element in enumerable)
            {
                // Exact type comparison, so derived types are skipped; null is returned when
                // nothing matches.
                if (element.GetType() == type)
                {
                    return element;
                }
            }
            return null;
        }
    }
}
