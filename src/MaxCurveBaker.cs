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

    // Distance in meters between two baked points.
    private const float BAKE_STEP = 5f;

    private List<Vector3> m_bakedPoints = new List<Vector3>();
    private BakedCurve m_lastCurve;

    /// <summary>
    /// Samples a Catmull-Rom spline through the points every BAKE_STEP meters. A closed curve ends
    /// on its first point again. Each baked point gets its tangent, its signed horizontal turn in
    /// degrees (CurveValue, positive to the right) and its slope in degrees (VerticalCurveValue).
    /// </summary>
    public BakedCurve Bake(List<Vector3> points, BakedCurvePoint target, bool isCircle)
    {
        m_bakedPoints = new List<Vector3>();
        int count = points.Count;
        int segments = isCircle ? count : count - 1;
        for (int i = 0; i < segments; i++)
        {
            Vector3 p0 = points[isCircle ? (i - 1 + count) % count : Mathf.Max(i - 1, 0)];
            Vector3 p1 = points[i];
            Vector3 p2 = points[(i + 1) % count];
            Vector3 p3 = points[isCircle ? (i + 2) % count : Mathf.Min(i + 2, count - 1)];
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(p1, p2) / BAKE_STEP));
            for (int s = 0; s < steps; s++)
            {
                float t = (float)s / steps;
                m_bakedPoints.Add(0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t + (3f * p1 - p0 - 3f * p2 + p3) * t * t * t));
            }
        }
        m_bakedPoints.Add(isCircle ? points[0] : points[count - 1]);

        List<BakedCurvePoint> baked = new List<BakedCurvePoint>(m_bakedPoints.Count);
        int last = m_bakedPoints.Count - 1;
        for (int i = 0; i <= last; i++)
        {
            // On a closed curve the last point is the first one again, so its neighbours wrap.
            Vector3 prev = i > 0 ? m_bakedPoints[i - 1] : (isCircle ? m_bakedPoints[last - 1] : m_bakedPoints[0]);
            Vector3 next = i < last ? m_bakedPoints[i + 1] : (isCircle ? m_bakedPoints[1] : m_bakedPoints[last]);
            Vector3 inDir = m_bakedPoints[i] - prev;
            Vector3 outDir = next - m_bakedPoints[i];
            BakedCurvePoint point = new BakedCurvePoint(i, m_bakedPoints[i], (next - prev).normalized);
            point.CurveValue = Mathf.DeltaAngle(Heading(i > 0 || isCircle ? inDir : outDir), Heading(outDir.sqrMagnitude > 0f ? outDir : inDir));
            Vector3 flat = new Vector3(outDir.x, 0f, outDir.z);
            point.VerticalCurveValue = Mathf.Atan2(outDir.y, flat.magnitude) * Mathf.Rad2Deg;
            point.TargetTangent = m_bakedPoints[i] + point.TangentDirection;
            baked.Add(point);
        }
        m_lastCurve = new BakedCurve(baked, isCircle);
        return m_lastCurve;
    }

    /// <summary>
    /// The active children of the spline object, in name order (p01, p02...), in world space.
    /// </summary>
    public BakedCurve Bake(Transform p_curveParent, bool isCircle = true)
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < p_curveParent.childCount; i++)
        {
            if (p_curveParent.GetChild(i).gameObject.activeSelf)
                children.Add(p_curveParent.GetChild(i));
        }
        children.Sort((a, b) => a.name.CompareTo(b.name));
        List<Vector3> points = children.ConvertAll(c => c.position);
        return Bake(points, null, isCircle);
    }

    public List<Vector3> GetBakedPoints()
    {
        return m_bakedPoints;
    }

    /// <summary>
    /// Endless percentages count normal laps (normalLapLen); the baked curve may be longer or
    /// shorter, so the percentage is rescaled to the baked length.
    /// </summary>
    public float GetRealTravelledPercentage(float p_percentage)
    {
        float length = m_lastCurve.CalculateLinearLength();
        return normalLapLen > 0f && length > 0f ? p_percentage * normalLapLen / length : p_percentage;
    }

    /// <summary>
    /// True once the car has passed a whole lap since the last fade.
    /// </summary>
    public bool CheckFadeToNextBaker(float p_travelledPercentage, float p_lastFadePercentage)
    {
        return Mathf.FloorToInt(GetRealTravelledPercentage(p_travelledPercentage)) > Mathf.FloorToInt(GetRealTravelledPercentage(p_lastFadePercentage));
    }

    public float GetSlopeAt(float p_percentage)
    {
        return m_lastCurve.GetSlopeAt(GetRealTravelledPercentage(p_percentage));
    }

    private static float Heading(Vector3 p_direction)
    {
        return Mathf.Atan2(p_direction.x, p_direction.z) * Mathf.Rad2Deg;
    }
}
