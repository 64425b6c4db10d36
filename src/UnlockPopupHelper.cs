/*
 * On game unlock, sends a click with null event data to BackButton; the other handlers are empty.
 */
using UnityEngine;

public class UnlockPopupHelper : MonoBehaviour
{
	public UnityEngine.EventSystems.EventTrigger BackButton;

	public UnlockPopupHelper()
	{
	}

	public void BuyGame()
	{
	}

	private void OnDisable()
	{
	}

	private void OnEnable()
	{
	}

	private void OnGameUnlock()
	{
		this.BackButton.OnPointerClick(null);
	}
}
