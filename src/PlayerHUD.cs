/*
 * Drives one player's special-shot bar through a small state machine. While filling, Update eases
 * the bar toward the target from SetFill, and a full bar switches to a pulsing filled overlay.
 * SetCharge then drives the charge bar until it reaches 1, when the charged images show. SetState
 * swaps which of the four bar images are active and resets stateTime, which Update uses for the
 * pulse. Every bar value passes through GetFillAmount so it stays inside the image's fill range.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHUD : MonoBehaviour {
	public enum ePlayerHUDState
	{
		EPHS_FILL,
		EPHS_FILLED,

		EPHS_CHARGING,
		EPHS_CHARGED,
		EPHS_CHARGE_RELEASE,
		EPHS_CHARGE_FAILED
	}

	public int playerNo;
	public Image barFill;
	public Image barFilled;
	public Image barCharge;
	public Image barCharged;
	public Animator barFrame;
	public AnimationCurve filledFade;
	public float filledFadeDuration;

	float targetFill;
	float currentFill;
	float currentCharge;
	ePlayerHUDState state;
	float stateTime;

	/// <summary>
	/// Logical values 0 and 1 map to these image fill amounts, and GetFillAmount interpolates
	/// between them.
	/// </summary>
	static float minFillLevel = 0.134f;
	static float maxFillLevel = 0.838f;

	/// <summary>
	/// This is applied once per frame without deltaTime, so each frame closes 80% of the remaining
	/// gap however long the frame was.
	/// </summary>
	static float fillLerp = 0.8f;
	
	void Start () {
		
	}

	public void Reset() 
	{
		barFrame.SetTrigger("SpecialShotFailOff");
		SetState(ePlayerHUDState.EPHS_FILL);
	}

	public void SetFill(float fill) 
	{
		targetFill = fill;
	}

	public void SetCharge(float fill) 
	{
		currentCharge = fill;

		// This only fires from CHARGING, so the sound plays once even if SetCharge keeps receiving
		// values of 1 or more.
		if(currentCharge >= 1 && state == ePlayerHUDState.EPHS_CHARGING)
		{
			SetState(ePlayerHUDState.EPHS_CHARGED);
			SoundManager.sInst.PlaySound("Special_Full"+playerNo);
		}
	}

	float GetFillAmount(float range) 
	{
		// E.g. range 0.5 gives 0.134 + 0.704 * 0.5 = 0.486, and range 1 gives 0.838.
		return (minFillLevel + ((maxFillLevel - minFillLevel) * range));
	}

	public void SetState(ePlayerHUDState newState) 
	{
		Global.DebugLog("HUD[" + name + "] State: " + newState);

		state = newState;
		stateTime = 0;

		switch(newState)
		{
		case ePlayerHUDState.EPHS_FILL:
			barFill.gameObject.SetActive(true);
			barFilled.gameObject.SetActive(false);
			barCharge.gameObject.SetActive(false);
			barCharged.gameObject.SetActive(false);
			break;
		case ePlayerHUDState.EPHS_FILLED:
			barFill.gameObject.SetActive(true);
			barFilled.gameObject.SetActive(true);
			barCharge.gameObject.SetActive(false);
			barCharged.gameObject.SetActive(false);
			barFilled.color = new Color(1,1,1,0);

			currentCharge = 0;
			barCharge.fillAmount = GetFillAmount(currentCharge);
			break;
		case ePlayerHUDState.EPHS_CHARGING:
			barFill.gameObject.SetActive(true);
			barFilled.gameObject.SetActive(true);
			barCharge.gameObject.SetActive(true);
			barCharged.gameObject.SetActive(false);
			barFilled.color = new Color(1,1,1,1);
			break;
		case ePlayerHUDState.EPHS_CHARGED:
			barFill.gameObject.SetActive(false);
			barFilled.gameObject.SetActive(false);
			barCharge.gameObject.SetActive(true);
			barCharged.gameObject.SetActive(true);
			break;
		case ePlayerHUDState.EPHS_CHARGE_FAILED:
			barFrame.SetTrigger("SpecialShotFail");
			break;

		}
	}
	
	void Update () {
		stateTime += Time.deltaTime;

		switch(state)
		{
		case ePlayerHUDState.EPHS_FILL:
			currentFill = Mathf.Lerp(currentFill, targetFill, fillLerp);
			// targetFill must be exactly 1. A lower target never reaches FILLED, even when
			// currentFill comes close to it.
			if(currentFill >= 0.98f && targetFill == 1)
			{
				currentFill = 1;
				SetState(ePlayerHUDState.EPHS_FILLED);
			}
			barFill.fillAmount = GetFillAmount(currentFill);
			break;
		case ePlayerHUDState.EPHS_FILLED:
			// The modulo restarts the fade curve every filledFadeDuration seconds, so the overlay
			// pulses.
			barFilled.color = new Color(1,1,1, filledFade.Evaluate((stateTime/filledFadeDuration)%1));
			break;
		case ePlayerHUDState.EPHS_CHARGING:
		case ePlayerHUDState.EPHS_CHARGE_RELEASE:
			barCharge.fillAmount = GetFillAmount(currentCharge);
			break;
		case ePlayerHUDState.EPHS_CHARGE_FAILED:
			SetState(ePlayerHUDState.EPHS_FILL);
			currentCharge = 0;
			barCharge.fillAmount = GetFillAmount(currentCharge);
			break;
		}
	}
}
