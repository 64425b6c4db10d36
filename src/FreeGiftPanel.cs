/*
 * Shows a free gift claimed once. Show loads the gift picture from the activity picture URL plus
 * the first entry's icon and sets the buttons from the activity status, 1 for claimable and 3 for
 * claimed. DrawGiftHandler requests the award, and DrawGiftSucceed marks it claimed, grants the
 * resources and opens either the car share panel or the reward panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeGiftPanel : ActivityPanelBase
{
	[SerializeField]
	private RawImage m_giftImage;

	[SerializeField]
	private GameObject m_drawBtn;

	[SerializeField]
	private GameObject m_hasDrawBtn;

	private ActivityDetailData m_freeGiftData;

	private void Start()
	{
		UIEventListener.Get(m_drawBtn).onClick = DrawGiftHandler;
	}

	public override void Show(bool fromGarage = false)
	{
		if (m_activityInfo.data != null && m_activityInfo.data.Length > 0)
		{
			m_freeGiftData = m_activityInfo.data[0];
		}
		if (m_freeGiftData != null)
		{
			// The image stays hidden until the download returns a texture; SetNativeSize then
			// sizes it to that texture.
			m_giftImage.gameObject.SetActive(value: false);
			SpriteHelper.LoadImage(delegate(Texture texture)
			{
				// Checked because the image may be destroyed before the download finishes.
				if (m_giftImage != null && texture != null)
				{
					m_giftImage.gameObject.SetActive(value: true);
					m_giftImage.texture = texture;
					m_giftImage.SetNativeSize();
				}
			}, HClientManager.URL_ACTIVITY_Picture + m_freeGiftData.icon, "Images", cacheEnable: false, writeEnable: true);
		}
		// Any status other than 1 or 3 hides both buttons.
		m_drawBtn.gameObject.SetActive(m_activityInfo.status == 1);
		m_hasDrawBtn.gameObject.SetActive(m_activityInfo.status == 3);
	}

	private void DrawGiftHandler(GameObject go)
	{
		if (m_activityInfo.status == 1)
		{
			ActivityManager.instance.SendGetActivityAward(HDelegateReference.Build(DrawGiftSucceed), m_activityInfo.templateId);
		}
	}

	private void DrawGiftSucceed()
	{
		m_drawBtn.gameObject.SetActive(value: false);
		m_hasDrawBtn.gameObject.SetActive(value: true);
		// Updated locally so a later Show displays the claimed state without a refresh from the
		// server.
		m_activityInfo.status = 3;
		UpdateRedPoint();
		if (m_freeGiftData != null)
		{
			ItemManager.Instance.AddItems(m_freeGiftData.resources, DlogMoneyFlowReason.FreeGift, DlogItemFlowReason.FreeGift);
			// A car reward with sharing enabled opens the share panel instead of the reward panel.
			if (m_freeGiftData.resources.cars != null && m_freeGiftData.resources.cars.Length > 0 && ShareManager.I.IsShareGetCar())
			{
				HUIManager.Instance.ShowShareGetCarPanel(m_freeGiftData.resources.cars[0].id);
			}
			else
			{
				HUIManager.Instance.ShowItemRewardsPanel(m_freeGiftData.resources);
			}
		}
	}
}
