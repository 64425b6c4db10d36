using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The special events of the game, loaded from Resources "SpecialEventsContainer".
/// </summary>
public class SpecialEventsContainer : ScriptableObject
{
    [SerializeField]
    private List<SpecialEventData> m_events;

    /// <summary>The event with this id, or null.</summary>
    internal SpecialEventData GetEventData(SpecialEventData.Id p_eventId)
    {
        return m_events.Find(e => e != null && e.EventId == p_eventId);
    }
}
