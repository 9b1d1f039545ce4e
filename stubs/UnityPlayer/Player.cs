// stands in for the Unity player: loads the FrameWatch scene, runs its frames, shows the screen as text and takes input lines
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using FrameWatch;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UIElements;
using Image = UnityEngine.UI.Image;

namespace UnityPlayer
{
    public static class Player
    {
        static readonly (string name, Type script)[] panels =
        {
            ("Board", typeof(Board)), ("Calculator", typeof(Calculator)), ("PlayerDetails", typeof(PlayerDetails)),
            ("SetupScreen", typeof(SetupScreen)), ("Settings", typeof(SettingsPanel)), ("ColorSettings", typeof(ColorSettingsPanel)),
            ("MessagePanel", typeof(MessagePanel))
        };

        static Image background;

        [STAThread]
        static void Main(string[] args)
        {
            var displays = args.SkipWhile(arg => arg != "--displays").Skip(1).FirstOrDefault();
            Load(displays?.Split(','));
            Console.WriteLine(Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Input(line);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
                Console.WriteLine(Screen());
            }
            Quit();
        }

        // starts the program as the Unity player does; displays are "WIDTHxHEIGHT", the first one is the screen
        public static void Load(params string[] displays)
        {
            if (displays == null || displays.Length == 0)
                displays = new[] { "1280x720" };
            UnityEngine.Screen.layout = displays.Select(display => display.Split('x').Select(int.Parse).ToArray())
                .Select((size, i) => new DisplayInfo { name = "Display " + (i + 1), width = size[0], height = size[1] }).ToList();
            UnityEngine.Screen.mainDisplay = 0;
            UnityEngine.Screen.width = UnityEngine.Screen.layout[0].width;
            UnityEngine.Screen.height = UnityEngine.Screen.layout[0].height;
            PlayerPrefs.Reload();
            RunInitializers(RuntimeInitializeLoadType.BeforeSceneLoad);
            BuildScene();
            RunInitializers(RuntimeInitializeLoadType.AfterSceneLoad);
            Frames();
        }

        static void RunInitializers(RuntimeInitializeLoadType loadType)
        {
            // This scans only the assembly that holds GameController, and runs only the two load
            // types that Load passes; Unity scans every loaded assembly and has further load
            // types, such as SubsystemRegistration.
            var methods = typeof(GameController).Assembly.GetTypes().SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(method => method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == loadType);
            foreach (var method in methods)
                ((Action)Delegate.CreateDelegate(typeof(Action), method))();
        }

        // the scene, with its serialized fields filled in
        static void BuildScene()
        {
            var canvas = new GameObject("UIController");
            canvas.SetActive(false);
            var backgroundObject = new GameObject("Background");
            backgroundObject.transform.parent = canvas.transform;
            background = backgroundObject.AddComponent<Image>();
            backgroundObject.AddComponent<AspectRatioFitter>();
            var panelsParent = new GameObject("Panels");
            panelsParent.transform.parent = canvas.transform;
            foreach (var (name, script) in panels)
            {
                var panel = new GameObject(name);
                panel.transform.parent = panelsParent.transform;
                var dialog = panel.AddComponent(script);
                (panel.GetComponent<UIDocument>() ?? panel.AddComponent<UIDocument>()).visualTreeAsset = Resources.Load<VisualTreeAsset>("UI/" + name);
                if (dialog is SettingsPanel)
                {
                    SetField(dialog, "backgrounds", new[] { "background0", "background1", "NoImage" }.Select(picture => Resources.Load<Sprite>("Backgrounds/" + picture)).ToArray());
                    SetField(dialog, "backgroundButtonTemplate", Resources.Load<VisualTreeAsset>("UI/BackgroundButton"));
                }
                if (dialog is ColorSettingsPanel)
                    SetField(dialog, "presetcolors", new[] { new Color(1, 1, 1), new Color(0, 0, 0), new Color(.1372f, .545f, .1372f), new Color(.8f, .1f, .1f) });
            }
            var controller = canvas.AddComponent<UIController>();
            SetField(controller, "panelsParent", panelsParent);
            SetField(controller, "background", background);
            SetField(controller, "backgroundScaler", canvas.AddComponent<CanvasScaler>());
            canvas.SetActive(true);
        }

