using System;
using UnityEngine;

/// <summary>
/// Race clock that stops while the game is paused. Listeners hear every change of the pause state.
/// </summary>
public static class TimeManager
{
    private static Action<bool> s_pauseListeners;
    private static bool s_isPaused;
    private static float s_startTime;
    private static float s_pauseStartTime;
    private static float s_pausedTotal;

    public static bool isPaused { get { return s_isPaused; } }

    public static float deltaTime { get { return s_isPaused ? 0f : Time.deltaTime; } }

    public static float time
    {
        get
        {
            float paused = s_pausedTotal + (s_isPaused ? Time.time - s_pauseStartTime : 0f);
            return Time.time - s_startTime - paused;
        }
    }

    public static void AddPauseListener(Action<bool> p_listener)
    {
        s_pauseListeners += p_listener;
    }

    public static void RemovePauseListener(Action<bool> p_listener)
    {
        s_pauseListeners -= p_listener;
    }

    public static void Pause(bool p_paused)
    {
        if (s_isPaused == p_paused)
            return;
        s_isPaused = p_paused;
        if (p_paused)
            s_pauseStartTime = Time.time;
        else
            s_pausedTotal += Time.time - s_pauseStartTime;
        s_pauseListeners.SafeCall(p_paused);
    }

    public static void Unpause()
    {
        Pause(false);
    }

    /// <summary>
    /// Ends a pause (telling the listeners) and starts the clock again from zero.
    /// </summary>
    public static void Reset()
    {
        Pause(false);
        s_startTime = Time.time;
        s_pausedTotal = 0f;
    }
}
