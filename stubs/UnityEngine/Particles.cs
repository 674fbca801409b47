// Stands in for Unity 5's ParticleSystem (the Shuriken component, with the 5.x properties on the
// system itself rather than the later modules). Nothing is drawn: particles are only counted.
// A system plays from Play (or from its Awake when playOnAwake is set) and, when not looping,
// stops once `duration` seconds of scaled time have passed. While it plays with emission on it
// adds emissionRate particles a second; Emit adds some at once; each lives startLifetime seconds.
// The system follows Time.time: every member first catches up with the time passed since it was
// last looked at, so it needs no per-frame call.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// Settings (copied by Instantiate).
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public bool enableEmission = true;
		public float emissionRate = 10f;
		public float startLifetime = 5f;
		public float playbackSpeed = 1f;
		public int maxParticles = 1000;

		// State.
		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] bool m_Paused;
		[System.NonSerialized] float m_Time;
		[System.NonSerialized] float m_Clock;
		[System.NonSerialized] float m_EmitCarry;
		// Time.time when last caught up.
		[System.NonSerialized] float m_SyncedAt = float.NaN;
		// The clock time at which each live particle dies, oldest first.
		[System.NonSerialized] Queue<float> m_Deaths;

		Queue<float> Deaths
		{
			get
			{
				if (m_Deaths == null)
					m_Deaths = new Queue<float>();
				return m_Deaths;
			}
		}

		public bool isPlaying { get { Sync(); return m_Playing && !m_Paused; } }

		/// <summary>Seconds into the current cycle (0..duration).</summary>
		public float time
		{
			get { Sync(); return m_Time; }
			set { Sync(); m_Time = Mathf.Max(0f, value); }
		}

		public int particleCount { get { Sync(); return Deaths.Count; } }

		public bool IsAlive(bool withChildren = true)
		{
			Sync();
			if (m_Playing || m_Paused || Deaths.Count > 0)
				return true;
			if (withChildren)
				foreach (ParticleSystem c in Children())
					if (c.IsAlive(false))
						return true;
			return false;
		}

		/// <summary>Starts from the beginning if stopped, resumes if paused; a playing system goes on.</summary>
		public void Play(bool withChildren = true)
		{
			Sync();
			if (!m_Playing)
			{
				m_Time = 0f;
				m_EmitCarry = 0f;
			}
			m_Playing = true;
			m_Paused = false;
			if (withChildren)
				foreach (ParticleSystem c in Children())
					c.Play(false);
		}

		/// <summary>Stops emitting; the particles already out live on.</summary>
		public void Stop(bool withChildren = true)
		{
			Sync();
			m_Playing = false;
			m_Paused = false;
			m_Time = 0f;
			m_EmitCarry = 0f;
			if (withChildren)
				foreach (ParticleSystem c in Children())
					c.Stop(false);
		}

		public void Pause(bool withChildren = true)
		{
			Sync();
			if (m_Playing)
				m_Paused = true;
			if (withChildren)
				foreach (ParticleSystem c in Children())
					c.Pause(false);
		}

		public void Clear(bool withChildren = true)
		{
			Sync();
			Deaths.Clear();
			if (withChildren)
				foreach (ParticleSystem c in Children())
					c.Clear(false);
		}

		/// <summary>Adds `count` particles at once, playing or not (up to maxParticles).</summary>
		public void Emit(int count)
		{
			Sync();
			Add(count);
		}

		/// <summary>
		/// Runs the system forward by t seconds (from the start when restart is set), then leaves
		/// it paused, as Unity documents.
		/// </summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			Sync();
			if (restart)
			{
				Deaths.Clear();
				m_Time = 0f;
				m_EmitCarry = 0f;
				m_Playing = true;
			}
			Advance(t);
			m_Paused = m_Playing;
			if (withChildren)
				foreach (ParticleSystem c in Children())
					c.Simulate(t, false, restart);
		}

		void Awake()
		{
			// Unity gives every particle system its renderer (SetSortingLayer looks for it).
			if (GetComponent<ParticleSystemRenderer>() == null)
				gameObject.AddComponent<ParticleSystemRenderer>();
			Sync();
			if (playOnAwake)
				Play(false);
		}

		// Catches up with the scaled time passed since the last look (none while paused or while
		// the object is inactive; a clock that went back, as after a reset, counts as none).
		void Sync()
		{
			float now = Time.time;
			float dt = float.IsNaN(m_SyncedAt) ? 0f : now - m_SyncedAt;
			m_SyncedAt = now;
			if (dt <= 0f || m_Paused || gameObject == null || !gameObject.activeInHierarchy)
				return;
			Advance(dt * playbackSpeed);
		}

		void Add(int count)
		{
			for (int i = 0; i < count && Deaths.Count < maxParticles; i++)
				Deaths.Enqueue(m_Clock + startLifetime);
		}

		// Ages the particles and, while playing, moves the cycle on and emits.
		void Advance(float dt)
		{
			if (dt <= 0f)
				return;
			m_Clock += dt;

			if (m_Playing)
			{
				float emitting = dt;
				m_Time += dt;
				if (m_Time >= duration)
				{
					if (loop && duration > 0f)
					{
						m_Time %= duration;
					}
					else
					{
						emitting -= m_Time - duration;
						m_Playing = false;
						m_Time = 0f;
					}
				}
				if (enableEmission && emitting > 0f)
				{
					m_EmitCarry += emissionRate * emitting;
					int n = (int)m_EmitCarry;
					m_EmitCarry -= n;
					Add(n);
				}
			}

			while (Deaths.Count > 0 && Deaths.Peek() <= m_Clock)
				Deaths.Dequeue();
		}

		// The systems on this object's descendants (not itself).
		List<ParticleSystem> Children()
		{
			List<ParticleSystem> list = new List<ParticleSystem>();
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				if (p != this)
					list.Add(p);
			return list;
		}
	}
}
