// Part of the Unity engine stand-in: ScrollRect: the scroll position (the content's place within the
// viewport), its settings and onValueChanged are kept; there is no inertia (nothing moves by itself).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Scroll-wheel input does nothing here, and scrollSensitivity is never read, because this stub
    /// handles no scroll events; Unity's ScrollRect does handle them.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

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

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public MovementType movementType
        {
            get { return m_MovementType; }
            set { m_MovementType = value; }
        }

        public bool inertia
        {
            get { return m_Inertia; }
            set { m_Inertia = value; }
        }

        public float decelerationRate
        {
            get { return m_DecelerationRate; }
            set { m_DecelerationRate = value; }
        }

        public float scrollSensitivity
        {
            get { return m_ScrollSensitivity; }
            set { m_ScrollSensitivity = value; }
        }

        public Scrollbar horizontalScrollbar
        {
            get { return m_HorizontalScrollbar; }
            set { m_HorizontalScrollbar = value; }
        }

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
            set { m_VerticalScrollbar = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 velocity { get; set; }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        /// <summary>0 at the content's left edge, 1 at its right edge.</summary>
        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        /// <summary>0 at the content's bottom, 1 at its top.</summary>
        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null || eventData == null)
            {
                return;
            }
            // The pointer delta is added to the content as it is, for any button, with no clamping
            // or elastic pull whatever movementType is; Unity moves the content from its drag
            // start, in viewport space, and only for the left button.
            Vector2 delta = eventData.delta;
            Vector2 position = m_Content.anchoredPosition;
            if (m_Horizontal)
            {
                position.x += delta.x;
            }
            if (m_Vertical)
            {
                position.y += delta.y;
            }
            SetContentPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
        private float HiddenLength(int axis)
        {
            if (m_Content == null || viewRect == null)
            {
                return 0f;
            }
            return m_Content.rect.size[axis] - viewRect.rect.size[axis];
        }

        private float GetNormalizedPosition(int axis)
        {
            float hidden = HiddenLength(axis);
            if (hidden <= 0f)
            {
                // Content no larger than the viewport gives 0 here, while Unity gives 0 or 1 by
                // comparing the edges; Unity's value is also not clamped to 0..1.
                return 0f;
            }
            float offset = m_Content.anchoredPosition[axis];
            return axis == 0 ? Mathf.Clamp01(-offset / hidden) : Mathf.Clamp01(1f - offset / hidden);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            float hidden = HiddenLength(axis);
            if (m_Content == null || hidden <= 0f)
            {
                return;
            }
            Vector2 position = m_Content.anchoredPosition;
            position[axis] = axis == 0 ? -value * hidden : (1f - value) * hidden;
            SetContentPosition(position);
        }

        private void SetContentPosition(Vector2 position)
        {
            if (m_Content.anchoredPosition == position)
            {
                return;
            }
            m_Content.anchoredPosition = position;
            // Raised at once on each change here; Unity raises onValueChanged from LateUpdate.
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }
}
