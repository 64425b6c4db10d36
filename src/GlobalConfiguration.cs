/*
 * Holds tuning values only, with no code of its own, so a number or flag not set in a scene stays
 * zero or false.
 */
using UnityEngine;

/// <summary>
/// Scene-wide gameplay tuning set in the Inspector of the map and race scenes.
/// </summary>
public class GlobalConfiguration : MonoBehaviour
{
    /// <summary>
    /// Header attributes only label groups in the Inspector and change no value.
    /// </summary>
    [Header("Curves")]
    public float BaseCurveForce;
    public float CurveTolerance;
    public float EnemyCurveTolerance;
    public float RainAdditionalCurveFactor;
    public float SnowAdditionalCurveFactor;

    [Header("Drift")]
    public bool DriftOnHardTurn;
    public bool DriftOnTolerance;
    public float DriftSpeedToleranceKPH;
    public float TiltDriftingThreshold;
    public float TiltSteeringThreshold;

    [Header("Input")]
    public float InputFilterWindowDuration;
    public float InputFilterRainAdditionalDuration;
    public float InputFilterSnowAdditionalDuration;

    [Header("Enemies")]
    public bool NoEnemyCars;
    public bool ShowEnemyDebug;
    public Vector2 EnemyActivationDelay;
    public float CollisionDebuffFactor;

    [Header("Props")]
    public bool ShouldLerpProps;
    /// <summary>
    /// Unity serializes this curve field, so an unset one is empty rather than null.
    /// </summary>
    public AnimationCurve PropLerpCurve;

    [Header("Misc")]
    public bool RunOnRails;
    public float SpeedMaskingFactor;
}
