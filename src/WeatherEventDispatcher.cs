/*
 * Holds rain and snow strengths that start at 1 and, once a fade-out is requested, fall linearly
 * to 0 in Update.
 */
using System;
using UnityEngine;

public class WeatherEventDispatcher : MonoBehaviour
{
    // Strength of the rain and snow effects, 0 to 1; they show at full strength until faded out.
    private float m_rain = 1f;
    private float m_snow = 1f;

    public float RainIntensity { get { return m_rain; } }
    public float SnowIntensity { get { return m_snow; } }

    private float m_rainFadeSpeed;
    private float m_snowFadeSpeed;

    public void FadeOutRain(float p_duration)
    {
        // The speed is strength per second: a 2-second duration gives 0.5. A zero or negative
        // duration empties it on the next frame.
        m_rainFadeSpeed = p_duration > 0f ? 1f / p_duration : float.MaxValue;
    }

    public void FadeOutSnow(float p_duration)
    {
        m_snowFadeSpeed = p_duration > 0f ? 1f / p_duration : float.MaxValue;
    }

    private void Update()
    {
        // Clamped so the strength stops at 0.
        m_rain = Mathf.Max(0f, m_rain - m_rainFadeSpeed * Time.deltaTime);
        m_snow = Mathf.Max(0f, m_snow - m_snowFadeSpeed * Time.deltaTime);
    }
}
