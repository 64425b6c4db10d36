// Replaces InControl's PlayerActionSet, PlayerAction and PlayerOneAxisAction: actions read from their bindings on the active device.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public class PlayerActionSet
    {
        public PlayerAction CreatePlayerAction(string name) { return new PlayerAction(); }

        public PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negativeAction, PlayerAction positiveAction)
        {
            return new PlayerOneAxisAction(negativeAction, positiveAction);
        }
    }

    public class PlayerAction
    {
        private readonly List<BindingSource> m_bindings = new List<BindingSource>();
        private int m_frame = -1;
        private float m_value;
        private bool m_pressed;
        private bool m_wasPressed;

        public void AddDefaultBinding(InputControlType control) { m_bindings.Add(new DeviceBindingSource(control)); }

        // The strongest binding on the active device, read once a frame.
        public float Value { get { Sync(); return m_value; } }

        // True only in the frame the action goes from released to pressed.
        public bool WasPressed { get { Sync(); return m_wasPressed; } }

        private void Sync()
        {
            if (m_frame == Time.frameCount) return;
            m_frame = Time.frameCount;
            float v = 0f;
            foreach (BindingSource b in m_bindings) v = Mathf.Max(v, b.GetValue(InputManager.ActiveDevice));
            bool pressed = v > 0.5f;
            m_wasPressed = pressed && !m_pressed;
            m_pressed = pressed;
            m_value = v;
        }
    }

    // One axis from two actions: the positive action's value minus the negative one's, -1..1.
    public class PlayerOneAxisAction
    {
        private readonly PlayerAction m_negative;
        private readonly PlayerAction m_positive;

        internal PlayerOneAxisAction(PlayerAction negativeAction, PlayerAction positiveAction) { m_negative = negativeAction; m_positive = positiveAction; }

        public float Value { get { return m_positive.Value - m_negative.Value; } }
    }
}
