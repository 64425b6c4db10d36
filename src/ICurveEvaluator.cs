/*
 * Declares sampling of points and tangents along a curve by percent offset, with related state.
 */
using UnityEngine;

public interface ICurveEvaluator
{
    Vector3 GetPointAtCurvePercentOffset(float p_offset);

    Vector3 GetTangentAtCurvePercentOffset(float p_offset);

    Transform GetTransform();

    float GetCurrentPercent();
    BaseCar ReferenceCar { get; }
    bool IsInitialized { get; }
}
