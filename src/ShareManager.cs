/*
 * Singleton of share feature checks. Most return false unless the Share channel switch is open,
 * then read a named HSwitchManager key against a default.
 */
using UnityEngine;

public class ShareManager
{
	private static ShareManager m_instance = new ShareManager();

	public static ShareManager I
	{
		get
		{
			return m_instance;
		}
	}

	/// <summary>
	/// There is no Init here; a second construction only logs an error.
	/// </summary>
	public ShareManager()
	{
		if (m_instance != null)
		{
			HDebug.LogError("Please Call instance to get CarIDConfig");
		}
	}

	public bool IsShareOpen()
	{
		return ActivityManager.instance.IsSwitchOpen(ChannelSwitchType.Share);
	}

	/// <summary>
	/// Skips the Share channel switch entirely and treats any value above 0 as on, with a default
	/// of 1.
	/// </summary>
	public bool IsShareGetCar()
	{
		return HSwitchManager.GetOrDefault("switch_share_get_car_android", 1) > 0;
	}

	public bool IsShareGameFinish()
	{
		if (!IsShareOpen())
		{
			return false;
		}
		return HSwitchManager.GetOrDefault("switch_share_game_finish_android", 1) > 0;
	}

	public bool IsShareCupFinish()
	{
		if (!IsShareOpen())
		{
			return false;
		}
		return HSwitchManager.GetOrDefault("switch_share_cap_finish_android", 1) > 0;
	}

	public bool IsShareCarSelect()
	{
		if (!IsShareOpen())
		{
			return false;
		}
		return HSwitchManager.GetOrDefault("switch_share_car_select_android", 1) > 0;
	}

	public bool IsShareArenaWeekRank()
	{
		if (!IsShareOpen())
		{
			return false;
		}
		return HSwitchManager.GetOrDefault("switch_share_arena_week_android", 1) > 0;
	}

	public bool IsShareArenaGame()
	{
		if (!IsShareOpen())
		{
			return false;
		}
		return HSwitchManager.GetOrDefault("switch_share_arena_game_android", 1) > 0;
	}

	public bool IsShareArenaBonusGame()
	{
		if (!IsShareOpen())
		{
			return false;
		}
		return HSwitchManager.GetOrDefault("switch_share_bonus_game_android", 1) > 0;
	}

	/// <summary>
	/// The only check defaulting to 0, so it stays off unless its key is set above 0.
	/// </summary>
	public bool IsShareActivityOpen()
	{
		if (!IsShareOpen())
		{
			return false;
		}
		return HSwitchManager.GetOrDefault("is_share_activity_open_android", 0) > 0;
	}
}
