using System;
using UnityEngine;

/// <summary>
/// Gear changes of the player car; NormalizedRPM follows the car's RPM curve.
/// </summary>
public class GearBox
{
	private AnimationCurve m_rpmCurve;
	private PlayerCar m_car;

	public GearBox(AnimationCurve p_rpmCurve, PlayerCar p_car)
	{
		m_rpmCurve = p_rpmCurve;
		m_car = p_car;
	}

	private const int GEAR_COUNT = 5;

	public int CurrentGear { get; private set; }

	/// <summary>
	/// The RPM inside the current gear: the car's speed fraction is split into equal gears and the
	/// RPM curve (linear without one) maps the place inside the gear.
	/// </summary>
	public float NormalizedRPM
	{
		get
		{
			float inGear = Mathf.Clamp01(m_car.NormalizedSpeed * GEAR_COUNT - (CurrentGear - 1));
			return m_rpmCurve != null && m_rpmCurve.length > 0 ? m_rpmCurve.Evaluate(inGear) : inGear;
		}
	}

	public void Update()
	{
		CurrentGear = Mathf.Clamp(Mathf.FloorToInt(m_car.NormalizedSpeed * GEAR_COUNT) + 1, 1, GEAR_COUNT);
	}
}
