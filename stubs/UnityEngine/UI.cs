// Stand-in for the Unity engine: the UI controls (UnityEngine.UI) with their values and change
// events. A Text prints its text when it appears or changes.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine.UI
{
    public class UIBehaviour : MonoBehaviour { }

    public class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";

        public int fontSize { get; set; } = 14;

        // A change is printed while the Text is on screen (not in a prefab).
        public virtual string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (value == m_Text) return;
                m_Text = value;
                if (Running && awoken) Show();
            }
        }

        internal override void OnShown() => Show();

        void Show()
        {
            if (m_Text.Length > 0) Engine.Print("[" + gameObject.name + "] " + m_Text);
        }
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        // A panel faded in or out through its alpha prints when it appears and when it goes.
        public override Color color
        {
            get => base.color;
            set
            {
                bool was = base.color.a > 0;
                base.color = value;
                if (was != value.a > 0 && awoken && Running && !gameObject.isAsset)
                    Engine.Print("[" + gameObject.name + "] " + (value.a > 0 ? "shown" : "hidden"));
            }
        }

        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Selectable : UIBehaviour
    {
        // The control's change event; the host wires scene handlers to it.
        internal Action onChange;

        public Image image { get; set; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) => this.text = text;
            public string text { get; set; }
        }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;

        public Text captionText { get; set; }

        public List<OptionData> options
        {
            get => m_Options;
            set
            {
                m_Options = value ?? new List<OptionData>();
                RefreshShownValue();
            }
        }

        // As in Unity 5.x: ignored with no options or an unchanged value, otherwise clamped to the options.
        public int value
        {
            get => m_Value;
            set
            {
                if (m_Options.Count == 0 || value == m_Value) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onChange?.Invoke();
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        // The caption shows the selected option; a value left out of range by a shorter list is clamped.
        public void RefreshShownValue()
        {
            if (captionText == null) return;
            OptionData shown = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : null;
            captionText.text = shown?.text ?? "";
        }
    }

    public class InputField : Selectable
    {
        string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (value == m_Text) return;
                m_Text = value;
                onChange?.Invoke();
            }
        }
    }

    public class Toggle : Selectable
    {
        bool m_IsOn = true;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (value == m_IsOn) return;
                m_IsOn = value;
                onChange?.Invoke();
            }
        }
    }

    public class Slider : Selectable
    {
        float m_Min, m_Max = 1f, m_Value;

        public float minValue { get => m_Min; set { m_Min = value; this.value = m_Value; } }
        public float maxValue { get => m_Max; set { m_Max = value; this.value = m_Value; } }

        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, m_Min, m_Max);
                if (value == m_Value) return;
                m_Value = value;
                onChange?.Invoke();
            }
        }
    }
}
