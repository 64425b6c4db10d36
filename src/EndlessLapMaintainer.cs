using System.Collections.Generic;

/// <summary>
/// The endless lap being raced and the one after it; HRaceDataManager moves it from lap to lap.
/// Entries are indexed across both laps (the current lap's first, then the next lap's), and their
/// percentages count laps: the current lap ends at currentLapCount, where the next one starts.
/// </summary>
public class EndlessLapMaintainer
{
    public EndlessLap currentLap;
    public EndlessLap nextLap;
    public float currentLapCount;

    public int GetCurrentTextureCount()
    {
        return currentLap.TextureInfos.Count + nextLap.TextureInfos.Count;
    }

    public SplineTextureInfo GetTextureInfo(int p_index)
    {
        return Get(currentLap.TextureInfos, nextLap.TextureInfos, p_index);
    }

    public float GetTextureInfoPercentage(int p_index)
    {
        return LapStart(currentLap.TextureInfos.Count, p_index) + GetTextureInfo(p_index).SplinePosition;
    }

    public int GetCurrentPropCount()
    {
        return currentLap.PropData.Count + nextLap.PropData.Count;
    }

    public PropData GetPropData(int p_index)
    {
        return Get(currentLap.PropData, nextLap.PropData, p_index);
    }

    public float GetPropDataPercentage(int p_index)
    {
        return LapStart(currentLap.PropData.Count, p_index) + GetPropData(p_index).SplinePercentage;
    }

    public int GetCurrentOtherPropCount()
    {
        return currentLap.OtherPropData.Count + nextLap.OtherPropData.Count;
    }

    public PropData GetOtherPropData(int p_index)
    {
        return Get(currentLap.OtherPropData, nextLap.OtherPropData, p_index);
    }

    public float GetOtherPropDataPercentage(int p_index)
    {
        return LapStart(currentLap.OtherPropData.Count, p_index) + GetOtherPropData(p_index).SplinePercentage;
    }

    public int GetCurrentGroupSpawnerCount()
    {
        return currentLap.GroupSpawner.Count + nextLap.GroupSpawner.Count;
    }

    public EndlessPropGroupSpawner GetGroupSpawner(int p_index)
    {
        return Get(currentLap.GroupSpawner, nextLap.GroupSpawner, p_index);
    }

    public float GetGroupSpawnerPercentage(int p_index)
    {
        return LapStart(currentLap.GroupSpawner.Count, p_index) + GetGroupSpawner(p_index).SplinePercentage;
    }

    public int GetCurrentOtherSpawnerCount()
    {
        return currentLap.OtherSpawner.Count + nextLap.OtherSpawner.Count;
    }

    public EndlessPropGroupSpawner GetOtherSpawner(int p_index)
    {
        return Get(currentLap.OtherSpawner, nextLap.OtherSpawner, p_index);
    }

    public float GetOtherSpawnerPercentage(int p_index)
    {
        return LapStart(currentLap.OtherSpawner.Count, p_index) + GetOtherSpawner(p_index).SplinePercentage;
    }

    private static T Get<T>(List<T> p_current, List<T> p_next, int p_index)
    {
        return p_index < p_current.Count ? p_current[p_index] : p_next[p_index - p_current.Count];
    }

    // Where the lap of an entry starts: the current lap one lap before currentLapCount.
    private float LapStart(int p_currentCount, int p_index)
    {
        return p_index < p_currentCount ? currentLapCount - 1f : currentLapCount;
    }
}
