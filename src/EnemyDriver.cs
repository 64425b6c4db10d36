using System;
using UnityEngine;

/// <summary>
/// AI of an enemy car: hovers over the track, blocks the player, passes the car in front, and
/// balances its speed over track distance and laps. Enabled once the car's collision delay ends.
/// </summary>
public class EnemyDriver : MonoBehaviour
{
	public enum State
	{
		Driving,
		Hovering,
		Blocking,
		Passing,
	}

	private EnemyCar m_controller;
	private EnemyDriverData m_data;

	public BaseCar CarInFront { get; set; }

	public State CurrentState
	{
		get { throw new NotImplementedException(); }
	}

	public void SetController(EnemyCar p_car)
	{
		m_controller = p_car;
	}

	public void SetData(EnemyDriverData p_data)
	{
		m_data = p_data;
	}

	public float GetSpeedMultiplier()
	{
		throw new NotImplementedException();
	}

	public void RecalculateHoverTimer()
	{
		throw new NotImplementedException();
	}
}
