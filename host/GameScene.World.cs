// Scene 0's world, as the scene file and the prefabs under Resources hold it: the game camera, the
// on-screen buttons (FingerDrag), the FX pool, the set with the two players (aim zones, kickers,
// arrows, combo loggers), the in-game HUD under the main game screen (special bars, scores, combo
// reports, timer, survival goal, key diagrams, round-start and goal animations, fader), the score
// floaters, and the assets: the level prefabs (Levels/<arena>), the balls (Balls/<ball>), the two
// llama rigs (Llamas/P1, Llamas/P2) and their textures, the costumes (Items/<item>) and the
// effects. Plain: no art, no layout beyond the rects input tests and the ranges kicks need.
//
// Names a host command can use (see DescribeWorld for the live state):
//   players: Player1, Player2; balls: BALL_FOOTBALL(Clone), BALL_BEACHBALL(Clone);
//   level: <ARENA>(Clone) with Floor, WallLeft, WallRight, Ceiling, Goal0 (player 1's goal, left),
//   Goal1 (player 2's goal, right), GoalPost0/1, Bale0..Bale3 (2P arenas), Sheep0..Sheep7 (1P arenas);
//   save zones: SaveZone1/2, SuperSaveZone1/2; on-screen buttons: P1Left P1Right P1Kick P1Jump,
//   P2Left P2Right P2Kick P2Jump (2P), SoloLeft SoloRight SoloKick SoloJump (1P).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using static Host.Kit;

namespace Host
{
    public partial class GameScene
    {
        // ------------------------------------------------------------------ layout values

        /// <summary>The players stand on the floor at this height; the ball drops at y = 5.</summary>
        const float WGroundY = 1.5f;
        /// <summary>The players' start x (each level's MoveLimits start markers), mirrored for player 2.</summary>
        const float WStartX = 1.2f;
        /// <summary>Goal mouths at ±GoalX.</summary>
        const float WGoalX = 8f;

        /// <summary>
        /// These suffixes turn player index 0/1 into the "1"/"2" in names like Player1, SaveZone2
        /// and GoalTarget1. WorldWire looks some of those objects up by these exact names.
        /// </summary>
        static readonly string[] wSuffix = { "1", "2" };

        public GameObject wRoot;
        public GameObject wSet;
        /// <summary>
        /// Filled by WorldSet. The array index equals each AimPlayer's playerNo and the index used
        /// by the HUD, button and save zone loops.
        /// </summary>
        public AimPlayer[] wPlayers = new AimPlayer[2];
        public GameObject wCamera;
        public FingerDrag wFingerDrag;
        public FXManager wFX;
        public GameObject wKickFX;
        /// <summary>
        /// Built in WorldAssets before WorldSet runs, because WorldPlayer assigns wLlamaRigs[p] as
        /// that player's llamaPrefab.
        /// </summary>
        public GameObject[] wLlamaRigs = new GameObject[2];
        /// <summary>
        /// Keyed by the prefab names from Catalog.Levels.
        /// </summary>
        public Dictionary<string, GameObject> wLevels = new Dictionary<string, GameObject>();
        /// <summary>
        /// Keyed by ball prefab name. WorldWire reads "BALL_FOOTBALL" and "BALL_BEACHBALL"
        /// directly, so a renamed catalogue ball must be renamed there too.
        /// </summary>
        public Dictionary<string, GameObject> wBalls = new Dictionary<string, GameObject>();

        /// <summary>
        /// The order matters. The assets come first because balls, levels and FX use the
        /// controllers and the kick effect. FingerDrag and the set are built before the HUD,
        /// because the HUD writes into wFingerDrag and wPlayers. WorldWire runs last and reads
        /// everything built before it.
        /// </summary>
        void BuildWorld()
        {
            wRoot = Obj("World", root);

            WorldAssets();

            // Creation order is update order: FingerDrag turns touches into button states before
            // the players read them (AimGameManager, made by BuildManagers, maps the keys first).
            wCamera = WorldCamera();
            wFingerDrag = WorldFingerDrag();
            // Needs cFX, which WorldAssets has already set by this point.
            wFX = WorldFX();

            wSet = WorldSet();
            WorldHUD();
            // Hands the finished objects to the game manager. It must follow WorldSet and
            // WorldHUD, because it finds children of the set by name and reads the HUD fields.
            WorldWire();
        }

        // ================================================================== assets

        void WorldAssets()
        {
            // Runs first among the assets: WorldBall uses cFireball, WorldLevel uses cSheep and
            // WorldLlama uses cLlama, and all three would get null controllers if this ran later.
            WorldControllers();
            // Made before the balls and levels, because each ball's kickPrefab and each goal
            // post's particlePrefab point at this object.
            wKickFX = WorldParticlePrefab("FX_Kick", "FX/FX_Kick", 0.3f);
            foreach (ItemData ball in Catalog.Balls()) wBalls[ball.prefabName] = WorldBall(ball.prefabName);
            foreach (string level in Catalog.Levels()) wLevels[level] = WorldLevel(level);
            // One rig per player, with index 0 facing right and index 1 mirrored.
            for (int i = 0; i < 2; i++) wLlamaRigs[i] = WorldLlama(i);
            foreach (ItemData item in Catalog.Items())
            {
                // Items with cost 0 or an empty prefab name get no costume prefab, which leaves
                // out the no-costume entry.
                if (item.cost > 0 && item.prefabName != "") WorldCostume(item.prefabName);
            }
        }

        /// <summary>A one-shot effect that removes itself when its particles have played.</summary>
        static GameObject WorldParticlePrefab(string name, string path, float duration)
        {
            // Emits 30 particles a second and does not loop, so with duration 0.3 one play gives
            // about 9 particles, each living as long as the effect runs.
            GameObject fx = Prefab(name, path, typeof(ParticleSystem), typeof(ParticlePlayThenRemove));
            ParticleSystem ps = fx.GetComponent<ParticleSystem>();
            ps.duration = duration;
            ps.loop = false;
            ps.startLifetime = duration;
            ps.emissionRate = 30;
            return fx;
        }

        /// <summary>
        /// By default the effect neither plays on awake nor loops, and its particle lifetime equals
        /// its duration.
        /// </summary>
        static ParticleSystem WParticles(string name, GameObject parent, bool playOnAwake = false, bool loop = false, float duration = 1f)
        {
            GameObject go = Obj(name, parent, typeof(ParticleSystem));
            ParticleSystem ps = go.GetComponent<ParticleSystem>();
            ps.playOnAwake = playOnAwake;
            ps.loop = loop;
            ps.duration = duration;
            ps.startLifetime = duration;
            return ps;
        }

        /// <summary>
        /// Each call makes its own Standard material under the given name, so two meshes never
        /// share a material instance.
        /// </summary>
        static MeshRenderer WMesh(GameObject go, string material)
        {
            MeshRenderer r = Get<MeshRenderer>(go);
            r.sharedMaterial = new Material(Shader.Find("Standard")) { name = material };
            return r;
        }

        // ------------------------------------------------------------------ controllers

        RuntimeAnimatorController cFX, cFireball, cButton, cSheep,
            cBarFrame, cFloater, cComboPanel, cComboType, cRoundStart,
            cGoal, cLlama;

