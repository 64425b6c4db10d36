/*
 * Asset of off-track tuning: an acceleration curve, a maximum speed debuff in km/h, and the
 * seconds taken to reach that debuff.
 */
using UnityEngine;

public class TerrainFrictionData : ScriptableObject
{
    //Public Variables

    [Space(10)]
    public AnimationCurve AccelerationCurve;

    [Space(10)]
    public float MaxSpeedDebuffInKPH = 500;

    public float ZeroToMaxDebuffInSeconds = 6f;

    [Tooltip("How fast does the debuff goes down to 0 after the player returns to the track, In km/h/s")]
    public float StabilizationSpeed = 50;
}
