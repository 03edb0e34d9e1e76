// Stand-in for the Unity engine: the Java bridge. There is no Java VM off the device, so making
// an AndroidJavaObject or AndroidJavaClass throws, as Unity does when it finds no Java class.
using System;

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
        internal AndroidJavaObject() { }

        internal static AndroidJavaException NotFound(string className)
        {
            return new AndroidJavaException("java.lang.ClassNotFoundException: " + className, "");
        }

        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw NotFound(className); }
    }
}
