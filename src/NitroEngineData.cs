using UnityEngine;

/// <summary>
/// Nitro tuning: a boost raises max speed by MaxSpeedBuffInKPH over ZeroToMaxBuffInSeconds and
/// lasts NitroDuration.
/// </summary>
public class NitroEngineData : ScriptableObject
{
    [Space(10)]
    public AnimationCurve AccelerationCurve;

    [Space(10)]
    public float MaxSpeedBuffInKPH;
    public float MaxSpeedWhileUsingBoost;
    public float ZeroToMaxBuffInSeconds;
    public float StabilizationSpeed;

    [Space(10)]
    public float NitroDuration;
    public int NumberOfUses;
}
