/*
 * Works with fractions on a repeating 0 to 1 cycle, where a span may wrap past 1 back to 0.
 */
using UnityEngine;

public static class PercentageUtils
{
    public static float GetRelativePercentage(float p_reference, float p_startPercent, float p_endPercent)
    {
        // Unwraps a span that crosses 1, e.g. start 0.8, end 0.2 becomes 0.8 to 1.2; a reference
        // of 0.1 becomes 1.1, giving (1.1 - 0.8) / (1.2 - 0.8) = 0.75.
        if (p_endPercent < p_startPercent)
        {
            p_endPercent += 1;
        }
        if (p_reference < p_startPercent)
        {
            p_reference += 1;
        }
        var t_relativePercentage = (p_reference - p_startPercent) / (p_endPercent - p_startPercent);
        return t_relativePercentage;
    }

    public static bool IsInBetween(float p_reference, float p_startingPercentage, float p_endingPercentage)
    {
        // Only one whole unit is removed, so 1.3 becomes 0.3 but 2.3 stays above 1.
        if (p_startingPercentage > 1)
        {
            p_startingPercentage--;
        }

        if (p_endingPercentage > 1)
        {
            p_endingPercentage--;
        }

        if (p_startingPercentage < p_endingPercentage)
        {
            return (p_reference >= p_startingPercentage && p_reference <= p_endingPercentage);
        }
        else if (p_startingPercentage > p_endingPercentage)
        {
            // goes that starting percentage is approaching one and the ending is always one more, and the reference points needs to be between both numbers to be correct.
			return (p_reference >= p_startingPercentage || p_reference <= p_endingPercentage);
        }
        // Equal bounds match only that exact value.
        return p_reference == p_startingPercentage;
    }

    public static float NormalizeRatio(float p_ratio)
    {
        // Keeps the fractional part, e.g. 2.25 gives 0.25 and -0.25 gives 0.75 because FloorToInt
        // rounds down to -1.
        float t_normalized = p_ratio - Mathf.FloorToInt(p_ratio);
        if (t_normalized < 0)
        {
            t_normalized = 1 - Mathf.Abs(t_normalized);
        }
        return t_normalized;
    }
}
