using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Car stats panel of the garage and share views: fills its stat elements for a car id.
/// </summary>
public class CarStatsComponent : MonoBehaviour
{
	/// <summary>
	/// Shows the car's stats at its level (or its top level): each element gets the values of that
	/// level, of the next level (the same when the upgrade is hidden) and of the top level.
	/// </summary>
	public void OnCarModelChange(string p_carId, bool p_showMaxLevel, bool p_hideUpgrade)
	{
		CarUpgradeConfig current = CarUpgradeManager.Instance.GetUpgradeConfig(p_carId);
		CarUpgradeConfig shown = p_showMaxLevel ? CarUpgradeManager.Instance.GetUpgradeConfig(p_carId, current.MaxLevel) : current;
		CarUpgradeConfig next = p_hideUpgrade ? shown : CarUpgradeManager.Instance.GetUpgradeConfig(p_carId, shown.Level + 1) ?? shown;
		CarUpgradeConfig max = CarUpgradeManager.Instance.GetUpgradeConfig(p_carId, current.MaxLevel) ?? shown;
		List<float> values = GetValues(shown);
		foreach (CarStatsElement element in GetComponentsInChildren<CarStatsElement>(true))
		{
			element.SetElement(values, values, GetValues(next), GetValues(max));
		}
	}

	/// <summary>   The level's values, indexed by UpgradeType.   **/
	private static List<float> GetValues(CarUpgradeConfig p_config)
	{
		List<float> values = new List<float>(new float[Enum.GetValues(typeof(UpgradeType)).Length]);
		values[(int)UpgradeType.MaxSpeed] = p_config.MaxSpeed;
		values[(int)UpgradeType.CarAcceleration] = p_config.CarAcceleration;
		values[(int)UpgradeType.Steering] = p_config.Steering;
		values[(int)UpgradeType.NitroMaxSpeed] = p_config.NitroMaxSpeed;
		values[(int)UpgradeType.MaxFuel] = p_config.MaxFuel;
		return values;
	}
}
