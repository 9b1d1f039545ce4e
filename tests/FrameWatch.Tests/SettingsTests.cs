/*
 * Drives the settings panel: its tabs, language, toggles, preset and custom backgrounds, colour
 * picker and monitor button. Each change is checked on the screen text and, where it should be
 * kept, again after a restart. Each test calls Start itself, and the monitor test passes two
 * display sizes. The custom picture test writes a PNG with System.Drawing and answers the file
 * dialog with xdotool run through sh.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace FrameWatch.Tests
{
    public class SettingsTests : ProgramTest
    {
        [Fact]
        public void TabsShowTheirContentAndExitCloses()
        {
            Start();
            Do("click settings");
            // Only the selected tab's content appears in the screen text. General is first, so it
            // shows when the panel opens.
            Assert.Contains("VisualElement generalContent", Screen);
            Assert.DoesNotContain("colorsContent", Screen);
            Do("click colorsTab");
            Assert.Contains("VisualElement colorsContent", Screen);
            Assert.DoesNotContain("generalContent", Screen);
            Do("click exitButton");
            Assert.DoesNotContain("[Settings]", Screen);
        }

        [Fact]
        public void TheChosenLanguageGivesTheTextsAndIsKept()
        {
            Start();
            // Deutsch changes the texts at once, and names set by a new match come in German.
            // After a restart the dropdown still shows Deutsch, so the choice was stored.
            Do("click settings", "set languageField Deutsch", "click exitButton", "click nameB");
            Assert.Contains("Label title \"Name von Spieler B\"", Screen);
            Do("click cancel", "click newMatch", "click yes", "click title");
            Assert.Contains("Button nameA \"Spieler A\"", Screen);
            Restart();
            Do("click settings");
            Assert.Contains("DropdownField languageField value=Deutsch", Screen);
        }

        [Fact]
        public void TogglesAreKeptAndBallModeSwitchesAtOnce()
        {
            Start();
            // The ball toggle shows the ball rows while the settings panel is still open.
            Do("click settings", "set analyticsToggle false", "set ballInputToggle true");
            Assert.Contains("VisualElement ballsA", Screen);
            Restart();
            Do("click settings");
            Assert.Contains("Toggle analyticsToggle value=False", Screen);
            Assert.Contains("Toggle ballInputToggle value=True", Screen);
        }

        [Fact]
        public void APresetBackgroundIsShownAndKept()
        {
            Start();
            Do("click settings", "click backgroundTab");
            // Three preset buttons, each with the default tint and its image size. Carriage
            // returns are removed so the expected line feeds match. Button 2 is the 800x600 one,
            // which becomes the background and is kept.
            Assert.Contains("Button button tint=#238B23 image=640x360\n  Button button tint=#238B23 image=800x600\n  Button button tint=#238B23 image=64x64", Screen.Replace("\r", ""));
            Do("click button 2");
            Assert.StartsWith("background 1280x720 Landscape image 800x600", Screen);
            Restart();
            Assert.StartsWith("background 1280x720 Landscape image 800x600", Screen);
        }

        [Fact]
        public void TheCustomButtonTakesAPictureFromTheFileDialog()
        {
            var picture = Path.Combine(Path.GetTempPath(), "framewatch-custom.png");
            using (var bitmap = new Bitmap(300, 200))
                bitmap.Save(picture, ImageFormat.Png);
            Start();
            Do("click settings", "click backgroundTab");
            // The dialog gets the path typed and Return. The picture's 300x200 size then shows in
            // the background and in the settings part of the screen. Escape closes a second dialog
            // without a file and keeps the picture.
            AnswerFileDialog($"type --delay 30 {picture}", "key Return");
            Assert.StartsWith("background 1280x720 Landscape image 300x200", Screen);
            Assert.Contains("image=300x200", Screen.Substring(Screen.IndexOf("[Settings]")));
            AnswerFileDialog("key Escape");
            Assert.StartsWith("background 1280x720 Landscape image 300x200", Screen);
            Restart();
            Assert.StartsWith("background 1280x720 Landscape image 300x200", Screen);
            // a picture that no longer loads gives the standard background
            File.WriteAllText(picture, "not a picture");
            Restart();
            Assert.StartsWith("background 1280x720 Landscape image 640x360", Screen);
        }

        // types into the dialog that the custom button opens, once it shows
        static void AnswerFileDialog(params string[] commands)
        {
            // A search with --sync waits until a visible window titled exactly Open appears. After
            // a further sleep, each command runs as its own xdotool call.
            var script = "sleep 1; xdotool search --sync --onlyvisible --name '^Open$'; sleep 1; xdotool " + string.Join("; xdotool ", commands);
            using var xdotool = Process.Start("sh", $"-c \"{script}\"");
            // The script runs alongside the test, started before the click that opens the dialog.
            // WaitForExit holds the test until every keystroke has been sent.
            Do("click button 3");
            xdotool.WaitForExit();
        }

        [Fact]
        public void TheForegroundColourFollowsHexHuePickerAndPresets()
        {
            Start();
            Do("click settings", "click colorsTab", "click foregroundColorButton");
            Assert.Contains("TextField hexColorField value=#238B23", Screen);
            // "nonsense" is not a colour and is ignored, so FF0000 stays on the names and the
            // button tint. Hex without # is accepted.
            Do("set hexColorField FF0000", "set hexColorField nonsense");
            Assert.Contains("Button nameA \"Player A\" color=#FF0000", Screen);
            Assert.Contains("Button foregroundColorButton \"Foreground colour\" tint=#FF0000", Screen);
            // Changing only the hue of FF0000, at full saturation and value, to 120 gives 00FF00.
            Do("set hueSlider 120");
            Assert.Contains("TextField hexColorField value=#00FF00", Screen);
            // Dragging to 100,50 sets saturation and value from the point, giving 60BF60 at hue
            // 120. The handle is then placed at 95,45, 5 less on each axis.
            Do("drag colorPickerField 100 50");
            Assert.Contains("TextField hexColorField value=#60BF60", Screen);
            Assert.Contains("VisualElement handle at=95,45", Screen);
            // Preset 2 is black, and it is kept after the restart.
            Do("click presetButton2", "click exitButton");
            Assert.DoesNotContain("[ColorSettings]", Screen);
            Restart();
            Assert.Contains("Button nameA \"Player A\" color=#000000", Screen);
        }

        [Fact]
        public void ScoreAndBackgroundColoursGoToTheirPlaces()
        {
            Start();
            // #00F in short form is read as 0000FF. The exit button closes only the colour panel,
            // so backgroundTab can be clicked next.
            Do("click settings", "click colorsTab", "click scoreColorButton", "set hexColorField #00F", "click exitButton");
            Assert.Contains("Button scoreA \"0\" color=#0000FF", Screen);
            Do("click backgroundTab", "click backgroundColorButton", "set hexColorField 102030");
            // The background colour is added to the background line and tints the preset buttons.
            Assert.StartsWith("background 1280x720 Landscape image 640x360 color #102030", Screen);
            Assert.Contains("Button button tint=#102030", Screen);
        }

        [Fact]
        public void TheMonitorButtonMovesTheWindowRoundTheDisplays()
        {
            // With two displays, the button steps to the next one and wraps from the last back to
            // the first. Restart loads with no displays given, and then no monitor control shows
            // at all.
            Start("1920x1080", "1280x1024");
            Do("click settings");
            Assert.Contains("Label currentMonitorLabel \"Display 1\"", Screen);
            Do("click changeMonitorButton");
            Assert.Contains("Label currentMonitorLabel \"Display 2\"", Screen);
            Do("click changeMonitorButton");
            Assert.Contains("Label currentMonitorLabel \"Display 1\"", Screen);
            Restart();
            Do("click settings");
            Assert.DoesNotContain("monitor", Screen);
        }
    }
}
