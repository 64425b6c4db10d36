using System;
using UnityEngine;

public class WeatherEventDispatcher : MonoBehaviour
{
    public void FadeOutRain(float p_duration)
    {
        throw new NotImplementedException();
    }

    public void FadeOutSnow(float p_duration)
    {
        throw new NotImplementedException();
    }
}
