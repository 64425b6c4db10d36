/*
 * Builds the activity window. Open takes the manager's activity list and may insert a turntable
 * entry and an operator-only value package entry. It then creates one selectable list item per
 * entry and selects the requested one. Selecting an item loads its panel prefab once, caches it by
 * template id and swaps it in for the previous panel. Closing plays the open clip in reverse when
 * it exists and fades the canvas. It then invokes the close callback, restores the world map
 * title, hides the children and adds a DestroyInSeconds component. Panels reach back through
 * CloseHandler and UpdateRedPoint.
 */
using Branevia.DoctorAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActivityView : MonoBehaviour
{
	/// <summary>
	/// One list item per shown activity; an empty list is how Open tells a first call from a repeat
	/// call.
	/// </summary>
	private List<ActivityItemComponent> m_itemList = new List<ActivityItemComponent>();

	/// <summary>
	/// Loaded panels keyed by template id as a string, so each panel prefab is loaded at most once
	/// per view.
	/// </summary>
	private Dictionary<string, ActivityPanelBase> m_panelList = new Dictionary<string, ActivityPanelBase>();

	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private GameObject m_panelGroup;

	[SerializeField]
	private GameObject m_itemPrefab;

	[SerializeField]
	private GameObject m_closeBtn;

	[SerializeField]
	private Text m_title;

	[SerializeField]
	private CanvasGroup m_canvasGroup;

	private ActivityItemComponent m_selectedItem;

	private ActivityPanelBase m_selectedPanel;

	private const string MODAL_ANIM = "panel_in_2";

	/// <summary>
	/// Set by Open; SelectActivityHandler treats a non-null value as opened from the garage.
	/// </summary>
	private Action m_closeCallback;

	public ActivityView()
	{
	}

	/// <summary>
	/// The GameObject argument is unused, which lets ActivityPanelBase.CloseWindow pass null.
	/// </summary>
	public void CloseHandler(GameObject go)
	{
		HSDKManager.DlogCustomEventFlow("activity_close_btn", string.Empty, string.Empty, string.Empty);
		this.HideModal();
	}

	/// <summary>
	/// Example: ActivityID.Share gives "UI/Activity/Share", while an id with no case gives just
	/// "UI/Activity/".
	/// </summary>
	private string GetActivityPanelName(int activityID)
	{
		string str = string.Empty;
		switch ((ActivityID)activityID)
		{
			case ActivityID.DayGift:
			{
				str = "DayGift";
				break;
			}
			case ActivityID.FirstPackage:
			{
				str = "FirstPackage";
				break;
			}
			case ActivityID.FirstCharge:
			{
				str = "FirstCharge";
				break;
			}
			case ActivityID.Share:
			{
				str = "Share";
				break;
			}
			case ActivityID.ChargeRebate:
			{
				str = "ChargeRebate";
				break;
			}
			case ActivityID.TreasureHunt:
			{
				str = "TreasureHunt";
				break;
			}
			case ActivityID.FreeGift:
			{
				str = "FreeGift";
				break;
			}
			case ActivityID.RoyalPackage:
			{
				str = "RoyalPackage";
				break;
			}
			case ActivityID.InviteGiveCar:
			{
				str = "InviteGiveCar";
				break;
			}
			case ActivityID.CoinPackage:
			{
				str = "CoinPackage";
				break;
			}
			case ActivityID.DiamondPackage:
			{
				str = "DiamondPackage";
				break;
			}
			case ActivityID.RelivePackage:
			{
				str = "RelivePackage";
				break;
			}
			case ActivityID.WorthPackage:
			{
				str = "WorthPackage";
				break;
			}
			case ActivityID.FuryPackage:
			{
				str = "FuryPackage";
				break;
			}
			case ActivityID.TurnTable:
			{
				str = "TurnTable";
				break;
			}
		}
		return string.Concat("UI/Activity/", str);
	}

	/// <summary>
	/// Every direct child is hidden at once, then a DestroyInSeconds component with a 0.5 s
	/// duration is added to this object.
	/// </summary>
	private void HideChlid()
	{
		Transform transforms = base.transform;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			transforms.GetChild(i).gameObject.SetActive(false);
		}
		base.gameObject.AddComponent<DestroyInSeconds>().Duration = 0.5f;
	}

	private void HideModal()
	{
		// Unsubscribes first, so a later task-view opening does not run this close a second time.
		HUIManager.Instance.OnTaskViewOpenBefore -= new Action(this.HideModal);
		// Without the clip the window closes at once; this path does not call ShowBuyCarWord,
		// unlike HideModalCR.
		if (this.m_animation == null || this.m_animation.GetClip("panel_in_2") == null)
		{
			this.m_closeCallback.SafeCall();
			if (RRMap.Instance != null && RRMap.Instance.WorldMap != null)
			{
				RRMap.Instance.WorldMap.SetTitleActive(true);
			}
			this.HideChlid();
		}
		else
		{
			// Plays the opening clip backwards from its last frame; the coroutine finishes the
			// close once it stops playing.
			this.m_animation["panel_in_2"].normalizedTime = 1f;
			this.m_animation["panel_in_2"].speed = -1f;
			this.m_animation.Play("panel_in_2");
			base.StartCoroutine(this.HideModalCR());
		}
	}

	private IEnumerator HideModalCR()
	{
		// Also stops waiting if the animation or clip is gone. Alpha drops by 0.1 per frame only
		// while above 0.1, e.g. from 1.0 to about 0.1 in nine frames, then holds.
		while (this.m_animation != null && this.m_animation.GetClip("panel_in_2") != null && this.m_animation.IsPlaying("panel_in_2"))
		{
			if (this.m_canvasGroup.alpha > 0.1f)
			{
				this.m_canvasGroup.alpha -= 0.1f;
			}
			yield return null;
		}
		this.m_closeCallback.SafeCall();
		if (RRMap.Instance != null && RRMap.Instance.WorldMap != null)
		{
			RRMap.Instance.WorldMap.SetTitleActive(true);
			RRMap.Instance.WorldMap.ShowBuyCarWord();
		}
		this.HideChlid();
	}

	private void OnDestroy()
	{
		// Removing a handler that was never added does nothing, so this holds whether or not Open
		// subscribed.
		HUIManager.Instance.OnTaskViewOpenBefore -= new Action(this.HideModal);
	}

	public void Open(ActivityID activityID, Action closeCallcack = null)
	{
		this.m_closeCallback = closeCallcack;
		ActivityManager.instance.CheckRemoveActivity();
		List<ActivityData> activityLists = ActivityManager.instance.ActivityList;
		this.SetTurntableAcivity(activityLists);
		// If the requested activity is absent, the first entry's template id is used instead; with
		// an empty list the id stays as given and no item matches it.
		if (!ActivityManager.instance.HasActivity(activityID) && activityLists.Count > 0)
		{
			activityID = (ActivityID)activityLists[0].templateId;
		}
		// Items are built only on the first call; later calls just select among the existing
		// items.
		if (this.m_itemList.Count <= 0)
		{
			this.OperatorShowWorthPackage();
			for (int i = 0; i < activityLists.Count; i++)
			{
				// Entries with these template ids stay in the list but get no list item.
				if (activityLists[i].templateId == 5 || activityLists[i].templateId == 14 || activityLists[i].templateId == 15 || activityLists[i].templateId == 16 || activityLists[i].templateId == 19 || activityLists[i].templateId == 26 || activityLists[i].templateId == 25)
				{
					continue;
				}
				ActivityItemComponent component = UnityEngine.Object.Instantiate<GameObject>(this.m_itemPrefab).GetComponent<ActivityItemComponent>();
				component.gameObject.SetActive(true);
				TransformUtils.SetParent(component.transform, this.m_itemPrefab.transform.parent);
				component.UpdateActivityInfo(activityLists[i]);
				// The item matching the target id is selected as it is created; all others start
				// deselected.
				if (activityLists[i].templateId != (int)activityID)
				{
					component.SetSelected(false);
				}
				else
				{
					this.SelectActivityHandler(component.gameObject);
				}
				this.m_itemList.Add(component);
				UIEventListener.Get(component.gameObject).onClick = new UIEventListener.VoidDelegate(this.SelectActivityHandler);
				UIEventListener.Get(component.gameObject).AddEventID(EventTriggerType.Drag);
				UIEventListener.Get(component.gameObject).AddEventID(EventTriggerType.EndDrag);
			}
			UIEventListener.Get(this.m_closeBtn).onClick = new UIEventListener.VoidDelegate(this.CloseHandler);
			// Lets HUIManager close this window when a task view is about to open; the handler is
			// removed again in HideModal and OnDestroy.
			HUIManager.Instance.OnTaskViewOpenBefore += new Action(this.HideModal);
			ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.Activity, null);
		}
		else
		{
			for (int j = 0; j < this.m_itemList.Count; j++)
			{
				if (this.m_itemList[j].ActivityInfo.templateId != (int)activityID)
				{
					continue;
				}
				this.SelectActivityHandler(this.m_itemList[j].gameObject);
				break;
			}
		}
	}

	private void OperatorShowWorthPackage()
	{
		// Runs only where the "channel_is_operator" switch is 1 (default 0), and only if no
		// WorthPackage activity exists yet.
		if (HChannelSwitchManager.Channel_GetOrDefault("channel_is_operator", 0) != 1 || ActivityManager.instance.HasActivity(ActivityID.WorthPackage))
		{
			return;
		}
		List<ActivityData> activityDatas = ActivityManager.instance.ActivityList;
		// Locally built entry with template id 18 and a single detail whose resources and price
		// come from fixed values.
		ActivityData item = new ActivityData()
		{
			templateId = 18
		};
		ActivityDetailData[] activityDetailData = new ActivityDetailData[] { new ActivityDetailData() };
		activityDetailData[0].resources = CommodityManager.Instance.GetRedeems(89013);
		activityDetailData[0].price = 89020001;
		item.data = activityDetailData;
		// Position rule: after id 17, or after id 31 when present (it wins), else after id 9, else
		// 1 when a DayGift exists, else 0. A match at index 0 is ignored; e.g. id 31 at index 0
		// and id 9 at index 2 give position 3.
		int pos = 0;
		ActivityData activityData = ActivityManager.instance.GetActivityData(17);
		if (activityData != null)
		{
			int index1 = activityDatas.IndexOf(activityData);
			if (index1 > 0)
			{
				pos = index1 + 1;
			}
		}
		ActivityData activityData1 = ActivityManager.instance.GetActivityData(31);
		if (activityData1 != null)
		{
			int index2 = activityDatas.IndexOf(activityData1);
			if (index2 > 0)
			{
				pos = index2 + 1;
			}
		}
		if (pos == 0)
		{
			ActivityData activityData2 = ActivityManager.instance.GetActivityData(9);
			if (activityData2 != null)
			{
				int index3 = activityDatas.IndexOf(activityData2);
				if (index3 > 0)
				{
					pos = index3 + 1;
				}
			}
		}
		if (pos == 0)
		{
			pos = (!ActivityManager.instance.HasActivity(ActivityID.DayGift) ? 0 : 1);
		}
		activityDatas.Insert(pos, item);
	}

	private void SelectActivityHandler(GameObject go)
	{
		ActivityID activityID;
		ActivityItemComponent component = go.GetComponent<ActivityItemComponent>();
		// Ignores objects without an item component and any click on the already selected item.
		if (component == null || component == this.m_selectedItem)
		{
			return;
		}
		// Template id 1 with no detail data shows a localized tip and leaves the selection
		// unchanged.
		if (component.ActivityInfo.templateId == 1 && component.ActivityInfo.data == null)
		{
			ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("day_gift_net_alert"), null, 1, null);
			return;
		}
		if (this.m_selectedItem != null)
		{
			this.m_selectedItem.SetSelected(false);
			DoctorAudioPlayer doctorAudioPlayer = component.GetComponent<DoctorAudioPlayer>();
			if (doctorAudioPlayer != null)
			{
				doctorAudioPlayer.Play("sfx_ui_entermenu");
			}
		}
		this.m_selectedItem = component;
		this.m_selectedItem.SetSelected(true);
		this.UpdateRedPoint(this.m_selectedItem.ActivityInfo.templateId);
		this.m_title.text = ActivityManager.instance.GetActivityName(this.m_selectedItem.ActivityInfo.templateId);
		// Cached panels are reused; the id is turned into a string to match the keys of
		// m_panelList.
		ActivityPanelBase panel = HDictionaryUtil.GetOrDefault<ActivityPanelBase>(this.m_panelList, this.m_selectedItem.ActivityInfo.templateId.ToString(), null);
		bool isNewPanel = false;
		if (panel == null)
		{
			isNewPanel = true;
			// The panel prefab path comes from the template id; if loading fails panel stays
			// null and the current panel is kept.
			GameObject gameObject = Resourcer.LoadGameObject(this.GetActivityPanelName(this.m_selectedItem.ActivityInfo.templateId), this.m_panelGroup.transform);
			if (gameObject != null)
			{
				panel = gameObject.GetComponent<ActivityPanelBase>();
				panel.Init(this.m_selectedItem.ActivityInfo, this);
				this.m_panelList.Add(this.m_selectedItem.ActivityInfo.templateId.ToString(), panel);
			}
		}
		if (panel == null)
		{
			return;
		}
		// Hide runs before the old panel is deactivated.
		if (this.m_selectedPanel != null)
		{
			this.m_selectedPanel.Hide();
			this.m_selectedPanel.gameObject.SetActive(false);
		}
		this.m_selectedPanel = panel;
		this.m_selectedPanel.gameObject.SetActive(true);
		// Show runs only on first load; a cached panel is just reactivated with its earlier
		// contents.
		if (isNewPanel)
		{
			bool fromGarage = false;
			if (this.m_closeCallback != null)
			{
				fromGarage = true;
			}
			this.m_selectedPanel.Show(fromGarage);
		}
		// Only these five ids log a button event; for any other id the string stays empty and
		// nothing is logged.
		string empty = string.Empty;
		activityID = (ActivityID)this.m_selectedItem.ActivityInfo.templateId;
		switch (activityID)
		{
			case ActivityID.DayGift:
			{
				empty = "day_gift_btn";
				break;
			}
			case ActivityID.FirstPackage:
			{
				empty = "first_package_btn";
				break;
			}
			case ActivityID.ChargeRebate:
			{
				empty = "charge_rebate_btn";
				break;
			}
			case ActivityID.TreasureHunt:
			{
				empty = "treasure_hunt_btn";
				break;
			}
			case ActivityID.RoyalPackage:
			{
				empty = "royal_package_buy_btn";
				break;
			}
		}
		if (!string.IsNullOrEmpty(empty))
		{
			HSDKManager.DlogCustomEventFlow(empty, string.Empty, string.Empty, string.Empty);
		}
	}

	private void SetTurntableAcivity(List<ActivityData> list)
	{
		// Skips when a template id 102 entry already exists, so repeated opens add at most one
		// turntable entry.
		if (list.Find((ActivityData t) => t.templateId == 102) != null)
		{
			return;
		}
		// Needs the Turntable switch open and turntable data that is present and reports itself
		// available.
		if (ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Turntable) && ActivityManager.instance.TurntableData != null && ActivityManager.instance.TurntableData.IsAvaiable())
		{
			ActivityData activityDatum = new ActivityData()
			{
				templateId = 102
			};
			int insertIndex = 0;
			// On iPhone the turntable goes first; elsewhere it goes right after the last entry
			// with id 1, 2, 31 or 17, or at index 1 if none, since insertIndex starts at 0, capped at the
			// list's end.
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				insertIndex = 0;
			}
			else
			{
				// Example: ids [1, 5, 17, 9] give a last match at index 2, so the entry is
				// inserted at 3.
				for (int i = 0; i < list.Count; i++)
				{
					int templateId = list[i].templateId;
					if (templateId == 1 || templateId == 2 || templateId == 31 || templateId == 17)
					{
						insertIndex = Mathf.Max(insertIndex, i);
					}
				}
				insertIndex = Mathf.Min(insertIndex + 1, list.Count);
			}
			list.Insert(insertIndex, activityDatum);
		}
	}

	/// <summary>
	/// Refreshes the first item with this template id, then the manager's overall red-dot state;
	/// when no item matches, nothing happens.
	/// </summary>
	public void UpdateRedPoint(int activityID)
	{
		for (int i = 0; i < this.m_itemList.Count; i++)
		{
			if (this.m_itemList[i].ActivityInfo.templateId == activityID)
			{
				this.m_itemList[i].UpdateRedPoint();
				ActivityManager.instance.RefreshActivityRed();
				break;
			}
		}
	}
}
