/*
 * Float easing helpers and vector shortcuts. The LerpToSpeed overloads step a value toward a
 * target at a fixed rate per second and land on it exactly when within one step; LerpTo blends by
 * the elapsed fraction of a duration, shaped by a curve from InterpolationType.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Burst;
using UnityEngine;

namespace Obnerel.Extensions
{
    [BurstCompile]
    public static class MathE
    {
        /// <summary>
        /// Several entries share a formula: EaseIn and Quadratic both give t squared.
        /// </summary>
        public enum InterpolationType
        {
            Linear,
            SmoothStep,
            EaseIn,
            EaseOut,
            EaseInOut,
            Sinusoidal,
            Exponential,
            Quadratic,
            Cubic,
            Quartic,
            Quintic
        }

        /// <summary>
        /// E.g. value 0, target 1, speed 2, deltaTime 0.1 returns 0.2; once the gap is at most one
        /// step the target is returned, so it never overshoots.
        /// </summary>
        public static float LerpToSpeed(this float value, float target, float deltaTime, float speed)
        {
            // A zero or negative speed jumps straight to the target.
            if (speed <= 0f)
                return target;

            float difference = target - value;
            float step = speed * deltaTime;
            
            if (Math.Abs(difference) <= step)
                return target;
            
            return value + Math.Sign(difference) * step;
        }
        
        public static float LerpToSpeed(this float value, float target, float deltaTime, float upSpeed, float downSpeed)
        {
            if (upSpeed <= 0f && downSpeed <= 0f)
                return target;

            float difference = target - value;
            // Rising uses upSpeed and falling uses downSpeed; a zero difference takes downSpeed.
            float step = difference > 0 ? upSpeed : downSpeed;
            
            // If only the needed direction's rate is zero the value holds, unlike the both-zero
            // case above that snaps.
            if (step <= 0f)
                return value;
                
            float totalStep = step * deltaTime;
            
            if (Math.Abs(difference) <= totalStep)
                return target;
            
            return value + Math.Sign(difference) * totalStep;
        }
        
        /// <summary>
        /// Not incremental: the result is value plus the curved fraction of the gap, e.g. 0 to 10
        /// at currentTime 1 of duration 4, Linear, gives 2.5.
        /// </summary>
        public static float LerpTo(this float value, float target, float currentTime, float duration, 
                                 InterpolationType interpolation = InterpolationType.Linear)
        {
            if (duration <= 0f)
                return target;

            float t = Math.Clamp(currentTime / duration, 0f, 1f);
            float lerpFactor = ApplyInterpolation(t, interpolation);
            return value + (target - value) * lerpFactor;
        }
        
        private static float ApplyInterpolation(float t, InterpolationType interpolation)
        {
            switch (interpolation)
            {
                case InterpolationType.Linear:
                    return t;
                case InterpolationType.SmoothStep:
                    return t * t * (3f - 2f * t);
                case InterpolationType.EaseIn:
                    return t * t;
                case InterpolationType.EaseOut:
                    return 1f - (1f - t) * (1f - t);
                case InterpolationType.EaseInOut:
                    return t < 0.5f ? 2f * t * t : 1f - MathF.Pow(-2f * t + 2f, 2f) / 2f;
                case InterpolationType.Sinusoidal:
                    return (1f - MathF.Cos(t * Mathf.PI)) / 2f;
                case InterpolationType.Exponential:
                    // Zero is special-cased since 2 to the power -10 is not 0; t of 1 gives 1.
                    return t == 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
                case InterpolationType.Quadratic:
                    return t * t;
                case InterpolationType.Cubic:
                    return t * t * t;
                case InterpolationType.Quartic:
                    return t * t * t * t;
                case InterpolationType.Quintic:
                    return t * t * t * t * t;
                default:
                    return t;
            }
        }
        
        #region Vector3 Utility
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 Flatten(this in Vector2 v) => new(v.x, 0.0f, v.y);
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 Flatten(this in Vector3 v) => new(v.x, 0.0f, v.z);
        
        /// <summary>
        /// Only vectors longer than one are normalized, e.g. (3,4,0) becomes (0.6,0.8,0).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Vector3 ClampMagnitude(this Vector3 vector)
        {
            float sqrMag = vector.sqrMagnitude;
            if (sqrMag > 1f)
            {
                float mag = (float)Math.Sqrt(sqrMag);
                return new Vector3(vector.x / mag, vector.y / mag, vector.z / mag);
            }
            return vector;
        }
        #endregion
    }
}
