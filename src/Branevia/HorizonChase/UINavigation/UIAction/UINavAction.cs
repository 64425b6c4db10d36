namespace Branevia.HorizonChase.UINavigation.UIAction
{
    using Context;
    using UnityEngine;

    /// <summary>
    /// One navigation action on a control or context; Execute runs it and tells the caller whether
    /// the input was consumed.
    /// </summary>
    public class UINavAction : MonoBehaviour
    {
        [SerializeField]
        protected bool m_consumeEvent = true;

        public bool Execute(UINavContext p_currentContext)
        {
            DoExecute(p_currentContext);
            return m_consumeEvent;
        }

        protected virtual void DoExecute(UINavContext p_currentContext)
        {
        }
    }
}
