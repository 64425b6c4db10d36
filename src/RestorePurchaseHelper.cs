/*
 * Makes the restore-purchase button visible on Start, and logs the boolean passed to
 * OnRestoreCallback.
 */
using UnityEngine;

public class RestorePurchaseHelper : MonoBehaviour 
{
	public GameObject RestorePurchaseButton;
	
	void Start()
	{
		RestorePurchaseButton.SetActive(true);
	}

	public void RestorePurchase()
	{
	}
	
	void OnRestoreCallback(bool p_restored)
	{
		HDebug.Log("[RestorePurchaseHelper] Game restored: " + p_restored);
	}
}
