// Stand-in for the Unity engine: UnityEngine.Object with Unity's fake-null, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name = "";
        internal bool destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }
        internal virtual string GetName() { return _name; }
        internal virtual void SetName(string value) { _name = value ?? ""; }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return _id; }

        private static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return other is Object o && this == o;
        }
        public override int GetHashCode() { return _id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { PlayerLoop.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { PlayerLoop.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { PlayerLoop.DestroyNow(obj); }
        /// <summary>
        /// The allowDestroyingAssets flag is ignored in this stub; in Unity, destroying an asset
        /// without that flag set to true is refused with an error.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { PlayerLoop.DestroyNow(obj); }
        /// <summary>
        /// An empty body in this stub; in Unity the target is kept alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in PlayerLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                Component c = go.FindComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (GameObject go in PlayerLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                // Only components are collected here, so FindObjectsOfType<GameObject>() gives an
                // empty array in this stub, whereas Unity returns the active GameObjects.
                foreach (Component c in go.components)
                    if (c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null); }
        /// <summary>
        /// The rotation argument is ignored here and in every other overload that takes one, unlike
        /// Unity, which gives the copy that rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position); }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, position); }

        /// <summary>
        /// Copies a GameObject tree with its components and their serialized fields; references
        /// into the copied tree are pointed at the copies. Awake and OnEnable run once the copy is
        /// complete. Other objects (textures, clips, materials) are copied memberwise.
        /// </summary>
        private static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                typeof(Object).GetField("_id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, ++_nextId);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(srcRoot, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component src && !(src is Transform))
                    CopyFields(src, (Component)pair.Value, map);
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) root.transform.position = position.Value;
            PlayerLoop.Activate(root);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(src.name, false);
            copy.placeholder = src.placeholder;
            copy.tag = src.tag;
            copy.layer = src.layer;
            copy.SetActiveSilently(src.activeSelf);
            map[src] = copy;
            map[src.transform] = copy.transform;
            src.transform.CopyLayoutTo(copy.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component nc = copy.AttachNew(c.GetType());
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledSilently(b.enabled);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool engineType = src.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool t2 = t.Assembly == typeof(Object).Assembly;
                    if (!(engineType && t2) && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    // UnityEvent fields are not copied in this stub, so the copy keeps them as the
                    // newly added component has them, whereas Unity carries the persistent
                    // listeners over to the copy.
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        /// <summary>
        /// The copy's value of a serialized field: references into the copied tree point at the
        /// copies, and arrays, lists and serializable class instances are the copy's own, as
        /// Unity's deserialized copy has them.
        /// </summary>
        private static object Remap(object value, Dictionary<Object, Object> map, int depth = 0)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : value;
            if (value == null || depth > 8) return value;
            Type type = value.GetType();
            if (value is Array arr)
            {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(Remap(item, map, depth + 1));
                return copy;
            }
            if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute)) && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly) f.SetValue(copy, Remap(f.GetValue(copy), map, depth + 1));
                return copy;
            }
            return value;
        }
    }

    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
}
