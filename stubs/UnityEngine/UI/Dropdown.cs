// Stand-in for the Unity engine: Dropdown. Options and value are plain state (setting the value
// fires onValueChanged); Show copies the template and makes one item per option through CreateItem,
// as Unity does, and choosing an item sets the value and hides the list.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler
    {
        protected internal class DropdownItem : MonoBehaviour
        {
            [SerializeField] private Text m_Text;
            [SerializeField] private RectTransform m_RectTransform;
            [SerializeField] private Toggle m_Toggle;

            public Text text { get { return m_Text; } set { m_Text = value; } }
            public RectTransform rectTransform { get { return m_RectTransform; } set { m_RectTransform = value; } }
            public Toggle toggle { get { return m_Toggle; } set { m_Toggle = value; } }
        }

        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            public string text { get { return m_Text; } set { m_Text = value; } }
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private RectTransform m_Template;
        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Text m_ItemText;
        [SerializeField] private int m_Value;
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        private DropdownEvent m_OnValueChanged = new DropdownEvent();
        private GameObject m_Dropdown;
        private readonly List<DropdownItem> m_Items = new List<DropdownItem>();

        public RectTransform template { get { return m_Template; } set { m_Template = value; } }
        public Text itemText { get { return m_ItemText; } set { m_ItemText = value; } }
        public List<OptionData> options { get { return m_Options.options; } set { m_Options.options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>Setting a new value (clamped to the options) shows it and fires onValueChanged.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        private void RefreshShownValue()
        {
            OptionData data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : new OptionData();
            if (m_CaptionText != null) m_CaptionText.text = data.text ?? "";
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options)
        {
            foreach (string s in options) this.options.Add(new OptionData(s));
            RefreshShownValue();
        }
        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }

        /// <summary>
        /// Copies the template next to it and makes one item per option from the copy's item (the
        /// template child holding a Toggle). An unassigned or invalid template logs an error, as
        /// in Unity.
        /// </summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_Dropdown != null) return;
            if (m_Template == null)
            {
                Debug.LogError("The dropdown template is not assigned. The template needs to be assigned and must have a child GameObject with a Toggle component serving as the item.", this);
                return;
            }
            Toggle itemToggle = m_Template.GetComponentInChildren<Toggle>(true);
            if (itemToggle == null || itemToggle.transform == m_Template || !itemToggle.transform.IsChildOf(m_Template))
            {
                Debug.LogError("The dropdown template is not valid. The template must have a child GameObject with a Toggle component serving as the item.", m_Template);
                return;
            }
            DropdownItem templateItem = itemToggle.GetComponent<DropdownItem>() ?? itemToggle.gameObject.AddComponent<DropdownItem>();
            templateItem.text = m_ItemText;
            templateItem.toggle = itemToggle;
            templateItem.rectTransform = (RectTransform)itemToggle.transform;
            m_Template.gameObject.SetActive(false);

            // Unlike Unity, this stub makes no blocker to close the list on an outside click and
            // adds no canvas. It neither resizes the list content nor positions the items; it only
            // copies the template and fills it.
            m_Dropdown = CreateDropdownList(m_Template.gameObject);
            m_Dropdown.name = "Dropdown List";
            m_Dropdown.SetActive(true);
            m_Dropdown.transform.SetParent(m_Template.parent, false);

            DropdownItem itemTemplate = m_Dropdown.GetComponentInChildren<DropdownItem>(true);
            itemTemplate.gameObject.SetActive(true);
            m_Items.Clear();
            for (int i = 0; i < options.Count; i++)
            {
                OptionData data = options[i];
                DropdownItem item = CreateItem(itemTemplate);
                item.gameObject.SetActive(true);
                item.transform.SetParent(itemTemplate.transform.parent, false);
                item.gameObject.name = "Item " + i + (data.text != null ? ": " + data.text : "");
                if (item.toggle != null) item.toggle.isOn = false;
                if (item.text != null) item.text.text = data.text;
                m_Items.Add(item);
                if (item.toggle != null)
                {
                    item.toggle.isOn = m_Value == i;
                    Toggle toggle = item.toggle;
                    toggle.onValueChanged.AddListener(x => OnSelectItem(toggle));
                }
            }
            itemTemplate.gameObject.SetActive(false);
        }

        public void Hide()
        {
            if (m_Dropdown != null)
            {
                foreach (DropdownItem item in m_Items) if (item != null) DestroyItem(item);
                m_Items.Clear();
                // The list is destroyed at once here; Unity fades it out and destroys it after a
                // short delay.
                DestroyDropdownList(m_Dropdown);
                m_Dropdown = null;
            }
            Select();
        }

        private void OnSelectItem(Toggle toggle)
        {
            if (!toggle.isOn) toggle.isOn = true;
            int selectedIndex = -1;
            Transform tr = toggle.transform, parent = tr.parent;
            for (int i = 0; i < parent.childCount; i++)
            {
                if (parent.GetChild(i) == tr)
                {
                    // The first child is the inactive item template.
                    selectedIndex = i - 1;
                    break;
                }
            }
            if (selectedIndex < 0) return;
            value = selectedIndex;
            Hide();
        }

        protected virtual GameObject CreateDropdownList(GameObject template) { return Instantiate(template); }
        protected virtual void DestroyDropdownList(GameObject dropdownList) { Destroy(dropdownList); }
        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate) { return Instantiate(itemTemplate); }
        protected virtual void DestroyItem(DropdownItem item) { }
    }
}
