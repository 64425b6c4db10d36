/*
 * Runs a daily gift grid with one slot per day. InitSlot builds one slot for each entry in
 * m_activityInfo.data, wires a claim or hint click by each day's status, and scrolls the content
 * to the focused row. Update drives two animations each frame: a fixed-speed scroll toward
 * m_targetContentY started by the arrow handlers, and a marquee that alternates two localized
 * lines. Claiming sends an award request whose callback marks the day status 3, grants the reward
 * (doubled for a VIP on the Net platform) and refreshes the slot. It then starts DelayShowAward,
 * which opens the reward or share panel 1.2 seconds later.
 */
using Branevia.DoctorAudio;
using Branevia.HorizonChase.UINavigation.Context;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DayGiftPanel : ActivityPanelBase
{
	/// <summary>
	/// Direction of an arrow-driven scroll: UP lowers the content y toward 0, DOWN raises it toward
	/// m_contentMaxY.
	/// </summary>
	private enum SCROLL_TYPE
	{
		INVALID,
		UP,
		DOWN
	}

	[SerializeField]
	private ScrollRect m_scrollView;

	[SerializeField]
	private GridLayoutGroup m_scrollContent;

	[SerializeField]
	private GameObject m_itemPrefab;

	[SerializeField]
	private GameObject m_upArrow;

	[SerializeField]
	private GameObject m_downArrow;

	[SerializeField]
	private RectTransform m_contentMask;

	[SerializeField]
	private Text m_content;

	[SerializeField]
	private GameObject m_mask;

	[SerializeField]
	private GameObject m_vipBtn;

	/// <summary>
	/// Day number of the claimable slot (status 1), or 0 when none; the claim callback turns it
	/// into an index with m_awardDay - 1.
	/// </summary>
	private int m_awardDay;

	private GameObject m_signEffect;

	private List<DayGiftItemComponent> m_itemList = new List<DayGiftItemComponent>();

	/// <summary>
	/// Largest content y, rows times cell height minus viewport height; arrow scroll targets are
	/// clamped to it.
	/// </summary>
	private float m_contentMaxY;

	/// <summary>
	/// True while Update animates toward m_targetContentY; the arrow handlers ignore clicks while
	/// it is set, so only one animation runs at a time.
	/// </summary>
	private bool m_forceScrollFlag;

	private SCROLL_TYPE m_scrollType;

	private float m_targetContentY;

	private const int ROLL_COUNT = 2;

	/// <summary>
	/// Marquee line now shown, cycling 0 and 1; the localization key uses index + 1.
	/// </summary>
	private int m_rollIndex;

	/// <summary>
	/// Set in OnDestroy so the asynchronous award callback skips UI work on a destroyed panel.
	/// </summary>
	private bool _isDestroyed;

	/// <summary>
	/// Reward actually granted by the last claim, read later by DelayShowAward for the car share
	/// and broadcast decisions.
	/// </summary>
	private FreeGiftResource m_awardInfo;

	private void Start()
	{
		m_scrollView.onValueChanged.AddListener(ScrollHandler);
		UIEventListener.Get(m_upArrow).onClick = ScrollUpHandler;
		UIEventListener.Get(m_downArrow).onClick = ScrollDownHandler;
		UIEventListener.Get(m_vipBtn).onClick = BuyVipHandler;
		UpdateVipBtn();
	}

	private void Update()
	{
		if (m_forceScrollFlag)
		{
			// 500 units per second, so at 60 fps each frame moves about 8.3 units; the sign flips
			// for UP.
			float step = 500f * Time.deltaTime;
			step = ((m_scrollType == SCROLL_TYPE.UP) ? (step * -1f) : step);
			float contentY = m_scrollContent.transform.localPosition.y + step;
			// Clamping assigns the target exactly when overshooting, which lets the equality test
			// below end the animation.
			contentY = ((m_scrollType == SCROLL_TYPE.UP) ? Mathf.Max(contentY, m_targetContentY) : Mathf.Min(contentY, m_targetContentY));
			Vector3 localPosition = m_scrollContent.transform.localPosition;
			localPosition.y = contentY;
			m_scrollContent.transform.localPosition = localPosition;
			if (contentY == m_targetContentY)
			{
				m_forceScrollFlag = false;
			}
		}
		Vector3 localPosition2 = m_content.transform.localPosition;
		localPosition2.x -= Time.deltaTime * 80f;
		// Text leaves the mask once its center is past half the mask width plus half its own
		// width; e.g. mask 400 and text 600 give wrapX 500, so at x <= -500 the next line starts
		// at x = +500.
		float wrapX = m_contentMask.rect.width / 2f + m_content.preferredWidth / 2f;
		if (localPosition2.x <= 0f - wrapX)
		{
			m_rollIndex++;
			if (m_rollIndex >= 2)
			{
				m_rollIndex = 0;
			}
			m_content.text = TextLocalization.Localize("day_gift_roll_content" + (m_rollIndex + 1));
			// Recomputed because the new line has a different preferred width.
			wrapX = m_contentMask.rect.width / 2f + m_content.preferredWidth / 2f;
			localPosition2.x = wrapX;
		}
		m_content.transform.localPosition = localPosition2;
	}

	public override void Show(bool fromGarage = false)
	{
		InitSlot();
		TaskManager.instance.CheckDayGiftTask();
	}

	private void OnEnable()
	{
		// Restarts the marquee from the center each time the panel is enabled.
		m_content.transform.localPosition = Vector3.zero;
	}

	private void InitSlot()
	{
		// focusDay tracks the day the view scrolls to: the claimable day if there is one, otherwise the
		// furthest day that is neither claimable nor in status 2.
		m_awardDay = 0;
		int focusDay = 0;
		ActivityDetailData[] data = m_activityInfo.data;
		if (data != null)
		{
			// The tutorial is tried only when the first day is claimable.
			if (data[0] != null && data[0].status == 1)
			{
				TutorialManager.Instance.TryShowTutorial(HTutorialType.DayGift_Item);
			}
			for (int i = 0; i < data.Length; i++)
			{
				// Each slot is a clone placed beside the prefab under the same parent, keeping its
				// scale and named slot0, slot1 and so on; the claim callback indexes m_itemList
				// and data by the same position.
				GameObject gameObject = UnityEngine.Object.Instantiate(m_itemPrefab);
				gameObject.SetActive(true);
				gameObject.name = $"slot{i}";
				TransformUtils.SetParent(gameObject.transform, m_itemPrefab.transform.parent);
				gameObject.transform.localScale = m_itemPrefab.transform.localScale;
				DayGiftItemComponent component = gameObject.GetComponent<DayGiftItemComponent>();
				component.SetData(data[i]);
				m_itemList.Add(component);
				// If several days had status 1, the last one wins m_awardDay.
				if (data[i].status == 1)
				{
					m_awardDay = data[i].day;
					focusDay = m_awardDay;
					UIEventListener.Get(component.gameObject).onClick = AwardButtonClicked;
				}
				else if (data[i].status == 2)
				{
					UIEventListener.Get(component.gameObject).onClick = ShowTipClicked;
				}
				else if (data[i].day > focusDay)
				{
					focusDay = data[i].day;
				}
				UIEventListener.Get(component.gameObject).AddEventID(EventTriggerType.Drag);
				UIEventListener.Get(component.gameObject).AddEventID(EventTriggerType.EndDrag);
			}
		}
		// The claim callback hides the same area after day 7 is claimed.
		if (focusDay == 7 && m_awardDay == 0)
		{
			m_contentMask.gameObject.SetActive(false);
		}
		// Rows are days divided by columns, rounded up; e.g. 7 days in 3 columns give 3 rows, and
		// with cell height 200 and viewport 400, m_contentMaxY is 200; day 5 gives focusRow
		// ceil(5/3) - 1 = 1 and y = min(200, 200) = 200.
		int constraintCount = Mathf.CeilToInt((float)m_activityInfo.data.Length * 1f / (float)m_scrollContent.constraintCount);
		m_contentMaxY = (float)constraintCount * m_scrollContent.cellSize.y - m_scrollView.GetComponent<RectTransform>().rect.height;
		int focusRow = Mathf.CeilToInt((float)focusDay / (float)m_scrollContent.constraintCount) - 1;
		float rowY = Mathf.Min((float)focusRow * m_scrollContent.cellSize.y, m_contentMaxY);
		Vector3 localPosition = m_scrollContent.transform.localPosition;
		localPosition.y = rowY;
		m_scrollContent.transform.localPosition = localPosition;
		m_upArrow.SetActive(focusRow > 0);
		// focusRow is at most rows - 1, so the down arrow starts visible; ScrollHandler updates
		// both arrows when the scroll position changes.
		m_downArrow.SetActive(focusRow < constraintCount);
	}

	private void ScrollHandler(Vector2 value)
	{
		// Unity's normalized position runs from 1 at the top to 0 at the bottom, so the up arrow
		// hides only at the top and the down arrow at or below 0.1.
		m_upArrow.SetActive(value.y < 1f);
		m_downArrow.SetActive(value.y > 0.1f);
	}

	private void ScrollUpHandler(GameObject go)
	{
		if (!m_forceScrollFlag && !(m_scrollContent.transform.localPosition.y <= 0f))
		{
			m_forceScrollFlag = true;
			m_scrollType = SCROLL_TYPE.UP;
			// Moves half a cell toward the top, not past 0; e.g. y 250 with cell height 200 gives
			// a target of 150.
			m_targetContentY = Mathf.Max(m_scrollContent.transform.localPosition.y - m_scrollContent.cellSize.y / 2f, 0f);
		}
	}

	private void ScrollDownHandler(GameObject go)
	{
		if (!m_forceScrollFlag && !(m_scrollContent.transform.localPosition.y >= m_contentMaxY))
		{
			m_forceScrollFlag = true;
			m_scrollType = SCROLL_TYPE.DOWN;
			// Mirrors ScrollUpHandler, moving half a cell down and capped at m_contentMaxY.
			m_targetContentY = Mathf.Min(m_scrollContent.transform.localPosition.y + m_scrollContent.cellSize.y / 2f, m_contentMaxY);
		}
	}

	private void AwardButtonClicked(GameObject obj)
	{
		// Does nothing without a claimable day; the callback passed to SendGetActivityAward does
		// all local bookkeeping.
		if (m_awardDay > 0 && m_activityInfo != null)
		{
			DoctorAudio.Play("sfx_ui_entermenu");
			ActivityManager.instance.SendGetActivityAward(HDelegateReference.Build(delegate
			{
				HSDKManager.DlogCustomEventFlow("day_gift_draw_btn", string.Empty, string.Empty);
				int num = m_awardDay - 1;
				m_activityInfo.data[num].status = 3;
				// For a VIP on the Net platform a new resource is built: coin, diamond and honor
				// doubled (e.g. 100 coin becomes 200), the first item with its count doubled, and
				// the first car with count 1; otherwise the day's resources are granted as they
				// are.
				if ((int)UserProfilePersistence.Instance.UserProfile.IsVip > 0 && CommodityManager.Instance.Platform == PlatformType.Net)
				{
					m_awardInfo = new FreeGiftResource();
					if (m_activityInfo.data[num].resources.coin > 0)
					{
						m_awardInfo.coin = m_activityInfo.data[num].resources.coin * 2;
					}
					if (m_activityInfo.data[num].resources.diamond > 0)
					{
						m_awardInfo.diamond = m_activityInfo.data[num].resources.diamond * 2;
					}
					if (m_activityInfo.data[num].resources.honor > 0)
					{
						m_awardInfo.honor = m_activityInfo.data[num].resources.honor * 2;
					}
					if (m_activityInfo.data[num].resources.items != null && m_activityInfo.data[num].resources.items.Length > 0)
					{
						m_awardInfo.items = new FreeGiftItem[1]
						{
							new FreeGiftItem
							{
								id = m_activityInfo.data[num].resources.items[0].id,
								num = m_activityInfo.data[num].resources.items[0].num * 2
							}
						};
					}
					if (m_activityInfo.data[num].resources.cars != null && m_activityInfo.data[num].resources.cars.Length > 0)
					{
						m_awardInfo.cars = new FreeGiftItem[1]
						{
							new FreeGiftItem
							{
								id = m_activityInfo.data[num].resources.cars[0].id,
								num = 1
							}
						};
					}
				}
				else
				{
					m_awardInfo = m_activityInfo.data[num].resources;
				}
				ItemManager.Instance.AddItems(m_awardInfo, DlogMoneyFlowReason.DayGift, DlogItemFlowReason.DayGift);
				// The grant and task submissions below run even when the panel is gone or
				// inactive; only the UI steps are skipped.
				if (!_isDestroyed && base.gameObject.activeSelf)
				{
					if (m_awardDay == 7)
					{
						m_contentMask.gameObject.SetActive(false);
					}
					// The effect is parented to the clicked slot and removed by DelayShowAward.
					m_signEffect = HUIManager.Instance.LoadEffect("got", obj.transform);
					StartCoroutine(DelayShowAward(num));
					// Blocks input until DelayShowAward lowers the mask.
					ShowMask(true);
					m_itemList[num].SetData(m_activityInfo.data[num]);
					// Cleared after the index was used, which also lets ShowTipClicked respond
					// again.
					m_awardDay = 0;
					UpdateRedPoint();
				}
				TaskManager.instance.SubmitTask(TaskSubType.DayGift, string.Empty, string.Empty, 1, true);
				TaskManager.instance.SubmitTask(TaskSubType.TomorrowStar, string.Empty, string.Empty, 1, true);
			}, this), base.m_activityInfo.templateId, m_awardDay);
		}
	}

	private System.Collections.IEnumerator DelayShowAward(int index)
	{
		// Waits 1.2 seconds so the effect plays before any panel opens.
		yield return new WaitForSeconds(1.2f);
		ShowMask(false);
		if (m_signEffect != null)
		{
			UnityEngine.Object.Destroy(m_signEffect);
		}
		// A car with sharing enabled takes the share panel first; otherwise a VIP on Net gets the
		// VIP award view, and anyone else the plain reward panel, both given the day's configured
		// resources.
		if (m_awardInfo.cars != null && m_awardInfo.cars.Length > 0 && ShareManager.I.IsShareGetCar())
		{
			HUIManager.Instance.ShowShareGetCarPanel(m_awardInfo.cars[0].id);
		}
		else if ((int)UserProfilePersistence.Instance.UserProfile.IsVip > 0 && CommodityManager.Instance.Platform == PlatformType.Net)
		{
			HUIManager.Instance.ShowDayGiftVipAward(m_activityInfo.data[index].resources);
		}
		else
		{
			HUIManager.Instance.ShowItemRewardsPanel(m_activityInfo.data[index].resources);
		}
		// The car broadcast is sent whichever panel was opened.
		if (m_awardInfo.cars != null && m_awardInfo.cars.Length > 0)
		{
			CarUpgradeConfig upgradeConfig = CarUpgradeManager.Instance.GetUpgradeConfig(m_awardInfo.cars[0].id);
			CarConfig carConfig = CarConfigManager.Instance.GetCarConfig(m_awardInfo.cars[0].id);
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
			dictionary.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Get_Car_Way), BroadcastManager.Instance.GetBroadcastGetCarWayStr(BroadcastGetCarWay.DayGift));
			dictionary.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Star), upgradeConfig.Star.ToString());
			dictionary.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Car_Name), TextLocalization.Localize($"{carConfig.StringID}_name"));
			BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Get_Car, dictionary);
		}
	}

	private void ShowTipClicked(GameObject obj)
	{
		// The hint shows only while no claim is pending.
		if (m_awardDay == 0)
		{
			HHintPanel.Show(TextLocalization.Localize("day_gift_tip"), 3f);
			DoctorAudio.Play("sfx_ui_buttonselect");
		}
	}

	private void UpdateVipBtn()
	{
		// Shown only on the Net platform to a non-VIP user, and only if either VIP switch is open.
		if (CommodityManager.Instance.Platform == PlatformType.Net && (int)UserProfilePersistence.Instance.UserProfile.IsVip <= 0 && (ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Day_Gift_Show_Vip) || ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Day_Gift_Show_Vip_Check)))
		{
			m_vipBtn.SetActive(true);
		}
		else
		{
			m_vipBtn.SetActive(false);
		}
	}

	private void BuyVipHandler(GameObject go)
	{
		// Both paths re-run UpdateVipBtn in their callbacks, so the button hides once the user
		// becomes VIP.
		if (ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Day_Gift_Show_Vip_Check))
		{
			HUIManager.Instance.ShowVipPopupView(delegate
			{
				UpdateVipBtn();
			});
		}
		else
		{
			CommodityManager.Instance.BuyUrgentCommodity(89010008, delegate
			{
				UpdateVipBtn();
			}, true);
		}
	}

	public void ShowMask(bool isShow)
	{
		// The overlay and UI navigation are kept inverse: navigation is off while the mask is up.
		m_mask.SetActive(isShow);
		UINavContextManager.Instance.SetActive(!isShow);
	}

	private void OnDestroy()
	{
		// Stops a pending DelayShowAward; the flag guards the award callback, which is not a
		// coroutine.
		_isDestroyed = true;
		StopAllCoroutines();
	}
}
