/*
 * Follows one pointer, the mouse or a single touch, and ties it to the on-screen button it first
 * pressed. ProcessFinger hit-tests each event. On Began it records the press time and latches
 * pressedButtonIndex. It keeps reporting only while the pointer stays on that same button. On
 * Ended or Canceled it records the release time and clears the latch. Every change goes through
 * SetState, which writes the matching BEGAN, MOVING, ENDED or OFF value into FingerDrag's button
 * state and restarts the state timers.
 */
using UnityEngine;

public class FingerDragHandler {
	private FingerDrag fd;

	public enum eState { ES_OFF=0, ES_MOVING };
	public eState state;
	/// <summary>
	/// stateTime and stateStartFrame restart only when the state actually changes.
	/// </summary>
	public float stateTime;
	public int stateStartFrame;

	/// <summary>
	/// -1 while no button is held: from the start and after each release.
	/// </summary>
	private int pressedButtonIndex = -1;		// index of the pressed button
	private	bool	touching;
	private bool dragableTouch = true;

	private bool		doughTouch;
	private	Vector2		doughTouchPoint;
	private	Vector3		touchPoint;
	private	Vector3		touchOffset;			// offset of finger to dough object's orign
	private	Vector3		touchNormal;
	private	GameObject	touchedObject;
	public	Vector2		lastProcessedDoughTouchPoint;
	private	Vector3		lastTouchPoint;
	private float		emptyFingerScale;
	private	bool		touchWasHUD;
	float				downPressTime;

	public FingerDragHandler ( FingerDrag newFD ) {
		fd = newFD;
	}

	public void Reset() {
		state = FingerDragHandler.eState.ES_OFF;
		stateTime = 0.0f;
	}

	public void ProcessFinger( TouchPhase tPhase, Vector2 tPos, Vector2 tDelta, int fingerIndex ) {
		FingerDrag.lastPressTime = Time.time;
		int bIdx = FingerDrag.sInst.TestButtons( tPos );
		
		// Outside EGS_PLAYING the hit result is cleared, so no new press latches and a held button
		// stops updating; a release is still recorded.
		if ( AimGameManager.sInst.gameState != AimGameManager.eGameState.EGS_PLAYING ) {
			if ( bIdx >= 0 )
				FingerDrag.lastPressTime = Time.time;
			bIdx = -1;
		}
		switch( tPhase ) {
		case TouchPhase.Began:
			if ( bIdx >= 0 ) { 
				// Shifts the newest press into slot 1 before storing the new time. Presses at 2.0
				// and then 2.3 leave [2.3, 2.0] for a double-tap comparison.
				FingerDrag.sInst.buttonDownTimeHistory[bIdx,1] = FingerDrag.sInst.buttonDownTimeHistory[bIdx,0];
				FingerDrag.sInst.buttonDownTimeHistory[bIdx,0] = Time.time;
			}

			if ( bIdx >= 0 ) {
				pressedButtonIndex = bIdx;

				if ( StartTouching( tPos ) )
					fd.AddAveragePos( tPos );
			}

			break;
		case TouchPhase.Moved:
		case TouchPhase.Stationary:
			// A pointer that slides off its button stops updating and adding to the average, but
			// stays latched until it is released.
			if ( pressedButtonIndex >= 0 && bIdx == pressedButtonIndex ) {
				UpdateMove( false );
				fd.AddAveragePos( tPos );
			}
			break;
		case TouchPhase.Ended:
		case TouchPhase.Canceled:
			if ( pressedButtonIndex >= 0 ) { 
				FingerDrag.sInst.buttonUpTimeHistory[pressedButtonIndex,1] = FingerDrag.sInst.buttonUpTimeHistory[pressedButtonIndex,0];
				FingerDrag.sInst.buttonUpTimeHistory[pressedButtonIndex,0] = Time.time;
			}

			StopTouching();
			pressedButtonIndex = -1;

			break;
		}
	}

	void Update () {
		stateTime += Time.deltaTime;
	}

	/// <summary>
	/// Always returns true, so every press on a button counts toward the dough average.
	/// </summary>
	public bool StartTouching ( Vector2 touchPos ) {
		SetState( FingerDragHandler.eState.ES_MOVING );
		return true;
	}

	public void StopTouching ( ) {
		SetState( FingerDragHandler.eState.ES_OFF );
	}

	public void UpdateMove ( bool firstPress ) {
		SetState( FingerDragHandler.eState.ES_MOVING );
	}

	private void SetState( FingerDragHandler.eState newState ) {
		// Update the pressed button's state
		switch ( newState ) {
		case FingerDragHandler.eState.ES_MOVING:
			// The first move out of ES_OFF reports EBS_BEGAN and later calls report EBS_MOVING; a
			// Began followed by a Moved gives BEGAN and then MOVING.
			FingerDrag.sInst.SetButtonState( pressedButtonIndex, ( state == FingerDragHandler.eState.ES_OFF ) ? FingerDrag.eButtonStates.EBS_BEGAN : FingerDrag.eButtonStates.EBS_MOVING );

			lastProcessedDoughTouchPoint = doughTouchPoint;

			break;
		case FingerDragHandler.eState.ES_OFF:
			if ( pressedButtonIndex >= 0 ) {
				// Releasing after moving reports EBS_ENDED, and releasing while already off
				// reports EBS_OFF. This path checks for a held button first, so a release with
				// nothing held changes nothing.
				FingerDrag.sInst.SetButtonState( pressedButtonIndex, ( state == FingerDragHandler.eState.ES_MOVING ) ? FingerDrag.eButtonStates.EBS_ENDED : FingerDrag.eButtonStates.EBS_OFF );
			}
			break;
		}

		// Set a new state if different
		if ( state != newState ) {
			state = newState;
			stateTime = 0.0f;
			stateStartFrame = Time.frameCount;
		}
	}
}
