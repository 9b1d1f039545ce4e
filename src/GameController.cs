/*
 * Holds app-wide settings and the current match in a singleton created before the first scene
 * loads. Init loads settings, restores the saved match and selects the language; the match is
 * stored as XML in PlayerPrefs and saved on quit and when a new match starts.
 */
using UnityEngine;
using UnityEngine.Android;

namespace FrameWatch
{
    public class GameController : MonoSingleton<GameController>
    {
        public Settings CurrentSettings { get; private set; }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Main()
        {
            // Reading Instance here creates the singleton before any scene loads, so Board can
            // open once the scene has loaded.
            Instance.Touch();
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void OpenFirstPanel()
        {
            UIController.Instance.OpenPanel<Board>();
        }

        protected override void Init()
        {
            base.Init();
            // Settings load first because SelectLanguage below reads their language index.
            CurrentSettings = Settings.Load();
            LoadCurrentMatch();
            Loca.TextLocalization.Init();
            Loca.TextLocalization.SelectLanguage(CurrentSettings.LanguageIndex);
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 30;
        }

        private void OnApplicationQuit()
        {
            SaveCurrentMatch();
        }

        public static readonly string currentMatchPPKey = "framewatch_currentmatch";

        /// <summary>
        /// The default 11 match stays when nothing is stored.
        /// </summary>
        public Match CurrentMatch { get; private set; } = new Match(11);

        public void SaveCurrentMatch()
        {
            string xml = XmlSerializer.SerializeToXml(CurrentMatch);
            PlayerPrefs.SetString(currentMatchPPKey, xml);
            PlayerPrefs.Save();
        }

        public void LoadCurrentMatch()
        {
            var xml = PlayerPrefs.GetString(currentMatchPPKey);
            if (!string.IsNullOrEmpty(xml))
            {
                var match = XmlSerializer.DeserializeXml<Match>(xml);
                // XML that deserializes to null falls back to a fresh match; an empty stored
                // string keeps the current one.
                CurrentMatch = match != null ? match : new Match(11);
            }
        }

        public void StartNewMatch()
        {
            CurrentMatch = new Match(11);
            CurrentMatch.PlayerA.Name = Loca.TextLocalization.Get("DefaultNamePlayerA");
            CurrentMatch.PlayerB.Name = Loca.TextLocalization.Get("DefaultNamePlayerB");
            // The match, with its localized default names, is stored before listeners are told and
            // the setup panel opens.
            SaveCurrentMatch();
            Messenger.Broadcast(Messages.NewMatchStarted);
            UIController.Instance.OpenPanel<SetupScreen>();
        }

        public void SaveSettings()
        {
            Settings.Save(CurrentSettings);
        }

        public void ReloadSettings()
        {
            CurrentSettings = Settings.Load();
            Loca.TextLocalization.SelectLanguage(CurrentSettings.LanguageIndex);
        }

        public static bool IsExportAvailable
        {
            get
            {
                // Only WebGL builds report export as unavailable.
                return Application.platform != RuntimePlatform.WebGLPlayer;
            }
        }

        public static bool CheckWritePermission()
        {
            return Permission.HasUserAuthorizedPermission("android.permission.WRITE_EXTERNAL_STORAGE");
        }
    }
}
