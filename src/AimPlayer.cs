/*
 * Drives one player's character in a ball game. It spawns the character rig, reads this player's
 * FingerDrag buttons each frame, moves and jumps the character, and finds which of three rig
 * joints is nearest the ball. It then kicks the ball from that joint, with a strength set by
 * distance, a held charge or a full special bar. Update runs either the input path or a
 * time-frozen special-release pause, then the HUD and the deferred win animation; FixedUpdate
 * damps sideways speed, and LateUpdate pushes animated joints out along the last shot. InitPlayer
 * must run before the per-frame methods, since it creates the rig and joint references they use.
 */
using UnityEngine;
using UnityEngine.UI;

public class AimPlayer : MonoBehaviour
{
    /// <summary>
    /// Sizes keyDownTime and keyHeld, giving one slot for each key index from 0 to 2.
    /// </summary>
    private const int MAX_KEYS = 3;

    /// <summary>
    /// Airborne phase of the character. Jump moves OFF or HOP to SINGLE_JUMP and SINGLE_JUMP to
    /// DOUBLE_JUMP, SmallJump sets HOP and Dash sets DASH. Only UpdateMotion's landing check
    /// returns it to OFF. EJS_NUM is a count, not a state.
    /// </summary>
    public enum eJumpState
    {
        EJS_OFF = 0,
        EJS_SINGLE_JUMP,
        EJS_DOUBLE_JUMP,
        EJS_HOP,
        EJS_DASH,
        EJS_NUM
    };
    /// <summary>
    /// 0 or 1. Selects this player's block of FingerDrag buttons (playerNo * numButtons + n), the
    /// opponent's goal target (1 - playerNo), the rig flip and the mirrored x of the animation
    /// Speed and the joint offsets.
    /// </summary>
    public int          playerNo;

    /// <summary>
    /// Special applied to the ball by FireSpecialShoot; GOALFIRE and PINGPONG get extra handling
    /// there, and any other mode only gets SetSpecial.
    /// </summary>
    public BallManager.eSpecialMode specialMode = BallManager.eSpecialMode.ESM_PINGPONG;

    /// <summary>
    /// Rig bones found from aimPointsOnRig; the aim zone frames are reparented under them.
    /// </summary>
    public Transform[]  jointNode = new Transform[3];
    /// <summary>
    /// Rig bones found from animAimPointsOnRig; UpdateJoint offsets these, and FireJoint centres
    /// its flash between one of them and the ball.
    /// </summary>
    public Transform[]  animJointNode = new Transform[3];

    /// <summary>
    /// Bone names searched under the spawned rig, one per joint index. The two name arrays and
    /// jointHitAnimName are parallel, so index i means the same joint in each.
    /// </summary>
    public static string[] aimPointsOnRig = new string[] {"Neck_Control", "Ankle_BL_CTRL", "Ankle_FR_CTRL"};
    public static string[] animAimPointsOnRig = new string[] { "Neck_Control", "Ankle_BR_CTRL", "Ankle_FL_CTRL" };
    /// <summary>
    /// Animator states cross-faded by FireJoint, indexed by joint.
    /// </summary>
    public string[]     jointHitAnimName = new string[] { "Llama_Header", "llama_Back_Leg_Kick", "llama_Front_Leg_Kick" };

    /// <summary>
    /// Horizontal speed set while a move button is held; FixedUpdate then decays it.
    /// </summary>
    public float        moveSpeed;
    public float        minKickStrength = 30;
    public float        maxKickStrength = 60;
    public float        smallJumpSpeed = 2.0f;
    public float        smallJumpMove = 2.0f;
    public float        dashJumpSpeed = 2.0f;
    public float        dashMove = 12.0f;
    public float        dashSlowdown = 0.95f;
    public MoveLimits   moveLimits;
    public Transform[]  aimZoneFrames;
    /// <summary>
    /// Filled in InitCharacter from the first child of each aim zone frame. BallTrackingV2 loops
    /// over it and writes jointLook[i], which has three entries, so three frames are expected.
    /// </summary>
    AimZone[]           aimZones;
    public GameObject   puppetRoot;
    public LineRenderer arrow;
    public Kicker[]     kicker;
    public GameObject[] buttonArrows;
    public float[]      keyDownTime = new float[MAX_KEYS];
    public bool[]       keyHeld = new bool[MAX_KEYS];
    public ParticleSystem hitFlash;
    public GameObject   specialReleaseFX;
    public PlayerHUD    hud;
    /// <summary>
    /// Ball position minus each aim zone position. BallTrackingV2 refreshes it only while the ball
    /// is active and non-kinematic; FireJoint uses it for the shot direction and length.
    /// </summary>
    public Vector3[]    jointLook = new Vector3[3];
    public int          characterIdx;

    public float walkAnimScale = 0.2f;
    public float walkSoundThreshold = 2;

    public float gravity;
    /// <summary>
    /// Shown truncated to an int by SetScore.
    /// </summary>
    public float score;

    public int          collected;
    public TextAccessor scoreText;

    public int          jumpsTotal;
    public int          specialsGained;
    public int          specialsUsed;
    public int          specialsWasted;
    /// <summary>
    /// Special meter from 0 to 1. AddSpecial clamps it to exactly 1.0, which lets ShootBall and
    /// EndShotV2 test for a full bar with ==.
    /// </summary>
    float               specialBar;
    /// <summary>
    /// Sum of every AddSpecial amount, never clamped, and reset only by a full Reset.
    /// </summary>
    public float        specialBarTotal;

    public ComboLogger  comboLogger;

    /// <summary>
    /// Aim zone index chosen for the next kick, or -1 when the ball is out of arrow range or not in
    /// play.
    /// </summary>
    int nearestHitNode = -1;
    /// <summary>
    /// Aim zone truly nearest the ball, ignoring the multiplayer angle filter; used only for the
    /// miss animation.
    /// </summary>
    int nearestMissHitNode = -1;

    Vector3 startPosition;
    /// <summary>
    /// Set equal to startPosition in InitPlayer; Reset picks between the two by game mode.
    /// </summary>
    Vector3 startPositionSolo;
    Quaternion startRotation;

    /// <summary>
    /// Per-joint shot progress: FireJoint sets it to 1, UpdateJoint counts it down to 0, and 0
    /// means idle.
    /// </summary>
    float[] currJointShotTime = new float[3];
    Vector3[] jointShotDir = new Vector3[3];
    float[] jointShotLength = new float[3];

    // Components
    public GameObject   __llama;

    public GameObject llamaPrefab;

    public bool         initialised;
    public string       currentCostume;

