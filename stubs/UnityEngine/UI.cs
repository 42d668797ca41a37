// Stands in for UnityEngine.UI (Unity's uGUI components): they hold their values and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    #region Graphics

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    #endregion

    #region Selectables

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>
        /// This stub reads only the interactable flag, unlike Unity, which also returns false when
        /// a parent CanvasGroup disallows interaction.
        /// </summary>
        public bool IsInteractable()
        {
            return interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A click raises onClick when the button is active and interactable.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // The eventData argument is ignored here, so any pointer button raises onClick;
            // Unity's Button reacts only to the left button.
            if (isActiveAndEnabled && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn;
        private ToggleGroup _group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                if (_group != null)
                {
                    _group.UnregisterToggle(this);
                }
                _group = value;
                if (_group != null)
                {
                    _group.RegisterToggle(this);
                    if (_isOn)
                    {
                        _group.NotifyToggleOn(this);
                    }
                }
            }
        }

        /// <summary>Setting a new value raises onValueChanged; turning on one toggle of a group turns the others off.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set { Set(value, true); }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        private void Set(bool value, bool notify)
        {
            if (_isOn == value)
            {
                return;
            }
            if (!value && _group != null && !_group.allowSwitchOff && !_group.AnyOtherToggleOn(this))
            {
                return;
            }
            _isOn = value;
            if (value && _group != null)
            {
                _group.NotifyToggleOn(this);
            }
            if (notify)
            {
                onValueChanged.Invoke(_isOn);
            }
        }

        private void OnEnable()
        {
            if (_group != null)
            {
                _group.RegisterToggle(this);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!_toggles.Contains(toggle))
            {
                _toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            _toggles.Remove(toggle);
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in _toggles.ToArray())
            {
                if (other != toggle && other != null && other.isOn)
                {
                    other.isOn = false;
                }
            }
        }

        internal bool AnyOtherToggleOn(Toggle toggle)
        {
            foreach (Toggle other in _toggles)
            {
                if (other != toggle && other != null && other.isOn)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        private float _value;
        private float _minValue;
        private float _maxValue = 1f;
        private bool _wholeNumbers;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                Set(_value);
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                Set(_value);
            }
        }

        public bool wholeNumbers
        {
            get { return _wholeNumbers; }
            set
            {
                _wholeNumbers = value;
                Set(_value);
            }
        }

        /// <summary>Clamped to minValue..maxValue (rounded with wholeNumbers); a change raises onValueChanged.</summary>
        public float value
        {
            get { return _value; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            float next = Mathf.Clamp(input, _minValue, _maxValue);
            if (_wholeNumbers)
            {
                next = Mathf.Round(next);
            }
            if (next == _value)
            {
                return;
            }
            _value = next;
            onValueChanged.Invoke(_value);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        private float _value;

        public ScrollEvent onValueChanged = new ScrollEvent();

        /// <summary>Clamped to 0..1; a change raises onValueChanged.</summary>
        public float value
        {
            get { return _value; }
            set
            {
                float next = Mathf.Clamp01(value);
                if (next == _value)
                {
                    return;
                }
                _value = next;
                onValueChanged.Invoke(_value);
            }
        }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = "";

        public SubmitEvent onEndEdit = new SubmitEvent();

        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public OnValidateInput onValidateInput { get; set; }

        /// <summary>0 means no limit.</summary>
        public int characterLimit { get; set; }

        /// <summary>Cut to characterLimit; a change raises onValueChanged.</summary>
        public string text
        {
            get { return _text; }
            set
            {
                // This stub only cuts the text to characterLimit and never calls onValidateInput,
                // unlike Unity, which runs each character of new text through onValidateInput when
                // it is set.
                string next = value ?? "";
                if (characterLimit > 0 && next.Length > characterLimit)
                {
                    next = next.Substring(0, characterLimit);
                }
                if (next == _text)
                {
                    return;
                }
                _text = next;
                onValueChanged.Invoke(_text);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }

            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public Text captionText { get; set; }

        public DropdownEvent onValueChanged = new DropdownEvent();

        /// <summary>Clamped to the options; shows the chosen option in captionText; a change raises onValueChanged.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                int next = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                bool changed = next != _value;
                _value = next;
                RefreshShownValue();
                if (changed)
                {
                    onValueChanged.Invoke(_value);
                }
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = _value < options.Count ? options[_value].text : "";
            }
        }
    }

    #endregion

    #region Scrolling and layout

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private Vector2 _normalizedPosition;

        public RectTransform content { get; set; }

        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        /// <summary>0 is the bottom, 1 the top; a change raises onValueChanged.</summary>
        public float verticalNormalizedPosition
        {
            get { return _normalizedPosition.y; }
            set { Set(new Vector2(_normalizedPosition.x, value)); }
        }

        public float horizontalNormalizedPosition
        {
            get { return _normalizedPosition.x; }
            set { Set(new Vector2(value, _normalizedPosition.y)); }
        }

        /// <summary>
        /// This stub only stores the clamped position and never moves content, unlike Unity, which
        /// derives the position from the content and viewport and moves content when it is set.
        /// </summary>
        private void Set(Vector2 position)
        {
            Vector2 next = new Vector2(Mathf.Clamp01(position.x), Mathf.Clamp01(position.y));
            if (next == _normalizedPosition)
            {
                return;
            }
            _normalizedPosition = next;
            onValueChanged.Invoke(_normalizedPosition);
        }
    }

    /// <summary>
    /// The body is empty here, unlike Unity's ContentSizeFitter, which has horizontalFit and
    /// verticalFit settings and resizes its RectTransform to its content.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour
    {
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize,
            ConstantPhysicalSize
        }

        public enum ScreenMatchMode
        {
            MatchWidthOrHeight,
            Expand,
            Shrink
        }

        public ScaleMode uiScaleMode { get; set; }

        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);

        public ScreenMatchMode screenMatchMode { get; set; }

        public float matchWidthOrHeight { get; set; }

        public float referencePixelsPerUnit { get; set; } = 100f;
    }

    #endregion
}
