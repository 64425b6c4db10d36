/*
 * Singleton that walks a chain of random gifts in config file order and enforces a cooldown before
 * each one. The cooldown lives in the user profile as banked seconds plus a start time.
 * LoginInitRandomGiftTime banks the previous session, LogoutSetRandomGiftTime marks its end, and
 * CollectRandomGift resets both. The chain restarts daily at 05:00. InsertGift places a gift
 * pickup in a gap between coin props on the track.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RandomGiftManager
{
	private static RandomGiftManager m_instance = new RandomGiftManager();

	private List<RandomGiftConfig> m_configs;

    private GameObject _giftIconPrefab;

    private int m_iosAwardID;

    public bool HasShowGift = false;

	public static RandomGiftManager Instance
	{
		get
		{
			return m_instance;
		}
	}

	public RandomGiftManager()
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
        _giftIconPrefab = Resources.Load <GameObject>("Prefabs/Items/gift_fu_coin");
        RandomGiftConfig[] configs = Resourcer.LoadConfig<RandomGiftConfig>("Data/RandomGiftConfig");
		if (configs == null)
		{
			m_configs = null;
			return;
		}
		m_configs = new List<RandomGiftConfig>(configs);
	}

	public RandomGiftConfig GetConfig(int p_id)
	{
		if (m_configs == null)
		{
			return null;
		}
		return m_configs.Find((RandomGiftConfig p) => p.Id == p_id);
	}

	public RandomGiftConfig GetNextRandomGift(int p_id)
	{
		if (m_configs == null)
		{
			return null;
		}
		// The loop stops one short of the end, so the last gift or an unknown id returns null;
		// with ids 1, 2, 3, p_id 2 returns the config for 3.
		for (int i = 0; i < m_configs.Count - 1; i++)
		{
			if (m_configs[i].Id == p_id)
			{
				return m_configs[i + 1];
			}
		}
		return null;
	}

	public RandomGiftConfig GetFirstRandomGift()
	{
		if (m_configs != null && m_configs.Count > 0)
		{
            return m_configs[0];
		}
		return null;
	}

	public RandomGiftConfig GetCurrentGift()
	{
		// The gift day begins at 05:00, so 03:00 on the 10th belongs to the window starting 05:00
		// on the 9th.
		DateTime now = HTimeManager.Now;
		DateTime startTime = new DateTime(now.Year, now.Month, now.Day, 5, 0, 0);
		if (now.Hour < 5)
		{
			startTime = startTime.AddDays(-1);
		}
		RandomGiftConfig randomGiftConfig = null;
		// A gift collected inside the current window advances the chain; otherwise the chain
		// starts from the first gift.
		if (UserProfilePersistence.Instance.UserProfile.RandomGiftGetTime > startTime)
		{
			randomGiftConfig = GetNextRandomGift(UserProfilePersistence.Instance.UserProfile.RandomGiftId);
        }
		else
		{
			randomGiftConfig = GetFirstRandomGift();
		}
		// The gift is offered only once the cooldown seconds strictly exceed its CD.
		if (randomGiftConfig != null && GetCDCount() > (long)randomGiftConfig.CD)
		{
			return randomGiftConfig;
		}
		return null;
	}

	public long GetCDCount()
	{
		// Seconds since the current start time plus seconds banked in earlier sessions.
		return (long)(HTimeManager.Now - UserProfilePersistence.Instance.UserProfile.RandomGiftStartCDTime).TotalSeconds + UserProfilePersistence.Instance.UserProfile.RandomGiftCDCount;
	}

	public void LoginInitRandomGiftTime()
	{
		long num = 0L;
		DateTime now = HTimeManager.Now;
		DateTime value = new DateTime(1970, 1, 1);
		// A start time after 1970 means an earlier session exists. A recorded end after that start
		// banks the closed session's length; otherwise the time up to now is banked. The start
		// then resets to now so GetCDCount does not count that span twice.
		if (UserProfilePersistence.Instance.UserProfile.RandomGiftStartCDTime > value)
		{
			if (UserProfilePersistence.Instance.UserProfile.RandomGiftEndCDTime > UserProfilePersistence.Instance.UserProfile.RandomGiftStartCDTime)
			{
				num = (long)(UserProfilePersistence.Instance.UserProfile.RandomGiftEndCDTime - UserProfilePersistence.Instance.UserProfile.RandomGiftStartCDTime).TotalSeconds;
			}
			else
			{
				num = (long)(now - UserProfilePersistence.Instance.UserProfile.RandomGiftStartCDTime).TotalSeconds;
			}
		}
		UserProfilePersistence.Instance.UserProfile.RandomGiftCDCount += num;
		UserProfilePersistence.Instance.UserProfile.RandomGiftStartCDTime = now;
		UserProfilePersistence.Instance.CommitProfile(false);
	}

	/// <summary>
	/// Resets the cooldown to zero from now; unlike login and logout, this does not commit the
	/// profile.
	/// </summary>
	public void CollectRandomGift(int giftId)
	{
		DateTime now = HTimeManager.Now;
		UserProfilePersistence.Instance.UserProfile.RandomGiftId = giftId;
		UserProfilePersistence.Instance.UserProfile.RandomGiftGetTime = now;
		UserProfilePersistence.Instance.UserProfile.RandomGiftCDCount = 0L;
		UserProfilePersistence.Instance.UserProfile.RandomGiftStartCDTime = now;
	}

	public void LogoutSetRandomGiftTime()
	{
		UserProfilePersistence.Instance.UserProfile.RandomGiftEndCDTime = HTimeManager.Now;
		UserProfilePersistence.Instance.CommitProfile(false);
	}



    /// <summary>
    /// Collects gaps between 0.1 and 0.9 of the spline, keeping 0.01 clear of each coin, and only
    /// works if coins are in ascending SplinePercentage order. Coins at 0.3 and 0.6 give gaps
    /// 0.1–0.29, 0.31–0.59 and 0.61–0.9. A random gap is chosen, then a random point within it.
    /// </summary>
    public void InsertGift(List<PropData> listPros)
    {
        List<PropData> coinDataList = listPros.FindAll((it) => it.Prefab != null && it.Prefab.name.Contains("_coin"));
        float giftSpawn = 0;
        float cashPercentage = 0.1f;
        var nullListRang = new List<Vector2>();
        for (int i = 0; i < coinDataList.Count; i++)
        {
            if (coinDataList[i].SplinePercentage > 0.1f && coinDataList[i].SplinePercentage < 0.9f &&
               coinDataList[i].SplinePercentage - 0.01f > cashPercentage)
            {
                var rang = new Vector2(cashPercentage, coinDataList[i].SplinePercentage - 0.01f);
                nullListRang.Add(rang);
            }
            cashPercentage = coinDataList[i].SplinePercentage + 0.01f;
        }
        if (cashPercentage < 0.9f)
        {
            nullListRang.Add(new Vector2(cashPercentage, 0.9f));
        }
        if (nullListRang.Count > 0)
        {
            var randomPos = nullListRang[UnityEngine.Random.Range(0, nullListRang.Count)];
            giftSpawn = UnityEngine.Random.Range(randomPos.x, randomPos.y);
            var cashProp = new PropData()
            {
                SplinePercentage = giftSpawn,
                TrackPercentage = 0.1f,
                TrackOffset = 0,
                Scale = 1.7f,
                FastSpawnScale = false,
                Position = PropPosition.Center,
                Prefab = _giftIconPrefab,
            };
            // Inserts after the prop at or below the gift whose next prop is above it; a gift
            // before the first prop or at or after the last is not inserted.
            for (int i = 0; i < listPros.Count - 1; i++)
            {
                if (giftSpawn >= listPros[i].SplinePercentage && giftSpawn < listPros[i + 1].SplinePercentage)
                {
                    listPros.Insert(i + 1, cashProp);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stores one of three award ids at random for GetIOSAwardID and returns the first gift.
    /// </summary>
    public RandomGiftConfig InitIOSRandomGift()
    {
        int[] award = new int[]
        {
            850047,
            850048,
            850049,
        };
        m_iosAwardID = award[UnityEngine.Random.Range(0, award.Length)];
        return GetFirstRandomGift();
    }

    public int GetIOSAwardID()
    {
        return m_iosAwardID;
    }
}
