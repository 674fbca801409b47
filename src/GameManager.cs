/*
 * Singleton that runs the two-llama ball game and its tuning menu. Start shows or hides the wall
 * and net sets and sets gravity. OnGUI draws reset, options and next-mode buttons; the options
 * panel toggles walls and net and live-edits gravity, the ball's ClampVelocity limit and the
 * static LlamaController tuning values. ResetGame puts the ball back with a random position and
 * push and resets every player; TestBall calls it when the ball leaves a trigger.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake after Global.Assert checks that no other instance has already claimed it.
	/// </summary>
	public static GameManager sInst;

	public GameObject[] players;
	public GameObject testBall;

	public GameObject wallSet;
	public GameObject netSet;

	public float startGravity;

	/// <summary>
	/// Walls start on and the net starts off; UpdateGame copies both flags onto wallSet and netSet.
	/// </summary>
	bool options = false, net = false, walls = true;


	void Awake()
	{
		Global.Assert (sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;
	}

	void Start()
	{
		UpdateGame ();
		Physics.gravity = new Vector3 (0, startGravity, 0);
	}

	void Update()
	{
		TestKeys ();
	}

	void TestKeys()
	{
	}

	public void ResetGame()
	{
		testBall.GetComponent<Rigidbody> ().velocity = Vector3.zero;
		testBall.GetComponent<Rigidbody> ().angularVelocity = Vector3.zero;
		// Velocities are zeroed first so the random sideways push, between -50 and 50 in local x,
		// starts from rest and each serve differs.
		testBall.GetComponent<Rigidbody> ().AddRelativeForce (new Vector3 (Random.Range (-50f, 50f), 0, 0));

		testBall.transform.localPosition = new Vector3 (Random.Range (-5f, 5f), 5, 0);

		for (int i = 0; i < players.Length; i++)
		{
			players[i].GetComponent<LlamaController>().Reset();
		}
	}

	void OnGUI()
	{
		Global.OnGUIScale ();
		if (GUI.Button (new Rect (0, 0, 95, 35), "RESET\n"))
		{
			GameManager.sInst.ResetGame ();
		}

		if (GUI.Button (new Rect (100, 0, 95, 35), "OPTIONS\n"))
		{
			options = !options;
		}

		if (GUI.Button (new Rect (540, 0, 95, 35), "NEXT\nMODE"))
		{
			Loader.NextMode();
		}

		if (options)
		{
			if (GUI.Button (new Rect (0, 40, 95, 35), "WALLS\n"))
			{
				walls = !walls;
				UpdateGame ();
			}

			if (GUI.Button (new Rect (100, 40, 95, 35), "NET\n"))
			{
				net = !net;
				UpdateGame ();
			}

			Vector3 grav = Physics.gravity;
			// The slider keeps y between -50 and -1, so gravity always points down and never
			// reaches zero.
			grav.y = GUI.HorizontalSlider (new Rect (0, 80, 195, 35), grav.y, -50, -1);
			Physics.gravity = grav;
			// Serves only as a label showing the value; its click result is ignored.
			GUI.Button (new Rect (195, 80, 95, 35), "G:" + grav.y + "\n");


			testBall.GetComponent<ClampVelocity>().maxVelocity = GUI.HorizontalSlider (new Rect (300, 80, 195, 35), testBall.GetComponent<ClampVelocity>().maxVelocity, 1, 1000);
			Physics.gravity = grav;
			GUI.Button (new Rect (495, 80, 95, 35), "BALLV:" + testBall.GetComponent<ClampVelocity>().maxVelocity + "\n");

			// These fields are static, so each slider changes every LlamaController at once.
			LlamaController.FRAME_POSE_TRANSITION_TIME = GUI.HorizontalSlider (new Rect (0, 120, 195, 35), LlamaController.FRAME_POSE_TRANSITION_TIME, 0.01f, 20);
			GUI.Button (new Rect (195, 120, 195, 35), "ANIM SPEED:" + LlamaController.FRAME_POSE_TRANSITION_TIME + "\n");


			LlamaController.jumpStrength = GUI.HorizontalSlider (new Rect (0, 160, 195, 35), LlamaController.jumpStrength, 1, 1000);
			GUI.Button (new Rect (195, 160, 195, 35), "JUMP STR:" + LlamaController.jumpStrength + "\n");
			LlamaController.hopStrength = GUI.HorizontalSlider (new Rect (0, 200, 195, 35), LlamaController.hopStrength, 1, 500);
			GUI.Button (new Rect (195, 200, 195, 35), "HOP STR:" + LlamaController.hopStrength + "\n");
		}

		Global.OnGUIScaleEnd ();
	}

	void UpdateGame()
	{
		wallSet.SetActive (walls);
		netSet.SetActive (net);
	}
}
