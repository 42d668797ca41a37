// Stands in for TextMesh Pro (TMPro): text and dropdown components that hold their values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Three members numbered 0 to 2; TextMesh Pro's values are combined alignment flags, so int
    /// casts differ.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft,
        BottomLeft,
        BottomRight
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";

        public TextAlignmentOptions alignment { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_Dropdown : Selectable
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
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int _value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public TMP_Text captionText { get; set; }

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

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
}
