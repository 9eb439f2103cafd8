// Stand-in for TMPro.TMP_FontAsset, TMP_InputValidator and TMP_Dropdown: a named font asset, the input
// validator base class, and a dropdown's selected option.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_FontAsset : ScriptableObject { }

    public abstract partial class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public partial class TMP_Dropdown : Selectable
    {
        [Serializable]
        public partial class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData() { }

            public OptionData(string text) { this.text = text; }
        }

        [Serializable]
        public partial class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        // With a placeholder, -1 means "nothing chosen yet".
        public Graphic placeholder { get; set; }

        public List<OptionData> options { get => m_Options; set => m_Options = value; }

        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public int value { get => m_Value; set => Set(value, true); }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool sendCallback)
        {
            // Unlike TMP_Dropdown, no caption or image is refreshed after a change, and an empty
            // options list is not skipped: the value is clamped to 0, or to -1 with a placeholder.
            int v = Math.Max(placeholder != null ? -1 : 0, Math.Min(input, m_Options.Count - 1));
            if (v == m_Value) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }
    }
}
