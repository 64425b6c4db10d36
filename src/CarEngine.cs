using System;
using UnityEngine;

/// <summary>
/// Engine of a racing car. The reverse engine drags the car back while it is on dirt; the nitro
/// engine adds the boost. UpdateEngine reads the state flags once per frame.
/// </summary>
public class CarEngine : Engine
{
	private BaseCar m_controller;
	private NitroEngine m_reverseEngine;
	private DriftFrictionData m_driftFrictionData;
	private SlopeEngineData m_slopeData;
	private float m_brakingSpeedThreshold;
	private float m_lesserBrakingForce;

	public CarEngine(float p_maxSpeed, float p_zeroToMax, AnimationCurve p_gearCurve, float p_brakeForce) :
		base(p_maxSpeed, p_zeroToMax, p_gearCurve, p_brakeForce)
	{
		m_reverseEngine = new NitroEngine(this);
	}

	public BaseCar Controller { get { return m_controller; } }
	public NitroEngine ReverseEngine { get { return m_reverseEngine; } }

	public bool IsNitroOn { get; set; }
	public bool IsDrifting { get; set; }
	public bool IsSteering { get; set; }
	public bool OutOfFuel { get; set; }
	public float SteeringAccelFactor { get; set; }
	public float DriftingAccelFactor { get; set; }

	public bool IsBrakeLightOn
	{
		get { throw new NotImplementedException(); }
	}

	public void SetController(BaseCar p_controller)
	{
		m_controller = p_controller;
	}

	public void SetLesserBrakingValues(float p_speedThreshold, float p_brakingForce)
	{
		m_brakingSpeedThreshold = p_speedThreshold;
		m_lesserBrakingForce = p_brakingForce;
	}

	public void UpdateDriftingData(DriftFrictionData p_data)
	{
		m_driftFrictionData = p_data;
	}

	public void UpdateSlopeData()
	{
		m_slopeData = m_controller.PropertyManager.SlopeData;
	}

	public void UpdateNitroData()
	{
		throw new NotImplementedException();
	}

	public void BreakNitro()
	{
		throw new NotImplementedException();
	}

	public void UpdateEngine()
	{
		throw new NotImplementedException();
	}
}