        /// <summary>
        /// In the states below, one with a trigger and a follow-on state plays once and returns,
        /// while a looping state holds until something else is triggered.
        /// </summary>
        void WorldControllers()
        {
            // FXManager.ShowFX: "Start" replays the effect.
            cFX = Controller("FX", new string[0],
                State("FX_Idle", 0.1f),
                State("FX_Play", 0.5f, "Start", "FX_Idle"));
            // BallManager: the special fireball trail, "On" with the ping-pong shot, "Off" when it ends.
            cFireball = Controller("SpecialFireball", new string[0],
                State("Fireball_Off", 0.1f),
                State("Fireball_On", 1f, "On"),
                State("Fireball_Stop", 0.2f, "Off", "Fireball_Off"));
            // FingerDrag.SetButtonState: the pressed look follows the "ButtonDown" bool.
            cButton = Controller("TouchButton", new[] { "ButtonDown" }, State("Button_Idle", 1f));
            // Pickup: "Appear" when enabled, "Hit" when the ball collects it, "Exit" when its time is
            // up; the hit and exit clips end with an event that clears (hides) the sheep.
            cSheep = Controller("Sheep", new string[0],
                State("Sheep_Hidden", 0.1f),
                State("Sheep_Appear", 0.4f, "Appear", "Sheep_Idle"),
                WLoop(State("Sheep_Idle", 1f)),
                State("Sheep_Hit", 0.6f, "Hit").Event(0.6f, "ClearPickup"),
                State("Sheep_Exit", 0.5f, "Exit").Event(0.5f, "ClearPickup"));
            // PlayerHUD's bar frame: the failed-special shake and its reset.
            cBarFrame = Controller("SpecialBarFrame", new string[0],
                State("BarFrame_Idle", 0.1f),
                State("BarFrame_Fail", 0.5f, "SpecialShotFail", "BarFrame_Idle"),
                State("BarFrame_FailOff", 0.05f, "SpecialShotFailOff", "BarFrame_Idle"));
            // ScoreFloaterManager: "+N" rises and fades.
            cFloater = Controller("ScoreFloater", new string[0],
                State("Floater_Idle", 0.1f),
                State("Floater_Play", 1f, "Play", "Floater_Idle"));
            // The combo panel's Show plays into the looping On state, which holds until Hide
            // returns the panel to Off. IsPlayer1 is the only extra parameter, as in the goal
            // banner.
            cComboPanel = Controller("ComboPanel", new[] { "IsPlayer1" },
                State("ComboPanel_Off", 0.1f, "Off"),
                State("ComboPanel_Show", 0.3f, "Show", "ComboPanel_On"),
                WLoop(State("ComboPanel_On", 1f)),
                State("ComboPanel_Hide", 0.3f, "Hide", "ComboPanel_Off"));
            // The show-and-hide state has no trigger, so only a direct play of the state enters
            // it. It then falls back to idle.
            cComboType = Controller("ComboType", new string[0],
                State("ComboType_Idle", 0.1f),
                State("ComboTypeShowHide", 1f, null, "ComboType_Idle"));
            // AimGameManager EGS_PRE_START: the 3-2-1 "Ka-Baah" countdown.
            cRoundStart = Controller("RoundStart", new string[0],
                State("RoundStart_Idle", 0.1f),
                State("RoundStart_Countdown", 3f, "StartCountdown", "RoundStart_Idle"));
            // AimGameManager EGS_GOAL_SCORED: the goal banner, to the scorer's side (IsPlayer1).
            cGoal = Controller("GoalAnim", new[] { "IsPlayer1" },
                State("GoalAnim_Idle", 0.1f),
                State("GoalAnim_Goal", 2f, "Goal", "GoalAnim_Idle"),
                State("GoalAnim_OwnGoal", 2f, "OwnGoal", "GoalAnim_Idle"));
            // The llama rig. Triggers as AimPlayer sets them; its hit clips are entered by CrossFade
            // and the flip by Play; the walk clip sends WalkForward/WalkBackward to PlayerHelper.
            // The Speed float (forward > 0) walks from idle or the other walk, so that jumps and kicks
            // play out, and the PlayerWon/PlayerLost bools pose from any state, as the controller's
            // parameter transitions do.
            Func<float, Func<Animator, bool>> walk = sign => a => sign * a.GetFloat("Speed") > 0.1f && !a.GetBool("PlayerWon") && !a.GetBool("PlayerLost")
                && Array.Exists(new[] { "Llamas_Idle", "Llama_Walk", "Llama_Walk_Back" }, n => a.GetCurrentAnimatorStateInfo(0).IsName(n));
            // Walking needs sign times Speed above 0.1: Speed 2 passes walk(1) but gives -2 for
            // walk(-1), and Speed 0.05 passes neither, so the rig goes back to idle. Walks start
            // only from idle or the other walk, so jumps and kicks finish first. The win and lose
            // poses hold for as long as their bools stay true.
            cLlama = Controller("Llama", new[] { "Speed", "VerticalVel", "Jumping", "PlayerWon", "PlayerLost" },
                WLoop(State("Llamas_Idle", 1f)),
                WWhen(State("Llama_Walk", 0.8f), walk(1)).Event(0.2f, "WalkForward").Event(0.6f, "WalkForward"),
                WWhen(State("Llama_Walk_Back", 0.8f), walk(-1)).Event(0.2f, "WalkBackward").Event(0.6f, "WalkBackward"),
                State("Llama_Jump_Start", 0.15f, "JumpStart", "Llama_Jump_Air"),
                WLoop(State("Llama_Jump_Air", 0.5f)),
                State("Llama_Jump_Land", 0.15f, "JumpEnd", "Llamas_Idle"),
                State("Llama_Header", 0.35f, null, "Llamas_Idle"),
                State("llama_Back_Leg_Kick", 0.35f, null, "Llamas_Idle"),
                State("llama_Front_Leg_Kick", 0.35f, null, "Llamas_Idle"),
                State("Llama_Special_Flip", 0.8f, null, "Llamas_Idle"),
                WWhen(State("Llama_Win", 1f), a => a.GetBool("PlayerWon")),
                WWhen(State("Llama_Lose", 1f), a => a.GetBool("PlayerLost")));
            // Speed and VerticalVel become floats. Every other parameter except the JumpStart and
            // JumpEnd triggers becomes a bool, which covers Jumping, PlayerWon and PlayerLost.
            foreach (AnimatorControllerParameter p in cLlama.parameters)
            {
                if (p.name == "Speed" || p.name == "VerticalVel") p.type = AnimatorControllerParameterType.Float;
                else if (p.name != "JumpStart" && p.name != "JumpEnd") p.type = AnimatorControllerParameterType.Bool;
            }
        }

        static AnimatorState WLoop(AnimatorState s)
        {
            s.loop = true;
            return s;
        }

        /// <summary>A looping state held while the condition holds, then left to idle.</summary>
        static AnimatorState WWhen(AnimatorState s, Func<Animator, bool> when)
        {
            // The exit state is hard-wired to Llamas_Idle, so this helper only suits the llama
            // controller.
            s.when = when;
            s.next = "Llamas_Idle";
            return WLoop(s);
        }

        // ------------------------------------------------------------------ balls

        GameObject WorldBall(string name)
        {
            // The beach ball is lighter and slower than the football: mass 0.3 vs 1, drag 0.3 vs
            // 0.05, top speed 14 vs 20 and scale 1.0 vs 0.72.
            bool beach = name == "BALL_BEACHBALL";
            GameObject ball = Prefab(name, "Balls/" + name, typeof(Rigidbody), typeof(SphereCollider), typeof(BallManager), typeof(ClampVelocity), typeof(BallSettings));
            ball.tag = "Ball";
            WMesh(ball, name);

            // This bounciness is repeated in BallSettings.ballBounciness below, so the two values
            // must be changed together.
            PhysicMaterial normal = new PhysicMaterial(name + "_Normal") { bounciness = beach ? 0.99f : 0.6f };
            // With the Maximum combine, a contact uses the larger of the two surfaces' bounciness,
            // which is 1 whatever the ball hits.
            PhysicMaterial bouncy = new PhysicMaterial(name + "_Bouncy") { bounciness = 1f, bounceCombine = PhysicMaterialCombine.Maximum };

            Rigidbody rb = ball.GetComponent<Rigidbody>();
            rb.mass = beach ? 0.3f : 1f;
            rb.drag = beach ? 0.3f : 0.05f;
            // Freezing z keeps the ball in the play plane at z = 0, the plane every level box and
            // marker sits on.
            rb.constraints = RigidbodyConstraints.FreezePositionZ;
            SphereCollider col = ball.GetComponent<SphereCollider>();
            col.radius = 0.5f;
            // The ball starts with the normal material. BallManager receives both materials below
            // so it can switch between them.
            col.material = normal;

            BallSettings bs = ball.GetComponent<BallSettings>();
            bs.maxSpeed = beach ? 14f : 20f;
            bs.ballBounciness = beach ? 0.99f : 0.6f;
            bs.ballScale = beach ? 1.0f : 0.72f;
            bs.pingPongDuration = 3f;
            bs.pingPongBallSpeed = 15f;

            // This effect plays on awake and loops, but with emission off it shows nothing until
            // emission is turned on.
            ParticleSystem pingPong = WParticles("PingPongFX", ball, true, true, 1f);
            pingPong.enableEmission = false;
            GameObject fireball = Obj("Fireball", ball);
            Anim(fireball, cFireball);
            // Starts hidden, so the fireball animator sits on an inactive object until the special
            // shot shows it.
            fireball.SetActive(false);

            BallManager bm = ball.GetComponent<BallManager>();
            bm.specialPingPongFX = pingPong;
            bm.specialFireball = fireball.GetComponent<Animator>();
            bm.angularRate = 1f;
            bm.impactSoundLevel = 0.1f;
            bm.explosionStrength = 50f;
            bm.ball_Normal = normal;
            bm.ball_Bouncy = bouncy;
            // -1 means no player has touched the ball yet, which DescribeWorld prints as "none".
            bm.lastPlayerHit = -1;
            // The kick effect that WorldAssets made before this method ran.
            bm.kickPrefab = wKickFX;
            return ball;
        }

