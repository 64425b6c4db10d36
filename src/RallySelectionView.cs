/*
 * Builds a horizontal strip of rally entries from the rally configs and highlights the selected
 * one. It shows a lock, entry-fee or next button for the selection and buys entry when the
 * player's coins and diamonds allow it. It then moves on to AI matching, race selection, a score
 * rank view or a weekly rank panel. OnEnable calls SetupRally, which reuses or clones items and
 * then flips the selected item's toggle on, and afterwards positions the scroll strip in a later
 * frame. m_selectIndex is shared between SetupRally and ToggleRally. The button handlers act on
 * StaticData.RallyId, which this class reads but never sets. Arrow visibility is recomputed from
 * the scroll position after every scripted or user scroll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.DoctorAudio;
using com.branevia.retroracers.model.item.game.race;
using UnityEngine;
using UnityEngine.UI;

public class RallySelectionView : MonoBehaviour
{
	/// <summary>
	/// Child 0 of this panel is a template item that stays hidden. Children from index 1 onward
	/// hold one item per rally config, in config order.
	/// </summary>
	[SerializeField]
	private Transform m_rallyPanel;

	[SerializeField]
	private ScrollRect m_scrollRect;

	[SerializeField]
	private GameObject m_nextButton;

	[SerializeField]
	private GameObject m_LockButton;

	[SerializeField]
	private GameObject m_entryButton;

	[SerializeField]
	private GameObject m_arrowLeftButton;

	[SerializeField]
	private GameObject m_arrowRightButton;

	/// <summary>
	/// Filled lazily by ShowWeekRank on first use and then reused.
	/// </summary>
	private RallyWeekRankView m_weekRank;

	[SerializeField]
	private Transform m_rallyRaceView;

	[SerializeField]
	private GameObject m_points;

	[SerializeField]
	private GameObject m_buttons;

	[SerializeField]
	private GameObject m_title;

	[SerializeField]
	private GameObject m_cupBlock;

	[SerializeField]
	private GameObject m_rankButton;

	[SerializeField]
	private GameObject m_helpButton;

	[SerializeField]
	private RallyScoreRankView m_scoreRankView;

	[SerializeField]
	private Text m_lockCondition;

	[SerializeField]
	private GameObject m_openTip;

	[SerializeField]
	private Text m_aiCountTip;

	/// <summary>
	/// Shown together with m_aiCountTip only while ShowAICount runs. SetupRally hides both again.
	/// </summary>
	[SerializeField]
	private GameObject m_aiMask;

	/// <summary>
	/// Index into the rally config list. ToggleRally updates it, and SetupRally reuses it when
	/// called without an argument.
	/// </summary>
	private int m_selectIndex;

	private void Awake()
	{
		UIEventListener.Get(m_nextButton).onClick = OnNextButton;
		UIEventListener.Get(m_entryButton).onClick = OnEntryButtonClicked;
		// Both arrows share one handler, which tells them apart by their GameObject names.
		UIEventListener.Get(m_arrowLeftButton).onClick = OnArrowButtonClicked;
		UIEventListener.Get(m_arrowRightButton).onClick = OnArrowButtonClicked;
		UIEventListener.Get(m_rankButton).onClick = OnRankButton;
		UIEventListener.Get(m_helpButton).onClick = OnHelpButton;
	}

	private void Start()
	{
	}

	private void OnEnable()
	{
		SetupRally();
	}

	/// <summary>
	/// Passing -1 keeps the previous selection. At least one config must exist and m_selectIndex
	/// must be within the list, or the config and child lookups below fail.
	/// </summary>
	public void SetupRally(int p_selectIndex = -1)
	{
		if (p_selectIndex != -1)
		{
			m_selectIndex = p_selectIndex;
		}
		if (m_selectIndex == -1)
		{
			m_selectIndex = 0;
		}
		m_aiMask.SetActive(false);
		m_aiCountTip.gameObject.SetActive(false);
		RallyItemComponent component = m_rallyPanel.GetChild(0).GetComponent<RallyItemComponent>();
		List<RallyConfig> configAll = RallyManager.Instance.GetConfigAll();
		component.gameObject.SetActive(false);
		int i;
		// Item i shows configAll[i - 1], because child 0 is the template. When the panel has too
		// few children, the template is cloned and added to it.
		for (i = 1; i < configAll.Count + 1; i++)
		{
			RallyItemComponent rallyItemComponent;
			if (m_rallyPanel.childCount > i)
			{
				rallyItemComponent = m_rallyPanel.GetChild(i).GetComponent<RallyItemComponent>();
			}
			else
			{
				rallyItemComponent = UnityEngine.Object.Instantiate(component);
				TransformUtils.SetParent(rallyItemComponent.transform, m_rallyPanel);
			}
			rallyItemComponent.gameObject.SetActive(true);
			rallyItemComponent.SetRallyInfo(configAll[i - 1], base.transform, i - 1);
		}
		// Children left over from a longer earlier list are hidden rather than destroyed, so later
		// calls can reuse them.
		while (i < m_rallyPanel.childCount)
		{
			Transform child = m_rallyPanel.GetChild(i);
			child.gameObject.SetActive(false);
			i++;
		}
		bool unlocked = RallyManager.Instance.CheckRallyUnlock(configAll[m_selectIndex].RallyId);
		Toggle toggle;
		if (unlocked)
		{
			toggle = m_rallyPanel.GetChild(m_selectIndex + 1).GetComponent<Toggle>();
		}
		else
		{
			// A locked rally's selectable toggle is the nested "button_locked" child, not the item
			// itself.
			toggle = m_rallyPanel.GetChild(m_selectIndex + 1).Find("button_locked").GetComponent<Toggle>();
		}
		// Toggle.isOn only raises onValueChanged when the value changes. Forcing it off then on
		// makes any listeners run even if this item was already selected.
		toggle.isOn = false;
		toggle.isOn = true;
		StartCoroutine(SetScollRectPos(m_selectIndex, configAll.Count));
		RallyManager.Instance.SendGetRallyOnlineCount();
	}

	private IEnumerator SetScollRectPos(int locationIndex, int totalCount)
	{
		// Defers positioning to a later frame, so the freshly built items exist before their
		// widths are read.
		yield return 10;
		// The first and last items snap straight to the ends of the strip. Only the middle items
		// use the centring calculation.
		if (locationIndex == 0)
		{
			m_scrollRect.horizontalNormalizedPosition = 0f;
			yield break;
		}
		if (locationIndex == totalCount - 1)
		{
			m_scrollRect.horizontalNormalizedPosition = 1f;
			yield break;
		}
		float childWidth = m_scrollRect.content.GetChild(0).GetComponent<LayoutElement>().preferredWidth;
		// The viewport's left inset is subtracted and its right offset added. For example, a
		// screen width of 1280 with offsetMin.x 100 and offsetMax.x -100 gives a mask width of
		// 1080.
		float maskWidth = (float)Screen.width - m_scrollRect.viewport.offsetMin.x + m_scrollRect.viewport.offsetMax.x;
		SetScorllLocation(m_scrollRect.content, maskWidth, childWidth, locationIndex, totalCount);
	}

	private IEnumerator ToggleRaceNextFrame(RaceSelectionComponent p_component, Race p_race)
	{
		yield return new WaitForEndOfFrame();
		p_component.UntoggleRaces();
		p_component.ToggleRace(p_race);
	}

	public void OnSelectRally(int p_selectIndex)
	{
	}

	/// <summary>
	/// Chooses the buttons for one rally. A locked rally shows the lock button and its open
	/// condition. A bought rally shows next. An unbought rally shows the entry button with its fee.
	/// </summary>
	public void ToggleRally(int p_rallyId, int selectIndex)
	{
		m_selectIndex = selectIndex;
		RallyConfig config = RallyManager.Instance.GetConfig(p_rallyId);
		bool unlocked = RallyManager.Instance.CheckRallyUnlock(p_rallyId);
		m_openTip.SetActive(!unlocked);
		if (!unlocked)
		{
			m_LockButton.SetActive(true);
			m_nextButton.SetActive(false);
			m_entryButton.SetActive(false);
			m_lockCondition.text = string.Format(TextLocalization.Localize("rally_open_condition"), RallyManager.Instance.GetRallyOpenConditionDesc(config.OpenConditionType, config.OpenCondtionValue));
		}
		else
		{
			m_LockButton.SetActive(false);
			bool flag2 = RallyManager.Instance.CheckRallyHasBuy(p_rallyId);
			m_nextButton.SetActive(flag2);
			m_entryButton.SetActive(!flag2);
			if (!flag2)
			{
				Image component = m_entryButton.transform.Find("image/text/icon").GetComponent<Image>();
				Text component2 = m_entryButton.transform.Find("image/text").GetComponent<Text>();
				m_nextButton.SetActive(false);
				m_entryButton.SetActive(true);
				// Coins take priority: when both fees are positive, only the coin price is
				// displayed. With neither fee set, the rally is free, so next replaces the entry
				// button.
				if (config.EntryCoins > 0)
				{
					component.sprite = SpriteHelper.LoadSprite("common", "ICON_COIN");
					component2.text = config.EntryCoins.ToString();
				}
				else if (config.EntryDiamonds > 0)
				{
					component.sprite = SpriteHelper.LoadSprite("common", "ICON_DIAMOND");
					component2.text = config.EntryDiamonds.ToString();
				}
				else
				{
					m_nextButton.SetActive(true);
					m_entryButton.SetActive(false);
					component.sprite = SpriteHelper.LoadSprite("common", "ICON_COIN");
					component2.text = "0";
				}
			}
			else
			{
				m_nextButton.SetActive(true);
				m_entryButton.SetActive(false);
			}
		}
	}

	public void PlayInAnimation()
	{
		Animation component = GetComponent<Animation>();
		if (component != null)
		{
			component.Rewind("select_track_in");
			component.Play("select_track_in");
		}
	}

	/// <summary>
	/// Does nothing but log unless a rally id above zero is set. A finished rally opens the score
	/// rank view, a bought one goes to race selection, and otherwise entry is bought first.
	/// </summary>
	public void OnNextButton(GameObject go)
	{
		if (StaticData.RallyId > 0)
		{
			bool hasFinished = RallyManager.Instance.CheckRallyHasFinished(StaticData.RallyId);
			if (hasFinished)
			{
				m_scoreRankView.gameObject.SetActive(true);
				UIAnimationComponent component = m_scoreRankView.GetComponent<UIAnimationComponent>();
				component.PlayForward1x("select_track_in");
				UIAnimationComponent component2 = GetComponent<UIAnimationComponent>();
				component2.PlayBackward1xAndDeactivate("select_track_out");
				m_scoreRankView.Init(StaticData.RallyId, false);
			}
			else
			{
				bool flag2 = RallyManager.Instance.CheckRallyHasBuy(StaticData.RallyId);
				if (flag2)
				{
					GoRaceSelect();
				}
				else
				{
					RallyConfig config = RallyManager.Instance.GetConfig(StaticData.RallyId);
					// Buys only when both the coin and diamond fees are covered. Otherwise the
					// coin shortfall is offered first, and the diamond shortfall when the coins
					// suffice.
					if (CurrencyManager.Instance.GetCoin() >= config.EntryCoins && CurrencyManager.Instance.GetDiamond() >= config.EntryDiamonds)
					{
						RallyManager.Instance.SendBuyRally(StaticData.RallyId, HDelegateReference.Build(BuyAfterGoRace));
					}
					else if (CurrencyManager.Instance.GetCoin() < config.EntryCoins)
					{
						CurrencyManager.Instance.NotEnoughCoin(config.EntryCoins - CurrencyManager.Instance.GetCoin(), delegate(bool success)
						{
							if (success)
							{
								RallyManager.Instance.SendBuyRally(StaticData.RallyId, HDelegateReference.Build(BuyAfterGoRace));
							}
						});
					}
					else
					{
						CurrencyManager.Instance.NotEnoughDiamond(config.EntryDiamonds - CurrencyManager.Instance.GetDiamond(), delegate(bool success)
						{
							if (success)
							{
								RallyManager.Instance.SendBuyRally(StaticData.RallyId, HDelegateReference.Build(BuyAfterGoRace));
							}
						});
					}
				}
			}
		}
		else
		{
			HDebug.Log("please select rally");
		}
	}

	/// <summary>
	/// Uses the same purchase rules as the unbought branch of OnNextButton, but without checking
	/// for a valid rally id.
	/// </summary>
	private void OnEntryButtonClicked(GameObject go)
	{
		RallyConfig config = RallyManager.Instance.GetConfig(StaticData.RallyId);
		if (CurrencyManager.Instance.GetCoin() >= config.EntryCoins && CurrencyManager.Instance.GetDiamond() >= config.EntryDiamonds)
		{
			RallyManager.Instance.SendBuyRally(StaticData.RallyId, HDelegateReference.Build(BuyAfterGoRace));
		}
		else if (CurrencyManager.Instance.GetCoin() < config.EntryCoins)
		{
			CurrencyManager.Instance.NotEnoughCoin(config.EntryCoins - CurrencyManager.Instance.GetCoin(), delegate(bool success)
			{
				if (success)
				{
					RallyManager.Instance.SendBuyRally(StaticData.RallyId, HDelegateReference.Build(BuyAfterGoRace));
				}
			});
		}
		else
		{
			CurrencyManager.Instance.NotEnoughDiamond(config.EntryDiamonds - CurrencyManager.Instance.GetDiamond(), delegate(bool success)
			{
				if (success)
				{
					RallyManager.Instance.SendBuyRally(StaticData.RallyId, HDelegateReference.Build(BuyAfterGoRace));
				}
			});
		}
	}

	private void BuyAfterGoRace()
	{
		// The entry fee checked before buying is paid once the server has the run.
		RallyConfig config = RallyManager.Instance.GetConfig(StaticData.RallyId);
		CurrencyManager.Instance.AddCoin(-config.EntryCoins, false, true);
		CurrencyManager.Instance.AddDiamond(-config.EntryDiamonds, true, true);
		// On success, the match panel replaces this view and the points, buttons, title and cup
		// block are hidden. On failure, only an error modal appears.
		RallyManager.Instance.SendGetAIRally(StaticData.RallyId, delegate(bool sucess)
		{
			if (sucess)
			{
				HUIManager.Instance.ShowPanel("RallyMatchPanel");
				UIAnimationComponent component = GetComponent<UIAnimationComponent>();
				component.PlayBackward1xAndDeactivate("select_track_out");
				m_points.gameObject.SetActive(false);
				m_buttons.gameObject.SetActive(false);
				m_title.gameObject.SetActive(false);
				m_cupBlock.SetActive(false);
			}
			else
			{
				ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("rally_match_player_error"));
			}
		});
	}

	/// <summary>
	/// Counts from 1/19 to 19/19 with a random 0.05 to 0.15 second pause before each step. That
	/// totals roughly 0.95 to 2.85 seconds, plus a final 0.1 seconds, before GoRaceSelect runs.
	/// </summary>
	private IEnumerator ShowAICount()
	{
		m_aiMask.SetActive(true);
		m_aiCountTip.gameObject.SetActive(true);
		for (int i = 0; i < 19; i++)
		{
			float random = UnityEngine.Random.Range(0.05f, 0.15f);
			yield return new WaitForSeconds(random);
			m_aiCountTip.text = string.Format(TextLocalization.Localize("rally_ai_get"), i + 1 + "/" + 19);
		}
		yield return new WaitForSeconds(0.1f);
		m_aiMask.SetActive(false);
		m_aiCountTip.gameObject.SetActive(false);
		GoRaceSelect();
	}

	/// <summary>
	/// Matches the same AI request as BuyAfterGoRace, but on success it slides in the race view
	/// instead of opening the match panel.
	/// </summary>
	private void GoRaceSelect()
	{
		RallyManager.Instance.SendGetAIRally(StaticData.RallyId, delegate(bool sucess)
		{
			if (sucess)
			{
				UIAnimationComponent component = GetComponent<UIAnimationComponent>();
				component.PlayBackward1xAndDeactivate("select_track_out");
				m_rallyRaceView.gameObject.SetActive(true);
				UIAnimationComponent component2 = m_rallyRaceView.GetComponent<UIAnimationComponent>();
				component2.PlayForward1x("select_track_in");
				m_points.gameObject.SetActive(false);
				m_buttons.gameObject.SetActive(false);
				m_title.gameObject.SetActive(false);
				m_cupBlock.SetActive(false);
			}
			else
			{
				ModalManager.AddModal(TextLocalization.Localize("tips"), TextLocalization.Localize("rally_match_player_error"));
			}
		});
	}

	public void OnArrowButtonClicked(GameObject go)
	{
		DoctorAudio.Play("sfx_ui_selectcar");
		// The right arrow passes true because MoveScroll's flag means the content slides left,
		// revealing items further right. Each arrow does nothing once the strip is already at its
		// end.
		if (go.name == "rightArrow")
		{
			if (m_scrollRect.horizontalNormalizedPosition < 1f)
			{
				StartCoroutine(MoveScroll(m_scrollRect, true));
			}
		}
		else if (go.name == "leftArrow" && m_scrollRect.horizontalNormalizedPosition > 0f)
		{
			StartCoroutine(MoveScroll(m_scrollRect, false));
		}
	}

	public void ResetArrowState()
	{
		// The 0.05 and 0.95 margins hide an arrow when the strip is only nearly at an end, not
		// just exactly there.
		m_arrowLeftButton.gameObject.SetActive(m_scrollRect.horizontalNormalizedPosition > 0.05);
		m_arrowRightButton.gameObject.SetActive(m_scrollRect.horizontalNormalizedPosition < 0.95);
	}

	/// <summary>
	/// Computes how far to shift the content so the chosen item lands near the mask centre, where x
	/// = 0 places the middle item there.
	/// </summary>
	private void SetScorllLocation(RectTransform contentRT, float maskWidth, float childWidth, int locationIndex, int totalCount)
	{
		HorizontalLayoutGroup layoutGroup = contentRT.GetComponent<HorizontalLayoutGroup>();
		// Full content width, e.g. 5 items of 200 with spacing 20 and padding 10+10 gives
		// 1000+80+20 = 1100. With a mask of 800, offsetMax = 150 is the furthest the centred content
		// may shift either way.
		float width = childWidth * (float)totalCount + (float)(totalCount - 1) * layoutGroup.spacing + (float)layoutGroup.padding.left + (float)layoutGroup.padding.right;
		float offsetMax = Math.Max(width - maskWidth, 0f) / 2f;
		if (offsetMax == 0f)
		{
			contentRT.localPosition = new Vector3(0f, contentRT.localPosition.y, contentRT.localPosition.z);
			return;
		}
		// For example, with 5 items of width 200 and spacing 20, the middle index is 2. Index 4
		// gives (2 - 4) * 220 = -440, which the clamp limits to -150.
		int middlePos = totalCount / 2;
		float offset = (float)(middlePos - locationIndex) * (childWidth + layoutGroup.spacing);
		// With an even count, no item sits exactly in the middle, so the offset shifts by half a
		// step. For example, 4 items at index 0 give 2 * 220 - 110 = 330.
		if (totalCount % 2 == 0)
		{
			offset = (float)(middlePos - locationIndex) * (childWidth + layoutGroup.spacing) - (childWidth + layoutGroup.spacing) / 2f;
		}
		float x = Mathf.Clamp(offset, offsetMax * -1f, offsetMax);
		contentRT.localPosition = new Vector3(x, contentRT.localPosition.y, contentRT.localPosition.z);
		ResetArrowState();
	}

	/// <summary>
	/// Slides the content by one item width plus spacing over 0.5 seconds. For example, 200 + 20
	/// gives a speed of 440 units per second.
	/// </summary>
	private IEnumerator MoveScroll(ScrollRect p_scorll, bool isLeft)
	{
		yield return null;
		float moveOffset = p_scorll.content.GetChild(0).GetComponent<LayoutElement>().preferredWidth;
		HorizontalLayoutGroup content = p_scorll.content.GetComponent<HorizontalLayoutGroup>();
		moveOffset += content.spacing;
		float totalTime = 0.5f;
		float speed = moveOffset / totalTime;
		if (isLeft)
		{
			speed *= -1f;
		}
		float moveTime = 0f;
		while (moveTime < totalTime)
		{
			float deltaOffsetX = speed * Time.deltaTime;
			// Resets y and z to 0 on every step while x accumulates frame by frame. Because
			// moveTime can overshoot 0.5, the final distance is approximate.
			p_scorll.content.transform.localPosition = new Vector3(p_scorll.content.transform.localPosition.x + deltaOffsetX, 0f, 0f);
			moveTime += Time.deltaTime;
			// Stops early and pins the normalized position once the content reaches an end, so the
			// strip cannot slide past it.
			if (isLeft && p_scorll.horizontalNormalizedPosition >= 1f)
			{
				p_scorll.horizontalNormalizedPosition = 1f;
				break;
			}
			if (!isLeft && p_scorll.horizontalNormalizedPosition <= 0f)
			{
				p_scorll.horizontalNormalizedPosition = 0f;
				break;
			}
			yield return null;
		}
		ResetArrowState();
	}

	/// <summary>
	/// Requests the rank for the rally in StaticData.RallyId. The reply arrives in ShowWeekRank.
	/// </summary>
	private void OnRankButton(GameObject go)
	{
		RallyManager.Instance.SendGetRallyRank(StaticData.RallyId, ShowWeekRank);
	}

	private void OnHelpButton(GameObject go)
	{
		string title = TextLocalization.Localize("rally_rule_title");
		string content = TextLocalization.Localize("rally_rule_content");
		HUIManager.Instance.ShowHelpPanel(title, content);
		DoctorAudio.Play("sfx_ui_entermenu");
	}

	private void ShowWeekRank(RankInfo rankInfo)
	{
		ShowWeekRank(rankInfo, StaticData.RallyId);
	}

	/// <summary>
	/// Opens the weekly rank panel only on first use and keeps it in m_weekRank. If the panel
	/// cannot be obtained, nothing else happens. Otherwise this view plays its exit animation at
	/// double speed while the rank panel and its title animate in.
	/// </summary>
	public void ShowWeekRank(RankInfo rankInfo, int p_rallyId)
	{
		if (m_weekRank == null)
		{
			m_weekRank = HUIManager.Instance.ShowPanel<RallyWeekRankView>("rally_rank_week");
		}
		if (m_weekRank != null)
		{
			GetComponent<UIAnimationComponent>().PlayBackward2xAndDeactivate("select_track_out");
			m_weekRank.gameObject.SetActive(true);
			Transform transform = m_weekRank.transform.Find("titlePanel/title");
			if (transform != null)
			{
				transform.gameObject.SetActive(true);
				transform.GetComponent<UIAnimationComponent>().PlayForward1x("title_in");
			}
			m_weekRank.GetComponent<UIAnimationComponent>().PlayForward1x("select_track_in");
			m_weekRank.Init(rankInfo, p_rallyId);
		}
	}

	/// <summary>
	/// When a world map is present, restoring the header is left to its cup lock check. Otherwise
	/// the title is shown and the cup block hidden directly.
	/// </summary>
	public void CloseAnim()
	{
		if (RRMap.Instance != null && RRMap.Instance.WorldMap != null)
		{
			RRMap.Instance.WorldMap.CheckCupLock();
		}
		else
		{
			m_title.SetActive(true);
			m_cupBlock.SetActive(false);
		}
	}

	/// <summary>
	/// Keeps the arrows in step with scrolling the user does by hand, as well as the scripted moves
	/// that call ResetArrowState themselves.
	/// </summary>
	public void OnScorllValueChange()
	{
		ResetArrowState();
	}
}
