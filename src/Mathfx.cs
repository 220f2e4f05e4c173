using System;

/// <summary>
/// Rounding to significant figures, for money and sizes shown to the player.
/// </summary>
public static class Mathfx
{
    /// <summary>
    /// Rounds to the given number of significant figures, e.g. 1234.7 at 3 gives 1230.
    /// </summary>
    public static float RoundSignificant(float value, int significantDigits)
    {
        return RoundSignificantFraction(value, 1f, significantDigits);
    }

    /// <summary>
    /// Rounds to a multiple of fraction times the unit of the last significant figure, e.g. 1234
    /// with fraction 0.5 at 2 figures rounds to a multiple of 50, giving 1250. Halves round away
    /// from zero.
    /// </summary>
    public static float RoundSignificantFraction(float value, float fraction, int significantDigits)
    {
        if (value == 0)
            return 0;

        int magnitude = (int)Math.Floor(Math.Log10(Math.Abs(value))) + 1;
        double step = Math.Pow(10, magnitude - significantDigits) * fraction;
        return (float)(Math.Round(value / step, MidpointRounding.AwayFromZero) * step);
    }
}
