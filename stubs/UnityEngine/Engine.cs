// Stand-in for the Unity player's own loop (not a Unity API): it keeps the live objects, runs the
// lifecycle messages by name (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI,
// OnDisable, OnDestroy), copies hierarchies for Instantiate, destroys at the frame's end and loads
// scenes through the host. Also Time, Application, Screen, SystemInfo and Debug, which it sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> timedDestroy = new List<KeyValuePair<float, Object>>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int suspended;
        static int pendingLevel = -1;
        static float fixedTime;

        /// <summary>Builds scene n (the host's part); called for Application.LoadLevel.</summary>
        public static Action<int> sceneLoader;
        public static int levelCount = 1;
        public static int loadedLevel;
        /// <summary>Exceptions thrown by scripts: logged as Unity does, and counted here.</summary>
        public static List<Exception> exceptions = new List<Exception>();

        class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        // ---------------------------------------------------------------- registry

        internal static void Register(GameObject go) { objects.Add(go); }

        /// <summary>Every live (scene, not asset) object, active or not, in creation order.</summary>
        public static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && !go.IsAsset) yield return go;
            }
        }

        internal static List<Object> FindLive(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled)) found.Add(c);
                }
            }
            return found;
        }

        /// <summary>Marks a hierarchy as an asset (prefab or controller): it never gets lifecycle calls.</summary>
        public static GameObject MarkAsset(GameObject go)
        {
            go.asset = true;
            return go;
        }

        // ---------------------------------------------------------------- lifecycle

        /// <summary>Scene building: no lifecycle call runs until the matching EndLoad.</summary>
        public static void BeginLoad() { suspended++; }

        public static void EndLoad()
        {
            if (--suspended > 0) return;
            foreach (GameObject go in LiveObjects())
            {
                if (go.transform.parent == null) Refresh(go);
            }
        }

        static bool Live(GameObject go) { return suspended == 0 && !go.destroyed && !go.IsAsset && go.activeInHierarchy; }

        internal static void ActiveChanged(GameObject go) { Refresh(go); }

        internal static void ParentChanged(GameObject go, Transform oldParent, Transform newParent)
        {
            Refresh(go);
            foreach (Transform p in new[] { oldParent, newParent })
            {
                if (p != null && !p.gameObject.IsAsset) SendMessage(p.gameObject, "OnTransformChildrenChanged", null, false);
            }
        }
        internal static void ComponentAdded(Component c) { RefreshComponent(c); }
        internal static void EnabledChanged(Behaviour b) { RefreshComponent(b); }

        /// <summary>Brings every component of a hierarchy in line with its activation: Awake once,
        /// OnEnable/OnDisable as it becomes active and enabled or stops being so.</summary>
        static void Refresh(GameObject go)
        {
            if (suspended > 0 || go.destroyed) return;
            foreach (Component c in go.components.ToArray()) RefreshComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        static void RefreshComponent(Component c)
        {
            if (suspended > 0 || c.destroyed) return;
            GameObject go = c.gameObject;
            if (Live(go))
            {
                if (!c.awoken)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
                Behaviour b = c as Behaviour;
                if (b != null && b.enabled && !b.enabledCalled && Live(go) && !b.destroyed)
                {
                    b.enabledCalled = true;
                    Call(b, "OnEnable");
                }
            }
            else if (c.enabledCalled)
            {
                c.enabledCalled = false;
                Call(c, "OnDisable");
            }
            if (c is Behaviour && c.enabledCalled && !((Behaviour)c).enabled)
            {
                c.enabledCalled = false;
                Call(c, "OnDisable");
            }
        }

        // ---------------------------------------------------------------- frame

        /// <summary>One frame of dt unscaled seconds: FixedUpdate steps, Start, Update, Invoke,
        /// animators, LateUpdate, OnGUI, then the frame's destroys and the input frame's end.</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            float scaled = dt * Time.timeScale;
            Time.time += scaled;
            Time.timeSinceLevelLoad += scaled;

            RunStarts();
            Time.deltaTime = Time.fixedDeltaTime;
            // Every fixed step that is owed runs, however long the frame was. Unity caps a frame's
            // time at Time.maximumDeltaTime, which this stub lacks, so one large dt here runs more
            // FixedUpdate calls than Unity would.
            while (fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
            {
                fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = scaled;

            RunStarts();
            Broadcast("Update");
            RunInvokes();
            foreach (Animator a in Behaviours<Animator>()) a.Tick(a.updateMode == AnimatorUpdateMode.UnscaledTime ? dt : scaled);
            Broadcast("LateUpdate");
            GUI.BeginFrame();
            // OnGUI runs once per frame here. Unity calls it several times a frame, once for each
            // GUI event such as layout, repaint and input.
            Broadcast("OnGUI");
            GUI.EndFrame();

            for (int i = timedDestroy.Count - 1; i >= 0; i--)
            {
                if (timedDestroy[i].Key <= Time.time)
                {
                    pendingDestroy.Add(timedDestroy[i].Value);
                    timedDestroy.RemoveAt(i);
                }
            }
            foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.EndFrame();

            if (pendingLevel >= 0)
            {
                int level = pendingLevel;
                pendingLevel = -1;
                LoadLevelNow(level);
            }
        }

        static IEnumerable<T> Behaviours<T>() where T : Behaviour
        {
            List<T> list = new List<T>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is T && ((Behaviour)c).enabled && !c.destroyed) list.Add((T)c);
                }
            }
            return list;
        }

        static void RunStarts()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (MonoBehaviour b in Behaviours<MonoBehaviour>())
                {
                    if (!b.started && b.enabledCalled && !b.destroyed && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        again = true;
                        Call(b, "Start");
                    }
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Behaviours<MonoBehaviour>())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, message);
            }
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo Find(Type type, string name, bool withArg)
        {
            string key = type.FullName + "." + name + (withArg ? "/1" : "/0");
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == (withArg ? 1 : 0))
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        static bool Call(Component c, string name)
        {
            MethodInfo m = Find(c.GetType(), name, false);
            if (m == null) return false;
            Invoke(m, c, null);
            return true;
        }

        /// <summary>Runs a script method as Unity does: an exception is logged and counted, and play goes on.</summary>
        public static void Run(MethodInfo m, object target, object[] args) { Invoke(m, target, args); }

        static void Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException;
                exceptions.Add(inner);
                string at = inner.StackTrace == null ? "" : inner.StackTrace.Split('\n')[0].Trim();
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + " " + at);
            }
        }

        /// <summary>Sends a message by name to every script on the object, as Unity's SendMessage and
        /// the physics engine's contact messages do.</summary>
        public static void SendMessage(GameObject go, string name, object value, bool hasArg)
        {
            if (go == null || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = hasArg ? Find(c.GetType(), name, true) : null;
                if (m != null)
                {
                    Invoke(m, c, new object[] { value });
                    continue;
                }
                m = Find(c.GetType(), name, false);
                if (m != null) Invoke(m, c, null);
            }
        }

        /// <summary>Sends a message to every live object (the host's pause and quit messages).</summary>
        public static void SendMessageToAll(string name, object value, bool hasArg)
        {
            foreach (GameObject go in LiveObjects()) SendMessage(go, name, value, hasArg);
        }

        // ---------------------------------------------------------------- Invoke

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add(new Invocation { target = target, method = method, due = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == (Object)target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Exists(i => i.target == (Object)target && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.target == null)
                {
                    invokes.Remove(i);
                    continue;
                }
                if (i.due > Time.time) continue;
                invokes.Remove(i);
                Call(i.target, i.method);
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            if (t > 0) timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.transform.SetParent(null, true);
                DestroyTree(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                EndComponent(c);
                c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray()) EndComponent(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void EndComponent(Component c)
        {
            if (c.enabledCalled)
            {
                c.enabledCalled = false;
                Call(c, "OnDisable");
            }
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
            if (c is MonoBehaviour) CancelInvoke((MonoBehaviour)c, null);
        }

        // ---------------------------------------------------------------- scenes

        internal static void LoadLevel(int level) { pendingLevel = level; }

        static void LoadLevelNow(int level)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go.transform.parent == null && !go.destroyed) DestroyNow(go);
            }
            loadedLevel = level;
            Time.timeSinceLevelLoad = 0;
            if (sceneLoader != null) sceneLoader(level);
        }

        /// <summary>Clears every object, pending call and clock: a fresh player (tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.destroyed) DestroyTree(go);
            }
            objects.Clear();
            pendingDestroy.Clear();
            timedDestroy.Clear();
            invokes.Clear();
            exceptions.Clear();
            suspended = 0;
            pendingLevel = -1;
            fixedTime = 0;
            Time.Reset();
            Input.Reset();
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Instantiate(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            suspended++;
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                Transform t = source.transform;
                copy.transform.localPosition = place ? position : t.position;
                copy.transform.localRotation = place ? rotation : t.rotation;
                copy.transform.localScale = t.localScale;
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                }
                copy.name = source.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
            }
            finally
            {
                suspended--;
            }
            Refresh(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.m_Active = source.m_Active;
            if (source.transform is RectTransform)
            {
                RectTransform rt = new RectTransform();
                rt.Attach(copy);
                copy.ReplaceTransform(rt);
            }
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.Attach(copy);
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        /// <summary>Copies the serialized fields (public or [SerializeField], not [NonSerialized]),
        /// pointing references into the copied hierarchy at their copies.</summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type type = v.GetType();
            if (type.IsArray && type.GetArrayRank() > 1) return ((Array)v).Clone();
            if (type.IsArray)
            {
                Array src = (Array)v;
                Array dst = Array.CreateInstance(type.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), map), i);
                return dst;
            }
            if (v is IList && type.IsGenericType)
            {
                IList dst = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v) dst.Add(CopyValue(e, map));
                return dst;
            }
            if (type.IsClass && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type) && type.IsSerializable)
            {
                object dst = Activator.CreateInstance(type, true);
                CopyFields(v, dst, map);
                return dst;
            }
            return v;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Time
    {
        /// <summary>
        /// These are writable fields here. In Unity all of these are read-only properties except
        /// timeScale and fixedDeltaTime.
        /// </summary>
        public static float time;
        public static float deltaTime;
        public static float unscaledTime;
        public static float unscaledDeltaTime;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float realtimeSinceStartup;
        public static float timeSinceLevelLoad;
        public static int frameCount;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    /// <summary>
    /// Only eight platforms exist here, numbered in order. Unity's enum has more members and gaps
    /// in its values, so a platform cast to int gives a different number than in Unity.
    /// </summary>
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian,
        Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>The game runs as a device build (DESIGN.md): the editor shortcuts stay off.</summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// This is a writable field fixed at Android. Unity's platform is a read-only property
        /// giving the platform that is actually running.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static int targetFrameRate = -1;
        /// <summary>
        /// Here this is a folder under the system temp path. Unity picks a folder for each platform
        /// and application.
        /// </summary>
        public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "llama-data");
        public static int levelCount { get { return Engine.levelCount; } }
        public static int loadedLevel { get { return Engine.loadedLevel; } }

        /// <summary>
        /// There is no range check here: any index of zero or more reaches the scene loader at the
        /// frame's end. Unity logs an error for a scene index that is not in the build.
        /// </summary>
        public static void LoadLevel(int index) { Engine.LoadLevel(index); }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed at 1280 by 720 and writable here. Unity reports the current display's
        /// size through read-only properties.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed strings here. Unity reads these values from the device.
        /// </summary>
        public static string deviceUniqueIdentifier = "host-device-0001";
        public static string operatingSystem = "Android OS (host)";
        public static string deviceModel = "Host device";
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every line logged, for the host and tests; each is also written to the output.</summary>
        public static Action<LogType, string> onLog;
        public static bool writeToConsole = true;

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (writeToConsole) Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            if (onLog != null) onLog(type, text);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored here. Unity links the console entry to it, so selecting
        /// the entry highlights that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        /// <summary>
        /// The DrawLine overloads draw nothing here. Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }
}
