using System;
using UnityEngine;

/// <summary>
/// Car stats panel of the garage and share views: fills its stat elements for a car id.
/// </summary>
public class CarStatsComponent : MonoBehaviour
{
	public void OnCarModelChange(string p_carId, bool p_showMaxLevel, bool p_hideUpgrade)
	{
		throw new NotImplementedException();
	}
}