        // ------------------------------------------------------------------ levels

        static readonly Dictionary<string, float> wLevelGravity = new Dictionary<string, float>
        {
            { "ARENA_FARM", -7f }, { "ARENA_BEACH", -6f }, { "ARENA_FIELD", -7f }, { "ARENA_SNOW", -5f },
        };

        GameObject WorldLevel(string name)
        {
            // A name in the two-player list gets goals, posts and bales. Every other name gets
            // sheep pickups.
            bool multiplayer = Array.Exists(Catalog.ArenasMP(), a => a.prefabName == name);
            GameObject level = Prefab(name, "Levels/" + name, typeof(LevelDataManager));
            LevelDataManager ldm = level.GetComponent<LevelDataManager>();
            // Any arena without an entry in wLevelGravity falls back to -7.
            ldm.gravity = wLevelGravity.ContainsKey(name) ? wLevelGravity[name] : -7f;
            ldm.playerGravityMultiplier = 1f;
            ldm.playerJumpMultiplier = 1f;
            // The snow arena keeps more speed: 0.95 and 0.85 against 0.8 and 0.7 everywhere else.
            ldm.sidewaysDampenLerp = name == "ARENA_SNOW" ? 0.95f : 0.8f;
            ldm.dashSlowdownLerp = name == "ARENA_SNOW" ? 0.85f : 0.7f;

            GameObject camPos = Obj("CameraPos", level);
            // This is the same spot WorldCamera gives the game camera, (0, 4.5, -10). The level
            // asks for orthographic size 9.5, while the camera starts at 5.3.
            camPos.transform.localPosition = new Vector3(0, 4.5f, -10f);
            ldm.cameraPos = camPos.transform;
            ldm.cameraSize = 9.5f;

            // The pitch: the ball's floor (tag "Floor": a bounce there ends a combo), the walls and
            // the roof (any other contact is a wall hit).
            WBox("Floor", level, new Vector3(0, WGroundY - 0.5f, 0), new Vector3(24, 1, 4)).tag = "Floor";
            // The wall centres sit at ±9.5 and are 1 wide, so their inner faces are at ±9. That
            // leaves a 1-unit bay behind each goal mouth at ±8.
            WBox("WallLeft", level, new Vector3(-WGoalX - 1.5f, 6, 0), new Vector3(1, 14, 4));
            WBox("WallRight", level, new Vector3(WGoalX + 1.5f, 6, 0), new Vector3(1, 14, 4));
            // The ceiling centre is at 13.5 and it is 1 thick, so its underside is at 13.
            WBox("Ceiling", level, new Vector3(0, 13.5f, 0), new Vector3(24, 1, 4));
            // Props: the sun turns, and the clouds (a world-space image, tiled) drift.
            Add<Rotator>(Obj("Sun", level)).rotation = new Vector3(0, 0, -20);
            // The cloud strip gets a blank 128×64 texture. The scroller moves its UV offset along
            // x at speed 0.05.
            GameObject clouds = UI("Clouds", level, -12, 9, 24, 4, typeof(Canvas), typeof(RawImage), typeof(TileRawImage), typeof(UVScroller));
            clouds.GetComponent<RawImage>().texture = new Texture2D(128, 64) { name = "Clouds" };
            clouds.GetComponent<UVScroller>().offset = new Vector2(1, 0);
            clouds.GetComponent<UVScroller>().speed = 0.05f;

            // Both players get the same range. The limits are -8 + 0.8 = -7.2 and 7.2, the goal
            // corners ±7.5, and the start marker is -1.2 for player 1 and 1.2 for player 2.
            ldm.moveLimits = new MoveLimits[2];
            for (int p = 0; p < 2; p++)
            {
                float side = p == 0 ? -1 : 1;
                GameObject ml = Obj("MoveLimits" + p, level, typeof(MoveLimits));
                MoveLimits limits = ml.GetComponent<MoveLimits>();
                limits.playerLimitsLeft = WMarker("LimitLeft" + p, ml, -WGoalX + 0.8f);
                limits.playerLimitsRight = WMarker("LimitRight" + p, ml, WGoalX - 0.8f);
                limits.playerStartPos = WMarker("StartPos" + p, ml, side * WStartX);
                limits.playerLimitsGoalCornerL = WMarker("GoalCornerL" + p, ml, -WGoalX + 0.5f);
                limits.playerLimitsGoalCornerR = WMarker("GoalCornerR" + p, ml, WGoalX - 0.5f);
                ldm.moveLimits[p] = limits;
            }

            if (multiplayer)
            {
                // Goal p is player p+1's goal: the ball in it scores for the other player.
                for (int p = 0; p < 2; p++)
                {
                    float side = p == 0 ? -1 : 1;
                    // The goal box is centred at x ±8.5 and y 3.0, 1 wide and 3 tall. It spans y
                    // 1.5 to 4.5 and fills the bay from the mouth at ±8 to the wall face at ±9.
                    GameObject goal = WBox("Goal" + p, level, new Vector3(side * (WGoalX + 0.5f), WGroundY + 1.5f, 0), new Vector3(1, 3, 4), typeof(GoalManager));
                    goal.GetComponent<BoxCollider>().isTrigger = true;
                    goal.GetComponent<GoalManager>().playerNo = p;
                    // The crossbar is centred at y 4.6 and 0.2 thick, so it spans 4.5 to 4.7 on
                    // top of the goal box. Being 1.4 wide, it runs from x ±7.8 to ±9.2.
                    GameObject post = WBox("GoalPost" + p, level, new Vector3(side * (WGoalX + 0.5f), WGroundY + 3.1f, 0), new Vector3(1.4f, 0.2f, 4), typeof(ParticleTrigger));
                    post.GetComponent<ParticleTrigger>().particlePrefab = wKickFX;
                    post.GetComponent<ParticleTrigger>().minTriggerForce = 3f;
                }

                // Hay bales, two in front of each goal.
                ldm.bails = new TargetDamager[4];
                // The bale centres are at x -6, -4.5, 4.5 and 6, two on each side, in bail index
                // order.
                float[] baleX = { -WGoalX + 2f, -WGoalX + 3.5f, WGoalX - 3.5f, WGoalX - 2f };
                for (int b = 0; b < 4; b++)
                {
                    // Each 1-unit bale is centred at y 2.0, so it spans 1.5 to 2.5 and rests on
                    // the floor top.
                    GameObject bale = WBox("Bale" + b, level, new Vector3(baleX[b], WGroundY + 0.5f, 0), new Vector3(1, 1, 1), typeof(Rigidbody), typeof(TargetDamager));
                    // A kinematic body, so ball hits do not shove the bale around.
                    bale.GetComponent<Rigidbody>().isKinematic = true;
                    MeshRenderer mr = WMesh(bale, "Bale");
                    TargetDamager td = bale.GetComponent<TargetDamager>();
                    td.mesh = mr;
                    td.minImpactForce = 2f;
                    td.impactFX = WParticles("BaleFX" + b, bale);
                    // Three damage stage textures, ordered from stage 0 to stage 2.
                    td.impactStages = new[] { Tex("Bales/Bale_Stage0"), Tex("Bales/Bale_Stage1"), Tex("Bales/Bale_Stage2") };
                    td.cols = new Gradient();
                    td.cols.SetKeys(new[] { new GradientColorKey(new Color(1f, 0.9f, 0.5f), 0f), new GradientColorKey(new Color(0.5f, 0.35f, 0.1f), 1f) },
                                    new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
                    ldm.bails[b] = td;
                }
            }
            else
            {
                // Sheep pickups in the air across the pitch, hidden until AimGameManager enables them.
                Vector2[] slots = { new Vector2(-6, 4), new Vector2(-3.5f, 7), new Vector2(-1, 9), new Vector2(1.5f, 6.5f), new Vector2(4, 8), new Vector2(6.5f, 4.5f), new Vector2(-5, 10), new Vector2(5.5f, 10.5f) };
                ldm.singlePickups = new Pickup[slots.Length];
                for (int s = 0; s < slots.Length; s++)
                {
                    GameObject sheep = Obj("Sheep" + s, level, typeof(SphereCollider), typeof(Pickup));
                    sheep.transform.localPosition = new Vector3(slots[s].x, slots[s].y, 0);
                    sheep.GetComponent<SphereCollider>().radius = 0.6f;
                    WMesh(sheep, "Sheep");
                    Pickup pickup = sheep.GetComponent<Pickup>();
                    pickup.pickupType = Pickup.ePickupType.EPT_SINGLE_COLLECT;
                    pickup.ani = Anim(sheep, cSheep);
                    // The countdown sprite sits 0.9 above the sheep's centre.
                    GameObject sheepTimer = Obj("SheepTimer" + s, sheep, typeof(SpriteRenderer));
                    sheepTimer.transform.localPosition = new Vector3(0, 0.9f, 0);
                    pickup.countdownIndicator = sheepTimer.GetComponent<SpriteRenderer>();
                    sheep.SetActive(false);
                    ldm.singlePickups[s] = pickup;
                }
            }
            return level;
        }

        /// <summary>
        /// The box collider is added before any extra component types, then the local position and
        /// size are set.
        /// </summary>
        static GameObject WBox(string name, GameObject parent, Vector3 pos, Vector3 size, params Type[] extra)
        {
            GameObject go = Obj(name, parent, typeof(BoxCollider));
            foreach (Type t in extra) Add(go, t);
            go.transform.localPosition = pos;
            go.GetComponent<BoxCollider>().size = size;
            return go;
        }

        /// <summary>
        /// Every marker stands at floor height WGroundY, so the limits differ only in x.
        /// </summary>
        static Transform WMarker(string name, GameObject parent, float x)
        {
            GameObject go = Obj(name, parent);
            go.transform.localPosition = new Vector3(x, WGroundY, 0);
            return go.transform;
        }

        // ------------------------------------------------------------------ llamas and costumes

        /// <summary>
        /// The Puppet2D rig: Global_CTRL over the body, the neck (Neck_Control, the head on it) and
        /// four ankle controls, with skinned meshes. Player 2's rig faces left (x mirrored).
        /// </summary>
        GameObject WorldLlama(int playerIdx)
        {
            // A factor of 1 for player 1 and -1 for player 2, applied to every x offset in the rig
            // below.
            float f = playerIdx == 0 ? 1 : -1;
            string path = AimGameManager.llamaPrefabNames[playerIdx];
            // The object is named after the last path segment: "Llamas/P1" gives "P1". A path with
            // no '/' gives LastIndexOf -1, so the whole path is used.
            GameObject rig = Prefab(path.Substring(path.LastIndexOf('/') + 1), path, typeof(Animator), typeof(CostumeManager), typeof(PlayerHelper), typeof(RigPose));
            // Both rigs share the one cLlama controller built in WorldControllers.
            rig.GetComponent<Animator>().runtimeAnimatorController = cLlama;
            rig.GetComponent<PlayerHelper>().playerNo = playerIdx;

            GameObject global = Obj("Global_CTRL", rig, typeof(Puppet2D_GlobalControl));
            GameObject body = WNode("Body_CTRL", global, 0, 1.2f);
            GameObject neckBase = WNode("Neck_Base_CTRL", body, f * 0.5f, 0.4f);
            GameObject neckMid = WNode("Neck_Mid_CTRL", neckBase, f * 0.1f, 0.3f);
            // Neck_Mid_CTRL and Neck_Control are both children of Neck_Base_CTRL, so they are
            // siblings. The head hangs under Neck_Control.
            GameObject neck = WNode("Neck_Control", neckBase, f * 0.2f, 0.6f);
            GameObject head = WNode("Head_CTRL", neck, f * 0.2f, 0.25f);
            // The back ankles sit on the -f side and the front ankles on the +f side, so player
            // 2's legs mirror player 1's.
            WNode("Ankle_BL_CTRL", global, -f * 0.55f, 0.2f);
            WNode("Ankle_BR_CTRL", global, -f * 0.45f, 0.2f);
            WNode("Ankle_FR_CTRL", global, f * 0.55f, 0.2f);
            WNode("Ankle_FL_CTRL", global, f * 0.45f, 0.2f);

            foreach (string mesh in new[] { "Llama_Body", "Llama_Neck", "Llama_Head", "Llama_Legs" })
            {
                GameObject m = Obj(mesh, global, typeof(SkinnedMeshRenderer));
                // Each of the four meshes gets its own Sprites/Default material.
                m.GetComponent<SkinnedMeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default")) { name = "Llama" };
            }

            CostumeManager cm = rig.GetComponent<CostumeManager>();
            // The nodes are listed as head, neck middle and body. Costume pieces choose among them
            // with their eTargetNode value, so this order must stay aligned with how
            // CostumeManager reads it.
            cm.targetNodes = new[] { head.transform, neckMid.transform, body.transform };
            return rig;
        }

        static GameObject WNode(string name, GameObject parent, float x, float y)
        {
            GameObject go = Obj(name, parent);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// Costume names missing from this map get a single head piece.
        /// </summary>
        static readonly Dictionary<string, CostumeManager.eTargetNode[]> wCostumePieces = new Dictionary<string, CostumeManager.eTargetNode[]>
        {
            { "ITEM_SOMBRERO", new[] { CostumeManager.eTargetNode.ETN_HEAD } },
            { "ITEM_SCARF", new[] { CostumeManager.eTargetNode.ETN_NECK, CostumeManager.eTargetNode.ETN_BODY } },
            { "ITEM_CROWN", new[] { CostumeManager.eTargetNode.ETN_HEAD } },
        };

        static void WorldCostume(string name)
        {
            GameObject costume = Prefab(name, "Items/" + name, typeof(CostumeSet));
            CostumeManager.eTargetNode[] pieces = wCostumePieces.ContainsKey(name) ? wCostumePieces[name] : new[] { CostumeManager.eTargetNode.ETN_HEAD };
            // The "ITEM_" prefix is dropped from names: "ITEM_SCARF" gives pieces "SCARF_NECK" and
            // "SCARF_BODY", each with a Standard material named "SCARF".
            string baseName = name.Replace("ITEM_", "");
            for (int i = 0; i < pieces.Length; i++)
            {
                GameObject piece = Obj(baseName + "_" + pieces[i].ToString().Replace("ETN_", ""), costume, typeof(CostumeItem), typeof(MeshRenderer));
                piece.GetComponent<CostumeItem>().targetNode = pieces[i];
                piece.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = baseName };
            }
        }

        // ================================================================== scene objects

        GameObject WorldCamera()
        {
            GameObject cam = Obj("GameCamera", wRoot, typeof(Camera), typeof(CameraShifter), typeof(AspectHorizontalLock), typeof(CameraShake));
            cam.tag = "MainCamera";
            cam.transform.localPosition = new Vector3(0, 4.5f, -10f);
            Camera c = cam.GetComponent<Camera>();
            c.orthographic = true;
            // Orthographic, so the on-screen size does not change with distance.
            c.orthographicSize = 5.3f;
            CameraShake shake = cam.GetComponent<CameraShake>();
            shake.duration = 0.4f;
            shake.magnitude = 0.25f;
            return cam;
        }

        FingerDrag WorldFingerDrag()
        {
            FingerDrag fd = Obj("FingerDrag", wRoot, typeof(FingerDrag)).GetComponent<FingerDrag>();
            fd.canvas = canvas.GetComponent<Canvas>();
            // The camera field is left null. Buttons are tested against the scene's canvas, with
            // up to 16 fingers.
            fd.cam = null;
            fd.maxFingers = 16;
            return fd;
        }

        FXManager WorldFX()
        {
            FXManager fx = Obj("FXManager", wRoot, typeof(FXManager)).GetComponent<FXManager>();
            // Each effect here comes with an fxPrefabCount entry at the same index below:
            // FX_MediumImpact 4, FX_Jump 2 and FX_Goal 1.
            string[] names = { "FX_MediumImpact", "FX_Jump", "FX_Goal" };
            fx.fxPrefabs = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                GameObject p = Prefab(names[i], "FX/" + names[i], typeof(ParticleSystem), typeof(StartParticles));
                ParticleSystem ps = p.GetComponent<ParticleSystem>();
                ps.playOnAwake = false;
                ps.loop = false;
                ps.duration = 0.5f;
                ps.startLifetime = 0.5f;
                Anim(p, cFX);
                fx.fxPrefabs[i] = p;
            }
            fx.fxPrefabCount = new[] { 4, 2, 1 };
            return fx;
        }

