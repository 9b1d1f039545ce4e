/*
 * Checks that the game controller's storage in preferences gives back the settings and the current
 * match unchanged, compared by their XML. It also checks that stored text which doesn't parse
 * gives fresh defaults.
 */
using UnityEngine;
using Xunit;

namespace FrameWatch.Tests
{
    public class GameControllerTests : ProgramTest
    {
        public GameControllerTests() => Start();

        [Fact]
        public void SettingsAndMatchComeBackEqualFromSaveAndLoad()
        {
            var settings = Game.CurrentSettings;
            settings.FrontColor = new Color(1, 0, 0);
            // Every field is set away from a fresh value, including a negative background index,
            // so that a field the round trip lost would show in the XML comparison.
            settings.BackgroundImageIndex = -1;
            settings.LanguageIndex = 1;
            settings.UseBallInputMode = true;
            settings.AllowAnalytics = false;
            settings.CustomBackgroundPath = "/tmp/picture.png";
            Game.SaveSettings();
            Game.ReloadSettings();
            // NotSame proves the settings were rebuilt from storage, not kept in memory.
            Assert.NotSame(settings, Game.CurrentSettings);
            Assert.Equal(XmlSerializer.SerializeToXml(settings), XmlSerializer.SerializeToXml(Game.CurrentSettings));

            var match = Game.CurrentMatch;
            match.PlayerB.Name = "Ann";
            match.PlayerA.NbAdditionalFrames = 2;
            match.AddNewScore(0, 7);
            match.StartNewFrame();
            match.AddNewScore(1, -4);
            Game.SaveCurrentMatch();
            Game.LoadCurrentMatch();
            Assert.NotSame(match, Game.CurrentMatch);
            Assert.Equal(XmlSerializer.SerializeToXml(match), XmlSerializer.SerializeToXml(Game.CurrentMatch));
            Assert.Equal(1, Game.CurrentMatch.CurrentFrameIndex);
            // A has won 3 frames: the ended first frame, 7 to 0, plus its 2 additional frames. The
            // open frame with B's -4 doesn't count.
            Assert.Equal(3, Game.CurrentMatch.GetFramesWon(0));
        }

        [Fact]
        public void StoredTextThatIsNotValidGivesFreshDefaults()
        {
            Game.CurrentSettings.LanguageIndex = 1;
            Game.CurrentMatch.AddNewScore(0, 7);
            // Cut-off XML and plain text. Both loads must fall back to new Settings and a new
            // 11-frame match, dropping the in-memory changes.
            PlayerPrefs.SetString("framewatch_settings", "<Settings><LanguageIndex>");
            PlayerPrefs.SetString(GameController.currentMatchPPKey, "not xml");
            Game.ReloadSettings();
            Game.LoadCurrentMatch();
            Assert.Equal(XmlSerializer.SerializeToXml(new Settings()), XmlSerializer.SerializeToXml(Game.CurrentSettings));
            Assert.Equal(XmlSerializer.SerializeToXml(new Match(11)), XmlSerializer.SerializeToXml(Game.CurrentMatch));
        }
    }
}
