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

	public void InitNitroAnimation(Transform p_model, bool p_isEnemy)
	{
		throw new NotImplementedException();
	}

	public void SetNitroOn(bool p_on)
	{
		throw new NotImplementedException();
	}
}
