using System;
using UnityEngine;

/// <summary>
/// Shows and hides the nitro flames of a car model.
/// </summary>
public class NitroAnimationController
{
	public NitroAnimationController()
	{
	}

	private GameObject m_flames;

	public bool IsNitroOn { get; private set; }

	/// <summary>   The model's nitro flames, when it has them ("nitro" under the model).   **/
	public void InitNitroAnimation(Transform p_model, bool p_isEnemy)
	{
		Transform flames = p_model.Find("nitro");
		m_flames = flames != null ? flames.gameObject : null;
		SetNitroOn(false);
	}

	public void SetNitroOn(bool p_on)
	{
		IsNitroOn = p_on;
		if (m_flames != null)
			m_flames.SetActive(p_on);
	}
}
