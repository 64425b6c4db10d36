/*
 * Serializable, read-only description of a special event: its id, its city, an optional active
 * date window and an optional link to a parent cup. The events manager reads these getters to
 * decide whether the event is active.
 */
using System;
using UnityEngine;

[Serializable]
internal class SpecialEventData
{
	[SerializeField]
	private string m_name;

	[SerializeField]
	private SpecialEventData.Id m_eventId;

	[SerializeField]
	private string m_eventCityId;

	[SerializeField]
	private bool m_hasActivePeriod;

	[SerializeField]
	private SimpleDateTime m_startDate;

	[SerializeField]
	private SimpleDateTime m_endDate;

	[SerializeField]
	private bool m_isAttachedToCup;

	[SerializeField]
	private string m_parentCupId;

	public string EventName
	{
		get
		{
			return this.m_name;
		}
	}

	public SpecialEventData.Id EventId
	{
		get
		{
			return this.m_eventId;
		}
	}

	public string EventCityId
	{
		get
		{
			return this.m_eventCityId;
		}
	}

	public bool HasActivePeriod
	{
		get
		{
			return this.m_hasActivePeriod;
		}
	}

	/// <summary>
	/// Converted from the stored SimpleDateTime on every read; the dates only matter when
	/// HasActivePeriod is true.
	/// </summary>
	public DateTime StartDate
	{
		get
		{
			return this.m_startDate.GetDateTime();
		}
	}

	public DateTime EndDate
	{
		get
		{
			return this.m_endDate.GetDateTime();
		}
	}

	/// <summary>
	/// When true, the event is active only while ParentCupId equals the current cup id.
	/// </summary>
	public bool IsAttachedToCup
	{
		get
		{
			return this.m_isAttachedToCup;
		}
	}

	public string ParentCupId
	{
		get
		{
			return this.m_parentCupId;
		}
	}

	public enum Id
	{
		ChineseNewYear
	}
}
