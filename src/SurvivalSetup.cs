/*
 * Defines survival mode's rounds, each with weighted arena, ball and item choices, a collect
 * target and pickup curves. SetCurrentRound picks one name of each kind by weight into the current
 * fields. It also pushes the round's target and curves into Settings.sInst, so Settings must have
 * woken first. Awake registers the sInst singleton.
 */
using UnityEngine;

public class SurvivalSetup : MonoBehaviour
{
	//---------------------------------------------------------------------------------------------
	// TYPES
	//---------------------------------------------------------------------------------------------

	[System.Serializable]
	public class	RoundElements
	{
		public int			collectToWin;
		public AnimationCurve			numActivePickups;
		public AnimationCurve			timePerPickup;
		public AnimationCurve			upperPickupsInclusion;

		public RoundElement[] arenas;
		public RoundElement[] balls;
		public RoundElement[] items;
		public int			roundCompleteCoinAward;
	}

	/// <summary>
	/// Weights are relative: 1 and 3 give the second name three times the first one's chance.
	/// </summary>
	[System.Serializable]
	public class	RoundElement
	{
		public string		name;
		public float		weight;
	}

	//---------------------------------------------------------------------------------------------
	// STATIC DATA
	//---------------------------------------------------------------------------------------------

	public static SurvivalSetup sInst;

	//---------------------------------------------------------------------------------------------
	// PUBLIC DATA
	//---------------------------------------------------------------------------------------------

	public RoundElements[]		rounds;
	public int					noContinueUntilRound			= 2;
	public int					continuesAllowedPerGame			= 3;

	/// <summary>
	/// Set by SetCurrentRound; empty when the round lists no choices of that kind.
	/// </summary>
	[HideInInspector]			
	public string				currentArena;
	[HideInInspector]							
	public string				currentBall;
	[HideInInspector]							
	public string				currentItem;

	//---------------------------------------------------------------------------------------------
	// UNITY METHODS
	//---------------------------------------------------------------------------------------------

	void Awake()
	{
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;
	}

	//---------------------------------------------------------------------------------------------
	// PUBLIC METHODS
	//---------------------------------------------------------------------------------------------

	public void SetCurrentRound(int roundIdx)
	{
		if (roundIdx >= rounds.Length)
		{
			roundIdx = rounds.Length - 1;
		}

		currentArena	= GetRandomElement(rounds[roundIdx].arenas);
		currentBall		= GetRandomElement(rounds[roundIdx].balls);
		currentItem		= GetRandomElement(rounds[roundIdx].items);

		Settings.sInst.collectToWin = rounds[roundIdx].collectToWin;
		Settings.sInst.numActivePickups = rounds[roundIdx].numActivePickups;
		Settings.sInst.timePerPickup = rounds[roundIdx].timePerPickup;
		Settings.sInst.upperPickupsInclusion = rounds[roundIdx].upperPickupsInclusion;
	}

	/// <summary>
	/// Rolls a value in [0, total] and walks the running sum until it reaches the roll. With
	/// weights 1 and 3, total is 4: a roll of 2.5 passes the first (sum 1) and picks the second
	/// (sum 4).
	/// </summary>
	private string GetRandomElement(RoundElement[] elements)
	{
		float total = 0;
		if (elements == null || elements.Length == 0)
		{
			return string.Empty;
		}

		for (int idx=0; idx < elements.Length; idx++)
		{
			total += elements[idx].weight;
		}

		float roll = Random.Range(0, total);
		total = 0;
		int r = -1;
		for (int idx=0; idx < elements.Length; idx++)
		{
			total +=  elements[idx].weight;
	    	if (total >= roll)
	    	{
	      		r = idx;
	      		break;
			}
		}

		Global.Assert(r != -1, "Failed");
		return elements[r].name;
	}
}
