/*
 * Turns mouse and touch input into press states for on-screen buttons, and is reached by its
 * handlers through the static sInst. While the game is in EGS_PLAYING and the pause menu is
 * closed, ProcessInput passes the mouse (slot 0) or each touch (slot fingerId+1) to a
 * FingerDragHandler. That handler hit-tests with TestButtons and calls back into SetButtonState
 * and AddAveragePos. Awake must run first, because it sets sInst, the layer masks and the button
 * state array. Start must run before ProcessInput and Reset can do their work, because it creates
 * the handlers and the press and release time histories.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FingerDrag : MonoBehaviour {
	/// <summary>
	/// Together with numPlayers this sizes buttonState to 4 * 2 = 8 slots.
	/// </summary>
	public	const	int		numButtons			= 4;
	public const int numPlayers = 2;

	public static	FingerDrag		sInst;

	public Canvas canvas;
	public Camera cam;
	/// <summary>
	/// These rects are used when multiplayer is true and buttons1P otherwise, both for hit-testing
	/// and for Animator updates, so an index from TestButtons refers to whichever list is active.
	/// </summary>
	public RectTransform[] buttons;
	public RectTransform[] buttons1P;
	public bool multiplayer;
	public enum eButtonStates { EBS_OFF=0, EBS_BEGAN, EBS_MOVING, EBS_ENDED };
	/// <summary>
	/// Holds one state per button slot, written through SetButtonState and read through
	/// ButtonState.
	/// </summary>
	FingerDrag.eButtonStates[] buttonState;
	/// <summary>
	/// Slot 0 holds the newest time and slot 1 the one before it; rows come from buttons.Length and
	/// are allocated in Start.
	/// </summary>
	public float[,] buttonDownTimeHistory;	// the down time of the previous press of each button (so we can track double taps)
	public float[,] buttonUpTimeHistory;	// the up time of the previous press of each button (so we can track double taps)

	/// <summary>
	/// Refreshed by SetButtonState, by Update on any touch or held key, and by every ProcessFinger
	/// call.
	/// </summary>
	public static	float	lastPressTime;	// a public, recorded time of the most-recent finger down event

	private FingerDragHandler[] fingers;

	public float fingerSize = 6.0f;
	public float cutFingerSize = 1.0f;
	public float cutFingerStrength = 10.0f;
	public float fingerExtendedSize = 5.0f;
	public int maxFingersTilExtended = 4;

	public VelLimiter[] limiter;
	public float fingerStrength = 0.005f;
	public float emptyFingerScale = 2.0f;
	public int maxFingers = 16;						// number of finger handlers

	/// <summary>
	/// Both are zeroed at the start of each ProcessInput, summed through AddAveragePos and divided
	/// at the end. Fingers at (100,0) and (300,0) give an average of (200,0).
	/// </summary>
	public int __activeFingers;					// number of fingers on the board
	public Vector2 __averageDoughPos;			// the midpoint of where all fingers are

	/// <summary>
	/// The First masks add chunk, trigger, menu and cutter layers to the basic Dough and Table set.
	/// </summary>
	public int layerMaskFirst;			// my mask of all our layers
	public int layerMaskNotFirst;
	
	public int layerMaskFirstNoChunks;
	public int layerMaskNotFirstNoChunks;

	public int layerCookieCutterButton;

	/// <summary>
	/// Stores the mouse position from the previous ProcessInput, so the mouse delta and the Moved
	/// or Stationary choice cover one frame.
	/// </summary>
	static Vector2	lastMousePos;

	void Awake () {
		Global.Assert( sInst == null, "Singleton fail. Instance already exists: "+sInst );
		sInst = this;

		layerMaskFirst = LayerMask.GetMask( "Dough", "Chunks", "Table", "ChunkTrigger", "SceneMenuButton", "CookieCutter" );
		layerMaskNotFirst = LayerMask.GetMask( "Dough", "Chunks", "Table" );
		
		layerMaskFirstNoChunks = LayerMask.GetMask( "Dough", "Table", "SceneMenuButton", "CookieCutter" );
		layerMaskNotFirstNoChunks = LayerMask.GetMask( "Dough", "Table" );

		layerCookieCutterButton = LayerMask.GetMask( "CookieCutterButton" );

		// This array is allocated in Awake rather than Start, so SetButtonState and ButtonState
		// work as soon as the object wakes.
		buttonState = new FingerDrag.eButtonStates[ FingerDrag.numButtons * FingerDrag.numPlayers ];
	}

	public void SetButtonState( int idx, FingerDrag.eButtonStates newState ) {
		buttonState[idx] = newState;

		// Record the time of this button change
		lastPressTime = Time.time;

		// Only slots 0, 1, 4 and 5 drive an Animator. ButtonDown is true for every state except
		// EBS_OFF, so BEGAN, MOVING and ENDED all show the button pressed.
		if ( idx == 0 || idx == 1 || idx == 4 || idx == 5 ) {
			if ( multiplayer )
				buttons[idx].GetComponent<Animator>().SetBool( "ButtonDown", ( newState == FingerDrag.eButtonStates.EBS_OFF ) ? false : true );
			else 
				buttons1P[idx].GetComponent<Animator>().SetBool( "ButtonDown", ( newState == FingerDrag.eButtonStates.EBS_OFF ) ? false : true );
		}
	}

	public FingerDrag.eButtonStates ButtonState( int idx ) {
		return buttonState[idx];
	}

	// Use this for initialization
	public void Start () {
		fingers = new FingerDragHandler[maxFingers];

		buttonDownTimeHistory = new float[buttons.Length,2];
		buttonUpTimeHistory = new float[buttons.Length,2];
		// One handler for the mouse at slot 0, then one per touch at fingerId+1, so maxFingers
		// must be at least the highest fingerId in use plus 2.
		for ( int i=0; i < maxFingers; i++ )
			fingers[i] = new FingerDragHandler( this );
	}
	
	// Update is called once per frame
	void Update () {
		// Any touch or held key refreshes the idle timestamp, even when input is not processed.
		if ( Input.touchCount > 0 || Input.anyKey )
			lastPressTime = Time.time;

		if ( AimGameManager.sInst.gameState == AimGameManager.eGameState.EGS_PLAYING && !ScreenManager.sInst.PauseMenuActive() )
			ProcessInput();
	}

	public void Reset() {
		// Nothing to reset before Start has run
		if ( buttonDownTimeHistory == null || fingers == null ) { return; }

		// Clears both the newest and the previous press and release times for each button.
		for ( int i = 0; i < buttons.Length; i++ ) {
			for ( int j=0; j < 2; j++ )
				buttonDownTimeHistory[i,j] = buttonUpTimeHistory[i,j] = 0.0f;
		}

		for ( int i = 0; i < numButtons * numPlayers; i++ )
			buttonState[i] = eButtonStates.EBS_OFF;

		// Buttons that are null, inactive or have no Animator are skipped, not treated as errors.
		for ( int i = 0; i < buttons.Length; i++ ) {
			if ( buttons[i] != null && buttons[i].gameObject.activeInHierarchy && buttons[i].GetComponent<Animator>() != null )
				buttons[i].GetComponent<Animator>().SetBool( "ButtonDown", false );
		}

		for ( int i = 0; i < buttons1P.Length; i++ ) {
			if ( buttons1P[i] != null && buttons1P[i].gameObject.activeInHierarchy && buttons1P[i].GetComponent<Animator>() != null )
				buttons1P[i].GetComponent<Animator>().SetBool( "ButtonDown", false );
		}

		// Handler Reset returns the handler to ES_OFF and zeroes its state timer.
		for ( int i = 0; i < maxFingers; i++ )
			fingers[i].Reset();
	}

	public	void	ProcessInput() {

		__activeFingers = 0;
		__averageDoughPos = Vector3.zero;

		// the mouse acts as a single finger
		if ( Input.touchCount == 0 && fingers != null ) {
			if ( Input.GetMouseButtonDown(0) ) {
				fingers[0].ProcessFinger( TouchPhase.Began, Input.mousePosition, (Vector2)Input.mousePosition-lastMousePos, 0 );
			} else if ( Input.GetMouseButtonUp(0) )  {
				fingers[0].ProcessFinger( TouchPhase.Ended, Input.mousePosition, (Vector2)Input.mousePosition-lastMousePos, 0 );
			} else if ( Input.GetMouseButton(0) ) {
				// While the mouse is held, the phase is Moved if the mouse has moved since the
				// last call and Stationary otherwise.
				bool moving = ( (Vector2)Input.mousePosition != lastMousePos );
				fingers[0].ProcessFinger( ( moving ) ? TouchPhase.Moved : TouchPhase.Stationary, Input.mousePosition, (Vector2)Input.mousePosition-lastMousePos, 0 );
			}
		}

		// Record the last position
		lastMousePos = Input.mousePosition;

		Vector2 avgTouch = Vector2.zero;
		if ( Input.touchCount > 0 ) {
			for ( int i=0; i < Input.touchCount; i++ )
				avgTouch += Input.touches[i].position;
			avgTouch /= Input.touchCount;
		}

		int fIdx = 0;
		for ( int i=0; i < Input.touchCount; i++ ) {
			// Adding 1 to fingerId keeps slot 0 free for the mouse; fIdx is the touch's order in
			// this frame's touch list.
			fingers[ Input.touches[i].fingerId+1 ].ProcessFinger( Input.touches[i].phase, Input.touches[i].position, Input.touches[i].deltaPosition, fIdx );
			fIdx++;
		}

		// The division only happens when at least one finger landed on a button, which avoids
		// dividing by zero.
		if ( __activeFingers > 0 ) {
			__averageDoughPos /= __activeFingers;
		}
	}

	/// <summary>
	/// Raycasts through every EventSystem raycaster at the screen point and returns true as soon as
	/// one hit is on layer 5.
	/// </summary>
	public bool IsGUIButton(Vector2 pos) {
		bool isEngagedButton = false;

		List<RaycastResult> cast_out = new List<RaycastResult>();

		PointerEventData f = new PointerEventData(EventSystem.current);
		f.position = pos;

		EventSystem.current.RaycastAll(f, cast_out);

		foreach( RaycastResult rr in cast_out ) {
			if ( rr.gameObject.layer == 5 ) {	// built-in UI layer
				isEngagedButton = true;
				break;
			}
		}

		return isEngagedButton;
	}

	public void AddAveragePos( Vector2 doughPoint ) {
		__averageDoughPos	+= doughPoint;
		__activeFingers++;
	}

	/// <summary>
	/// Returns the first index in list order whose rect contains the point, skipping null entries,
	/// or -1 if none does; cam is used for the screen-to-rect conversion.
	/// </summary>
	public int TestButtons( Vector3 screenTouch ) {
		if ( multiplayer ) {
			for ( int i=0; i < buttons.Length; i++ ) {
				if ( buttons[i] != null ) {
					if ( RectTransformUtility.RectangleContainsScreenPoint( buttons[i], screenTouch, cam ) )
						return i;
				}
			}
		} else {
			for ( int i=0; i < buttons1P.Length; i++ ) {
				if ( buttons1P[i] != null ) {
					if ( RectTransformUtility.RectangleContainsScreenPoint( buttons1P[i], screenTouch, cam ) )
						return i;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Serializable so the limiter array can be edited in the Inspector.
	/// </summary>
	[System.Serializable]
	public class VelLimiter {
		public float start;
		public float extendLimit;
		public float minLevel;
	}

}
