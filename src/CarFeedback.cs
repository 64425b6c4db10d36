using UnityEngine;

/// <summary>
/// Sits under a car view; BaseCar hands it the engine speed (m/s) every frame.
/// </summary>
public class CarFeedback : MonoBehaviour
{
	public float Speed { get; set; }
}
