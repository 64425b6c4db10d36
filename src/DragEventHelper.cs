/*
 * Passes drag gestures received by this object's EventTrigger to a separately assigned ScrollRect,
 * so dragging here scrolls that list. Awake registers Drag, BeginDrag and EndDrag entries, and
 * each one calls the matching public method, which casts the event data to PointerEventData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragEventHelper : MonoBehaviour {
    [SerializeField]
    private ScrollRect m_scrollRect;
    private EventTrigger m_eventTrigger;

    private void Awake()
    {
        m_eventTrigger = GetComponent<EventTrigger>();
        // Without an EventTrigger on the same object, no entries are added and nothing is
        // forwarded.
        if(m_eventTrigger != null)
        {
            var dragEntry = new EventTrigger.Entry() { eventID = EventTriggerType.Drag };
            dragEntry.callback.AddListener(OnDrag);
            var beginEntry = new EventTrigger.Entry() { eventID = EventTriggerType.BeginDrag };
            beginEntry.callback.AddListener(OnBeginDrag);
            var endEntry = new EventTrigger.Entry() { eventID = EventTriggerType.EndDrag };
            endEntry.callback.AddListener(OnEndDrag);
            m_eventTrigger.triggers.Add(dragEntry);
            m_eventTrigger.triggers.Add(beginEntry);
            m_eventTrigger.triggers.Add(endEntry);
        }
    }

    private void Start()
    {
    }

    public void OnDrag(BaseEventData data)
    {
        m_scrollRect.OnDrag(data as PointerEventData);
    }

    public void OnBeginDrag(BaseEventData data)
    {
        m_scrollRect.OnBeginDrag(data as PointerEventData);
    }

    public void OnEndDrag(BaseEventData data)
    {
        m_scrollRect.OnEndDrag(data as PointerEventData);
    }
}
