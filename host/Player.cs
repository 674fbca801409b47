// The host: does what the Unity player does for these scripts. It builds a scene in code, runs
// frames, takes input (keys, axes, mouse, touches, UI clicks, OnGUI buttons), delivers contacts as
// the physics engine would, and shows what the screen would: the active screens and their texts,
// the coins, the message box and the game state. Tests drive the same methods as the commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public class Player
    {
        public const float FrameTime = 1f / 60f;
        public static readonly string[] SceneNames = { "Game", "LlamaTest", "NeckTest" };

        /// <summary>Lines to add to the description: set by the scene that is loaded.</summary>
        public Func<string> describeScene;
        public readonly string dataFolder;

        static Dictionary<FieldInfo, object> initialStatics;

        public Player(string dataFolder, int width = 1280, int height = 720)
        {
            this.dataFolder = dataFolder;
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>A fresh start of the player, as a new process: statics, engine, services.</summary>
        public void Start(int scene, bool serverOnline = true)
        {
            ResetStatics();
            Engine.Reset();
            Resources.Clear();
            Physics.gravity = new Vector3(0, -9.81f, 0);
            Directory.CreateDirectory(dataFolder);
            Application.persistentDataPath = dataFolder;
            PreviewLabs.PlayerPrefs.StandInClearCache();
            PlayFab.StandInServer.Reset();
            PlayFab.StandInServer.DataFolder = dataFolder;
            PlayFab.StandInServer.Online = serverOnline;
            Prime31.IAP.StandInReset();
            Heyzap.HZIncentivizedAd.StandInReset();
            UnityEngine.Random.seed = 12345;
            Engine.levelCount = SceneNames.Length;
            Engine.sceneLoader = Load;
            // Loader counts the scenes it has loaded from the first; a player started on a later
            // scene counts from there.
            Loader.levelNo = scene;
            Load(scene);
            Frames(1);
        }

        /// <summary>Scripts' statics go back to their first values, as in a new process.</summary>
        static void ResetStatics()
        {
            Assembly game = typeof(AimGameManager).Assembly;
            if (initialStatics == null)
            {
                initialStatics = new Dictionary<FieldInfo, object>();
                foreach (Type t in game.GetTypes())
                {
                    if (t.ContainsGenericParameters) continue;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
                    }
                }
                return;
            }
            foreach (KeyValuePair<FieldInfo, object> pair in initialStatics)
            {
                pair.Key.SetValue(null, pair.Value);
                if (pair.Value is IList && !(pair.Value is Array)) ((IList)pair.Value).Clear();
                if (pair.Value is IDictionary) ((IDictionary)pair.Value).Clear();
            }
        }

        void Load(int scene)
        {
            describeScene = null;
            GUI.drawn.Clear();
            Engine.loadedLevel = scene;
            Engine.BeginLoad();
            GameObject root;
            try
            {
                switch (scene)
                {
                    case 0: root = GameScene.Build(this); break;
                    case 1: root = LlamaTestScene.Build(this); break;
                    default: root = NeckTestScene.Build(this); break;
                }
            }
            finally
            {
                Engine.EndLoad();
            }
            root.SetActive(true);
        }

        // ------------------------------------------------------------------ time

        public void Frames(int n)
        {
            for (int i = 0; i < n; i++) Engine.Step(FrameTime);
        }

        public void Seconds(float s) { Frames(Mathf.Max(1, Mathf.RoundToInt(s / FrameTime))); }

        // ------------------------------------------------------------------ finding objects

        /// <summary>The live object of that name: an active one first, else any. "NAME#n" is the
        /// n-th match (from 0, active ones first), "Parent/NAME" one whose parent has that name.</summary>
        public GameObject Find(string name)
        {
            List<GameObject> found = FindAll(name, out int index);
            return index < found.Count ? found[index] : null;
        }

        static List<GameObject> FindAll(string spec, out int index)
        {
            index = 0;
            int hash = spec.LastIndexOf('#');
            if (hash > 0 && int.TryParse(spec.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out index)) spec = spec.Substring(0, hash);
            else index = 0;
            int slash = spec.LastIndexOf('/');
            string parent = slash > 0 ? spec.Substring(0, slash) : null, name = slash > 0 ? spec.Substring(slash + 1) : spec;
            List<GameObject> active = new List<GameObject>(), inactive = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.name != name) continue;
                if (parent != null && (go.transform.parent == null || go.transform.parent.name != parent)) continue;
                (go.activeInHierarchy ? active : inactive).Add(go);
            }
            active.AddRange(inactive);
            return active;
        }

        /// <summary>The shortest name Find resolves to this object: NAME, Parent/NAME or Parent/NAME#n.</summary>
        public static string Address(GameObject go)
        {
            string name = go.name;
            List<GameObject> all = FindAll(name, out _);
            if (all[0] == go && (all.Count == 1 || !all[1].activeInHierarchy)) return name;
            if (go.transform.parent == null) return name + "#" + FindAll(name, out _).IndexOf(go);
            name = go.transform.parent.name + "/" + name;
            int n = FindAll(name, out _).IndexOf(go);
            return n == 0 ? name : name + "#" + n;
        }

        // ------------------------------------------------------------------ input

        /// <summary>Clicks a UI object by name (a Button, Toggle or EventTrigger on it or a parent), then runs a frame.</summary>
        public bool Click(string name)
        {
            GameObject go = Find(name);
            if (go == null || !go.activeInHierarchy) return false;
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = Centre(go);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            GameObject handled = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
            Frames(1);
            return handled != null;
        }

        /// <summary>Drags from a UI object's centre by (dx, dy) over some frames, as Unity's input
        /// module does: begin, drag and end go to the nearest object up from it that takes drags.</summary>
        public bool Drag(string name, float dx, float dy, int frames = 10)
        {
            GameObject go = Find(name);
            GameObject target = go != null && go.activeInHierarchy ? ExecuteEvents.GetEventHandler<IDragHandler>(go) : null;
            if (target == null) return false;
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = data.pressPosition = Centre(go);
            ExecuteEvents.Execute(target, data, ExecuteEvents.beginDragHandler);
            for (int i = 1; i <= frames; i++)
            {
                Vector2 at = data.pressPosition + new Vector2(dx, dy) * i / frames;
                data.delta = at - data.position;
                data.position = at;
                ExecuteEvents.Execute(target, data, ExecuteEvents.dragHandler);
                Frames(1);
            }
            ExecuteEvents.Execute(target, data, ExecuteEvents.endDragHandler);
            Frames(1);
            return true;
        }

        static Vector2 Centre(GameObject go)
        {
            RectTransform rt = go.transform as RectTransform;
            if (rt == null) return go.transform.position;
            Rect r = rt.WorldRect();
            return r.center;
        }

        /// <summary>Presses a key (Unity's key name: "q", "space", "[", "escape") for one frame.</summary>
        public void Key(string name)
        {
            Press(name);
            Frames(1);
            Release(name);
            Frames(1);
        }

        public void Press(string name) { Input.PressKey(name); }
        public void Release(string name) { Input.ReleaseKey(name); }
        public void Axis(string name, float v) { Input.SetAxis(name, v); }

        /// <summary>The mouse: "down", "move" or "up" at a screen point, then a frame.</summary>
        public void Mouse(string what, float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            if (what == "down") Input.PressKey("mouse 0");
            if (what == "up") Input.ReleaseKey("mouse 0");
            Frames(1);
        }

        /// <summary>One touch in a phase at a screen point for a frame; "none" lifts all.</summary>
        public void Touch(int id, TouchPhase phase, float x, float y)
        {
            UnityEngine.Touch t = new UnityEngine.Touch { fingerId = id, phase = phase, position = new Vector2(x, y), tapCount = 1 };
            Input.SetTouches(t);
            Frames(1);
            if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) Input.SetTouches();
            else
            {
                t.phase = TouchPhase.Stationary;
                Input.SetTouches(t);
            }
        }

        /// <summary>Clicks an OnGUI button by its label in the next frame.</summary>
        public void Gui(string label)
        {
            GUI.Click(label);
            Frames(1);
        }

        public void Slider(int index, float value)
        {
            GUI.SetSlider(index, value);
            Frames(1);
        }

        // ------------------------------------------------------------------ contacts

        /// <summary>A collision between two objects, delivered to both as the physics engine does.</summary>
        public void Collide(string a, string b, Vector3 relativeVelocity, string message = "OnCollisionEnter")
        {
            GameObject ga = Need(a), gb = Need(b);
            Vector3 point = (ga.transform.position + gb.transform.position) * 0.5f;
            Vector3 normal = (ga.transform.position - gb.transform.position).normalized;
            Engine.SendMessage(ga, message, new Collision(gb, relativeVelocity, point, normal), true);
            Engine.SendMessage(gb, message, new Collision(ga, -relativeVelocity, point, -normal), true);
            Frames(1);
        }

        /// <summary>A trigger contact: "enter", "stay" or "exit", delivered to both objects.</summary>
        public void Trigger(string a, string b, string what = "enter")
        {
            GameObject ga = Need(a), gb = Need(b);
            string message = what == "exit" ? "OnTriggerExit" : what == "stay" ? "OnTriggerStay" : "OnTriggerEnter";
            Engine.SendMessage(ga, message, gb.GetComponent<Collider>(), true);
            Engine.SendMessage(gb, message, ga.GetComponent<Collider>(), true);
            Frames(1);
        }

        /// <summary>An object that can touch: active, and its collider (if any) enabled.</summary>
        GameObject Need(string name)
        {
            GameObject go = Find(name);
            if (go == null || !go.activeInHierarchy) throw new ArgumentException("no active object named " + name);
            Collider c = go.GetComponent<Collider>();
            if (c != null && !c.enabled) throw new ArgumentException(name + "'s collider is off");
            return go;
        }

        /// <summary>The app is paused and then quits: the messages Unity sends, then PlayerPrefs are written.</summary>
        public void Quit()
        {
            Engine.SendMessageToAll("OnApplicationPause", true, true);
            Engine.SendMessageToAll("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
        }

        // ------------------------------------------------------------------ what the screen shows

        public string Describe()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("-- scene " + SceneNames[Engine.loadedLevel] + ", frame " + Time.frameCount + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + (Time.timeScale == 0 ? " (paused)" : ""));
            if (describeScene != null) sb.Append(describeScene());
            if (GUI.drawn.Count > 0) sb.AppendLine("gui: " + string.Join(" | ", GUI.drawn.ConvertAll(s => s.Replace("\n", " ").Trim())));
            foreach (Exception e in Engine.exceptions) sb.AppendLine("exception: " + e.GetType().Name + ": " + e.Message);
            Engine.exceptions.Clear();
            return sb.ToString();
        }

        /// <summary>The texts shown under an object: active Text and TextMeshPro components.</summary>
        public static List<string> Texts(GameObject root)
        {
            List<string> texts = new List<string>();
            foreach (Text t in root.GetComponentsInChildren<Text>()) if (t.enabled && t.text != "" && Visible(t)) texts.Add(t.text.Replace("\n", " "));
            foreach (TMPro.TMP_Text t in root.GetComponentsInChildren<TMPro.TMP_Text>()) if (t.enabled && t.text != "" && Visible(t)) texts.Add(t.text.Replace("\n", " "));
            return texts;
        }

        /// <summary>Inside every scroll view above it (a scroll view masks what is off its pages).</summary>
        static bool Visible(Component c)
        {
            RectTransform rt = c.transform as RectTransform;
            if (rt == null) return true;
            Vector2 centre = rt.WorldRect().center;
            for (Transform t = c.transform.parent; t != null; t = t.parent)
            {
                if (t.GetComponent<ScrollRect>() != null && !((RectTransform)t).WorldRect().Contains(centre)) return false;
            }
            return true;
        }

        /// <summary>The names of the clickable objects under an object (active, interactable buttons and toggles), as Find takes them.</summary>
        public static List<string> Buttons(GameObject root)
        {
            List<string> names = new List<string>();
            foreach (Selectable s in root.GetComponentsInChildren<Selectable>()) if (s.IsInteractable() && s.enabled) names.Add(Address(s.gameObject));
            foreach (EventTrigger e in root.GetComponentsInChildren<EventTrigger>()) if (e.enabled) names.Add(Address(e.gameObject));
            return names;
        }
    }
}
