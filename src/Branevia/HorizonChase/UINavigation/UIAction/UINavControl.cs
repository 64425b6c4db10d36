/*
 * Links a focusable control to its UINavActionGroup. Each ExecuteNav method takes the action for
 * one input from ActionGroup, runs it through Run and returns whether the input was consumed.
 * Activation and deactivation only show or hide the optional highlight object and always report
 * the input as consumed; subclasses can override both.
 */
namespace Branevia.HorizonChase.UINavigation.UIAction
{
    using Context;
    using Helper;
    using UnityEngine;

    /// <summary>
    /// A focusable element of a context's grid. Each navigation input runs the matching action of
    /// its group; the result says whether the input was consumed, so the context can fall back to
    /// its own default actions.
    /// </summary>
    public class UINavControl : MonoBehaviour
    {
        [SerializeField]
        protected UINavActionGroup m_actionGroup = new UINavActionGroup();

        [SerializeField]
        private GameObject m_highlight;

        public UINavActionGroup ActionGroup
        {
            get
            {
                // Replaces a null serialized group with an empty one, so the ExecuteNav methods
                // never read actions from a null group.
                if (m_actionGroup == null)
                    m_actionGroup = new UINavActionGroup();
                return m_actionGroup;
            }
        }

        public bool IsAvailable
        {
            // this != null uses Unity's overloaded comparison, so a destroyed control reports
            // itself unavailable.
            get { return this != null && isActiveAndEnabled; }
        }

        public void OverrideActionGroup(UINavActionGroup p_actionGroup)
        {
            // A null group is ignored and the current group stays in place.
            if (p_actionGroup != null)
                m_actionGroup = p_actionGroup;
        }

        public virtual bool ExecuteOnActivation(UINavContext p_currentContext)
        {
            if (m_highlight != null)
                m_highlight.SetActive(true);
            return true;
        }

        public virtual bool ExecuteOnDeactivation(UINavContext p_currentContext)
        {
            if (m_highlight != null)
                m_highlight.SetActive(false);
            return true;
        }

        /// <summary>
        /// All eleven inputs follow one pattern. The group is read through ActionGroup on every
        /// call, so a group swapped in by OverrideActionGroup takes effect on the next input.
        /// </summary>
        public bool ExecuteNavConfirm(UINavContext p_currentContext) { return Run(ActionGroup.ConfirmAction, p_currentContext); }
        public bool ExecuteNavCancel(UINavContext p_currentContext) { return Run(ActionGroup.CancelAction, p_currentContext); }
        public bool ExecuteNavOption(UINavContext p_currentContext) { return Run(ActionGroup.OptionAction, p_currentContext); }
        public bool ExecuteNavExtra(UINavContext p_currentContext) { return Run(ActionGroup.ExtraAction, p_currentContext); }
        public bool ExecuteNavUp(UINavContext p_currentContext) { return Run(ActionGroup.UpAction, p_currentContext); }
        public bool ExecuteNavDown(UINavContext p_currentContext) { return Run(ActionGroup.DownAction, p_currentContext); }
        public bool ExecuteNavLeft(UINavContext p_currentContext) { return Run(ActionGroup.LeftAction, p_currentContext); }
        public bool ExecuteNavRight(UINavContext p_currentContext) { return Run(ActionGroup.RightAction, p_currentContext); }
        public bool ExecuteNavStart(UINavContext p_currentContext) { return Run(ActionGroup.StartAction, p_currentContext); }
        public bool ExecuteNavLeftBumper(UINavContext p_currentContext) { return Run(ActionGroup.LeftBumperAction, p_currentContext); }
        public bool ExecuteNavRightBumper(UINavContext p_currentContext) { return Run(ActionGroup.RightBumperAction, p_currentContext); }

        // No action for an input means it is not consumed.
        private static bool Run(UINavAction p_action, UINavContext p_currentContext)
        {
            if (p_action == null)
                return false;
            // The result is the action's m_consumeEvent setting, not anything its DoExecute does.
            return p_action.Execute(p_currentContext);
        }
    }
}
