using System;
using UnityEngine;

/// <summary>
/// Fades the scene light between endless-mode laps as the car travels through the lap.
/// </summary>
public class EndlessLapLightFadeController : MonoBehaviour
{
    public void StartFade(EndlessLap p_lap, float p_travelledPercentage)
    {
        throw new NotImplementedException();
    }

    public void DoFadeLight(float p_travelledPercentage)
    {
        throw new NotImplementedException();
    }
}
