// Stand-in for the Unity engine: UIBehaviour, EventSystem and ExecuteEvents. Nothing is drawn, so
// no raycaster hits anything; events reach handlers when code sends them with ExecuteEvents.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();
        private static EventSystem _current;
        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        /// <summary>
        /// The scene's event system. The scene is not in the checkout, so when none is enabled the
        /// stand-in makes one, as the scene would hold it.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (_current == null)
                {
                    _current = m_EventSystems.Find(es => es != null && es.isActiveAndEnabled);
                    if (_current == null) _current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return _current;
            }
            set { _current = value; }
        }

        public bool sendNavigationEvents { get; set; } = true;
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard || selected == m_CurrentSelected) return;
            m_SelectionGuard = true;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        /// <summary>No raycaster draws or hits anything in the stand-in, so the list stays empty.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }

        protected override void OnEnable()
        {
            m_EventSystems.Add(this);
            if (_current == null) _current = this;
        }

        protected override void OnDisable()
        {
            m_EventSystems.Remove(this);
            if (_current == (object)this) _current = null;
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static PointerEventData Pointer(BaseEventData data)
        {
            if (!(data is PointerEventData p)) throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data.GetType(), typeof(PointerEventData)));
            return p;
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(Pointer(d));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);

        /// <summary>Runs the function on every handler of type T on the object (behaviours only when active and enabled).</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            List<T> handlers = new List<T>();
            foreach (Component c in target.components.ToArray())
                if (c is T h && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
            foreach (T h in handlers)
            {
                try
                {
                    functor(h, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }
}
