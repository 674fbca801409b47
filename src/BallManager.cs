/*
 * Controls the ball's physics and special shot modes, and reports its contacts to each player's
 * combo logger. KickBall sets the velocity directly and records who kicked last. OnCollisionEnter
 * plays impact sounds, logs floor or wall hits against that player, pushes rigidbodies inside the
 * ball's trigger away during a special, and ends a goal-fire special. Update counts time in the
 * current special and keeps a ping-pong ball moving until its duration runs out. Init must run
 * before Update or RemainingSpecial, since both read the BallSettings it caches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BallManager : MonoBehaviour 
{
    public eSpecialMode specialMode = eSpecialMode.ESM_OFF;
    public enum eSpecialMode {ESM_OFF, ESM_GOALFIRE, ESM_PINGPONG, ESM_NUM};

    public ParticleSystem specialPingPongFX;
    public Animator specialFireball;
    public float angularRate = 1;
    public float impactSoundLevel = 0.1f;

    public float explosionStrength;
    public PhysicMaterial ball_Normal;
    public PhysicMaterial ball_Bouncy;
    /// <summary>
    /// Index into AimGameManager's players of the last kicker, or -1 after Reset to mean nobody has
    /// kicked; possession and hit logging are skipped while it is -1.
    /// </summary>
    public int lastPlayerHit;
    public float lastKickTime = 0;
    /// <summary>
    /// Set when the ball touches a Floor-tagged object and cleared by the next kick; while it is
    /// set, KickBall returns false even when the kicker changes.
    /// </summary>
    public bool floorWasLastHit = false;

    private bool ballActive;
    /// <summary>
    /// Lets Update end a special after its duration runs out, through the forced path of
    /// SetSpecial.
    /// </summary>
    private bool stopSpecial = false;
    private float specialTime = 0;
    private BallSettings ballSettings;
    public GameObject kickPrefab;
    
    // Use this for initialization
    void Start () 
    {
    }

    // Update is called once per frame
    void Update () 
    {
        // specialTime grows every frame even with no special active; only SetSpecial sets it back
        // to zero.
        specialTime += Time.deltaTime;
        if (specialFireball.gameObject.activeSelf)
        {
            // Turns the fireball so its local x axis points along the ball's velocity.
            specialFireball.gameObject.transform.rotation = Quaternion.FromToRotation(Vector3.right, GetComponent<Rigidbody>().velocity);
        }
        switch (specialMode)
        {            
            case eSpecialMode.ESM_PINGPONG:
                if (specialTime >= ballSettings.pingPongDuration)
                {
                    stopSpecial = true;
                }
                else
                {
                    Vector3 v = GetComponent<Rigidbody>().velocity;
                    // Only the x and y of the velocity count. A ball slower than pingPongBallSpeed
                    // in that plane gets a further velocity change of that full speed along its
                    // planar direction, so a speed setting of 15 and a planar speed of 6 give
                    // about 21. A ball at rest gets no push, because its normalized vector is
                    // zero.
                    v.z = 0;
                    if (v.magnitude < ballSettings.pingPongBallSpeed)
                    {
                        GetComponent<Rigidbody>().AddForce(v.normalized * ballSettings.pingPongBallSpeed, ForceMode.VelocityChange);
                    }
                }
                break;
            default:
                break;
        }

        if (stopSpecial)
        {
            // Forced, because the unforced ESM_OFF path refuses to end ping-pong.
            SetSpecial(eSpecialMode.ESM_OFF, true);
            specialFireball.SetTrigger("Off");
            stopSpecial = false;
        }
    }

    // Apply the forces to the ball
    // Return true if the player taking the kick is not who took the last kick.
    public bool KickBall(int playerNo, Vector3 force)
    {
        gameObject.GetComponent<Rigidbody>().velocity = force;
        // Spin about z grows with kick strength times angularRate, and its sign follows the kick's
        // x direction: a kick toward negative x adds positive spin.
        gameObject.GetComponent<Rigidbody>().angularVelocity = gameObject.GetComponent<Rigidbody>().angularVelocity + new Vector3(0, 0, force.x < 0 ? force.magnitude * angularRate : -force.magnitude * angularRate);

        if (lastPlayerHit != -1 && lastPlayerHit != playerNo)
        {
            AimGameManager.sInst.players[lastPlayerHit].comboLogger.LogLostPossession();
            AimGameManager.sInst.players[playerNo].comboLogger.LogGainPossession();
        }
        // A change of kicker counts only if someone kicked before, so with lastPlayerHit at -1 a
        // kick by player 0 returns false.
        bool returnValue = (lastPlayerHit != playerNo) && (lastPlayerHit != -1);
        // A floor bounce since the last kick cancels the change-of-kicker result.
        if (floorWasLastHit)
        {
            returnValue = false;
        }
        lastPlayerHit = playerNo;
        lastKickTime = Time.time;
        floorWasLastHit = false;

        if (kickPrefab != null)
        {
            GameObject effect = Instantiate(kickPrefab);
            effect.transform.position = transform.position;
        }

        return returnValue;
    }

    /// <summary>
    /// This overload does not force, so asking for ESM_OFF here only ends a goal-fire special.
    /// </summary>
    public bool SetSpecial(eSpecialMode set)
    {
        return SetSpecial(set, false);
    }

    public float RemainingSpecial()
    {
        switch (specialMode)
        {
            case eSpecialMode.ESM_PINGPONG:
                // Fraction of ping-pong time left, from 1 down to 0: 0.75 seconds into a 3 second
                // special gives 1 - 0.25 = 0.75. All other modes return 0.
                return 1 - Mathf.Clamp01(specialTime / ballSettings.pingPongDuration); 
            default:
            break;
        }
        return 0;
    }

    public bool SetSpecial(eSpecialMode set, bool force)
    {
        switch (set)
        {
        case eSpecialMode.ESM_OFF:
            // Turning off returns false and changes nothing unless the ball is in goal-fire or
            // force is set; otherwise it restores the velocity clamp, the normal material, gravity
            // and the trail sound.
            if (specialMode == eSpecialMode.ESM_GOALFIRE || force)
            {
                GetComponent<ClampVelocity>().enabled = true;
                specialPingPongFX.enableEmission = false;
                GetComponent<Rigidbody>().useGravity = true;
                GetComponent<Collider>().material = ball_Normal;
                SoundManager.sInst.StopSound("special_trail");
            }
            else {return false;}

            break;

        case eSpecialMode.ESM_GOALFIRE:
            // Goal-fire only turns gravity off; the velocity clamp and the material stay as they
            // were.
            GetComponent<Rigidbody>().useGravity = false;
            break;

        case eSpecialMode.ESM_PINGPONG:
            GetComponent<ClampVelocity>().enabled = false;
            GetComponent<Collider>().material = ball_Bouncy;
            specialPingPongFX.enableEmission = true;
            GetComponent<Rigidbody>().useGravity = false;
            specialFireball.gameObject.SetActive(true);
            specialFireball.SetTrigger("On");
            break;
        }
        // Every accepted change, a repeat of the current mode included, restarts specialTime.
        specialMode = set;
        specialTime = 0;
        return true;
    }

    public bool BallActive()
    {
        return ballActive;
    }

    public void SetGoal(bool set)
    {
        // ballActive is the inverse of the goal flag. A goal also spawns the goal effect, rotated
        // 180 degrees about z when the ball is at x 0 or less.
        ballActive = !set;
        if (set)
        {
            FXManager.sInst.ShowFX(FXManager.eFX.EFX_GOAL, transform.position, transform.position.x > 0 ? Quaternion.identity : Quaternion.Euler(0,0,180), 1);
        }
    }

    public void Init()
    {
        ballSettings = GetComponent<BallSettings>();
        // Writes the bounciness, clamped to 0..1, into the referenced ball_Normal material itself,
        // then scales the ball uniformly by ballScale.
        ball_Normal.bounciness = Mathf.Clamp01(ballSettings.ballBounciness);
        transform.localScale = new Vector3(ballSettings.ballScale, ballSettings.ballScale, ballSettings.ballScale);
    }

    public void Reset()
    {
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        SetGoal(false);
        // Reset forces the special off, hides the fireball, empties the list of nearby rigidbodies
        // and sets lastPlayerHit to -1, so the next kick starts possession tracking afresh.
        SetSpecial(eSpecialMode.ESM_OFF, true);
        GetComponent<Collider>().material = ball_Normal;
        specialFireball.gameObject.SetActive(false);
        ballActive = true;
        physObjects.Clear();
        lastPlayerHit = -1;
    }



    /// <summary>
    /// Rigidbodies now overlapping the ball's trigger, added by OnTriggerEnter and removed by
    /// OnTriggerExit; only these are pushed when a special ball hits something.
    /// </summary>
    private List<GameObject> physObjects = new List<GameObject>();
    public void OnCollisionEnter(Collision collision)
    {
        if (specialMode != eSpecialMode.ESM_OFF)
        {
            // Handle the special shots
            foreach (GameObject go in physObjects)
            {
                Vector3 posDiff = go.transform.position - transform.position;
                float mag = posDiff.magnitude;
                if (mag < 0.0001f){mag = 0.0001f;}
                // The push falls off as the inverse of distance, with the distance floored at
                // 0.0001 so it never divides by zero. For example, strength 10 at 2 units gives a
                // force of 5 along the line from ball to object.
                mag = 1 / mag;
                go.GetComponent<Rigidbody>().AddForce(posDiff.normalized * explosionStrength * mag);
            }
        }

        // Handle bounce sounds, and checking for last hit surface to prevent reset point farming
        float soundVol = Mathf.Clamp01(collision.relativeVelocity.magnitude * impactSoundLevel);
        // Each contact plays two sounds. The first is the struck object's SoundSet sound, or a
        // default floor sound. The second is the ball's own SoundSet sound, or a default kick
        // sound. Both play at relative speed times impactSoundLevel, clamped to 0..1.
        if (collision.gameObject.GetComponent<SoundSet>() != null)
        {
            SoundManager.sInst.PlaySound(collision.gameObject.GetComponent<SoundSet>().GetSound(), soundVol, 2);
        }
        else
        {
            SoundManager.sInst.PlaySound("floor_impact_standard", soundVol, 2);
        }
        if (GetComponent<SoundSet>() != null)
        {
            SoundManager.sInst.PlaySound(GetComponent<SoundSet>().GetSound(), soundVol, 2);
        }
        else
        {
            SoundManager.sInst.PlaySound("kick_standard", soundVol, 2);
        }

        // Any contact that is not Floor-tagged counts as a wall hit for the last kicker. A floor
        // contact ends that player's combo through LogFloorHit.
        if (collision.gameObject.CompareTag("Floor"))
        {
            floorWasLastHit = true;
            if (lastPlayerHit != -1)
            {
                AimGameManager.sInst.players[lastPlayerHit].comboLogger.LogFloorHit();
            }
        }
        else 
        {
            if (lastPlayerHit != -1)
            {
                AimGameManager.sInst.players[lastPlayerHit].comboLogger.LogWallHit();
            }
        }

        // Every collision asks, unforced, to end the special, which ends goal-fire but leaves
        // ping-pong running.
        SetSpecial(eSpecialMode.ESM_OFF);
    }

    public void OnTriggerEnter(Collider other)
    {
        // Only objects with a Rigidbody are tracked.
        if (other.gameObject.GetComponent<Rigidbody>() != null)
        {
            physObjects.Add(other.gameObject);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (physObjects.Contains(other.gameObject))
        {
            physObjects.Remove(other.gameObject);
        }
    }
}
