/*
 * Holds inspector-assigned references for free-to-play features: a receipt validator object, an
 * event trigger, and lists of free cup, city and race names.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Manager that hold various F2P related modules
/// </summary>
class F2PManager : MonoBehaviour
{
	#region Inspector Variables

	[SerializeField]
	private GameObject IOSReceiptValidatorGO;

	[SerializeField]
	private EventTrigger m_callTrigger;

	[SerializeField]
	private List<string> m_freeCups;

	[SerializeField]
	private List<string> m_freeCities;

	[SerializeField]
	private List<string> m_freeRaces;


	#endregion
}
