using System;
using UnityEngine;

/// <summary>
/// Fuel of the player car: the tank, the extra fuel from items and buffs, and the losses from
/// collisions and distance.
/// </summary>
public class CarFuelTank
{
	private float m_maxFuel;
	private CarEngine m_engine;
	private int m_extraItemFuel;
	private int m_extraBuffFuel;

	public Action OnFuelLow;
	public Action OnFuelRegain;
	public Action OnOutOfFuel;

	// Meters a car drives on one point of fuel.
	private const float METERS_PER_FUEL = 80f;
	// Points lost on each kind of hit.
	private const float CAR_COLLISION_FUEL = 2f;
	private const float PROP_COLLISION_FUEL = 5f;
	private const float ENDLESS_BACK_COLLISION_FUEL = 1f;
	private const float ENDLESS_LATERAL_COLLISION_FUEL = 2f;
	private const float ENDLESS_FRONT_COLLISION_FUEL = 3f;
	private const float ENDLESS_TOWARD_COLLISION_FUEL = 10f;
	// Below this share of the tank the low-fuel warning is raised.
	private const float LOW_FUEL_SHARE = 0.2f;

	private float m_fuel;
	private bool m_isLow;
	private bool m_isOut;

	public CarFuelTank(float p_maxFuel)
	{
		m_maxFuel = p_maxFuel;
		m_fuel = p_maxFuel;
	}

	// Points of one gauge unit (the "fuel_unit" switch); extra fuel comes in whole units.
	private static float FuelUnit
	{
		get { return HSwitchManager.GetOrDefault("fuel_unit", 10); }
	}

	/// <summary>   The tank's fuel in gauge units.   **/
	public float FuelLevelNumber
	{
		get { return m_fuel / FuelUnit; }
	}

	/// <summary>   Extra units from items and buffs not used yet.   **/
	public int ExtraFuelLevelNumber
	{
		get { return m_extraItemFuel + m_extraBuffFuel; }
	}

	/// <summary>   Whole units left, tank and extra together.   **/
	public int CurrentTotalFuelLevel
	{
		get { return Mathf.CeilToInt(m_fuel / FuelUnit) + ExtraFuelLevelNumber; }
	}

	public void SetEngine(CarEngine p_engine)
	{
		m_engine = p_engine;
	}

	public void SetExtraFuel(int p_itemFuel, int p_buffFuel)
	{
		m_extraItemFuel = p_itemFuel;
		m_extraBuffFuel = p_buffFuel;
	}

	/// <summary>
	/// The car burns fuel by the distance it drives this frame, once the race has started.
	/// </summary>
	public void UpdateFuel()
	{
		if (!RRApplication.Instance.Game.HasGameStarted || m_engine == null)
			return;
		LoseFuel(m_engine.CurrentSpeed * TimeManager.deltaTime / METERS_PER_FUEL);
	}

	/// <summary>   A fuel pickup fills the tank.   **/
	public void RegainFuel()
	{
		RegainFuel(m_maxFuel);
	}

	public void RegainFuel(float p_fuel)
	{
		m_fuel = Mathf.Min(m_maxFuel, m_fuel + p_fuel);
		if (m_fuel > 0f)
			m_isOut = false;
		if (m_fuel >= m_maxFuel * LOW_FUEL_SHARE)
			m_isLow = false;
		OnFuelRegain.SafeCall();
	}

	public void ReliveFullFuel()
	{
		RegainFuel(m_maxFuel);
	}

	/// <summary>   The tutorial's fuel step starts just under the low-fuel mark.   **/
	public void TutorialLowFuel()
	{
		m_fuel = Mathf.Min(m_fuel, m_maxFuel * LOW_FUEL_SHARE * 0.9f);
		LoseFuel(0f);
	}

	public void LoseCarCollisionFuel()
	{
		LoseFuel(CAR_COLLISION_FUEL);
	}

	public void LosePropCollisionFuel()
	{
		LoseFuel(PROP_COLLISION_FUEL);
	}

	public void EndlessLoseDistanceFuel(float p_meters)
	{
		LoseFuel(p_meters / METERS_PER_FUEL);
	}

	public void EndlessLosePropCollisionFuel()
	{
		LoseFuel(PROP_COLLISION_FUEL);
	}

	public void EndlessLoseCarBackCollisionFuel()
	{
		LoseFuel(ENDLESS_BACK_COLLISION_FUEL);
	}

	public void EndlessLoseCarFrontCollisionFuel()
	{
		LoseFuel(ENDLESS_FRONT_COLLISION_FUEL);
	}

	public void EndlessLoseCarLateralCollisionFuel()
	{
		LoseFuel(ENDLESS_LATERAL_COLLISION_FUEL);
	}

	public void EndlessLoseCarTowardCollisionFuel()
	{
		LoseFuel(ENDLESS_TOWARD_COLLISION_FUEL);
	}

	/// <summary>
	/// Burns fuel from the tank; an empty tank takes one extra unit (buff units first, then item
	/// units) before the car runs out. The low-fuel and out-of-fuel events are raised once each.
	/// </summary>
	private void LoseFuel(float p_fuel)
	{
		if (m_isOut)
			return;
		m_fuel -= p_fuel;
		while (m_fuel <= 0f && ExtraFuelLevelNumber > 0)
		{
			if (m_extraBuffFuel > 0)
				m_extraBuffFuel--;
			else
				m_extraItemFuel--;
			m_fuel += FuelUnit;
		}
		if (!m_isLow && m_fuel < m_maxFuel * LOW_FUEL_SHARE && ExtraFuelLevelNumber == 0)
		{
			m_isLow = true;
			OnFuelLow.SafeCall();
		}
		if (m_fuel <= 0f)
		{
			m_fuel = 0f;
			m_isOut = true;
			OnOutOfFuel.SafeCall();
		}
	}
}
