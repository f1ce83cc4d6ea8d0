/*
 * A layer-mask bit test and a seconds-to-milliseconds conversion.
 */
using Unity.Burst;
using UnityEngine;

namespace Obnerel.Extensions
{
    [BurstCompile]
    public static class ExtensionsE
    {
        public static bool HasLayer(this LayerMask layerMask, int layer)
        {
            return (layerMask & (1 << layer)) != 0;
        }
        
        public static int ConvertSecondsToMiliseconds(this float seconds)
        {
            // The cast truncates toward zero, e.g. 0.0019 s gives 1.
            return (int)(seconds * 1000);
        }
    }
}
