/*
 * Runs a share-for-reward activity panel. A successful share sets status 1 locally so the draw
 * button appears, and the draw button requests the award for the activity's template id. After a
 * successful draw, status becomes 3 and the items are added. A car reward then either closes the
 * window for the garage unlock animation or opens a share-get-car or reward panel, and any other
 * reward opens the reward panel.
 */
using UnityEngine;

public class SharePanel : ActivityPanelBase
{
	[SerializeField]
	private GameObject m_shareBtn;
	[SerializeField]
	private GameObject m_drawBtn;
	[SerializeField]
	private GameObject m_hasDrawBtn;

	private bool m_fromGarage = false;

	// Use this for initialization
	void Start ()
	{
		UIEventListener.Get(m_shareBtn).onClick = ShareHandler;
		UIEventListener.Get(m_drawBtn).onClick = DrawAwardHandler;
	}

	public override void Show(bool fromGarage = false)
	{
		m_fromGarage = fromGarage;
		// 更新 p1.9
		UpdateButton();
	}

	private void ShareHandler(GameObject go)
	{
		HUIManager.Instance.ShowSharePanel(ShareUIType.ShareHappyTime, SendMsg, null);
	}

	void SendMsg(bool isSuceess)
	{
		if (isSuceess == true)
		{
			CurrencyManager.Instance.SetShare();
			// Set locally so UpdateButton swaps the share button for the draw button at once.
			m_activityInfo.status = 1;
			UpdateButton();
			// 红点
			UpdateRedPoint();
		}
	}

	void DrawAwardHandler(GameObject go)
	{
		// Ignores clicks unless the award is ready to draw.
		if (m_activityInfo.status != 1)
		{
			return;
		}

		ActivityManager.instance.SendGetActivityAward(HDelegateReference.Build(DrawAwardSucceed), m_activityInfo.templateId);
	}

	void DrawAwardSucceed()
	{
		m_activityInfo.status = 3;
		UpdateButton();
		// 红点
		UpdateRedPoint();

		if (m_activityInfo.data != null && m_activityInfo.data.Length > 0)
		{
			ItemManager.Instance.AddItems(m_activityInfo.data[0].resources);
			if (m_activityInfo.data[0].resources.cars != null && m_activityInfo.data[0].resources.cars.Length > 0)
			{
				if (m_fromGarage)
				{
					CarConfigManager.Instance.unlockAnimCarId = CarConfigManager.Instance.GetStrId(m_activityInfo.data[0].resources.cars[0].id);
					CloseWindow();
				}
				else
				{
                    if (ShareManager.I.IsShareGetCar())
                    {
                        HUIManager.Instance.ShowShareGetCarPanel(m_activityInfo.data[0].resources.cars[0].id, null);
						return;
                    }
					HUIManager.Instance.ShowItemRewardsPanel(m_activityInfo.data[0].resources);    // p1.9
				}
			}
			else
			{
				HUIManager.Instance.ShowItemRewardsPanel(m_activityInfo.data[0].resources);    // p1.9
			}
		}
	}

	void UpdateButton()
	{
		// Status 2 shows share, 1 shows draw, 3 shows drawn; any other value hides all three.
		m_shareBtn.SetActive(m_activityInfo.status == 2);
		m_drawBtn.SetActive(m_activityInfo.status == 1);
		m_hasDrawBtn.SetActive(m_activityInfo.status == 3);
	}
}
