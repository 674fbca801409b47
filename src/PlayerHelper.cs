/*
 * Forwards walk forward and backward calls to the AimGameManager player indexed by playerNo.
 */
using UnityEngine;

public class PlayerHelper : MonoBehaviour {
	public int playerNo;

	public void WalkForward() {
		AimGameManager.sInst.players[playerNo].WalkForward();
	}

	public void WalkBackward() {
		AimGameManager.sInst.players[playerNo].WalkBackward();
	}
}
