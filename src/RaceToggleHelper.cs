/*
 * Toggle callback that deactivates Target each time OnToggle runs, whatever the toggle's state.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaceToggleHelper : MonoBehaviour 
{
	public GameObject Target;

	private Toggle m_toggle;
	
	void Awake()
	{
		m_toggle = gameObject.GetComponent<Toggle>();
	}

	public void OnToggle()
	{
		Target.SetActive(false);
	}
}
