using System.Collections.Generic;

namespace UnityFramework
{
    /// <summary>
    /// A request to open a screen: its type, named values for the screen (its GetIntentHandle
    /// reads them) and the callback run once the screen is open.
    /// </summary>
    public class UIIntent
    {
        public EUITYPE UIType { get; private set; }
        public Callback<UIBase> LoadDoneCallback;

        private Dictionary<string, object> _extras = new Dictionary<string, object>();

        public UIIntent(EUITYPE uiType)
        {
            UIType = uiType;
        }

        public void PutExtra(string key, object value)
        {
            _extras[key] = value;
        }

        public bool ExistExtra(string key)
        {
            return _extras.ContainsKey(key);
        }

        /// <summary>
        /// The value, or null when there is none.
        /// </summary>
        public object GetExtra(string key)
        {
            object value;
            _extras.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// The value as T, or T's default when there is none or it is not a T.
        /// </summary>
        public T GetExtra<T>(string key)
        {
            object value = GetExtra(key);
            return value is T ? (T)value : default(T);
        }
    }
}
