using System.Collections;
using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Base of every screen. UIManager calls: OnCreate once when the screen is loaded; on opening
    /// OnVisible, GetIntentHandle with the intent, then AppearAnimation runs; OnPause when another
    /// screen opens over it and OnResume when that one closes; on closing DisappearAnimation, then
    /// OnStop; OnDestroy when its object is destroyed; OnBackPressed on the back key while it is
    /// on top, which closes the screen unless the screen handles back itself. Input handlers
    /// check _handelAble, which is on again each time the screen opens.
    /// </summary>
    public class UIBase : MonoBehaviour
    {
        protected bool _handelAble = true;
        protected Coroutine _apperaAnima;

        public EUITYPE UIType { get; internal set; }

        public virtual void OnCreate()
        {
        }

        protected virtual void GetIntentHandle(UIIntent intent)
        {
        }

        public virtual void OnVisible()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            UIManager.Instance.CloseUI(this);
        }

        protected virtual IEnumerator AppearAnimation()
        {
            yield break;
        }

        /// <summary>
        /// Runs finishAction when the screen may be hidden; at once unless a screen animates.
        /// </summary>
        public virtual void DisappearAnimation(Callback finishAction)
        {
            if (finishAction != null)
            {
                finishAction();
            }
        }

        internal void Open(UIIntent intent)
        {
            _handelAble = true;
            // Screens add their listeners in OnVisible, and reading the intent may fire them (a
            // tab switched on), so the intent comes second.
            OnVisible();
            GetIntentHandle(intent);
            // A screen that closed itself on reading the intent doesn't animate.
            if (!gameObject.activeSelf)
                return;
            _apperaAnima = StartCoroutine(AppearAnimation());
        }

        internal void HandleIntent(UIIntent intent)
        {
            GetIntentHandle(intent);
        }
    }
}
