// Stand-in for Unity's math value types (Color, Random, AnimationCurve + Keyframe, Gradient +
// its keys): plain implementations of the documented behaviour, only the members the game and
// host use.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; this.a = 1f; }

		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }

		/// <summary>Blends each channel from a to b; t is clamped to 0..1.</summary>
		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	/// <summary>Unity's global random numbers. Setting seed restarts the sequence, so a fixed seed repeats it.</summary>
	public static class Random
	{
		static int s_Seed = Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		public static int seed
		{
			get { return s_Seed; }
			set
			{
				s_Seed = value;
				s_Rng = new System.Random(value);
			}
		}

		/// <summary>A number from 0 to 1, both ends included.</summary>
		public static float value
		{
			get { return (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); }
		}

		/// <summary>A float from min to max, both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>An int from min up to but not including max; min when max is not above min.</summary>
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return s_Rng.Next(min, max);
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time; this.value = value; this.inTangent = 0f; this.outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	/// <summary>
	/// A curve through keyframes (kept sorted by time). Between two keys it follows the cubic Hermite
	/// curve set by the left key's outTangent and the right key's inTangent (an infinite tangent
	/// holds the left value); before the first key and after the last it holds the end value.
	/// </summary>
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		/// <summary>A copy of the keys; setting it replaces them all.</summary>
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_Keys, (k1, k2) => k1.time.CompareTo(k2.time));
			}
		}

		public int length { get { return m_Keys.Length; } }

		public float Evaluate(float time)
		{
			int n = m_Keys.Length;
			if (n == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;

			int i = 0;
			while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
			Keyframe k0 = m_Keys[i];
			Keyframe k1 = m_Keys[i + 1];

			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			float m0 = k0.outTangent;
			float m1 = k1.inTangent;
			if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;

			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
		}

		/// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, slope),
				new Keyframe(timeEnd, valueEnd, slope, 0f));
		}
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { this.color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	/// <summary>
	/// Colour and alpha keys over 0..1, each blended linearly between its neighbouring keys and held
	/// beyond the end keys. A new gradient is white and opaque.
	/// </summary>
	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
			set
			{
				m_ColorKeys = value == null ? new GradientColorKey[0] : (GradientColorKey[])value.Clone();
				Array.Sort(m_ColorKeys, (k1, k2) => k1.time.CompareTo(k2.time));
			}
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set
			{
				m_AlphaKeys = value == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])value.Clone();
				Array.Sort(m_AlphaKeys, (k1, k2) => k1.time.CompareTo(k2.time));
			}
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = m_ColorKeys.Length;
			if (n > 0)
			{
				if (time <= m_ColorKeys[0].time) c = m_ColorKeys[0].color;
				else if (time >= m_ColorKeys[n - 1].time) c = m_ColorKeys[n - 1].color;
				else
				{
					int i = 0;
					while (i < n - 2 && time >= m_ColorKeys[i + 1].time) i++;
					GradientColorKey k0 = m_ColorKeys[i];
					GradientColorKey k1 = m_ColorKeys[i + 1];
					float span = k1.time - k0.time;
					c = span <= 0f ? k1.color : Color.Lerp(k0.color, k1.color, (time - k0.time) / span);
				}
			}

			float alpha = 1f;
			int m = m_AlphaKeys.Length;
			if (m > 0)
			{
				if (time <= m_AlphaKeys[0].time) alpha = m_AlphaKeys[0].alpha;
				else if (time >= m_AlphaKeys[m - 1].time) alpha = m_AlphaKeys[m - 1].alpha;
				else
				{
					int i = 0;
					while (i < m - 2 && time >= m_AlphaKeys[i + 1].time) i++;
					GradientAlphaKey k0 = m_AlphaKeys[i];
					GradientAlphaKey k1 = m_AlphaKeys[i + 1];
					float span = k1.time - k0.time;
					alpha = span <= 0f ? k1.alpha : Mathf.Lerp(k0.alpha, k1.alpha, (time - k0.time) / span);
				}
			}

			c.a = alpha;
			return c;
		}
	}
}
