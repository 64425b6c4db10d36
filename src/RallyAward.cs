/*
 * Plain data holders for rally results. They cover a rally's award and progress with per-race
 * results, online user counts per rally, and a ranking list with the caller's own rank and total
 * time.
 */
using System.Collections.Generic;

public class RallyAwardDown
{
	public RallyRaceInfo[] rallyData = default(RallyRaceInfo[]);

	public FreeGiftResource resources = default(FreeGiftResource);
}

public class RallyInfoDown
{
	public int rallyId = 0;

	public int raceNum = 0;

	public bool buyState = false;

	public bool awardState = false;

	public RallyRaceInfo[] rallyData = default (RallyRaceInfo[]);
}

public class RallyOnlineUser
{
	public int rallyId;

	public int onlineUser;
}

public class RallyRaceInfo
{
	public int raceId;

	public int carId;

	public bool state;

	public int position;

	public int time;

	public int score;

	public int exp;

	public int gameCoin;

	public float coinWish;

	public float expWish;

	public float coinLevel;


	public int fuelCoin;

	public int tokenCoin;

	public int positionCoin;

	/// <summary>
	/// Integer division by 1000 truncates, so a time of 65432 gives 65.
	/// </summary>
	public int realTime
	{
		get
		{
			return time / 1000;
		}
	}
}


public class RankInfo
{
	public int myRank;

	public int myTotalTime;

	public int ifMail;

	public List<RankItem> rankList;
}
public class RankItem
{
	public string userId;

	public string nickname;

	public string avatar;

	public int rank;

	public int totalTime;

    public int IsVip;
    
}
