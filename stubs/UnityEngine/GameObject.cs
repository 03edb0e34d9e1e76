// Stand-in for the Unity engine: GameObject with components, active state and the blank
// placeholders that stand for prefabs and art the checkout does not hold.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>A blank stand-in for an asset that is not in the checkout.</summary>
        internal bool placeholder;
        private bool _activeSelf = true;
        private readonly Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            // Every object gets a RectTransform here, whereas in Unity a new GameObject gets a
            // plain Transform, and UI objects get a RectTransform.
            _transform = new RectTransform();
            _transform.go = this;
            components.Add(_transform);
            PlayerLoop.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool CompareTag(string tag) { return this.tag == tag; }

        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }
        internal void SetActiveSilently(bool value) { _activeSelf = value; }
        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) PlayerLoop.Activate(this);
            else if (was && !now) PlayerLoop.Deactivate(this);
        }

        internal Component AttachNew(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || componentType == typeof(RectTransform)) return _transform;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (FindComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract) AddComponent(req.m_Type0);
            Component c = AttachNew(componentType);
            if (placeholder) PlayerLoop.FillPlaceholderFields(c);
            if (activeInHierarchy && c is MonoBehaviour mb) PlayerLoop.Wake(mb);
            return c;
        }

        internal Component FindComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        private Component FindOrBlank(Type type)
        {
            Component c = FindComponent(type);
            if (c == null && placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                c = AddComponent(type);
            return c;
        }

        /// <summary>
        /// On a placeholder object, a missing concrete component is created blank and returned,
        /// whereas Unity's GetComponent never adds one and returns null.
        /// </summary>
        public T GetComponent<T>() { return (T)(object)FindOrBlank(typeof(T)); }
        public Component GetComponent(Type type) { return FindOrBlank(type); }
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
                if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)FindComponent(typeof(T));
            return component != null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public Component[] GetComponents(Type type)
        {
            return components.FindAll(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = FindInChildren(typeof(T), includeInactive);
            if (c == null && placeholder) c = FindOrBlank(typeof(T));
            return (T)(object)c;
        }
        public Component GetComponentInChildren(Type type) { return FindInChildren(type, false) ?? (placeholder ? FindOrBlank(type) : null); }
        private Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component c = FindComponent(type);
            if (c != null) return c;
            foreach (Transform child in _transform.children)
            {
                c = child.gameObject.FindInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            CollectInChildren(result, includeInactive);
        }
        private void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in _transform.children) child.gameObject.CollectInChildren(list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            // This walk does not check whether each object is active, so it can return a component
            // from an inactive parent, whereas Unity's GetComponentInParent skips inactive
            // objects.
            for (Transform t = _transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.FindComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            // The includeInactive argument is ignored and inactive parents are always searched,
            // whereas Unity leaves out inactive objects when includeInactive is false.
            for (Transform t = _transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb) PlayerLoop.SendMessage(mb, methodName, value);
        }

        /// <summary>Finds an active object by name, or by a path of names ending at it.</summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in PlayerLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go._transform;
                int i = parts.Length - 1;
                while (i > 0 && t.parent != null && t.parent.name == parts[i - 1]) { t = t.parent; i--; }
                if (i == 0 && (!rooted || t.parent == null)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag)
        {
            // Any tag string is accepted here, and an unknown tag gives null, whereas Unity throws
            // when the tag is not defined in the project.
            foreach (GameObject go in PlayerLoop.AllGameObjects())
                if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
    }
}
