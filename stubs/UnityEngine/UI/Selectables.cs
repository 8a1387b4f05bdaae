// Stand-in for Unity's UI controls (engine host, not rebuilt): Selectable, Button, Toggle/ToggleGroup, Slider, Scrollbar, ScrollRect, InputField; values kept, events raised.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        protected enum SelectionState { Normal = 0, Highlighted = 1, Pressed = 2, Disabled = 3 }
        bool m_Interactable = true, pointerInside, pointerDown, hasSelection;

        public Graphic targetGraphic { get; set; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject && !es.alreadySelecting) es.SetSelectedGameObject(null);
                UpdateState(false);
            }
        }

        // Interactable unless a CanvasGroup above (up to one that ignores its parents) forbids it.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        void UpdateState(bool instant)
        {
            if (!IsActive()) return;
            var s = !IsInteractable() ? SelectionState.Disabled : pointerDown ? SelectionState.Pressed
                : hasSelection || pointerInside ? SelectionState.Highlighted : SelectionState.Normal;
            DoStateTransition(s, instant);
        }

        // Nothing is drawn, so a state change has no visible transition.
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }

        protected override void OnEnable() => UpdateState(true);
        protected override void OnDisable() { pointerInside = pointerDown = hasSelection = false; }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            pointerDown = true; UpdateState(false);
        }
        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            pointerDown = false; UpdateState(false);
        }
        public virtual void OnPointerEnter(PointerEventData eventData) { pointerInside = true; UpdateState(false); }
        public virtual void OnPointerExit(PointerEventData eventData) { pointerInside = false; UpdateState(false); }
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; UpdateState(false); }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; UpdateState(false); }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        ToggleGroup m_Group;
        bool m_IsOn;

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (value != null && IsActive()) { value.RegisterToggle(this); if (m_IsOn) value.NotifyToggleOn(this); }
            }
        }

        // Raises onValueChanged when the value changes; a group without allowSwitchOff keeps its last toggle on.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                if (m_IsOn == value) onValueChanged.Invoke(m_IsOn);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); }
        }
        protected override void OnDisable() { if (m_Group != null) m_Group.UnregisterToggle(this); base.OnDisable(); }

        void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in toggles.ToArray()) if (t != toggle) t.isOn = false;
        }
        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
        public void SetAllTogglesOff()
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in toggles.ToArray()) t.isOn = false;
            allowSwitchOff = old;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float m_Min, m_Max = 1f, m_Value;
        bool m_Whole;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get => m_Min; set { m_Min = value; Set(m_Value); } }
        public float maxValue { get => m_Max; set { m_Max = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_Whole; set { m_Whole = value; Set(m_Value); } }
        // Clamped to [minValue, maxValue] (rounded with wholeNumbers); onValueChanged is raised on a change.
        public virtual float value { get => m_Value; set => Set(value); }
        public float normalizedValue
        {
            get => Mathf.Approximately(m_Min, m_Max) ? 0f : Mathf.InverseLerp(m_Min, m_Max, m_Value);
            set => this.value = Mathf.Lerp(m_Min, m_Max, value);
        }
        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_Min, m_Max);
            if (m_Whole) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float m_Value, m_Size = 0.2f;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public int numberOfSteps { get; set; }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public float value
        {
            get => numberOfSteps > 1 ? Mathf.Round(m_Value * (numberOfSteps - 1)) / (numberOfSteps - 1) : m_Value;
            set
            {
                float old = this.value;
                m_Value = Mathf.Clamp01(value);
                if (this.value != old) onValueChanged.Invoke(this.value);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 m_Position = new Vector2(0f, 1f);
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get => m_Position;
            set
            {
                var v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v == m_Position) return;
                m_Position = v;
                onValueChanged.Invoke(v);
            }
        }
        public float horizontalNormalizedPosition { get => m_Position.x; set => normalizedPosition = new Vector2(value, m_Position.y); }
        public float verticalNormalizedPosition { get => m_Position.y; set => normalizedPosition = new Vector2(m_Position.x, value); }

        // Moves the content by a pixel delta, measured against the part of the content the view does not show.
        void MoveContent(Vector2 delta)
        {
            var view = transform as RectTransform;
            if (content == null || view == null) return;
            float hx = content.rect.width - view.rect.width, hy = content.rect.height - view.rect.height;
            var p = m_Position;
            if (horizontal && hx > 0f) p.x -= delta.x / hx;
            if (vertical && hy > 0f) p.y -= delta.y / hy;
            normalizedPosition = p;
        }
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) => MoveContent(eventData.delta);
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData eventData) => MoveContent(new Vector2(eventData.scrollDelta.x, -eventData.scrollDelta.y) * scrollSensitivity);
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler, IUpdateSelectedHandler
    {
        public enum ContentType { Standard = 0, Autocorrected = 1, IntegerNumber = 2, DecimalNumber = 3, Alphanumeric = 4, Name = 5, EmailAddress = 6, Password = 7, Pin = 8, Custom = 9 }
        public enum LineType { SingleLine = 0, MultiLineSubmit = 1, MultiLineNewline = 2 }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = "", m_OriginalText = "";
        bool focused, activatePending, wasCanceled;
        public Text textComponent { get; set; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public int characterLimit { get; set; }
        public bool readOnly { get; set; }
        public int selectionAnchorPosition { get; set; }
        public bool isFocused => focused;

        // Cut to characterLimit; onValueChanged is raised on a change and the label (masked for passwords) follows.
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = contentType == ContentType.Password ? new string('*', value.Length) : value;
                onValueChanged.Invoke(value);
            }
        }

        // Focus is taken on the next LateUpdate, as in Unity, so the key that selected the field does not also end the edit.
        public void ActivateInputField() { if (!focused) activatePending = true; }
        protected virtual void LateUpdate()
        {
            if (!activatePending) return;
            activatePending = false;
            if (focused) return;
            focused = true; wasCanceled = false; m_OriginalText = m_Text;
        }
        public void DeactivateInputField()
        {
            activatePending = false;
            if (!focused) return;
            focused = false;
            if (wasCanceled) text = m_OriginalText;
            wasCanceled = false;
            onEndEdit.Invoke(m_Text);
        }

        protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField(); }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) ActivateInputField(); }

        // Keys of this frame: Escape cancels, Return ends a single-line edit, Input.inputString is typed ('\b' deletes).
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!focused) return;
            eventData.Use();
            if (Input.GetKeyDown(KeyCode.Escape)) { wasCanceled = true; DeactivateInputField(); return; }
            if (lineType != LineType.MultiLineNewline && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) { DeactivateInputField(); return; }
            if (readOnly) return;
            foreach (char ch in Input.inputString)
            {
                if (ch == '\b') { if (m_Text.Length > 0) text = m_Text.Substring(0, m_Text.Length - 1); }
                else if (ch == '\n' || ch == '\r') { if (lineType == LineType.MultiLineNewline) text = m_Text + "\n"; }
                else if (Accepts(ch)) text = m_Text + ch;
            }
        }

        bool Accepts(char ch)
        {
            switch (contentType)
            {
                case ContentType.IntegerNumber: return char.IsDigit(ch) || (ch == '-' && m_Text.Length == 0);
                case ContentType.Pin: return char.IsDigit(ch);
                case ContentType.DecimalNumber: return char.IsDigit(ch) || (ch == '-' && m_Text.Length == 0) || (ch == '.' && !m_Text.Contains('.'));
                case ContentType.Alphanumeric: return char.IsLetterOrDigit(ch);
                default: return !char.IsControl(ch);
            }
        }
    }
}
