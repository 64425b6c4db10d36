using System;
using UnityEngine;

/// <summary>
/// Spins the wheels of a car model with the car's speed.
/// </summary>
public class WheelSpinner : MonoBehaviour
{
	public void Initialize(Transform p_model, BaseCar p_car)
	{
		throw new NotImplementedException();
	}
}
