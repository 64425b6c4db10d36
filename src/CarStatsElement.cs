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
	/// The bars show the car's value with its upgrade, the next level's and the max level's; the
	/// text is the value and the next level's gain.
	/// </summary>
	public virtual void SetElement(List<float> p_carValues, List<float> p_upgradeValues, List<float> p_nextUpgradeValues, List<float> p_maxUpgradeValues)
	{
		int l_index = (int)Type;
		m_carValue = p_carValues[l_index];
		m_combinedUpgradeValue = m_carValue + p_upgradeValues[l_index];
		m_selectedUpgradeValue = m_carValue + p_nextUpgradeValues[l_index];
		m_maxUpgradeValue = m_carValue + p_maxUpgradeValues[l_index];

		m_imgBarCar.fillAmount = GetPercentage(m_carValue, MinMax.x, MinMax.y);
		m_imgBarUpgrade.fillAmount = GetPercentage(m_combinedUpgradeValue, MinMax.x, MinMax.y);
		m_imgBarSelectedUpgrade.fillAmount = GetPercentage(m_selectedUpgradeValue, MinMax.x, MinMax.y);

		float l_gain = m_selectedUpgradeValue - m_combinedUpgradeValue;
		m_txtInfo.text = m_combinedUpgradeValue.ToString("0.##");
		m_txtSelectedUpgradePercentage.gameObject.SetActive(l_gain > 0f);
		m_txtSelectedUpgradePercentage.text = "+" + l_gain.ToString("0.##");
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
