/*
 * Holds app-wide preferences and persists them as one XML string under a single PlayerPrefs key.
 * Load falls back to a fresh default instance, and Save serializes and flushes at once. ApplyColor
 * pushes FrontColor and PointsColor onto UI elements by USS class, so any screen built from these
 * classes picks up the user's colors.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace FrameWatch
{
    /// <summary>
    /// holds the settings for the app
    /// </summary>
    [System.Serializable]
    public class Settings
    {
        /// <summary>
        /// Shared by Load and Save; changing it leaves earlier saved data unread, so Load returns
        /// defaults.
        /// </summary>
        private static readonly string _settingsPlayerPrefsKey = "framewatch_settings";

        /// <summary>
        /// Background and front colors start out the same.
        /// </summary>
        public Color BackgroundColor { get; set; } = new(.1372f, .545f, .1372f);
        public Color FrontColor { get; set; } = new(.1372f, .545f, .1372f);
        public Color PointsColor { get; set; } = new(.9803f, 1f  , .9843f);
        public int BackgroundImageIndex { get; set; }
        public int LanguageIndex { get; set; }
        public bool InformedAnalaytics { get; set; }
        public bool UseBallInputMode { get; set; }
        /// <summary>
        /// Unlike the other flags, analytics is allowed by default.
        /// </summary>
        public bool AllowAnalytics { get; set; } = true;
        public string CustomBackgroundPath { get; set; }
        
        public static Settings Load()
        {
            Settings settings = null;
            if (PlayerPrefs.HasKey(_settingsPlayerPrefsKey))
            {
                settings = XmlSerializer.DeserializeXml<Settings>(PlayerPrefs.GetString(_settingsPlayerPrefsKey));
            }

            // Covers both a missing key and a null result from deserialization.
            settings ??= new Settings();

            return settings;
        }

        public static void Save(Settings settings)
        {
            string xmlData = XmlSerializer.SerializeToXml(settings);
            PlayerPrefs.SetString(_settingsPlayerPrefsKey, xmlData);
            // Writes to storage now rather than waiting for the app to quit.
            PlayerPrefs.Save();
        }

        public void ApplyColor(VisualElement root)
        {
            var foregroundColor = FrontColor;
            // Matches on the class name alone, with any element name; both text color and image
            // tint are set.
            root.Query(null, "frontcolor").ForEach(element =>
            {
                element.style.color = foregroundColor;
                element.style.unityBackgroundImageTintColor = foregroundColor;
            });
            // Elements with the "line" class get a solid fill instead of a text color.
            root.Query(null, "line").ForEach(element =>
            {
                element.style.backgroundColor = foregroundColor;
            });

            var scoreColor = PointsColor;
            root.Query(null, "scorecolor").ForEach(element => {element.style.color = scoreColor;});
        }
    }
}
