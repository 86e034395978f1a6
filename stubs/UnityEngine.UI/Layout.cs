// Stand-in for UnityEngine.UI (uGUI scrolling and layout: ScrollRect, LayoutElement, layout groups), written from the game's calls.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Unrestricted scrolling: a drag moves the content by the pointer's movement (canvas units = screen pixels);
    // after release the content goes on with its velocity, slowed each frame by decelerationRate (unscaled time).
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;

        private Vector2 m_Velocity;
        private bool m_Dragging;

        public RectTransform content { get { EnsureContent(); return m_Content; } set { m_Content = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        // A scroll view always has its content object (also before its first Awake): one is made when none was given.
        protected virtual void Awake()
        {
            EnsureContent();
        }

        private void EnsureContent()
        {
            if (m_Content == null)
            {
                // Unity's ScrollRect never creates a content object, and without one it does not
                // scroll.
                GameObject go = new GameObject("Content");
                go.transform.SetParent(transform, false);
                m_Content = go.transform as RectTransform;
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // Unity starts a drag only for the left pointer button. This stub accepts any button.
            if (!IsActive())
                return;
            m_Dragging = true;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive() || m_Content == null)
                return;
            Vector2 delta = eventData.delta;
            if (!m_Horizontal)
                delta.x = 0f;
            if (!m_Vertical)
                delta.y = 0f;
            m_Content.anchoredPosition = m_Content.anchoredPosition + delta;
            float dt = Time.unscaledDeltaTime > 0f ? Time.unscaledDeltaTime : 1f / 30f;
            // Unity works out velocity in LateUpdate from how far the content moved and blends it
            // in over frames. This stub sets it straight to this drag step divided by the frame
            // time.
            m_Velocity = m_Inertia ? delta / dt : Vector2.zero;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (m_Dragging || m_Content == null || m_Velocity == Vector2.zero)
                return;
            if (!m_Inertia)
            {
                m_Velocity = Vector2.zero;
                return;
            }
            float dt = Time.unscaledDeltaTime;
            m_Velocity = m_Velocity * Mathf.Pow(m_DecelerationRate, dt);
            if (Mathf.Abs(m_Velocity.x) < 1f)
                m_Velocity.x = 0f;
            if (Mathf.Abs(m_Velocity.y) < 1f)
                m_Velocity.y = 0f;
            m_Content.anchoredPosition = m_Content.anchoredPosition + m_Velocity * dt;
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;

        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
