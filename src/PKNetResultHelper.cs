/*
 * Requests a PK settlement from the server, ladder or gamble by StaticData.PKType, then shows the
 * out-of-fuel, win or lose UI. Failed requests retry through the coroutine, and after three tries
 * a connection-error modal returns the player to the map.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PKNetResultHelper : MonoBehaviour
{
	#region Private Fields

	int m_tryCount = 0;

	#endregion
	
	#region Private Callbacks

	void Start()
	{
		StartCoroutine(TryForResult());
	}

	#endregion

	#region Private Methods

	IEnumerator TryForResult()
	{
		// The first try waits 0.5 s, and each retry waits 1 s.
		float waitSeconds = (m_tryCount == 0) ? 0.5f : 1f;

		yield return new WaitForSeconds(waitSeconds);
		// Counted before the request so FailResult knows how many tries have run.
		m_tryCount++;

        if (StaticData.PKType == PKType.Ladder)
		{
			HPKManager.instance.PHP_LadderSettlement(HNetGameManager.Instance.RoomID,
                LDResultSucceed,
                LDResultFail);
		}
		else
		{
			HPKManager.instance.PHP_GambleSettlement(HNetGameManager.Instance.RoomID,
                DDResultSucceed,
                DDResultFail);

		}
	}

	#endregion

	#region Success Callbacks

	void LDResultSucceed ()
    {
        ShowResult();
	}

	void LDResultFail ()
    {
        FailResult();
	}

	void DDResultSucceed ()
    {
        ShowResult();
	}

	void DDResultFail ()
    {
        FailResult();
	}

	void ShowResult()
	{
        // Out of fuel takes precedence over win or lose.
        if (HNetGameManager.Instance.CompleteReason == PKCompleteReason.OutOfFuel)
        {
            Resourcer.LoadGameObject("UI/UI_PKOutOfFuel",                
                RRApplication.Instance.UI.IngameUITransform);
            return;
        }

        if (HNetGameManager.Instance.IsWin)
        {
            Resourcer.LoadGameObject("UI/UI_PKWin",                
                RRApplication.Instance.UI.IngameUITransform);
        }
        else
        {
            Resourcer.LoadGameObject("UI/UI_PKLose",                
                RRApplication.Instance.UI.IngameUITransform);
        }
	}

	#endregion

	#region Fail Callbacks

	void FailResult ()
	{
		// Three requests in all: after the third failure m_tryCount is 3, so the modal shows.
		if (m_tryCount < 3)
		{
			StartCoroutine(TryForResult());
		}
		else
		{
			ModalManager.AddModal(TextLocalization.Localize("connect_error"), 
                TextLocalization.Localize("connect_error_content"), ConfirmHandler, 1, null);
		}
	}

	void ConfirmHandler()
	{
		// Network game state is cleared before the map scene loads.
		HNetGameManager.Instance.Clear();
		LoadingManager.LoadScene(EProjectScene.Map, 0f, false);
	}

	#endregion
}
