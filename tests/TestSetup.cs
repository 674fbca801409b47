// The player and its stand-ins are one process-wide state, so tests run one at a time, each on a
// fresh start of the player with its own data folder.
using System;
using System.IO;
using Host;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Fresh
    {
        public static string Folder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "llama-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A player started on a scene with a new data folder (or the one given).</summary>
        public static Player Start(int scene = 0, string folder = null)
        {
            UnityEngine.Debug.writeToConsole = false;
            Player p = new Player(folder ?? Folder());
            p.Start(scene);
            return p;
        }
    }
}
