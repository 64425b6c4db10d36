// Part of the Unity engine stand-in: a scroll view; dragging moves its content, which coasts after release.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        [SerializeField]
        private float m_DecelerationRate = 0.135f;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        // No layout computes the content bounds here, so the normalized position is a held value.
        private Vector2 m_NormalizedPosition;
        private Vector2 m_Velocity;
        private bool m_Dragging;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                if (value.x == m_NormalizedPosition.x && value.y == m_NormalizedPosition.y)
                    return;
                // Unity also moves the content to match a new normalized position; this stub only
                // stores the value and fires the event.
                m_NormalizedPosition = value;
                m_OnValueChanged.Invoke(m_NormalizedPosition);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        public void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // Unity ignores drags with any button but the left one; this stub starts a drag for
            // any button.
            if (!IsActive())
                return;
            m_Velocity = Vector2.zero;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive())
                return;
            // Unity places the content from the pointer's position and, unless movement is
            // unrestricted, keeps it within the content bounds; here the raw delta moves it
            // without bounds, and the velocity comes from this frame alone, unsmoothed.
            Vector2 delta = new Vector2(m_Horizontal ? eventData.delta.x : 0f, m_Vertical ? eventData.delta.y : 0f);
            MoveContent(delta);
            float deltaTime = Time.unscaledDeltaTime;
            if (deltaTime > 0f)
                m_Velocity = delta / deltaTime;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }

        // Inertia after a drag, as Unity: the velocity decays by decelerationRate per second and stops below 1.
        protected virtual void LateUpdate()
        {
            if (m_Dragging || m_Content == null)
                return;
            if (m_Velocity.x == 0f && m_Velocity.y == 0f)
                return;
            float deltaTime = Time.unscaledDeltaTime;
            float decay = Mathf.Pow(m_DecelerationRate, deltaTime);
            float vx = m_Velocity.x * decay;
            float vy = m_Velocity.y * decay;
            m_Velocity = new Vector2(Mathf.Abs(vx) < 1f ? 0f : vx, Mathf.Abs(vy) < 1f ? 0f : vy);
            MoveContent(m_Velocity * deltaTime);
        }

        private void MoveContent(Vector2 delta)
        {
            if (m_Content == null)
                return;
            m_Content.anchoredPosition = m_Content.anchoredPosition + delta;
            m_OnValueChanged.Invoke(m_NormalizedPosition);
        }
    }
}
