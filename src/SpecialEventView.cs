using UnityEngine;

/// <summary>
/// A map decoration shown while its special event is on; SpecialEventsManager finds it by
/// EventId and hands it the event data.
/// </summary>
internal class SpecialEventView : MonoBehaviour
{
    [SerializeField]
    private SpecialEventData.Id m_eventId;

    public SpecialEventData.Id EventId
    {
        get { return m_eventId; }
    }

    public SpecialEventData EventData { get; private set; }

    public void Initialize(SpecialEventData eventData)
    {
        EventData = eventData;
    }
}