        /// <summary>
        /// The game set (AimGameManager.set): active from the scene's load, with the players
        /// inactive until InitPlayer turns them on (their Awake then runs before InitCharacter);
        /// CloseGame turns the whole set off.
        /// </summary>
        GameObject WorldSet()
        {
            GameObject s = Obj("Set", wRoot);

            // The players come first, because the save zones below need each player's comboLogger
            // and the release effect is handed to each player.
            for (int p = 0; p < 2; p++) wPlayers[p] = WorldPlayer(s, p);

            // The set's own boundary (wallSet).
            GameObject walls = Obj("Walls", s);
            // The set's boundaries sit outside the level's walls: the sides at ±10.5 against ±9.5,
            // and the top at 16 against the ceiling's 13.5.
            WBox("BoundaryLeft", walls, new Vector3(-WGoalX - 2.5f, 6, 0), new Vector3(1, 20, 4));
            WBox("BoundaryRight", walls, new Vector3(WGoalX + 2.5f, 6, 0), new Vector3(1, 20, 4));
            WBox("BoundaryTop", walls, new Vector3(0, 16, 0), new Vector3(24, 1, 4));

            // Goal targets, aimed at by the goal-fire special.
            for (int p = 0; p < 2; p++)
            {
                GameObject t = Obj("GoalTarget" + wSuffix[p], s);
                // Each target is placed at its goal box centre, (±8.5, 3.0).
                t.transform.localPosition = new Vector3((p == 0 ? -1 : 1) * (WGoalX + 0.5f), WGroundY + 1.5f, 0);
            }

            // Save zones in front of each goal: the ball leaving them soon after the defender's kick
            // reports a (super) close save.
            for (int p = 0; p < 2; p++)
            {
                float side = p == 0 ? -1 : 1;
                // The save zone is centred at ±6.5 and 3 wide, so it spans from 5 up to the mouth
                // at 8. The super zone is centred at ±7.7 and 0.8 wide, spanning 7.3 to 8.1. Each
                // zone sits in front of player p's own goal and reports to that player's logger.
                WSaveZone("SaveZone" + wSuffix[p], s, new Vector3(side * (WGoalX - 1.5f), WGroundY + 1.5f, 0), new Vector3(3, 3, 4), wPlayers[p].comboLogger, "LogBallCloseLeave");
                WSaveZone("SuperSaveZone" + wSuffix[p], s, new Vector3(side * (WGoalX - 0.3f), WGroundY + 1.5f, 0), new Vector3(0.8f, 3, 4), wPlayers[p].comboLogger, "LogBallSuperCloseLeave");
            }

            // Sheep hit effects.
            WParticles("SheepHitFX", s, false, false, 0.5f);
            WParticles("SheepWoolFX", s, false, false, 1f);

            // The special shot's freeze effect, which runs on unscaled time, drawn in front of the
            // set; the scene leaves it on and DisableSelf hides it at load.
            GameObject release = Obj("SpecialReleaseFX", s, typeof(ParticleSystem), typeof(UnscaledTimeParticles), typeof(SetSortingLayer), typeof(DisableSelf));
            release.GetComponent<ParticleSystem>().playOnAwake = false;
            foreach (AimPlayer pl in wPlayers) pl.specialReleaseFX = release;

            // Score floaters ("+N" over a collected sheep).
            GameObject floaters = Obj("Floaters", s);
            // Four floaters, each with its text as child 0, which DescribeWorld reads through
            // GetChild(0). WorldWire collects them by walking the Floaters children in order.
            for (int i = 0; i < 4; i++)
            {
                GameObject fl = Obj("Floater" + i, floaters);
                Anim(fl, cFloater);
                GameObject txt = Obj("FloaterText" + i, fl, typeof(TMPro.TextMeshPro), typeof(TextAccessor));
                fl.SetActive(false);
            }
            return s;
        }

