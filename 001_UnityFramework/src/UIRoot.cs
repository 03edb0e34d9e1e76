using UnityEngine;
using UnityEngine.UI;

namespace UnityFramework
{
    /// <summary>
    /// The canvas the screens are placed under. Screens that need the whole screen switch its
    /// scaler to Expand and back.
    /// </summary>
    public class UIRoot : MonoBehaviour
    {
        public static UIRoot Current { get; private set; }

        /// <summary>
        /// Size of the root canvas in UI units.
        /// </summary>
        public static Vector2 UIRootSize
        {
            get { return (Current.transform as RectTransform).rect.size; }
        }

        private CanvasScaler _scaler;
        private CanvasScaler.ScreenMatchMode _defaultMatchMode;

        private void Awake()
        {
            Current = this;
            _scaler = GetComponent<CanvasScaler>();
            _defaultMatchMode = _scaler.screenMatchMode;
        }

        public bool IsScaleModeExpand()
        {
            return _scaler.screenMatchMode == CanvasScaler.ScreenMatchMode.Expand;
        }

        public void SetScaleModeExpand()
        {
            _scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
        }

        /// <summary>
        /// Back to the scaler's own match mode.
        /// </summary>
        public void ResetIScale()
        {
            _scaler.screenMatchMode = _defaultMatchMode;
        }
    }
}
