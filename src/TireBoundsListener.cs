using System;
using UnityEngine;

/// <summary>
/// Watches the two tire notifiers of a car view and reports (insideCurb, insideDirt) whenever the
/// tires change ground.
/// </summary>
public class TireBoundsListener : MonoBehaviour
{
	[SerializeField]
	private TireNotifier m_leftTireNotifier;
	[SerializeField]
	private TireNotifier m_rightTireNotifier;

	public Action<bool, bool> onTireChanged;

	public TireNotifier LeftTireNotifier { get { return m_leftTireNotifier; } }
	public TireNotifier RightTireNotifier { get { return m_rightTireNotifier; } }

	private bool m_leftWasAtDirt;
	private bool m_rightWasAtDirt;

	public void Initialize()
	{
		m_leftWasAtDirt = m_leftTireNotifier.IsAtDirt;
		m_rightWasAtDirt = m_rightTireNotifier.IsAtDirt;
	}

	/// <summary>   Tells the car when a tire gets onto or off the dirt.   **/
	private void Update()
	{
		bool left = m_leftTireNotifier.IsAtDirt;
		bool right = m_rightTireNotifier.IsAtDirt;
		if (left != m_leftWasAtDirt || right != m_rightWasAtDirt)
		{
			m_leftWasAtDirt = left;
			m_rightWasAtDirt = right;
			onTireChanged.SafeCall(left || right, left || right);
		}
	}
}
