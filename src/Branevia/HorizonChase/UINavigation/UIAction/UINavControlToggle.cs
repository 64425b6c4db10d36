/*
 * Drives a Unity UI Toggle: Awake puts a toggle action, built from m_toggle, m_value and
 * m_consumeConfirmEvent, into the inherited group's confirm slot. On activation it selects its own
 * GameObject when the context has an EventSystem, optionally switches the toggle on, then defers
 * to the base activation.
 */
namespace Branevia.HorizonChase.UINavigation.UIAction
{
    using Context;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    public class UINavControlToggle : UINavControl
    {
        [Space(10)]
        [SerializeField]
        private Toggle m_toggle;

        [SerializeField]
        private bool m_value = true;

        [SerializeField]
        private bool m_selectToggleOnActivation = true;

        [SerializeField]
        private bool m_consumeConfirmEvent = true;

        private void Awake()
        {
            m_actionGroup.ConfirmAction = UINavSetToggleAction.CreateToggleAction(gameObject, m_toggle, m_value, m_consumeConfirmEvent);
        }

        public override bool ExecuteOnActivation(UINavContext p_currentContext)
        {
            var eventSystem = p_currentContext.ActiveEventSystem;
            if(eventSystem != null)
                eventSystem.SetSelectedGameObject(gameObject, new BaseEventData(eventSystem));

            // Sets isOn to true regardless of m_value.
            if (m_selectToggleOnActivation)
                m_toggle.isOn = true;

            return base.ExecuteOnActivation(p_currentContext);
        }
    }
}
