/*
 * Turns gamepad input, read through InControl, and fixed keyboard keys into eleven UI navigation
 * commands, and forwards each press to the callbacks subscribed for it. The constructor creates
 * one PlayerAction per command and gives it default gamepad bindings. Listeners subscribe either
 * as a whole INavListener or one command at a time by NavActionType. A caller must invoke
 * CheckActions repeatedly to poll, and it dispatches only commands with at least one subscriber.
 * After any dispatch, m_lastInputTime blocks every command until m_inputDelay seconds of level
 * time pass, while WasPressed reads gamepad state directly with no throttle and no keyboard.
 */
namespace Branevia.HorizonChase.UINavigation.Helper
{
    using UnityEngine;
    using InControl;

    public class NavActionSet : PlayerActionSet
    {
        /// <summary>
        /// Created in the constructor through CreatePlayerAction and assigned nowhere else, so they
        /// are set for the life of the instance.
        /// </summary>
        private PlayerAction m_up;
        private PlayerAction m_down;
        private PlayerAction m_left;
        private PlayerAction m_right;
        private PlayerAction m_confirm;
        private PlayerAction m_cancel;
        private PlayerAction m_option;
        private PlayerAction m_extra;
        private PlayerAction m_start;
        private PlayerAction m_leftBumper;
        private PlayerAction m_rightBumper;

        /// <summary>
        /// One multicast delegate per command; each stays null until a callback is added, and
        /// ProcessAction skips a command whose delegate is null, so unsubscribed commands are not
        /// even polled.
        /// </summary>
        private System.Action m_onNavUp;
        private System.Action m_onNavDown;
        private System.Action m_onNavLeft;
        private System.Action m_onNavRight;
        private System.Action m_onNavConfirm;
        private System.Action m_onNavCancel;
        private System.Action m_onNavOption;
        private System.Action m_onNavExtra;
        private System.Action m_onNavStart;
        private System.Action m_onNavLeftBumper;
        private System.Action m_onNavRightBumper;

        /// <summary>
        /// Level time of the most recent dispatched press; it starts at 0, so input is ignored
        /// until timeSinceLevelLoad passes 0.1.
        /// </summary>
        private float m_lastInputTime;
        /// <summary>
        /// Throttle window in seconds: after a press handled at 2.00 s, CheckActions does nothing
        /// until timeSinceLevelLoad is above 2.10, since the comparison is strict.
        /// </summary>
        private float m_inputDelay = 0.1f;

        public NavActionSet()
        {
            m_up = CreatePlayerAction("NavUp");
            m_down = CreatePlayerAction("NavDown");
            m_left = CreatePlayerAction("NavLeft");
            m_right = CreatePlayerAction("NavRight");
            m_confirm = CreatePlayerAction("NavConfirm");
            m_cancel = CreatePlayerAction("NavCancel");
            m_option = CreatePlayerAction("NavOption");
            m_extra = CreatePlayerAction("NavExtra");
            m_start = CreatePlayerAction("NavStart");
            m_leftBumper = CreatePlayerAction("NavLeftBumper");
            m_rightBumper = CreatePlayerAction("NavRightBumper");

            // Called last so that every action field already exists; every new instance therefore
            // starts with the gamepad defaults.
            SetDefaultBindings();
        }

        /// <summary>
        /// Each direction gets both the D-pad and the left stick, and start gets both Start and
        /// Options, so either source triggers the command; keyboard keys are not bindings here but
        /// are checked separately in CheckActions.
        /// </summary>
        public void SetDefaultBindings()
        {
            m_up.AddDefaultBinding(InControl.InputControlType.DPadUp);
            m_up.AddDefaultBinding(InControl.InputControlType.LeftStickUp);

            m_down.AddDefaultBinding(InControl.InputControlType.DPadDown);
            m_down.AddDefaultBinding(InControl.InputControlType.LeftStickDown);

            m_left.AddDefaultBinding(InControl.InputControlType.DPadLeft);
            m_left.AddDefaultBinding(InControl.InputControlType.LeftStickLeft);

            m_right.AddDefaultBinding(InControl.InputControlType.DPadRight);
            m_right.AddDefaultBinding(InControl.InputControlType.LeftStickRight);

            m_confirm.AddDefaultBinding(InControl.InputControlType.Action1); // A
            m_cancel.AddDefaultBinding(InControl.InputControlType.Action2);  // B
            m_option.AddDefaultBinding(InControl.InputControlType.Action4); // Y
            m_extra.AddDefaultBinding(InControl.InputControlType.Action3); // X

            m_start.AddDefaultBinding(InControl.InputControlType.Start);
            m_start.AddDefaultBinding(InControl.InputControlType.Options);

            m_leftBumper.AddDefaultBinding(InControl.InputControlType.LeftBumper);
            m_rightBumper.AddDefaultBinding(InControl.InputControlType.RightBumper);
        }

