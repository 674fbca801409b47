// Stand-in for Unity's Animator and its controllers. A controller built by the host lists states:
// a name, a length, the trigger that enters it, the state it goes to when it ends, its
// StateMachineBehaviours and its animation events (a method and argument sent to the object at a
// time). Parameters are stored by name; speed scales the clock (0 holds it). A state may instead
// have a condition (`when`, e.g. on a float or bool parameter, as the editor's transitions test
// them): it is entered from any state whose own condition does not hold, while it holds; it loops
// or holds at its end, and is left to `next` when the condition stops holding.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public class AnimationClip : Object { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
        public float weight;
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
        public Object objectReferenceParameter;
    }

    /// <summary>One state of a controller (the host's build of what the editor would hold).</summary>
    public class AnimatorState
    {
        public string name;
        public float length = 1f;
        /// <summary>The trigger that enters this state from any state; null for none.</summary>
        public string trigger;
        /// <summary>The state entered when this one ends; null holds the last frame.</summary>
        public string next;
        public bool loop;
        /// <summary>The condition that enters (and keeps) this state; null for none.</summary>
        public Func<Animator, bool> when;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<AnimationEvent> events = new List<AnimationEvent>();

        public AnimatorState Event(float time, string function, object argument = null)
        {
            AnimationEvent e = new AnimationEvent { functionName = function, time = time };
            if (argument is int) e.intParameter = (int)argument;
            else if (argument is float) e.floatParameter = (float)argument;
            else if (argument is string) e.stringParameter = (string)argument;
            events.Add(e);
            return this;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>The first state is the default state.</summary>
        public List<AnimatorState> states = new List<AnimatorState>();
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();

        public AnimatorState Find(string stateName) { return states.Find(s => s.name == stateName); }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float length;
        public float normalizedTime;
        public bool IsName(string n) { return stateName == n || (stateName != null && n.EndsWith("." + stateName)); }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;

        [NonSerialized] readonly Dictionary<string, object> values = new Dictionary<string, object>();
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] AnimatorState current;
        [NonSerialized] float stateTime;

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                if (runtimeAnimatorController != null) list.AddRange(runtimeAnimatorController.parameters);
                return list.ToArray();
            }
        }

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { values[name] = value; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public bool GetBool(string name) { object v; return values.TryGetValue(name, out v) && v is bool && (bool)v; }
        public float GetFloat(string name) { object v; return values.TryGetValue(name, out v) && v is float ? (float)v : 0f; }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            AnimatorState s = runtimeAnimatorController != null ? runtimeAnimatorController.Find(stateName) : null;
            if (s == null)
            {
                Debug.LogWarning("Animator.Play: state '" + stateName + "' not found on " + name);
                return;
            }
            Enter(s, normalizedTime * s.length);
        }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName); }

        /// <summary>Evaluates the animator with a zero step, as Update(0) does in Unity.</summary>
        public void Update(float deltaTime) { Tick(deltaTime); }

        /// <summary>Play and CrossFade enter a state at once, so no transition is ever in progress.</summary>
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null) return new AnimatorStateInfo();
            return new AnimatorStateInfo { stateName = current.name, length = current.length, normalizedTime = current.length > 0 ? stateTime / current.length : 1f };
        }

        void OnEnable()
        {
            // Unity rebinds an animator when it is enabled: it starts again in its default state.
            current = null;
            stateTime = 0;
            triggers.Clear();
        }

        void Enter(AnimatorState s, float time)
        {
            AnimatorState old = current;
            if (old != null)
            {
                foreach (StateMachineBehaviour b in old.behaviours) b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
            }
            current = s;
            stateTime = time;
            FireEvents(-1f, time);
            foreach (StateMachineBehaviour b in s.behaviours)
            {
                if (current != s) return;
                b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
            }
        }

        void FireEvents(float from, float to)
        {
            AnimatorState s = current;
            foreach (AnimationEvent e in s.events.ToArray())
            {
                if (current != s || this == null) return;
                if (e.time > from && e.time <= to) Send(e);
            }
        }

        void Send(AnimationEvent e)
        {
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
            {
                System.Reflection.MethodInfo m = mb.GetType().GetMethod(e.functionName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (m == null) continue;
                System.Reflection.ParameterInfo[] p = m.GetParameters();
                object arg = null;
                if (p.Length == 1)
                {
                    Type t = p[0].ParameterType;
                    arg = t == typeof(int) ? e.intParameter : t == typeof(float) ? e.floatParameter : t == typeof(string) ? e.stringParameter : t == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter;
                }
                Engine.SendMessage(gameObject, e.functionName, arg, p.Length == 1);
                return;
            }
        }

        /// <summary>One animation step of dt seconds (before speed): triggers, the clock, events,
        /// and the move to the next state at a state's end.</summary>
        internal void Tick(float dt)
        {
            RuntimeAnimatorController c = runtimeAnimatorController;
            if (c == null || c.states.Count == 0) return;
            if (current == null) Enter(c.states[0], 0f);
            foreach (AnimatorState s in c.states)
            {
                if (s.trigger != null && triggers.Remove(s.trigger))
                {
                    Enter(s, 0f);
                    break;
                }
            }
            if (current == null || this == null) return;
            bool holds = current.when != null && current.when(this);
            AnimatorState entered = holds ? null : c.states.Find(x => x.when != null && x != current && x.when(this));
            if (entered == null && current.when != null && !holds) entered = c.Find(current.next ?? "");
            if (entered != null) Enter(entered, 0f);
            if (current == null || this == null) return;
            float step = dt * speed;
            if (step <= 0) return;
            float from = stateTime;
            stateTime += step;
            FireEvents(from, Mathf.Min(stateTime, current.length));
            if (this == null || current == null || stateTime < current.length) return;
            if (current.next != null && current.when == null)
            {
                AnimatorState n = c.Find(current.next);
                if (n != null) Enter(n, 0f);
            }
            else if (current.loop)
            {
                stateTime -= current.length;
                FireEvents(-1f, stateTime);
            }
        }
    }
}
