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

    private BakedCurve Curve
    {
        get { return RRApplication.Instance.Spline.LastBakedCurve; }
    }

    private float FinishLine
    {
        get { return RRApplication.Instance.RaceDataManager.Data.FinishLinePercentage; }
    }

    /// <summary>
    /// Distance forward from one curve percentage to another round the loop, so from 0.95 to 0.05
    /// is 0.1.
    /// </summary>
    public static float LoopDistance(float p_from, float p_to)
    {
        return Mathf.Repeat(p_to - p_from, 1f);
    }

    /// <summary>
    /// Places the car at a curve percentage and shows it on the minimap with the given marker. The
    /// travelled percentage counts from the finish line: a car on the grid behind the line starts
    /// just below 0 and has done no lap yet.
    /// </summary>
    public void Initialize(float p_startPercentage, GameObject p_minimapPrefab)
    {
        float start = Mathf.Repeat(p_startPercentage, 1f);
        float fromLine = Mathf.Repeat(start - FinishLine, 1f);
        TravelledPercentage = fromLine >= 0.5f ? fromLine - 1f : fromLine;
        // The travelled percentage at the start: what the car has driven is counted from it.
        StartingOffset = TravelledPercentage;
        CurrentPercent = start;
        CurrentLap = 0;
        IsInitialized = true;
        MinimapController minimap = FindObjectOfType<MinimapController>();
        if (minimap != null && p_minimapPrefab != null)
            minimap.RegisterEvaluator(this, p_minimapPrefab, ReferenceCar != null && ReferenceCar.IsPlayer);
    }

    public float DistanceInMeters(float p_percentage)
    {
        return p_percentage * Curve.CalculateLinearLength();
    }

    public void ForceMirrorTravelled(float p_travelledPercentage)
    {
        TravelledPercentage = p_travelledPercentage;
        UpdatePercent();
    }

    public float GetCurrentCurvatureHorizontal()
    {
        return Curve.GetCurvatureAt(CurrentPercent);
    }

    public float GetCurrentSlope()
    {
        return Curve.GetSlopeAt(CurrentPercent);
    }

    public float GetSlopeAt(float p_percentage)
    {
        return Curve.GetSlopeAt(p_percentage);
    }

    public Vector3 GetPointAtCurvePercentOffset(float p_offset)
    {
        return Curve.GetPositionAt(CurrentPercent + p_offset);
    }

    public Vector3 GetTangentAtCurvePercentOffset(float p_offset)
    {
        return Curve.GetTangentAt(CurrentPercent + p_offset);
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public float GetCurrentPercent()
    {
        return CurrentPercent;
    }

    /// <summary>
    /// Moves the car along the curve by its speed. The lap count is the number of times the car
    /// crossed the finish line after the start, and each new lap is announced once.
    /// </summary>
    private void Update()
    {
        if (!IsInitialized || ReferenceCar == null || ReferenceCar.CarEngine == null)
            return;
        float length = Curve.CalculateLinearLength();
        if (length <= 0f)
            return;
        TravelledPercentage += ReferenceCar.CurrentSpeed * TimeManager.deltaTime / length;
        UpdatePercent();
    }

    private void UpdatePercent()
    {
        CurrentPercent = Mathf.Repeat(FinishLine + TravelledPercentage, 1f);
        int lap = Mathf.Max(0, Mathf.FloorToInt(TravelledPercentage));
        if (lap != CurrentLap)
        {
            CurrentLap = lap;
            onLapChange.SafeCall(lap);
        }
    }
}
