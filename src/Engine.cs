using System;
using UnityEngine;

/// <summary>
/// Speed source of a car: top speed in km/h, seconds from zero to top speed, gear curve and
/// braking force. Speeds are in m/s; the KPH members convert.
/// </summary>
public class Engine
{
	protected const float KPH_TO_MS = 0.2777778f;

	protected float m_maxSpeedKPH;
	protected float m_zeroToMax;
	protected AnimationCurve m_gearCurve;
	protected float m_brakeForce;
	protected float m_currentSpeed;
	protected bool m_isAccelerating;

	public Engine()
	{
	}

	public Engine(float p_maxSpeed, float p_zeroToMax, AnimationCurve p_gearCurve, float p_brakeForce)
	{
		m_maxSpeedKPH = p_maxSpeed;
		m_zeroToMax = p_zeroToMax;
		m_gearCurve = p_gearCurve;
		m_brakeForce = p_brakeForce;
	}

	public float MaxSpeedInKPH { get { return m_maxSpeedKPH; } }

	public virtual float CurrentSpeed { get { return m_currentSpeed; } }

	public float CurrentSpeedKPH { get { return CurrentSpeed / KPH_TO_MS; } }

	public virtual bool IsAccelerating
	{
		get { return m_isAccelerating; }
		set
		{
			bool previous = m_isAccelerating;
			m_isAccelerating = value;
			if (!previous && value)
			{
				RefreshGears();
				OnStartAccelerating();
			}
		}
	}

	// Seconds into the acceleration curve that match the current speed.
	protected float m_gearTime;

	public void OverrideSpeed(float p_speed)
	{
		m_currentSpeed = Mathf.Max(0f, p_speed);
	}

	public void OverrideSpeedKPH(float p_speedKPH)
	{
		OverrideSpeed(p_speedKPH * KPH_TO_MS);
	}

	public void ApplySpeedBostKPH(float p_boostKPH)
	{
		OverrideSpeed(m_currentSpeed + p_boostKPH * KPH_TO_MS);
	}

	/// <summary>
	/// Finds where on the acceleration curve the current speed sits, so accelerating goes on from
	/// this speed instead of from zero.
	/// </summary>
	public void RefreshGears()
	{
		float max = m_maxSpeedKPH * KPH_TO_MS;
		float fraction = max > 0f ? Mathf.Clamp01(m_currentSpeed / max) : 0f;
		const int samples = 50;
		int i = 0;
		while (i < samples && GearValue((float)i / samples) < fraction)
		{
			i++;
		}
		m_gearTime = (float)i / samples * m_zeroToMax;
	}

	/// <summary>
	/// Called after RefreshGears when the accelerator is pressed; engines with more state than the
	/// gear time override it.
	/// </summary>
	protected virtual void OnStartAccelerating()
	{
	}

	/// <summary>
	/// Accelerating follows the gear curve (speed fraction over time fraction, linear without one)
	/// up to p_maxSpeedKPH, reached in zero-to-max seconds; above that maximum, or without
	/// accelerating, the brake force (km/h per second) slows the car.
	/// </summary>
	protected void UpdateSpeed(float p_deltaTime, bool p_accelerating, float p_maxSpeedKPH, float p_accelFactor)
	{
		float max = p_maxSpeedKPH * KPH_TO_MS;
		if (p_accelerating && m_currentSpeed <= max)
		{
			m_gearTime = Mathf.Min(m_gearTime + p_deltaTime * p_accelFactor, m_zeroToMax);
			float target = max * GearValue(m_zeroToMax > 0f ? m_gearTime / m_zeroToMax : 1f);
			m_currentSpeed = Mathf.Min(Mathf.Max(m_currentSpeed, target), max);
		}
		else
		{
			float floor = p_accelerating ? max : 0f;
			m_currentSpeed = Mathf.Max(floor, m_currentSpeed - m_brakeForce * KPH_TO_MS * p_deltaTime);
			if (!p_accelerating)
				RefreshGears();
		}
	}

	private float GearValue(float p_time)
	{
		return m_gearCurve != null && m_gearCurve.length > 0 ? m_gearCurve.Evaluate(p_time) : p_time;
	}
}