    int                 aiming;
    eJumpState          jumping;
    /// <summary>
    /// True from a jump until the vertical velocity first goes negative.
    /// </summary>
    bool                jumpingUp;
    Vector3             vel;
    /// <summary>
    /// Time.time when the charge began. Reset and EndShotV2 park it far in the future, so the
    /// elapsed time is negative and the charge fractions clamp to 0.
    /// </summary>
    float               chargeShotStartTime;
    bool                chargeShotActive;
    /// <summary>
    /// Set once a special has been fired and the ball is spending it. UpdateHUD clears it, together
    /// with chargeShotActive, when RemainingSpecial reaches 0.
    /// </summary>
    bool                chargeReleasing;

    //////////////////////////////////////////////////////////////////////////
    // Game Manager Interface                                               //
    //////////////////////////////////////////////////////////////////////////

    private void Awake()
    {
        // Sized before InitCharacter fills it. InitCharacter indexes aimZoneFrames by the three
        // rig names, so fewer than three frames would fail there.
        aimZones = new AimZone[aimZoneFrames.Length];
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        Global.DebugLog("HERE");
    }

    public void InitPlayer()
    {
        // Only x comes from the start marker; y and z keep the scene placement, and y becomes the
        // ground height that UpdateMotion lands on.
        Vector3 pos = transform.position;
        pos.x = moveLimits.playerStartPos.position.x;
        gameObject.SetActive(true);

        transform.position = pos;
        startPosition = transform.position;
        startRotation = transform.rotation;
        // Solo and multiplayer start at the same point here; Reset chooses between the two by
        // mode.
        startPositionSolo = startPosition;

        // Creates the rig on the first call only; later calls leave it in place and skip
        // Reset(true).
        InitCharacter();

        // Forced starts skip character selection by choosing index 0, 1 or 2; Random.Range with
        // int bounds excludes the upper bound.
        if (AimGameManager.sInst.forceGameStart)
        {
            // Pick a character idx
            SelectCharacter(Random.Range(0, 3));
        }

        // Set costume
        if (currentCostume != string.Empty)
        {
            // Loads the costume prefab from a Resources path built from its name, spawns a copy
            // and hands its CostumeSet to the rig's CostumeManager.
            GameObject go = Instantiate(Resources.Load("Items/" + currentCostume) as GameObject);
            // Appending the frame number makes each spawned copy's name distinct.
            go.name += Time.frameCount;
            __llama.GetComponent<CostumeManager>().SetCostume(go.GetComponent<CostumeSet>());
        }
        else
        {
            // An empty name passes null, so the rig is shown without a costume.
            __llama.GetComponent<CostumeManager>().SetCostume(null);
            Global.DebugLog("No costume selected");
        }
    }

    /// <summary>
    /// Spawns the rig from llamaPrefab once, scales it uniformly and binds each joint index to its
    /// rig bones. A missing bone logs a warning and leaves initialised false, but the loop goes on
    /// so the other joints still bind; the asserts then report any unbound hit joints.
    /// </summary>
    public void InitCharacter()
    {
	    // Create the rigs
        if (__llama == null)
        {
            __llama = Instantiate(llamaPrefab);
            __llama.transform.SetParent(transform, false);
            __llama.transform.localPosition = Vector3.zero;
            __llama.transform.localScale = new Vector3(Settings.sInst.llamasSize, Settings.sInst.llamasSize, Settings.sInst.llamasSize);
            __llama.SetActive(true);

            initialised = true;
            // Get the correct aim zones
            for (int i = 0; i < aimPointsOnRig.Length; i++)
            {
                Transform trans = Global.FindChildRecursively(__llama.transform, aimPointsOnRig[i]);
                if (trans != null)
                {
                    // Reparenting with worldPositionStays false and zeroing the local position
                    // puts the aim zone exactly on the bone, so it follows the animation.
                    aimZoneFrames[i].SetParent(trans.transform, false);
                    aimZoneFrames[i].transform.localPosition = Vector3.zero;
                    aimZones[i] = aimZoneFrames[i].GetChild(0).GetComponent<AimZone>();
                    jointNode[i] = trans;
                }
                else
                {
                    Global.DebugLogWarning("Failed to find rig point: " + aimPointsOnRig[i]);
                    initialised = false;
                }

                trans = Global.FindChildRecursively(__llama.transform, animAimPointsOnRig[i]);
                if (trans != null)
                {
                    animJointNode[i] = trans;
                }
                else
                {
                    Global.DebugLogWarning("Failed to find rig point: " + animAimPointsOnRig[i]);
                    initialised = false;
                }
            }

            // Flip it?
            puppetRoot = Global.FindChildRecursively(__llama.transform, "Global_CTRL").gameObject;
            // Player 1's rig is mirrored; for that player UpdateJoint and the Speed parameter
            // negate x to match.
            puppetRoot.GetComponent<Puppet2D_GlobalControl>().flip = playerNo == 1;

            // Must come after the rig exists, because Reset drives its Animator.
            Reset(true);

            Global.Assert(jointNode[0] != null, "Failed to find Joint 0 (" + playerNo + ")");
            Global.Assert(jointNode[1] != null, "Failed to find Joint 1 (" + playerNo + ")");
            Global.Assert(jointNode[2] != null, "Failed to find Joint 2 (" + playerNo + ")");
        }
    }

    public void SelectCharacter(int newCharacterIdx)
    {
        characterIdx = newCharacterIdx;

        Global.DebugLog("Selected " + newCharacterIdx + " for player " + (playerNo + 1));
    }

    /// <summary>
    /// Applies the selected character's texture, or null when clear is true, to the first material
    /// of every skinned renderer on the rig, inactive children included. Renderer.materials returns
    /// per-renderer material instances, so other objects sharing the material asset keep their
    /// texture.
    /// </summary>
    public void SetMaterial(bool clear)
    {
        // Apply the texture to the appropriate renderers
        Texture newTexture = clear ? null : AimGameManager.sInst.GetLlamaTexture(characterIdx);
        SkinnedMeshRenderer[] renderers = __llama.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);

        Global.DebugLogWarning("Setting Llama[" + playerNo + "] texture: " + newTexture);

