// Stand-in for the Unity engine: Transform and RectTransform. Positions are plain values: a world
// position is the parent's world position plus the local one, scaled by the parent's scale; there
// is no layout pass.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal virtual void CopyLayoutTo(Transform other)
        {
            other._localPosition = _localPosition;
            other._localRotation = _localRotation;
            other._localScale = _localScale;
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            bool wasActive = go.activeInHierarchy;
            Vector3 world = position;
            Vector3 worldScale = lossyScale;
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            // Only position and scale are kept here. Unity also keeps the world rotation, while
            // this stub leaves the local rotation as it was, so the world rotation changes with
            // the new parent.
            if (worldPositionStays)
            {
                position = world;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            bool nowActive = go.activeInHierarchy;
            if (!wasActive && nowActive) PlayerLoop.Activate(go);
            else if (wasActive && !nowActive) PlayerLoop.Deactivate(go);
        }
        private static float Div(float a, float b) { return b == 0f ? a : a / b; }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void DetachChildren() { foreach (Transform c in children.ToArray()) c.SetParent(null); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }

        /// <summary>
        /// Finds a child by name or by a path of names. On a placeholder object a missing child is
        /// made as a new blank placeholder.
        /// </summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
                if (next == null)
                {
                    if (!t.go.placeholder) return null;
                    next = PlayerLoop.NewPlaceholder(part).transform;
                    next.SetParent(t, false);
                }
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 position
        {
            // Parent rotation is ignored here. Unity rotates the local position by the parent's
            // rotation before adding it, while this stub only scales it.
            get { return _parent == null ? _localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, _localPosition); }
            set
            {
                if (_parent == null) { _localPosition = value; return; }
                Vector3 d = value - _parent.position, s = _parent.lossyScale;
                _localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        /// <summary>
        /// Moves in world space here; Unity's Translate with one argument moves along the object's
        /// own axes (Space.Self).
        /// </summary>
        public void Translate(Vector3 translation) { position += translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 eulers) { _localRotation = _localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        /// <summary>
        /// Empty in this stub; Unity turns the transform so its forward axis points at the target.
        /// </summary>
        public void LookAt(Transform target) { }
        /// <summary>
        /// Rotation is left out here, unlike Unity, which applies the full transform;
        /// InverseTransformPoint below leaves it out too.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return _parent == null && _localScale == Vector3.one ? p + _localPosition : position + Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position, s = lossyScale;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }

        private Vector2 _sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        internal override void CopyLayoutTo(Transform other)
        {
            base.CopyLayoutTo(other);
            RectTransform r = (RectTransform)other;
            r._sizeDelta = _sizeDelta; r.anchorMin = anchorMin; r.anchorMax = anchorMax; r.pivot = pivot;
        }

        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(_sizeDelta, pivot); }
            set { Vector2 max = offsetMax; _sizeDelta = max - value; anchoredPosition = value + Vector2.Scale(_sizeDelta, pivot); }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - pivot); }
            set { Vector2 min = offsetMin; _sizeDelta = value - min; anchoredPosition = min + Vector2.Scale(_sizeDelta, pivot); }
        }
        /// <summary>The rectangle in local space; stretched anchors count the parent's size.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = _sizeDelta;
                if (parent is RectTransform p)
                {
                    Vector2 ps = p.rect.size;
                    size += Vector2.Scale(anchorMax - anchorMin, ps);
                }
                return new Rect(-size.x * pivot.x, -size.y * pivot.y, size.x, size.y);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = parent is RectTransform p ? p.rect.size : Vector2.zero;
            int i = (int)axis;
            Vector2 sd = _sizeDelta;
            sd[i] = size - parentSize[i] * (anchorMax[i] - anchorMin[i]);
            _sizeDelta = sd;
        }
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            Vector2 a = anchorMin; a[axis] = end ? 1 : 0; anchorMin = a;
            a = anchorMax; a[axis] = end ? 1 : 0; anchorMax = a;
            Vector2 sd = _sizeDelta; sd[axis] = size; _sizeDelta = sd;
            Vector2 ap = anchoredPosition; ap[axis] = end ? -inset - size * (1 - pivot[axis]) : inset + size * pivot[axis]; anchoredPosition = ap;
        }
        /// <summary>
        /// Corners are offset and scaled but not rotated here, unlike Unity, whose world corners
        /// follow the transform's rotation.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            Vector3 p = position, s = lossyScale;
            fourCornersArray[0] = p + Vector3.Scale(s, new Vector3(r.xMin, r.yMin, 0));
            fourCornersArray[1] = p + Vector3.Scale(s, new Vector3(r.xMin, r.yMax, 0));
            fourCornersArray[2] = p + Vector3.Scale(s, new Vector3(r.xMax, r.yMax, 0));
            fourCornersArray[3] = p + Vector3.Scale(s, new Vector3(r.xMax, r.yMin, 0));
        }
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0);
        }
    }
}
