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

	public void OverrideSpeed(float p_speed)
	{
		throw new NotImplementedException();
	}

	public void OverrideSpeedKPH(float p_speedKPH)
	{
		throw new NotImplementedException();
	}

	public void ApplySpeedBostKPH(float p_boostKPH)
	{
		throw new NotImplementedException();
	}

	public void RefreshGears()
	{
		throw new NotImplementedException();
	}

	protected virtual void OnStartAccelerating()
	{
		throw new NotImplementedException();
	}
}
