using UnityEngine;

/// <summary>
/// Driving data of a car (player base data or enemy data). Cars work on copies made with
/// Instantiate, so the asset itself is not changed.
/// </summary>
public class CarData : ScriptableObject
{
    public int CarId;
    public string GroupName;
    public Color GroupColor;

    [Space(10)]
    public float MaxSpeedInKPH;
    public float ZeroToMaxSpeedInSeconds;
    public float SpeedThreshold;
    public AnimationCurve GearCurve;
    public AnimationCurve RPMCurve;

    [Space(10)]
    public float TurningStrength;
    public AnimationCurve TurningCurve;
    public float RelativeCurveForce;
    public float SteeringAccelFactor;
    public float DriftingAccelFactor;

    [Space(10)]
    public float BrakingForce;
    public float LesserBrakingForce;
    public float BrakingSpeedThreshold;

    [Space(10)]
    public float MaxFuel;
    public float BoostMultiplierOnCollisionFromTheBack;
}
