// Stand-in for Unity's interactive UI controls (UnityEngine.UI): Selectable, Button, Toggle,
// ToggleGroup, Slider and InputField, with their events. Touches reach them through EngineLoop.Click.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>
        /// Only the flag counts here; Unity's Selectable also reports false while an enclosing
        /// CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); }
            set { m_OnClick = value; }
        }

        // A touch: only an active, enabled, interactable button reacts.
        internal void Press()
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent()); }
            set { m_OnValueChanged = value; }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        public ToggleGroup group { get { return m_Group; } set { SetGroup(value, true); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        protected override void OnEnable() { base.OnEnable(); SetGroup(m_Group, false); }
        protected override void OnDisable() { SetGroup(null, false); base.OnDisable(); }
        protected override void OnDestroy() { if (m_Group != null) m_Group.UnregisterToggle(this); base.OnDestroy(); }

        // As Unity: in an active group that allows no switch-off, the last toggle on stays on.
        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        private void SetGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this, true);
        }

        // A touch flips it when active and interactable.
        internal void Press()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    /// <summary>
    /// Unity's ToggleGroup, when it starts, switches a toggle on if none is on and switch-off is
    /// not allowed; this stub has no such step.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        [NonSerialized] private List<Toggle> m_Toggles;

        private List<Toggle> Toggles { get { return m_Toggles ?? (m_Toggles = new List<Toggle>()); } }

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        public void RegisterToggle(Toggle toggle) { if (!Toggles.Contains(toggle)) Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { Toggles.Remove(toggle); }

        public bool AnyTogglesOn()
        {
            foreach (var t in Toggles) if (t != null && t.isOn) return true;
            return false;
        }

        // Turns every other toggle of the group off.
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // No membership check here; Unity's NotifyToggleOn throws an ArgumentException when
            // the toggle is null or not in the group.
            foreach (var t in Toggles.ToArray())
            {
                if (t == toggle || t == null) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }
    }

    /// <summary>
    /// Unlike Unity's Slider, there is no onValueChanged event here, so setting value, the limits
    /// or wholeNumbers notifies nothing.
    /// </summary>
    public class Slider : Selectable
    {
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value); } }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        // Clamped to min..max, rounded when wholeNumbers.
        private void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            m_Value = m_WholeNumbers ? Mathf.Round(v) : v;
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private Text m_TextComponent;
        [SerializeField] private Graphic m_Placeholder;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); }
            set { m_OnValueChanged = value; }
        }

        // Setting a different text shows it in the text component (the placeholder only while it is
        // empty) and raises onValueChanged.
        public string text
        {
            get { return m_Text ?? ""; }
            set
            {
                // Stored as given; Unity's InputField also removes null characters and cuts the
                // text to characterLimit.
                string v = value ?? "";
                if (v == (m_Text ?? "")) return;
                m_Text = v;
                if (m_TextComponent != null) m_TextComponent.text = v;
                if (m_Placeholder != null) m_Placeholder.enabled = v.Length == 0;
                onValueChanged.Invoke(m_Text);
            }
        }
    }
}