        foreach (SkinnedMeshRenderer r in renderers)
        {
            r.materials[0].SetTexture("_MainTex", newTexture);
        }
    }

    /// <summary>
    /// Same texture swap as SetMaterial, for any rig object and without needing a player instance.
    /// </summary>
    public static void SetLlamaMaterial(GameObject llama, int characterIdx, bool clear)
    {
        // Apply the texture to the appropriate renderers
        Texture newTexture = clear ? null : AimGameManager.sInst.GetLlamaTexture(characterIdx);
        SkinnedMeshRenderer[] renderers = llama.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);

        Global.DebugLogWarning("Setting Llama[" + llama.name + "] texture: " + newTexture);

        foreach (SkinnedMeshRenderer r in renderers)
        {
            r.materials[0].SetTexture("_MainTex", newTexture);
        }
    }

    /// <summary>
    /// Calling Update(0) right after Play applies the idle pose in the same frame instead of
    /// waiting for the next Animator tick.
    /// </summary>
    public void ClosePlayer()
    {
        __llama.GetComponent<Animator>().Play("Llamas_Idle");
        __llama.GetComponent<Animator>().Update(0);
        SetMaterial(true);
    }

    /// <summary>
    /// Returns the player to its start pose and clears motion, charge, release and per-round
    /// counters. With full true it also empties the special bar and resets the score: to 0 in
    /// multiplayer, or to soloRoundStartTime with collected cleared in solo. A partial reset keeps
    /// the bar and score but still zeroes jumpsTotal and the special counters.
    /// </summary>
    public void Reset(bool full)
    {
        if (AimGameManager.sInst.gameMode == AimGameManager.eGameMode.EGM_MULTIPLAYER)
        {
            transform.position = startPosition;
        }
        else
        {
            transform.position = startPositionSolo;
        }

        transform.rotation = startRotation;
        aiming = -1;

        vel = Vector3.zero;
        nearestHitNode = -1;
        // Far-future sentinel: the elapsed charge time stays negative until StartChargeShot sets a
        // real start.
        chargeShotStartTime = 1e+19f;
        chargeShotActive = chargeReleasing = false;
        winStateWaiting = false;
        specialRelease = false;
        jumpsTotal = 0;
        specialsGained = 0;
        specialsUsed = 0;
        specialsWasted = 0;
        comboLogger.Init(playerNo, full);
        // Zeroes the animator parameters that UpdateMotion and ButtonHandler drive, and clears the
        // win and loss flags that UpdateWinState sets.
        __llama.GetComponent<Animator>().SetFloat("Speed", 0.0f);
        __llama.GetComponent<Animator>().SetFloat("VerticalVel", 0.0f);
        __llama.GetComponent<Animator>().SetTrigger("JumpEnd");
        __llama.GetComponent<Animator>().SetBool("Jumping", false);
        __llama.GetComponent<Animator>().SetBool("PlayerWon", false);
        __llama.GetComponent<Animator>().SetBool("PlayerLost", false);

        if (full)
        {
            specialBar = 0;
            specialBarTotal = 0;
            if (AimGameManager.sInst.gameMode == AimGameManager.eGameMode.EGM_MULTIPLAYER)
            {
                SetScore(0, false);
            }
            else
            {
                SetScore(Settings.sInst.soloRoundStartTime, false);
                AimGameManager.sInst.SetCollected(0, false);
            }
        }

        // After a partial reset the HUD shows the kept bar; after a full one it shows 0.
        hud.SetFill(specialBar);
        hud.SetCharge(0);
        hud.Reset();
    }

    // Update is called once per frame
    void Update ()
    {
        // During a special release time is frozen and input is skipped, so EndShotV2 can't run
        // again before FireSpecialShoot sets chargeReleasing.
        if (specialRelease)
        {
            SpecialReleaseUpdate();
        }
        else
        {
            ButtonHandler();
        }
        UpdateHUD();
        UpdateWinState();
    }

    public void LateUpdate()
    {
        // Runs after the Animator has written this frame's pose, so the shot offsets sit on top of
        // the animation.
        UpdateJoint();
    }

    /// <summary>
    /// Starts a push of animation joint idx toward the ball. The direction comes from jointLook
    /// with z dropped, and length = clamp(|jointLook| * jointHitScale, minJointLength,
    /// maxJointLength). Example: an offset of 3 with scale 0.5 and limits 1 to 2 gives 1.5; the
    /// same offset with scale 1 clamps to 2.
    /// </summary>
    public void FireJoint(int idx, bool showFX = true)
    {
        currJointShotTime[idx] = 1.0f;
        jointShotDir[idx] = jointLook[idx];
        jointShotDir[idx].z = 0;
        float len = jointShotDir[idx].magnitude;
        jointShotLength[idx] = Mathf.Clamp(len * AimGameManager.sInst.jointHitScale[idx], AimGameManager.sInst.minJointLength[idx], AimGameManager.sInst.maxJointLength[idx]);
        jointShotDir[idx] = jointShotDir[idx].normalized;

        // Plays the joint's kick animation alongside the offset motion.
        __llama.GetComponent<Animator>().CrossFade(jointHitAnimName[idx], 0.1f);
        Global.DebugLog("Shot[" + idx + "]: length= " + len + "   converted to= " + jointShotLength[idx] + "  Dir: " + jointShotDir[idx]);

        // Add a hit flash!
        Vector3 pos = (AimGameManager.sInst.ball.transform.position + animJointNode[idx].position) * 0.5f;
        // The flash sits halfway between the ball and the animated joint, and its scale grows with
        // the joint-to-ball distance: len * 0.5 / arrowMaxLength + 0.25. So len equal to
        // arrowMaxLength gives 0.75, and len 0 gives 0.25.
        if (showFX)
        {
            FXManager.sInst.ShowFX(FXManager.eFX.EFX_MEDIUM_IMPACT, pos, Quaternion.Euler(0, 0, Random.Range(0, 360)), (len * 0.5f / Settings.sInst.arrowMaxLength) + 0.25f);
        }
    }

    /// <summary>
    /// Each frame, adds to every active animation joint an offset along its shot direction. The
    /// offset is shaped by headShotAnim at elapsed progress 1 - t and multiplied again by t, so the
    /// push fades out as t falls to 0.
    /// </summary>
    private void UpdateJoint()
    {
        for (int i = 0; i < 3; ++i)
        {
            if (currJointShotTime[i] > 0)
            {
                Vector3 pos = jointShotDir[i] * jointShotLength[i] * AimGameManager.sInst.headShotAnim.Evaluate(1.0f - currJointShotTime[i]);

                if (playerNo == 1)
                {
                    // Mirrors the push for player 1's flipped rig.
                    pos.x = -pos.x;
                }

                animJointNode[i].localPosition += pos * currJointShotTime[i];

                // t falls at jointShotSpeed per second, so with a speed of 4 a shot lasts 0.25 s.
                currJointShotTime[i] -= Time.deltaTime * AimGameManager.sInst.jointShotSpeed[i];

                // Clamping to 0 keeps the slot idle instead of leaving it negative.
                if (currJointShotTime[i] <= 0.0f)
                {
                    currJointShotTime[i] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Per-frame input for this player's buttons at index playerNo * numButtons + n: n = 0 moves
    /// toward -x, 1 toward +x, 2 kicks and 3 jumps. It tracks the ball first, then handles jump,
    /// horizontal velocity, double-tap dashes, motion, and the kick or charge release. Finally it
    /// writes the clamped position straight to the Rigidbody and zeroes its velocity.
    /// </summary>
    void ButtonHandler()
    {
        // Get the current pos
        // Do any movements HERE

        Vector3 pos = transform.position;
        Vector3 initialPos = transform.position;

        // Must run before ShootBall or EndShotV2 below, which read nearestHitNode.
        BallTrackingV2();

        // Up initiates jump
        if ((FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 0) == FingerDrag.eButtonStates.EBS_BEGAN && FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 1) == FingerDrag.eButtonStates.EBS_MOVING) ||
            (FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 1) == FingerDrag.eButtonStates.EBS_BEGAN && FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 0) == FingerDrag.eButtonStates.EBS_MOVING) ||
            (FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 1) == FingerDrag.eButtonStates.EBS_BEGAN && FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 0) == FingerDrag.eButtonStates.EBS_BEGAN) ||
            FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 3) == FingerDrag.eButtonStates.EBS_BEGAN)
        {
            // Jump triggers when both move buttons are pressed together (one starting while the
            // other is held, or both starting this frame), or when button 3 starts.
            Jump();
        }

        if (jumping != eJumpState.EJS_OFF)
        {
            // Airborne steering: holding both directions sums to 0 and leaves vel.x as it was, as
            // does holding neither; FixedUpdate then decays it.
            float newHorVel = 0;
            // allow left / right movement
            if (FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 0) == FingerDrag.eButtonStates.EBS_BEGAN ||
                FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 0) == FingerDrag.eButtonStates.EBS_MOVING)
            {
                newHorVel += -moveSpeed;
            }
            if (FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 1) == FingerDrag.eButtonStates.EBS_BEGAN ||
                FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 1) == FingerDrag.eButtonStates.EBS_MOVING)
            {
                newHorVel += moveSpeed;
            }

            if (newHorVel != 0)
            {
                vel.x = newHorVel;
            }
        }
        else
        {
            // On the ground hv is -1, 0 or 1 and scales moveSpeed; 0 keeps the current vel.x for
            // FixedUpdate to decay.
            float hv = 0;
            // Horizontal movement
            if (FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 0) == FingerDrag.eButtonStates.EBS_BEGAN ||
            FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 0) == FingerDrag.eButtonStates.EBS_MOVING)
            {
                hv--;
            }

            if (FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 1) == FingerDrag.eButtonStates.EBS_BEGAN ||
                FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 1) == FingerDrag.eButtonStates.EBS_MOVING)
            {
                hv++;
            }

            if (hv != 0)
            {
                vel.x = hv * moveSpeed;
            }
        }

        // Check doubletaps!
        if (jumping != eJumpState.EJS_SINGLE_JUMP && jumping != eJumpState.EJS_DOUBLE_JUMP)
        {
            // Check forward dashing!
            if (FingerDrag.sInst.buttonUpTimeHistory[playerNo * FingerDrag.numButtons, 1] != 0)
            {
                // Dashes are checked only on the ground, during a hop or during a dash. This one
                // fires when button 0 has just been released and its two recorded release times
                // (slots 0 and 1) are no more than doubleTapTime apart. Both times are then
                // zeroed, so the next dash needs a fresh pair of releases.
                if (FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 0) == FingerDrag.eButtonStates.EBS_ENDED)
                {
                    if (FingerDrag.sInst.buttonUpTimeHistory[playerNo * FingerDrag.numButtons, 0] - FingerDrag.sInst.buttonUpTimeHistory[playerNo * FingerDrag.numButtons, 1] <= Settings.sInst.doubleTapTime)
                    {
                        Dash(true);
                        FingerDrag.sInst.buttonUpTimeHistory[playerNo * FingerDrag.numButtons, 1] = 0;
                        FingerDrag.sInst.buttonUpTimeHistory[playerNo * FingerDrag.numButtons, 0] = 0;
                    }
                }
            }

            // Check backward dashing!
            if (FingerDrag.sInst.buttonUpTimeHistory[playerNo * FingerDrag.numButtons + 1, 0] != 0)
            {
                // Same double-tap test on button 1, dashing toward +x.
                if (FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 1) == FingerDrag.eButtonStates.EBS_ENDED)
                {
                    if (FingerDrag.sInst.buttonUpTimeHistory[playerNo * FingerDrag.numButtons + 1, 0] - FingerDrag.sInst.buttonUpTimeHistory[playerNo * FingerDrag.numButtons + 1, 1] <= Settings.sInst.doubleTapTime)
                    {
                        Dash(false);
                        FingerDrag.sInst.buttonUpTimeHistory[playerNo * FingerDrag.numButtons + 1, 1] = 0;
                        FingerDrag.sInst.buttonUpTimeHistory[playerNo * FingerDrag.numButtons + 1, 0] = 0;
                    }
                }
            }
        }

        // Perform movement
        UpdateMotion(ref pos);
        
        // A new press of button 2 kicks at once, or starts a charge in charge-shot mode or with a
        // full special bar.
        if (FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 2) == FingerDrag.eButtonStates.EBS_BEGAN)
        {
            ShootBall();
        }
        // Two methods
        // 1. On touch start a timer, when held long enough release the shot
        // 2. When let go look at time start timer; release once time has been released

        else if (AimGameManager.sInst.useChargeShot || AimGameManager.sInst.useSpecialBar)
        {
            // Any state other than held ends a running charge; chargeReleasing stops this from
            // firing again while a special is already draining.
            if (FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 2) != FingerDrag.eButtonStates.EBS_MOVING)
            {
                if (chargeShotActive && !chargeReleasing)
                {
                    // Fire!
                    EndShotV2();
                }
            }
        }

        // Clamp horizontal position
        pos.x = Mathf.Clamp(pos.x, moveLimits.playerLimitsLeft.position.x, moveLimits.playerLimitsRight.position.x);

        // Update the actual position (we do this manually to not flip body because of physics interactions)
        GetComponent<Rigidbody>().position = pos;

        // Remove any physics velocity and rotation so we can control ourselves
        GetComponent<Rigidbody>().velocity = Vector3.zero;

		// Animation
		__llama.GetComponent<Animator>().SetFloat("Speed", ((playerNo == 0) ? vel.x : -vel.x) * walkAnimScale);
    }

    /// <summary>
    /// Starts a single jump from the ground or a hop, scaled by the level's jump multiplier, or a
    /// double jump from a single jump using jumpStrengthSecond unscaled. Calls during a double jump
    /// or a dash do nothing. Each accepted jump counts toward jumpsTotal.
    /// </summary>
    private void Jump()
    {
        if (jumping == eJumpState.EJS_OFF || jumping == eJumpState.EJS_HOP)
        {
            jumping = eJumpState.EJS_SINGLE_JUMP;

            vel.y = Settings.sInst.jumpStrength * AimGameManager.sInst.levelData.playerJumpMultiplier;

            jumpingUp = vel.y >= 0;

            __llama.GetComponent<Animator>().SetTrigger("JumpStart");
            __llama.GetComponent<Animator>().SetBool("Jumping", true);
            FXManager.sInst.ShowFX(FXManager.eFX.EFX_JUMP, transform.position, Quaternion.identity, 1.0f);
            jumpsTotal++;
        }
        else if (jumping == eJumpState.EJS_SINGLE_JUMP)
        {
            jumping = eJumpState.EJS_DOUBLE_JUMP;

            vel.y = Settings.sInst.jumpStrengthSecond;

            jumpingUp = vel.y >= 0;
            FXManager.sInst.ShowFX(FXManager.eFX.EFX_JUMP, transform.position, Quaternion.identity, 1.0f);
            jumpsTotal++;
        }
    }

    /// <summary>
    /// Plays a random one of three jump clips for character index 0, 1 or 2; any other index plays
    /// nothing.
    /// </summary>
    void JumpSound()
    {
        switch (characterIdx)
        {
            case 0:
                SoundManager.sInst.PlayRandomSound(new string[] { "Hector_jump_1", "Hector_jump_2", "Hector_jump_3" });
                break;

            case 1:
                SoundManager.sInst.PlayRandomSound(new string[] { "Fernando_jump_1", "Fernando_jump_2", "Fernando_jump_3" });
                break;

            case 2:
                SoundManager.sInst.PlayRandomSound(new string[] { "Raul_jump_1", "Raul_jump_2", "Raul_jump_3" });
                break;
        }
    }

    /// <summary>
    /// Plays the win or own-goal clip for the character index; any other index plays nothing.
    /// </summary>
    void GoalSound(bool ownGoal)
    {
        switch (characterIdx)
        {
            case 0:
                SoundManager.sInst.PlaySound(!ownGoal ? "Hector_win" : "Hector_own_goal");
                break;

            case 1:
                SoundManager.sInst.PlaySound(!ownGoal ? "Fernando_win" : "Fernando_own_goal");
                break;

            case 2:
                SoundManager.sInst.PlaySound(!ownGoal ? "Raul_win" : "Raul_own_goal");
                break;
        }
    }

    void SuperShotSound()
    {
        switch (characterIdx)
        {
            case 0:
                SoundManager.sInst.PlaySound("Hector_super_shot");
                break;

            case 1:
                SoundManager.sInst.PlaySound("Fernando_super_shot");
                break;

            case 2:
                SoundManager.sInst.PlaySound("Raul_super_shot");
                break;
        }
    }

    /// <summary>
    /// Counts only button-driven jumps; the combo log treats hops and dashes as grounded.
    /// </summary>
    bool IsJumping()
    {
        return (jumping == eJumpState.EJS_SINGLE_JUMP || jumping == eJumpState.EJS_DOUBLE_JUMP);
    }

    /// <summary>
    /// Hop used after a special kick; jumpLeft true sends it toward -x. Its speeds come from the
    /// inspector fields, not from Settings.
    /// </summary>
    void SmallJump(bool jumpLeft)
    {
        jumping = eJumpState.EJS_HOP;

        if (jumpLeft)
        {
            vel.y = smallJumpSpeed;
            vel.x = -smallJumpMove;
        }
        else
        {
            vel.y = smallJumpSpeed;
            vel.x = smallJumpMove;
        }
    }

    /// <summary>
    /// Starts a dash with Settings speeds unless one is already running. It lasts until
    /// UpdateMotion lands the player, slowing by dashSlowdownLerp each physics step. The sound is
    /// chosen by side: for player 0 a move toward -x plays the backward clip, and for player 1 it
    /// plays the forward one.
    /// </summary>
    void Dash(bool jumpLeft)
    {
        if (jumping != eJumpState.EJS_DASH)
        {
            jumping = eJumpState.EJS_DASH;
            if (jumpLeft)
            {
                vel.y = Settings.sInst.dashJumpSpeed;
                vel.x = -Settings.sInst.dashSpeed;

                SoundManager.sInst.PlaySound((playerNo == 0) ? "Dash_backward" : "Dash_forward");
            }
            else
            {
                vel.y = Settings.sInst.dashJumpSpeed;
                vel.x = Settings.sInst.dashSpeed;

                SoundManager.sInst.PlaySound((playerNo == 1) ? "Dash_backward" : "Dash_forward");
            }
        }
    }

    /// <summary>
    /// Advances pos by vel for this frame and, unless grounded, applies gravity and lands the
    /// player at startPosition.y. vel.x always moves pos, so ground walking also goes through here.
    /// </summary>
    void UpdateMotion(ref Vector3 pos)
    {
        __llama.GetComponent<Animator>().SetFloat("VerticalVel", vel.y);

        pos.x += vel.x * Time.deltaTime;

        switch (jumping)
        {
            case eJumpState.EJS_OFF:
                break;

            // Gravity scales with the level's gravity relative to -7: a level value of -14 doubles
            // llamasGravity and -3.5 halves it, and playerGravityMultiplier scales it again.
            default:
                // use the default gravity value of -7 to judge the modifier  
                float grav = Settings.sInst.llamasGravity * (AimGameManager.sInst.levelData.gravity / -7.0f) * AimGameManager.sInst.levelData.playerGravityMultiplier;
                // Apply gravity 
                vel.y += grav * Time.deltaTime;

                // Vertical movement
                pos.y += vel.y * Time.deltaTime;

                // Check for ground
                if (pos.y < startPosition.y)
                {
                    // Landing is held back while the special flip animation plays. The player
                    // stays at floor height but keeps its jump state and vertical speed until the
                    // flip state ends.
                    pos.y = startPosition.y;
                    AnimatorStateInfo state = __llama.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
                    if (!state.IsName("Llama_Special_Flip"))
                    {
                        vel.y = 0;
                        jumping = eJumpState.EJS_OFF;
                        __llama.GetComponent<Animator>().SetTrigger("JumpEnd");
                        __llama.GetComponent<Animator>().SetBool("Jumping", false);
                    }
                }

                // Marks the apex; jumpingUp stays false until the next jump.
                if (vel.y < 0 && jumpingUp)
                {
                    jumpingUp = false;
                }
                break;
        }
    }

    /// <summary>
    /// Sideways speed decays by a factor each physics step, and a dash uses its own factor;
    /// vertical speed is left to UpdateMotion. Example: a factor of 0.9 drops 10 to 8.1 after two
    /// steps.
    /// </summary>
    void FixedUpdate()
    {
        if (jumping == eJumpState.EJS_DASH)
        {
            vel.x = vel.x * Settings.sInst.dashSlowdownLerp;
        }
        else
        {
            vel.x = vel.x * Settings.sInst.sidewaysDampenLerp;
        }
    }

    /// <summary>
    /// Finds the aim zone nearest the ball and records each zone's offset to it. Distances start at
    /// 1e9, so the first zone always wins the comparison. Nothing is searched while the ball is
    /// inactive or kinematic, so both indices stay -1.
    /// </summary>
    void BallTrackingV2()
    {
        float nearestDistance = 1000000000;
        float nearestMissDistance = 1000000000;
        nearestHitNode = -1;
        nearestMissHitNode = -1;
        if (AimGameManager.sInst.ball.activeSelf && AimGameManager.sInst.ball.GetComponent<Rigidbody>().isKinematic == false)
        {
            for (int i = 0; i < aimZones.Length; i++)
            {
                // Is the ball within our specified look at angle?
                Vector3 diff = AimGameManager.sInst.ball.transform.position - aimZones[i].transform.position;
                // Angle of the ball as seen from the zone, in degrees from -180 to 180, with 0
                // pointing along +x.
                float dir = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
                float dist = diff.magnitude;
                float missDist = dist;
                switch (AimGameManager.sInst.gameMode)
                {
                    case AimGameManager.eGameMode.EGM_MULTIPLAYER:
                        // In multiplayer the two leg zones only count for a kick when the ball is
                        // in a sector. Player 0 keeps -90 to 135 degrees; player 1 keeps the
                        // mirrored 45 to 180 and -180 to -90. Example: a ball straight toward -x
                        // of player 0's leg is at 180 degrees and is pushed out to 1e9.
                        if (i == 1 || i == 2)
                        {
                            if (playerNo == 0)
                            {
                                if (dir > 135 || dir < -90)
                                {
                                    dist = 1000000000;
                                }
                            }
                            else
                            {
                                if (dir < 45 && dir > -90)
                                {
                                    dist = 1000000000;
                                }
                            }
                        }
                        break;
                }
                {
                    if (nearestHitNode == -1 || dist < nearestDistance)
                    {
                        nearestHitNode = i;
                        nearestDistance = dist;
                    }
                }
                // The miss index uses the unfiltered distance.
                if (nearestMissHitNode == -1 || missDist < nearestMissDistance)
                {
                    nearestMissHitNode = i;
                    nearestMissDistance = missDist;
                }

                // Store the look at so we can rotate the joint in the right direction
                jointLook[i] = diff;
            }
        }

        // If we're in range then show the arrow
        if (nearestDistance < Settings.sInst.arrowMaxLength && 
            AimGameManager.sInst.ball.GetComponent<BallManager>().BallActive())
        {
            // A kick joint is kept only when it is closer than arrowMaxLength and the ball manager
            // reports the ball active; otherwise the arrow hides and nearestHitNode is cleared.
            // The arrow is drawn only if showArrows is set, but the joint stays selected either
            // way.
            arrow.gameObject.SetActive(AimGameManager.sInst.showArrows);
            Vector3 start = aimZones[nearestHitNode].transform.position;
            Vector3 end = AimGameManager.sInst.ball.transform.position;

            // Both ends share the zone's z minus 3, so the line lies in a single z plane.
            start.z = start.z - 3;
            end.z = start.z;
            // Set the line points
            Vector3 diff = end - start;
            // Arrows shorter than 1 unit are stretched to length 1 along the same direction.
            if (diff.magnitude < 1.0f)
            {
                end = start + diff.normalized;
            }

            arrow.SetPosition(0, start);
            arrow.SetPosition(1, end);
        }
        else
        {
            arrow.gameObject.SetActive(false);
            nearestHitNode = -1;
        }
    }

    /// <summary>
    /// Charge-shot mode always charges, and special-bar mode charges only with a full bar.
    /// Otherwise the kick happens now with distance-based strength (power -1).
    /// </summary>
    void ShootBall()
    {
        if(AimGameManager.sInst.useChargeShot || (AimGameManager.sInst.useSpecialBar && specialBar == 1.0f))
        {
            StartChargeShot();
        }
        else
        {
            FinalShoot(-1);
        }
    }

    /// <summary>
    /// Only the first call of a charge records the start time, so further presses can't restart it;
    /// the build sound name carries the player number.
    /// </summary>
    void StartChargeShot()
    {
        if (!chargeShotActive)
        {
            chargeShotStartTime = Time.time;
            hud.SetState(PlayerHUD.ePlayerHUDState.EPHS_CHARGING);

            SoundManager.sInst.PlaySound("Special_build" + playerNo.ToString());
            chargeShotActive = true;
        }
    }

    /// <summary>
    /// Fraction of specialChargeTime held so far, from 0 to 1. Example: specialChargeTime 2 with
    /// 1.5 s held gives 0.75.
    /// </summary>
    public float SpecialCharge()
    {
        return Mathf.Clamp01((Time.time - chargeShotStartTime) / Settings.sInst.specialChargeTime);
    }

    /// <summary>
    /// Ends a charge when the kick button is let go. In special-bar mode a full charge fires the
    /// special if a joint is in range, and otherwise empties the bar as wasted; a partial charge
    /// falls back to a normal kick. In charge-shot mode the kick strength comes from
    /// ChargeLevelStrength.
    /// </summary>
    void EndShotV2()
    {
        if (AimGameManager.sInst.useSpecialBar)
        {
            if (SpecialCharge() == 1.0f)
            {
                if (FireSpecial())
                {
                    hud.SetState(PlayerHUD.ePlayerHUDState.EPHS_CHARGE_RELEASE);
                    // chargeShotActive stays set here; UpdateHUD clears it after chargeReleasing
                    // is set and the ball's special runs out.
                    SpecialReleaseStart();
                    specialsUsed++;
                }
                else
                {
                    hud.SetState(PlayerHUD.ePlayerHUDState.EPHS_CHARGE_FAILED);
                    specialBar = 0;
                    hud.SetFill(specialBar);
                    specialsWasted++;
                }
            }
            else
            {
                SoundManager.sInst.StopSound("Special_build" + playerNo.ToString());

                // The HUD returns to the full or the filling look, depending on whether the bar is
                // still full.
                if (specialBar == 1.0f)
                {
                    hud.SetState(PlayerHUD.ePlayerHUDState.EPHS_FILLED);
                }
                else
                {
                    hud.SetState(PlayerHUD.ePlayerHUDState.EPHS_FILL);
                }

                FinalShoot(-1);
                chargeShotActive = false;
            }
            // Parks the start time far ahead, so SpecialCharge reads 0 until the next charge.
            chargeShotStartTime = 1e+09f;
            hud.SetCharge(0);
        }
        else
        {
            FinalShoot(ChargeLevelStrength());
            chargeShotStartTime = 1e+09f;
            hud.SetCharge(0);
            chargeShotActive = false;
        }
    }

    /// <summary>
    /// Charge-shot fraction of chargeTime, or 0 when no charge is running.
    /// </summary>
    public float ChargeLevel()
    {
        if (chargeShotActive)
        {
            return Mathf.Clamp01((Time.time - chargeShotStartTime) / AimGameManager.sInst.chargeTime);
        }
        return 0;
    }

    /// <summary>
    /// Linear map of ChargeLevel onto the kick strength range. Example: with min 20 and max 50, a
    /// half charge gives 35.
    /// </summary>
    public float ChargeLevelStrength()
    {
        return AimGameManager.sInst.minChargeStrength + (AimGameManager.sInst.maxChargeStrength - AimGameManager.sInst.minChargeStrength) * ChargeLevel();
    }

    /// <summary>
    /// A special fires only when a kick joint is in range.
    /// </summary>
    bool FireSpecial()
    {
        return nearestHitNode >= 0;
    }

    /// <summary>
    /// Empties the bar and, if a joint is still in range, puts the ball in specialMode. GOALFIRE
    /// sets the ball's velocity straight at the opponent's goal target in the x-y plane at
    /// specialShotStrength, with no kick. PINGPONG plays its sounds and kicks at a fixed power of
    /// 10 with the flip animation; because the special is set first, FinalShoot sees it and adds a
    /// hop.
    /// </summary>
    void FireSpecialShoot()
    {
        Global.DebugLog("Fire Special");
        specialBar = 0;
        hud.SetFill(specialBar);

        if(nearestHitNode >= 0)
        {
            // Set the ball special
            AimGameManager.sInst.ball.GetComponent<BallManager>().SetSpecial(specialMode);

            switch (specialMode)
            {
                case BallManager.eSpecialMode.ESM_GOALFIRE:
                    Vector3 dir = AimGameManager.sInst.goalTarget[1 - playerNo].transform.position - AimGameManager.sInst.ball.transform.position;
                    dir.z = 0;
                    dir = dir.normalized * AimGameManager.sInst.specialShotStrength;
                    
                    AimGameManager.sInst.ball.GetComponent<Rigidbody>().velocity = dir;
                    break;

                case BallManager.eSpecialMode.ESM_PINGPONG:
                    SoundManager.sInst.PlaySound("kick_special");
                    SoundManager.sInst.PlaySound("special_trail");
                    SoundManager.sInst.SetLooping("special_trail", true);
                    FinalShoot(10, true);
                    break;
            }

            // Lets UpdateHUD drain the charge display from the ball's remaining special.
            chargeReleasing = true;
        }
    }

    /// <summary>
    /// power -1 selects distance-based strength.
    /// </summary>
    void FinalShoot(float power)
    {
        FinalShoot(power, false);
    }

    /// <summary>
    /// Kicks the ball from the selected joint, or plays a miss animation when none is in range.
    /// Strength = minKickStrength + (maxKickStrength - minKickStrength) * (1 - distance /
    /// arrowMaxLength), so a nearer joint kicks harder. Example: limits 30 and 60, distance 1 and
    /// arrowMaxLength 4 give 52.5. A non-negative power replaces this value.
    /// </summary>
    void FinalShoot(float power, bool specialShot)
    {
        if (nearestHitNode >= 0)
        {
            Vector3 diff = aimZones[nearestHitNode].transform.position - AimGameManager.sInst.ball.transform.position;
            // Depth is ignored for the distance.
            diff.z = 0;
            float arrowScale = diff.magnitude / Settings.sInst.arrowMaxLength;

            // Calculate the strength of the shot from the nearest joint
            float strength = Settings.sInst.minKickStrength + (Settings.sInst.maxKickStrength - Settings.sInst.minKickStrength) * (1.0f - arrowScale);
            if(power >= 0)
            {
                strength = power;
            }
            else if(AimGameManager.sInst.useSpecialBar)
            {
                // Only computed kicks feed the bar, by strength / maxKickStrength scaled by
                // specialBuildScale, so a maximum kick adds specialBuildScale before the combo
                // multiplier.
                AddSpecial(strength * Settings.sInst.specialBuildScale / Settings.sInst.maxKickStrength);
            }

            // Create the direction
            Vector3 force = (AimGameManager.sInst.ball.transform.position - aimZones[nearestHitNode].transform.position).normalized * strength;

            // The force points from the joint to the ball, with magnitude equal to strength.
            Global.DebugLog("Force: " + force + "   Strength: " + strength);
            Debug.DrawLine(AimGameManager.sInst.ball.transform.position, AimGameManager.sInst.ball.transform.position + force, Color.green, 2.0f);

            // Check to see if we have a special!
            if (AimGameManager.sInst.ball.GetComponent<BallManager>().specialMode != BallManager.eSpecialMode.ESM_OFF)
            {
                // small hop left or right due to horizontal shot!
                SmallJump(force.x >= 0);
            }

            // A ball that carried a special makes the player hop opposite to the kick's x: a kick
            // toward +x hops toward -x. The kick, sound, combo log and joint animation all run
            // only when SetSpecial(ESM_OFF) returns false.
            if (!AimGameManager.sInst.ball.GetComponent<BallManager>().SetSpecial(BallManager.eSpecialMode.ESM_OFF))
            {
                bool hitMultiplier = AimGameManager.sInst.ball.GetComponent<BallManager>().KickBall(playerNo, force);

                // Play sound
                float shotStrength = strength / (Settings.sInst.maxKickStrength * 2.0f) + 0.01f;

                // The level passed to PlaySound is strength / (2 * maxKickStrength) + 0.01, so a
                // maximum kick gives 0.51. A ball with its own SoundSet uses that clip instead of
                // the standard kick.
                if (AimGameManager.sInst.ball.GetComponent<SoundSet>() != null)
                {
                    SoundManager.sInst.PlaySound(AimGameManager.sInst.ball.GetComponent<SoundSet>().GetSound(), shotStrength, 2.0f);
                }
                else
                {
                    SoundManager.sInst.PlaySound("kick_standard", shotStrength, 2.0f);
                }

                // Goal uses this to log whether this player made the last touch.
                AimGameManager.sInst.ball.GetComponent<BallManager>().lastPlayerHit = playerNo;

                // Log the kick
                comboLogger.LogKick(IsJumping(), hitMultiplier);

                // Fire off the head animation!
                if (specialShot)
                {
                    // The special kick plays the flip instead of a joint push; UpdateMotion delays
                    // landing while it plays.
                    __llama.GetComponent<Animator>().Play("Llama_Special_Flip");
                }
                else
                {
                    FireJoint(nearestHitNode);
                }
            }
        }
        else
        {
            // A miss with the head nearest, or with no joint found (no ball in play), uses the front
            // leg instead. No flash is shown, and the ball is not touched.
            FireJoint((nearestMissHitNode <= 0) ? 2 : nearestMissHitNode, false);
        }
    }

    //NEW SCOREBOARD START

    public void Goal(bool iScored)
    {
        // Only the scoring side adds a point; both sides log whether this player made the last
        // touch.
        if (iScored)
        {
            SetScore(1.0f, true);
            comboLogger.LogGoal(AimGameManager.sInst.ball.GetComponent<BallManager>().lastPlayerHit == playerNo);
        }
        else
        {
            comboLogger.LogLostGoal(AimGameManager.sInst.ball.GetComponent<BallManager>().lastPlayerHit == playerNo);
        }
    }
    //NEW SCOREBOARD END
    public void AddSpecial(float amt)
    {
        // Bar gain grows with the current combo: with hitCount 3 and multiHitSpecialMultiplier 0.5
        // the factor is 2, so an amount of 0.2 adds 0.4. A hitCount of 0 or 1 uses a factor of 1.
        float mul = comboLogger.hitCount > 1 ? 1.0f + ((comboLogger.hitCount - 1) * Settings.sInst.multiHitSpecialMultiplier) : 1.0f;
        float oldFill = specialBar;
        specialBar += amt * mul;
        specialBarTotal += amt * mul;
        if (specialBar >= 1.0f)
        {
            specialBar = 1.0f;
        }
        hud.SetFill(specialBar);

        // specialsGained counts only the step from below full to full, not repeated gains while
        // already full.
        if (oldFill < 1.0f && specialBar == 1.0f)
        {
            specialsGained++;
        }
    }

    /// <summary>
    /// During a special release the charge display shows the ball's remaining special and ends the
    /// charge when it reaches 0; while charging it shows ChargeLevel. The direction arrows turn
    /// while either move button is held.
    /// </summary>
    void UpdateHUD()
    {
        if (chargeShotActive)
        {
            if (chargeReleasing)
            {
                float frac = AimGameManager.sInst.ball.GetComponent<BallManager>().RemainingSpecial();
                hud.SetCharge(frac);
                if(frac <= 0)
                {
                    chargeShotActive = false;
                    chargeReleasing = false;
                    hud.SetState(PlayerHUD.ePlayerHUDState.EPHS_FILL);
                }
            }
            else
            {
                hud.SetCharge(ChargeLevel());
            }
        }

        bool pressing = (FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 0) != FingerDrag.eButtonStates.EBS_OFF ||
                         FingerDrag.sInst.ButtonState((playerNo * FingerDrag.numButtons) + 1) != FingerDrag.eButtonStates.EBS_OFF);

        for(int i = 0; i < buttonArrows.Length; ++i)
        {
            // Each frame covers 60% of the remaining angle toward the target: odd-index arrows
            // turn to 90 degrees, even-index ones to -90, and both return to 0 on release.
            buttonArrows[i].transform.localRotation = Quaternion.Lerp(buttonArrows[i].transform.localRotation, Quaternion.Euler(0, 0, pressing ? (((i & 1) == 1) ? (90) : (-90)) : 0), 0.6f);
        }
    }

    /// <summary>
    /// Sets or adds to score; the text drops the fraction, so 2.9 shows as 2.
    /// </summary>
    public void SetScore(float val, bool add)
    {
        if(add)
        {
            score += val;
        }
        else
        {
            score = val;
        }

        scoreText.text = ((int)score).ToString();
    }

    bool winState;
    bool winStateWaiting = false;

    public void SetWinAnim(bool won)
    {
        // The win or loss animation waits until UpdateWinState finds the player on the ground. The
        // sound plays now, with the own-goal clip on a loss.
        winState = won;
        winStateWaiting = true;
        GoalSound(!won);
    }

    public void UpdateWinState()
    {
        // Checked on each Update, so the animation starts on the first grounded frame.
        if(winStateWaiting && jumping == eJumpState.EJS_OFF)
        {
            __llama.GetComponent<Animator>().SetBool("PlayerWon", winState);
            __llama.GetComponent<Animator>().SetBool("PlayerLost", !winState);
            winStateWaiting = false;
        }
    }

    bool                specialRelease = false;
    float               specialReleaseStartTime;

    /// <summary>
    /// With a positive specialReleasePause, freezes the game with timeScale 0, shows the release
    /// effect at the ball and leaves FireSpecialShoot to SpecialReleaseUpdate; with no pause it
    /// fires at once. The sounds and camera shake run in both cases.
    /// </summary>
    void SpecialReleaseStart()
    {
        if (Settings.sInst.specialReleasePause > 0)
        {
            // Unscaled time keeps advancing while timeScale is 0, so the pause can be measured.
            specialReleaseStartTime = Time.unscaledTime;
            specialRelease = true;

            specialReleaseFX.transform.position = AimGameManager.sInst.ball.transform.position;
            specialReleaseFX.SetActive(true);
            specialReleaseFX.GetComponent<ParticleSystem>().Play();
            Time.timeScale = 0.0f;
        }
        else
        {
            FireSpecialShoot();
        }

        SoundManager.sInst.PlaySound("Special_Deployed");
        SuperShotSound();
        CameraShake.sInst.Shake();
    }

    void SpecialReleaseUpdate()
    {
        float cameraScale = Mathf.Clamp(2.0f - (Time.unscaledTime - specialReleaseStartTime) / Settings.sInst.specialReleasePause, 1.0f, 2.0f);
        // Once the pause has passed, restores normal time and fires the held-back special.
        if (Time.unscaledTime - specialReleaseStartTime > Settings.sInst.specialReleasePause)
        {
            Time.timeScale = 1.0f;
            specialReleaseFX.SetActive(false);
            specialRelease = false;

            FireSpecialShoot();
        }
    }

    /// <summary>
    /// Plays this player's own forward walking clip; WalkBackward does the same with the backward
    /// clip.
    /// </summary>
    public void WalkForward()
    {
        if(playerNo == 0)
        {
            SoundManager.sInst.PlaySound("P1_walk_forward", 1.0f, 0.0f, true, 1.0f);
        }
        else
        {
            SoundManager.sInst.PlaySound("P2_walk_forward", 1.0f, 0.0f, true, 1.0f);
        }
    }

    public void WalkBackward()
    {
        if (playerNo == 0)
        {
            SoundManager.sInst.PlaySound("P1_walk_backward", 1.0f, 0.0f, true, 1.0f);
        }
        else
        {
            SoundManager.sInst.PlaySound("P2_walk_backward", 1.0f, 0.0f, true, 1.0f);
        }
    }

    /// <summary>
    /// Any index other than 0 or 1 gives the third name.
    /// </summary>
    public string GetLlamaName()
    {
        if (characterIdx == 0)
        {
            return "Hector";
        }
        else if (characterIdx == 1)
        {
            return "Fernando";
        }
        return "Raul";
    }

    void OnGUI()
    {
    }
}