        /// <summary>
        /// The zone is a trigger that calls the named method on the given logger when the ball
        /// leaves it. The listener is stored as persistent.
        /// </summary>
        static void WSaveZone(string name, GameObject parent, Vector3 pos, Vector3 size, ComboLogger logger, string method)
        {
            GameObject zone = WBox(name, parent, pos, size, typeof(BallInTrigger));
            zone.GetComponent<BoxCollider>().isTrigger = true;
            zone.GetComponent<BallInTrigger>().ballLeavesCallback.AddPersistentListener(logger, method);
        }

        AimPlayer WorldPlayer(GameObject parent, int p)
        {
            string n = wSuffix[p];
            float side = p == 0 ? -1 : 1;
            GameObject go = Obj("Player" + n, parent, typeof(Rigidbody), typeof(CapsuleCollider), typeof(AimPlayer), typeof(ComboLogger));
            go.transform.localPosition = new Vector3(side * WStartX, WGroundY, 0);
            Rigidbody rb = go.GetComponent<Rigidbody>();
            // Kinematic with no gravity, so the physics engine neither pulls nor pushes the
            // player.
            rb.isKinematic = true;
            rb.useGravity = false;
            rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
            CapsuleCollider cc = go.GetComponent<CapsuleCollider>();
            // The capsule is 2.4 tall and centred 1.2 up, so from feet at y 1.5 it reaches y 3.9.
            cc.center = new Vector3(0, 1.2f, 0);
            cc.height = 2.4f;

            AimPlayer ap = go.GetComponent<AimPlayer>();
            ap.playerNo = p;
            ap.specialMode = BallManager.eSpecialMode.ESM_PINGPONG;
            ap.moveSpeed = 5f;
            ap.minKickStrength = 30;
            ap.maxKickStrength = 60;
            ap.smallJumpSpeed = 2f;
            ap.smallJumpMove = 2f;
            ap.dashJumpSpeed = 2f;
            ap.dashMove = 12f;
            ap.dashSlowdown = 0.95f;
            ap.walkAnimScale = 0.2f;
            ap.walkSoundThreshold = 2;
            ap.llamaPrefab = wLlamaRigs[p];
            // An empty costume name means no costume, and DescribeWorld then leaves out the " in
            // ..." part.
            ap.currentCostume = "";
            ap.comboLogger = go.GetComponent<ComboLogger>();

            // Aim zones: a frame per rig point (neck, back ankle, front ankle), reparented onto the
            // rig's joint by InitCharacter; its first child holds the AimZone trigger.
            string[] zoneNames = { "Neck", "BackLeg", "FrontLeg" };
            // There are three frames in Neck, BackLeg, FrontLeg order. The joint arrays in
            // WorldWire, such as jointHitScale and jointShotSpeed, have three entries each.
            ap.aimZoneFrames = new Transform[3];
            for (int z = 0; z < 3; z++)
            {
                GameObject frame = Obj("AimZoneFrame" + n + "_" + zoneNames[z], go);
                GameObject zone = Obj("AimZone" + n + "_" + zoneNames[z], frame, typeof(SphereCollider), typeof(AimZone));
                zone.GetComponent<SphereCollider>().isTrigger = true;
                zone.GetComponent<SphereCollider>().radius = 1f;
                ap.aimZoneFrames[z] = frame.transform;
            }

            GameObject arrow = Obj("Arrow" + n, go, typeof(LineRenderer));
            arrow.GetComponent<LineRenderer>().SetWidth(0.2f, 0.05f);
            arrow.SetActive(false);
            ap.arrow = arrow.GetComponent<LineRenderer>();

            GameObject kicker = Obj("Kicker" + n, go, typeof(BoxCollider), typeof(Kicker));
            kicker.GetComponent<BoxCollider>().isTrigger = true;
            kicker.GetComponent<BoxCollider>().size = new Vector3(1.5f, 1, 1);
            GameObject pivot = Obj("KickPivot" + n, kicker);
            // The kick pivot sits at x +0.5 for player 1 (side -1) and at -0.5 for player 2.
            pivot.transform.localPosition = new Vector3(-side * 0.5f, 0.3f, 0);
            Kicker k = kicker.GetComponent<Kicker>();
            k.kickPivot = pivot;
            k.kickDuration = 0.3f;
            k.playerNo = p;
            ap.kicker = new[] { k };

            ap.hitFlash = WParticles("HitFlash" + n, go, false, false, 0.2f);

            // The player stays inactive until the game turns it on.
            go.SetActive(false);
            return ap;
        }

