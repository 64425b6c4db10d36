using System;
using UnityEngine;

[Serializable]
public class BakedCurvePoint
{
    /// <summary>
    /// The tangent is stored as given and is not normalized here.
    /// </summary>
    public BakedCurvePoint(int p_idx, Vector3 p_point, Vector3 p_normalizedTangent)
    {
        Index = p_idx;
        Point = p_point;
        TangentDirection = p_normalizedTangent;
    }

    //index of point from the baked curve
    public int Index { get; private set; }
    //coordinate of the point
    public Vector3 Point { get; private set; }
    //Forward Vector
    public Vector3 TangentDirection { get; set; }
    //The curvature value signed for use with direction
    public float CurveValue { get; set; }
    //Vertical Slope Of Curve at Point
    public float VerticalCurveValue { get; set; }
    //Tangent position of the point
    public Vector3 TargetTangent { get; set; }
}