        static void SetField(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        // frames for a little over the time that UIController takes to see a new screen orientation
        static void Frames()
        {
            var frameRate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
            // Each input gets a fixed burst of frames rather than a running loop: at the default
            // 30 fps that is 30*3/10 = 9 frames. Each frame is followed by a flat sleep of 1000/30
            // = 33 ms, however long the frame took.
            for (var i = 0; i < frameRate * 3 / 10; i++)
            {
                GameObject.Frame();
                UnityEngine.Input.keysDown.Clear();
                Thread.Sleep(1000 / frameRate);
            }
        }

        public static void Quit() => GameObject.Quit();

        // one input line: click NAME [N], set NAME VALUE, drag NAME X Y, key KEY, resize W H
        public static void Input(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case "click":
                    var nth = words.Length > 2 ? int.Parse(words[2]) : 1;
                    // A click is one ClickEvent sent straight to the element; in Unity a pointer
                    // press and release produce PointerDown and PointerUp before the ClickEvent.
                    Find(words[1], nth).SendEvent(new ClickEvent());
                    break;
                case "set":
                    ((IField)Find(words[1])).SetText(words.Length > 2 ? words[2] : "");
                    break;
                case "drag":
                    var element = Find(words[1]);
                    var position = words[2].Split(' ').Select(float.Parse).ToArray();
                    element.SendEvent(new PointerDownEvent());
                    element.SendEvent(new PointerMoveEvent { localPosition = new Vector3(position[0], position[1], 0) });
                    element.SendEvent(new PointerUpEvent());
                    break;
                case "key":
                    UnityEngine.Input.keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    break;
                case "resize":
                    var size = words.Skip(1).SelectMany(word => word.Split(' ')).Select(int.Parse).ToArray();
                    UnityEngine.Screen.width = size[0];
                    UnityEngine.Screen.height = size[1];
                    break;
                default:
                    throw new ArgumentException("unknown input: " + line);
            }
            Frames();
        }

        static List<UIDialog> OpenPanels() =>
            (List<UIDialog>)typeof(UIController).GetField("activePanels", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(UIController.Instance);

        static IEnumerable<VisualElement> Shown(VisualElement element) =>
            element.style.display == DisplayStyle.None ? Enumerable.Empty<VisualElement>() : new[] { element }.Concat(element.Children().SelectMany(Shown));

        // the nth shown element of that name in the top-most open panel that has one
        static VisualElement Find(string name, int nth = 1)
        {
            var element = OpenPanels().AsEnumerable().Reverse()
                .Select(panel => Shown(panel.GetComponent<UIDocument>().rootVisualElement).Where(e => e.name == name).ToList())
                .FirstOrDefault(found => found.Count > 0)?.ElementAtOrDefault(nth - 1);
            return element ?? throw new ArgumentException("nothing shown is named " + name);
        }

        // the background, then every open panel from the bottom up, with each shown element that has a name or text
        public static string Screen()
        {
            var screen = new StringBuilder();
            var orientation = UIController.Instance.CurrentOrientation;
            screen.AppendLine($"background {UnityEngine.Screen.width}x{UnityEngine.Screen.height} {orientation} image {Size(background.sprite?.texture)} color {Hex(background.color)}");
            foreach (var panel in OpenPanels())
            {
                screen.AppendLine($"[{panel.name}]");
                foreach (var element in Shown(panel.GetComponent<UIDocument>().rootVisualElement))
                {
                    var text = (element as TextElement)?.text;
                    if (element.name == null && string.IsNullOrEmpty(text))
                        continue;
                    screen.Append($"  {element.GetType().Name} {element.name}");
                    if (text != null)
                        screen.Append($" \"{text}\"");
                    if (element is IField field)
                        screen.Append($" value={field.Text}");
                    var style = element.style;
                    if (style.color.HasValue)
                        screen.Append(" color=" + Hex(style.color.Value));
                    if (style.backgroundColor.HasValue)
                        screen.Append(" background=" + Hex(style.backgroundColor.Value));
                    if (style.unityBackgroundImageTintColor.HasValue)
                        screen.Append(" tint=" + Hex(style.unityBackgroundImageTintColor.Value));
                    if (style.backgroundImage != null)
                        screen.Append(" image=" + Size(style.backgroundImage.texture));
                    if (style.top.HasValue)
                        screen.Append($" at={style.left:0.#},{style.top:0.#}");
                    screen.AppendLine();
                }
            }
            return screen.ToString();
        }

        static string Size(Texture texture) => texture == null ? "none" : $"{texture.width}x{texture.height}";

        static string Hex(Color color)
        {
            Color32 c = color;
            return $"#{c.r:X2}{c.g:X2}{c.b:X2}";
        }
    }
}
