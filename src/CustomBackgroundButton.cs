/*
 * Ties a button to the custom background setting: it shows the custom background sprite when
 * custom mode is on, otherwise the given placeholder sprite, and a click opens a Windows Forms
 * dialog to pick a PNG or JPEG file that becomes the new background.
 */
using UnityEngine;
using UnityEngine.UIElements;
using System.Windows.Forms;
using System.IO;
using Button = UnityEngine.UIElements.Button;

namespace FrameWatch
{
    public class CustomBackgroundButton
    {
        private Sprite noImage;
        private Button button;

        public CustomBackgroundButton(Sprite sprite, Button button)
        {
            this.button = button;
            this.noImage = sprite;
            UpdateSprite();
            button.style.unityBackgroundImageTintColor = MonoSingleton<GameController>.Instance.CurrentSettings.BackgroundColor;
            button.clicked += OnClick;
        }

        void UpdateSprite()
        {
            // Index -1 marks a custom background, so the button then shows the sprite UIController
            // holds for it.
            var background = new StyleBackground(MonoSingleton<GameController>.Instance.CurrentSettings.BackgroundImageIndex == -1 ? MonoSingleton<UIController>.Instance.BackgroundSprite : noImage);
            button.style.backgroundImage = background;
        }

        void OnClick()
        {
            using var openFileDialog = new OpenFileDialog
            {
                Filter = "png files (*.png)|*.png|jpg files (*.jpg)|*.jpg|jpeg files (*.jpeg)|*.jpeg",
                RestoreDirectory = true
            };
            // Cancelling the dialog leaves the settings untouched.
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ImageSelected(openFileDialog.FileName);
            }
        }

        private void ImageSelected(string path)
        {
            // A path that no longer exists changes nothing.
            if (File.Exists(path))
            {
                MonoSingleton<GameController>.Instance.CurrentSettings.BackgroundImageIndex = -1;
                MonoSingleton<GameController>.Instance.CurrentSettings.CustomBackgroundPath = path;
                MonoSingleton<GameController>.Instance.SaveSettings();
                // Settings are saved before SetupBackground runs, and UpdateSprite comes last so
                // it reads UIController's sprite after that call.
                MonoSingleton<UIController>.Instance.SetupBackground();
                UpdateSprite();
            }
        }
    }
}
