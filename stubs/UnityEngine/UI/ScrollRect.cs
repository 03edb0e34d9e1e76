// Stand-in for the Unity engine: ScrollRect, Scrollbar and Slider. No drawing and no inertia: a
// ScrollRect's normalized positions are read from and written to its content's position against
// the viewport, as Unity computes them; values clamp and fire onValueChanged when they change.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    internal static class Blank
    {
        /// <summary>On a placeholder object a missing part is a new blank placeholder child.</summary>
        internal static T Part<T>(Component owner, ref T field, string name) where T : Component
        {
            if (field == null && owner.gameObject != null && owner.gameObject.placeholder)
            {
                GameObject child = PlayerLoop.NewPlaceholder(name);
                child.transform.SetParent(owner.transform, false);
                field = child.GetComponent<T>();
            }
            return field;
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private Vector2 m_Position;
        private Scrollbar m_ListenedH, m_ListenedV;

        public bool horizontal = true;
        public bool vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        /// <summary>
        /// Unity's getter only returns the assigned field, which is null when unset. Here, an unset
        /// content or viewport on a placeholder object is filled with a new child through
        /// Blank.Part, and the scrollbar getters below do the same.
        /// </summary>
        public RectTransform content { get { return Blank.Part(this, ref m_Content, "Content"); } set { m_Content = value; } }
        public RectTransform viewport { get { return Blank.Part(this, ref m_Viewport, "Viewport"); } set { m_Viewport = value; } }
        public Scrollbar horizontalScrollbar
        {
            get { return Blank.Part(this, ref m_HorizontalScrollbar, "Scrollbar Horizontal"); }
            set { m_HorizontalScrollbar = value; Listen(); }
        }
        public Scrollbar verticalScrollbar
        {
            get { return Blank.Part(this, ref m_VerticalScrollbar, "Scrollbar Vertical"); }
            set { m_VerticalScrollbar = value; Listen(); }
        }
        private RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        /// <summary>
        /// Unity removes these scrollbar listeners again in OnDisable. This stub has no OnDisable,
        /// so a disabled rect still follows its scrollbars.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            Listen();
        }

        /// <summary>Moving a scrollbar moves the content, as Unity wires them.</summary>
        private void Listen()
        {
            if (m_ListenedH != null) m_ListenedH.onValueChanged.RemoveListener(SetHorizontal);
            if (m_ListenedV != null) m_ListenedV.onValueChanged.RemoveListener(SetVertical);
            m_ListenedH = m_HorizontalScrollbar;
            m_ListenedV = m_VerticalScrollbar;
            if (m_ListenedH != null) m_ListenedH.onValueChanged.AddListener(SetHorizontal);
            if (m_ListenedV != null) m_ListenedV.onValueChanged.AddListener(SetVertical);
        }
        private void SetHorizontal(float value) { SetNormalized(value, 0); }
        private void SetVertical(float value) { SetNormalized(value, 1); }

        /// <summary>The content's rectangle and the view's, both in the view's local space.</summary>
        private bool Bounds(out Rect contentBounds, out Rect viewBounds)
        {
            RectTransform view = viewRect;
            viewBounds = view.rect;
            contentBounds = default(Rect);
            if (m_Content == null) return false;
            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector3 a = view.InverseTransformPoint(corners[0]), b = view.InverseTransformPoint(corners[2]);
            contentBounds = new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
            return true;
        }

        private float GetNormalized(int axis)
        {
            if (!Bounds(out Rect c, out Rect v)) return m_Position[axis];
            float cMin = c.min[axis], vMin = v.min[axis], cSize = c.size[axis], vSize = v.size[axis];
            if (cSize <= vSize) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / (cSize - vSize);
        }

        private Vector2 Normalized { get { return new Vector2(GetNormalized(0), GetNormalized(1)); } }

        private void SetNormalized(float value, int axis)
        {
            Vector2 before = Normalized;
            if (!Bounds(out Rect c, out Rect v))
            {
                m_Position[axis] = value;
            }
            else
            {
                float newMin = v.min[axis] - value * (c.size[axis] - v.size[axis]);
                Vector3 local = m_Content.localPosition;
                float moved = local[axis] + newMin - c.min[axis];
                if (Math.Abs(local[axis] - moved) > 0.01f)
                {
                    local[axis] = moved;
                    m_Content.localPosition = local;
                }
            }
            Changed(before);
        }

        private void Changed(Vector2 before)
        {
            Vector2 after = Normalized;
            if (after == before) return;
            if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(after.x);
            if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(after.y);
            onValueChanged.Invoke(after);
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        /// <summary>There is no inertia to stop.</summary>
        public virtual void StopMovement() { }

        /// <summary>
        /// These are empty in this stub. Unity's OnBeginDrag records the pointer and content start
        /// positions that its OnDrag measures from, and OnEndDrag clears the dragging state.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }

        /// <summary>Moves the content by the drag, along the axes the rect scrolls.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            // Unity converts the pointer position into the view's local space, offsets the content
            // from where the drag began, then applies the Elastic or Clamped movement type. This
            // stub instead adds the raw event delta with no limit, so the content can be dragged
            // anywhere.
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            Vector2 before = Normalized;
            Vector3 local = m_Content.localPosition;
            if (horizontal) local.x += eventData.delta.x;
            if (vertical) local.y += eventData.delta.y;
            m_Content.localPosition = local;
            Changed(before);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] private float m_Value;
        public ScrollEvent onValueChanged = new ScrollEvent();

        public float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        internal void SetValueWithoutNotify(float input) { Set(input, false); }

        private void Set(float input, bool sendCallback)
        {
            float old = m_Value;
            m_Value = Mathf.Clamp01(input);
            if (old != m_Value && sendCallback) onValueChanged.Invoke(m_Value);
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] protected float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>Changing the range clamps the value into it (firing onValueChanged if it moves).</summary>
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } } }

        public virtual float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        protected virtual void Set(float input)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == newValue) return;
            m_Value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }
}
