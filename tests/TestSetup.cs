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
        public static Player Start(int scene = 0, string folder = null, bool online = true)
        {
            UnityEngine.Debug.writeToConsole = false;
            Player p = new Player(folder ?? Folder());
            p.Start(scene, online);
            return p;
        }

        public static bool Shown(ScreenManager.eScreens s) { return ScreenManager.sInst.screens[(int)s].activeInHierarchy; }

        /// <summary>The message box's text while it shows a message, else null.</summary>
        public static string Message()
        {
            UnityEngine.Animator a = MessageManager.sInst.GetComponent<UnityEngine.Animator>();
            return a.GetCurrentAnimatorStateInfo(0).IsName("MessageIdle") ? null : MessageManager.sInst.transform.Find("MessageText").GetComponent<TextAccessor>().text;
        }
    }
}
