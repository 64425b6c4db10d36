using System;
using UnityEngine;

/// <summary>
/// A date as the inspector edits it; GetDateTime gives it in local time.
/// </summary>
[Serializable]
public class SimpleDateTime
{
	[SerializeField]
	private int m_year = 2000;

	[SerializeField]
	private int m_month = 1;

	[SerializeField]
	private int m_day = 1;

	[SerializeField]
	private int m_hour;

	[SerializeField]
	private int m_minute;

	[SerializeField]
	private int m_second;

	public DateTime GetDateTime()
	{
		return new DateTime(m_year, m_month, m_day, m_hour, m_minute, m_second, DateTimeKind.Local);
	}
}
