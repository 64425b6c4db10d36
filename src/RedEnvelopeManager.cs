/*
 * Singleton keeping daily counters in the user profile for coins and red envelopes taken. Each
 * counter restarts after midnight and is checked against its daily cap. IsOpen reports whether the
 * RedEnvelope channel switch is open.
 */
using System;
using UnityEngine;

public class RedEnvelopeManager
{
	private const int Got_Coin_Max_Count = 1000;

	private const int Got_RedEnvelope_Max_Count = 3;

    public const float RedEnvelopeRate = 0.1f;

    private static RedEnvelopeManager m_instance = new RedEnvelopeManager();

	public static RedEnvelopeManager Instance
	{
		get
		{
			return m_instance;
		}
	}

	public RedEnvelopeManager()
	{
		if (m_instance != null)
		{
			HDebug.LogError("Please Call instance to get CarIDConfig");
		}
		else
		{
			this.Init();
		}
	}

	private void Init()
	{
	}

	public bool IsOpen()
	{
		return ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.RedEnvelope);
    }

	/// <summary>
	/// A last-take time after today's midnight continues today's count; otherwise the count
	/// restarts at 1. Each call grants one coin through CurrencyManager.
	/// </summary>
	public void AddCoin()
	{
		DateTime now = HTimeManager.Now;
		DateTime t = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
		if (UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetCoinTime > t)
		{
			UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetCoinCount++;
		}
		else
		{
			UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetCoinCount = 1;
		}
		UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetCoinTime = now;
		CurrencyManager.Instance.AddCoin(1, true, true);
	}

	/// <summary>
	/// Same daily counting as AddCoin, but for red envelopes, and it commits the profile.
	/// </summary>
	public void AddRedEnvelope()
	{
		DateTime now = HTimeManager.Now;
		DateTime t = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
		if (UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetRedEnvelopeTime > t)
		{
			UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetRedEnvelopeCount++;
		}
		else
		{
			UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetRedEnvelopeCount = 1;
		}
		UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetRedEnvelopeTime = now;
		UserProfilePersistence.Instance.CommitProfile(false);
	}

	/// <summary>
	/// Clears a count left from an earlier day before comparing, so the cap of 1000 applies per
	/// day; the cleared value is not committed here.
	/// </summary>
	public bool IsGotCoinMax()
	{
		DateTime now = HTimeManager.Now;
		DateTime t = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
		if (UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetCoinTime < t)
		{
			UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetCoinCount = 0;
		}
		return UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetCoinCount >= 1000;
	}

	/// <summary>
	/// Same as IsGotCoinMax, with a daily cap of 3.
	/// </summary>
	public bool IsGotRedEnvelopeMax()
	{
		DateTime now = HTimeManager.Now;
		DateTime t = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
		if (UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetRedEnvelopeTime < t)
		{
			UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetRedEnvelopeCount = 0;
		}
		return UserProfilePersistence.Instance.UserProfile.RedEnvelopeGetRedEnvelopeCount >= 3;
	}
}
