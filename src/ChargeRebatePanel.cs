/*
 * Panel for a charge rebate activity. Show fills in the activity's start and end dates, adds one
 * rebate row per detail entry and moves the row group down when there are few entries. The charge
 * button logs an event and jumps to the diamond shop. Update scrolls a text line leftward as a
 * marquee that switches between two localized messages each time it leaves the mask.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChargeRebatePanel : ActivityPanelBase
{
	[SerializeField]
	private Text m_activityTime;

	[SerializeField]
	private GameObject m_itemPrefab;

	[SerializeField]
	private GameObject m_chargeBtn;

	[SerializeField]
	private GameObject m_rebatePanel;

	[SerializeField]
	private RectTransform m_contentMask;

	[SerializeField]
	private Text m_content;

	private const int ROLL_COUNT = 2;

	private int m_rollIndex;

	public ChargeRebatePanel()
	{
	}

	private void ChargeHandler(GameObject go)
	{
		HSDKManager.DlogCustomEventFlow("need_charge_rebate_btn", string.Empty, string.Empty, string.Empty);
		HUIManager.Instance.SkipToGameUI(UISkipTpye.DiamondShop, null);
	}

	private void OnEnable()
	{
		// Each time the panel is enabled, the marquee restarts from the center.
		this.m_content.transform.localPosition = Vector3.zero;
	}

	public override void Show(bool fromGarage = false)
	{
		// Dates are converted to local time and shown as year.month.day.
		DateTime dateTime = HTimeManager.instance.ToLocalDateTime(this.m_activityInfo.startTime);
		string str = dateTime.ToString("yyyy.MM.dd");
		DateTime dateTime1 = HTimeManager.instance.ToLocalDateTime(this.m_activityInfo.endTime);
		string str1 = dateTime1.ToString("yyyy.MM.dd");
		this.m_activityTime.text = string.Format(TextLocalization.Localize("chrage_rebate_time"), str, str1);
		if (this.m_activityInfo.data != null)
		{
			for (int i = 0; i < this.m_activityInfo.data.Length; i++)
			{
				CommodityConfig commodity = CommodityManager.Instance.GetCommodity(this.m_activityInfo.data[i].itemId);
				if (commodity != null)
				{
					GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_itemPrefab);
					gameObject.SetActive(true);
					TransformUtils.SetParent(gameObject.transform, this.m_itemPrefab.transform.parent);
					// The original index i is passed, so an entry without a commodity leaves a gap
					// in the indices.
					gameObject.GetComponent<ChargeRebateComponent>().UpdateRebateInfo(this.m_activityInfo.data[i], i);
				}
			}
			// Fewer than five entries moves the group down by (6 - count) × 25, e.g. 3 entries
			// move it 75 units.
			if (this.m_activityInfo.data.Length < 5)
			{
				Vector3 localPosition = this.m_rebatePanel.transform.localPosition;
				localPosition.y = localPosition.y - (float)((6 - this.m_activityInfo.data.Length) * 25);
				this.m_rebatePanel.transform.localPosition = localPosition;
			}
		}
	}

	private void Start()
	{
		UIEventListener.Get(this.m_chargeBtn).onClick = new UIEventListener.VoidDelegate(this.ChargeHandler);
	}

	private void Update()
	{
		Vector3 localPosition = this.m_content.transform.localPosition;
		localPosition.x = localPosition.x - Time.deltaTime * 80f;
		// Threshold is half the mask width plus half the text width; e.g. 400 and 600 give 500, so
		// the text runs from +500 to -500 at 80 units per second.
		float single = this.m_contentMask.rect.width / 2f + this.m_content.preferredWidth / 2f;
		if (localPosition.x <= -single)
		{
			// Index cycles 0, 1 and the key adds 1, so the text alternates between content1 and
			// content2. The width is recomputed for the new text before restarting at the right
			// edge.
			this.m_rollIndex++;
			if (this.m_rollIndex >= 2)
			{
				this.m_rollIndex = 0;
			}
			this.m_content.text = TextLocalization.Localize(string.Concat("charge_rebate_roll_content", this.m_rollIndex + 1));
			single = this.m_contentMask.rect.width / 2f + this.m_content.preferredWidth / 2f;
			localPosition.x = single;
		}
		this.m_content.transform.localPosition = localPosition;
	}
}