        // ------------------------------------------------------------------ HUD

        public GameObject[] wHUDs = new GameObject[2];
        public PlayerHUD[] wPlayerHUDs = new PlayerHUD[2];
        public GameObject wButtons2P, wButtons1P;
        public TextAccessor wTimer, wSurvivalGoalCount;
        public GameObject wSurvivalGoal, wRoundStart, wGoalAnim, wFader;
        public LinearAnimator[] wKeyFrames = new LinearAnimator[3];

        GameObject WorldMainScreen()
        {
            // Indexed by the screen enum's value.
            return screens[(int)ScreenManager.eScreens.ES_MAIN_GAME];
        }

        void WorldHUD()
        {
            GameObject screen = WorldMainScreen();
            GameObject hudRoot = UI("GameHUD", screen, 0, 0, 1280, 720);

            for (int p = 0; p < 2; p++) WorldPlayerHUD(hudRoot, p);

            // Survival timer (pulses near the end) and sheep goal.
            wTimer = Txt("Timer", hudRoot, "", 590, 640, 100, 60);
            LinearAnimator tla = Add<LinearAnimator>(wTimer.gameObject);
            // Two pulse sets, peaking at 1.2 and 1.4 times normal size.
            tla.animatorSets = new[] { WAnimSet(WPulse(1.2f), 1f), WAnimSet(WPulse(1.4f), 1f) };

            wSurvivalGoal = UI("SurvivalGoal", hudRoot, 1100, 560, 160, 60);
            UI("SurvivalGoalIcon", wSurvivalGoal, 0, 0, 60, 60, typeof(Image));
            wSurvivalGoalCount = Txt("SurvivalGoalCount", wSurvivalGoal, "", 100, 0, 60, 60);
            Add<LinearAnimator>(wSurvivalGoalCount.gameObject).animatorSets = new[] { WAnimSet(WPulse(1.5f), 1f) };
            wSurvivalGoal.SetActive(false);

            // Countdown and goal banners.
            wRoundStart = UI("RoundStart", hudRoot, 440, 300, 400, 120);
            Anim(wRoundStart, cRoundStart);
            wRoundStart.SetActive(false);
            wGoalAnim = UI("GoalAnim", hudRoot, 440, 300, 400, 120);
            Anim(wGoalAnim, cGoal);
            wGoalAnim.SetActive(false);

            // Key diagrams: fade in after a while with no input.
            string[] keyTexts = { "Q W move  E kick  R jump", "O P move  [ kick  ] jump", "Q W move  E kick  R jump" };
            string[] keyNames = { "Keys2P_P1", "Keys2P_P2", "Keys1P" };
            float[] keyX = { 20, 860, 440 };
            for (int i = 0; i < 3; i++)
            {
                GameObject kf = UI(keyNames[i], hudRoot, keyX[i], 360, 400, 60, typeof(CanvasGroup), typeof(AlphaAccessor), typeof(LinearAnimator));
                LinearAnimator la = kf.GetComponent<LinearAnimator>();
                la.animatorSets = new[] { WAnimSet(WRamp(0, 1), 1f), WAnimSet(WRamp(1, 0), 1f) };
                // The diagram deactivates itself once it is hidden.
                la.disableOnHidden = true;
                Txt(keyNames[i] + "Text", kf, keyTexts[i], 0, 0, 400, 60);
                kf.SetActive(false);
                wKeyFrames[i] = la;
            }

            // The on-screen buttons (FingerDrag's rects): left, right, kick, jump per player.
            wButtons2P = UI("Buttons2P", hudRoot, 0, 0, 1280, 720);
            wButtons1P = UI("Buttons1P", hudRoot, 0, 0, 1280, 720);
            string[] roles = { "Left", "Right", "Kick", "Jump" };
            RectTransform[] mp = new RectTransform[8];
            for (int p = 0; p < 2; p++)
            {
                // The buttons are in Left, Right, Kick, Jump order, and player p's button b goes
                // to mp[p * 4 + b], so player 2's kick is mp[6]. Player 1's column sits at the
                // left edge, and player 2's mirrors it at the right.
                float[] xs = p == 0 ? new float[] { 0, 170, 0, 170 } : new float[] { 950, 1120, 1120, 950 };
                float[] ys = { 0, 0, 170, 170 };
                for (int b = 0; b < 4; b++) mp[p * 4 + b] = WTouchButton("P" + wSuffix[p] + roles[b], wButtons2P, xs[b], ys[b], wPlayers[p], b);
            }
            // In the solo layout all four buttons are on the bottom row: left 0, right 170, kick
            // 1120, jump 950. All of them drive player 1.
            float[] sx = { 0, 170, 1120, 950 };
            RectTransform[] solo = new RectTransform[8];
            for (int b = 0; b < 4; b++) solo[b] = WTouchButton("Solo" + roles[b], wButtons1P, sx[b], 0, wPlayers[0], b);
            // Entries 4-7 of the 1P set are the 2P set's player 2 buttons: hidden in 1P, so never
            // touched, but there for FingerDrag.SetButtonState when player 2's keys (O P [ ]) or pad
            // are used in a 1P game (it indexes buttons1P[4] and [5]).
            for (int b = 4; b < 8; b++) solo[b] = mp[b];
            wFingerDrag.buttons = mp;
            wFingerDrag.buttons1P = solo;
            wButtons2P.SetActive(false);
            wButtons1P.SetActive(false);

            // The aim arrow: the wedge of allowed angles and the arrow sweeping across it, placed
            // over a point of the world (TargeterController.StartAngle); hidden until then.
            TargeterController aim = UI("Targeter", hudRoot, 0, 0, 200, 200, typeof(TargeterController)).GetComponent<TargeterController>();
            aim.baseRange = UI("TargeterRange", aim.gameObject, 0, 0, 200, 200, typeof(Image));
            aim.arrow = UI("TargeterArrow", aim.gameObject, 0, 0, 20, 100, typeof(Image));
            aim.canvas = canvas;
            aim.angleRange = 30;
            aim.arrowMoveTime = 1;

            wFader = UI("GameFader", hudRoot, 0, 0, 1280, 720, typeof(Image), typeof(AlphaAccessor));
            // The fader starts fully transparent black and inactive.
            wFader.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            wFader.SetActive(false);
        }

        RectTransform WTouchButton(string name, GameObject parent, float x, float y, AimPlayer owner, int role)
        {
            GameObject b = UI(name, parent, x, y, 160, 160, typeof(Image));
            Anim(b, cButton);
            // Only Left and Right get arrows, and each call appends to the owner's list. Player 1
            // ends with four arrows (two-player and solo left/right) and player 2 with two.
            if (role < 2)
            {
                // The left/right arrows that AimPlayer turns while a direction is held.
                List<GameObject> arrows = new List<GameObject>(owner.buttonArrows);
                arrows.Add(UI(name + "Arrow", b, 50, 50, 60, 60, typeof(Image)));
                owner.buttonArrows = arrows.ToArray();
            }
            return (RectTransform)b.transform;
        }

