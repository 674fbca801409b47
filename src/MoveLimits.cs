/*
 * Holds Inspector references to a player's left and right limits, start position and goal corners.
 */
using UnityEngine;

public class MoveLimits : MonoBehaviour
{
	public Transform playerLimitsLeft, playerLimitsRight, playerStartPos;
	public Transform playerLimitsGoalCornerL, playerLimitsGoalCornerR;

	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
