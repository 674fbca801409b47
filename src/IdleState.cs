/*
 * On entering its animator state, logs the object and tells its LlamaController it is back to
 * idle.
 */
using UnityEngine;

public class IdleState : StateMachineBehaviour
{
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Global.DebugLog ("HERE: " + animator.gameObject);
		animator.gameObject.GetComponent<LlamaController> ().ReturnedToIdle ();
	}
}
