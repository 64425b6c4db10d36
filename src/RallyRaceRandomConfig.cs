/// <summary>
/// Config row naming a race pool by id, with its pool and random strings.
/// </summary>
public class RallyRaceRandomConfig
{
	public int racePoolID = 0;

	public string racePool = null;

	public string racePoolRandom = null;
}
