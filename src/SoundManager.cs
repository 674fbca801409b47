/*
 * Loads every AudioClip under Resources/Audio into its own child AudioSource and keys it by the
 * clip name in upper case. All lookups upper-case the name they are given, so callers can use any
 * case. The static soundMode gates output: 0 mutes effects and makes IsSoundPlaying report false.
 * Its lowest bit drives music, and setting it restarts or stops the current track. currMusicTrack
 * is the track now playing; lastMusicTrack outlives StopMusic so the parameterless PlayMusic can
 * resume it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SoundManager : MonoBehaviour 
{
	//---------------------------------------------------------------------------------------------
	// TYPES
	//---------------------------------------------------------------------------------------------

	public delegate void OnMusicDone();

	//---------------------------------------------------------------------------------------------
	// STATIC DATA
	//---------------------------------------------------------------------------------------------

	public const string										SFX_PATH 			= "Audio/";
	public static SoundManager 								sInst										= null;
	/// <summary>
	/// Starts at 0, so no effect plays until soundMode is set nonzero.
	/// </summary>
	static int												_soundMode					= 0;

	//---------------------------------------------------------------------------------------------
	// ACCESSORS
	//---------------------------------------------------------------------------------------------

	public static int soundMode
	{
		get { return _soundMode; }
		// Stop must come before PlayMusic: PlayMusic ignores a track equal to currMusicTrack, and
		// StopMusic clears that field so the last track starts again.
		set 
		{ 
			_soundMode = value;

			if (sInst != null)
			{
				if ((_soundMode & 1) > 0)
				{
					sInst.StopMusic();
					sInst.PlayMusic();
				}
				else
				{
					sInst.StopMusic();
				}
			}
		} 
	}

	//---------------------------------------------------------------------------------------------
	// PUBLIC DATA
	//---------------------------------------------------------------------------------------------

	public Dictionary<string, AudioSource> 					audioSet 					= new Dictionary<string, AudioSource>();

	/// <summary>
	/// Kept after StopMusic clears currMusicTrack.
	/// </summary>
	AudioSource lastMusicTrack;
	AudioSource currMusicTrack;

	/// <summary>
	/// In percent: 5 gives a pitch between 0.95 and 1.05 when the caller leaves pitch at 1.
	/// </summary>
	public float defaultPitchVariationPercentage = 0.0f;

	//---------------------------------------------------------------------------------------------
	// UNITY METHODS
	//---------------------------------------------------------------------------------------------

	void Awake()
	{
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;

		LoadSounds();
	}

	//---------------------------------------------------------------------------------------------
	// PUBLIC METHODS
	//---------------------------------------------------------------------------------------------

	public void LoadSounds()
	{
		// Dictionary.Add throws on a duplicate key, so two clips whose names differ only in case
		// collide, and a second call also throws.
		UnityEngine.Object[] clips = Resources.LoadAll(SFX_PATH, typeof(AudioClip));

		foreach (UnityEngine.Object o in clips)
		{
			GameObject go = new GameObject(o.name);
			go.transform.SetParent(gameObject.transform);
			AudioSource aud = go.AddComponent<AudioSource>();
			aud.clip = o as AudioClip;
			audioSet.Add(o.name.ToUpper(), aud);
		}
	}

	public void PlayRandomSound(params string[] sounds)
	{
		PlaySound(Global.GetRandomString(sounds));
	}

	public void PlaySound(string sound)
	{
		PlaySound(sound, 1f, 0f, true);
	}

	public void PlaySound(string sound, float volume)
	{
		PlaySound(sound, volume, 0f, true);	
	}

	public void PlaySound(string sound, float volume, float pitchVariationPercentage)
	{
		// Converts percent to a fraction: 10 becomes ±0.1 around pitch 1.
		pitchVariationPercentage /= 100f;
		float pitch = 1f + UnityEngine.Random.Range(-pitchVariationPercentage, pitchVariationPercentage);
		PlaySound(sound, volume, 0f, true, pitch);	
	}

	public void PlaySoundDelayed(string sound, float delay)
	{
		PlaySound(sound, 1f, delay, true);
	}

	public void PlaySoundDelayed(string sound, float volume, float delay)
	{
		PlaySound(sound, volume, delay, true);	
	}

	/// <summary>
	/// A pitch of exactly 1 counts as "not given" and gets the default random variation, even when
	/// a caller passes 1 on purpose.
	/// </summary>
	public void PlaySound(string sound, float volume, float delay, bool interrupt, float pitch = 1f)
	{
		if (pitch.Equals(1f))
			pitch = 1f + UnityEngine.Random.Range(-defaultPitchVariationPercentage,defaultPitchVariationPercentage) / 100f;

		if (_soundMode != 0)
		{
			sound = sound.ToUpper();
			AudioSource s;
			if (audioSet.TryGetValue(sound, out s))
			{
				// With interrupt false, a source that is already playing keeps playing untouched.
				if (interrupt || !s.isPlaying)
				{
					// This Play overload takes its delay in samples at 44.1 kHz: a delay of 0.5 s
					// becomes 22050.
					s.Play((ulong)(44100.0f * delay));
					s.pitch = pitch;
					s.volume = volume;
				}
			}
			else
			{
				Global.DebugLogError("No sound to play: " + sound);
			}
		}
	}

	public bool DoesSoundExist(string testSound)
	{
		testSound = testSound.ToUpper();
		AudioSource s;
		return audioSet.TryGetValue(testSound, out s);
	}

	public bool IsSoundPlaying(string sound)
	{
		return IsSoundPlaying(sound, false);
	}

	/// <summary>
	/// Passing stop true stops a playing source, so the call then returns false.
	/// </summary>
	public bool IsSoundPlaying(string sound, bool stop)
	{
		if (_soundMode != 0)
		{
			sound = sound.ToUpper();
			AudioSource s;
			if (audioSet.TryGetValue(sound, out s))
			{
				if (s.isPlaying && stop)
				{
					s.Stop();
				}
				return s.isPlaying;
			}
			Global.DebugLogError("No sound to play: " + sound);
		}
		return false;
	}

	public void RandomiseFrequency(string sound, float difference)
	{
		sound = sound.ToUpper();
		AudioSource s;
		if (audioSet.TryGetValue(sound, out s))
		{
			// Unlike PlaySound, difference is a fraction, not a percent: 0.1 gives a pitch from
			// 0.9 to 1.1.
			s.pitch = 1 + UnityEngine.Random.Range(-difference,difference);
		}
		else
		{
			Global.DebugLogError("No sound to set frequency: " + sound);
		}
	}

	public void SetLooping(string sound, bool looping)
	{
		sound = sound.ToUpper();
		AudioSource s;
		if (audioSet.TryGetValue(sound, out s))
		{
			s.loop = looping;
		}
		else
		{
			Global.DebugLogError("No sound to set loop: " + sound);
		}
	}

	public void StopSound(string sound)
	{
		sound = sound.ToUpper();
		AudioSource s;
		if (audioSet.TryGetValue(sound, out s))
		{
			s.Stop();
		}
		else
		{
			Global.DebugLogError("No sound to STOP: " + sound);
		}
	}

	public void StopAllSounds()
	{
		foreach(AudioSource source in audioSet.Values)
		{
			// A destroyed Unity object tests false here, so it is logged instead of stopped.
			if (source)
			{
				source.Stop();
			}
			else
			{
				Global.DebugLogError("Faile to STOP ALL sounds");
			}


		}
	}

	public void PlayMusic()
	{
		PlayMusic(lastMusicTrack);
	}

	public void PlayMusic(string track)
	{
		track = track.ToUpper();
		AudioSource s;
		if (audioSet.TryGetValue(track, out s))
		{
			PlayMusic(s);
		}
		else
		{
			Global.DebugLogError("No MUSIC to play: " + track);
		}
	}

	/// <summary>
	/// A track equal to currMusicTrack is left alone. It loops and starts only when soundMode is
	/// exactly 1; otherwise it is still recorded so a later soundMode change can start it.
	/// </summary>
	public void PlayMusic(AudioSource musicTrack)
	{
		Global.DebugLog("Play music: " + musicTrack);
		if (currMusicTrack != musicTrack)
		{
			StopMusic();

			currMusicTrack = musicTrack;
			lastMusicTrack = musicTrack;

			if (_soundMode == 1)
			{
				musicTrack.loop = true;
				musicTrack.Play();
			}
		}
	}

	public void StopMusic()
	{
		if (currMusicTrack != null)
		{
			currMusicTrack.Stop();
			currMusicTrack = null;
		}
	}

	/// <summary>
	/// Tries name0, name1 and so on and returns the first that exists and is not playing. It
	/// returns empty at the first missing index. For example, if FOO0 is playing and FOO1 exists
	/// and is idle, it returns "FOO1" in the caller's case.
	/// </summary>
	public string FindMultisound(string sourceSound)
	{
		int soundIdx = 0;
		do
		{
			string newSound = sourceSound + soundIdx.ToString();
			if (DoesSoundExist(newSound))
			{
				if (!IsSoundPlaying(newSound))
					return newSound;
			}
			else
			{
				return string.Empty;
			}
			soundIdx++;
		} while (soundIdx < 1000);
		Global.DebugLogError("Infinite loop on FindMultisound: " + sourceSound);
		return string.Empty;
	}
}
