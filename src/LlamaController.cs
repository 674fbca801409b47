/*
 * Drives one llama from two buttons. Update times each press: a release within KEY_HELD_TIME is a
 * tap that kicks with a small hop, while a longer press starts a charge pose, and its release
 * jumps with a force at the rear or front. State changes cross-fade the animator, and IdleState
 * reports the return to idle through ReturnedToIdle. onFloor is set by Floor contacts and cleared
 * each LateUpdate, and gates most actions; while airborne the body is steered back toward its
 * start rotation.
 */
using UnityEngine;

public class LlamaController : MonoBehaviour
{
	public enum eLlamaState
	{
		ELS_IDLE,
		
		ELS_FORWARD_KICK,
		ELS_REAR_KICK,
		
		ELS_FORWARD_DOUBLE_KICK,
		ELS_REAR_DOUBLE_KICK,
		
		ELS_FORWARD_CHARGE,
		ELS_REAR_CHARGE,
		
		ELS_DOUBLE_CHARGE,
	};

	public const float KEY_HELD_TIME = 0.2f;

	/// <summary>
	/// Static, so shared by all llamas and edited live from GameManager's options sliders.
	/// </summary>
	public static float FRAME_POSE_TRANSITION_TIME = 2;

	public static float jumpStrength = 300;
	public static float hopStrength = 100;


	public int playerNo;
	/// <summary>
	/// Rows are indexed by playerNo and columns by key number; player 1's row lists R before L, so
	/// its key 0 and key 1 sit on mirrored sides.
	/// </summary>
	public string[,] inputName = new string[,] { {"P1_L", "P1_R"}, {"P2_R", "P2_L"} };
	public string[] keys = new string[2];

	/// <summary>
	/// Time.time of each key's latest press, compared against KEY_HELD_TIME to tell a tap from a
	/// hold.
	/// </summary>
	public float[] keyDownTime = new float[2];
	public bool[] keyHeld = new bool[2];

	public GameObject rearPos, frontPos;

	eLlamaState state;
	float stateTime;
	

	/// <summary>
	/// True only after a Floor OnCollisionStay and until the next LateUpdate clears it, so contact
	/// must set it again on each physics step.
	/// </summary>
	public bool onFloor = false;
	Animator ani;
	Rigidbody rb;

	Vector3 startPosition;
	Quaternion startRotation;

	public float keepUprightForce = 1;
	

	void Start ()
	{
		keys [0] = inputName[playerNo, 0];
		keys [1] = inputName[playerNo, 1];

		ani = GetComponent<Animator>();
		rb = GetComponent<Rigidbody>();

		startPosition = transform.position;
		startRotation = transform.rotation;
	}

	public void Reset()
	{
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		
		transform.position = startPosition;
		transform.rotation = startRotation;
	}


	void Update () 
	{
		// On the press frame only the time is stored; a key released before the hold starts
		// reaches KeyTapped instead of KeyHoldReleased.
		for (int i = 0; i < keys.Length; i++)
		{
			if (Input.GetButtonDown(keys[i]))
			{
				keyDownTime[i] = Time.time;
			}
			// Held past KEY_HELD_TIME: the hold starts (retried each frame until the floor marks it held).
			else if (Input.GetButton(keys[i]) && !keyHeld[i] && Time.time - keyDownTime[i] > KEY_HELD_TIME)
			{
				KeyHoldStart(i);
			}
			else if (Input.GetButtonUp(keys[i]))
			{
				if (keyHeld[i])
				{
					keyHeld[i] = false;
					KeyHoldReleased(i);
				}
				else
				{
					KeyTapped(i);
				}
			}
		}

		OrientationControl();
	}

	void LateUpdate () 
	{
		onFloor = false;
	}

	void OrientationControl ()
	{
		if (!onFloor)
		{
			// While airborne, each frame keeps 90% of the spin and moves the rotation 10% of the
			// way back toward startRotation.
			rb.angularVelocity = Vector3.Lerp (Vector3.zero, rb.angularVelocity, 0.9f);
			rb.MoveRotation (Quaternion.Slerp (startRotation, transform.rotation, 0.9f));
		}
	}



	/// <summary>
	/// Records the state without cross-fading or touching the Idle bool, for when the animator
	/// itself has already returned to idle.
	/// </summary>
	void SetStateOnly(eLlamaState newState)
	{
		this.state = newState;
		this.stateTime = Time.time;

		Global.DebugLog("New state ONLY[" + this.playerNo + "]: " + newState);
	}

