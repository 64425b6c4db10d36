using System;
using UnityEngine;

/// <summary>
/// A car's place on the baked curve: travelled percentage (whole part = laps), lap count and the
/// curve's shape where the car is.
/// </summary>
public class CurvePosition : MonoBehaviour, ICurveEvaluator
{
    public Action<int> onLapChange;

    public BaseCar ReferenceCar { get; set; }
    public bool IsInitialized { get; private set; }
    public float StartingOffset { get; private set; }
    public float TravelledPercentage { get; private set; }
    public float CurrentPercent { get; private set; }
    public int CurrentLap { get; private set; }

    public static float LoopDistance(float p_from, float p_to)
    {
        throw new NotImplementedException();
    }

    public void Initialize(float p_startPercentage, GameObject p_minimapPrefab)
    {
        throw new NotImplementedException();
    }

    public float DistanceInMeters(float p_percentage)
    {
        throw new NotImplementedException();
    }

    public void ForceMirrorTravelled(float p_travelledPercentage)
    {
        throw new NotImplementedException();
    }

    public float GetCurrentCurvatureHorizontal()
    {
        throw new NotImplementedException();
    }

    public float GetCurrentSlope()
    {
        throw new NotImplementedException();
    }

    public float GetSlopeAt(float p_percentage)
    {
        throw new NotImplementedException();
    }

    public Vector3 GetPointAtCurvePercentOffset(float p_offset)
    {
        throw new NotImplementedException();
    }

    public Vector3 GetTangentAtCurvePercentOffset(float p_offset)
    {
        throw new NotImplementedException();
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public float GetCurrentPercent()
    {
        return CurrentPercent;
    }
}
