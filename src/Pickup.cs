/*
 * A timed target. After EnablePickup it counts down and tints its indicator as time drains. It
 * reports itself to AimGameManager as lost when the time runs out, or as collected when a
 * non-kinematic Ball hits it. CollectPickup then plays the hit or exit animation and sets leaving,
 * which blocks further reports until the next EnablePickup.
 */
using UnityEngine;

public class Pickup : MonoBehaviour {
	public enum ePickupType
	{
		EPT_NULL,
		EPT_SINGLE_COLLECT
	}
	public SpriteRenderer countdownIndicator;
	public Animator ani;

	public ePickupType pickupType;
	public float countdownTime;
	public float baseCountdownTime;
	
	bool leaving;
	bool wasCollected;

	string currSound;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		countdownTime -= Time.deltaTime;

		// The leaving check matters because countdownTime stays at or below zero on every later
		// frame.
		if(!leaving && countdownTime <= 0)
			AimGameManager.sInst.PickupLost(this);

		if(countdownTime < 0)
			countdownTime = 0;

		// Gradient position runs from 0 at full time to 1 at zero, e.g. 2 s left of 8 evaluates at
		// 1 - 0.25 = 0.75.
		countdownIndicator.color = Settings.sInst.BottleColours1P.Evaluate(1-(countdownTime/baseCountdownTime));
	}

	void OnCollisionEnter(Collision collision) {
		if(!collision.gameObject.CompareTag("Ball"))
			return;

		if(collision.rigidbody.isKinematic)
			return;

		if(leaving)
			return;
		
		AimGameManager.sInst.PickupCollected(this, collision.contacts[0].point);
	}

	public void CollectPickup(bool collected) {
		Global.DebugLog(collected ? "COLLECTED PICKUP" : "TIMEOUT PICKUP");

		if(currSound.Length > 0)
			SoundManager.sInst.StopSound(currSound);
		
		// With the collider off, no more ball hits register during the exit animation.
		GetComponent<Collider>().enabled = false;
		
		if(collected)
		{
			ani.SetTrigger("Hit");
			SoundManager.sInst.PlayRandomSound("bottle_bounce_1","bottle_bounce_2");
			SoundManager.sInst.PlayRandomSound("sheep_impact_1","sheep_impact_2","sheep_impact_3");
		}
		else
		{
			ani.SetTrigger("Exit");
		}

		leaving = true;
		wasCollected = collected;
	}

	public void ClearPickup() {
		ani.gameObject.SetActive(false);
	}

	public void EnablePickup(float newCountdownTime) {
		countdownTime = newCountdownTime;
		baseCountdownTime = newCountdownTime;
		ani.gameObject.SetActive(true);
		ani.SetTrigger("Appear");
		GetComponent<Collider>().enabled = true;

		leaving = false;
		wasCollected = false;

		currSound = SoundManager.sInst.FindMultisound("sheep_bottleblow");
		if(currSound.Length > 0)
			SoundManager.sInst.PlaySound(currSound, 0.1f);
	}
}
