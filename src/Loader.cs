/*
 * NextMode loads the next scene in build order, wrapping from the last back to 0.
 */
using UnityEngine;

public class Loader : MonoBehaviour
{
	public static int levelNo = 0;

	public static void NextMode()
	{
		levelNo = ((levelNo + 1) % Application.levelCount);
		Application.LoadLevel(levelNo);
	}
}
