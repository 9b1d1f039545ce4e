using System;
using System.IO;
using Xunit;

// the program has static state: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FrameWatch.Tests
{
    using Player = UnityPlayer.Player;

    // each test starts the program through the player stand-in on empty preferences of its own, and quits it at the end
    public abstract class ProgramTest : IDisposable
    {
        static readonly string configFolder = Path.Combine(Path.GetTempPath(), "framewatch-tests");

        static ProgramTest()
        {
            // Set once before any test starts the program, so its preferences go to the temporary
            // folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configFolder);
        }

        protected ProgramTest()
        {
            // Cleared per test only; Restart keeps the folder, so persistence across a restart can
            // be tested.
            if (Directory.Exists(configFolder))
                Directory.Delete(configFolder, true);
        }

        protected static GameController Game => GameController.Instance;

        protected static string Screen => Player.Screen();

        protected static void Start(params string[] displays) => Player.Load(displays);

        protected static void Do(params string[] lines)
        {
            foreach (var line in lines)
                Player.Input(line);
        }

        protected static void Restart()
        {
            Player.Quit();
            Player.Load();
        }

        /// <summary>
        /// Quitting lets the next test load a fresh program.
        /// </summary>
        public void Dispose() => Player.Quit();
    }
}