        void WorldPlayerHUD(GameObject hudRoot, int p)
        {
            string n = wSuffix[p];
            bool right = p == 1;
            // The left HUD sits at x 20 and the right one at x 860. The score and bar positions
            // below swap sides for the right-hand player.
            GameObject hud = UI("HUD" + n, hudRoot, right ? 860 : 20, 560, 400, 160);
            wHUDs[p] = hud;

            TextAccessor score = Txt("Score" + n, hud, "0", right ? 320 : 0, 100, 80, 60);
            wPlayers[p].scoreText = score;

            // The special bar: fill, filled (flashing), charge and charged images over a frame.
            GameObject frame = UI("SpecialBar" + n, hud, right ? 0 : 80, 100, 320, 40, typeof(Image));
            Anim(frame, cBarFrame);
            // The four bar images are stacked on the same frame rect, and each starts filled to
            // the same fraction.
            Image fill = WFilledImage("BarFill" + n, frame);
            Image filled = WFilledImage("BarFilled" + n, frame);
            Image charge = WFilledImage("BarCharge" + n, frame);
            Image charged = WFilledImage("BarCharged" + n, frame);
            PlayerHUD ph = Add<PlayerHUD>(hud);
            ph.playerNo = p;
            ph.barFill = fill;
            ph.barFilled = filled;
            ph.barCharge = charge;
            ph.barCharged = charged;
            ph.barFrame = frame.GetComponent<Animator>();
            // The filled image's alpha runs 0.3, 1, 0.3 over filledFadeDuration, which is 1
            // second.
            ph.filledFade = new AnimationCurve(new Keyframe(0, 0.3f), new Keyframe(0.5f, 1f), new Keyframe(1, 0.3f));
            ph.filledFadeDuration = 1f;
            wPlayerHUDs[p] = ph;
            wPlayers[p].hud = ph;

            // The combo report lines (main: "N HIT", aux: reversal, air, saves) that slide in from
            // the player's side.
            GameObject report = UI("ComboReport" + n, hud, 0, 0, 400, 100, typeof(ComboReportController));
            ComboReportController crc = report.GetComponent<ComboReportController>();
            // The main line sits at y 50 and the aux line at y 0. Both are flipped for the
            // right-hand player.
            crc.mainReportLine = WReportLine("ReportMain" + n, report, 50, right);
            crc.auxReportLine = WReportLine("ReportAux" + n, report, 0, right);
            wPlayers[p].comboLogger.reporter = crc;

            // The combo panel (its animator slides it in and out).
            GameObject panel = UI("ComboPanel" + n, hud, 0, -120, 300, 100, typeof(ComboPanelController));
            Anim(panel, cComboPanel);
            ComboPanelController cpc = panel.GetComponent<ComboPanelController>();
            cpc.comboCountText = Txt("ComboCount" + n, panel, "", 0, 50, 150, 50).GetComponent<Text>();
            TextAccessor type = Txt("ComboType" + n, panel, "", 150, 50, 150, 50);
            Anim(type.gameObject, cComboType);
            cpc.comboTypeText = type.GetComponent<Text>();
            cpc.comboEndText = Txt("ComboEnd" + n, panel, "", 0, 0, 150, 50).GetComponent<Text>();
            cpc.comboEndSoloText = Txt("ComboEndSolo" + n, panel, "", 150, 0, 150, 50).GetComponent<Text>();
            cpc.superTypeText = UI("SuperType" + n, panel, 0, 0, 150, 50, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
            cpc.comboReport = UI("ComboPanelReport" + n, panel, 150, 0, 150, 50, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();

            // The HUD starts hidden, like the other in-game HUD pieces.
            hud.SetActive(false);
        }

        static Image WFilledImage(string name, GameObject parent)
        {
            GameObject go = UI(name, parent, 0, 0, 320, 40, typeof(Image));
            go.GetComponent<Image>().fillAmount = 0.134f;
            return go.GetComponent<Image>();
        }

        static ReportController WReportLine(string name, GameObject parent, float y, bool flipped)
        {
            GameObject go = UI(name, parent, 0, y, 400, 50, typeof(Text), typeof(TextAccessor), typeof(CanvasGroup), typeof(AlphaAccessor), typeof(LinearAnimator));
            LinearAnimator la = go.GetComponent<LinearAnimator>();
            la.animatorSets = new[]
            {
                WAnimSet(WRamp(1, 0), 400f),                // MI_MOVEMENT: slide in from the side
                WAnimSet(WRamp(0, 1), 400f),                // MI_MOVEMENT_REVERSE: slide out
                WAnimSet(WPulse(1.3f), 1f),                   // MI_SECONDARY_MOVEMENT: punch
                WAnimSet(new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.3f), new Keyframe(1, 1)), 1f), // MI_TERTIARY_MOVEMENT: flash
            };
            ReportController rc = Add<ReportController>(go);
            rc.flipped = flipped;
            return rc;
        }

        static LinearAnimator.LinearAnimatorSet WAnimSet(AnimationCurve curve, float scale)
        {
            return new LinearAnimator.LinearAnimatorSet { linearAnim = curve, scale = scale };
        }

