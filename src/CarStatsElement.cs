using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stat bar of the car stats panel. The value lists are indexed by UpgradeType; Type picks
/// this bar's entry.
/// </summary>
public class CarStatsElement : MonoBehaviour
{
	[SerializeField]
	protected UpgradeType Type;
	[SerializeField]
	protected Vector2 MinMax;
	[SerializeField]
	protected Image m_imgBarCar;
	[SerializeField]
	protected Image m_imgBarUpgrade;
	[SerializeField]
	protected Image m_imgBarSelectedUpgrade;
	[SerializeField]
	protected Text m_txtInfo;
	[SerializeField]
	protected Text m_txtSelectedUpgradePercentage;

	protected float m_carValue;
	protected float m_combinedUpgradeValue;
	protected float m_selectedUpgradeValue;
	protected float m_maxUpgradeValue;

	public virtual void SetElement(List<float> p_carValues, List<float> p_upgradeValues, List<float> p_nextUpgradeValues, List<float> p_maxUpgradeValues)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Where p_value lies between p_min and p_max, clamped to 0..1; a reversed range (min above
	/// max) fills more for smaller values.
	/// </summary>
	protected float GetPercentage(float p_value, float p_min, float p_max)
	{
		return Mathf.InverseLerp(p_min, p_max, p_value);
	}
}
