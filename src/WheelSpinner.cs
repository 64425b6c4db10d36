using System;
using UnityEngine;

/// <summary>
/// Spins the wheels of a car model with the car's speed.
/// </summary>
public class WheelSpinner : MonoBehaviour
{
	// Wheel radius in meters.
	private const float WHEEL_RADIUS = 0.35f;

	private BaseCar m_car;

	public Transform Model { get; private set; }
	/// <summary>   Degrees the wheels turned so far.   **/
	public float Angle { get; private set; }

	public void Initialize(Transform p_model, BaseCar p_car)
	{
		Model = p_model;
		m_car = p_car;
	}

	/// <summary>   The wheels turn with the car's speed.   **/
	private void Update()
	{
		if (m_car != null)
			Angle = Mathf.Repeat(Angle + m_car.CurrentSpeed * TimeManager.deltaTime / WHEEL_RADIUS * Mathf.Rad2Deg, 360f);
	}
}
