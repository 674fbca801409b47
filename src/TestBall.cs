/*
 * Resets the game through GameManager whenever this ball leaves a trigger.
 */
using UnityEngine;

public class TestBall : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{
	}
	
	void OnTriggerExit()
	{
		GameManager.sInst.ResetGame();
	}
}
