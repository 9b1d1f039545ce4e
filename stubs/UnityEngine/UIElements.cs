// stands in for the Unity engine: UI Toolkit elements, events, styles and UXML views (no layout engine: sizes come from the view)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle
    {
        Flex,
        None
    }

    public class StyleBackground
    {
        public StyleBackground(Sprite sprite) => texture = sprite?.texture;
        StyleBackground(Texture texture) => this.texture = texture;
        internal readonly Texture texture;
        public static implicit operator StyleBackground(Texture2D texture) => new(texture);
    }

    public class Style
    {
        public Color? color;
        public Color? backgroundColor;
        public Color? unityBackgroundImageTintColor;
        public StyleBackground backgroundImage;
        public float? top;
        public float? left;
        public DisplayStyle display;
    }

    public class EventBase
    {
        public object target { get; internal set; }
    }

    public class ClickEvent : EventBase { }
    public class PointerDownEvent : EventBase { }
    public class PointerUpEvent : EventBase { }
    public class PointerLeaveEvent : EventBase { }
    public class PointerCancelEvent : EventBase { }
    public class GeometryChangedEvent : EventBase { }

    public class PointerMoveEvent : EventBase
    {
        public Vector3 localPosition { get; internal set; }
    }

    public class ChangeEvent<T> : EventBase
    {
        public T previousValue { get; internal set; }
        public T newValue { get; internal set; }
    }

    public class VisualElement
    {
        readonly List<VisualElement> children = new();
        readonly List<(Type type, Action<EventBase> callback)> callbacks = new();
        internal readonly List<string> classList = new();

        public string name { get; set; }
        public object userData { get; set; }
        public Style style { get; } = new();
        public VisualElement parent { get; private set; }
        public Rect layout { get; internal set; }
        public Rect localBound => layout;
        /// <summary>
        /// Equal to layout here, so nested elements report positions relative to their parent; in
        /// Unity worldBound is in panel space, offset by every ancestor.
        /// </summary>
        public Rect worldBound => layout;

        public void Add(VisualElement child)
        {
            child.parent?.children.Remove(child);
            child.parent = this;
            children.Add(child);
        }

        public IEnumerable<VisualElement> Children() => children;

        IEnumerable<VisualElement> SelfAndDescendants() => new[] { this }.Concat(children.SelectMany(child => child.SelfAndDescendants()));

        List<T> Query<T>(string name, string className) where T : VisualElement =>
            SelfAndDescendants().OfType<T>().Where(e => (name == null || e.name == name) && (className == null || e.classList.Contains(className))).ToList();

        public List<VisualElement> Query(string name = null, string className = null) => Query<VisualElement>(name, className);
        public T Q<T>(string name = null, string className = null) where T : VisualElement => Query<T>(name, className).FirstOrDefault();
        public VisualElement Q(string name = null, string className = null) => Q<VisualElement>(name, className);

        /// <summary>
        /// Each call adds another entry, so registering the same callback twice runs it twice;
        /// Unity registers a given callback only once.
        /// </summary>
        public void RegisterCallback<T>(Action<T> callback) where T : EventBase => callbacks.Add((typeof(T), e => callback((T)e)));

        // the target handles the event first, then it bubbles up to the root
        internal void SendEvent(EventBase e)
        {
            // Dispatch here is immediate, has no trickle-down phase, and runs the element's own
            // HandleEvent before any callback; Unity runs TrickleDown callbacks from the root down
            // first, and runs default actions after the callbacks.
            e.target = this;
            HandleEvent(e);
            for (var element = this; element != null; element = element.parent)
                foreach (var (type, callback) in element.callbacks.Where(c => c.type == e.GetType()).ToList())
                    callback(e);
        }

        internal virtual void HandleEvent(EventBase e) { }
    }

    public class TextElement : VisualElement
    {
        public string text { get; set; }
    }

    public class Label : TextElement { }

    public class Clickable
    {
        public event Action<EventBase> clickedWithEventInfo;
        internal void Invoke(EventBase e) => clickedWithEventInfo?.Invoke(e);
    }

    public class Button : TextElement
    {
        public event Action clicked;
        public Clickable clickable { get; } = new();

        internal override void HandleEvent(EventBase e)
        {
            if (e is ClickEvent)
            {
                clicked?.Invoke();
                clickable.Invoke(e);
            }
        }
    }

    public class Image : VisualElement
    {
        public Texture image { get; set; }
    }

    public class ScrollView : VisualElement
    {
        /// <summary>
        /// Children added to this ScrollView go straight into its own children list, and this
        /// viewport stays empty; Unity's ScrollView puts added children inside its content
        /// container.
        /// </summary>
        public VisualElement contentViewport { get; } = new();
    }

    // a field's value as text, for the view and the player
    internal interface IField
    {
        string Text { get; }
        void SetText(string text);
    }

    // a field that notifies its value changes
    public class BaseField<T> : VisualElement, IField
    {
        T current;

        public T value
        {
            get => current;
            set
            {
                var previous = current;
                SetValueWithoutNotify(value);
                if (!Equals(previous, current))
                    SendEvent(new ChangeEvent<T> { previousValue = previous, newValue = current });
            }
        }

        public virtual void SetValueWithoutNotify(T newValue) => current = newValue;
        public void RegisterValueChangedCallback(Action<ChangeEvent<T>> callback) => RegisterCallback(callback);

        string IField.Text => Convert.ToString(value, CultureInfo.InvariantCulture);

        // as typed or chosen by a user
        void IField.SetText(string text) => value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }

    public class TextField : BaseField<string> { }
    public class Toggle : BaseField<bool> { }

    public class Slider : BaseField<float>
    {
        public float lowValue { get; set; }
        public float highValue { get; set; } = 10;
        public override void SetValueWithoutNotify(float newValue) => base.SetValueWithoutNotify(Mathf.Clamp(newValue, lowValue, highValue));
    }

    public class DropdownField : BaseField<string>
    {
        public List<string> choices { get; set; } = new();

        public int index
        {
            get => choices.IndexOf(value);
            set => this.value = choices[value];
        }
    }

    public class UIDocument : MonoBehaviour
    {
        public VisualTreeAsset visualTreeAsset { get; set; }
        public VisualElement rootVisualElement { get; private set; }

        // a fresh tree each time the document is enabled
        void OnEnable() => rootVisualElement = visualTreeAsset.Instantiate();
    }

    public class VisualTreeAsset : Object
    {
        readonly XElement uxml;

        internal VisualTreeAsset(string text) => uxml = XElement.Parse(text);

        public VisualElement Instantiate() => Build(uxml);

        static VisualElement Build(XElement node)
        {
            var type = typeof(VisualElement).Assembly.GetType(typeof(VisualElement).Namespace + "." + node.Name.LocalName) ?? typeof(VisualElement);
            var element = (VisualElement)Activator.CreateInstance(type);
            string Attribute(string name) => (string)node.Attribute(name);
            element.name = Attribute("name");
            element.classList.AddRange((Attribute("class") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            if (element is TextElement textElement)
                textElement.text = Attribute("text");
            if (element is Slider slider)
            {
                slider.lowValue = float.Parse(Attribute("low-value") ?? "0", CultureInfo.InvariantCulture);
                slider.highValue = float.Parse(Attribute("high-value") ?? "10", CultureInfo.InvariantCulture);
            }
            if (Attribute("value") != null)
                ((IField)element).SetText(Attribute("value"));
            float Size(string key)
            {
                var match = Regex.Match(Attribute("style") ?? "", key + @"\s*:\s*([\d.]+)px");
                return match.Success ? float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
            }
            element.layout = new Rect(0, 0, Size("width"), Size("height"));
            foreach (var child in node.Elements())
                element.Add(Build(child));
            return element;
        }
    }
}
