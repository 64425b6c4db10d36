using System;

/// <summary>
/// Rubber band key point; RubberBandingManager sorts the list, so points compare by RacePercentage.
/// </summary>
[Serializable]
public class KeyRacePositionPoint : IComparable<KeyRacePositionPoint>
{
    public float RacePercentage;
    public float ExpectedPosition;

    public int CompareTo(KeyRacePositionPoint p_other)
    {
        if (p_other == null)
            return 1;
        return RacePercentage.CompareTo(p_other.RacePercentage);
    }
}
