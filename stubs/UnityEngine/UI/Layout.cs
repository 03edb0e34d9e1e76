// Stand-in for the Unity engine: layout groups, LayoutElement and LayoutRebuilder. There is no
// layout pass each frame; ForceRebuildLayoutImmediate lays a subtree out at once in a plain way:
// groups place their children one after another, at their preferred sizes (from LayoutElement,
// Text, Image and groups) where the group controls the child's size.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>The active children that take part in layout.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> list = new List<RectTransform>();
                foreach (Transform t in transform.children)
                {
                    if (!(t is RectTransform rt) || !t.gameObject.activeInHierarchy) continue;
                    LayoutElement le = t.gameObject.FindComponent(typeof(LayoutElement)) as LayoutElement;
                    if (le != null && le.enabled && le.ignoreLayout) continue;
                    list.Add(rt);
                }
                return list;
            }
        }

        public virtual float preferredWidth { get { return Preferred(0); } }
        public virtual float preferredHeight { get { return Preferred(1); } }

        internal abstract float Preferred(int axis);
        internal abstract void Arrange();

        /// <summary>Where a block of the given size starts inside the padded rect, by alignment.</summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float surplus = rectTransform.rect.size[axis] - required;
            float alignment = axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;
            return (axis == 0 ? padding.left : padding.top) + surplus * alignment;
        }

        /// <summary>Puts a child's edge at pos from the parent's left (x) or top (y) edge.</summary>
        protected static void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        internal abstract bool isVertical { get; }

        private float ChildSize(RectTransform child, int axis)
        {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            return control ? LayoutRebuilder.PreferredSize(child, axis) : child.rect.size[axis];
        }

        internal override float Preferred(int axis)
        {
            bool along = (axis == 1) == isVertical;
            float total = 0f;
            List<RectTransform> children = rectChildren;
            foreach (RectTransform child in children)
            {
                float s = ChildSize(child, axis);
                total = along ? total + s : Math.Max(total, s);
            }
            if (along && children.Count > 1) total += m_Spacing * (children.Count - 1);
            return total + (axis == 0 ? padding.horizontal : padding.vertical);
        }

        internal override void Arrange()
        {
            List<RectTransform> children = rectChildren;
            for (int axis = 0; axis < 2; axis++)
            {
                bool along = (axis == 1) == isVertical;
                bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
                bool expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
                float inner = rectTransform.rect.size[axis] - (axis == 0 ? padding.horizontal : padding.vertical);
                if (along)
                {
                    // Along the layout axis, children get only their preferred sizes here. When
                    // force-expand is on, Unity also shares out the spare space, and it weighs
                    // flexible and minimum sizes, which this stub does not have.
                    float pos = GetStartOffset(axis, Preferred(axis) - (axis == 0 ? padding.horizontal : padding.vertical));
                    foreach (RectTransform child in children)
                    {
                        float size = ChildSize(child, axis);
                        SetChildAlongAxis(child, axis, pos, size);
                        pos += size + m_Spacing;
                    }
                }
                else
                {
                    foreach (RectTransform child in children)
                    {
                        float size = control && expand ? inner : ChildSize(child, axis);
                        SetChildAlongAxis(child, axis, GetStartOffset(axis, size), size);
                    }
                }
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool isVertical { get { return true; } }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        /// <summary>Columns fill the width (at least one); rows follow from the child count.</summary>
        private void Cells(int count, out int columns, out int rows)
        {
            float width = rectTransform.rect.width - padding.horizontal;
            columns = Math.Max(1, Mathf.FloorToInt((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
            columns = Math.Max(1, Math.Min(columns, Math.Max(count, 1)));
            rows = count == 0 ? 0 : (count + columns - 1) / columns;
        }

        internal override float Preferred(int axis)
        {
            // Columns come from the current width here; Unity's flexible grid bases its preferred
            // width on the square root of the child count, rounded up.
            Cells(rectChildren.Count, out int columns, out int rows);
            int n = axis == 0 ? columns : rows;
            return (axis == 0 ? padding.horizontal : padding.vertical) + Math.Max(0, n * m_CellSize[axis] + (n - 1) * m_Spacing[axis]);
        }

        internal override void Arrange()
        {
            List<RectTransform> children = rectChildren;
            Cells(children.Count, out int columns, out int rows);
            float startX = GetStartOffset(0, columns * m_CellSize.x + (columns - 1) * m_Spacing.x);
            float startY = GetStartOffset(1, rows * m_CellSize.y + (rows - 1) * m_Spacing.y);
            for (int i = 0; i < children.Count; i++)
            {
                SetChildAlongAxis(children[i], 0, startX + (m_CellSize.x + m_Spacing.x) * (i % columns), m_CellSize.x);
                SetChildAlongAxis(children[i], 1, startY + (m_CellSize.y + m_Spacing.y) * (i / columns), m_CellSize.y);
            }
        }
    }

    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_PreferredWidth = -1, m_PreferredHeight = -1;

        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out the subtree at once: each layout group places its children.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null || !layoutRoot.gameObject.activeInHierarchy) return;
            // Only enabled layout groups act here, top down. Unity's rebuild also runs other
            // layout controllers such as ContentSizeFitter and computes sizes from the children
            // up.
            if (layoutRoot.gameObject.FindComponent(typeof(LayoutGroup)) is LayoutGroup group && group.enabled) group.Arrange();
            foreach (Transform child in layoutRoot.children.ToArray())
                if (child is RectTransform rt) ForceRebuildLayoutImmediate(rt);
        }

        /// <summary>
        /// The preferred size: an enabled LayoutElement's value when it sets one, else the largest
        /// of the other layout elements on the object (0 when there are none).
        /// </summary>
        internal static float PreferredSize(RectTransform rect, int axis)
        {
            float best = 0f;
            float? set = null;
            foreach (Component c in rect.gameObject.components)
            {
                if (!(c is ILayoutElement e) || c.destroyed || (c is Behaviour b && !b.enabled)) continue;
                float v = axis == 0 ? e.preferredWidth : e.preferredHeight;
                if (c is LayoutElement) { if (v >= 0f) set = v; }
                else best = Math.Max(best, v);
            }
            return set ?? best;
        }
    }
}
