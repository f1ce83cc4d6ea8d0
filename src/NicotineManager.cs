/*
 * Converts a nicotine amount into global shader values, with a latch that flips the range once
 * amount reaches exactly 1.
 */
using UnityEngine;

public static class NicotineManager
{
    public static bool State;

    public static void SetValues(float amount, float distance, float lineThickness)
    {
        // State is set only at exactly 1 and cleared only at exactly 0, so values in between keep
        // the previous mode.
        if (amount == 1 && !State)
        {
            State = true;
        }

        if (amount == 0 && State)
        {
            State = false;
        }

        if (amount == 0)
        {
            // Zero becomes a tiny amount and distance, so that the shader inputs are not exactly
            // zero.
            amount = 0.001f;
            distance = 0.01f;
        }

        if (State)
        {
            // While latched, the amount maps to -1..0. For example, amount 1 becomes 0 with
            // distance 0.01, and 0.5 becomes -0.5; the line band then centres on |−0.5| = 0.5,
            // from 0.5 - lineThickness to 0.5 + lineThickness.
            amount -= 1;
            if (amount == 0)
            {
                distance = 0.01f;
            }
        }

        Shader.SetGlobalFloat("_NicotineAmount", amount);
        Shader.SetGlobalFloat("_NicotineDistance", distance);
        Shader.SetGlobalFloat("_NicotineLineMin", Mathf.Abs(amount) - lineThickness);
        Shader.SetGlobalFloat("_NicotineLineMax", Mathf.Abs(amount) + lineThickness);
    }
}
