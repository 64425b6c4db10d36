using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bakes the spline's child points into a BakedCurve. In endless races (HRaceDataManager.baker) it
/// also maps the running percentage across laps of different lengths.
/// </summary>
[ExecuteInEditMode]
public class MaxCurveBaker : MonoBehaviour, ICurveBaker
{
    // Length of a normal lap, the unit of endless percentages.
    public float normalLapLen;
    // Endless percentages where the tunnel starts and ends.
    public float tunnelStart;
    public float tunnelEnd;

    public BakedCurve Bake(List<Vector3> points, BakedCurvePoint target, bool isCircle)
    {
        throw new NotImplementedException();
    }

    public BakedCurve Bake(Transform p_curveParent, bool isCircle = true)
    {
        throw new NotImplementedException();
    }

    public List<Vector3> GetBakedPoints()
    {
        throw new NotImplementedException();
    }

    public float GetRealTravelledPercentage(float p_percentage)
    {
        throw new NotImplementedException();
    }

    public bool CheckFadeToNextBaker(float p_travelledPercentage, float p_lastFadePercentage)
    {
        throw new NotImplementedException();
    }

    public float GetSlopeAt(float p_percentage)
    {
        throw new NotImplementedException();
    }
}
