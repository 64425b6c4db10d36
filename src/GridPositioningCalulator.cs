using System;

/// <summary>
/// Starting grid: where on the spline and at which lateral offset the car at a grid position starts.
/// </summary>
public class GridPositioningCalulator
{
    public void Initialize()
    {
        throw new NotImplementedException();
    }

    public float GetSplinePercentageForPosition(int p_position)
    {
        throw new NotImplementedException();
    }

    public float GetSplinePercentageForPosition(int p_position, float p_extraPercentage)
    {
        throw new NotImplementedException();
    }

    public float GetLateralOffsetForPosition(int p_position)
    {
        throw new NotImplementedException();
    }
}
