// Stand-in for Unity's UnityEngine.Events.UnityEvent, UnityEvent<T0> and their base.
// Two kinds of listener, as in Unity:
// - runtime listeners (AddListener): delegates; Instantiate does not copy them.
// - persistent calls: an object and the name of one of its public methods, which is what the
//   inspector wires in a scene or prefab. Instantiate copies them, pointing a target inside the
//   copied hierarchy at its copy, so a prefab's button calls its own copy's handler. The host
//   adds them with AddPersistentListener (in Unity an editor-only call). The method may take no
//   argument, or one that the event's argument fits, which it then receives. A call whose target
//   has been destroyed is skipped.
// Invoke runs the persistent calls, then the runtime listeners, each in the order added, over a
// copy of the lists, so a listener may add or remove listeners while it runs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		[Serializable]
		private class PersistentCall
		{
			public Object target;
			public string methodName;
			public object argument;
		}

		[SerializeField] private List<PersistentCall> m_PersistentCalls;
		[NonSerialized] private List<Delegate> m_Calls;

		protected void AddCall(Delegate call)
		{
			if (call == null)
				return;
			if (m_Calls == null)
				m_Calls = new List<Delegate>();
			m_Calls.Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			if (call == null || m_Calls == null)
				return;
			m_Calls.RemoveAll(c => c.Equals(call));
		}

		protected Delegate[] GetCalls()
		{
			return m_Calls == null ? Array.Empty<Delegate>() : m_Calls.ToArray();
		}

		/// <summary>Wires target.methodName (a public method) as a persistent call.</summary>
		public void AddPersistentListener(Object target, string methodName)
		{
			AddPersistentListener(target, methodName, null);
		}

		/// <summary>Wires target.methodName with a fixed argument (the inspector's int, float,
		/// string, bool or object field), which the call passes instead of the event's.</summary>
		public void AddPersistentListener(Object target, string methodName, object argument)
		{
			if (m_PersistentCalls == null)
				m_PersistentCalls = new List<PersistentCall>();
			m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}

		// Runs the persistent calls; argType is the event's argument type, or null for none.
		protected void InvokePersistent(Type argType, object arg)
		{
			if (m_PersistentCalls == null)
				return;
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (call == null || call.target == null || string.IsNullOrEmpty(call.methodName))
					continue;
				Type callArgType = call.argument != null ? call.argument.GetType() : argType;
				object callArg = call.argument != null ? call.argument : arg;
				MethodInfo withArg = null, noArg = null;
				foreach (MethodInfo m in call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
				{
					if (m.Name != call.methodName)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0)
						noArg = noArg ?? m;
					else if (ps.Length == 1 && callArgType != null && ps[0].ParameterType.IsAssignableFrom(callArgType))
						withArg = withArg ?? m;
				}
				if (withArg != null)
					Engine.Run(withArg, call.target, new object[] { callArg });
				else if (noArg != null)
					Engine.Run(noArg, call.target, null);
				else
					Debug.LogError("UnityEvent: no public method " + call.methodName + " on " + call.target);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			InvokePersistent(null, null);
			foreach (Delegate call in GetCalls())
				((UnityAction)call)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0)
		{
			InvokePersistent(typeof(T0), arg0);
			foreach (Delegate call in GetCalls())
				((UnityAction<T0>)call)(arg0);
		}
	}
}