        /// <summary>
        /// Subscribes all eleven interface methods at once; p_listener must not be null, since
        /// reading its first method throws before anything is subscribed. Adding the same listener
        /// twice subscribes it twice, so each press then calls it twice.
        /// </summary>
        public void AddListener(INavListener p_listener)
        {
            m_onNavUp       += p_listener.OnNavUp;
            m_onNavDown     += p_listener.OnNavDown;
            m_onNavLeft     += p_listener.OnNavLeft;
            m_onNavRight    += p_listener.OnNavRight;
            m_onNavConfirm  += p_listener.OnNavConfirm;
            m_onNavCancel   += p_listener.OnNavCancel;
            m_onNavOption   += p_listener.OnNavOption;
            m_onNavExtra    += p_listener.OnNavExtra;
            m_onNavStart += p_listener.OnNavStart;
            m_onNavLeftBumper += p_listener.OnNavLeftBumper;
            m_onNavRightBumper += p_listener.OnNavRightBumper;
        }

        /// <summary>
        /// Each call removes one subscription per method, matching by listener instance and method,
        /// so a listener added twice needs two calls; removing one that was never added leaves the
        /// delegates as they were.
        /// </summary>
        public void RemoveListener(INavListener p_listener)
        {
            m_onNavUp       -= p_listener.OnNavUp;
            m_onNavDown     -= p_listener.OnNavDown;
            m_onNavLeft     -= p_listener.OnNavLeft;
            m_onNavRight    -= p_listener.OnNavRight;
            m_onNavConfirm  -= p_listener.OnNavConfirm;
            m_onNavCancel   -= p_listener.OnNavCancel;
            m_onNavOption   -= p_listener.OnNavOption;
            m_onNavExtra    -= p_listener.OnNavExtra;
            m_onNavStart -= p_listener.OnNavStart;
            m_onNavLeftBumper -= p_listener.OnNavLeftBumper;
            m_onNavRightBumper -= p_listener.OnNavRightBumper;
        }

        /// <summary>
        /// The gate is tested once per call, so several commands pressed on the same frame all
        /// fire, in the order listed below, even though the first one already refreshes
        /// m_lastInputTime.
        /// </summary>
        public void CheckActions()
        {
            if ((Time.timeSinceLevelLoad > (m_lastInputTime + m_inputDelay)))
            {
                // Each command pairs its PlayerAction with one fixed keyboard key; either source
                // firing dispatches the callback.
                ProcessAction(m_up,     KeyCode.UpArrow,       m_onNavUp);
                ProcessAction(m_down,   KeyCode.DownArrow,     m_onNavDown);
                ProcessAction(m_left,   KeyCode.LeftArrow,     m_onNavLeft);
                ProcessAction(m_right,  KeyCode.RightArrow,    m_onNavRight);
                ProcessAction(m_confirm, KeyCode.Return,       m_onNavConfirm);
                ProcessAction(m_cancel,  KeyCode.Escape,       m_onNavCancel);
                ProcessAction(m_option,  KeyCode.O,            m_onNavOption);
                ProcessAction(m_extra,   KeyCode.K,            m_onNavExtra);
                ProcessAction(m_start,  KeyCode.Pause,            m_onNavStart);
                ProcessAction(m_leftBumper, KeyCode.I,            m_onNavLeftBumper);
                ProcessAction(m_rightBumper, KeyCode.P,            m_onNavRightBumper);
            }
        }

