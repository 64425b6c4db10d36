using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Car stats panel of the garage and share views: fills its stat elements for a car id.
/// </summary>
public class CarStatsComponent : MonoBehaviour
{
	[SerializeField]
	CarStatsElement[] m_elements;
	[SerializeField]
	MaxSpeedCarStatsElement m_maxSpeedElement;

	/// <summary>
	/// The car's own values, its upgrade at the player's level (or at the max level), the next
	/// level's (the same when p_hideUpgrade or at the max) and the max level's.
	/// </summary>
	public void OnCarModelChange(string p_carId, bool p_showMaxLevel, bool p_hideUpgrade)
	{
		CarModel l_model = GameItemContainer.Instance.GetGameItem<CarModel>(p_carId);
		CarUpgradeConfig l_levelOne = CarUpgradeManager.Instance.GetUpgradeConfig(p_carId, 1);
		if (l_model == null || l_levelOne == null)
		{
			return;
		}
		int l_level = p_showMaxLevel ? l_levelOne.MaxLevel : CarUpgradeManager.Instance.GetPlayerCarLevel(p_carId);
		int l_nextLevel = p_hideUpgrade ? l_level : Mathf.Min(l_level + 1, l_levelOne.MaxLevel);

		List<float> l_carValues = new List<float>(new float[System.Enum.GetValues(typeof(UpgradeType)).Length]);
		l_carValues[(int)UpgradeType.MaxSpeed] = l_model.MaxSpeedInKPH;
		l_carValues[(int)UpgradeType.CarAcceleration] = l_model.ZeroToMaxSpeedInSeconds;
		l_carValues[(int)UpgradeType.Steering] = l_model.TurningStrength;
		l_carValues[(int)UpgradeType.MaxFuel] = l_model.TankCapacity;
		List<float> l_upgradeValues = CarUpgradeManager.Instance.GetCarUpgradeProperty(p_carId, l_level);
		List<float> l_nextUpgradeValues = CarUpgradeManager.Instance.GetCarUpgradeProperty(p_carId, l_nextLevel);
		List<float> l_maxUpgradeValues = CarUpgradeManager.Instance.GetMaxLevelCarUpgradeProperty(p_carId);

		for (int i = 0; i < m_elements.Length; i++)
		{
			m_elements[i].SetElement(l_carValues, l_upgradeValues, l_nextUpgradeValues, l_maxUpgradeValues);
		}
		m_maxSpeedElement.SetElement(l_carValues, l_upgradeValues, l_nextUpgradeValues, l_maxUpgradeValues);
		// The shown top speed is the masked one that the player's rating also counts.
		m_maxSpeedElement.SetSpeedElement(CarUpgradeManager.Instance.GetMaskedCarSpeed(l_model, l_level), CarUpgradeManager.Instance.GetMaskedCarSpeed(l_model, l_nextLevel));
	}
}
