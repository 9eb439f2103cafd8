// Stand-in for UnityEngine.UI.Slider: a value kept within minValue..maxValue (whole numbers if asked) that
// raises onValueChanged when it changes; a horizontal drag moves it by delta / width of the range.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public partial class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public partial class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value, true); } }

        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }

        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, true); } }

        public virtual float value { get => m_WholeNumbers ? (float)Math.Round(m_Value) : m_Value; set => Set(value, true); }

        public float normalizedValue
        {
            get => m_MinValue == m_MaxValue ? 0f : Mathf.Clamp01((value - m_MinValue) / (m_MaxValue - m_MinValue));
            set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private float Clamp(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            return m_WholeNumbers ? (float)Math.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Clamp(input);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || eventData.button != PointerEventData.InputButton.Left) return;
            float width = ((RectTransform)transform).rect.width;
            if (width <= 0f) return;
            // Unlike Unity's Slider, which sets the value from the pointer's position in the
            // handle area, this stub adds drag delta / width of the range: a 50-pixel drag on a
            // 200-pixel-wide 0..1 slider adds 0.25.
            value = m_Value + eventData.delta.x / width * (m_MaxValue - m_MinValue);
        }
    }
}
