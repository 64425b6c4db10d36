/*
 * Turns Unity EventTrigger callbacks into simple delegates that receive this GameObject. Callers
 * get the listener with Get, optionally register extra trigger types with AddEventID, and assign
 * the delegate fields. In Start, each registered type is wired to a private handler on an existing
 * or newly added EventTrigger. A shared drag flag suppresses onClick when the click ends a drag.
 * Each handler invokes its delegate only when one is assigned.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject draggedObject);

	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public FloatDelegate onScroll;
	public VectorDelegate onDrag;
	public VoidDelegate onDragOver;
	public VoidDelegate onDragOut;
	public ObjectDelegate onDrop;

	bool m_Dragging;
    /// <summary>
    /// Only PointerClick is registered by default. Other types must be added with AddEventID before
    /// Start runs, because Start reads this list only once.
    /// </summary>
    private List<EventTriggerType> eventIDs = new List<EventTriggerType>(){EventTriggerType.PointerClick};

    /// <summary>
    /// Duplicates are ignored, so Start wires each type at most once.
    /// </summary>
    public void AddEventID(EventTriggerType eventID)
    {
        if(!eventIDs.Contains(eventID))
            eventIDs.Add(eventID);
    }

	void Start()
	{
		EventTrigger eventTrigger = GetComponent<EventTrigger>();
		if(eventTrigger == null)
			eventTrigger = gameObject.AddComponent<EventTrigger>();

		for(int i = 0; i < eventIDs.Count; ++i)
		{
			// An existing entry for the same type is reused. A trigger already set up on the
			// component gets this listener added instead of a second entry.
			EventTrigger.Entry entry = eventTrigger.triggers.Find(it => it.eventID == eventIDs[i]);
			if(entry == null)
			{
                entry = new EventTrigger.Entry();
		        entry.eventID = eventIDs[i];
                eventTrigger.triggers.Add(entry);
			}
		    // Cancel, InitializePotentialDrag, Move, Submit and UpdateSelected get no listener
		    // even when registered. Select and Deselect receive the base event data, and the other
		    // types are cast to PointerEventData.
		    switch(eventIDs[i])
		    {
		    case EventTriggerType.BeginDrag:
		        entry.callback.AddListener((data)=> OnBeginDrag((PointerEventData)data));
		        break;
		    case EventTriggerType.Cancel:
		        break;
		    case EventTriggerType.Deselect:
		        entry.callback.AddListener((data)=> OnDeselect(data));
		        break;
            case EventTriggerType.Drag:
		        entry.callback.AddListener((data)=> OnDrag((PointerEventData)data));
		        break;
            case EventTriggerType.Drop:
		        entry.callback.AddListener((data)=> OnDrop((PointerEventData)data));
		        break;
            case EventTriggerType.EndDrag:
		        entry.callback.AddListener((data)=> OnEndDrag((PointerEventData)data));
		        break;
            case EventTriggerType.InitializePotentialDrag:
		        break;
            case EventTriggerType.Move:
		        break;
            case EventTriggerType.PointerClick:
		        entry.callback.AddListener((data)=> OnPointerClick((PointerEventData)data));
		        break;
            case EventTriggerType.PointerDown:
		        entry.callback.AddListener((data)=> OnPointerDown((PointerEventData)data));
		        break;
            case EventTriggerType.PointerEnter:
		        entry.callback.AddListener((data)=> OnPointerEnter((PointerEventData)data));
		        break;
            case EventTriggerType.PointerExit:
		        entry.callback.AddListener((data)=> OnPointerExit((PointerEventData)data));
		        break;
            case EventTriggerType.PointerUp:
		        entry.callback.AddListener((data)=> OnPointerUp((PointerEventData)data));
		        break;
            case EventTriggerType.Scroll:
		        entry.callback.AddListener((data)=> OnScroll((PointerEventData)data));
		        break;
            case EventTriggerType.Select:
		        entry.callback.AddListener((data)=> OnSelect(data));
		        break;
            case EventTriggerType.Submit:
		        break;
            case EventTriggerType.UpdateSelected:
		        break;
		    }
		}
    }

	void OnBeginDrag(PointerEventData eventData)
	{
		m_Dragging = true;
	}

	/// <summary>
	/// The end of a drag is reported through onDragOver; there is no separate end-drag delegate.
	/// </summary>
	void OnEndDrag(PointerEventData eventData)
	{
		m_Dragging = false;
		if (onDragOver != null)
			onDragOver(gameObject);
	}

	/// <summary>
	/// A click that follows a drag is swallowed. The flag is then cleared, so the next plain click
	/// fires onClick.
	/// </summary>
	void OnPointerClick(PointerEventData eventData)
	{
		if (!m_Dragging && onClick != null)
			onClick(gameObject);
		m_Dragging = false;
	}

	/// <summary>
	/// onPress gets true on pointer down and false on pointer up.
	/// </summary>
	void OnPointerDown(PointerEventData eventData)
	{
	    if (onPress != null)
			onPress(gameObject, true);
	}

	void OnPointerUp(PointerEventData eventData)
	{
		if (onPress != null)
			onPress(gameObject, false);
	}

	void OnSelect(BaseEventData eventData)
	{
	    if (onSelect != null)
			onSelect(gameObject, true);
	}

	void OnDeselect(BaseEventData eventData)
	{
		if (onSelect != null)
			onSelect(gameObject, false);
	}

	/// <summary>
	/// The flag is also set on every drag move. A later click therefore counts as a drag even when
	/// BeginDrag was never registered.
	/// </summary>
	void OnDrag(PointerEventData eventData)
	{
		m_Dragging = true;
	    if (onDrag != null)
			onDrag(gameObject, eventData.delta);
	}

	void OnDrop(PointerEventData eventData)
	{
		m_Dragging = false;
	    // Passes the event's pointerDrag as the dropped object.
	    if (onDrop != null)
	        onDrop(gameObject, eventData.pointerDrag);
	}

	void OnPointerEnter(PointerEventData eventData)
	{

	}

	/// <summary>
	/// Pointer exit reports onDragOut whether or not a drag is in progress.
	/// </summary>
	void OnPointerExit(PointerEventData eventData)
	{
		if (onDragOut != null)
			onDragOut(gameObject);
	}

	/// <summary>
	/// Only the vertical scroll component is passed on.
	/// </summary>
	void OnScroll(PointerEventData eventData)
	{
		if (onScroll != null)
			onScroll(gameObject, eventData.scrollDelta.y);
	}

	/// <summary>
	/// Returns the existing listener or adds one, so repeated calls share one component and its
	/// delegates.
	/// </summary>
	static public UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
