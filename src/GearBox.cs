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

	public float NormalizedRPM
	{
		get { throw new NotImplementedException(); }
	}

	public void Update()
	{
		throw new NotImplementedException();
	}
}
