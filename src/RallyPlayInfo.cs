/*
 * Serializable rally player records. PlayerBaceInfo holds a player's id, nickname, avatar and VIP
 * flag. RallyPlayerInfo pairs that with one race's position, time, score and car. RallyLocalRank
 * keeps a per-rally list of RallyLocalRankItem entries, each with a total score, a score string
 * and the cars used.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerBaceInfo
{
	public string userId;

	public string nickname;

	public string avatar;

    public int IsVip = 0;

	public PlayerBaceInfo()
	{
	}

	public PlayerBaceInfo(string p_userId, string p_nickName, string p_avatar, int p_isVip = 0)
	{
		this.userId = p_userId;
		this.nickname = p_nickName;
		this.avatar = p_avatar;
        this.IsVip = p_isVip;
	}
}

[Serializable]
public class RallyPlayerInfo
{
	public PlayerBaceInfo BaseInfo = default(PlayerBaceInfo);

	public int Positon = 0;

	public float Time = 0f;

	public int Score = 0;

	public string CarId = null;

	public RallyPlayerInfo()
	{
	}

	public RallyPlayerInfo(PlayerBaceInfo p_baseInfo, int p_positon, float p_time, int p_score, string p_carId)
	{
		BaseInfo = p_baseInfo;
		Positon = p_positon;
		Time = p_time;
		Score = p_score;
		CarId = p_carId;
	}
}

[Serializable]
public class RallyLocalRank
{
	public int RallyId = 0;

	public int EndCount = 0;

	public List<RallyLocalRankItem> PlayerList;
}

[Serializable]
public class RallyLocalRankItem
{
	public PlayerBaceInfo BaseInfo = default(PlayerBaceInfo);

	public int TotalScore = 0;

	public string ScoreStr = null;
    
	public List<string> UsedCarIds = null;

	public RallyLocalRankItem()
	{
	}

	/// <summary>
	/// Starts UsedCarIds as a list holding only the given car, so items built here never have a
	/// null list; the parameterless constructor leaves it null.
	/// </summary>
	public RallyLocalRankItem(PlayerBaceInfo p_baseInfo, string p_scoreStr, int p_totalScore, string p_carId)
	{
		BaseInfo = p_baseInfo;
		ScoreStr = p_scoreStr;
		TotalScore = p_totalScore;
		UsedCarIds = new List<string>();
		UsedCarIds.Add(p_carId);
	}
}
