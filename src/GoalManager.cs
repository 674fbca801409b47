using UnityEngine;

/// <summary>
/// Goal trigger that reports playerNo to the game manager.
/// </summary>
public class GoalManager : MonoBehaviour {
	public int playerNo;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter( Collider other ) {
		// Only a solid ball scores
		if ( other.CompareTag("Ball") && !other.isTrigger ) {
			AimGameManager.sInst.GoalScored( playerNo );
		}
	}
}
