// Stand-in for UnityEngine.UI (uGUI) and UnityEngine.Events: controls hold their values and fire
// their events as Unity's do; nothing is drawn (the host prints them).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) => listeners.Add(a);
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    public class UnityEvent<T>
    {
        readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> a) => listeners.Add(a);
        public void Invoke(T arg) { foreach (UnityAction<T> a in listeners.ToArray()) a(arg); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color { get; set; } = Color.white; }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
    }

    public class RawImage : Graphic
    {
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class Selectable : Behaviour { }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool on;
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        string value = "";
        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();
        public string text
        {
            get => value;
            set { if (this.value == value) return; this.value = value ?? ""; onValueChanged.Invoke(this.value); }
        }
    }

    public class Slider : Selectable
    {
        float current;
        /// <summary>
        /// Here, changing minValue or maxValue leaves the current value as it is until value is set
        /// again, while Unity's Slider clamps the value again as soon as either limit changes.
        /// </summary>
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
        public float value
        {
            get => current;
            set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == current) return; current = v; onValueChanged.Invoke(v); }
        }
    }

    public class Scrollbar : Selectable
    {
        /// <summary>
        /// size accepts any value here, while Unity's Scrollbar clamps size to the range 0 to 1.
        /// </summary>
        public float size { get; set; } = 1f;
    }

    public class Dropdown : Selectable
    {
        int current;
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();
        public int value
        {
            get => current;
            set { int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1)); if (v == current) return; current = v; onValueChanged.Invoke(v); }
        }
        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> texts) { foreach (string t in texts) options.Add(new OptionData(t)); }
    }
}