	void SetState(eLlamaState newState)
	{
		this.state = newState;
		this.stateTime = Time.time;

		Global.DebugLog("New state[" + this.playerNo + "]: " + newState);

		switch (this.state)
		{
			case eLlamaState.ELS_REAR_KICK:
				CrossFade ("RearSingleKick", FRAME_POSE_TRANSITION_TIME);
				break;
				
			case eLlamaState.ELS_FORWARD_KICK:
				CrossFade ("ForwardSingleKick", FRAME_POSE_TRANSITION_TIME);
				break;
				
			case eLlamaState.ELS_REAR_CHARGE:
				CrossFade ("RearBent_Frame", FRAME_POSE_TRANSITION_TIME);
				break;
				
			case eLlamaState.ELS_FORWARD_CHARGE:
				CrossFade ("ForwardBent_Frame", FRAME_POSE_TRANSITION_TIME);
				break;
				
			case eLlamaState.ELS_DOUBLE_CHARGE:
				CrossFade ("DoubleBent_Frame", FRAME_POSE_TRANSITION_TIME);
				break;
			case eLlamaState.ELS_IDLE:
			{
				CrossFade ("Idle", FRAME_POSE_TRANSITION_TIME);
				break;
			}
		}

		// The animator's Idle bool mirrors whether the new state is ELS_IDLE.
		ani.SetBool("Idle", (state == eLlamaState.ELS_IDLE));
	}

	void CrossFade(string anim, float duration)
	{
		// Checks the clips of the transition target on layer 0; if the requested name is already
		// the destination, the cross-fade is skipped so it does not restart.
		AnimatorClipInfo[] currentInfo = ani.GetNextAnimatorClipInfo(0);
		for (int i = 0; i < currentInfo.Length; i++)
		{
			if(currentInfo[i].clip.name == anim)
			{
				Global.DebugLog("   Already playing: " + anim);
				return;
			}
		}
		

		ani.CrossFade(anim, duration);
	}

	void KeyHoldStart(int keyNo)
	{
		// Off the floor nothing happens and keyHeld stays false, which lets Update retry the hold
		// on the next frame.
		if (this.onFloor)
		{
			keyHeld[keyNo] = true;

			switch (state)
			{
				// Holding the second key during a single charge combines them, e.g. key 0 held
				// gives ELS_REAR_CHARGE, then key 1 held gives ELS_DOUBLE_CHARGE.
				case eLlamaState.ELS_REAR_CHARGE:
				{
					if (keyNo == 1)
					{
						SetState(eLlamaState.ELS_DOUBLE_CHARGE);
					}
					break;
				}
				case eLlamaState.ELS_FORWARD_CHARGE:
				{
					if (keyNo == 0)
					{
						SetState(eLlamaState.ELS_DOUBLE_CHARGE);
					}
					break;
				}
				default:
				{
					switch(state)
					{
						// A hold that starts during a kick never charges: it is already marked held, so it is
						// not retried, and its release still counts as a hold release.
						case eLlamaState.ELS_FORWARD_KICK:
						case eLlamaState.ELS_REAR_KICK:
						{
							break;
						}
						default:
						{
							if (keyNo == 0)
							{
								SetState(eLlamaState.ELS_REAR_CHARGE);
							}
							else
							{
								SetState(eLlamaState.ELS_FORWARD_CHARGE);
							}
							break;
						}
					}
					break;
				}
			}
		}
	}
	void KeyHoldReleased(int keyNo)
	{
		// Releasing one key of a double charge falls back to the other key's single charge (key 0
		// released leaves ELS_FORWARD_CHARGE), otherwise to idle; the jump force, rotated by
		// startRotation, goes up and sideways at rearPos for key 0 and at frontPos for key 1.
		if (keyNo == 0)
		{
			if (state == eLlamaState.ELS_DOUBLE_CHARGE)
			{
				SetState(eLlamaState.ELS_FORWARD_CHARGE);
			}
			else
			{
				SetState(eLlamaState.ELS_IDLE);
			}
			if (onFloor)
			{
				rb.AddForceAtPosition(startRotation * new Vector3(0.5f, 1, 0) * jumpStrength, rearPos.transform.position);
			}
		}
		else
		{
			if (state == eLlamaState.ELS_DOUBLE_CHARGE)
			{
				SetState(eLlamaState.ELS_REAR_CHARGE);
			}
			else
			{
				SetState(eLlamaState.ELS_IDLE);
			}
			if (onFloor)
			{
				rb.AddForceAtPosition(startRotation * new Vector3(-0.5f, 1, 0) * jumpStrength, frontPos.transform.position);
			}
		}
	}

	void KeyTapped(int keyNo)
	{
		// Taps act only on the floor: key 0 rear-kicks with a hop toward -x and key 1
		// forward-kicks toward +x, both applied at rearPos with a 0.1 upward part.
		if (onFloor)
		{
			if (keyNo == 0)
			{
				SetState(eLlamaState.ELS_REAR_KICK);
				rb.AddForceAtPosition (startRotation * new Vector3(-1, 0.1f, 0) * hopStrength, rearPos.transform.position);
			}
			else
			{
				SetState(eLlamaState.ELS_FORWARD_KICK);
				rb.AddForceAtPosition (startRotation * new Vector3(1, 0.1f, 0) * hopStrength, rearPos.transform.position);
			}
		}
	}

	void OnCollisionStay(Collision colInfo)
	{
		if (colInfo.collider.CompareTag("Floor"))
		{
			onFloor = true;
		}
	}

	/// <summary>
	/// Called by IdleState when the animator enters its idle state.
	/// </summary>
	public void ReturnedToIdle()
	{
		SetStateOnly(eLlamaState.ELS_IDLE);
	}
	
}
