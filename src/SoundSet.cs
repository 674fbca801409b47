/*
 * Returns a uniformly random name from an inspector list; Awake asserts the list is not empty.
 */
using UnityEngine;

public class SoundSet : MonoBehaviour
{
	public string[] soundNameSet;	

	public void Awake()
	{
		Global.Assert(soundNameSet.Length > 0, "No sounds set on: " + gameObject.name);
	}

	public string GetSound()
	{
		return soundNameSet[Random.Range(0, soundNameSet.Length)];
	}
}
