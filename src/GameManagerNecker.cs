/*
 * Runs the neck mode. Each frame it turns touches, or the mouse when there are none, into
 * ProcessFinger calls on one of two LlamaNeck players, chosen by the screen half where the finger
 * first landed. Space or RESET re-serves the balls, and BALLS cycles how many are active. The
 * options panel toggles walls and net, edits gravity, and sets a ball speed limit that is pushed
 * to every ball's ClampVelocity while the panel is open.
 */
using UnityEngine;

public class GameManagerNecker : MonoBehaviour
{
	public GameObject[] testBall;

	public GameObject wallSet;
	public GameObject netSet;

	public float startGravity;

	public LlamaNeck[] players;

	/// <summary>
	/// Unlike GameManager, the net starts on here; UpdateGame applies it only when netSet is
	/// assigned.
	/// </summary>
	bool options = false, net = true, walls = true;


	void Start()
	{
		Physics.gravity = new Vector3 (0, startGravity, 0);
		ResetBall();
		UpdateGame ();
	}

	/// <summary>
	/// Copied to every ball's ClampVelocity by SetBallVelocity on each OnGUI call while options are
	/// open.
	/// </summary>
	public float startBallMaxVelocity = 35;

	/// <summary>
	/// Indexed by finger id, so a touch keeps its side and last point while others lift. It holds
	/// finger ids up to 31.
	/// </summary>
	Vector2[] lastTouchPoint = new Vector2[32];
	/// <summary>
	/// Side per finger id: 0 for a touch that began on the left half of the screen, 1 for the
	/// right; it selects the element of players, so players needs at least two entries.
	/// </summary>
	int[] touchSide = new int[32];
	
	// Update is called once per frame
	void Update () 
	{
		ProcessInput();

		if (Input.GetKeyDown(KeyCode.Space))
		{
			ResetBall();
		}
	}
	
	/// <summary>
	/// Mouse position from the previous frame, used to turn the current position into a delta.
	/// </summary>
	static Vector2 lastMousePos;
	
	public void ProcessInput()
	{
		// The mouse stands in for finger 0 only when no touches exist; its side is fixed on button
		// down and reused until release.
		if (Input.touchCount == 0)
		{
			if (Input.GetMouseButtonDown(0))
			{
				touchSide[0] = Input.mousePosition.x < Screen.width * 0.5f ? 0 : 1;
				players[touchSide[0]].ProcessFinger(TouchPhase.Began, Input.mousePosition, (Vector2)Input.mousePosition - lastMousePos, 0);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				players[touchSide[0]].ProcessFinger(TouchPhase.Ended, Input.mousePosition, (Vector2)Input.mousePosition - lastMousePos, 0);
			}
			else if (Input.GetMouseButton(0))
			{
				bool hasMoved = (Vector2)Input.mousePosition != lastMousePos;
				players[touchSide[0]].ProcessFinger(hasMoved ? TouchPhase.Moved : TouchPhase.Stationary, Input.mousePosition, (Vector2)Input.mousePosition - lastMousePos, 0);
			}
		}

		// Updated every frame, even with the button up, so the delta on a press measures from the
		// last frame's position.
		lastMousePos = Input.mousePosition;

		// Counts touches in this frame's order and is passed as fingerIndex, unlike id, which
		// indexes the per-finger arrays.
		int iTouch = 0;
		for (int i = 0; i < Input.touchCount; i++)
		{
			int id = Input.touches[i].fingerId;
			if (Input.touches[i].phase == TouchPhase.Began)
			{
				// On Began the stored point is set to the current one, so the first delta is zero,
				// and the side is fixed for the life of that finger.
				lastTouchPoint[id] = Input.touches[i].position;
				touchSide[id] = Input.touches[i].position.x < Screen.width * 0.5f ? 0 : 1;
			}
			players[touchSide[id]].ProcessFinger(Input.touches[i].phase, Input.touches[i].position, Input.touches[i].position - lastTouchPoint[id], iTouch);
			iTouch++;
			lastTouchPoint[id] = Input.touches[i].position;
		}
	}
	
	void ResetBall()
	{
		for (int i = 0; i < testBall.Length; i++)
		{
			testBall[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
			testBall[i].GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			testBall[i].GetComponent<Rigidbody>().AddRelativeForce(new Vector3(Random.Range(-50f, 50f), 0, 0));
			
			testBall[i].transform.localPosition = new Vector3(Random.Range(-1f, 1f), 5, 0);

			// Every ball is reset, but only the first ballsActive are left active.
			testBall[i].SetActive(i < ballsActive);
		}
	}


	/// <summary>
	/// Cycled by the BALLS button from 1 up to testBall.Length and back, e.g. with 3 balls: 1, 2,
	/// 3, 1.
	/// </summary>
	int ballsActive = 1;
	
	void OnGUI()
	{
		Global.OnGUIScale();
		if (GUI.Button(new Rect(0, 0, 95, 35), "RESET\n"))
		{
			ResetBall();
		}
		
		if (GUI.Button(new Rect(100, 0, 95, 35), "OPTIONS\n"))
		{
			options = !options;
		}

		if (GUI.Button(new Rect(0, 300, 95, 35), "BALLS\n"))
		{
			ballsActive++;
			if (ballsActive > testBall.Length)
			{
				ballsActive = 1;
			}

			ResetBall();
		}
		
		if (GUI.Button(new Rect(540, 0, 95, 35), "NEXT\nMODE"))
		{
			Loader.NextMode();
		}
		
		if (options)
		{
			if (GUI.Button(new Rect(0, 40, 95, 35), "WALLS\n"))
			{
				walls = !walls;
				UpdateGame();
			}
			
			// The && skips drawing the NET button entirely when netSet is not assigned.
			if (netSet != null && GUI.Button(new Rect(100, 40, 95, 35), "NET\n"))
			{
				net = !net;
				UpdateGame();
			}
			
			Vector3 grav = Physics.gravity;
			// Keeps y between -30 and -0.1, so gravity always points down.
			grav.y = GUI.HorizontalSlider(new Rect(0, 80, 195, 35), grav.y, -30, -0.1f);
			Physics.gravity = grav;
			GUI.Button(new Rect(195, 80, 95, 35), "G:" + grav.y + "\n");
			
			startBallMaxVelocity = GUI.HorizontalSlider (new Rect (300, 80, 195, 35), startBallMaxVelocity, 1, 100);
			Physics.gravity = grav;
			GUI.Button(new Rect(495, 80, 95, 35), "BALLV:" + testBall[0].GetComponent<ClampVelocity>().maxVelocity + "\n");
			
			SetBallVelocity();
		}
		
		Global.OnGUIScaleEnd();
	}

	void SetBallVelocity()
	{
		for (int i = 0; i < testBall.Length; i++)
		{
			testBall[i].GetComponent<ClampVelocity>().maxVelocity = startBallMaxVelocity;
		}
	}

	void UpdateGame()
	{
		wallSet.SetActive(walls);

		if (netSet != null)
		{
			netSet.SetActive(net);
		}
	}
}
