/*
 * Tracks whether a non-trigger collider tagged Ball is inside this trigger, and invokes
 * ballLeavesCallback with a null event argument each time one leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BallInTrigger : MonoBehaviour 
{
    public bool __ballInside;
    public EventTrigger.TriggerEvent ballLeavesCallback;

    void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Ball") && !other.isTrigger)
        {
            __ballInside = true;
        }	
    }
    
    void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Ball") && !other.isTrigger)
        {
            __ballInside = false;
            ballLeavesCallback.Invoke(null);
        }	
    }

}
