/*
 * Turns a UI button into a picker for one preset background: it shows the sprite tinted with the
 * settings colour, and a click stores its index in the settings, saves them and has the UI
 * controller rebuild the background.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace FrameWatch
{
    /// <summary>
    /// a button showing one of the preset backgrounds; a click makes it the background
    /// </summary>
    public class BackgroundButton
    {
        private readonly int index;

        public BackgroundButton(Sprite sprite, int index, Button button)
        {
            this.index = index;
            button.style.backgroundImage = new StyleBackground(sprite);
            button.style.unityBackgroundImageTintColor = MonoSingleton<GameController>.Instance.CurrentSettings.BackgroundColor;
            button.clicked += OnClick;
        }

        void OnClick()
        {
            MonoSingleton<GameController>.Instance.CurrentSettings.BackgroundImageIndex = index;
            MonoSingleton<GameController>.Instance.SaveSettings();
            MonoSingleton<UIController>.Instance.SetupBackground();
        }
    }
}
