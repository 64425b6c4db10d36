using System;

/// <summary>
/// The endless lap being raced and the one after it; HRaceDataManager moves it from lap to lap.
/// </summary>
public class EndlessLapMaintainer
{
    public EndlessLap currentLap;
    public EndlessLap nextLap;
    public float currentLapCount;

    public int GetCurrentTextureCount()
    {
        throw new NotImplementedException();
    }

    public SplineTextureInfo GetTextureInfo(int p_index)
    {
        throw new NotImplementedException();
    }

    public float GetTextureInfoPercentage(int p_index)
    {
        throw new NotImplementedException();
    }

    public int GetCurrentPropCount()
    {
        throw new NotImplementedException();
    }

    public PropData GetPropData(int p_index)
    {
        throw new NotImplementedException();
    }

    public float GetPropDataPercentage(int p_index)
    {
        throw new NotImplementedException();
    }

    public int GetCurrentOtherPropCount()
    {
        throw new NotImplementedException();
    }

    public PropData GetOtherPropData(int p_index)
    {
        throw new NotImplementedException();
    }

    public float GetOtherPropDataPercentage(int p_index)
    {
        throw new NotImplementedException();
    }

    public int GetCurrentGroupSpawnerCount()
    {
        throw new NotImplementedException();
    }

    public EndlessPropGroupSpawner GetGroupSpawner(int p_index)
    {
        throw new NotImplementedException();
    }

    public float GetGroupSpawnerPercentage(int p_index)
    {
        throw new NotImplementedException();
    }

    public int GetCurrentOtherSpawnerCount()
    {
        throw new NotImplementedException();
    }

    public EndlessPropGroupSpawner GetOtherSpawner(int p_index)
    {
        throw new NotImplementedException();
    }

    public float GetOtherSpawnerPercentage(int p_index)
    {
        throw new NotImplementedException();
    }
}
