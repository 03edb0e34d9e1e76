// Stand-in for the Unity engine: the Java bridge. There is no Java VM off the device: an
// AndroidJavaClass finds only the classes the host registered (PlayerLoop.SetJavaStatic), with
// their static fields; making any other AndroidJavaObject or AndroidJavaClass throws, as Unity does
// when it finds no Java class. The host's Java objects subclass AndroidJavaObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AndroidJavaException : Exception
    {
        private readonly string mJavaStackTrace;
        internal AndroidJavaException(string message, string javaStackTrace) : base(message) { mJavaStackTrace = javaStackTrace; }
        public override string StackTrace { get { return mJavaStackTrace + base.StackTrace; } }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw NotFound(className); }
        protected AndroidJavaObject() { }

        internal static AndroidJavaException NotFound(string className)
        {
            return new AndroidJavaException("java.lang.ClassNotFoundException: " + className, "");
        }

        public virtual void Call(string methodName, params object[] args) { }
        public virtual ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public virtual FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private readonly Dictionary<string, object> _statics;

        public AndroidJavaClass(string className)
        {
            if (!PlayerLoop.JavaStatics.TryGetValue(className, out _statics)) throw NotFound(className);
        }

        public override FieldType GetStatic<FieldType>(string fieldName)
        {
            return _statics.TryGetValue(fieldName, out object value) ? (FieldType)value : default(FieldType);
        }
    }
}
