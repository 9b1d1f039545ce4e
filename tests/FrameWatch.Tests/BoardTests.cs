/*
 * Drives the running program through text commands and checks the text form of its screen. The
 * tests cover the board's names, scores and frame counter, the calculator that opens over a score,
 * ball input mode, undo, next frame, renaming, starting a new match, what survives a restart and
 * the colours taken from settings. The constructor starts the program before every test on empty
 * preferences. So each test begins on a fresh 11-frame match between Player A and Player B.
 */
using UnityEngine;
using Xunit;

namespace FrameWatch.Tests
{
    public class BoardTests : ProgramTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the program starts anew each time. The
        /// base constructor runs first and deletes the stored preferences.
        /// </summary>
        public BoardTests() => Start();

        [Fact]
        public void TheProgramStartsOnTheBoard()
        {
            var screen = Screen;
            // The screen text starts with the background line: window size, orientation, then the
            // size of the image shown. 640x360 is the image on a fresh start.
            Assert.StartsWith("background 1280x720 Landscape image 640x360", screen);
            Assert.Contains("[Board]", screen);
            Assert.DoesNotContain("[Calculator]", screen);
            Assert.Contains("Button nameA \"Player A\"", screen);
            Assert.Contains("Button nameB \"Player B\"", screen);
            Assert.Contains("Button scoreA \"0\"", screen);
            Assert.Contains("Button scoreB \"0\"", screen);
            Assert.Contains("Label frame \"1 / 11\"", screen);
        }

        [Fact]
        public void TheCalculatorAddsTheTypedScore()
        {
            Do("click scoreA");
            Assert.Contains("[Calculator]", Screen);
            Assert.Contains("Label display \"\"", Screen);
            // Digits build the typed number, and plus adds it to the clicked player and closes the
            // calculator: 1 then 5 gives 15.
            Do("click 1", "click 5", "click plus");
            Assert.DoesNotContain("[Calculator]", Screen);
            Assert.Contains("Button scoreA \"15\"", Screen);
        }

        [Fact]
        public void TheCalculatorErasesCountsFoulsAndAddsNothingUntyped()
        {
            // Arrow erases the last digit, so 34 becomes 3, and minus adds it as -3. Plus with
            // nothing typed must add no entry, because the following undo takes the -3 away and
            // leaves 0. Clicking the calculator's root, outside its keys, closes it.
            Do("click scoreB", "click 3", "click 4", "click arrow", "click minus");
            Assert.Contains("Button scoreB \"-3\"", Screen);
            Do("click scoreB", "click plus", "click undo");
            Assert.Contains("Button scoreB \"0\"", Screen);
            Do("click scoreA", "click root");
            Assert.DoesNotContain("[Calculator]", Screen);
        }

        [Fact]
        public void BallButtonsScoreInBallInputModeOnly()
        {
            // The ballB7 and ballA1 buttons add the ball's number to that player, 7 and 1. With
            // the mode off, the ball rows are gone and a score click opens the calculator again.
            Do("click settings", "set ballInputToggle true", "click exitButton", "click ballB7", "click ballA1");
            Assert.Contains("Button scoreA \"1\"", Screen);
            Assert.Contains("Button scoreB \"7\"", Screen);
            Do("click settings", "set ballInputToggle false", "click exitButton");
            Assert.DoesNotContain("ballsA", Screen);
            Do("click scoreA");
            Assert.Contains("[Calculator]", Screen);
        }

        [Fact]
        public void UndoRemovesTheLastScoreOfTheCurrentFrame()
        {
            // Undo goes by order of entry across both players: B's 2 goes first, then A's 5. The
            // third undo finds no score left and leaves A at 0.
            Do("click scoreA", "click 5", "click plus", "click scoreB", "click 2", "click plus", "click undo");
            Assert.Contains("Button scoreA \"5\"", Screen);
            Assert.Contains("Button scoreB \"0\"", Screen);
            Do("click undo", "click undo");
            Assert.Contains("Button scoreA \"0\"", Screen);
        }

