/*
 * Asset holding slope tuning: downhill and uphill speed values in km/h, ramp-up time, brake force,
 * and an acceleration curve that defaults to linear from 0 to 1.
 */
using UnityEngine;

public class SlopeEngineData : ScriptableObject
{
    //Public Variables

    [Space(10)]
    public float MaxSpeedDownhillKPH = 25f;

    public float MaxSpeedUphillKPH = -25f;

    public float TimeUntilMaxSpeed = 1f;

    [Space(10)]
    public float BrakeForce = 50;

    [Space(10)]
    public AnimationCurve AccelerationCurve = AnimationCurve.Linear(0, 0, 1, 1);
}
