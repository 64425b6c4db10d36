/// <summary>
/// Config row giving a rally's coin, diamond, point and award reward for positions PosMin to
/// PosMax.
/// </summary>
public class RallyAwardConfig
{
	public int RallyId = 0;

	public int PosMin = 0;

	public int PosMax = 0;

	public int Coins = 0;

	public int Diamonds = 0;

	public int Points = 0;

	public int AwardId = 0;
}
