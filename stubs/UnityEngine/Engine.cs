// stands in for the Unity engine: application, screen and displays, input, logging, saved preferences, resources, maths and sound
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.UIElements;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer,
        WebGLPlayer
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This is always WindowsPlayer in this stub, whatever the machine, while Unity reports the
        /// platform it runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static string dataPath => AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// This is always true here, while in the Unity editor it is false outside play mode.
        /// </summary>
        public static bool isPlaying => true;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public struct DisplayInfo
    {
        public string name;
        public int width;
        public int height;
    }

    public class Display
    {
        public static Display[] displays => Screen.layout.Select(_ => new Display()).ToArray();
    }

    public static class Screen
    {
        internal static List<DisplayInfo> layout = new();
        internal static int mainDisplay;

        public static int width { get; internal set; }
        public static int height { get; internal set; }
        public static int sleepTimeout { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static DisplayInfo mainWindowDisplayInfo => layout[mainDisplay];

        public static void GetDisplayLayout(List<DisplayInfo> displays)
        {
            displays.Clear();
            displays.AddRange(layout);
        }

        /// <summary>
        /// Only the main display index changes: the position is ignored and no window moves, unlike
        /// Unity.
        /// </summary>
        public static AsyncOperation MoveMainWindowTo(ref DisplayInfo display, Vector2Int position)
        {
            mainDisplay = layout.IndexOf(display);
            return new AsyncOperation();
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Debug
    {
        /// <summary>
        /// This writes to standard error, where Unity writes to its console and log.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is fixed at false here, while Unity reports what the device supports.
        /// </summary>
        public static bool supportsComputeShaders => false;
    }

    public enum ColorSpace
    {
        Gamma,
        Linear
    }

    public static class QualitySettings
    {
        /// <summary>
        /// This is fixed at Gamma here, while Unity reports the project's colour space.
        /// </summary>
        public static ColorSpace activeColorSpace => ColorSpace.Gamma;
    }

    // the keys live in one file in the user's folder, so a second start finds what the first saved
    public static class PlayerPrefs
    {
        internal static readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "prefs");
        static Dictionary<string, string> loaded;

        // read again from the file at the next call
        internal static void Reload() => loaded = null;

        static Dictionary<string, string> keys => loaded ??= Read();

        static Dictionary<string, string> Read()
        {
            var read = new Dictionary<string, string>();
            if (!File.Exists(path))
                return read;
            using var reader = new BinaryReader(File.OpenRead(path));
            while (reader.BaseStream.Position < reader.BaseStream.Length)
                read[reader.ReadString()] = reader.ReadString();
            return read;
        }

        public static bool HasKey(string key) => keys.ContainsKey(key);
        public static string GetString(string key) => keys.TryGetValue(key, out var value) ? value : string.Empty;
        /// <summary>
        /// The value is kept in memory until Save, while Unity also writes the keys when the
        /// application quits.
        /// </summary>
        public static void SetString(string key, string value) => keys[key] = value;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using var writer = new BinaryWriter(File.Create(path));
            foreach (var pair in keys)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value);
            }
        }
    }

    // reads Resources/<path> beside the program: views, pictures and texts
    public static class Resources
    {
        /// <summary>
        /// This reads loose files beside the program, while Unity loads assets built into the
        /// player.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path);
            Object asset = null;
            if (typeof(T) == typeof(VisualTreeAsset) && File.Exists(file + ".uxml"))
                asset = new VisualTreeAsset(File.ReadAllText(file + ".uxml"));
            else if (typeof(T) == typeof(TextAsset) && File.Exists(file + ".txt"))
                asset = new TextAsset(File.ReadAllText(file + ".txt"));
            else if (typeof(T) == typeof(Sprite))
            {
                var picture = new[] { ".png", ".jpg" }.Select(extension => file + extension).FirstOrDefault(File.Exists);
                if (picture != null)
                {
                    var texture = new Texture2D(2, 2);
                    texture.LoadImage(File.ReadAllBytes(picture));
                    asset = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(texture.width / 2f, texture.height / 2f));
                }
            }
            return asset as T;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static int CeilToInt(float value) => (int)Math.Ceiling(value);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    }

    public struct Vector2Int
    {
        public int x, y;
        public Vector2Int(int x, int y) => (this.x, this.y) = (x, y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 forward => new(0, 0, 1);
        public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new() { w = 1 };
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) => (this.x, this.y, this.width, this.height) = (x, y, width, height);
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }

    public class AudioClip : Object
    {
    }

    // there is no sound device: a clip is taken and not heard
    public class AudioSource : Behaviour
    {
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }
}
