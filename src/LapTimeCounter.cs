using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Race and lap times of one car; TotalTime is in seconds.
/// </summary>
public class LapTimeCounter
{
    private readonly List<float> m_lapTimes = new List<float>();
    private float m_lapStart;

    // Game clock second when the timer started: positive once it has started.
    public int StartTime { get; private set; }
    public float TotalTime { get; private set; }
    public List<float> LapTimes { get { return m_lapTimes; } }

    public float BestLapTime
    {
        get { return m_lapTimes.Count == 0 ? 0f : m_lapTimes.Min(); }
    }

    public void StartTimer()
    {
        StartTime = Mathf.FloorToInt(Time.time);
        m_lapStart = TimeManager.time;
        m_lapTimes.Clear();
        TotalTime = 0f;
    }

    /// <summary>   Closes the running lap: its time is kept and the race time is the sum of the laps.   **/
    public void LapTimer()
    {
        float now = TimeManager.time;
        m_lapTimes.Add(now - m_lapStart);
        m_lapStart = now;
        TotalTime = m_lapTimes.Sum();
    }

    /// <summary>   Seconds since the start, the running lap included.   **/
    public float CurrentTime
    {
        get { return TotalTime + TimeManager.time - m_lapStart; }
    }
}
