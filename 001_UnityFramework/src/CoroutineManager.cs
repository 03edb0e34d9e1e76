/*
 * MonoBehaviour singleton that forwards Unity lifecycle messages (Update, OnGUI, destroy, quit,
 * pause and focus) to public delegate fields. Plain classes subscribe with += and can also start
 * coroutines on it.
 */
using UnityEngine;

namespace UnityFramework
{
    [MonoSingletonPath("[Coroutine]/CoroutineManager")]
    public class CoroutineManager : ManagerBase, ISingleton
    {
        /// <summary>
        /// Each delegate is invoked only when non-null; subscribers add and remove themselves with
        /// += and -=.
        /// </summary>
        public Callback onUpdate;
        public Callback onGUI;
        public Callback onDestroy;
        public Callback onApplicationQuit;
        public Callback<bool> onApplicationPause;
        public Callback<bool> onApplicationFocus;
        public static CoroutineManager Instance
        {
            get
            {
                return MonoSingletonProperty<CoroutineManager>.Instance;
            }
        }
        public void OnSingletonInit()
        {
        }

        private void Update()
        {
            if (onUpdate != null)
            {
                onUpdate();
            }
        }

        private void OnDestroy()
        {
            // The other delegates are cleared before onDestroy fires, so destroy handlers get no
            // more update or GUI calls and can still use -= on them with no effect. onDestroy
            // itself is cleared last.
            onUpdate = null;
            onGUI = null;
            onApplicationQuit = null;
            onApplicationPause = null;
            onApplicationFocus = null;
            if (onDestroy != null)
            {
                onDestroy();
            }
            onDestroy = null;
        }
        private void OnApplicationQuit()
        {
            if (onApplicationQuit != null)
            {
                onApplicationQuit();
            }
        }
        private void OnApplicationPause(bool pauseStatus)
        {
            if (onApplicationPause != null)
            {
                onApplicationPause(pauseStatus);
            }
        }
        private void OnApplicationFocus(bool hasFocus)
        {
            if (onApplicationFocus != null)
            {
                onApplicationFocus(hasFocus);
            }
        }

        private void OnGUI()
        {
            if (onGUI != null)
            {
                onGUI();
            }
        }
    }
}
