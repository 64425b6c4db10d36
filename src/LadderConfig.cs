/// <summary>
/// Plain data rows: a ladder phase config, the honor version returned after uploading deltas, and
/// the player's ladder state from the server.
/// </summary>
public class LadderConfig 
{
	public int phase;
	public string phase_name;
	public int integral;
	public int honor_max;
	public int awardId;
	
	public LadderConfig() {}
}

public class DeltasResStringDown
{ 
	public HonorDeltasDown honor;
}

public class HonorDeltasDown
{
	public int version;
}

public class LadderDown {
	
	public int phase;
	
	public int integral;
	
	public int honor;
	
	public int weekHonor;
	
	public int medal;
	
	public int lastWeekMedal;
	
	public int gameTotal;
}
