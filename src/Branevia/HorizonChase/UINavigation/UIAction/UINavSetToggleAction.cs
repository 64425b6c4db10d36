/*
 * Sets a serialized Toggle to m_value when run. The action is built either in the Inspector or at
 * runtime by CreateToggleAction.
 */
namespace Branevia.HorizonChase.UINavigation.UIAction
{
    using Context;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Sets a Toggle to a fixed value.
    /// </summary>
    public class UINavSetToggleAction : UINavAction
    {
        [SerializeField]
        private Toggle m_toggle;

        [SerializeField]
        private bool m_value = true;

        public static UINavSetToggleAction CreateToggleAction(GameObject p_owner, Toggle p_toggle, bool p_value, bool p_consumeEvent)
        {
            UINavSetToggleAction action = p_owner.AddComponent<UINavSetToggleAction>();
            action.m_toggle = p_toggle;
            action.m_value = p_value;
            action.m_consumeEvent = p_consumeEvent;
            return action;
        }

        protected override void DoExecute(UINavContext p_currentContext)
        {
            // Assigning isOn goes through Toggle's setter, so its change event fires when the
            // value differs. A missing toggle does nothing, yet Execute still reports
            // m_consumeEvent.
            if (m_toggle != null)
                m_toggle.isOn = m_value;
        }
    }
}
