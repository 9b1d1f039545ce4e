using System;

namespace FrameWatch
{
    /// <summary>
    /// a player of the match
    /// </summary>
    [Serializable]
    public class Player
    {
        public string Name { get; set; }
        // frames won besides the ended frames of the match
        public int NbAdditionalFrames { get; set; }
    }
}
