/*
 * Animator state behaviour that signals ScreenManager's transition-on trigger whenever its state
 * is entered.
 */
using UnityEngine;

public class TransitionTriggerOn : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    	ScreenManager.sInst.Trigger_TransitionOn();
    }

}
