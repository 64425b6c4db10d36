using System;

/// <summary>
/// Race and lap times of one car; TotalTime is in seconds.
/// </summary>
public class LapTimeCounter
{
    public int StartTime { get; private set; }
    public float TotalTime { get; private set; }

    public void StartTimer()
    {
        throw new NotImplementedException();
    }

    public void LapTimer()
    {
        throw new NotImplementedException();
    }
}
