using System;

/// <summary>
/// How many videos the player has watched for a car; kept in the profile.
/// </summary>
[Serializable]
public class WatchCarVideoTimesConfig
{
    public int CarId;
    public int Num;
}
