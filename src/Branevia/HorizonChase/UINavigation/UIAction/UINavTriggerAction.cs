/*
 * Replays a chosen EventTrigger callback from navigation input, so entries set up for pointer or
 * keyboard events also run from this system. The factory fills the serialized fields at runtime.
 * DoExecute builds fresh event data from the current EventSystem and calls the one EventTrigger
 * handler that m_eventType names.
 */
namespace Branevia.HorizonChase.UINavigation.UIAction
{
    using Context;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Fires one event of an EventTrigger, as a pointer or a submit would.
    /// </summary>
    public class UINavTriggerAction : UINavAction
    {
        /// <summary>
        /// Names the EventTrigger handlers this action can call, one per value. Other EventTrigger
        /// events cannot be reached from here.
        /// </summary>
        public enum EventType
        {
            PointerEnter,
            PointerExit,
            PointerDown,
            PointerUp,
            PointerClick,
            Select,
            Deselect,
            Submit,
            Cancel
        }

        [SerializeField]
        private EventTrigger m_eventTrigger;

        [SerializeField]
        private EventType m_eventType = EventType.PointerClick;

        public static UINavTriggerAction CreateTriggerAction(GameObject p_owner, EventTrigger p_trigger, EventType p_eventType, bool p_consumeEvent)
        {
            UINavTriggerAction action = p_owner.AddComponent<UINavTriggerAction>();
            action.m_eventTrigger = p_trigger;
            action.m_eventType = p_eventType;
            action.m_consumeEvent = p_consumeEvent;
            return action;
        }

        protected override void DoExecute(UINavContext p_currentContext)
        {
            if (m_eventTrigger == null)
                return;

            EventSystem eventSystem = EventSystem.current;
            // The pointer data is new and empty, with no position or pressed object, so handlers
            // that read those fields see defaults.
            PointerEventData pointerData = new PointerEventData(eventSystem);
            switch (m_eventType)
            {
                case EventType.PointerEnter: m_eventTrigger.OnPointerEnter(pointerData); break;
                case EventType.PointerExit: m_eventTrigger.OnPointerExit(pointerData); break;
                case EventType.PointerDown: m_eventTrigger.OnPointerDown(pointerData); break;
                case EventType.PointerUp: m_eventTrigger.OnPointerUp(pointerData); break;
                case EventType.PointerClick: m_eventTrigger.OnPointerClick(pointerData); break;
                // Selection, submit and cancel handlers take BaseEventData rather than pointer
                // data, so these cases build their own and leave pointerData unused.
                case EventType.Select: m_eventTrigger.OnSelect(new BaseEventData(eventSystem)); break;
                case EventType.Deselect: m_eventTrigger.OnDeselect(new BaseEventData(eventSystem)); break;
                case EventType.Submit: m_eventTrigger.OnSubmit(new BaseEventData(eventSystem)); break;
                case EventType.Cancel: m_eventTrigger.OnCancel(new BaseEventData(eventSystem)); break;
            }
        }
    }
}
