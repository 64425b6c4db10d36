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
	private float m_nitroMaxSpeedKPH;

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

	/// <summary>
	/// The brake lights show while the car rolls without accelerating.
	/// </summary>
	public bool IsBrakeLightOn
	{
		get { return !IsAccelerating && m_currentSpeed > 0f; }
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

	/// <summary>
	/// Reads the nitro boost of the car's nitro data: the top speed it adds.
	/// </summary>
	public void UpdateNitroData()
	{
		m_nitroMaxSpeedKPH = m_controller.PropertyManager.GetNitroMaxSpeedKPH();
	}

	/// <summary>
	/// A lasting contact cuts a running nitro short.
	/// </summary>
	public void BreakNitro()
	{
		if (IsNitroOn)
		{
			m_controller.IsNitroOn = false;
			m_controller.OnNitroEnd.SafeCall(m_controller.PropertyManager.RemainingNitroUses);
		}
	}

	/// <summary>
	/// One frame of the engine: nitro raises the top speed, steering and drifting scale the
	/// acceleration, dirt (the reverse engine) brakes, and an empty tank stops accelerating.
	/// </summary>
	public void UpdateEngine()
	{
		bool accelerating = (IsAccelerating || IsNitroOn) && !OutOfFuel;
		float maxSpeedKPH = m_maxSpeedKPH + (IsNitroOn ? m_nitroMaxSpeedKPH : 0f);
		float factor = 1f;
		if (IsDrifting && DriftingAccelFactor > 0f)
			factor = DriftingAccelFactor;
		else if (IsSteering && SteeringAccelFactor > 0f)
			factor = SteeringAccelFactor;
		if (m_reverseEngine.IsAccelerating)
			maxSpeedKPH = Mathf.Min(maxSpeedKPH, m_brakingSpeedThreshold);
		UpdateSpeed(TimeManager.deltaTime, accelerating, maxSpeedKPH, factor);
	}
}
