using UnityEngine;

/// <summary>
/// Drift friction tuning handed to the car engine (PlayerCar.cs:101). No game code reads a field
/// of it directly.
/// </summary>
public class DriftFrictionData : ScriptableObject
{
}
