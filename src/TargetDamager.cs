using UnityEngine;

/// <summary>
/// A breakable target. It is hidden after bailHitsToDestroy ball hits and restored by Reset.
/// </summary>
public class TargetDamager : MonoBehaviour {

	public Gradient				cols;				// Color sets for each level of damage	
	public float				minImpactForce;
	public ParticleSystem		impactFX;			// Emits particles from position of impact
	/// <summary>
	/// Index 0 is the undamaged look. Index n is shown after n hits, up to bailHitsToDestroy - 1.
	/// </summary>
	public Texture2D[]			impactStages; 		// Progressive set of textures to display upon damage
	public MeshRenderer			mesh;				// Mesh to draw the damage-specific texture on
	public int					numHits;

	int							hitCount;
	Vector3						startPosition;
	Quaternion					startRotation;

	/// <summary>
	/// Restores the pose recorded in Awake. Reactivating the object lets this be called on a target
	/// that was deactivated.
	/// </summary>
	public void Reset()
	{
		// Reset states

		transform.position = startPosition;
		transform.rotation = startRotation;
		gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
		gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		gameObject.GetComponent<BoxCollider>().enabled = true;
		gameObject.GetComponent<MeshRenderer>().enabled = true;
		gameObject.SetActive(true);

		hitCount = 0;
		mesh.material.SetTexture("_MainTex", impactStages[hitCount]);
		// Colour is hits over the threshold. For example, 0/2 gives the gradient start.
		gameObject.GetComponent<Renderer>().material.color = cols.Evaluate((float)hitCount / (float)Settings.sInst.bailHitsToDestroy);
	}

	// Use this for initialization
	void Awake () 
	{
		startPosition = transform.position;
		startRotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Destroy when hit enough times
		if(hitCount >= Settings.sInst.bailHitsToDestroy)
		{
			DestroyObj();
		}	
	}

	void OnCollisionEnter (Collision collision)	
	{	
		if (collision.gameObject.CompareTag("Ball")) // Bail interaction with ball
		{
			if(collision.relativeVelocity.magnitude > Settings.sInst.minBailHitForce)
			{
				// Goal fire special destroys the target at once
				if (collision.gameObject.GetComponent<BallManager>().specialMode == BallManager.eSpecialMode.ESM_GOALFIRE)
				{
					// Jumps straight to the threshold, so the destruction burst below is used.
					hitCount = Settings.sInst.bailHitsToDestroy;
				}
				else
				{
					hitCount++;
				}

				// hitCount is raised before indexing, so the first hit shows impactStages[1].
				if (hitCount < Settings.sInst.bailHitsToDestroy)
				{
					// Update texture
					mesh.material.SetTexture("_MainTex",impactStages[hitCount]);
					impactFX.Emit((int)(collision.relativeVelocity.magnitude * Settings.sInst.hayParticleEmitRate));
				}
				else
				{
					impactFX.Emit(Settings.sInst.destroyedHayBailEmitAmount);
				}
			}
		}
		else if(collision.relativeVelocity.magnitude > Settings.sInst.minBailHitForce * 0.5f)
		{
			if (GetComponent<SoundSet>() != null)
				SoundManager.sInst.PlaySound(GetComponent<SoundSet>().GetSound(), 0.5f, 2.0f);
			else
				SoundManager.sInst.PlaySound("sand_floor", 0.5f, 2.0f);
		}
	}
	
	void DestroyObj()
	{
		// Only the collider and renderer are disabled, so the object stays active and Reset can
		// restore it.
		gameObject.GetComponent<BoxCollider>().enabled = false;
		gameObject.GetComponent<MeshRenderer>().enabled = false;
	}
}
