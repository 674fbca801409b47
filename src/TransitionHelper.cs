/*
 * Relays OnTransitionOff calls to ScreenManager's transition-off trigger.
 */
using UnityEngine;

public class TransitionHelper : MonoBehaviour
{
	public void OnTransitionOff()
	{
		ScreenManager.sInst.Trigger_TransitionOff();
	}
}
