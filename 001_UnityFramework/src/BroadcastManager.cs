/*
 * Keeps one combined delegate per code in a static dictionary, which AddListener and
 * RemoveListener change through Add and Remove. Each Broadcast looks the code up and calls the
 * delegate directly when it casts to the broadcast's own callback type. Otherwise it passes the
 * arguments as an object array to Dispatch, which checks them against the listener's parameters by
 * reflection and invokes it dynamically.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Listeners keyed by a ushort code, with none to three typed arguments. A broadcast reaches the
    /// listeners registered under its code; where their argument types differ from the broadcast's,
    /// the arguments are handed on when the listeners' parameters take them (missing trailing ones
    /// as their defaults), else the broadcast is reported and skipped.
    /// </summary>
    public static class BroadcastManager
    {
        /// <summary>
        /// Codes that the framework's own events use.
        /// </summary>
        public enum EVENT : ushort
        {
            Unity_OnLoginFinish = 3012,
        }

        /// <summary>
        /// Each value is a multicast delegate whose type is fixed by the first listener added under
        /// that code.
        /// </summary>
        private static Dictionary<ushort, Delegate> _listeners = new Dictionary<ushort, Delegate>();

        #region AddListener

        public static void AddListener(ushort code, Callback handler)
        {
            Add(code, handler);
        }

        public static void AddListener<T>(ushort code, Callback<T> handler)
        {
            Add(code, handler);
        }

        public static void AddListener<T, U>(ushort code, Callback<T, U> handler)
        {
            Add(code, handler);
        }

        public static void AddListener<T, U, V>(ushort code, Callback<T, U, V> handler)
        {
            Add(code, handler);
        }

        /// <summary>
        /// A listener of a server reply or platform message (one string).
        /// </summary>
        public static void AddListener(ushort code, Callback<string> handler)
        {
            Add(code, handler);
        }

        #endregion

        #region RemoveListener

        public static void RemoveListener(ushort code, Callback handler)
        {
            Remove(code, handler);
        }

        public static void RemoveListener<T>(ushort code, Callback<T> handler)
        {
            Remove(code, handler);
        }

        public static void RemoveListener<T, U>(ushort code, Callback<T, U> handler)
        {
            Remove(code, handler);
        }

        public static void RemoveListener<T, U, V>(ushort code, Callback<T, U, V> handler)
        {
            Remove(code, handler);
        }

        public static void RemoveListener(ushort code, Callback<string> handler)
        {
            Remove(code, handler);
        }

        #endregion

        #region Broadcast

        public static void Broadcast(ushort code)
        {
            Delegate d = Get(code);
            if (d == null)
                return;
            Callback callback = d as Callback;
            if (callback != null)
                callback();
            else
                Dispatch(code, d, new object[0]);
        }

        public static void Broadcast<T>(ushort code, T arg1)
        {
            Delegate d = Get(code);
            if (d == null)
                return;
            // The cast succeeds only for the exact delegate type. For example, Broadcast<int> to
            // Callback<long> listeners falls to Dispatch, where the boxed int is not a long, so
            // the broadcast is logged and skipped.
            Callback<T> callback = d as Callback<T>;
            if (callback != null)
                callback(arg1);
            else
                Dispatch(code, d, new object[] { arg1 });
        }

        public static void Broadcast<T, U>(ushort code, T arg1, U arg2)
        {
            Delegate d = Get(code);
            if (d == null)
                return;
            Callback<T, U> callback = d as Callback<T, U>;
            if (callback != null)
                callback(arg1, arg2);
            else
                Dispatch(code, d, new object[] { arg1, arg2 });
        }

        /// <summary>
        /// V has a default, so a call that names V but gives two arguments passes default(V) as the
        /// third.
        /// </summary>
        public static void Broadcast<T, U, V>(ushort code, T arg1, U arg2, V arg3 = default(V))
        {
            Delegate d = Get(code);
            if (d == null)
                return;
            Callback<T, U, V> callback = d as Callback<T, U, V>;
            if (callback != null)
                callback(arg1, arg2, arg3);
            else
                Dispatch(code, d, new object[] { arg1, arg2, arg3 });
        }

        /// <summary>
        /// A broadcast with its arguments in an array (none, for example).
        /// </summary>
        public static void Broadcast(ushort code, params object[] args)
        {
            // Unlike the typed overloads, this goes through reflection whenever there are
            // listeners, even when count and types match.
            Delegate d = Get(code);
            if (d != null)
                Dispatch(code, d, args);
        }

        #endregion

        private static void Dispatch(ushort code, Delegate d, object[] args)
        {
            // The listener's parameter types come from its delegate type's Invoke method.
            System.Reflection.ParameterInfo[] ps = d.GetType().GetMethod("Invoke").GetParameters();
            if (args.Length > ps.Length)
            {
                LogMismatch(code, d);
                return;
            }
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                Type type = ps[i].ParameterType;
                // For example, Callback<int, string> listeners broadcast with [5] get (5, null); a
                // missing int parameter would get 0.
                values[i] = i < args.Length ? args[i] : (type.IsValueType ? Activator.CreateInstance(type) : null);
                // A null passes only for a reference-type parameter, and a value must be an
                // instance of the parameter type, with no numeric widening.
                if (values[i] == null ? type.IsValueType : !type.IsInstanceOfType(values[i]))
                {
                    LogMismatch(code, d);
                    return;
                }
            }
            try
            {
                d.DynamicInvoke(values);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // DynamicInvoke wraps a listener's exception; rethrowing the inner one keeps its
                // type and stack trace, as a direct call would.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static void Add(ushort code, Delegate handler)
        {
            Delegate d;
            _listeners.TryGetValue(code, out d);
            // Only a handler of exactly the stored type can join, so a Callback<string> cannot be
            // added where Callback<object> listeners are.
            if (d != null && d.GetType() != handler.GetType())
            {
                Debug.LogError("BroadcastManager.AddListener " + code + ": listeners are " + d.GetType() + ", the new one is " + handler.GetType());
                return;
            }
            // With no entry, d is null and Combine returns the handler itself; adding the same
            // handler twice makes it run twice.
            _listeners[code] = Delegate.Combine(d, handler);
        }

        private static void Remove(ushort code, Delegate handler)
        {
            Delegate d;
            // A handler of another type is ignored. Delegate.Remove takes out the last occurrence
            // only, and a handler that is absent leaves the list unchanged.
            if (_listeners.TryGetValue(code, out d) && d.GetType() == handler.GetType())
            {
                d = Delegate.Remove(d, handler);
                // Dropping the emptied entry makes Get return null, and it lets a listener of
                // another type register under this code later.
                if (d == null)
                    _listeners.Remove(code);
                else
                    _listeners[code] = d;
            }
        }

        private static Delegate Get(ushort code)
        {
            Delegate d;
            _listeners.TryGetValue(code, out d);
            return d;
        }

        private static void LogMismatch(ushort code, Delegate d)
        {
            Debug.LogError("BroadcastManager.Broadcast " + code + ": the arguments do not match the listeners " + d.GetType());
        }
    }
}
