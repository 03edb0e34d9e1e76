// Stand-in for the Unity engine: the player loop that the engine runs and the host drives.
// Messages are found by name (private ones too); a frame runs the device's messages
// (UnitySendMessage), Start, Update, due Invokes, coroutines, LateUpdate, end-of-frame coroutines
// and then the deferred Destroys. Game time moves a fixed step per frame, so runs repeat.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine stand-in: run frames, quit, reset between tests.</summary>
    public static class PlayerLoop
    {
        /// <summary>Game seconds per frame.</summary>
        public const float FrameStep = 1f / 30f;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        private static bool _inFrame;
        private static int _fillDepth;
        internal static readonly int MainThread = Environment.CurrentManagedThreadId;

        public static bool QuitRequested { get; private set; }
        internal static void RequestQuit() { QuitRequested = true; }

        /// <summary>The platform the player runs as (Application.platform).</summary>
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>The Java classes the host registered, by name, with their static fields.</summary>
        internal static readonly Dictionary<string, Dictionary<string, object>> JavaStatics = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>Registers a Java class with a static field, which AndroidJavaClass.GetStatic reads.</summary>
        public static void SetJavaStatic(string className, string fieldName, object value)
        {
            if (!JavaStatics.TryGetValue(className, out Dictionary<string, object> statics)) JavaStatics[className] = statics = new Dictionary<string, object>();
            statics[fieldName] = value;
        }

        /// <summary>The device's messages not yet sent: object name, method name, message.</summary>
        private static readonly List<string[]> _messages = new List<string[]>();

        /// <summary>
        /// The device's UnitySendMessage, from any thread: at the start of the next frame, on the
        /// main thread, the active object of that name gets the message by SendMessage.
        /// </summary>
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            lock (_messages) _messages.Add(new[] { objectName, methodName, message });
        }

        private static void RunMessages()
        {
            string[][] due;
            lock (_messages)
            {
                due = _messages.ToArray();
                _messages.Clear();
            }
            foreach (string[] m in due)
            {
                GameObject go = GameObject.Find(m[0]);
                if (go != null) go.SendMessage(m[1], m[2]);
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            Time.Advance();
            _inFrame = true;
            try
            {
                int frame = Time.frameCount;
                RunMessages();
                // No FixedUpdate message is sent in this stub, unlike Unity, which calls
                // FixedUpdate on its fixed timestep; here only coroutines waiting on the fixed
                // phase resume, once per frame.
                ResumeCoroutines(frame, Coroutine.Phase.Fixed);
                foreach (MonoBehaviour mb in LiveBehaviours())
                {
                    if (mb.started || !mb.awoken || !mb.isActiveAndEnabled || mb.destroyed) continue;
                    mb.started = true;
                    object r = Call(mb, "Start", null);
                    if (r is IEnumerator e) mb.StartCoroutine(e);
                }
                foreach (MonoBehaviour mb in LiveBehaviours())
                    if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "Update", null);
                RunInvokes();
                ResumeCoroutines(frame, Coroutine.Phase.Update);
                foreach (MonoBehaviour mb in LiveBehaviours())
                    if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "LateUpdate", null);
                ResumeCoroutines(frame, Coroutine.Phase.EndOfFrame);
                RunDestroyQueue();
            }
            finally
            {
                _inFrame = false;
            }
        }

        public static void RunFrames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Frame(); }

        /// <summary>Runs frames until the condition holds; false when the frame limit came first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (QuitRequested) return false;
                Frame();
            }
            return condition();
        }

        /// <summary>Sends OnApplicationQuit to every behaviour, then destroys every object.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in LiveBehaviours()) Call(mb, "OnApplicationQuit", null);
            foreach (GameObject go in _objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
        }

        /// <summary>Destroys every object and clears time, queues, input and the quit flag (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            _objects.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroyQueue.Clear();
            _prefabContent.Clear();
            lock (_messages) _messages.Clear();
            HostInput.Clear();
            QuitRequested = false;
            Time.Reset();
        }

        private static readonly Dictionary<string, Action<GameObject>> _prefabContent = new Dictionary<string, Action<GameObject>>();

        /// <summary>
        /// Gives each placeholder prefab of that asset name the content the prefab has and the
        /// checkout doesn't hold (its script, children, lists); the build runs on the prefab when it
        /// is made. Cleared by Reset.
        /// </summary>
        public static void SetPrefabContent(string assetName, Action<GameObject> build) { _prefabContent[assetName] = build; }

        internal static void BuildPrefab(GameObject prefab)
        {
            if (_prefabContent.TryGetValue(prefab.name, out Action<GameObject> build)) build(prefab);
        }

        internal static IEnumerable<GameObject> AllGameObjects() { return _objects.ToArray(); }
        internal static void Register(GameObject go) { _objects.Add(go); }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in _objects)
                foreach (Component c in go.components)
                    if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            return list;
        }

        #region messages

        private static MethodInfo Find(Type type, string name, int argCount)
        {
            string key = type.FullName + "::" + name + "/" + argCount;
            lock (_methods)
            {
                if (_methods.TryGetValue(key, out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == argCount && !m.IsAbstract && !m.ContainsGenericParameters) { found = m; break; }
                    }
                }
                _methods[key] = found;
                return found;
            }
        }

        private static object Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name, 0);
            object[] args = null;
            if (arg != null)
            {
                MethodInfo m1 = Find(mb.GetType(), name, 1);
                if (m1 != null) { m = m1; args = new object[] { arg }; }
            }
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static object CallMethod(MonoBehaviour mb, string name, object arg) { return Call(mb, name, arg); }
        internal static void SendMessage(MonoBehaviour mb, string name, object arg) { Call(mb, name, arg); }

        /// <summary>Runs Awake once, then OnEnable when the behaviour is enabled.</summary>
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable", null);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, "OnDisable", null);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Wake(mb);
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Disable(mb);
                    StopCoroutines(mb, co => true);
                }
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        #endregion

        #region destroy

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            lock (_destroyQueue) _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunDestroyQueue()
        {
            List<KeyValuePair<Object, float>> due;
            lock (_destroyQueue)
            {
                due = _destroyQueue.FindAll(p => p.Value <= Time.time);
                _destroyQueue.RemoveAll(p => p.Value <= Time.time);
            }
            foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                // The object's scripts get OnDestroy before its children are destroyed, so they
                // can still reach them (as screens unhook their buttons).
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, true);
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.destroyed = true;
                _objects.Remove(go);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                DestroyComponent(comp, false);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool withObject)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                StopCoroutines(mb, co => true);
                CancelInvoke(mb, null);
                if (mb.awoken) Call(mb, "OnDestroy", null);
            }
            c.destroyed = true;
            if (!withObject) c.gameObject.components.Remove(c);
        }

        #endregion

        #region placeholders

        internal static GameObject NewPlaceholder(string name)
        {
            GameObject go = new GameObject(name);
            go.placeholder = true;
            return go;
        }

        /// <summary>
        /// A component added to a placeholder gets its empty serialized fields of GameObject,
        /// Transform or component types filled with blank placeholder children; arrays and lists
        /// become empty, strings empty, serializable classes new.
        /// </summary>
        internal static void FillPlaceholderFields(Component c)
        {
            if (_fillDepth > 4) return;
            _fillDepth++;
            try
            {
                for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                        if (f.GetValue(c) != null) continue;
                        object value = BlankValue(f.FieldType, f.Name, c.transform);
                        if (value != null) f.SetValue(c, value);
                    }
                }
            }
            finally
            {
                _fillDepth--;
            }
        }

        private static object BlankValue(Type type, string name, Transform parent)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            // Unity leaves an unassigned object reference field null, while this stub builds a
            // blank placeholder child for it, so code reading such a field on a placeholder finds
            // an object.
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.IsInterface) return null;
                GameObject child = NewPlaceholder(name);
                child.transform.SetParent(parent, false);
                if (type == typeof(GameObject)) return child;
                if (type == typeof(Transform) || type == typeof(RectTransform)) return child.transform;
                return child.AddComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type)) return null;
            if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute)) && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            return null;
        }

        #endregion

        #region coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in _coroutines.ToArray())
                if (c.owner == (object)owner && !c.done && match(c)) { c.done = true; _coroutines.Remove(c); }
        }

        /// <summary>Runs a coroutine to its next wait; a nested IEnumerator runs as its own coroutine.</summary>
        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (c.done) return;
                if (!more)
                {
                    c.done = true;
                    _coroutines.Remove(c);
                    return;
                }
                object y = c.routine.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    Coroutine child = StartCoroutine(c.owner, nested);
                    if (child.done) continue;
                    y = child;
                }
                if (y is Coroutine other && other.done) continue;
                c.Wait(y, Time.frameCount, _inFrame);
                return;
            }
        }

        private static void ResumeCoroutines(int frame, Coroutine.Phase phase)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                    _coroutines.Remove(c);
                    continue;
                }
                if (c.Ready(frame, phase)) Step(c);
            }
        }

        #endregion

        #region invoke

        private class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float repeat;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
        {
            _invokes.Add(new InvokeEntry { owner = mb, method = method, at = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            _invokes.RemoveAll(e => e.owner == (object)mb && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            return _invokes.Exists(e => e.owner == (object)mb && (method == null || e.method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                if (e.at > Time.time || !_invokes.Contains(e)) continue;
                if (e.owner == null) { _invokes.Remove(e); continue; }
                if (e.repeat > 0f) e.at += e.repeat; else _invokes.Remove(e);
                Call(e.owner, e.method, null);
            }
        }

        #endregion
    }
}
