using System;

/// <summary>
/// RPM of the player car for the HUD rev counter, in 0..1.
/// </summary>
public class RPMHelper
{
	private PlayerCar m_car;

	public RPMHelper(PlayerCar p_car)
	{
		m_car = p_car;
	}

	public float GetRPM()
	{
		return m_car.GearBox.NormalizedRPM;
	}
}
