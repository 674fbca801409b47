// Stands in for Unity 5's audio API: AudioClip (a blank clip of a length) and AudioSource. Nothing
// is heard. A source plays from Play until Stop, or, for a clip with a length that does not loop,
// until that length has passed (in real time, scaled by pitch, after any delay). Audio in Unity
// ignores Time.timeScale, so the clock is Time.unscaledTime: every member first catches up with
// the time passed since it was last looked at.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		[SerializeField] int m_Samples;
		[SerializeField] int m_Channels = 1;
		[SerializeField] int m_Frequency = 44100;

		/// <summary>For the host and Resources: a blank clip lasting `length` seconds (0 = no length).</summary>
		public AudioClip(string name, float length, int frequency = 44100)
		{
			this.name = name;
			m_Frequency = frequency > 0 ? frequency : 44100;
			m_Samples = (int)(Mathf.Max(0f, length) * m_Frequency);
		}

		public AudioClip() : this("", 0f)
		{
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip(name, 0f, frequency);
			clip.m_Samples = Mathf.Max(0, lengthSamples);
			clip.m_Channels = Mathf.Max(1, channels);
			return clip;
		}

		/// <summary>Seconds.</summary>
		public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
		public int samples { get { return m_Samples; } }
		public int channels { get { return m_Channels; } }
		public int frequency { get { return m_Frequency; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop = false;
		public bool playOnAwake = true;

		[System.NonSerialized] bool m_Playing;
		[System.NonSerialized] bool m_Paused;
		[System.NonSerialized] float m_Time;
		[System.NonSerialized] float m_Delay;
		// Time.unscaledTime when last caught up.
		[System.NonSerialized] float m_SyncedAt = float.NaN;

		/// <summary>True from Play (including its delay) until Stop or the clip's end; false while paused.</summary>
		public bool isPlaying { get { Sync(); return m_Playing && !m_Paused; } }

		/// <summary>The play position in the clip, in seconds.</summary>
		public float time
		{
			get { Sync(); return m_Time; }
			set { Sync(); m_Time = Mathf.Max(0f, value); }
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		/// <summary>Unity 5's form: the delay in samples at 44.1 kHz.</summary>
		public void Play(ulong delay)
		{
			PlayDelayed(delay / 44100f);
		}

		/// <summary>Starts (or restarts) from the beginning after `delay` seconds.</summary>
		public void PlayDelayed(float delay)
		{
			Sync();
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			m_Playing = true;
			m_Paused = false;
			m_Time = 0f;
			m_Delay = Mathf.Max(0f, delay);
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Time = 0f;
			m_Delay = 0f;
		}

		public void Pause()
		{
			Sync();
			if (m_Playing)
				m_Paused = true;
		}

		void OnEnable()
		{
			if (playOnAwake && clip != null)
				Play();
		}

		void OnDisable()
		{
			Stop();
		}

		// Catches up with the real time passed since the last look (none while paused; a clock
		// that went back, as after a reset, counts as none).
		void Sync()
		{
			float now = Time.unscaledTime;
			float dt = float.IsNaN(m_SyncedAt) ? 0f : now - m_SyncedAt;
			m_SyncedAt = now;
			if (dt <= 0f || !m_Playing || m_Paused)
				return;

			if (m_Delay > 0f)
			{
				float used = Mathf.Min(m_Delay, dt);
				m_Delay -= used;
				dt -= used;
			}
			m_Time += dt * Mathf.Abs(pitch);

			float len = clip != null ? clip.length : 0f;
			if (len > 0f && m_Time >= len)
			{
				if (loop)
					m_Time %= len;
				else
					Stop();
			}
		}
	}
}
