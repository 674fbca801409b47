using UnityEngine;
using UnityEngine.UI;

public class AimZone : MonoBehaviour 
{    
    /// <summary>
    /// True while a collider tagged Ball is inside this trigger; its exit clears it.
    /// </summary>
    public bool ballInRange;

    // Use this for initialization
    void Start () 
    {
        
    }

    // Update is called once per frame
    void Update () 
    {
        
    }

    void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Ball"))
        {
            ballInRange = true;
        }	
    }
    
    void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Ball"))
        {
            ballInRange = false;
        }	
    }
}
