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

	/// <summary>
	/// The bars fill by where this stat's value lies in MinMax: the car's own, with its upgrades,
	/// and with the next upgrade; the text shows the value and the gain of the next upgrade.
	/// </summary>
	public virtual void SetElement(List<float> p_carValues, List<float> p_upgradeValues, List<float> p_nextUpgradeValues, List<float> p_maxUpgradeValues)
	{
		m_carValue = p_carValues[(int)Type];
		m_combinedUpgradeValue = p_upgradeValues[(int)Type];
		m_selectedUpgradeValue = p_nextUpgradeValues[(int)Type];
		m_maxUpgradeValue = p_maxUpgradeValues[(int)Type];
		m_imgBarCar.fillAmount = GetPercentage(m_carValue, MinMax.x, MinMax.y);
		m_imgBarUpgrade.fillAmount = GetPercentage(m_combinedUpgradeValue, MinMax.x, MinMax.y);
		m_imgBarSelectedUpgrade.fillAmount = GetPercentage(m_selectedUpgradeValue, MinMax.x, MinMax.y);
		m_txtInfo.text = m_combinedUpgradeValue.ToString("0.#");
		float gain = m_selectedUpgradeValue - m_combinedUpgradeValue;
		m_txtSelectedUpgradePercentage.gameObject.SetActive(gain > 0f);
		m_txtSelectedUpgradePercentage.text = "+" + gain.ToString("0.#");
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
