/*
 * Gain is fraction × effective maximum × multiplier, computed in double: 0.05 × 200 × 1.5 = 15. A
 * fraction above 0.1, any non-positive or non-finite input, or a result beyond float range gives
 * 0.
 */
namespace Mantle.Trinkets;

public static class KillGain
{
    public static float Calculate(float fraction, float effectiveMaximum, float targetMultiplier)
    {
        if (!Finite(fraction) || fraction <= 0f || fraction > 0.1f ||
            !Finite(effectiveMaximum) || effectiveMaximum <= 0f ||
            !Finite(targetMultiplier) || targetMultiplier <= 0f)
        {
            return 0f;
        }
        double raw = (double)fraction * effectiveMaximum * targetMultiplier;
        return raw <= float.MaxValue ? (float)raw : 0f;
    }
    internal static bool Finite(float value) => !float.IsNaN(value) && !float.IsInfinity(value);
}
