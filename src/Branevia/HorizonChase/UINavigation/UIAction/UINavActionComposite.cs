/*
 * Bundles several UINavAction components behind one action. The composite runs each listed action
 * in list order with the same context. It then reports its own m_consumeEvent to its caller, not
 * the results of the actions inside it.
 */
namespace Branevia.HorizonChase.UINavigation.UIAction
{
    using System.Collections.Generic;
    using Context;
    using UnityEngine;

    /// <summary>
    /// Runs several actions in order; with m_stopOnConsume the first action that consumes the input
    /// ends the run.
    /// </summary>
    public class UINavActionComposite : UINavAction
    {
        [SerializeField]
        private List<UINavAction> m_actions;

        [SerializeField]
        private bool m_stopOnConsume;

        public static UINavActionComposite CreateActionComposite(GameObject p_owner, List<UINavAction> p_actions, bool p_consumeEvent, bool p_stopOnConsume)
        {
            UINavActionComposite composite = p_owner.AddComponent<UINavActionComposite>();
            // The list is copied, so later changes to the caller's p_actions do not change which
            // actions run.
            composite.m_actions = new List<UINavAction>(p_actions);
            composite.m_consumeEvent = p_consumeEvent;
            composite.m_stopOnConsume = p_stopOnConsume;
            return composite;
        }

        protected override void DoExecute(UINavContext p_currentContext)
        {
            if (m_actions == null)
                return;

            for (int i = 0; i < m_actions.Count; i++)
            {
                if (m_actions[i] == null)
                    continue;

                // Null entries are skipped. With m_stopOnConsume, given actions A (not consuming),
                // B (consuming) and C, both A and B run but C does not.
                if (m_actions[i].Execute(p_currentContext) && m_stopOnConsume)
                    break;
            }
        }
    }
}
