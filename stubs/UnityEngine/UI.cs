// stands in for the Unity engine: UGUI components and Android permissions
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new(1, 1, 1);
    }

    public class AspectRatioFitter : Behaviour
    {
        public float aspectRatio { get; set; } = 1;
    }

    public class CanvasScaler : Behaviour
    {
    }

    public abstract class LayoutGroup : Behaviour
    {
    }

    public class Toggle : Behaviour
    {
        /// <summary>
        /// Setting isOn here only stores the value, unlike Unity, where it fires onValueChanged and
        /// the toggle's group switches its other toggles off.
        /// </summary>
        public bool isOn { get; set; }
        public ToggleGroup group { get; set; }
    }

    public class ToggleGroup : Behaviour
    {
        public IEnumerable<Toggle> ActiveToggles() =>
            GameObject.all.SelectMany(go => go.components).OfType<Toggle>().Where(toggle => toggle.group == this && toggle.isOn);
    }
}

namespace UnityEngine.Android
{
    // not an Android device: nothing is granted
    public static class Permission
    {
        public static bool HasUserAuthorizedPermission(string permission) => false;
    }
}
