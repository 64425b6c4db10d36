/*
 * Holds a float interval for serialized fields and draws random values from it; the attribute
 * carries inspector limits.
 */
using UnityEngine;

public class MinMaxRangeAttribute : PropertyAttribute
{
    public float MinLimit, MaxLimit;

    public MinMaxRangeAttribute(float p_minLimit, float p_maxLimit)
    {
        MinLimit = p_minLimit;
        MaxLimit = p_maxLimit;
    }
}

[System.Serializable]
public class MinMaxRange
{
    public float RangeStart;
    public float RangeEnd = 1;

    public MinMaxRange(float p_start = 0, float p_end = 1)
    {
        RangeStart = p_start;
        RangeEnd = p_end;
    }

    public float GetRandomValue()
    {
        // Float Random.Range includes both ends, so 0 to 1 can return 1.
        return UnityEngine.Random.Range(RangeStart, RangeEnd);
    }
}
