using System;

namespace UnityFramework
{
    /// <summary>
    /// Names where a MonoBehaviour singleton lives in the hierarchy, e.g. "[Game]/GameManager".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MonoSingletonPath : Attribute
    {
        public string PathInHierarchy { get; private set; }

        public MonoSingletonPath(string pathInHierarchy)
        {
            PathInHierarchy = pathInHierarchy;
        }
    }
}
