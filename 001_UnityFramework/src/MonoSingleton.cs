using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Base of a MonoBehaviour singleton that keeps its own Instance; subclasses extend
    /// OnSingletonInit.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour, ISingleton where T : MonoSingleton<T>
    {
        public static T Instance
        {
            get { return MonoSingletonProperty<T>.Instance; }
        }

        public virtual void OnSingletonInit()
        {
        }
    }
}
