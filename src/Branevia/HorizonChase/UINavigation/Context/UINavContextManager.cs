using System.Collections;
using System.Collections.Generic;
using Branevia.HorizonChase.UINavigation.Helper;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Branevia.HorizonChase.UINavigation.Context
{
    /// <summary>
    /// Keeps the scene's navigation contexts, the one that is active and the ones before it, and
    /// sends the navigation inputs (gamepad and keyboard) to the active one each frame.
    /// </summary>
    public class UINavContextManager : MonoBehaviour
    {
        public static UINavContextManager Instance { get; private set; }

        /// <summary>
        /// Contexts that are inactive when the scene starts are found only if they are listed here.
        /// </summary>
        [SerializeField]
        private List<UINavContext> m_navContexts = new List<UINavContext>();

        private readonly List<UINavContext> m_history = new List<UINavContext>();
        private NavActionSet m_actionSet;
        private UINavContext m_listeningContext;
        private Coroutine m_pendingChange;
        private bool m_isActive = true;

        public UINavContext ActiveContext { get; private set; }

        public UINavContextId ActiveContextId
        {
            get { return ActiveContext != null ? ActiveContext.Id : UINavContextId.None; }
        }

        public EventSystem ActiveEventSystem
        {
            get { return EventSystem.current; }
        }

        private void Awake()
        {
            Instance = this;
            m_actionSet = new NavActionSet();

            if (m_navContexts == null)
                m_navContexts = new List<UINavContext>();
            List<UINavContext> listed = new List<UINavContext>(m_navContexts);
            m_navContexts.Clear();
            for (int i = 0; i < listed.Count; i++)
                AddNavContext(listed[i]);

            UINavContext[] found = FindObjectsOfType<UINavContext>();
            for (int i = 0; i < found.Length; i++)
                AddNavContext(found[i]);
        }

        /// <summary>
        /// Contexts that were enabled before this manager existed could not ask for activation, so
        /// the first of them that wants it is activated here.
        /// </summary>
        private void Start()
        {
            if (ActiveContext != null)
                return;

            for (int i = 0; i < m_navContexts.Count; i++)
            {
                UINavContext context = m_navContexts[i];
                if (context != null && context.ActivateOnEnable && context.gameObject.activeInHierarchy)
                {
                    ChangeContext(context.Id);
                    return;
                }
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        private void Update()
        {
            if (m_isActive && ActiveContext != null)
                m_actionSet.CheckActions();
        }

        /// <summary>
        /// While inactive no navigation input reaches the contexts.
        /// </summary>
        public void SetActive(bool p_active)
        {
            m_isActive = p_active;
        }

        public void AddNavContext(UINavContext p_context)
        {
            if (p_context == null)
                return;

            p_context.SetManager(this);
            if (!m_navContexts.Contains(p_context))
                m_navContexts.Add(p_context);
        }

        public void RemoveNavContext(UINavContext p_context)
        {
            if (p_context == null)
                return;

            if (ActiveContext == p_context)
                DeactivateCurrentContext();
            m_navContexts.Remove(p_context);
            m_history.RemoveAll(c => c == p_context);
        }

        /// <summary>
        /// Changing to the context that is already active activates it again, which rebuilds its
        /// grid. With a positive delay the change happens that many seconds later.
        /// </summary>
        public void ChangeContext(UINavContextId p_id, float p_delay = 0f)
        {
            UINavContext context = FindContext(p_id);
            if (context == null)
            {
                HDebug.LogWarning(string.Format("[UINavContextManager] No navigation context with id {0}.", p_id));
                return;
            }

            if (m_pendingChange != null)
            {
                StopCoroutine(m_pendingChange);
                m_pendingChange = null;
            }

            if (p_delay > 0f && isActiveAndEnabled)
                m_pendingChange = StartCoroutine(ChangeContextDelayed(context, p_delay));
            else
                Activate(context, true);
        }

        public void RevertContext()
        {
            while (m_history.Count > 0)
            {
                UINavContext previous = m_history[m_history.Count - 1];
                m_history.RemoveAt(m_history.Count - 1);
                if (previous != null && previous != ActiveContext && m_navContexts.Contains(previous))
                {
                    Activate(previous, false);
                    return;
                }
            }
        }

        public void DeactivateCurrentContext()
        {
            if (ActiveContext == null)
                return;

            UINavContext context = ActiveContext;
            ActiveContext = null;
            SetListeningContext(null);
            context.OnDeactivation();
        }

        private IEnumerator ChangeContextDelayed(UINavContext p_context, float p_delay)
        {
            yield return new WaitForSeconds(p_delay);
            m_pendingChange = null;
            if (p_context != null && m_navContexts.Contains(p_context))
                Activate(p_context, true);
        }

        private void Activate(UINavContext p_context, bool p_keepHistory)
        {
            UINavContext previous = ActiveContext;
            if (previous != null)
            {
                previous.OnDeactivation();
                if (p_keepHistory && previous != p_context)
                    m_history.Add(previous);
            }

            ActiveContext = p_context;
            SetListeningContext(p_context);
            p_context.OnActivation(true);
        }

        private void SetListeningContext(UINavContext p_context)
        {
            if (m_listeningContext != null)
                m_actionSet.RemoveListener(m_listeningContext);
            m_listeningContext = p_context;
            if (m_listeningContext != null)
                m_actionSet.AddListener(m_listeningContext);
        }

        // The latest registered context with the id wins, so a dynamic context pushed on top of a
        // static one with the same id is the one used.
        private UINavContext FindContext(UINavContextId p_id)
        {
            for (int i = m_navContexts.Count - 1; i >= 0; i--)
            {
                if (m_navContexts[i] != null && m_navContexts[i].Id == p_id)
                    return m_navContexts[i];
            }
            return null;
        }
    }
}
