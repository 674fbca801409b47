// Stand-in for Unity's Input: the host sets keys, buttons, axes, the mouse and touches; a key's
// down and up hold for the one frame of the change.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        /// <summary>
        /// Members count up from 0 here, unlike Unity's KeyCode, whose members have fixed values
        /// (Backspace is 8 there), so casting a KeyCode to or from int gives different numbers in
        /// this stub.
        /// </summary>
        None, Backspace, Tab, Return, Escape, Space, BackQuote, LeftBracket, RightBracket,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, Mouse0, Mouse1, Mouse2,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<Touch> touchList = new List<Touch>();

        public static Vector3 mousePosition;

        /// <summary>Unity's name of a key: "q", "space", "[", "left shift", "f1", "0".</summary>
        public static string KeyName(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.LeftBracket: return "[";
                case KeyCode.RightBracket: return "]";
                case KeyCode.BackQuote: return "`";
                case KeyCode.LeftShift: return "left shift";
                case KeyCode.RightShift: return "right shift";
                case KeyCode.LeftControl: return "left ctrl";
                case KeyCode.RightControl: return "right ctrl";
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.LeftArrow: return "left";
                case KeyCode.RightArrow: return "right";
                case KeyCode.Mouse0: return "mouse 0";
                case KeyCode.Mouse1: return "mouse 1";
                case KeyCode.Mouse2: return "mouse 2";
            }
            string n = key.ToString();
            if (n.StartsWith("Alpha")) return n.Substring(5);
            return n.ToLowerInvariant();
        }

        // ------------------------------------------------------------ set by the host

        public static void PressKey(string name)
        {
            name = name.ToLowerInvariant();
            if (held.Add(name)) down.Add(name);
        }

        public static void ReleaseKey(string name)
        {
            name = name.ToLowerInvariant();
            if (held.Remove(name)) up.Add(name);
        }

        public static void SetAxis(string name, float value) { axes[name] = value; }

        public static void SetTouches(params Touch[] touches)
        {
            touchList.Clear();
            touchList.AddRange(touches);
        }

        /// <summary>The end of a frame: downs and ups have been seen for their one frame.</summary>
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
            touchList.Clear();
            mousePosition = Vector3.zero;
        }

        // ------------------------------------------------------------ read by scripts

        public static bool GetKey(KeyCode key) { return held.Contains(KeyName(key)); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(KeyName(key)); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(KeyName(key)); }
        /// <summary>
        /// A name that is not a key gives false in this stub, unlike Unity, which throws for an
        /// unknown key name.
        /// </summary>
        public static bool GetKey(string name) { return held.Contains(name.ToLowerInvariant()); }
        public static bool GetKeyDown(string name) { return down.Contains(name.ToLowerInvariant()); }
        public static bool GetKeyUp(string name) { return up.Contains(name.ToLowerInvariant()); }
        /// <summary>
        /// Buttons are read as keys of the same name in this stub, unlike Unity, where GetButton
        /// reads a virtual button set up in the Input Manager and throws for one that is not.
        /// </summary>
        public static bool GetButton(string name) { return GetKey(name); }
        public static bool GetButtonDown(string name) { return GetKeyDown(name); }
        public static bool GetButtonUp(string name) { return GetKeyUp(name); }
        public static bool GetMouseButton(int button) { return GetKey("mouse " + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown("mouse " + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp("mouse " + button); }
        public static bool anyKey { get { return held.Count > 0; } }

        /// <summary>
        /// An axis never set gives 0 in this stub, unlike Unity, which throws for an axis not set
        /// up. The value comes back exactly as the host set it, with none of Unity's smoothing.
        /// </summary>
        public static float GetAxis(string name)
        {
            float v;
            return axes.TryGetValue(name, out v) ? v : 0f;
        }

        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
    }
}
