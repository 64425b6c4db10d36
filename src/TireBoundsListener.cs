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

	public void Initialize()
	{
		throw new NotImplementedException();
	}
}
