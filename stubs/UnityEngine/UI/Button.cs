// Part of the Unity engine stand-in: a button whose click fires onClick.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        // A submit (a navigation confirm) presses the button, as a click does.
        public virtual void OnSubmit(EventSystems.BaseEventData eventData)
        {
            if (IsActive()) m_OnClick.Invoke();
        }
    }
}
