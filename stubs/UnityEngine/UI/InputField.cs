// Stand-in for the Unity engine: InputField. Text is plain state: setting it keeps Unity's rules
// (no NULs, single-line text loses newlines and tabs, the character limit cuts it), shows it in
// the text component and fires onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] protected string m_Text = "";
        [SerializeField] private int m_CharacterLimit;
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        private int m_Caret;

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value) return;
                value = (value ?? "").Replace("\0", string.Empty).Replace("\n", "").Replace("\t", "");
                m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
                if (m_Caret > m_Text.Length) m_Caret = m_Text.Length;
                if (m_TextComponent != null) m_TextComponent.text = m_Text;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Puts the caret after the last character.</summary>
        public void MoveTextEnd(bool shift) { m_Caret = m_Text.Length; }

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); }
    }
}
