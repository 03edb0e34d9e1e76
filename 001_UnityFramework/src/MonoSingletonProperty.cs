using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Gives the one instance of T. The first access finds or creates the GameObject at the path
    /// named by T's [MonoSingletonPath] (each missing level is created, the root is kept across
    /// scenes), adds T to it and calls OnSingletonInit once. Without a path the object is a root
    /// named after T.
    /// </summary>
    public static class MonoSingletonProperty<T> where T : MonoBehaviour, ISingleton
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = CreateMonoSingleton();
                    _instance.OnSingletonInit();
                }
                return _instance;
            }
        }

        private static T CreateMonoSingleton()
        {
            string path = typeof(T).Name;
            object[] attributes = typeof(T).GetCustomAttributes(typeof(MonoSingletonPath), true);
            if (attributes.Length > 0)
            {
                path = ((MonoSingletonPath)attributes[0]).PathInHierarchy;
            }

            string[] names = path.Split('/');
            GameObject obj = GameObject.Find("/" + names[0]);
            if (obj == null)
            {
                obj = new GameObject(names[0]);
                Object.DontDestroyOnLoad(obj);
            }
            for (int i = 1; i < names.Length; i++)
            {
                Transform child = obj.transform.Find(names[i]);
                if (child == null)
                {
                    GameObject childObj = new GameObject(names[i]);
                    childObj.transform.SetParent(obj.transform, false);
                    child = childObj.transform;
                }
                obj = child.gameObject;
            }

            T instance = obj.GetComponent<T>();
            if (instance == null)
            {
                instance = obj.AddComponent<T>();
            }
            return instance;
        }
    }
}
