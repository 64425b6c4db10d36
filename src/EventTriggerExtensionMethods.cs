/*
 * Extension methods that clear, add and remove callbacks on a Unity EventTrigger for given event
 * types. Each method does nothing when the trigger is null. Plain UnityActions are converted with
 * Encapsulate<BaseEventData> before they are attached or detached, so they fit the trigger's
 * callback signature.
 */
using UnityEngine.EventSystems;
public static class EventTriggerExtensionMethods 
{
    public static void ClearTriggers(  this EventTrigger p_trigger, params EventTriggerType[] p_types )
    {
        if( p_trigger != null )
        {
            for( int i = 0; i < p_types.Length; ++i )
            {
                // Removes every entry of this type, including duplicates, together with all of
                // their listeners.
                p_trigger.triggers.RemoveAll( a => a.eventID == p_types[i] );
            }
        }
    }

    public static void AddTrigger( this EventTrigger p_trigger, EventTriggerType p_type,params UnityEngine.Events.UnityAction[] p_onTrigger )
    {
        if( p_trigger != null )
        {
            for( int i = 0; i < p_onTrigger.Length; ++i )
            {
                if (p_onTrigger[i] != null)
                {
                    // Each action gets its own Entry, so passing two actions adds two entries with
                    // the same event type.
                    EventTrigger.Entry newEntry = new EventTrigger.Entry();
                    newEntry.eventID = p_type;
                    newEntry.callback.AddListener(p_onTrigger[i].Encapsulate<BaseEventData>());
                    p_trigger.triggers.Add(newEntry);
                }
            }
        }
    }

    public static void RemoveTrigger( this EventTrigger p_trigger, EventTriggerType p_type, params UnityEngine.Events.UnityAction[] p_onTrigger )
    {
        if( p_trigger == null ) return;

        for( int i = 0; i < p_trigger.triggers.Count; ++i )
        {
            EventTrigger.Entry entry = p_trigger.triggers[i];
            if (entry.eventID != p_type)
                continue;

            for( int j = 0; j < p_onTrigger.Length; ++j )
            {
                // Only detaches listeners; entries of this type stay in the list even when they
                // end up empty, and only ClearTriggers deletes entries.
                entry.callback.RemoveListener(p_onTrigger[j].Encapsulate<BaseEventData>());
            }
        }
    }
}
