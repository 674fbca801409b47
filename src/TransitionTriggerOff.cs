/*
 * On entering an animator state named Transition_Off, this behaviour signals ScreenManager's
 * transition-off trigger.
 */
using UnityEngine;

public class TransitionTriggerOff : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.IsName("Transition_Off"))
        {
        	ScreenManager.sInst.Trigger_TransitionOff();
        }
    }

}
