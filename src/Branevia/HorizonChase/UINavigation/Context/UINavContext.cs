/*
 * Binds a UI panel to a grid of navigable controls and turns player input into actions. Each input
 * method first offers the event to the grid's active control. If there is no active control or it
 * does not handle the event, a default action from m_defaultNavActions runs. For directional
 * input, the grid moves when that default action is missing or also declines. Activation is driven
 * by a UINavContextManager through OnActivation and OnDeactivation. On enable, the context either
 * pushes itself onto UIHNavContextManager, when its Id is dynamic, or asks its manager to switch
 * to it. The IsActive and m_highlightsActive flags keep repeated activation and highlight calls
 * from running twice.
 */
using Branevia.HorizonChase.UI;
using Branevia.HorizonChase.UINavigation.Helper;
using Branevia.HorizonChase.UINavigation.UIAction;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Branevia.HorizonChase.UINavigation.Context
{
    // This class is attached to the main panel gameObject of the context. It acts as an abstraction layer for all RaceUI logic, 
    // implementing the interface INavListener for the button change and confirmation of the player.
    // Manages a grid of transitional controllers. Implements Input methods, which can be overwritten. 
    // In this way, it is possible to manipulate the behavior of the panel to handle the player's input.
    public class UINavContext : MonoBehaviour, INavListener
    {
        /// <summary>
        /// Identifies this context to both managers and decides whether it is dynamic.
        /// </summary>
        [SerializeField]
        private UINavContextId m_id;

        /// <summary>
        /// Passed to the grid on left and right moves when no control or default action handles
        /// them.
        /// </summary>
        [SerializeField]
        private bool m_invertWrapAroundOrder = false;

        /// <summary>
        /// When false, OnEnable does nothing and some other code has to activate the context.
        /// </summary>
        [SerializeField]
        private bool m_activateOnEnable = true;

        /// <summary>
        /// 是否激活
        /// </summary>
        public bool IsActive { get; private set; }
        /// <summary>
        /// When true, every OnNav* handler returns at once; OnActivation resets it to false.
        /// </summary>
        public bool SuspendInputs { get; set; }
        public UINavContextId Id { get { return m_id; } }

        public EventSystem ActiveEventSystem
        {
            get
            {
                // Needs m_manager to be set, either through SetManager or by the dynamic path in
                // OnEnable.
                return m_manager.ActiveEventSystem;
            }
        }

        [SerializeField]
        private UINavControl m_initialControl;

        [SerializeField]
        private UINavActionGroup m_defaultNavActions;

        [SerializeField]
        private UINavControlGrid m_controlGrid;

        /// <summary>
        /// Stays null until SetManager is called or OnEnable takes the dynamic path; OnDisable
        /// clears it again for dynamic contexts.
        /// </summary>
        private UINavContextManager m_manager;

        /// <summary>
        /// Makes sure the grid listeners are added only once per highlight cycle.
        /// </summary>
        private bool m_highlightsActive = false;

        /// <summary>
        /// 是否为动态导航上下文
        /// </summary>
        private bool _isDynamic;

        public UINavActionGroup DefaultActions { get { return m_defaultNavActions; } }
        public bool ActivateOnEnable
        {
            get { return m_activateOnEnable; }
            set { m_activateOnEnable = value; }
        }
        public UINavControl InitialControl
        {
            get { return m_initialControl; }
            set { m_initialControl = value; }
        }
        /// <summary>
        /// _isDynamic is computed here and reused by OnDisable, so the same context pops exactly
        /// when it pushed. A non-dynamic context with no manager yet changes nothing, because
        /// RequestContextChange returns silently.
        /// </summary>
        private void OnEnable()
        {
            if (m_activateOnEnable)
            {
                //添加动态导航
                _isDynamic = UIHNavContextManager.instance != null && UIHNavContextManager.instance.IsDynamicNavContext(Id);
                //动态导航时
                if (_isDynamic)
                {
                    m_manager = UINavContextManager.Instance;
                    UIHNavContextManager.instance.PushNavContext(this);
                }
                else
                {
                    RequestContextChange(Id);
                }
            }
        }

        /// <summary>
        /// Non-dynamic contexts do nothing on disable.
        /// </summary>
        private void OnDisable()
        {
            if (_isDynamic)
            {
                if (UIHNavContextManager.instance != null)
                {
                    UIHNavContextManager.instance.PopNavContext(this);
                }
                m_manager = null;
            }
        }

        public void SetManager(UINavContextManager p_manager)
        {
            m_manager = p_manager;
        }

        public void SetActiveControl(UINavControl p_control)
        {
            m_controlGrid.SetActiveControl(p_control);
        }

        /// <summary>
        /// The grid is rebuilt from scratch, and its rows come in argument order. For example,
        /// SetControls(top, bottom) makes top row 0 and bottom row 1.
        /// </summary>
        public void SetControls(params List<UINavControl>[] p_controlRows)
        {
            m_controlGrid.ClearGrid();
            for (int i = 0; i < p_controlRows.Length; i++)
            {
                m_controlGrid.AddRow(p_controlRows[i]);
            }
        }

        public void Deactivate()
        {
            // Does nothing unless the manager's current context is this one.
            if (m_manager.ActiveContext == this)
            {
                m_manager.DeactivateCurrentContext();
            }
        }

        public virtual void OnActivation(bool p_activateHighlighting)
        {
            // Makes repeated activation harmless until OnDeactivation resets IsActive.
            if (IsActive)
                return;

            IsActive = true;
            SuspendInputs = false;

            // The grid is initialized before the initial control is applied, so InitialControl
            // takes precedence over whatever control Initialize selects.
            m_controlGrid.Initialize();

            if (InitialControl != null)
            {
                SetActiveControl(InitialControl);
            }

            if (p_activateHighlighting)
            {
                ActivateControlHighlights();
                if (m_controlGrid.ActiveControl != null)
                {
                    OnControlActivation(m_controlGrid.ActiveControl);
                }
            }
        }

        public virtual void OnDeactivation()
        {
            // Deactivation sends OnControlDeactivation to every control in the grid, not only the
            // active one.
            if (!IsActive)
                return;

            IsActive = false;
            DeactivateControlHighlights();

            List<UINavControl> controls = m_controlGrid.GetAllControls();
            for (int i = 0; i < controls.Count; i++)
            {
                OnControlDeactivation(controls[i]);
            }
        }

        public void ActivateControlHighlights()
        {
            // The guard prevents the same handlers from being subscribed twice. The activation
            // callback fires right away for the current control, and that callback ignores null.
            if (!m_highlightsActive)
            {
                m_controlGrid.AddControlActivationListener(OnControlActivation);
                m_controlGrid.AddControlDeactivationListener(OnControlDeactivation);
                OnControlActivation(m_controlGrid.ActiveControl);
                m_highlightsActive = true;
            }
        }

        public void DeactivateControlHighlights()
        {
            // Runs whether or not highlights were active, and it clears the flag so a later
            // ActivateControlHighlights subscribes again.
            m_controlGrid.RemoveControlActivationListener(OnControlActivation);
            m_controlGrid.RemoveControlDeactivationListener(OnControlDeactivation);
            OnControlDeactivation(m_controlGrid.ActiveControl);
            m_highlightsActive = false;
        }

        public void RequestContextChange(UINavContextId p_newContext)
        {
            // Without a manager the request is dropped silently.
            if (m_manager != null)
            {
                m_manager.ChangeContext(p_newContext);
            }
        }

        public void RequestRevertContext()
        {
            if (m_manager != null)
            {
                m_manager.RevertContext();
            }
        }

        protected virtual void OnControlActivation(UINavControl p_control)
        {
            // A null control is ignored, so callers may pass the grid's ActiveControl without
            // checking it.
            if (p_control != null)
            {
                p_control.ExecuteOnActivation(this);
            }
        }

        protected virtual void OnControlDeactivation(UINavControl p_control)
        {
            if (p_control != null)
            {
                p_control.ExecuteOnDeactivation(this);
            }
        }

        public virtual void OnNavConfirm()
        {
            if (SuspendInputs)
                return;
            // The active control gets the first chance; the default ConfirmAction runs only when
            // there is no active control or its ExecuteNavConfirm returns false.
            if (m_controlGrid.ActiveControl == null || !m_controlGrid.ActiveControl.ExecuteNavConfirm(this))
            {
                if (m_defaultNavActions.ConfirmAction != null)
                {
                    m_defaultNavActions.ConfirmAction.Execute(this);
                }
            }
        }

        public virtual void OnNavCancel()
        {
            if (SuspendInputs)
                return;
            if (m_controlGrid.ActiveControl == null || !m_controlGrid.ActiveControl.ExecuteNavCancel(this))
            {
                if (m_defaultNavActions.CancelAction != null)
                {
                    m_defaultNavActions.CancelAction.Execute(this);
                }
            }
        }

        public virtual void OnNavOption()
        {
            if (SuspendInputs)
                return;
            if (m_controlGrid.ActiveControl == null || !m_controlGrid.ActiveControl.ExecuteNavOption(this))
            {
                if (m_defaultNavActions.OptionAction != null)
                {
                    m_defaultNavActions.OptionAction.Execute(this);
                }
            }
        }

        public virtual void OnNavExtra()
        {
            if (SuspendInputs)
                return;
            if (m_controlGrid.ActiveControl == null || !m_controlGrid.ActiveControl.ExecuteNavExtra(this))
            {
                if (m_defaultNavActions.ExtraAction != null)
                {
                    m_defaultNavActions.ExtraAction.Execute(this);
                }
            }
        }

        public virtual void OnNavUp()
        {
            if (SuspendInputs)
                return;
            if (m_controlGrid.ActiveControl == null || !m_controlGrid.ActiveControl.ExecuteNavUp(this))
            {
                // Falls through twice. If the control does not handle Up and UpAction is null or
                // returns false, the grid moves to the previous row.
                if (m_defaultNavActions.UpAction == null || !m_defaultNavActions.UpAction.Execute(this))
                {
                    m_controlGrid.PreviousRow();
                }
            }
        }

        public virtual void OnNavDown()
        {
            if (SuspendInputs)
                return;
            if (m_controlGrid.ActiveControl == null || !m_controlGrid.ActiveControl.ExecuteNavDown(this))
            {
                if (m_defaultNavActions.DownAction == null || !m_defaultNavActions.DownAction.Execute(this))
                {
                    m_controlGrid.NextRow();
                }
            }
        }

        public virtual void OnNavLeft()
        {
            if (SuspendInputs)
                return;
            if (m_controlGrid.ActiveControl == null || !m_controlGrid.ActiveControl.ExecuteNavLeft(this))
            {
                if (m_defaultNavActions.LeftAction == null || !m_defaultNavActions.LeftAction.Execute(this))
                {
                    // Left and right move within the current row, and the wrap order depends on
                    // m_invertWrapAroundOrder.
                    m_controlGrid.PreviousControl(m_invertWrapAroundOrder);
                }
            }
        }

        public virtual void OnNavRight()
        {
            if (SuspendInputs)
                return;
            if (m_controlGrid.ActiveControl == null || !m_controlGrid.ActiveControl.ExecuteNavRight(this))
            {
                if (m_defaultNavActions.RightAction == null || !m_defaultNavActions.RightAction.Execute(this))
                {
                    m_controlGrid.NextControl(m_invertWrapAroundOrder);
                }
            }
        }

        public virtual void OnNavStart()
        {
            if (SuspendInputs)
                return;
            if (m_controlGrid.ActiveControl == null || !m_controlGrid.ActiveControl.ExecuteNavStart(this))
            {
                if (m_defaultNavActions.StartAction != null)
                {
                    m_defaultNavActions.StartAction.Execute(this);
                }
            }
        }

        /// <summary>
        /// Unlike the other handlers, the bumper handlers are not virtual, so subclasses cannot
        /// override them.
        /// </summary>
        public void OnNavLeftBumper()
        {
            if (SuspendInputs)
                return;
            if (m_controlGrid.ActiveControl == null || !m_controlGrid.ActiveControl.ExecuteNavLeftBumper(this))
            {
                if (m_defaultNavActions.LeftBumperAction != null)
                {
                    m_defaultNavActions.LeftBumperAction.Execute(this);
                }
            }
        }

        public void OnNavRightBumper()
        {
            if (SuspendInputs)
                return;
            if (m_controlGrid.ActiveControl == null || !m_controlGrid.ActiveControl.ExecuteNavRightBumper(this))
            {
                if (m_defaultNavActions.RightBumperAction != null)
                {
                    m_defaultNavActions.RightBumperAction.Execute(this);
                }
            }
        }
    }
}