        /// <summary>
        /// Fires when the action or the key went down this frame rather than merely being held,
        /// then stamps the time that arms the throttle. If the callback throws, the stamp is
        /// skipped and the exception leaves CheckActions, so later commands in that pass are not
        /// processed.
        /// </summary>
        private void ProcessAction(PlayerAction p_playerAction, KeyCode p_keyCode, System.Action p_callback)
        {
            if (p_callback != null)
            {
                if (p_playerAction.WasPressed || Input.GetKeyDown(p_keyCode))
                {
                    p_callback();
                    m_lastInputTime = Time.timeSinceLevelLoad;
                }
            }
        }

        /// <summary>
        /// Routes a single callback to one command's delegate; a type outside the listed cases is
        /// ignored, and adding null leaves the delegate unchanged.
        /// </summary>
        public void AddListener(NavActionType type, System.Action p_listener)
        {
            switch (type)
            {
                case NavActionType.Up:
                    m_onNavUp += p_listener;
                    break;
                case NavActionType.Down:
                    m_onNavDown += p_listener;
                    break;
                case NavActionType.Left:
                    m_onNavLeft += p_listener;
                    break;
                case NavActionType.Right:
                    m_onNavRight += p_listener;
                    break;
                case NavActionType.Confirm:
                    m_onNavConfirm += p_listener;
                    break;
                case NavActionType.Cancel:
                    m_onNavCancel += p_listener;
                    break;
                case NavActionType.Option:
                    m_onNavOption += p_listener;
                    break;
                case NavActionType.Extra:
                    m_onNavExtra += p_listener;
                    break;
                case NavActionType.Start:
                    m_onNavStart += p_listener;
                    break;
                case NavActionType.LeftBumper:
                    m_onNavLeftBumper += p_listener;
                    break;
                case NavActionType.RightBumper:
                    m_onNavRightBumper += p_listener;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mirrors the typed AddListener: it removes one matching subscription from the chosen
        /// command, and does nothing for an unlisted type or for a callback never added.
        /// </summary>
        public void RemoveListener(NavActionType type, System.Action p_listener)
        {
            switch (type)
            {
                case NavActionType.Up:
                    m_onNavUp -= p_listener;
                    break;
                case NavActionType.Down:
                    m_onNavDown -= p_listener;
                    break;
                case NavActionType.Left:
                    m_onNavLeft -= p_listener;
                    break;
                case NavActionType.Right:
                    m_onNavRight -= p_listener;
                    break;
                case NavActionType.Confirm:
                    m_onNavConfirm -= p_listener;
                    break;
                case NavActionType.Cancel:
                    m_onNavCancel -= p_listener;
                    break;
                case NavActionType.Option:
                    m_onNavOption -= p_listener;
                    break;
                case NavActionType.Extra:
                    m_onNavExtra -= p_listener;
                    break;
                case NavActionType.Start:
                    m_onNavStart -= p_listener;
                    break;
                case NavActionType.LeftBumper:
                    m_onNavLeftBumper -= p_listener;
                    break;
                case NavActionType.RightBumper:
                    m_onNavRightBumper -= p_listener;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reports only InControl's pressed-this-frame state for the command's action, so it
        /// ignores the keyboard keys, the throttle and whether anyone is subscribed; an unlisted
        /// type gives false.
        /// </summary>
        public bool WasPressed(NavActionType type)
        {
            var wasPressed = false;

            switch (type)
            {
                case NavActionType.Up:
                    wasPressed = m_up.WasPressed;
                    break;
                case NavActionType.Down:
                    wasPressed = m_down.WasPressed;
                    break;
                case NavActionType.Left:
                    wasPressed = m_left.WasPressed;
                    break;
                case NavActionType.Right:
                    wasPressed = m_right.WasPressed;
                    break;
                case NavActionType.Confirm:
                    wasPressed = m_confirm.WasPressed;
                    break;
                case NavActionType.Cancel:
                    wasPressed = m_cancel.WasPressed;
                    break;
                case NavActionType.Option:
                    wasPressed = m_option.WasPressed;
                    break;
                case NavActionType.Extra:
                    wasPressed = m_extra.WasPressed;
                    break;
                case NavActionType.Start:
                    wasPressed = m_start.WasPressed;
                    break;
                case NavActionType.LeftBumper:
                    wasPressed = m_leftBumper.WasPressed;
                    break;
                case NavActionType.RightBumper:
                    wasPressed = m_rightBumper.WasPressed;
                    break;
                default:
                    break;
            }

            return wasPressed;
        }
    }
}
