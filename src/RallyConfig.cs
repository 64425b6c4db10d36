/// <summary>
/// Config row for one rally: name, difficulty, open condition, entry cost in coins or diamonds,
/// race count and ids, reward caps, icon and free time.
/// </summary>
public class RallyConfig
{
	public int RallyId = 0;

	public string RallyName = string.Empty;

	public int Difficulty = 0;

	public OpenType OpenConditionType;

	public string OpenCondtionValue = string.Empty;

	public int EntryCoins = 0;

	public int EntryDiamonds = 0;

	public int RacesNum = 0;

	public int[] RacesIntIds;

	public string RacesIds = null;

	public int MaxCoins = 0;

	public int MaxDiamonds = 0;

	public string Icon = string.Empty;

	public int FreeTime = 0;
}
