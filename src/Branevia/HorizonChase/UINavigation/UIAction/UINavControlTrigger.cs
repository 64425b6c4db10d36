/*
 * In Awake, turns a serialized list of EventTrigger event types into the confirm action for
 * m_targetEventTrigger.
 */
namespace Branevia.HorizonChase.UINavigation.UIAction
{
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.EventSystems;

    public class UINavControlTrigger : UINavControl
    {
        [Space(10)]
        [SerializeField]
        private EventTrigger m_targetEventTrigger;

        [SerializeField]
        private List<UINavTriggerAction.EventType> m_eventsToTriggerOnCofirm;

        /// <summary>
        /// One event type gives a single trigger action; two or more give a composite of one
        /// trigger action per type, in list order. An empty list leaves ConfirmAction untouched,
        /// and a null list throws here.
        /// </summary>
        private void Awake()
        {
            // Configure Confirm Action
            if (m_eventsToTriggerOnCofirm.Count == 1)
                m_actionGroup.ConfirmAction = CreateTriggerAction(m_eventsToTriggerOnCofirm[0]);
            else if (m_eventsToTriggerOnCofirm.Count > 1)
            {
                var actionsList = new List<UINavAction>();

                for (int i = 0; i < m_eventsToTriggerOnCofirm.Count; i++)
                {
                    actionsList.Add(CreateTriggerAction(m_eventsToTriggerOnCofirm[i]));
                }

                // Create composite.
                m_actionGroup.ConfirmAction = UINavActionComposite.CreateActionComposite(gameObject, actionsList, true, false);
            }
        }

        private UINavAction CreateTriggerAction(UINavTriggerAction.EventType p_eventType)
        {
            return UINavTriggerAction.CreateTriggerAction(gameObject, m_targetEventTrigger, p_eventType, true);
        }
    }
}