        /// <summary>
        /// WPulse goes 1, peak, 1 across the curve. WRamp goes from a to b.
        /// </summary>
        static AnimationCurve WPulse(float peak) { return new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, peak), new Keyframe(1, 1)); }
        static AnimationCurve WRamp(float a, float b) { return new AnimationCurve(new Keyframe(0, a), new Keyframe(1, b)); }

        // ------------------------------------------------------------------ the manager's world fields

        void WorldWire()
        {
            AimGameManager g = agm;

            g.set = wSet;
            g.players = wPlayers;
            // No ball is chosen yet. The list is football first, then beach ball.
            g.ball = null;
            g.balls = new[] { wBalls["BALL_FOOTBALL"], wBalls["BALL_BEACHBALL"] };
            // Found by the "Walls" name that WorldSet gives the boundary group.
            g.wallSet = wSet.transform.Find("Walls").gameObject;
            g.timerText = wTimer;
            g.gameCamera = wCamera.GetComponent<Camera>();
            g.playerHUD = wHUDs;
            g.buttonSet = new[] { wButtons2P, wButtons1P };
            g.survivalGoalItem = wSurvivalGoal;
            g.survivalGoal = wSurvivalGoalCount;
            g.pickupDifficultyCounts = new[] { 1, 2, 3 };
            g.roundStartAnim = wRoundStart.GetComponent<Animator>();
            g.goalAnim = wGoalAnim.GetComponent<Animator>();

            g.minChargeStrength = 20f;
            g.maxChargeStrength = 60f;
            g.chargeTime = 1f;
            g.specialChargeUseTime = 3f;
            // Each of these arrays has three entries, following the Neck, BackLeg, FrontLeg order
            // of the aim zone frames.
            g.jointHitScale = new[] { 0.4f, 0.3f, 0.3f };
            g.jointShotSpeed = new[] { 4f, 5f, 5f };
            g.minJointLength = new[] { 0.1f, 0.1f, 0.1f };
            g.maxJointLength = new[] { 0.6f, 0.5f, 0.5f };
            g.headShotAnim = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 1), new Keyframe(1, 0));
            g.specialShotStrength = 25f;
            g.useChargeShot = false;
            g.showArrows = true;
            g.useGoals = true;
            g.dropSide = -1;

            // The charge and special frame arrays point at the same frame objects. chargeBars and
            // specialBarUse both point at the barCharge images.
            g.chargeBarFrames = new[] { wPlayerHUDs[0].barFrame.gameObject, wPlayerHUDs[1].barFrame.gameObject };
            g.chargeBars = new[] { wPlayerHUDs[0].barCharge.rectTransform, wPlayerHUDs[1].barCharge.rectTransform };
            g.specialBarFrames = new[] { wPlayerHUDs[0].barFrame.gameObject, wPlayerHUDs[1].barFrame.gameObject };
            g.specialBarCharge = new[] { wPlayerHUDs[0].barFill.rectTransform, wPlayerHUDs[1].barFill.rectTransform };
            g.specialBarUse = new[] { wPlayerHUDs[0].barCharge.rectTransform, wPlayerHUDs[1].barCharge.rectTransform };
            g.specialBarSpecial = new[] { wPlayerHUDs[0].barCharged.gameObject, wPlayerHUDs[1].barCharged.gameObject };
            // Found by the GoalTarget names that WorldSet builds from wSuffix.
            g.goalTarget = new[] { wSet.transform.Find("GoalTarget1").gameObject, wSet.transform.Find("GoalTarget2").gameObject };
            g.fader = wFader;
            g.keyFrames = wKeyFrames;
            g.sheepHitFX = wSet.transform.Find("SheepHitFX").GetComponent<ParticleSystem>();
            g.sheepWoolFX = wSet.transform.Find("SheepWoolFX").GetComponent<ParticleSystem>();
            g.pickupCountdownTime = 10f;
            g.soloRoundDuration = 30f;
            g.specialBuildScale = 4f;
            g.jumpSpeedV2 = 10f;

            // Score floaters, unless the lead's UI has given the manager its own.
            ScoreFloaterManager sfm = g.GetComponent<ScoreFloaterManager>();
            // Adds the component only if the manager has none, and fills the floaters only when
            // the existing list is null or empty.
            if (sfm == null) sfm = Add<ScoreFloaterManager>(g.gameObject);
            if (sfm.floaters == null || sfm.floaters.Length == 0)
            {
                Transform floaters = wSet.transform.Find("Floaters");
                sfm.floaters = new GameObject[floaters.childCount];
                for (int i = 0; i < floaters.childCount; i++) sfm.floaters[i] = floaters.GetChild(i).gameObject;
            }
        }

        // ================================================================== status lines

        static string WF(float v) { return v.ToString("0.0", CultureInfo.InvariantCulture); }
        static string WV(Vector3 v) { return "(" + WF(v.x) + ", " + WF(v.y) + ")"; }

        /// <summary>A few lines on the game while one is open: state, scores, timer, ball, bars, sheep.</summary>
        public string DescribeWorld()
        {
            AimGameManager g = AimGameManager.sInst;
            // Returns an empty string without a manager, with fewer than two players, while the
            // game is off or uninitialised, or with no level loaded.
            if (g == null || g.players == null || g.players.Length < 2) return "";
            if (g.gameState == AimGameManager.eGameState.EGS_OFF || g.gameState == AimGameManager.eGameState.EGS_UNINITIALISED || g.levelData == null) return "";

            StringBuilder sb = new StringBuilder();
            bool mp = g.gameMode == AimGameManager.eGameMode.EGM_MULTIPLAYER;
            Settings st = Settings.sInst;
            // This line is finished by the mode branch below, which appends the score or round
            // part and the line break.
            sb.Append((mp ? "match: " : "survival: ") + g.levelData.name + ", " + g.gameState + " for " + WF(g.stateTime) + "s");
            if (mp) sb.AppendLine(", score " + (int)g.players[0].score + "-" + (int)g.players[1].score + " (to " + g.scoreToWin + ")" + (g.useBails ? ", bales on" : ""));
            else sb.AppendLine(", round " + (g.round + 1) + ", collected " + g.players[0].collected + "/" + (st != null ? st.collectToWin : 0) + ", time left " + WF(g.gameTime) + ", continues " + g.continues);

            if (g.ball != null)
            {
                Rigidbody rb = g.ball.GetComponent<Rigidbody>();
                BallManager bm = g.ball.GetComponent<BallManager>();
                // A kinematic ball is reported as held. lastPlayerHit 0 prints "P1", and a
                // negative value prints "none".
                sb.AppendLine("ball: " + g.ball.name + " at " + WV(g.ball.transform.position) + " velocity " + WV(rb.velocity) + (rb.isKinematic ? " (held)" : "") +
                    ", last hit " + (bm.lastPlayerHit >= 0 ? "P" + (bm.lastPlayerHit + 1) : "none") + (bm.specialMode != BallManager.eSpecialMode.ESM_OFF ? ", special " + bm.specialMode : ""));
            }

            for (int p = 0; p < 2; p++)
            {
                AimPlayer pl = g.players[p];
                if (pl == null || !pl.gameObject.activeInHierarchy) continue;
                // Private fields are read by name. A float bar of 0.45 prints "45.0%", and any
                // other value prints "?".
                object bar = GetField(pl, "specialBar");
                // Concatenating with "" turns a null into "". A state "EJS_X_Y" prints as "x y",
                // and EJS_OFF prints nothing.
                string jump = "" + GetField(pl, "jumping");
                Animator a = pl.__llama != null ? pl.__llama.GetComponent<Animator>() : null;
                string anim = "";
                if (a != null)
                {
                    // Checks every state of the controller against the current one. If several
                    // names matched, the last one found would be kept.
                    foreach (AnimatorState s in a.runtimeAnimatorController.states)
                    {
                        if (a.GetCurrentAnimatorStateInfo(0).IsName(s.name)) anim = s.name;
                    }
                }
                sb.AppendLine("P" + (p + 1) + ": " + pl.GetLlamaName() + (pl.currentCostume != "" ? " in " + pl.currentCostume : "") + " at " + WV(pl.transform.position) +
                    ", special " + (bar is float ? WF((float)bar * 100) + "%" : "?") + ", combo " + pl.comboLogger.hitCount + " (best " + pl.comboLogger.bestCombo + ")" +
                    (pl.arrow != null && pl.arrow.gameObject.activeSelf ? ", ball in reach" : "") + (jump != "EJS_OFF" ? ", " + jump.Replace("EJS_", "").ToLowerInvariant().Replace('_', ' ') : "") + (anim != "" ? ", anim " + anim : ""));
            }

            if (g.levelData.bails.Length > 0 && mp && g.useBails)
            {
                List<string> bales = new List<string>();
                foreach (TargetDamager td in g.levelData.bails)
                {
                    if (td == null) continue;
                    int hits = (int)GetField(td, "hitCount");
                    // A bale whose collider is off is shown as broken. Otherwise the count reads
                    // "1 hit" or "N hits".
                    bales.Add(td.name + (td.GetComponent<BoxCollider>().enabled ? " " + hits + " hit" + (hits == 1 ? "" : "s") : " broken"));
                }
                sb.AppendLine("bales: " + string.Join(", ", bales));
            }

            if (!mp && g.levelData.singlePickups.Length > 0)
            {
                List<string> sheep = new List<string>();
                foreach (Pickup pk in g.levelData.singlePickups)
                {
                    // Only active sheep are listed, each with its countdown and whether it is
                    // leaving.
                    if (pk != null && pk.gameObject.activeSelf) sheep.Add(pk.name + " " + WF(pk.countdownTime) + "s" + ((bool)GetField(pk, "leaving") ? " (leaving)" : ""));
                }
                sb.AppendLine("sheep: " + (sheep.Count > 0 ? string.Join(", ", sheep) : "none") + " (active count " + g.activePickupsCount + ")");
            }

            List<string> anims = new List<string>();
            // The timer pulse is reported only in survival, and only when its animator has active
            // animations.
            if (!mp && g.timerText != null && g.timerText.GetComponent<LinearAnimator>().AnimationsActive() > 0) anims.Add("timer pulsing");
            if (g.roundStartAnim != null && g.roundStartAnim.gameObject.activeInHierarchy && g.roundStartAnim.GetCurrentAnimatorStateInfo(0).IsName("RoundStart_Countdown")) anims.Add("countdown");
            if (g.goalAnim != null && g.goalAnim.gameObject.activeInHierarchy)
            {
                // The IsPlayer1 bool is printed lowercased, as "true" or "false".
                string side = " (banner IsPlayer1=" + g.goalAnim.GetBool("IsPlayer1").ToString().ToLowerInvariant() + ")";
                if (g.goalAnim.GetCurrentAnimatorStateInfo(0).IsName("GoalAnim_Goal")) anims.Add("goal banner" + side);
                if (g.goalAnim.GetCurrentAnimatorStateInfo(0).IsName("GoalAnim_OwnGoal")) anims.Add("own goal banner" + side);
            }
            foreach (GameObject fl in g.GetComponent<ScoreFloaterManager>().floaters)
            {
                if (fl != null && fl.activeInHierarchy && fl.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Floater_Play"))
                {
                    anims.Add("floater " + fl.transform.GetChild(0).GetComponent<TextAccessor>().text + " at " + WV(fl.transform.position));
                }
            }
            // The shake counts as running while its private timeLeft is above 0.
            if (CameraShake.sInst != null && (float)GetField(CameraShake.sInst, "timeLeft") > 0) anims.Add("camera shaking");
            if (anims.Count > 0) sb.AppendLine("on screen: " + string.Join(", ", anims));
            return sb.ToString();
        }
    }

    /// <summary>
    /// Stands in for the llama's animation clips writing the rig's pose each frame: the joints
    /// go back to their bind positions in Update, before AimPlayer's LateUpdate adds the shot
    /// offset on top, so a kick's push is transient as in the game (the stand-in Animator keeps
    /// states, not poses).
    /// </summary>
    public class RigPose : MonoBehaviour
    {
        /// <summary>
        /// Index 0 is the rig's own transform, because GetComponentsInChildren includes the object
        /// itself. The true argument also takes in inactive children.
        /// </summary>
        Transform[] joints;
        Vector3[] pose;

        void Awake()
        {
            joints = GetComponentsInChildren<Transform>(true);
            pose = new Vector3[joints.Length];
            // Records every joint's local position at Awake as its rest pose.
            for (int i = 0; i < joints.Length; i++) pose[i] = joints[i].localPosition;
        }

        void Update()
        {
            // Starts at 1, so the rig root keeps the position it is given. Joints that have been
            // destroyed are skipped.
            for (int i = 1; i < joints.Length; i++)
            {
                if (joints[i] != null) joints[i].localPosition = pose[i];
            }
        }
    }
}
