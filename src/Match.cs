using System;
using System.Collections.Generic;
using System.Linq;

namespace FrameWatch
{
    /// <summary>
    /// A match of frames between the two entries of Players; frame scores belong to the frames, not
    /// to the players.
    /// </summary>
    [Serializable]
    public class Match
    {
        // contains the list of frames in the match
        public List<Frame> Frames { get; set; } = new ();
        // the two competing players
        public Player[] Players { get; set; } = new Player[]
        {
            new Player () { Name = "Player A" },
            new Player () { Name = "Player B" }
        };
        public int NbFrames => Frames.Count;
        /// <summary>
        /// Grows by appending empty frames or shrinks by cutting frames off the end, keeping the
        /// scores of the frames that remain. CurrentFrameIndex is not changed here.
        /// </summary>
        public void SetNbFrames(int value)
        {
            if (Frames.Count < value)
            {
                var diff = value - Frames.Count;
                for (var i = 0; i < diff; i++)
                {
                    Frames.Add(new Frame());
                }
            }
            else if (Frames.Count > value)
            {
                var diff = Frames.Count - value;
                // Removes the tail: with 5 frames and value 3, indices 3 and 4 go.
                Frames.RemoveRange(value, diff);
            }
        }
        // the index of the current frame in the list above
        public int CurrentFrameIndex { get; set; }
        /// <summary>
        /// Throws while Frames is empty or the index is past the end, so call SetNbFrames after the
        /// parameterless constructor.
        /// </summary>
        public Frame CurrentFrame => Frames[CurrentFrameIndex];
        public bool IsLastFrame => CurrentFrameIndex == NbFrames - 1;
        /// <summary>
        /// Throws on the last frame; check IsLastFrame first.
        /// </summary>
        public Frame NextFrame => Frames[CurrentFrameIndex+1];
        public Player PlayerA => Players[0];
        public Player PlayerB => Players[1];
        public Match()
        {}
        // constructor that sets the number of frames to ignore the requirement to call SetNbFrames, which is for loaded files.
        public Match(int nbFrames)
        {
            for (var i = 0; i < nbFrames; i++)
            {
                Frames.Add(new ());
            }
        }
        // ends the current and change to next frame index
        public void StartNewFrame ()
        {
            CurrentFrame.IsEnded = true;
            // The last frame is still marked ended, but the index stays on it, so later calls only
            // mark it again.
            if (CurrentFrameIndex == NbFrames-1)
                return;
            CurrentFrameIndex++;
        }
        // adds a new score to the users
        public void AddNewScore(int playerIndex, int score)
        {
            CurrentFrame.AddNewScore(playerIndex, score);
        }

        public int GetFramesWon(int playerIndex)
        {
            // Only ended frames count, and a tie (-1) matches no player. NbAdditionalFrames can
            // lower the total, which is clamped at 0: 2 won plus -3 gives 0.
            return Math.Max(0, Frames.Where(f => f.IsEnded).Count(f => f.Winner == playerIndex) + Players[playerIndex].NbAdditionalFrames);
        }
    }
    /// <summary>
    ///  a single frame in a match
    ///  has no concept of max points
    ///  ends after StartNewFrame is called
    /// </summary>
    [Serializable]
    public class Frame
    {
        // returns the player index tha is winning this frame, -1 on a tie
        public int Winner
        {
            // Computed live from the entries, so an unfinished frame reports its current leader.
            get
            {
                if (GetScore(0) == GetScore(1))
                    return -1;
                // Equal scores returned above, so this is a strict less-than: 30 against 45 gives
                // 1.
                if (GetScore(0) <= GetScore(1))
                    return 1;
                return 0;
            }
        }
        public bool IsEnded { get; set; }
        // list of scores added in time, with their timestamp
        public List<ScoreEntry> Scores { get; set; } = new ();
        // get the score a player have
        public int GetScore(int playerIndex)
        {
            // A frame with no entries scores 0 for both, so its Winner is -1.
            return Scores.Where(entry => entry.PlayerIndex == playerIndex).Sum(entry => entry.Score);
        }
        
        public void AddNewScore(int playerIndex, int score)
        {
            Scores.Add(new ScoreEntry {PlayerIndex = playerIndex, Score = score});
        }

        /// <summary>
        /// The index is a position in Scores, not a player index.
        /// </summary>
        public void RemoveScore(int index)
        {
            Scores.RemoveAt(index);
        }
    }
    /// <summary>
    /// an entry holding the score increment
    /// </summary>
    [Serializable]
    public class ScoreEntry
    {
        public int PlayerIndex { get; set; }
        public int Score { get; set; }
        /// <summary>
        /// Set when the entry is constructed, in local time; AddNewScore does not set it.
        /// </summary>
        public DateTime Timestamp { get; set; } = DateTime.Now;
    }

}
