/*
 * Unit tests on Frame and Match that don't start the program. They cover per-player sums and the
 * frame winner, frames won, the stop at the last frame and resizing the frame list.
 */
using Xunit;

namespace FrameWatch.Tests
{
    public class MatchTests
    {
        [Fact]
        public void ScoresAreSummedPerPlayerAndTheHigherWinsTheFrame()
        {
            var frame = new Frame();
            frame.AddNewScore(0, 7);
            frame.AddNewScore(1, 5);
            frame.AddNewScore(0, -4);
            // Player 0 has 7 + (-4) = 3 and player 1 has 5, so player 1 wins. A further 3 brings
            // player 0 to 6 and makes it the winner.
            Assert.Equal(3, frame.GetScore(0));
            Assert.Equal(5, frame.GetScore(1));
            Assert.Equal(1, frame.Winner);
            frame.AddNewScore(0, 3);
            Assert.Equal(0, frame.Winner);
            // Removing the last +3 brings player 0 back to 3.
            frame.RemoveScore(3);
            Assert.Equal(3, frame.GetScore(0));
        }

        [Fact]
        public void FramesWonCountEndedFramesPlusAdditionalOnesAndNeverGoBelowZero()
        {
            var match = new Match(3);
            match.AddNewScore(0, 10);
            // A frame counts only once ended: 0 while open, 1 after StartNewFrame. Additional
            // frames add to the count, and B's 0 - 5 is held at 0.
            Assert.Equal(0, match.GetFramesWon(0));
            match.StartNewFrame();
            Assert.Equal(1, match.GetFramesWon(0));
            match.PlayerA.NbAdditionalFrames = 2;
            match.PlayerB.NbAdditionalFrames = -5;
            Assert.Equal(3, match.GetFramesWon(0));
            Assert.Equal(0, match.GetFramesWon(1));
        }

        [Fact]
        public void StartNewFrameStaysAtTheLastFrame()
        {
            var match = new Match(2);
            match.AddNewScore(0, 1);
            match.StartNewFrame();
            Assert.True(match.IsLastFrame);
            match.AddNewScore(1, 4);
            // On the last frame StartNewFrame ends the frame without moving on. The index stays 1
            // and B's win there counts.
            match.StartNewFrame();
            Assert.Equal(1, match.CurrentFrameIndex);
            Assert.True(match.CurrentFrame.IsEnded);
            Assert.Equal(1, match.GetFramesWon(1));
        }

        [Fact]
        public void SetNbFramesGrowsAndShrinksTheFrameList()
        {
            var match = new Match(3);
            match.Frames[1].AddNewScore(0, 1);
            match.SetNbFrames(5);
            Assert.Equal(5, match.NbFrames);
            // Shrinking keeps the frames below the new count, as the score kept in Frames[1]
            // shows.
            match.SetNbFrames(2);
            Assert.Equal(2, match.NbFrames);
            Assert.Equal(1, match.Frames[1].GetScore(0));
        }
    }
}
