/*
 * Moves a text report through slide-in, hold and slide-out with LinearAnimator, and Update changes
 * state when the animations end or the hold time runs out. ShowText starts, replaces or queues
 * text. Only one queued report is kept, so a later queued call overwrites it, and it is shown when
 * the report reaches OFF.
 */
using UnityEngine;

[RequireComponent(typeof(LinearAnimator))]
public class ReportController : MonoBehaviour 
{
	public enum eState
	{
		ES_OFF = 0,
		ES_IN,
		ES_ON,
		ES_OUT
	}
	private TextAccessor reportText = null;
	public bool flipped = false;
	private LinearAnimator la;
	private eState state;
	private float stateTime = 0.0f;
	private float reportDuration = 0.0f;
	private float nextReportDuration = 0.0f;
	/// <summary>
	/// Empty means nothing is queued; SetState checks it on entering ON and OFF.
	/// </summary>
	private string nextText = string.Empty;

	void Awake()
	{
		la = GetComponent<LinearAnimator>();
		reportText = GetComponent<TextAccessor>();
		SetState(eState.ES_OFF);
	}
	public void ShowText(string text, float duration, bool replace)
	{
		switch (state)
		{
		case eState.ES_OFF:
			SetState(eState.ES_IN);
			reportText.text = text;
			reportDuration = duration;
			break;
		case eState.ES_IN:
		case eState.ES_OUT:
			if (replace)
			{
				reportText.text = text;
				reportDuration = duration;
			}
			else
			{
				nextText = text;
				nextReportDuration = duration;
			}
			break;
		case eState.ES_ON:
			// Without replace, the current report is cut short and slides out at once so that the
			// queued text follows it.
			if (replace)
			{
				reportText.text = text;
				reportDuration = duration;
			}
			else
			{
				nextText = text;
				nextReportDuration = duration;
				SetState(eState.ES_OUT);
			}
			break;
		}
	}
	public void PunchText()
	{
		la.StartAnimator((int)LinearAnimator.eMoveIndex.MI_SECONDARY_MOVEMENT, LinearAnimator.eAnimateAxis.EAA_SCALE, Settings.sInst.CR_PunchDuration, flipped);
	}
	public void FlashText()
	{
		la.StartAnimator((int)LinearAnimator.eMoveIndex.MI_TERTIARY_MOVEMENT, LinearAnimator.eAnimateAxis.EAA_ALPHA, Settings.sInst.CR_FlashDuration, false);
	}
	public void ForceOff()
	{
		// Makes the ON hold end on the next Update, but only when reportDuration is above zero.
		stateTime = reportDuration;
	}
	public void SetDuration(float outTime)
	{
		// Ends the hold outTime seconds from now; for example, stateTime 1.5 and outTime 2 give
		// 3.5.
		reportDuration = stateTime + outTime;
	}
	public void ForceIn()
	{
		la.Finish((int)LinearAnimator.eMoveIndex.MI_MOVEMENT);
	}
	public bool IsActive()
	{
		return (state != eState.ES_OFF);
	}
	private void SetState(eState newState)
	{
		state = newState;
		stateTime = 0.0f;
		switch (state)
		{
		case eState.ES_IN:
			la.StartAnimator((int)LinearAnimator.eMoveIndex.MI_MOVEMENT, LinearAnimator.eAnimateAxis.EAA_X, Settings.sInst.CR_slideInDuration, flipped);
			break;
		case eState.ES_ON:
			// Text queued during IN makes the report leave without holding.
			if (nextText.Length > 0)
			{
				SetState(eState.ES_OUT);
			}
			break;
		case eState.ES_OUT:
			la.StartAnimator((int)LinearAnimator.eMoveIndex.MI_MOVEMENT_REVERSE, LinearAnimator.eAnimateAxis.EAA_X, Settings.sInst.CR_slideInDuration, flipped);
			break;
		case eState.ES_OFF:
			if (nextText.Length > 0)
			{
				// The recursive call starts the slide-in first, then the queued text and duration
				// are moved in and the queue is cleared.
				SetState(eState.ES_IN);
				reportText.text = nextText;
				nextText = string.Empty;
				reportDuration = nextReportDuration;
			}
			else
			{
				reportText.text = string.Empty;
			}
			break;
		}
	}
	void Update () 
	{
		stateTime += Time.deltaTime;
		switch (state)
		{
		case eState.ES_IN:
			if (la.AnimationsActive() == 0)
			{
				SetState(eState.ES_ON);
			}
			break;
		case eState.ES_ON:
			// A zero duration keeps the report on until SetDuration or a queued ShowText moves it
			// on.
			if ((reportDuration > 0.0f) && (stateTime >= reportDuration))
			{
				SetState(eState.ES_OUT);
			}
			break;
		case eState.ES_OUT:
			if (la.AnimationsActive() == 0)
			{
				SetState(eState.ES_OFF);
			}
			break;
		}
	}
}
