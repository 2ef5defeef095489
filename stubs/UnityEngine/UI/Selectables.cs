// Stand-in for the Unity engine (not Unity's code): the UI controls a person works. Each keeps its
// value and fires its UnityEvents when the value changes; the host's input calls (Click, Type,
// Toggle, Slide in UnityEngine.StandIn.Host) work them as a person would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Toggle, Slider and Dropdown route each change through a private Set that drops unchanged
    /// values and invokes onValueChanged only when notify is true, so the WithoutNotify calls stay
    /// silent, while InputField's text setter notifies on every change. A Toggle registers with its
    /// ToggleGroup, which turns the group's other toggles off when one goes on. Unlike Unity's,
    /// none of these controls changes colour or sprite on press or selection.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private bool mInteractable = true;
        public bool interactable { get { return mInteractable; } set { mInteractable = value; } }
        /// <summary>The graphic that shows the control: its own Image.</summary>
        public Image image { get { return GetComponent<Image>(); } }

        /// <summary>Interactable itself and under no CanvasGroup that is not.</summary>
        public virtual bool IsInteractable()
        {
            if (!mInteractable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) Select();
        }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        private ButtonClickedEvent mOnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return mOnClick; } set { mOnClick = value; } }

        /// <summary>
        /// The pointer button is not checked, so any button clicks, whereas Unity's Button reacts
        /// only to the left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) mOnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        private bool mIsOn;
        private ToggleGroup mGroup;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get { return mIsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public ToggleGroup group
        {
            get { return mGroup; }
            set
            {
                mGroup?.Unregister(this);
                mGroup = value;
                mGroup?.Register(this);
                if (mGroup != null && mIsOn) mGroup.NotifyToggleOn(this, true);
            }
        }

        private void Set(bool value, bool notify)
        {
            if (mIsOn == value) return;
            // A group that does not allow every toggle off keeps its last one on.
            if (!value && mGroup != null && !mGroup.allowSwitchOff && !mGroup.AnyOtherOn(this)) return;
            mIsOn = value;
            if (value && mGroup != null) mGroup.NotifyToggleOn(this, notify);
            if (notify) onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        /// <summary>As the engine's does, an enabled toggle joins its group (a copy's group included).</summary>
        protected override void OnEnable() { mGroup?.Register(this); }
        protected override void OnDestroy() { mGroup?.Unregister(this); }

        internal override string Describe() { return mIsOn ? "on" : "off"; }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> mToggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        internal void Register(Toggle t) { if (!mToggles.Contains(t)) mToggles.Add(t); }
        internal void Unregister(Toggle t) { mToggles.Remove(t); }
        internal bool AnyOtherOn(Toggle t) { return mToggles.Any(x => x != t && x.isOn); }

        /// <summary>Turns the group's other toggles off.</summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in mToggles.ToArray())
            {
                if (t == toggle || !t.isOn) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        private float mMin, mMax = 1f, mValue;
        private bool mWholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get { return mMin; } set { mMin = value; Set(mValue, true); } }
        public float maxValue { get { return mMax; } set { mMax = value; Set(mValue, true); } }
        public bool wholeNumbers { get { return mWholeNumbers; } set { mWholeNumbers = value; Set(mValue, true); } }
        public float value { get { return mValue; } set { Set(value, true); } }
        public void SetValueWithoutNotify(float input) { Set(input, false); }

        /// <summary>Clamps to the range, rounds for whole numbers, and tells the listeners of a change.</summary>
        private void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, Math.Min(mMin, mMax), Math.Max(mMin, mMax));
            if (mWholeNumbers) v = Mathf.Round(v);
            if (v == mValue) return;
            mValue = v;
            if (notify) onValueChanged.Invoke(v);
        }

        internal override string Describe() { return mValue.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture); }
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// Only two members are declared: Password keeps Unity's value 7, but Unity's other content
        /// types are missing, and this stub applies no content type to the text.
        /// </summary>
        public enum ContentType { Standard, Password = 7 }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        private string mText = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnValidateInput onValidateInput { get; set; }
        public bool isFocused { get; private set; }
        public ContentType contentType { get; set; }

        public string text
        {
            get { return mText; }
            set
            {
                if ((value ?? "") == mText) return;
                mText = value ?? "";
                onValueChanged.Invoke(mText);
            }
        }

        public void ActivateInputField() { isFocused = true; Select(); }

        /// <summary>A person typing: the field takes the focus, the typed text replaces what was
        /// there one character at a time (each through onValidateInput, each a change), then the
        /// edit ends and the focus goes.</summary>
        internal void TypeText(string typed)
        {
            ActivateInputField();
            if (typed.Length == 0) text = "";
            string current = "";
            foreach (var ch in typed)
            {
                char c = onValidateInput != null ? onValidateInput(current, current.Length, ch) : ch;
                if (c == '\0') continue;
                current += c;
                text = current;
            }
            isFocused = false;
            onEndEdit.Invoke(mText);
        }

        internal override string Describe() { return "\"" + mText + "\""; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        private List<OptionData> mOptions = new List<OptionData>();
        private int mValue;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return mOptions; } set { mOptions = value ?? new List<OptionData>(); } }
        public int value { get { return mValue; } set { Set(value, true); } }
        public void SetValueWithoutNotify(int input) { Set(input, false); }

        private void Set(int input, bool notify)
        {
            int v = Mathf.Clamp(input, 0, Math.Max(0, mOptions.Count - 1));
            if (v == mValue) return;
            mValue = v;
            if (notify) onValueChanged.Invoke(v);
        }

        public void AddOptions(List<string> texts) { mOptions.AddRange(texts.Select(t => new OptionData(t))); }

        internal override string Describe()
        {
            return mValue + (mValue < mOptions.Count ? " \"" + mOptions[mValue].text + "\"" : "");
        }
    }
}