        [Fact]
        public void NextFrameCountsTheWinnerAndStopsAtTheLastFrame()
        {
            // Next frame ends the frame, counts it for the higher total (A, 5 to 0) and clears
            // both score buttons for frame 2.
            Do("click scoreA", "click 5", "click plus", "click nextFrame");
            Assert.Contains("Label framesA \"1\"", Screen);
            Assert.Contains("Label framesB \"0\"", Screen);
            Assert.Contains("Button scoreA \"0\"", Screen);
            Assert.Contains("Label frame \"2 / 11\"", Screen);
            // Jumps to the last frame, index 10 of 11, shown as 11 / 11. Next frame there keeps
            // the count instead of passing it.
            Game.CurrentMatch.CurrentFrameIndex = 10;
            Do("click nextFrame");
            Assert.Contains("Label frame \"11 / 11\"", Screen);
        }

        [Fact]
        public void PlayerDetailsRenamesOnConfirmOnly()
        {
            // The details panel titles itself with the player. Confirm applies the typed name;
            // cancel drops it.
            Do("click nameB");
            Assert.Contains("Label title \"Name of player B\"", Screen);
            Do("set name Ann", "click confirm", "click nameA", "set name Bob", "click cancel");
            Assert.Contains("Button nameB \"Ann\"", Screen);
            Assert.Contains("Button nameA \"Player A\"", Screen);
        }

        [Fact]
        public void ANewMatchStartsOnYesOnly()
        {
            // A renamed player and an ended frame make a reset visible. The question has yes and
            // no but no ok, and both no and Escape leave the match as it was.
            Do("click nameA", "set name Bob", "click confirm", "click scoreA", "click 5", "click plus", "click nextFrame", "click newMatch");
            Assert.Contains("Label message \"Start a new match?\"", Screen);
            Assert.DoesNotContain("Button ok", Screen);
            Do("click no", "click newMatch", "key Escape");
            Assert.DoesNotContain("[MessagePanel]", Screen);
            Assert.Contains("Label frame \"2 / 11\"", Screen);
            // Yes opens the setup screen, which a click on its title closes. The board then shows
            // default names, no frames won and frame 1.
            Do("click newMatch", "click yes");
            Assert.Contains("[SetupScreen]", Screen);
            Do("click title");
            Assert.DoesNotContain("[SetupScreen]", Screen);
            Assert.Contains("Button nameA \"Player A\"", Screen);
            Assert.Contains("Label framesA \"0\"", Screen);
            Assert.Contains("Label frame \"1 / 11\"", Screen);
        }

        [Fact]
        public void TheMatchIsKeptAfterARestart()
        {
            // Restart quits and loads again without deleting preferences. So B's name, B's won
            // frame and A's open-frame score must come back from storage.
            Do("click nameB", "set name Ann", "click confirm", "click scoreB", "click 8", "click plus", "click nextFrame", "click scoreA", "click 4", "click plus");
            Restart();
            Assert.Contains("Button nameB \"Ann\"", Screen);
            Assert.Contains("Label framesB \"1\"", Screen);
            Assert.Contains("Button scoreA \"4\"", Screen);
            Assert.Contains("Label frame \"2 / 11\"", Screen);
        }

        [Fact]
        public void DisplayMessageShowsOkAloneAndAnswersOk()
        {
            // Answer starts at None, so the check on OK shows the callback ran with that result.
            var answer = DialogResult.None;
            UIController.Instance.DisplayMessage("Saved", result => answer = result);
            Assert.Contains("Label message \"Saved\"", Screen);
            Assert.DoesNotContain("Button yes", Screen);
            Do("click ok");
            Assert.Equal(DialogResult.OK, answer);
            Assert.DoesNotContain("[MessagePanel]", Screen);
        }

        [Fact]
        public void TheBoardTakesTheSettingsColours()
        {
            // The saved front colour reaches the names and the line after a restart. The points
            // colour, changed in memory only, reaches the scores once ColorChanged is broadcast,
            // with no save or restart.
            Game.CurrentSettings.FrontColor = new Color(0, 0, 1);
            Game.SaveSettings();
            Restart();
            Assert.Contains("Button nameA \"Player A\" color=#0000FF", Screen);
            Assert.Contains("VisualElement line background=#0000FF", Screen);
            Game.CurrentSettings.PointsColor = new Color(1, 0, 0);
            Messenger.Broadcast(Messages.ColorChanged);
            Assert.Contains("Button scoreA \"0\" color=#FF0000", Screen);
        }
    }
}
