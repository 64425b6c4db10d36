/*
 * When the app is paused during a running normal race, replays the pause button's click handlers,
 * so leaving the app pauses the game as the in-game button would.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(EventTrigger))]
public class AutoPauseComponent : MonoBehaviour
{
    private EventTrigger m_eventTrigger;
    private bool m_initialized = false;

    private void Awake()
    {
        m_eventTrigger = GetComponent<EventTrigger>();
    }

    private void OnApplicationPause(bool p_paused)
    {

        // Every condition must hold: the app is initialized, the race has not finished, it is a
        // Normal race, and the game is not already paused, so a second pause is never triggered.
        bool shouldPause = 
            p_paused
            && RRApplication.Instance.Initialized
            && RRApplication.Instance.Game.HasGameFinished == false
            && StaticData.RaceType == RaceType.Normal
            && TimeManager.isPaused == false;

        // If the game is currently running just trigger same behavior as pressing pause button
        if (shouldPause)
        {
            // Passes null event data straight to the EventTrigger, so the registered click
            // handlers must not rely on the pointer data.
            m_eventTrigger.OnPointerClick(null);
        }
    }
}
