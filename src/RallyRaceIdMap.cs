/// <summary>
/// Pairs a numeric race id with a second integer race id.
/// </summary>
public class RallyRaceIdMap
{
	public int RaceId = 0;

	public int RaceStrId = 0;
}
