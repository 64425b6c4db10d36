/*
 * Shows the first-recharge reward. Show fills reward counts from the first data entry and sets
 * buttons by activity status: 2 shows a recharge button that jumps to the diamond shop, 1 a claim
 * button, and 3 the claimed state. While the panel is enabled it listens to OnFirstChargeChange to
 * refresh buttons and the red point, and Update scrolls m_content leftward as a marquee.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstChargePanel : ActivityPanelBase
{
	[SerializeField]
	private GameObject m_chargeBtn;

	[SerializeField]
	private GameObject m_drawBtn;

	[SerializeField]
	private GameObject m_hasDrawBtn;

	[SerializeField]
	private Text m_diamondText;

	[SerializeField]
	private Text m_coinText;

	[SerializeField]
	private Text m_itemText;

	[SerializeField]
	private RectTransform m_contentMask;

	[SerializeField]
	private RectTransform m_content;

	private void Start()
	{
		UIEventListener.Get(m_chargeBtn).onClick = ChargeHandler;
		UIEventListener.Get(m_drawBtn).onClick = DrawAwardHandler;
	}

	private void Update()
	{
		Vector3 localPosition = m_content.transform.localPosition;
		localPosition.x -= Time.deltaTime * 80f;
		// The strip moves 80 units per second and restarts at the right once it is fully past the
		// left edge; the threshold is half the mask width plus half the content width.
		float num = m_contentMask.rect.width / 2f + m_content.rect.width / 2f;
		if (localPosition.x <= 0f - num)
		{
			localPosition.x = num;
		}
		m_content.transform.localPosition = localPosition;
	}

	private void OnEnable()
	{
		// The handler is added in OnEnable and removed in OnDisable, so a disabled panel gets no
		// charge updates.
		ActivityManager.instance.OnFirstChargeChange += ChargeChangeHandler;
		m_content.transform.localPosition = Vector3.zero;
	}

	private void OnDisable()
	{
		ActivityManager.instance.OnFirstChargeChange -= ChargeChangeHandler;
	}

	public override void Show(bool fromGarage = false)
	{
		UpdateAward();
		UpdateButton();
	}

	private void UpdateAward()
	{
		if (m_activityInfo.data != null && m_activityInfo.data.Length > 0)
		{
			FreeGiftResource resources = m_activityInfo.data[0].resources;
			// Only positive counts are written; a zero leaves the label's existing text, and only
			// the first item's count is shown.
			if (resources.diamond > 0)
			{
				m_diamondText.text = "x" + resources.diamond;
			}
			if (resources.coin > 0)
			{
				m_coinText.text = "x" + resources.coin;
			}
			if (resources.items != null && resources.items.Length > 0)
			{
				m_itemText.text = "x" + resources.items[0].num;
			}
		}
	}

	private void ChargeChangeHandler()
	{
		UpdateButton();
		UpdateRedPoint();
	}

	private void ChargeHandler(GameObject go)
	{
		HUIManager.Instance.SkipToGameUI(UISkipTpye.DiamondShop);
	}

	private void DrawAwardHandler(GameObject go)
	{
		// The claim request is sent only while the status is 1.
		if (m_activityInfo.status == 1)
		{
			ActivityManager.instance.SendGetActivityAward(HDelegateReference.Build(DrawAwardSucceed), m_activityInfo.templateId);
		}
	}

	private void DrawAwardSucceed()
	{
		// The status is set locally before the refresh so UpdateButton shows the claimed state;
		// rewards are granted and shown only when data exists.
		m_activityInfo.status = 3;
		UpdateButton();
		UpdateRedPoint();
		if (m_activityInfo.data != null && m_activityInfo.data.Length > 0)
		{
			ItemManager.Instance.AddItems(m_activityInfo.data[0].resources);
			HUIManager.Instance.ShowItemRewardsPanel(m_activityInfo.data[0].resources);
		}
	}

	private void UpdateButton()
	{
		m_chargeBtn.gameObject.SetActive(m_activityInfo.status == 2);
		m_drawBtn.gameObject.SetActive(m_activityInfo.status == 1);
		m_hasDrawBtn.gameObject.SetActive(m_activityInfo.status == 3);
	}
}
