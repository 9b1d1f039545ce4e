/*
 * The settings dialog. Open wires the exit button, builds the tabs, and binds the language
 * dropdown and the analytics and ball-input toggles to the current settings, saving each change as
 * soon as it happens. On a Windows player with more than one display it shows a monitor switcher,
 * then builds the background picker and the color buttons. Each color button opens the color panel
 * with a callback that retints the button, stores and saves the color, and broadcasts
 * ColorChanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Loca;
using UnityEngine.UIElements;

namespace FrameWatch
{
    /// <summary>
    /// panel that allows change of user setting and requirement
    /// </summary>
    public class SettingsPanel : UIDialog
    {
        /// <summary>
        /// Panel name; this panel opens the color picker through ColorSettingsPanel.Name in the
        /// same way.
        /// </summary>
        public static readonly string Name = "Settings";
        
        [SerializeField]
        private VisualTreeAsset soundListEntryTemplate;
        [SerializeField] private VisualTreeAsset backgroundButtonTemplate;
        /// <summary>
        /// The last sprite goes to the custom-background button, and every earlier one becomes a
        /// preset button.
        /// </summary>
        [SerializeField] private Sprite[] backgrounds;

        /// <summary>
        /// Kept so UpdateBackgroundColor can retint every picker button; it is cleared before being
        /// rebuilt.
        /// </summary>
        private readonly List<Button> backgroundButtons = new ();

        private TabbedMenuController tabMenuController;
        private VisualElement root;
        private Label currentDisplayLabel;

        public override void Open(PanelParams parameters)
        {
            base.Open(parameters);

            root = GetComponent<UIDocument>().rootVisualElement;
            root.Q<Button>("exitButton").clicked += OnExitClicked;
            
            tabMenuController = new TabbedMenuController(root);
            tabMenuController.Initialize();

            var settings = MonoSingleton<GameController>.Instance.CurrentSettings;

            var languageDropdown = root.Q<DropdownField>("languageField");
            // The dropdown index is stored as LanguageIndex and passed to SelectLanguage, so it
            // relies on the language order staying the same.
            languageDropdown.choices = new List<string>(TextLocalization.AvailableLanguages);
            // This is set before the callback is registered, so the initial value neither saves
            // nor switches language.
            languageDropdown.index = settings.LanguageIndex;
            languageDropdown.RegisterValueChangedCallback(change =>
            {
                // The dropdown index is stored rather than change.newValue, because settings keep
                // an index, not a name.
                MonoSingleton<GameController>.Instance.CurrentSettings.LanguageIndex = languageDropdown.index;
                MonoSingleton<GameController>.Instance.SaveSettings();
                TextLocalization.SelectLanguage(languageDropdown.index);
            });
            
            var analyticsToggle = root.Q<Toggle>("analyticsToggle");
            // Setting the value without notifying, before the callback exists, keeps opening the
            // panel from triggering a save.
            analyticsToggle.SetValueWithoutNotify(settings.AllowAnalytics);
            analyticsToggle.RegisterValueChangedCallback(change =>
            {
                MonoSingleton<GameController>.Instance.CurrentSettings.AllowAnalytics = change.newValue;
                MonoSingleton<GameController>.Instance.SaveSettings();
            });

            var ballInputToggle = root.Q<Toggle>("ballInputToggle");
            ballInputToggle.SetValueWithoutNotify(settings.UseBallInputMode);
            ballInputToggle.RegisterValueChangedCallback(change =>
            {
                MonoSingleton<GameController>.Instance.CurrentSettings.UseBallInputMode = change.newValue;
                MonoSingleton<GameController>.Instance.SaveSettings();
                // Other listeners learn of the new input mode through this message; the settings
                // object itself is already updated.
                Messenger.Broadcast(Messages.InputModeChanged);
            });

            var monitor = root.Q("monitor");
            // Hidden unless this is a Windows player with more than one display.
            monitor.style.display = DisplayStyle.None;
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                currentDisplayLabel = root.Q<Label>("currentMonitorLabel");
                
                // The label is filled on Windows even with one display, though the section then
                // stays hidden.
                currentDisplayLabel.text = Screen.mainWindowDisplayInfo.name;
                if (Display.displays.Length > 1)
                {
                    root.Q<Button>("changeMonitorButton").clicked += OnChangeMonitorClicked;
                    monitor.style.display = DisplayStyle.Flex;
                }
            }

            InitBackgrounds();
            InitColors();
        }

        private void OnChangeMonitorClicked()
        {
            // Refills the shared displays list with the current layout; MoveToDisplay indexes into
            // the same list.
            Screen.GetDisplayLayout(displays);
            var displaysCount = displays.Count;
            Debug.Log("displays connected: " + displaysCount);
            DisplayInfo mainDisplay = Screen.mainWindowDisplayInfo;
            int currentIndex = 0;
            for (int i = 0; i < displaysCount; i++)
            {
                // If no entry matches, currentIndex stays 0 and the window goes to index 1.
                if (displays[i].Equals(mainDisplay))
                    currentIndex = i;
            }
            // Cycles through the displays; with 3 displays and the window on index 2, (2+1)%3
            // gives 0.
            int nextDisplayIndex = (currentIndex + 1) % displaysCount;

            StartCoroutine(MoveToDisplay(nextDisplayIndex));
        }
        
        IEnumerator MoveToDisplay(int index)
        {
            DisplayInfo displayInfo = displays[index];
            Debug.Log("Moving window to " + displayInfo.name);
            Vector2Int position = new(0,0);
            // Windowed mode goes to (0,0) of the target display; other modes are offset by half
            // its width and height, e.g. (960,540) on 1920x1080.
            if (Screen.fullScreenMode != FullScreenMode.Windowed)
            {
                position.x += displayInfo.width/2;
                position.y += displayInfo.height/2;
            }
            var op = Screen.MoveMainWindowTo(ref displayInfo, position);
            // Waits for the move to finish before reading the display name, so the label shows the
            // new display.
            yield return op;
            currentDisplayLabel.text = Screen.mainWindowDisplayInfo.name;
        }

        private void InitColors()
        {
            var foregroundColorButton = root.Q<Button>("foregroundColorButton");
            // The button is tinted so it previews the stored color.
            foregroundColorButton.style.unityBackgroundImageTintColor = MonoSingleton<GameController>.Instance.CurrentSettings.FrontColor;
            foregroundColorButton.clicked += () =>
            {
                // The callback captures this button, so each color change retints it live as well
                // as saving the setting.
                MonoSingleton<UIController>.Instance.OpenPanel(ColorSettingsPanel.Name, new ColorParams
                {
                    StartColor = MonoSingleton<GameController>.Instance.CurrentSettings.FrontColor,
                    ColorChanged =  color =>
                    {
                        foregroundColorButton.style.unityBackgroundImageTintColor = color;
                        MonoSingleton<GameController>.Instance.CurrentSettings.FrontColor = color;
                        MonoSingleton<GameController>.Instance.SaveSettings();
                        Messenger.Broadcast(Messages.ColorChanged);
                    }
                });
            };
            var scoreColorButton = root.Q<Button>("scoreColorButton");
            scoreColorButton.style.unityBackgroundImageTintColor = MonoSingleton<GameController>.Instance.CurrentSettings.PointsColor;
            scoreColorButton.clicked += () =>
            {
                MonoSingleton<UIController>.Instance.OpenPanel(ColorSettingsPanel.Name, new ColorParams
                {
                    StartColor = MonoSingleton<GameController>.Instance.CurrentSettings.PointsColor,
                    ColorChanged =  color =>
                    {
                        scoreColorButton.style.unityBackgroundImageTintColor = color;
                        MonoSingleton<GameController>.Instance.CurrentSettings.PointsColor = color;
                        MonoSingleton<GameController>.Instance.SaveSettings();
                        Messenger.Broadcast(Messages.ColorChanged);
                    }
                });
            }; 
        }

        /// <summary>
        /// Filled by OnChangeMonitorClicked and read by MoveToDisplay with the index computed from
        /// it.
        /// </summary>
        private List<DisplayInfo> displays = new List<DisplayInfo>();

        private void InitBackgrounds()
        {
            var backgroundColorButton = root.Q<Button>("backgroundColorButton");
            backgroundColorButton.style.unityBackgroundImageTintColor = MonoSingleton<GameController>.Instance.CurrentSettings.BackgroundColor;

            backgroundColorButton.clicked += () =>
            {
                MonoSingleton<UIController>.Instance.OpenPanel(ColorSettingsPanel.Name, new ColorParams
                {
                    StartColor = MonoSingleton<GameController>.Instance.CurrentSettings.BackgroundColor,
                    ColorChanged =  color =>
                    {
                        backgroundColorButton.style.unityBackgroundImageTintColor = color;
                        MonoSingleton<GameController>.Instance.CurrentSettings.BackgroundColor = color;
                        MonoSingleton<GameController>.Instance.SaveSettings();
                        // Only the background color also retints every background picker button.
                        UpdateBackgroundColor();
                        Messenger.Broadcast(Messages.ColorChanged);
                    }
                });
            };
            
            
            var backgroundButtonContainer = root.Q<VisualElement>("backgroundButtonContainer");

            backgroundButtons.Clear();
            // Stops one short of the end so the last sprite is left for the custom button; with 5
            // sprites, indices 0–3 become presets.
            for (var i = 0; i < backgrounds.Length-1; i ++)
            {
                var button =  backgroundButtonTemplate.Instantiate().Q<Button>("button");
                // The button's userData holds the background object, built from the sprite, its
                // index and the button.
                button.userData = new BackgroundButton(backgrounds[i], i, button);
                backgroundButtonContainer.Add(button);
                backgroundButtons.Add(button);
            }
            
            var customButton = backgroundButtonTemplate.Instantiate().Q<Button>("button");
            // Index ^1 takes the last sprite, the one skipped by the loop above.
            customButton.userData = new CustomBackgroundButton(backgrounds[^1], customButton);
            backgroundButtonContainer.Add(customButton);
            backgroundButtons.Add(customButton);
            
            // Gives the new buttons the stored background tint before any color change happens.
            UpdateBackgroundColor();
        }

        private void UpdateBackgroundColor()
        {
            var backgroundColor = MonoSingleton<GameController>.Instance.CurrentSettings.BackgroundColor;
            foreach (var button in backgroundButtons)
            {
                button.style.unityBackgroundImageTintColor = backgroundColor;
            }
        }

        private void OnExitClicked()
        {
            // Saves once more on exit, even though each change has already been saved.
            MonoSingleton<GameController>.Instance.SaveSettings();
            MonoSingleton<UIController>.Instance.ClosePanel(this);
        }
    }
}
