using System;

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

	public CarFuelTank(float p_maxFuel)
	{
		m_maxFuel = p_maxFuel;
	}

	public float FuelLevelNumber
	{
		get { throw new NotImplementedException(); }
	}

	public int ExtraFuelLevelNumber
	{
		get { throw new NotImplementedException(); }
	}

	public int CurrentTotalFuelLevel
	{
		get { throw new NotImplementedException(); }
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

	public void UpdateFuel()
	{
		throw new NotImplementedException();
	}

	public void RegainFuel()
	{
		throw new NotImplementedException();
	}

	public void RegainFuel(float p_fuel)
	{
		throw new NotImplementedException();
	}

	public void ReliveFullFuel()
	{
		throw new NotImplementedException();
	}

	public void TutorialLowFuel()
	{
		throw new NotImplementedException();
	}

	public void LoseCarCollisionFuel()
	{
		throw new NotImplementedException();
	}

	public void LosePropCollisionFuel()
	{
		throw new NotImplementedException();
	}

	public void EndlessLoseDistanceFuel(float p_meters)
	{
		throw new NotImplementedException();
	}

	public void EndlessLosePropCollisionFuel()
	{
		throw new NotImplementedException();
	}

	public void EndlessLoseCarBackCollisionFuel()
	{
		throw new NotImplementedException();
	}

	public void EndlessLoseCarFrontCollisionFuel()
	{
		throw new NotImplementedException();
	}

	public void EndlessLoseCarLateralCollisionFuel()
	{
		throw new NotImplementedException();
	}

	public void EndlessLoseCarTowardCollisionFuel()
	{
		throw new NotImplementedException();
	}
}
