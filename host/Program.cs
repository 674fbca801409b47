// The host's console: options pick the first scene, the screen size and the data folder; each line
// of standard input is one command, and after each the host prints what the screen would show.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Reads the command-line options, starts a Player on the chosen scene, then treats each line
    /// of standard input as one command passed to Run, which calls the matching Player method; most
    /// of those methods run at least one frame themselves. After each command that succeeds, the
    /// screen description is printed. An argument, format or index error prints "? message" and
    /// skips that description. A quit command or the end of input exits with 0; an unknown option
    /// prints the usage and exits with 2.
    /// </summary>
    public static class Program
    {
        const string Help = @"commands (one a line):
  frames N | wait SECONDS          run N frames (1/60 s each) or that many seconds
  click NAME                       click the UI object of that name (button, toggle, trigger);
                                   NAME#2 is the third of that name, Parent/NAME one under that parent
  drag NAME DX DY [FRAMES]         drag from the UI object's centre by DX DY (over 10 frames)
  key NAME | press NAME | release NAME   tap, hold or release a key (q, space, [, escape, joystick 1 button 0)
  axis NAME VALUE                  set an input axis (A1_Horizontal, A2_Horizontal)
  mouse down|move|up X Y           the mouse at a screen point
  touch ID began|moved|stationary|ended X Y
  gui LABEL                        click the OnGUI button with that label
  slider INDEX VALUE               set the INDEX-th OnGUI slider
  collide A B [VX VY]              a collision between two named objects
  trigger A B [enter|stay|exit]    a trigger contact between two named objects
  server on|off                    take the game server stand-in on or off line
  ad watch|skip|none               the ad viewer watches, skips, or no ad is to be had
  quit                             pause and quit messages (the game saves), then exit
  show | help";

        public static int Main(string[] args)
        {
            int scene = 0;
            int width = 1280, height = 720;
            string data = Path.Combine(Directory.GetCurrentDirectory(), "data");
            bool online = true;
            // Each option that takes a value reads it with ++i, so the loop does not see that
            // value again as an option.
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--scene": scene = int.Parse(args[++i]); break;
                    case "--size":
                        // For example "--size 800x600" gives width 800 and height 600.
                        string[] wh = args[++i].Split('x');
                        width = int.Parse(wh[0]);
                        height = int.Parse(wh[1]);
                        break;
                    case "--data": data = args[++i]; break;
                    case "--offline": online = false; break;
                    default:
                        Console.WriteLine("usage: host [--scene 0|1|2] [--size WxH] [--data FOLDER] [--offline]\n" + Help);
                        return 2;
                }
            }
            Player player = new Player(data, width, height);
            player.Start(scene, online);
            Console.Write(player.Describe());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with "//" are skipped without an echo, so a
                // command script can carry comments.
                if (line == "" || line.StartsWith("//")) continue;
                Console.WriteLine("> " + line);
                try
                {
                    if (!Run(player, line)) return 0;
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("? " + e.Message);
                    continue;
                }
                Console.Write(player.Describe());
            }
            return 0;
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same whatever the machine's locale.
        /// </summary>
        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Runs one command line; false for quit.</summary>
        public static bool Run(Player p, string line)
        {
            string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // rest keeps everything after the command word with its inner spaces, so "key joystick
            // 1 button 0" passes "joystick 1 button 0" as one name, where w would split it.
            string rest = line.Substring(w[0].Length).Trim();
            switch (w[0].ToLowerInvariant())
            {
                case "frames": p.Frames(int.Parse(w[1])); break;
                case "wait": p.Seconds(F(w[1])); break;
                case "click":
                    if (!p.Click(rest)) Console.WriteLine("? nothing clickable named " + rest);
                    break;
                case "drag":
                    // Drag runs its own frames, ten by default, plus one after the drag ends.
                    if (!p.Drag(w[1], F(w[2]), F(w[3]), w.Length > 4 ? int.Parse(w[4]) : 10)) Console.WriteLine("? nothing draggable at " + w[1]);
                    break;
                case "key": p.Key(rest); break;
                // Press, release and axis add one frame here so scripts see the new input state in
                // an Update.
                case "press": p.Press(rest); p.Frames(1); break;
                case "release": p.Release(rest); p.Frames(1); break;
                case "axis": p.Axis(w[1], F(w[2])); p.Frames(1); break;
                case "mouse": p.Mouse(w[1], F(w[2]), F(w[3])); break;
                // The phase name is parsed case-insensitively, so "began" becomes
                // TouchPhase.Began.
                case "touch": p.Touch(int.Parse(w[1]), (TouchPhase)Enum.Parse(typeof(TouchPhase), w[2], true), F(w[3]), F(w[4])); break;
                case "gui": p.Gui(rest); break;
                case "slider": p.Slider(int.Parse(w[1]), F(w[2])); break;
                case "collide":
                    // A velocity is used only when both VX and VY are given; "collide Ball Floor
                    // 3" falls back to (0, -5, 0).
                    p.Collide(w[1], w[2], w.Length > 4 ? new Vector3(F(w[3]), F(w[4]), 0) : new Vector3(0, -5, 0));
                    break;
                case "trigger": p.Trigger(w[1], w[2], w.Length > 3 ? w[3] : "enter"); break;
                // Any word but "on" takes the server offline.
                case "server": PlayFab.StandInServer.Online = w[1] == "on"; break;
                case "ad":
                    // "watch" clears both flags, so the ad is shown and watched to the end.
                    Heyzap.HZIncentivizedAd.StandInViewerSkips = w[1] == "skip";
                    Heyzap.HZIncentivizedAd.StandInNoFill = w[1] == "none";
                    break;
                case "quit":
                    p.Quit();
                    return false;
                case "show": break;
                case "help": Console.WriteLine(Help); break;
                // Thrown as an ArgumentException so that Main reports it with "?" and reads the
                // next line.
                default: throw new ArgumentException("unknown command: " + w[0] + " (help lists them)");
            }
            return true;
        }
    }
}
