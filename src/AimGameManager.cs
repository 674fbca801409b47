/*
 * Runs one match session of a one- or two-player ball game: it loads an arena and a ball,
 * positions them, and steps a per-frame state machine from intro through countdown and play to a
 * goal or finish and then to results. OpenGame must run before any round, because RestartRound and
 * the pickup code read levelData and the ball that it loads; CloseGame tears these down again.
 * Update advances stateTime, and every state change goes through SetState, which zeroes that timer
 * and runs the new state's effects. Keyboard and joystick input is turned into per-button states
 * on the shared FingerDrag instance, and pickups in the solo mode add time and count toward the
 * round goal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using PlayFab;
using PlayFab.ClientModels;

public class AimGameManager : MonoBehaviour
{
    /// <summary>
    /// Selects which state machine Update drives and which players, HUD and pickups are used;
    /// EGM_NUM is a count used only to wrap the debug mode cycle.
    /// </summary>
    public enum eGameMode
    {
        EGM_MULTIPLAYER,
        EGM_SURVIVAL,

        EGM_NUM,
    }

    /// <summary>
    /// Both modes share the states up to EGS_PRE_START and EGS_PLAYING; the multiplayer flow also
    /// uses the goal, restart and two-player finish states, while survival ends through the three
    /// 1P finish states in order.
    /// </summary>
    public enum eGameState
    {
        EGS_UNINITIALISED,
        EGS_OFF,
        EGS_INTRO,
        EGS_PRE_START,  // pre 'Ka-Baah' at the start
        EGS_PLAYING,
        EGS_GOAL_SCORED,
        EGS_RESTARTING,
        EGS_2P_FINISHED,

        // solo mode
        EGS_1P_FINISHED,
        EGS_1P_FINISHED_SLUMP,
        EGS_1P_FINISHED_REPORT,

        EGS_NUM,
    }

    // Singleton pattern
    public static AimGameManager sInst = null;

    // Public
    public bool forceGameStart = false;

    public GameObject set;
    /// <summary>
    /// Indexed 0 and 1 throughout; slot 1 is deactivated by InitGameMode in survival, yet
    /// RestartRound still resets slot 0 in every mode.
    /// </summary>
    public AimPlayer[] players;

    // BALL
    public GameObject ball = null;
    public GameObject[] balls = null;
    public string activeBall = "BALL_FOOTBALL";

    public GameObject wallSet = null;
    public TextAccessor timerText = null;
    /// <summary>
    /// Survival round index starting at 0; it selects the round set up in OpenGame and is reported
    /// one-based in analytics.
    /// </summary>
    public int round = 0;
    public int continues = 0;

    public PlayerSelectSurvival pssSurvival;
    public PlayerSelectSurvival[] pssMultiplayer;
    public PlayerSelectMultiplayer pssMultiplayerSet;

    public Camera gameCamera = null;
    public GameObject[] playerHUD;
    public GameObject[] buttonSet = null;
    public GameObject survivalGoalItem = null;
    public TextAccessor survivalGoal = null;
    public LevelDataManager levelData = null;
    public int[] pickupDifficultyCounts;
    public Animator roundStartAnim = null;
    public Animator goalAnim = null;
    public bool soundActive;
    public bool useBails = false;
    public int scoreToWin;
    public float minChargeStrength;
    public float maxChargeStrength;
    public float chargeTime;
    public float specialChargeUseTime;
    public float[] jointHitScale;
    public float[] jointShotSpeed;
    public float[] minJointLength;
    public float[] maxJointLength;
    public AnimationCurve headShotAnim;
    public GameObject[] chargeBarFrames;
    public RectTransform[] chargeBars;
    public GameObject[] specialBarFrames;
    public RectTransform[] specialBarCharge;
    public RectTransform[] specialBarUse;
    public GameObject[] specialBarSpecial;
    public float specialShotStrength;
    public GameObject[] goalTarget;
    public GameObject fader = null;

    public float startGravity;  // store gravity at startup to reset to before this value was changed on game start.

    public bool useGoals;
    public int useBoxes;
    public bool useChargeShot;
    public bool useSpecialBar;
    public bool showArrows;
    /// <summary>
    /// Either -1, which drops the ball in the middle, or the playerNo passed to the last
    /// GoalScored, which drops it beside that player.
    /// </summary>
    public int dropSide;
    /// <summary>
    /// Survival countdown in seconds; RestartRound sets it, it drains while playing, and collected
    /// pickups add to it.
    /// </summary>
    public float gameTime = 0f;
    /// <summary>
    /// Count of enabled pickups. GenerateSinglePickup increments it, while PickupCollected and
    /// PickupLost decrement it, and ResetPickups zeroes it.
    /// </summary>
    public int activePickupsCount = 0;

    // Characters
    public ScrollSnap helpSelector = null;
    public static int numLlamas = 3;
    public GameObject[] llamaPrefabs = null;
    public Texture2D[] llamaTextures = null;
    /// <summary>
    /// Static, so it survives scene reloads; Awake copies setGameMode into it, and the debug menu
    /// reads it to choose which tuning sliders to show.
    /// </summary>
    public static int oldGameMode = (int)eGameMode.EGM_SURVIVAL;
    public int setGameMode = (int)eGameMode.EGM_SURVIVAL;
    public static string[] llamaPrefabNames = { "Llamas/P1", "Llamas/P2" };

    public ParticleSystem sheepHitFX;
    public ParticleSystem sheepWoolFX;

    public float pickupCountdownTime = 10f;
    public float soloRoundDuration = 30f;
    public float specialBuildScale = 4f;
    public float jumpSpeedV2 = 10f;

    public static string[] llamaTextureNames = { "Llamas/Hector_pieces_2048", "Llamas/Fernando_pieces_2048", "Llamas/Raul_pieces_2048" };

    // Private
    public eGameMode gameMode = eGameMode.EGM_MULTIPLAYER;
    // TEMP - slow on Game Start
    public bool slowdownGame = false;
    public LinearAnimator[] keyFrames;
    bool keysShown = false;
    /// <summary>
    /// Changed only through SetState, so the leave and enter effects there run on every transition.
    /// </summary>
    public eGameState gameState;
    /// <summary>
    /// Two slots per joystick, left then right, holding last frame's horizontal axis direction so
    /// JoystickKeys can tell a fresh press from a held one.
    /// </summary>
    bool[] axisPressed = new bool[4];
    /// <summary>
    /// Seconds spent in the current state, zeroed by SetState; every timed transition and the
    /// difficulty curve read it.
    /// </summary>
    public float stateTime = 0f;
    /// <summary>
    /// Set from the ball's last hitter when a goal is scored, and used to choose the player 1 or
    /// player 2 goal animation.
    /// </summary>
    int lastGoalScorer;
    int lastGoalScored;
    bool lastGoalOwnGoal;
    /// <summary>
    /// Games finished since the app last regained focus; it is sent and zeroed in
    /// OnApplicationFocus.
    /// </summary>
    int gamesInSession;
    float timeOfSession;
    /// <summary>
    /// Debug menu page from 0 to 4; -1 hides the page-cycling button and draws no page.
    /// </summary>
    int options;
    bool net = false;

    /// <summary>
    /// Registers the singleton and sets global engine options: 60 fps target, no screen sleep, and
    /// a random seed taken from the clock ticks modulo int.MaxValue so it always fits a
    /// non-negative int. The llama caches are only sized here and are filled lazily by GetLlama and
    /// GetLlamaTexture.
    /// </summary>
    void Awake()
    {
        // Enforces a single instance; other code reaches this object through sInst, so the
        // assignment must happen before any other script uses it.
        Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
        sInst = this;

        // these functions modify the Settings asset so both need running repeatedly
        SerializeSystem.Serialize(false);

        //initialize the sound system
        SoundManager.soundMode = AimGameManager.sInst.soundActive ? 1 : 0;

        // cap the frame rate
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;  // disable screen sleep

        // init random numbers by using the current time as seed
        UnityEngine.Random.seed = (int)(DateTime.Now.Ticks % int.MaxValue);
        // Records the mode chosen in the inspector in the static, so it persists for the debug
        // menu.
        oldGameMode = setGameMode;

        // Update sees this state on its first frame and then leaves it for EGS_OFF and the menu or
        // the forced game.
        gameState = eGameState.EGS_UNINITIALISED;
        stateTime = 0;

        llamaPrefabs = new GameObject[llamaPrefabNames.Length];
        llamaTextures = new Texture2D[llamaTextureNames.Length];
    }

    /// <summary>
    /// Runs after every Awake, so the singletons used here already exist. The IAP callbacks arrive
    /// later, and both the success and failure paths refresh purchase screens and server-side
    /// settings.
    /// </summary>
    void Start()
    {
        Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", Heyzap.HeyzapAds.FLAG_NO_OPTIONS);
        IAPManager.instance.Initialise(OnIAPInitSuccess, OnIAPInitFail);

        helpSelector.Init();
        UnityAnalyticsIntegration.Init();
    }

    #region modeFunctions

    // called on game startup only (not per game)
    public void InitGame()
    {
        // Resets the survival round and continue counters for a new run; unlike OpenGame, it is
        // not called per game.
        round = 0;
        continues = 0;
    }

    /// <summary>
    /// Order matters: the level is loaded and the move limits are assigned before InitPlayer,
    /// InitGameMode reads levelData for gravity and camera, and only then does Reset start the
    /// first round, which needs both the ball and levelData.
    /// </summary>
    public void OpenGame()
    {
        Global.DebugLog("--- OPEN GAME ---");


        string levelName;

        // Multiplayer takes the arena from the arena selector and keeps the chosen ball, while
        // survival takes both from the round setup after SetCurrentRound has prepared it for the
        // current round.
        if (gameMode == eGameMode.EGM_MULTIPLAYER)
        {
            levelName = SetupManager.sInst.arenasMP[ArenaSelectManager.sInst.arenaSelector.CurrentScreen()].prefabName;
            SetBall(activeBall);
            survivalGoalItem.SetActive(false);
        }
        else
        {
            // sets up Survival game for current round number
            SurvivalSetup.sInst.SetCurrentRound(round);

            levelName = SurvivalSetup.sInst.currentArena;
            SetBall(SurvivalSetup.sInst.currentBall);
            survivalGoalItem.SetActive(true);
        }

        // LoadLevel returns the arena object, and its LevelDataManager supplies the move limits,
        // pickups, bails, gravity and camera data used for the rest of the game.
        GameObject gObj = SetupManager.sInst.LoadLevel(levelName);
        levelData = gObj.GetComponent<LevelDataManager>();
        // Each player is given its own side's limits from levelData before being initialised.
        players[0].moveLimits = levelData.moveLimits[0];
        players[0].InitPlayer();
        players[1].moveLimits = levelData.moveLimits[1];
        players[1].InitPlayer();

        InitGameMode();
        set.SetActive(true);

        // Setup Materials
        players[0].SetMaterial(false);
        players[1].SetMaterial(false);

        // Starts a full round, entering EGS_INTRO with the ball centred.
        Reset();

        // Multiplayer shows both player HUDs with button set 0, while survival shows only the
        // first HUD with button set 1.
        if (gameMode == eGameMode.EGM_MULTIPLAYER)
        {
            playerHUD[0].SetActive(true);
            playerHUD[1].SetActive(true);
            buttonSet[0].SetActive(true);
            buttonSet[1].SetActive(false);
        }
        else
        {
            playerHUD[0].SetActive(true);
            playerHUD[1].SetActive(false);
            buttonSet[0].SetActive(false);
            buttonSet[1].SetActive(true);
        }
    }

    /// <summary>
    /// Reverses OpenGame: players are closed, the loaded arena is destroyed, and the state is set
    /// to EGS_OFF so Update's state machines do nothing.
    /// </summary>
    public void CloseGame()
    {
        players[0].ClosePlayer();
        players[1].ClosePlayer();
        Global.Assert(levelData != null, "Null levelData");

        GameObject.Destroy(levelData.gameObject);
        // The ball is frozen before SetBall destroys it; levelData is cleared after the arena
        // object is destroyed.
        ball.gameObject.GetComponent<Rigidbody>().isKinematic = true;
        levelData = null;
        // An empty name makes SetBall destroy the current ball and leave ball null until the next
        // OpenGame.
        SetBall(string.Empty);
        SetState(eGameState.EGS_OFF);

        set.SetActive(false);
    }

    /// <summary>
    /// Always a full restart: the intro state plays and the drop side is cleared.
    /// </summary>
    void Reset()
    {
        RestartRound(true);
    }

    /// <summary>
    /// Loads the prefab on first request and caches it; plrIdx must be within llamaPrefabNames, so
    /// 0 or 1.
    /// </summary>
    public GameObject GetLlama(int plrIdx)
    {
        if (llamaPrefabs[plrIdx] == null)
        {
            llamaPrefabs[plrIdx] = Resources.Load(llamaPrefabNames[plrIdx], typeof(GameObject)) as GameObject;
        }

        // A failed load stays null in the cache, so the next call tries to load it again.
        Global.Assert(llamaPrefabs[plrIdx] != null, "Failed to load Llama resource: " + plrIdx + " (" + llamaPrefabNames[plrIdx] + ")");
        return (llamaPrefabs[plrIdx]);
    }

    /// <summary>
    /// Negative indices return null with no load; others must be less than the three texture names.
    /// </summary>
    public Texture2D GetLlamaTexture(int idx)
    {
        if (idx < 0)
        {
            return null;
        }

        // load when needed
        if (llamaTextures[idx] == null)
        {
            llamaTextures[idx] = Resources.Load(llamaTextureNames[idx], typeof(Texture2D)) as Texture2D;
        }

        Global.Assert(llamaTextures[idx] != null, "Failed to load Llama Texture: " + idx + " (" + llamaTextureNames[idx] + ")");

        return (llamaTextures[idx]);
    }

    #endregion

    #region update

    /// <summary>
    /// Each frame it advances stateTime, steps the current mode's state machine, updates the key
    /// diagrams, and then maps keyboard and joystick input into FingerDrag.
    /// </summary>
    void Update()
    {
        stateTime += Time.deltaTime;

        Global.DebugKeys();

        // The first frame after Awake leaves the uninitialised state here, so menu screens start
        // in Update rather than in Start.
        if (gameState == eGameState.EGS_UNINITIALISED)
        {
            SetState(eGameState.EGS_OFF);

            // if we forcedly start the game (running arena for instance), we go directly to the game
            if (forceGameStart)
            {
                // With forceGameStart the menus are skipped and gameplay is entered directly.
                ScreenManager.sInst.Action_GamePlay();
            }
            else
            {
                ScreenManager.sInst.ShowScreen(ScreenManager.eScreens.ES_MAIN_MENU, false);
                ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_COINS);
                UIFader.SetFader(false, 0, 0.5f, true);
            }
        }
        else
        {
            // EGS_OFF falls through both state machines, so nothing advances while no game is
            // open.
            switch (gameMode)
            {
                case eGameMode.EGM_MULTIPLAYER:
                    {
                        ProcessStateMulti();
                        break;
                    }
                case eGameMode.EGM_SURVIVAL:
                    {
                        ProcessStateSurvival();
                        break;
                    }
            }
        }


        // key press guide stuff
        ProcessKeyDiagrams();

        // TEMP!
        if (gameState == eGameState.EGS_PLAYING)
            TestKeys();

        // Joystick input is mapped on every frame, while the keyboard test mapping runs only
        // during play.
        JoystickKeys();
    }


    /// <summary>
    /// For each joystick, a negative horizontal axis drives its left button and a positive one
    /// drives its right button. The button index is the axis direction plus i times
    /// FingerDrag.numButtons, so with four buttons per player, joystick 2's left maps to button 4.
    /// axisPressed only has four slots, so this expects at most two players.
    /// </summary>
    void JoystickKeys()
    {
        for (int i = 0; i < FingerDrag.numPlayers; i++)
        {
            // When the axis was not pressed last frame this is a press start; otherwise the button
            // is still held.
            if (Input.GetAxis("A" + (i + 1) + "_Horizontal") < 0)
            {
                if (!axisPressed[0 + i * 2])
                {
                    FingerDrag.sInst.SetButtonState(0 + i * FingerDrag.numButtons, FingerDrag.eButtonStates.EBS_BEGAN);
                }
                else
                {
                    FingerDrag.sInst.SetButtonState(0 + i * FingerDrag.numButtons, FingerDrag.eButtonStates.EBS_MOVING);
                }
            }
            else if (axisPressed[0 + i * 2])
            {
                // A release is sent once, on the first frame after the axis returns to zero or
                // flips direction.
                FingerDrag.sInst.SetButtonState(0 + i * FingerDrag.numButtons, FingerDrag.eButtonStates.EBS_ENDED);
            }

            if (Input.GetAxis("A" + (i + 1) + "_Horizontal") > 0)
            {
                if (!axisPressed[1 + i * 2])
                {
                    FingerDrag.sInst.SetButtonState(1 + i * FingerDrag.numButtons, FingerDrag.eButtonStates.EBS_BEGAN);
                }
                else
                {
                    FingerDrag.sInst.SetButtonState(1 + i * FingerDrag.numButtons, FingerDrag.eButtonStates.EBS_MOVING);
                }
            }
            else if (axisPressed[1 + i * 2])
            {
                FingerDrag.sInst.SetButtonState(1 + i * FingerDrag.numButtons, FingerDrag.eButtonStates.EBS_ENDED);
            }

            // Stored after both checks so this frame's reading becomes the next frame's previous
            // value.
            axisPressed[0 + i * 2] = (Input.GetAxis("A" + (i + 1) + "_Horizontal") < 0);
            axisPressed[1 + i * 2] = (Input.GetAxis("A" + (i + 1) + "_Horizontal") > 0);
        }

        // Fire buttons 0 and 1 of each joystick go to the fixed FingerDrag indices 2, 6, 3 and 7.
        MapKey("joystick 1 button 0", 2);
        MapKey("joystick 2 button 0", 6);

        MapKey("joystick 1 button 1", 3);
        MapKey("joystick 2 button 1", 7);
    }

    /// <summary>
    /// Converts one key into FingerDrag's button lifecycle: BEGAN on the press frame, ENDED on the
    /// release frame, MOVING while it is held, and OFF on the next idle frame after ENDED. The OFF
    /// step only rewrites ENDED, so states set by other input sources on the same index are left
    /// alone.
    /// </summary>
    void MapKey(KeyCode code, int buttonIdx)
    {
        if (Input.GetKeyDown(code))
        {
            FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_BEGAN);
        }
        else if (Input.GetKeyUp(code))
        {
            FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_ENDED);
        }
        else if (Input.GetKey(code))
        {
            FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_MOVING);
        }
        else
        {
            // Clearing ENDED one frame later gives readers exactly one frame to observe the
            // release.
            if (FingerDrag.sInst.ButtonState(buttonIdx) == FingerDrag.eButtonStates.EBS_ENDED)
            {
                FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_OFF);
            }
        }
    }

    /// <summary>
    /// Same lifecycle as the KeyCode overload, keyed by a name string such as the joystick button
    /// names passed in JoystickKeys.
    /// </summary>
    void MapKey(string code, int buttonIdx)
    {
        if (Input.GetKeyDown(code))
        {
            FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_BEGAN);
        }
        else if (Input.GetKeyUp(code))
        {
            FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_ENDED);
        }
        else if (Input.GetKey(code))
        {
            FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_MOVING);
        }
        else
        {
            if (FingerDrag.sInst.ButtonState(buttonIdx) == FingerDrag.eButtonStates.EBS_ENDED)
            {
                FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_OFF);
            }
        }
    }

    /// <summary>
    /// Same lifecycle, but driven by a named input-manager button instead of a key.
    /// </summary>
    void MapButton(string buttonName, int buttonIdx)
    {
        if (Input.GetButtonDown(buttonName))
        {
            FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_BEGAN);
        }
        else if (Input.GetButtonUp(buttonName))
        {
            FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_ENDED);
        }
        else if (Input.GetButton(buttonName))
        {
            FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_MOVING);
        }
        else
        {
            if (FingerDrag.sInst.ButtonState(buttonIdx) == FingerDrag.eButtonStates.EBS_ENDED)
            {
                FingerDrag.sInst.SetButtonState(buttonIdx, FingerDrag.eButtonStates.EBS_OFF);
            }
        }
    }

    void TestKeys()
    {
        MapKey(KeyCode.Q, 0);
        MapKey(KeyCode.W, 1);
        MapKey(KeyCode.E, 2);
        MapKey(KeyCode.R, 3);

        MapKey(KeyCode.O, 4);        
        MapKey(KeyCode.P, 5);
        MapKey(KeyCode.LeftBracket, 6);
        MapKey(KeyCode.RightBracket, 7);

        if (Input.GetKeyDown(KeyCode.Space))
        {
            RestartRound(true);
        }

        if(Input.GetKeyDown(KeyCode.M))
        {
            sInst.players[0].AddSpecial(1.0f);
            sInst.players[1].AddSpecial(1.0f);
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            // Sets collected to collectToWin minus 1, so with a goal of 10 it becomes 9 and the
            // next pickup wins the round.
            SetCollected(Settings.sInst.collectToWin - 1, false);
        }
    }

    /// <summary>
    /// full restarts with the intro and a centred ball, and OpenGame, the debug menu and the Space
    /// key use it. The non-full path comes from RoundRestartCallback after a goal: it skips the
    /// intro and drops the ball beside the player recorded in dropSide. Both paths reset the ball,
    /// the players, the pickups, the collected count and the input.
    /// </summary>
    public void RestartRound(bool full)
    {
        if (full)
        {
            // Clearing dropSide here is what makes the drop position below centre the ball for a
            // full restart.
            dropSide = -1;
            SetState(eGameState.EGS_INTRO);
        }
        else
        {
            SetState(eGameState.EGS_PRE_START);
        }

        // The ball stays kinematic through intro and countdown; SetState turns physics on only on
        // entering EGS_PLAYING.
        ball.gameObject.SetActive(true);
        ball.gameObject.GetComponent<Rigidbody>().isKinematic = true;
        ball.GetComponent<BallManager>().Reset();

        GetComponent<ScoreFloaterManager>().Reset();

        lastGoalOwnGoal = false;

        players[0].Reset(full);

        // Survival collection always restarts from 0 in each round, and this also refreshes the
        // goal HUD.
        SetCollected(0, false);

        ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_COINS, true);

        // Player 1 is reset only in multiplayer, because InitGameMode deactivates it in survival.
        if (AimGameManager.sInst.gameMode == eGameMode.EGM_MULTIPLAYER)
        {
            players[1].Reset(full);
        }
        else if (AimGameManager.sInst.gameMode == eGameMode.EGM_SURVIVAL)
        {
            timerText.text = string.Empty;

            // Survival fills and shows the round start popup, which ProcessStateSurvival hides
            // when it leaves the intro.
            ScreenManager.sInst.UpdateRoundStartScreen(SurvivalSetup.sInst.currentBall, SurvivalSetup.sInst.currentArena, round, Settings.sInst.collectToWin);

            ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_ROUND_START);

            ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_POPUP_BACKGROUND_ROUND);
        }

        ball.GetComponent<BallManager>().Reset();

        // Every entry in levelData.bails must be assigned. Bails are enabled and reset only when
        // useBails is set in multiplayer, and are otherwise hidden.
        foreach (TargetDamager bail in levelData.bails)
        {
            Global.Assert(bail != null, "Unassigned bails in level : " + levelData.name);

            if (useBails == true && AimGameManager.sInst.gameMode == eGameMode.EGM_MULTIPLAYER)
            {
                bail.gameObject.SetActive(true);
                bail.Reset();
            }
            else
            {
                bail.gameObject.SetActive(false);
            }
        }

        FingerDrag.sInst.Reset();

        // With the charge shot on, the ball speed cap is fixed at 18; otherwise it uses the ball's
        // own maxSpeed setting.
        if (AimGameManager.sInst.useChargeShot)
        {
            ball.GetComponent<ClampVelocity>().maxVelocity = 18;
        }
        else
        {
            ball.GetComponent<ClampVelocity>().maxVelocity = ball.GetComponent<BallSettings>().maxSpeed;
        }

        // Clears all pickups and zeroes activePickupsCount; UpdatePickups spawns new ones once
        // play begins.
        ResetPickups();

        switch (gameMode)
        {
            case eGameMode.EGM_MULTIPLAYER:
                {
                    // Drop height is 5 in both branches. With players at x -4 and 4, a centred
                    // drop lands at x 0; with dropSide 1 and player 1 at x 4, the ball drops at x
                    // 3, one unit toward the middle.
                    if (dropSide == -1)
                    {
                        // put in middle if dropped side is 'off'
                        ball.transform.localPosition = new Vector3((players[0].transform.position.x + players[1].transform.position.x) * 0.5f, 5, 0);
                    }
                    else
                    {
                        // drop on side of least-recent goal scorer
                        ball.transform.localPosition = new Vector3(players[dropSide].transform.position.x + (dropSide == 0 ? 1 : -1), 5, 0);
                    }
                    break;
                }
            case eGameMode.EGM_SURVIVAL:
                {
                    // Each survival round restarts the countdown from the configured start time,
                    // with the ball dropped over x 0.
                    gameTime = Settings.sInst.soloRoundStartTime;
                    ball.transform.localPosition = new Vector3(0, 5, 0);
                    break;
                }
        }

        // Always hide the keys when a round is restarted
        foreach (LinearAnimator animator in keyFrames)
        {
            // Key diagrams are deactivated directly without a fade, while the keysShown flag is
            // left as it is.
            animator.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Runs exit work for the old state, namely a FingerDrag reset when leaving play, then stores
    /// the new state and zeroes stateTime before running its entry work. Setting the same state
    /// again still restarts its timer and repeats its entry effects.
    /// </summary>
    void SetState(eGameState newState)
    {
        Global.DebugLog("_____AGM SetState: " + newState);

        switch (gameState)
        {
            case eGameState.EGS_PLAYING:
                FingerDrag.sInst.Reset();
                break;
        }

        // Zeroing stateTime here is what makes every Settings duration in the ProcessState methods
        // count from the moment of entry.
        gameState = newState;
        stateTime = 0;

        switch (newState)
        {
            case eGameState.EGS_INTRO:
                // Pushing the last press far into the past makes ProcessKeyDiagrams show the key
                // diagrams at once during the intro.
                FingerDrag.lastPressTime = -9999;

                if (gameMode == eGameMode.EGM_MULTIPLAYER)
                {
                    // Multiplayer sends selection events for both players on every intro, while
                    // survival sends them only for round 0 so a multi-round run counts once.
                    UnityAnalyticsIntegration.Track("LlamaSelected", new Dictionary<string, object>
                {
                    { "Selection", players[0].GetLlamaName() },
                    { "Item", players[0].currentCostume == string.Empty ? "none" : players[0].currentCostume }
                });

                    UnityAnalyticsIntegration.Track("LlamaSelected", new Dictionary<string, object>
                {
                    { "Selection", players[1].GetLlamaName() },
                    { "Item", players[1].currentCostume == string.Empty ? "none" : players[1].currentCostume }
                });

                    UnityAnalyticsIntegration.Track("GameSettings", new Dictionary<string, object>
                {
                    { "BalesSelected", useBails },
                    { "GoalsToWin", scoreToWin },
                    { "Arena", SetupManager.sInst.arenasMP[ArenaSelectManager.sInst.arenaSelector.CurrentScreen()].prefabName },
                    { "Ball", activeBall }
                });

                    UnityAnalyticsIntegration.Track("GameStarted2Player", null);
                }
                else
                {
                    if (round == 0)
                    {
                        UnityAnalyticsIntegration.Track("GameStarted1Player", null);

                        UnityAnalyticsIntegration.Track("LlamaSelected", new Dictionary<string, object>
                        {
                            { "Selection", players[0].GetLlamaName() },
                            { "Item", players[0].currentCostume == string.Empty ? "none" : players[0].currentCostume }
                        });
                    }
                }
                break;

            case eGameState.EGS_PRE_START:
                roundStartAnim.gameObject.SetActive(true);
                roundStartAnim.SetTrigger("StartCountdown");
                break;
            case eGameState.EGS_PLAYING:
                SetKeyDiagramOff();
                // Counting the start of play as a press delays the key diagrams by a full
                // keyDiagramWaitTime after the ball goes live.
                FingerDrag.lastPressTime = Time.time;

                // The ball becomes physical only here, so it cannot move during intro or
                // countdown.
                ball.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                break;
            case eGameState.EGS_GOAL_SCORED:
                {
                    SetKeyDiagramOff();
                    // The goal banner uses the last hitter for its player side and the own-goal
                    // flag for its trigger; the win poses use the playerNo from GoalScored.
                    goalAnim.SetBool("IsPlayer1", lastGoalScorer == 0);
                    goalAnim.gameObject.SetActive(true);
                    goalAnim.SetTrigger(lastGoalOwnGoal ? "OwnGoal" : "Goal");

                    // Player 0 plays its win pose when playerNo was 1, and player 1 when it was 0.
                    players[0].SetWinAnim(lastGoalScored == 1);
                    players[1].SetWinAnim(lastGoalScored == 0);
                    break;
                }
            case eGameState.EGS_2P_FINISHED:
                SetKeyDiagramOff();
                ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_COINS);
                FingerDrag.sInst.Reset();

                //results screens
                FinalResultsController.sInst.SetResults((int)players[0].score, (int)players[1].score, players[0].comboLogger.bestCombo, players[1].comboLogger.bestCombo);
                ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_POPUP_BACKGROUND);
                ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_FINAL_RESULTS);

                SoundManager.sInst.PlaySound("UI_kickoff");

                UnityAnalyticsIntegration.Track("2PGameOver", new Dictionary<string, object>
            {
                { "SpecialsGained", players[0].specialsGained + players[1].specialsGained },
                { "SpecialsUsed", players[0].specialsUsed + players[1].specialsUsed },
                { "SpecialsWasted", players[0].specialsWasted + players[1].specialsWasted },
                { "JumpsTotal", players[0].jumpsTotal + players[1].jumpsTotal }
            });
                // Counts finished games for the session analytics event sent on focus regain.
                gamesInSession++;
                break;

            case eGameState.EGS_1P_FINISHED:
                SetKeyDiagramOff();
                FingerDrag.sInst.Reset();

                // end of round effect
                for (int i = 0; i < Settings.sInst.soloFinishChoirCount; ++i)
                    GenerateSinglePickup(true);

                // Runs after soloFinishChoirCount forced spawns have lit pickups across the whole
                // level as an end-of-round effect.
                SoundManager.sInst.PlaySound("UI_kickoff");
                gamesInSession++;
                break;

            case eGameState.EGS_1P_FINISHED_SLUMP:

                SoundManager.sInst.PlaySound("UI_game_over");
                // The game-over sound always plays, followed by either the complete or the failed
                // sting according to RoundWon.
                if (RoundWon())
                    SoundManager.sInst.PlaySound("UI_round_complete");
                else
                    SoundManager.sInst.PlaySound("UI_round_failed");

                players[0].SetWinAnim(RoundWon());
                break;

            case eGameState.EGS_1P_FINISHED_REPORT:

                ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_COINS);

                if (RoundWon())
                {
                    // The coin award is looked up with the round clamped to the last configured
                    // round, so rounds past the table reuse its final entry. The time and special
                    // bonuses are the scaled score and special bar total, cast down to int.
                    ScreenManager.sInst.UpdateRoundWonScreen(round,
                        SurvivalSetup.sInst.rounds[Mathf.Min(round, SurvivalSetup.sInst.rounds.Length - 1)].roundCompleteCoinAward,
                        (int)(Settings.sInst.roundWinTimeScalar * players[0].score),
                        (int)(players[0].specialBarTotal * Settings.sInst.roundWinSpecilScalar));

                    ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_POPUP_BACKGROUND_ROUND);
                    ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_ROUND_WON);
                }
                else
                {
                    // show final results screen
                    FinalResultsController.sInst.SetSoloResult(round, players[0].collected, Settings.sInst.collectToWin);

                    // A lost round shows the solo final results with the rounds reached and the
                    // items collected, and reports the game over with the one-based round.
                    ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_POPUP_BACKGROUND_CREST);
                    ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_FINAL_RESULTS_SOLO);

                    Debug.Log("FINISHED ON round " + (round + 1).ToString());
                    UnityAnalyticsIntegration.Track("1PGameOver", new Dictionary<string, object>
                {
                    { "1PScore", players[0].score },
                    { "Round", round + 1 },
                    { "Continues", continues }
                });
                }
                break;
        }
    }


    /// <summary>
    /// Only timed transitions live here; goals enter EGS_GOAL_SCORED from GoalScored, and
    /// EGS_RESTARTING waits for the screen transition callback.
    /// </summary>
    void ProcessStateMulti()
    {
        switch (gameState)
        {
            case eGameState.EGS_INTRO:
                {
                    if (stateTime >= Settings.sInst.GR_introDuration)
                        SetState(eGameState.EGS_PRE_START);
                    break;
                }
            case eGameState.EGS_PRE_START:
                {
                    if (stateTime >= Settings.sInst.GR_getReadyDuration)
                        SetState(eGameState.EGS_PLAYING);
                    break;
                }
            case eGameState.EGS_GOAL_SCORED:
                {
                    // After the goal pause, the match ends once either score reaches scoreToWin;
                    // otherwise a screen transition runs, and RoundRestartCallback restarts the
                    // round without the intro.
                    if (stateTime >= Settings.sInst.GR_scoredDuration)
                    {
                        if (players[0].score >= scoreToWin || players[1].score >= scoreToWin)
                            SetState(eGameState.EGS_2P_FINISHED);
                        else
                        {
                            // The callback must be set before ShowScreen starts the transition, so
                            // the restart happens when the transition fires it.
                            ScreenManager.sInst.SetTransitionOnCallback(RoundRestartCallback);
                            ScreenManager.sInst.ShowScreen(ScreenManager.eScreens.ES_MAIN_GAME, true);
                            SetState(eGameState.EGS_RESTARTING);
                        }
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Non-full restart: state goes to EGS_PRE_START and the ball drops on the dropSide set by the
    /// last goal.
    /// </summary>
    void RoundRestartCallback()
    {
        RestartRound(false);
    }

    /// <summary>
    /// Steps the survival flow from intro and countdown to timed play, and then to finish, slump
    /// and report. The last three advance on Settings pause timers.
    /// </summary>
    void ProcessStateSurvival()
    {
        switch (gameState)
        {
            case eGameState.EGS_INTRO:
                {
                    bool leave = false;

                    if (round == 0)
                    {
                        // In round 0 the intro waits at least 0.5 s, then ends on a press made in
                        // the last 0.2 s; later rounds end it after the configured duration.
                        if (stateTime > 0.5f)
                        {
                            // leave the intro as soon as the player presses
                            if (Time.time - FingerDrag.lastPressTime < 0.2f)
                            {
                                // FingerDrag.lastPressTime was set far in the past on entering the
                                // intro, so only a new press can satisfy this.
                                leave = true;
                            }
                        }
                    }
                    else
                    {
                        // Later rounds use a fixed timer, so the player does not need to press to
                        // continue.
                        if (stateTime > Settings.sInst.GR_survivalIntroDuration)
                            leave = true;
                    }

                    if (leave)
                    {
                        SetState(eGameState.EGS_PRE_START);
                        ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_POPUP_BACKGROUND_ROUND);
                        ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_POPUP_BACKGROUND_CREST);
                        ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_ROUND_START);
                    }
                    break;
                }
            case eGameState.EGS_PRE_START:
                {
                    // Blink during countdown
                    if (stateTime % 1 > 0.5f)
                    {
                        // stateTime modulo 1 above 0.5 shows the duration in the second half of
                        // each second and blanks it in the first half, so it blinks once per
                        // second.
                        timerText.text = string.Format("{0:00}", soloRoundDuration);
                    }
                    else
                    {
                        timerText.text = string.Empty;
                    }

                    if (stateTime > Settings.sInst.GR_getReadyDuration)
                    {
                        SetState(eGameState.EGS_PLAYING);
                    }

                    break;
                }
            case eGameState.EGS_PLAYING:
                {
                    gameTime -= Time.deltaTime;
                    UpdatePickups();

                    // Adding 0.99 before truncating rounds the display up, so 2.3 s left shows 03
                    // and 0.005 s shows 00.
                    timerText.text = string.Format("{0:00}", (int)(gameTime + 0.99f));

                    // The critical check runs first, so below both thresholds only the faster 0.6
                    // s animation is started, and only when no timer animation is already running.
                    if (gameTime < Settings.sInst.timeLeftCritical)
                    {
                        if (timerText.GetComponent<LinearAnimator>().AnimationsActive() == 0)
                        {
                            timerText.GetComponent<LinearAnimator>().StartAnimator(1, LinearAnimator.eAnimateAxis.EAA_SCALE, 0.6f, false, -1);
                        }
                    }
                    else if (gameTime < Settings.sInst.timeLeftWarning)
                    {
                        if (timerText.GetComponent<LinearAnimator>().AnimationsActive() == 0)
                        {
                            timerText.GetComponent<LinearAnimator>().StartAnimator(0, LinearAnimator.eAnimateAxis.EAA_SCALE, 1f, false, -1);
                        }
                    }

                    // The round ends on time running out or on reaching the goal, whichever comes
                    // first, and RoundWon later tells which one happened.
                    if (gameTime <= 0 || RoundWon() == true)
                    {
                        SetState(eGameState.EGS_1P_FINISHED);
                    }

                    break;
                }
            case eGameState.EGS_1P_FINISHED:
                {
                    if (stateTime >= Settings.sInst.finishPauseBeforeSlump)
                        SetState(eGameState.EGS_1P_FINISHED_SLUMP);
                    break;
                }
            case eGameState.EGS_1P_FINISHED_SLUMP:
                {
                    if (stateTime >= Settings.sInst.finishPauseAfterSlump)
                        SetState(eGameState.EGS_1P_FINISHED_REPORT);
                    break;
                }
            case eGameState.EGS_1P_FINISHED_REPORT:
                {
                    FinalResultsController.sInst.UpdateLostAdvertButton(stateTime);
                    break;
                }
        }
    }

    /// <summary>
    /// Survival win test: player 0 has collected at least collectToWin pickups.
    /// </summary>
    public bool RoundWon()
    {
        return (players[0].collected >= Settings.sInst.collectToWin);
    }

    /// <summary>
    /// Goals outside EGS_PLAYING are ignored, so a ball still rolling into a goal during the goal
    /// pause does not score twice. It records the goal details, stops any special ball mode and
    /// enters EGS_GOAL_SCORED, which then drives the animations and the next drop side.
    /// </summary>
    public void GoalScored(int playerNo)
    {
        // only process Goals in play
        if (gameState == eGameState.EGS_PLAYING)
        {
            // Player 0 is told true when playerNo is 1, and player 1 is told true when playerNo is
            // 0.
            players[0].GetComponent<AimPlayer>().Goal(playerNo == 1);
            players[1].GetComponent<AimPlayer>().Goal(playerNo == 0);
            lastGoalScorer = sInst.ball.GetComponent<BallManager>().lastPlayerHit;
            // An own goal is when the ball's last hitter index equals playerNo.
            lastGoalOwnGoal = (sInst.ball.GetComponent<BallManager>().lastPlayerHit == playerNo);
            lastGoalScored = playerNo;
            dropSide = playerNo;
            ball.GetComponent<BallManager>().SetSpecial(BallManager.eSpecialMode.ESM_OFF, true);
            ball.GetComponent<BallManager>().SetGoal(true);
            SetState(eGameState.EGS_GOAL_SCORED);
        }
    }

    /// <summary>
    /// Shows the key guide after keyDiagramWaitTime seconds without a press while in intro,
    /// countdown or play. It hides the guide as soon as a press comes in or the game leaves those
    /// states. keysShown prevents a restart or re-hide on every frame.
    /// </summary>
    void ProcessKeyDiagrams()
    {
        if (keysShown)
        {
            // Hides on a press newer than the wait time, or on leaving the three in-game states.
            if (Time.time - FingerDrag.lastPressTime < Settings.sInst.keyDiagramWaitTime || (gameState != eGameState.EGS_PLAYING && gameState != eGameState.EGS_PRE_START && gameState != eGameState.EGS_INTRO))
            {
                SetKeyDiagramOff();
            }
        }
        else
        {
            if (Time.time - FingerDrag.lastPressTime > Settings.sInst.keyDiagramWaitTime)
            {
                // if we are in the game, fade it up
                if (gameState == eGameState.EGS_PLAYING || gameState == eGameState.EGS_PRE_START || gameState == eGameState.EGS_INTRO)
                {

                    // Multiplayer uses key frames 0 and 1, one per player, and survival uses frame
                    // 2.
                    if (gameMode == eGameMode.EGM_MULTIPLAYER)
                    {
                        keyFrames[0].gameObject.SetActive(true);
                        keyFrames[1].gameObject.SetActive(true);

                        keyFrames[0].StartAnimator(0, LinearAnimator.eAnimateAxis.EAA_ALPHA, 0.5f, false, -1);
                        keyFrames[1].StartAnimator(0, LinearAnimator.eAnimateAxis.EAA_ALPHA, 0.5f, false, -1);
                    }
                    else
                    {
                        keyFrames[2].gameObject.SetActive(true);
                        keyFrames[2].StartAnimator(0, LinearAnimator.eAnimateAxis.EAA_ALPHA, 0.5f, false, -1);
                    }
                    keysShown = true;
                    Global.DebugLog("Show Keys");
                }
            }
        }
    }
    /// <summary>
    /// Fades out the diagrams that are shown, picking up the fade from the matching point so a
    /// partly faded-in guide does not jump. If the fade-in had reached 0.3, the fade-out is started
    /// at 0.7; a negative reading is passed as 0.
    /// </summary>
    void SetKeyDiagramOff()
    {
        if (keysShown)
        {
            if (gameMode == eGameMode.EGM_MULTIPLAYER)
            {
                float amt1 = keyFrames[0].GetCurrentAnimTime();
                float amt2 = keyFrames[1].GetCurrentAnimTime();
                // A negative animation time is turned into 0 rather than 1 minus the reading.
                if (amt1 >= 0)
                {
                    amt1 = 1 - amt1;
                }
                else
                {
                    amt1 = 0;
                }
                if (amt2 >= 0)
                {
                    amt2 = 1 - amt2;
                }
                else
                {
                    amt2 = 0;
                }
                // Stopping any running fade-in first leaves only the fade-out animation on the
                // frame.
                keyFrames[0].StopAll();
                keyFrames[1].StopAll();
                keyFrames[0].StartAnimator(1, LinearAnimator.eAnimateAxis.EAA_ALPHA, Settings.sInst.keyDiagramFadeOutTime, false, amt1);
                keyFrames[1].StartAnimator(1, LinearAnimator.eAnimateAxis.EAA_ALPHA, Settings.sInst.keyDiagramFadeOutTime, false, amt2);
            }
            else
            {
                float amt = keyFrames[2].GetCurrentAnimTime();
                if (amt >= 0)
                {
                    amt = 1 - amt;
                }
                else
                {
                    amt = 0;
                }
                keyFrames[2].StopAll();
                keyFrames[2].StartAnimator(1, LinearAnimator.eAnimateAxis.EAA_ALPHA, Settings.sInst.keyDiagramFadeOutTime, false, amt);
            }

            // Cleared even though the fade is still running, so ProcessKeyDiagrams can show the
            // guide again later.
            keysShown = false;
            Global.DebugLog("Hide Keys");
        }

    }
    #endregion

    #region debug
    /// <summary>
    /// Debug overlay drawn only in Global.debugMode, inside the OnGUIScale scaling pair. A button
    /// steps options through pages 0 to 4, and the switch draws the chosen page.
    /// </summary>
    void OnGUI()
    {
        if (!Global.debugMode)
        {
            return;
        }

        Global.OnGUIScale();

        // TEST MENU
        if (options >= 0)
        {
            // options wraps with modulo 5, so pressing on page 4 goes back to 0, which draws no
            // page.
            if (GUI.Button(new Rect(0, 0, 90, 20), "OPT " + options))
                options = (options + 1) % 5;
        }

        // Page 1 swaps balls and tests ads, page 2 tunes gameplay, page 3 lists image loaders, and
        // page 4 exercises the IAP calls.
        switch (options)
        {
            case 1:
                // Test changing ball

                if (GUILayout.Button("Football"))
                {
                    SetBall("BALL_FOOTBALL");
                }
                if (GUILayout.Button("Beachball"))
                {
                    SetBall("BALL_BEACHBALL");
                }

                GUILayout.Button("Last Ad: " + AdManager.sInst.lastVideoSuccess);


                // Test HEYZAP 
                if (GUILayout.Button("Show Incentivised Ad"))
                {
                    AdManager.sInst.ShowVideo(AdManager.sInst.VideoTestCallback);
                }

                // Test SDK mediation
                if (GUILayout.Button("Mediation Test"))
                {
                    AdManager.sInst.TestSystem();
                }
                // Test full options menu, allows other sub-menus as well
                if (GUILayout.Button("\nTEST MENU OFF\n"))
                {
                    options = -1;
                }
                break;

            case 2:
                // Test play options menu
                // Reset all gameplay options, use current ball position and game mode
                if (GUI.Button(new Rect(100, 0, 95, 35), "RESET\n"))
                {
                    sInst.RestartRound(true);
                    options = 0;
                }

                // Game mode
                if (GUI.Button(new Rect(0, 40, 95, 35), "GAME:\n" + gameMode))
                {
                    // Steps through the modes modulo EGM_NUM, then restarts fully with the loaded
                    // level; InitGameMode is not rerun.
                    SetGame((eGameMode)((int)(this.gameMode + 1) % (int)eGameMode.EGM_NUM));
                    RestartRound(true);
                    options = 0;
                }

                // use goals
                if (GUI.Button(new Rect(200, 40, 95, 35), "GOALS\n" + useGoals))
                {
                    useGoals = !useGoals;
                    RestartRound(true);
                }
                // number of boxes
                if (GUI.Button(new Rect(300, 40, 95, 35), "BOXES\n" + useBoxes))
                {
                    // Box count cycles 0, 1, 2, 3 and back to 0, with a full restart after each
                    // change.
                    useBoxes = (useBoxes + 1) % 4;
                    RestartRound(true);
                }

                if (ball != null)
                {
                    // affect gravity
                    Vector3 temp = Physics.gravity;
                    // Gravity's y is kept between -50 and -1, so it always pulls downward.
                    temp.y = GUI.HorizontalSlider(new Rect(0, 80, 195, 35), temp.y, -50, -1);
                    Physics.gravity = temp;
                    GUI.Button(new Rect(195, 80, 95, 35), "G:" + temp.y + "\n");

                    // affect ball velocity
                    ball.GetComponent<ClampVelocity>().maxVelocity = GUI.HorizontalSlider(new Rect(300, 80, 195, 35), ball.GetComponent<ClampVelocity>().maxVelocity, 0.1f, 100);
                    Physics.gravity = temp;
                    GUI.Button(new Rect(495, 80, 95, 35), "BALLV:" + ball.GetComponent<ClampVelocity>().maxVelocity + "\n");
                }

                if (AimGameManager.oldGameMode == (int)eGameMode.EGM_MULTIPLAYER)
                {
                    // Animation Speed
                    LlamaController.FRAME_POSE_TRANSITION_TIME = GUI.HorizontalSlider(new Rect(0, 120, 195, 35), LlamaController.FRAME_POSE_TRANSITION_TIME, 0.01f, 20);
                    GUI.Button(new Rect(195, 120, 195, 35), "ANIM SPEED:" + LlamaController.FRAME_POSE_TRANSITION_TIME + "\n");

                    // Jump Speed
                    LlamaController.jumpStrength = GUI.HorizontalSlider(new Rect(0, 160, 195, 35), LlamaController.jumpStrength, 1, 1000);
                    GUI.Button(new Rect(195, 160, 195, 35), "JUMP STR:" + LlamaController.jumpStrength + "\n");
                    // Hop Speed
                    LlamaController.hopStrength = GUI.HorizontalSlider(new Rect(0, 200, 195, 35), LlamaController.hopStrength, 1, 500);
                    GUI.Button(new Rect(195, 200, 195, 35), "HOP STR:" + LlamaController.hopStrength + "\n");
                }
                else
                {
                    // Jump Speed
                    Settings.sInst.jumpStrength = GUI.HorizontalSlider(new Rect(0, 120, 195, 35), Settings.sInst.jumpStrength, 0.01f, 20);
                    GUI.Button(new Rect(195, 120, 195, 35), "JUMP SPEED:" + Settings.sInst.jumpStrength + "\n");

                    Settings.sInst.specialBuildScale = GUI.HorizontalSlider(new Rect(0, 200, 195, 35), Settings.sInst.specialBuildScale, 0.01f, 1);
                    GUI.Button(new Rect(195, 200, 195, 35), "SP Build rate:" + Settings.sInst.specialBuildScale + "\n");
                }
                break;

            case 3:
                Rect buttonRect = new Rect(0, 50, 195, 35);
                foreach (ImageLoader loader in ImageLoaderManager.loaders)
                {
                    GUI.Button(buttonRect, "L: " + loader.name + "  Loaded: " + loader.imageLoaded);
                    // Buttons are laid out in rows of three, at x 0, 200 and 400, wrapping to a
                    // new row 40 pixels lower once x reaches 600.
                    buttonRect.x += 200;
                    if (buttonRect.x >= 600)
                    {
                        buttonRect.x = 0;
                        buttonRect.y += 40;
                    }
                }
                break;

            case 4:
                Rect testButtonRect = new Rect(0, 50, 150, 35);
                // Reinitialises IAP with print callbacks in place of the handlers registered in
                // Start.
                if (GUI.Button(testButtonRect, "Init"))
                {
                    Action onSuccess = () => { print("Playfab Initialised Correctly"); };
                    Action<PlayFabError> onError = (PlayFabError e) => { print(e.ErrorMessage); };

                    IAPManager.instance.Initialise(onSuccess, onError);
                }

                testButtonRect.x += 150;
                string titleData;
                // The && runs TryGetTitleData only on the frame the button is clicked.
                if (GUI.Button(testButtonRect, "Title Data") && IAPManager.instance.TryGetTitleData("VIDEO_COIN_REWARD", out titleData))
                {
                    IAPManager.instance.callStatus = "VIDEO_COIN_REWARD: " + titleData;
                }

                testButtonRect.x += 150;
                if (GUI.Button(testButtonRect, "100 Coins"))
                {
                    // Test adding 100 coins
                    Action onSuccess = () => { print("Playfab Initialised Correctly"); };
                    Action<PlayFabError> onError = (PlayFabError e) => { print(e.ErrorMessage); };
                    IAPManager.instance.AddCoins(100, onSuccess);
                }

                testButtonRect.x += 150;
                if (GUI.Button(testButtonRect, "1000 Coins"))
                {
                    // Test adding 1000 coins
                    Action onSuccess = () => { print("Playfab Initialised Correctly"); };
                    Action<PlayFabError> onError = (PlayFabError e) => { print(e.ErrorMessage); };
                    IAPManager.instance.AddCoins(1000, onSuccess);
                }
                testButtonRect.x = 0;
                testButtonRect.y += testButtonRect.height;
                // Test buying without enough coins
                if (GUI.Button(testButtonRect, "Buy Football"))
                {
                    Action onSuccess = () => { print("bought football "); };
                    Action<PlayFabError> onError = (PlayFabError e) => { IAPManager.instance.callStatus = e.ErrorMessage; };
                    IAPManager.instance.BuyItem("BALL_FOOTBALL", onSuccess, onError);
                }

                testButtonRect.x += 150;
                if (GUI.Button(testButtonRect, "Small Coin Pack"))
                {
                    Action onSuccess = () => { IAPManager.instance.callStatus = "Pack bought! Coins now at: " + IAPManager.instance.Coins; };
                    Action<PlayFabError> onError = (PlayFabError e) => { IAPManager.instance.callStatus = e.ErrorMessage; };
                    IAPManager.instance.BuyCoinPack("COIN_PACK_SMALL", onSuccess, onError);
                }

                testButtonRect.x = 0;
                testButtonRect.y += testButtonRect.height;
                if (GUI.Button(testButtonRect, "IAP Sync"))
                {
                    Action onSuccess = () => { IAPManager.instance.callStatus = "Pack bought! Coins now at: " + IAPManager.instance.Coins; };
                    Action<PlayFabError> onError = (PlayFabError e) => { IAPManager.instance.callStatus = e.ErrorMessage; };
                    // Builds a single local coin pack and passes it to UpdateCoinPacks, then shows
                    // its fields in the status text.
                    var data = new CoinPackData
                    {
                        productId = "COIN_PACK_SMALL",
                        coinsAwarded = 1000,
                        price = "lols",
                        name = "cheese",
                        currencyCode = "bananas"
                    };
                    CoinPackData[] packs = { data };
                    IAPManager.instance.UpdateCoinPacks(packs);

                    IAPManager.instance.callStatus = data.productId + " coins: " + data.coinsAwarded + " " + data.price + " " + data.currencyCode;
                }

                testButtonRect.x += 150;
                if (GUI.Button(testButtonRect, "Unlock all"))
                {
                    PurchaseManager.sInst.CheatUnlockAll();
                }

                // The status area covers the screen below y 200 and is drawn as two black boxes
                // under the white IAP status label.
                Rect msgRect = new Rect(0, 200, Screen.width, Screen.height - 200);
                GUI.color = Color.black;
                GUI.Box(msgRect, string.Empty);
                GUI.Box(msgRect, string.Empty);
                GUI.color = Color.white;
                GUI.Label(msgRect, IAPManager.instance.callStatus);

                break;
            default:
                break;
        }

        Global.OnGUIScaleEnd();
    }

    #endregion

    #region Difficulty

    /// <summary>
    /// Maps time in the current state to 0..1: with timeToHardestSetting at 30, 15 s into play
    /// gives 0.5 and anything past 30 s gives 1. It is used to sample the pickup curves, and
    /// because SetState zeroes stateTime it restarts at each state change.
    /// </summary>
    float GameDifficultyRange()
    {
        // called 0 - 1 from start of round to transition round.
        return Mathf.Clamp01(stateTime / Settings.sInst.timeToHardestSetting);
    }

    #endregion


    #region Pickups

    /// <summary>
    /// Called each survival play frame, it adds at most one pickup per frame until the active count
    /// reaches the curve's target, which is never below 1. A target of 2.4 keeps spawning while the
    /// count is 0, 1 or 2, so up to 3 can be active.
    /// </summary>
    public void UpdatePickups()
    {
        // replenish here
        if (activePickupsCount < Mathf.Max(Settings.sInst.numActivePickups.Evaluate(GameDifficultyRange()), 1))
        {
            // Logs the count and the unclamped curve value each time a pickup is added.
            Global.DebugLog("Addin pickup as we have " + activePickupsCount + " when target is " + Settings.sInst.numActivePickups.Evaluate(GameDifficultyRange()));
            GenerateSinglePickup(false);
        }
    }

    public void PickupCollected(Pickup pickup, Vector3 hitPoint)
    {
        switch (pickup.pickupType)
        {
            case Pickup.ePickupType.EPT_SINGLE_COLLECT:
                {
                    // A reward needs a player to have touched the ball, time left and the round
                    // not yet won; otherwise the pickup is still cleared and counted down with no
                    // reward.
                    if (sInst.ball.GetComponent<BallManager>().lastPlayerHit >= 0 && gameTime > 0 && !RoundWon())
                    {
                        // The time bonus is at least 1 s: a countdownTime of 0.4 adds 1 s and 1
                        // score, and the floater shows 1.
                        gameTime += Mathf.Max(1, pickup.countdownTime);
                        players[0].SetScore(Mathf.Max(1, pickup.countdownTime), true);
                        SetCollected(1, true);

                        // clamp to max time
                        gameTime = Mathf.Clamp(gameTime, 0, Settings.sInst.maxTimerValue);
                        // The floater shows countdownTime rounded up, even when the time added was
                        // raised to the 1 s minimum.
                        GetComponent<ScoreFloaterManager>().SetFloater(pickup.gameObject.transform.position, Mathf.CeilToInt(pickup.countdownTime));
                    }

                    // Runs for every reward outcome, and the hit and wool effects also play, so
                    // the collected pickup always vanishes.
                    pickup.CollectPickup(true);

                    // sheep wool and hit fx
                    PickupHitFX(pickup.transform.position, hitPoint);
                    break;
                }
        }
        // Decremented for every pickup type, including ones the switch does not handle.
        activePickupsCount--;
    }

    void PickupHitFX(Vector3 sheepPos, Vector3 hitPoint)
    {

        sheepHitFX.transform.position = hitPoint;
        sheepHitFX.Play();

        sheepWoolFX.transform.position = sheepPos;
        sheepWoolFX.Play();
    }
    /// <summary>
    /// The pickup is cleared with no reward and leaves the active count.
    /// </summary>
    public void PickupLost(Pickup pickup)
    {
        pickup.CollectPickup(false);
        activePickupsCount--;
    }

    /// <summary>
    /// The HUD shows the items still needed: with collectToWin 10 and 7 collected it shows 3.
    /// </summary>
    void UpdateCollected()
    {
        survivalGoal.text = (Settings.sInst.collectToWin - players[0].collected).ToString();
    }

    /// <summary>
    /// Only the single pickups are cleared, and the count is zeroed whatever the per-pickup state
    /// was.
    /// </summary>
    void ResetPickups()
    {
        if (levelData.singlePickups != null)
        {
            foreach (Pickup pickup in levelData.singlePickups)
            {
                pickup.ClearPickup();
            }
        }
        activePickupsCount = 0;
    }


    /// <summary>
    /// Enables one inactive pickup. The random start index is drawn from the first range entries,
    /// where range is the array length times the difficulty curve, rounded; with 10 pickups and a
    /// curve value of 0.3, it is drawn from 0 to 2. From that start it scans forward with
    /// wrap-around, so when that part is full the next free slot anywhere is used. forceAll widens
    /// the start range to the whole array.
    /// </summary>
    void GenerateSinglePickup(bool forceAll)
    {
        // RANDOM GENERATION based on current difficulty.
        int range = Mathf.RoundToInt(levelData.singlePickups.Length * Settings.sInst.upperPickupsInclusion.Evaluate(GameDifficultyRange()));

        // if we want to force enable the whole thing to generate a fireworks effect
        if (forceAll == true)
        {
            // Used by the 1P finish effect so the start can fall anywhere in the level.
            range = levelData.singlePickups.Length;
        }

        // get random pickup
        int startIdx = Mathf.Clamp(UnityEngine.Random.Range(0, range), 0, levelData.singlePickups.Length - 1);

        // Logs the computed range and the chosen start index for each spawn.
        Global.DebugLog("Random Range: " + range + "  resulting in: " + startIdx);

        // At most one pass over the array, so it stops once every pickup has been checked.
        for (int i = 0; i < levelData.singlePickups.Length; i++)
        {
            // check if it's already on
            if (levelData.singlePickups[startIdx].ani.gameObject.activeSelf == false)
            {
                // The pickup's lifetime comes from the difficulty curve at this moment, and the
                // active count is raised at once so UpdatePickups sees it this frame.
                levelData.singlePickups[startIdx].EnablePickup(Settings.sInst.timePerPickup.Evaluate(GameDifficultyRange()));
                activePickupsCount++;
                return;
            }

            // scan next potential
            startIdx = (startIdx + 1) % levelData.singlePickups.Length;
        }
        // Reached when every pickup is already active; nothing is enabled and the count is
        // unchanged.
        Global.DebugLogWarning("Failed to generate a pickup");
    }

    #endregion

    #region Characters and Game Mode

    /// <summary>
    /// Only stores the mode; InitGameMode, called from OpenGame, applies it.
    /// </summary>
    public void SetGame(eGameMode newGameMode)
    {
        gameMode = newGameMode;
    }

    void InitGameMode()
    {
        // Sets FingerDrag's multiplayer flag and player 1's activity from the mode, then the
        // mode's boxes, goals and special bar flag. Physics gravity, the camera and the movement
        // tuning are then taken from the loaded level, so levelData must be loaded first.
        FingerDrag.sInst.multiplayer = (gameMode == eGameMode.EGM_MULTIPLAYER);

        // turn off 2nd player in SOLO mode, needed for NW also.
        players[1].gameObject.SetActive(gameMode != eGameMode.EGM_SURVIVAL);

        switch (gameMode)
        {
            case eGameMode.EGM_MULTIPLAYER:
                {
                    AimGameManager.sInst.useBoxes = 1;
                    useGoals = true;

                    useSpecialBar = Settings.sInst.useSpecialFor2P;

                    break;
                }
            case eGameMode.EGM_SURVIVAL:
                {
                    AimGameManager.sInst.useBoxes = 0;
                    AimGameManager.sInst.useGoals = false;

                    useSpecialBar = Settings.sInst.useSpecialFor1P;

                    break;
                }
        }

        // default settings
        Physics.gravity = new Vector3(0.0f, levelData.gravity, 0.0f);
        // The camera is moved to the level's marker and sized to the level's cameraSize.
        gameCamera.GetComponent<CameraShifter>().SetPosition(levelData.cameraPos.transform.position);
        gameCamera.GetComponent<AspectHorizontalLock>().SetSize(levelData.cameraSize);

        // set game specific settings
        Settings.sInst.sidewaysDampenLerp = levelData.sidewaysDampenLerp;
        // Level values are copied into the shared Settings asset, so they stay in effect until
        // another level overwrites them.
        Settings.sInst.dashSlowdownLerp = levelData.dashSlowdownLerp;
    }

    #endregion

    /// <summary>
    /// On regaining focus it reports the games and unscaled seconds since the previous gain,
    /// restarts both counters, and opens the pause menu if the game was in play. Buttons are reset
    /// on both gain and loss, so input held while switching away is cleared.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            UnityAnalyticsIntegration.Track("Session", new Dictionary<string, object>
            {
                { "GamesInSession", gamesInSession },
                { "TimeOfSession", Time.unscaledTime - timeOfSession }
            });

            gamesInSession = 0;
            timeOfSession = Time.unscaledTime;

            // Opens the pause menu only during play and only when it is not already open.
            if (gameState == eGameState.EGS_PLAYING && !ScreenManager.sInst.PauseMenuActive())
            {
                ScreenManager.sInst.Action_RequestPauseMenu();
            }
        }
        FingerDrag.sInst.Reset();
    }

    /// <summary>
    /// add=true adds value to the count and plays the goal pulse for positive amounts; add=false
    /// sets it outright. Both paths refresh the remaining-count HUD.
    /// </summary>
    public void SetCollected(int value, bool add)
    {
        if (add == true)
        {
            players[0].collected += value;

            // Only gains animate; adding 0 or a negative amount changes the count silently.
            if (value > 0)
            {
                // animate survival goal
                survivalGoal.GetComponent<LinearAnimator>().StartAnimator(0, LinearAnimator.eAnimateAxis.EAA_SCALE, 1f, false, -1f);
            }
        }
        else
        {
            players[0].collected = value;
        }

        // update HUD

        UpdateCollected();
    }

    /// <summary>
    /// Destroys the current ball first, then loads the named one and runs its Init and Reset. An
    /// empty name leaves ball null; a null name is not expected, since its Length is read.
    /// </summary>
    public void SetBall(string ballName)
    {
        //destroy older ball + scripts
        if (ball != null)
        {
            // Nulling the reference right away keeps later code from seeing the ball, which is
            // destroyed at the end of the frame.
            GameObject.Destroy(ball);
            ball = null;
        }

        if (ballName.Length > 0)
        {
            ball = SetupManager.sInst.LoadBall(ballName);
            ball.GetComponent<BallManager>().Init();
            ball.GetComponent<BallManager>().Reset();
        }
    }

    /// <summary>
    /// Purchases and screens are refreshed from the IAP data, and server-side settings are loaded
    /// once IAP is ready.
    /// </summary>
    void OnIAPInitSuccess()
    {
        PurchaseManager.sInst.UpdateIAPs();
        Settings.sInst.UpdateServerSideGameData();
        PurchaseManager.sInst.RefreshScreens(false);
        Global.DebugLog("IAP initialised (player has " + IAPManager.instance.Coins + " coins)");
    }

    /// <summary>
    /// Refreshes the same purchase screens and server data as the success path and also queues a
    /// localized not-connected message, so the game runs on without IAP.
    /// </summary>
    void OnIAPInitFail(PlayFabError error)
    {
        Global.DebugLog("IAP initialisation failed: " + error.ErrorMessage);
        PurchaseManager.sInst.UpdateIAPs();
        PurchaseManager.sInst.RefreshScreens(false);
        MessageManager.sInst.QueueMessage(Localization.GetText("#ERROR_NOT_CONNECTED"));
        Settings.sInst.UpdateServerSideGameData();
    }
}
