/*
 * After StartKick, Update swings kickPivot about x through 90 degrees over kickDuration, then
 * StopKick snaps it back to zero. While the swing runs, a Ball touching this trigger is given a
 * velocity along the current kick angle, scaled by its distance from the pivot and mirrored in x
 * for player 1.
 */
using UnityEngine;

public class Kicker : MonoBehaviour
{
	public bool kickerActive = false;
	float startKickAngle;
	public float kickDuration;

	public GameObject kickPivot;

	public int playerNo;

	float kickAngle;
	float kickTime;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(kickerActive)
		{
			kickTime += Time.deltaTime;

			if(kickTime > kickDuration)
			{
				StopKick();
			}
			else
			{
				// The angle grows linearly with elapsed time, e.g. halfway through the kick it is
				// startKickAngle + 45.
				kickAngle = startKickAngle + (90 * (kickTime / kickDuration));

				kickPivot.transform.localRotation = Quaternion.Euler(kickAngle, 0, 0);
			}
		}
	}

	public void StopKick()
	{
		kickerActive = false;
		kickPivot.transform.localRotation = Quaternion.Euler(0, 0, 0);
	}

	public void StartKick()
	{
		// Calls during a running kick are ignored, so the swing is not restarted.
		if(!kickerActive)
		{
			kickerActive = true;
			kickTime = 0;
		}
	}

	private void OnTriggerStay(Collider other) 
	{
		if(kickerActive)
		{
			if(other.gameObject.CompareTag("Ball"))
			{
				// Pivot-to-ball distance over arrowMaxLength gives a fraction, not clamped, that
				// interpolates between the player's min and max kick strength; e.g. 0.5 with 10
				// and 30 gives 20.
				float strength = (kickPivot.transform.position - AimGameManager.sInst.ball.transform.position).magnitude / Settings.sInst.arrowMaxLength;
				
				strength = AimGameManager.sInst.players[playerNo].GetComponent<AimPlayer>().minKickStrength + ((AimGameManager.sInst.players[playerNo].GetComponent<AimPlayer>().maxKickStrength - AimGameManager.sInst.players[playerNo].GetComponent<AimPlayer>().minKickStrength) * strength);
				
				//kick the ball forwards:
				Vector3 kickDir = new Vector3 (Mathf.Cos (kickAngle * Mathf.Deg2Rad), Mathf.Sin (kickAngle * Mathf.Deg2Rad), 0f);

				if(playerNo == 1)
				{
					kickDir.x = -kickDir.x;
				}
				other.gameObject.GetComponent<Rigidbody> ().velocity = (kickDir) * strength;
			}
		}
	}
}
