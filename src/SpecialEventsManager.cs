/*
 * Collects every loaded SpecialEventView, binds each to its data from a Resources container, and
 * hides them all. Each CheckActiveEvents call hides the views whose event stopped being active and
 * shows those that became active. An event is active only if it has a date window or a cup link,
 * and it passes every condition it has.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class SpecialEventsManager : MonoBehaviour
{
	private List<SpecialEventView> m_activeEvents;

	private List<SpecialEventView> m_allEvents;

	private void Awake()
	{
		this.m_activeEvents = new List<SpecialEventView>();
		// FindObjectsOfTypeAll also returns inactive objects, so views that start hidden are still
		// collected.
		this.m_allEvents = new List<SpecialEventView>(Resources.FindObjectsOfTypeAll<SpecialEventView>());
		this.PopulateEvents();
	}

	private void PopulateEvents()
	{
		SpecialEventsContainer specialEventsContainer = Resources.Load("SpecialEventsContainer") as SpecialEventsContainer;
		if (specialEventsContainer != null)
		{
			for (int i = 0; i < this.m_allEvents.Count; i++)
			{
				SpecialEventView specialEventView = this.m_allEvents[i];
				// A view without matching data is not initialised but is still hidden.
				SpecialEventData eventData = specialEventsContainer.GetEventData(specialEventView.EventId);
				if (eventData != null)
				{
					specialEventView.Initialize(eventData);
				}
				specialEventView.gameObject.SetActive(false);
			}
		}
		else
		{
			HDebug.LogError("[SpecialEventsManager] Error: cannot find SpecialEventsContainer asset in Resources.");
		}
	}

	internal void CheckActiveEvents(string p_currentCupId)
	{
		// Stale views are removed before new ones are added; ActivateEvents skips views already in
		// the active list, so none is added twice.
		this.ValidateActiveEvents(p_currentCupId);
		this.ActivateEvents(p_currentCupId);
	}

	private void ValidateActiveEvents(string p_currentCupId)
	{
		if (this.m_activeEvents.Count > 0)
		{
			// Walks backwards so RemoveAt does not shift entries not yet visited.
			for (int i = this.m_activeEvents.Count - 1; i >= 0; i--)
			{
				SpecialEventView specialEventView = this.m_activeEvents[i];
				if (!this.CheckIsEventActive(specialEventView.EventData, p_currentCupId))
				{
					specialEventView.gameObject.SetActive(false);
					this.m_activeEvents.RemoveAt(i);
				}
			}
		}
	}

	private void ActivateEvents(string p_currentCupId)
	{
		for (int i = 0; i < this.m_allEvents.Count; i++)
		{
			SpecialEventView specialEventView = this.m_allEvents[i];
			if (this.CheckIsEventActive(specialEventView.EventData, p_currentCupId) && !this.m_activeEvents.Contains(specialEventView))
			{
				specialEventView.gameObject.SetActive(true);
				this.m_activeEvents.Add(specialEventView);
			}
		}
	}

	/// <summary>
	/// Both window bounds are inclusive and compared against local time. Example: a window from day
	/// 1 to day 10 linked to cup "c2" is active on day 5 with current cup "c2", but not on day 11
	/// or with cup "c3". Data with neither a window nor a cup link is never active.
	/// </summary>
	private bool CheckIsEventActive(SpecialEventData p_eventData, string p_currentCupId)
	{
		bool result = false;
		if (p_eventData != null && (p_eventData.HasActivePeriod || p_eventData.IsAttachedToCup))
		{
			result = true;
			if (p_eventData.HasActivePeriod)
			{
				DateTime now = DateTime.Now;
				if (now < p_eventData.StartDate || now > p_eventData.EndDate)
				{
					result = false;
				}
			}
			if (p_eventData.IsAttachedToCup && !p_eventData.ParentCupId.Equals(p_currentCupId))
			{
				result = false;
			}
		}
		return result;
	}
}
