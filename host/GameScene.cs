// Scene 0, the game, built in code as the scene file holds it: the managers with their catalogues
// and tuning values, the UI canvas with its 26 screens (ScreenManager.eScreens order) and their
// buttons wired to the Action_ handlers, the transition overlay and message box with their
// animator controllers, and (GameScene.World.cs) the players, level, ball, llama and effect
// prefabs that the match and survival modes use.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using static Host.Kit;

namespace Host
{
    /// <summary>Holds an animator at its state's start (speed 0) until a script resumes it.</summary>
    public class HoldAnimator : StateMachineBehaviour
    {
        /// <summary>
        /// Animator.speed applies to the whole animator, so every layer stops, including the
        /// state's own exit-time transition. Nothing moves on until some script sets speed back
        /// above zero. In the two-player results this freezes ResultsWait before it can hand over
        /// to ResultsDoubler.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { animator.speed = 0; }
    }

    /// <summary>Makes a button interactable as its state is entered, as a clip's curve on the
    /// button would (the solo results panel's idle state, after the countdown locked it).</summary>
    public class EnableOnEnter : StateMachineBehaviour
    {
        /// <summary>
        /// Assigned after the behaviour is created, in BuildResults (the solo continue button). It
        /// must be set before the state is first entered, or the entry throws on a null target.
        /// </summary>
        public Selectable target;
        /// <summary>
        /// This runs on every entry, so each return to SoloIdle re-enables the button after
        /// SoloCountdownOver has run.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { target.interactable = true; }
    }

    public partial class GameScene
    {
        public Player player;
        /// <summary>
        /// Created inactive, so the components added under it do not wake while the scene is still
        /// being wired; they wake only once the root is activated.
        /// </summary>
        public GameObject root;
        /// <summary>The UI root: a 1280x720 canvas at the screen's origin.</summary>
        public GameObject canvas;
        /// <summary>The screens, indexed by ScreenManager.eScreens.</summary>
        public GameObject[] screens = new GameObject[(int)ScreenManager.eScreens.ES_NONE];
        /// <summary>
        /// Parent of the service objects. BuildShop and BuildUI later look children up by their
        /// object names ("PurchaseManager", "Localization"), so those names must not change.
        /// </summary>
        public GameObject managers;
        public AimGameManager agm;
        public ScreenManager sm;
        public Settings settings;
        public SetupManager setup;
        public SurvivalSetup survival;

        /// <summary>
        /// Returns the root still inactive, with the player's describeScene delegate already
        /// pointing at this instance's Describe. The GameScene object itself stays reachable only
        /// through that delegate.
        /// </summary>
        public static GameObject Build(Player player)
        {
            GameScene s = new GameScene { player = player };
            s.BuildAll();
            player.describeScene = s.Describe;
            return s.root;
        }

        GameObject Screen(ScreenManager.eScreens which)
        {
            return screens[(int)which];
        }

        /// <summary>
        /// The order matters. The root must exist before anything is parented to it. BuildManagers
        /// must run before BuildUI, because the UI wires its buttons and fields into agm, sm's
        /// parent and the managers' children. BuildWorld comes last.
        /// </summary>
        void BuildAll()
        {
            root = Obj("Game", (Transform)null);
            root.SetActive(false);
            Catalog.FillServices();
            BuildManagers();
            BuildUI();
            BuildWorld();
        }

        void BuildManagers()
        {
            managers = Obj("Managers", root);
            // The game manager sits directly under root, not under Managers, and carries the score
            // floater alongside it.
            GameObject gm = Obj("GameManager", root, typeof(AimGameManager), typeof(ScoreFloaterManager));
            agm = gm.GetComponent<AimGameManager>();
            agm.soundActive = true;
            agm.scoreToWin = 3;
            agm.activeBall = "BALL_FOOTBALL";
            // The starting mode is survival, stored as the enum's int value.
            agm.setGameMode = (int)AimGameManager.eGameMode.EGM_SURVIVAL;

            // Tuning values read elsewhere at runtime. Describe reports multiplayerGoalBonus and
            // survivalRoundWinBonus from here, along with videoCoinReward, which is not set in
            // this block and so keeps the component's default.
            settings = Add<Settings>(Obj("Settings", managers));
            settings.minRounds = 1;
            settings.maxRounds = 9;
            settings.ballMaxVelocity = 20;
            settings.timeToHardestSetting = 30;
            settings.collectToWin = 3;
            settings.survivalRoundWinBonus = 50;
            settings.roundWinTimeScalar = 1;
            settings.roundWinSpecilScalar = 10;
            settings.multiplayerFinishBonus = 50;
            settings.multiplayerGoalBonus = 10;
            settings.CR_slideInDuration = 0.3f;
            settings.CR_comboRatingDuration = 1f;
            settings.CR_holdExitDuration = 1f;
            settings.CR_exitDuration = 0.3f;
            settings.CR_MainTextSize = 40;
            settings.CR_AuxTextSize = 24;
            settings.CR_AuxTextDuration = 1f;
            settings.CR_reversalMsgDuration = 1f;
            settings.CR_PunchDuration = 0.3f;
            settings.CR_FlashDuration = 0.3f;
            settings.CR_minSaveInterval = 2f;
            settings.CR_saveReportDuration = 1f;
            settings.CR_maxTimeAfterKickForSave = 1f;
            settings.GR_introDuration = 2f;
            settings.GR_survivalIntroDuration = 2f;
            settings.GR_getReadyDuration = 3f;
            settings.GR_scoredDuration = 2f;
            settings.pickedCharacterDim = 0.5f;
            settings.keyDiagramWaitTime = 3f;
            settings.keyDiagramFadeOutTime = 0.5f;

            // The catalogues feed the selectors' grids. Arenas are kept apart for multiplayer (MP)
            // and one player (1P).
            setup = Add<SetupManager>(Obj("SetupManager", managers));
            setup.items = Catalog.Items();
            setup.balls = Catalog.Balls();
            setup.arenasMP = Catalog.ArenasMP();
            setup.arenas1P = Catalog.Arenas1P();
            setup.coinPacks = Catalog.CoinPacks();

            survival = Add<SurvivalSetup>(Obj("SurvivalSetup", managers));
            survival.rounds = Catalog.Rounds();

            Add<SoundManager>(Obj("SoundManager", managers));
            Localization loc = Add<Localization>(Obj("Localization", managers));
            loc.localizationResourceFilename = "Localisation";
            Add<TextureLocalisationManager>(Obj("TextureLocalisationManager", managers));
            Add<ImageLoaderManager>(Obj("ImageLoaderManager", managers));

            // The catalogue and product-id fields are set by string name, so renaming them on
            // IAPManager would not be caught at compile time.
            IAPManager iap = Add<IAPManager>(Obj("IAPManager", managers));
            iap.TitleId = "LLAMA";
            Set(iap, "catalogs", new[] { Catalog.ItemsCatalog, Catalog.BallsCatalog, Catalog.ArenasCatalog });
            Set(iap, "iosProductIdentifiers", Catalog.CoinPackIds);
            Add<AdManager>(Obj("AdManager", managers));
        }

        // ------------------------------------------------------------------ UI helpers

        static LinearAnimator.LinearAnimatorSet Curve(float from, float to, float scale = 1f)
        {
            // A straight line from `from` at time 0 to `to` at time 1. For example, Curve(1, 0.5f)
            // runs from 1 down to 0.5.
            return new LinearAnimator.LinearAnimatorSet { linearAnim = new AnimationCurve(new Keyframe(0, from), new Keyframe(1, to)), scale = scale };
        }

        /// <summary>A fading panel: an Image with an AlphaAccessor and a LinearAnimator whose set 0 fades in and set 1 out.</summary>
        static LinearAnimator Fader(string name, GameObject parent)
        {
            // The panel covers the full 1280x720 canvas from its origin, so a fader dims
            // everything drawn beneath it within its parent.
            GameObject go = UI(name, parent, 0, 0, 1280, 720, typeof(Image), typeof(AlphaAccessor), typeof(LinearAnimator));
            // Set 0 is Curve(0, 1) and set 1 is Curve(1, 0). Callers pick a set index to choose
            // the direction of the fade.
            go.GetComponent<LinearAnimator>().animatorSets = new[] { Curve(0, 1), Curve(1, 0) };
            return go.GetComponent<LinearAnimator>();
        }

        static ImageLoader Picture(string name, GameObject parent, float x = 0, float y = 0)
        {
            // A 200x200 RawImage whose texture the ImageLoader fills; callers only choose the
            // position.
            return UI(name, parent, x, y, 200, 200, typeof(RawImage), typeof(ImageLoader)).GetComponent<ImageLoader>();
        }

        /// <summary>A paged selector: a ScrollRect with a ScrollSnap over a one-row grid of pages,
        /// with next and previous buttons.</summary>
        ScrollSnap Selector(string name, GameObject parent, float x, float y, out GameObject content, float w = 400, float h = 300)
        {
            // The ScrollRect and the ScrollSnap share one object, and the content is a grid whose
            // cell size equals the viewport (w by h), so each grid cell is exactly one page.
            GameObject go = UI(name, parent, x, y, w, h, typeof(ScrollRect), typeof(ScrollSnap));
            content = UI(name + "Content", go, 0, 0, w, h, typeof(GridLayoutGroup));
            content.GetComponent<GridLayoutGroup>().cellSize = new Vector2(w, h);
            ScrollRect sr = go.GetComponent<ScrollRect>();
            // The ScrollRect scrolls only this content rect; without it, dragging would move
            // nothing.
            sr.content = (RectTransform)content.transform;
            sr.horizontal = true;
            sr.vertical = false;
            ScrollSnap snap = go.GetComponent<ScrollSnap>();
            // The arrow buttons are 60x60 and parented to the selector's parent, not the view, so
            // they neither scroll nor clip. Next sits at x + w, just right of the view, and
            // previous at x - 60, just left of it. No handler is attached here; the help view adds
            // its own listeners later.
            snap.NextButton = Btn(name + "Next", parent, null, null, x + w, y, 60, 60).gameObject;
            snap.PrevButton = Btn(name + "Prev", parent, null, null, x - 60, y, 60, 60).gameObject;
            return snap;
        }

        /// <summary>A grid element prefab: a button showing an item's image, name, description and cost.</summary>
        GameObject ElementPrefab(string name, GameObject costPrefab)
        {
            // 400x300 matches Selector's default page size, so one element fills one page of the
            // item, ball and arena grids. The Shake state returns to Idle.
            GameObject p = UIPrefab(name, 400, 300, typeof(Image), typeof(Button), typeof(GridElement));
            Anim(p, Controller(name, new string[0], State("Idle", 1f), State("Shake", 0.5f, "Shake", "Idle")));
            GridElement ge = p.GetComponent<GridElement>();
            // A persistent listener bound by method name, so GridElement must keep a method called
            // Clicked.
            p.GetComponent<Button>().onClick.AddPersistentListener(ge, "Clicked");
            ge.image = Picture("Image", p);
            ge.name = Txt("Name", p, "", 0, 200);
            ge.description = Txt("Description", p, "", 0, 240);
            // The texts fade with their page's distance from the view's, and the element's drag
            // area takes touches only on the current page.
            Touchable dragArea = UI("DragArea", p, 0, 0, 400, 300, typeof(Touchable)).GetComponent<Touchable>();
            foreach (TextAccessor t in new[] { ge.name, ge.description })
            {
                ScrollRectSnapTracker tracker = Add<ScrollRectSnapTracker>(Get<AlphaAccessor>(t.gameObject).gameObject);
                tracker.touch = dragArea;
                tracker.touchRange = 0.5f;
                tracker.fadeRange = 1f;
            }
            // The cost slot sits at the element's right edge (x 300 of 400) and is 100x40, the
            // same size as the cost prefab it instantiates.
            PrefabInstantiator pi = Add<PrefabInstantiator>(UI("Cost", p, 300, 0, 100, 40));
            pi.prefab = costPrefab;
            ge.cost = pi;
            return p;
        }

        static GameObject CostPrefab()
        {
            // Three states named by affordability and no triggers among them. The text fills the
            // whole 100x40 indicator.
            GameObject p = UIPrefab("CostIndicator", 100, 40, typeof(Image), typeof(CostIndicator));
            Anim(p, Controller("CostIndicator", new string[0], State("CoinButtonAfford", 1f), State("CoinButtonNeedAd", 1f), State("CoinButtonCannotAfford", 1f)));
            p.GetComponent<CostIndicator>().text = Txt("CostText", p, "", 0, 0, 100, 40);
            return p;
        }

        /// <summary>One player's (or the survival) llama and item pickers.</summary>
        PlayerSelectSurvival LlamaPanel(string name, GameObject parent, int playerNo, float x, GameObject element)
        {
            // A 600x720 column. The llama list drives three parallel arrays (models, cameo images,
            // cameo name images), so all three are indexed by the same llama order.
            GameObject panel = UI(name, parent, x, 0, 600, 720);
            PlayerSelectSurvival pss = Add<PlayerSelectSurvival>(panel);
            GameObject llamaPages, itemPages;
            pss.llamaSelector = Selector(name + "Llama", panel, 100, 380, out llamaPages);
            string[] llamas = { "Hector", "Fernando", "Raul" };
            pss.llamas = new GameObject[llamas.Length];
            pss.cameoImages = new string[llamas.Length];
            pss.cameoNameImages = new string[llamas.Length];
            for (int i = 0; i < llamas.Length; i++)
            {
                GameObject page = UI(name + llamas[i], llamaPages, 0, 0, 400, 300);
                // Keys are built from the upper-cased name. For example, "Hector" gives
                // "#LLAMA_HECTOR" here, then "Images/CAMEO_HECTOR" and "Images/CAMEO_NAME_HECTOR"
                // below.
                Txt(name + llamas[i] + "Name", page, "#LLAMA_" + llamas[i].ToUpper());
                pss.llamas[i] = Obj(llamas[i] + "Model", page);
                // The 3D model is not masked by the scroll view: it shows only on the page in view.
                OffsetClipper clip = Add<OffsetClipper>(page);
                clip.referencePoint = pss.llamaSelector.gameObject;
                clip.targetObjects = new[] { pss.llamas[i] };
                // 200 is half of the 400-wide page, measured from the selector's position.
                clip.xOffsetLimit = 200;
                pss.cameoImages[i] = "Images/CAMEO_" + llamas[i].ToUpper();
                pss.cameoNameImages[i] = "Images/CAMEO_NAME_" + llamas[i].ToUpper();
            }
            // A second out variable is needed because the item grid's content is a different
            // object from the llama pages.
            GameObject itemPages2;
            pss.itemSelector = Selector(name + "Items", panel, 100, 40, out itemPages2);
            pss.items = Add<GridFiller>(itemPages2);
            pss.items.elementPrefab = element;
            pss.cameo = Picture(name + "Cameo", panel, 0, 600);
            pss.cameoFade = Add<AlphaAccessor>(pss.cameo.gameObject);
            pss.cameoName = Picture(name + "CameoName", panel, 200, 600);
            pss.cameoNameFade = Add<AlphaAccessor>(pss.cameoName.gameObject);
            // The costume selector is handed the same two scroll snaps as the panel, so both
            // components react to the same paging.
            CostumeSelector cs = Add<CostumeSelector>(panel);
            cs.playerNo = playerNo;
            cs.llamaSelector = pss.llamaSelector;
            cs.costumeSelector = pss.itemSelector;
            pss.costumeSelector = cs;
            return pss;
        }

        // ------------------------------------------------------------------ UI

        void BuildUI()
        {
            canvas = UI("Canvas", root, 0, 0, 1280, 720, typeof(Canvas));
            // uGUI buttons and drags receive no input without an EventSystem in the scene.
            Add<UnityEngine.EventSystems.EventSystem>(Obj("EventSystem", root));
            // ES_NONE is skipped because the array has no slot for it. Each screen is a
            // full-canvas child, created in enum order, so later screens draw over earlier ones.
            foreach (ScreenManager.eScreens e in Enum.GetValues(typeof(ScreenManager.eScreens)))
            {
                if (e == ScreenManager.eScreens.ES_NONE) continue;
                // Screens are left active in the scene, so their managers wake at load; the first
                // frame's ShowScreen(ES_MAIN_MENU) hides the others.
                screens[(int)e] = UI(e.ToString(), canvas, 0, 0, 1280, 720);
            }

            sm = Add<ScreenManager>(Obj("ScreenManager", managers));
            sm.screens = screens;
            // This names the screen the manager starts on; it does not hide the others by itself.
            sm.currentScreen = ScreenManager.eScreens.ES_MAIN_MENU;

            // One cost prefab and one element prefab are shared by every grid built below: items,
            // balls and arenas.
            GameObject costPrefab = CostPrefab();
            GameObject element = ElementPrefab("ItemElement", costPrefab);

            // Main menu
            GameObject menu = Screen(ScreenManager.eScreens.ES_MAIN_MENU);
            Txt("MenuTitle", menu, "#MAINMENU_TITLE", 500, 600);
            // The title logo (a sprite per language) and the banner, kept to its texture's shape.
            Add<TextureLocalisor>(UI("MenuLogo", menu, 440, 420, 400, 160, typeof(Image))).assetName = "Images/MAINMENU_LOGO";
            // The placeholder texture is 256x64, a 4:1 ratio, the same as the 200x50 rect it sits
            // in.
            UI("MenuBanner", menu, 540, 360, 200, 50, typeof(RawImage), typeof(ImageAccessor), typeof(PreserveAspect)).GetComponent<RawImage>().texture = new Texture2D(256, 64) { name = "MenuBanner" };
            Btn("Btn2P", menu, sm, "Action_MainMenu2PPlay", 400, 300);
            Btn("Btn1P", menu, sm, "Action_MainMenu1PPlay", 700, 300);
            Btn("BtnSettings", menu, sm, "Action_MainMenuSettings", 1100, 600);
            // Parented to the canvas rather than the menu screen and created after all the
            // screens, so it draws above every screen.
            sm.mainMenuDarkener = Fader("MenuDarkener", canvas);

            // Two-player select: each player's llama and costume, the shared ball, the character frames
            GameObject ps = Screen(ScreenManager.eScreens.ES_PLAYER_SELECT);
            // Two 600-wide panels: player 0 at x 0 and player 1 at x 680. Both share the one
            // element prefab for their item grids.
            agm.pssMultiplayer = new[] { LlamaPanel("P1", ps, 0, 0, element), LlamaPanel("P2", ps, 1, 680, element) };
            PlayerSelectMultiplayer pssm = Add<PlayerSelectMultiplayer>(UI("BallPanel", ps, 440, 0, 400, 300));
            GameObject ballPages;
            pssm.ballSelector = Selector("Ball", pssm.gameObject, 0, 0, out ballPages);
            pssm.balls = Add<GridFiller>(ballPages);
            pssm.balls.elementPrefab = element;
            agm.pssMultiplayerSet = pssm;
            BuildCharacterFrames(ps);

            // Survival select
            agm.pssSurvival = LlamaPanel("Solo", Screen(ScreenManager.eScreens.ES_PLAYER_SELECT_SURVIVAL), 0, 340, element);

            // Arena select
            GameObject arena = Screen(ScreenManager.eScreens.ES_ARENA_SELECT);
            ArenaSelectManager asm = Add<ArenaSelectManager>(arena);
            GameObject arenaPages;
            asm.arenaSelector = Selector("Arena", arena, 440, 300, out arenaPages);
            asm.arenas = Add<GridFiller>(arenaPages);
            asm.arenas.elementPrefab = element;
            asm.arenaPreviewImage = Picture("ArenaPreview", arena, 440, 0);
            // The screen manager and the arena manager hold the same scroll snap, so paging either
            // one moves the other.
            sm.arenaSelector = asm.arenaSelector;
            sm.arenaName = Txt("ArenaName", arena, "", 440, 650);
            sm.arenaDescription = Txt("ArenaDescription", arena, "", 440, 610);
            Txt("RoundsLabel", arena, "#ARENA_ROUNDS", 100, 200);
            sm.roundCount = Txt("RoundCount", arena, "", 160, 150);
            // The arrows step the round count. Settings bounds it to between minRounds 1 and
            // maxRounds 9.
            sm.leftScoreToWinArrow = Btn("BtnLessRounds", arena, sm, "Action_ModeSelectLessRounds", 60, 150, 60, 60).gameObject;
            sm.rightScoreToWinArrow = Btn("BtnMoreRounds", arena, sm, "Action_ModeSelectMoreRounds", 260, 150, 60, 60).gameObject;
            Button bales = Btn("BtnBales", arena, sm, "Action_ModeSelectToggleBails", 60, 60, 200, 60);
            Txt("BalesLabel", bales.gameObject, "#ARENA_BALES");
            // Two images, the box first and the tick second, overlaid at the button's origin. The
            // array order is what ScreenManager receives.
            sm.bailsTickBox = new[] { UI("BalesBox", bales.gameObject, 0, 0, 40, 40, typeof(Image)).GetComponent<Image>(), UI("BalesTick", bales.gameObject, 0, 0, 40, 40, typeof(Image)).GetComponent<Image>() };

            // Navigation sets
            Btn("BtnBack", Screen(ScreenManager.eScreens.ES_BACK_SET), sm, "Action_Back", 20, 640, 100, 60);
            Btn("BtnSelect", Screen(ScreenManager.eScreens.ES_SELECT_SET), sm, "Action_Select", 1160, 20, 100, 60);
            Btn("BtnHelpBack", Screen(ScreenManager.eScreens.ES_HELP_BACK), sm, "Action_HelpBack", 20, 640, 100, 60);

            // Mode select (the old flow's play/back)
            GameObject mode = Screen(ScreenManager.eScreens.ES_MODE_SELECT);
            Btn("BtnModePlay", mode, sm, "Action_ModeSelectPlay", 600, 300);
            Btn("BtnModeBack", mode, sm, "Action_ModeSelectBack", 20, 640);

            // Settings and its pages
            GameObject settingsScreen = Screen(ScreenManager.eScreens.ES_SETTINGS);
            sm.settingsLAFrame = Fader("SettingsFrameFader", settingsScreen);
            sm.settingsFrame = UI("SettingsFrame", settingsScreen, 340, 160, 600, 400);
            Txt("SettingsTitle", sm.settingsFrame, "#SETTINGS_TITLE", 200, 350);
            Button sound = Btn("BtnSound", sm.settingsFrame, sm, "Action_SettingsSoundToggle", 50, 250, 300, 60);
            Txt("SoundLabel", sound.gameObject, "#SETTINGS_SOUND");
            // The same box-then-tick pattern as the bales toggle.
            sm.soundTickBox = new[] { UI("SoundBox", sound.gameObject, 0, 0, 40, 40, typeof(Image)).GetComponent<Image>(), UI("SoundTick", sound.gameObject, 0, 0, 40, 40, typeof(Image)).GetComponent<Image>() };
            Btn("BtnHelp", sm.settingsFrame, sm, "Action_SettingsHelp", 50, 170, 300, 60);
            Btn("BtnTerms", sm.settingsFrame, sm, "Action_SettingsTAndC", 50, 90, 300, 60);
            Btn("BtnPrivacy", sm.settingsFrame, sm, "Action_SettingsPrivacyPolicy", 50, 10, 300, 60);
            Txt("TermsText", Screen(ScreenManager.eScreens.ES_TANDC), "#SETTINGS_TERMS_TEXT", 200, 300, 880, 300);
            Txt("PrivacyText", Screen(ScreenManager.eScreens.ES_PRIVACYPOLICY), "#SETTINGS_PRIVACY_TEXT", 200, 300, 880, 300);

            // Help: a paged view
            GameObject help = Screen(ScreenManager.eScreens.ES_HELP);
            GameObject helpPages;
            // Pages are 600x400, and the loop creates three of them, with keys #HELP_PAGE_1 to
            // #HELP_PAGE_3.
            agm.helpSelector = Selector("Help", help, 340, 200, out helpPages, 600, 400);
            for (int i = 1; i <= 3; i++) Txt("HelpPage" + i, UI("HelpPageFrame" + i, helpPages, 0, 0, 600, 400), "#HELP_PAGE_" + i, 0, 0, 600, 400);
            // These are the arrow buttons that Selector left without a handler. They now step the
            // tutorial through the screen manager.
            agm.helpSelector.NextButton.GetComponent<Button>().onClick.AddPersistentListener(sm, "Action_NextTutorialPage");
            agm.helpSelector.PrevButton.GetComponent<Button>().onClick.AddPersistentListener(sm, "Action_PreviousTutorialPage");
            // Dragging the help view: released, it settles on the nearest page (ScrollRectSnap,
            // told of the drag through the first page's ItemSliderHelper).
            ScrollRectSnap drag = Add<ScrollRectSnap>(agm.helpSelector.gameObject);
            drag.gridReference = helpPages.GetComponent<GridLayoutGroup>();
            drag.snapSpeed = 8;
            drag.inertiaCutoffMagnitude = 50;
            drag.initialiseOnStart = true;
            drag.snapInV = false;
            // GetChild(0) is the first help page, so the page loop above must run first or this
            // lookup throws.
            ItemSliderHelper slider = Add<ItemSliderHelper>(helpPages.transform.GetChild(0).gameObject);
            // The selector's own drag and end-drag events are forwarded to the helper's OnDrag and
            // OnDragEnd by method name.
            OnEvent(agm.helpSelector.gameObject, UnityEngine.EventSystems.EventTriggerType.Drag, slider, "OnDrag");
            OnEvent(agm.helpSelector.gameObject, UnityEngine.EventSystems.EventTriggerType.EndDrag, slider, "OnDragEnd");

            // The game screen and the pause menu
            Btn("BtnPause", Screen(ScreenManager.eScreens.ES_MAIN_GAME), sm, "Action_RequestPauseMenu", 1200, 660, 60, 60);
            GameObject pause = Screen(ScreenManager.eScreens.ES_PAUSE_MENU);
            // Unlike Fader, this adds only the LinearAnimator to an Image. Its second set ends at
            // 0.5 rather than 0.
            sm.pauseLAFrame = Add<LinearAnimator>(UI("PauseFrame", pause, 340, 160, 600, 400, typeof(Image)));
            sm.pauseLAFrame.animatorSets = new[] { Curve(0, 1), Curve(1, 0.5f) };
            Txt("PauseTitle", pause, "#PAUSE_TITLE", 540, 520);
            Btn("BtnResume", pause, sm, "Action_ClosePauseMenu", 560, 420);
            Btn("BtnExit", pause, sm, "Action_PauseMenuExit", 560, 260);
            Btn("BtnPauseHelp", pause, sm, "Action_PauseMenuHelp", 560, 180);
            // The multiplayer and survival groups occupy the same 160x60 spot at 560,340, so only
            // one should be active at a time.
            sm.pauseMenuMultiplayerButtons = UI("PauseMultiplayerButtons", pause, 560, 340, 160, 60);
            Btn("BtnRestart", sm.pauseMenuMultiplayerButtons, sm, "Action_PauseMenuRestart");
            sm.pauseMenuSurvivalButtons = UI("PauseSurvivalButtons", pause, 560, 340, 160, 60);
            Txt("PauseSurvivalRound", sm.pauseMenuSurvivalButtons, "#PAUSE_SURVIVAL");

            // BuildResults creates the PurchaseManager under Managers, which BuildShop then finds
            // by name, so this order must hold.
            BuildResults();
            BuildSurvivalPopups();
            BuildShop(element);

            // Popup backgrounds
            foreach (ScreenManager.eScreens e in new[] { ScreenManager.eScreens.ES_POPUP_BACKGROUND, ScreenManager.eScreens.ES_POPUP_BACKGROUND_CREST, ScreenManager.eScreens.ES_POPUP_BACKGROUND_ROUND })
            {
                // Each popup background screen gets only a plain Image.
                Add<Image>(Screen(e));
            }

            // The transition overlay: in, covered (TransitionTriggerOn), out, done (TransitionTriggerOff)
            GameObject transition = UI("Transition", canvas, 0, 0, 1280, 720, typeof(Image));
            AnimatorState covered = State("TransitionCovered", 0.1f);
            covered.behaviours.Add(ScriptableObject.CreateInstance<TransitionTriggerOn>());
            AnimatorState cleared = State("Transition_Off", 0.1f);
            cleared.behaviours.Add(ScriptableObject.CreateInstance<TransitionTriggerOff>());
            sm.transitionScreen = Anim(transition, Controller("Transition", new string[0],
                State("TransitionIdle", 1f), State("TransitionIn", 0.4f, "TransitionIn", "TransitionCovered"), covered,
                State("TransitionOut", 0.4f, "TransitionOut", "Transition_Off"), cleared));
            // Hidden once its animator is attached; it is not part of the screens array.
            transition.SetActive(false);

            // The message box: shown on Show, back to MessageIdle when done
            GameObject box = UI("MessageBox", canvas, 340, 500, 600, 120, typeof(Image), typeof(MessageManager));
            Anim(box, Controller("MessageBox", new string[0], State("MessageIdle", 1f), State("MessageShow", 2.5f, "Show", "MessageIdle")));
            // The text field is set by string name, like the IAP fields.
            Set(box.GetComponent<MessageManager>(), "messageText", Txt("MessageText", box, "", 0, 0, 600, 120));

            // The full-screen fader
            UIFader fader = Add<UIFader>(UI("Fader", canvas, 0, 0, 1280, 720, typeof(Image)));
            fader.fadeStyle = new[] { new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)) };
            fader.colours = new[] { Color.black };

            // The Localization component is fetched by its object name under Managers, and its
            // root list is narrowed to the canvas alone.
            Localization.sInst = null;
            managers.transform.Find("Localization").GetComponent<Localization>().rootList = new[] { canvas };
        }

        /// <summary>
        /// Three frames at x 300, 540 and 780 (300 + i * 240). Each is 200 wide, leaving 40 between
        /// neighbours.
        /// </summary>
        void BuildCharacterFrames(GameObject parent)
        {
            GameObject framesPanel = UI("CharacterFrames", parent, 0, 560, 1280, 160);
            PlayerSelectManager psm = Add<PlayerSelectManager>(framesPanel);
            psm.characters = new CharacterFrame[3];
            psm.badges = new Animator[3];
            for (int i = 0; i < 3; i++)
            {
                Button frame = Btn("Frame" + i, framesPanel, null, null, 300 + i * 240, 0, 200, 160);
                // The listener carries the frame's own index i, so SelectPlayerFrame receives 0, 1
                // or 2.
                frame.onClick.AddPersistentListener(psm, "SelectPlayerFrame", i);
                CharacterFrame cf = Add<CharacterFrame>(frame.gameObject);
                cf.backing = frame.gameObject;
                cf.dimFace = UI("DimFace" + i, frame.gameObject, 0, 0, 200, 160, typeof(Image));
                cf.litFace = UI("LitFace" + i, frame.gameObject, 0, 0, 200, 160, typeof(Image));
                cf.litButton = Color.white;
                // A lit button shows white and an unlit one a mid grey, at full alpha.
                cf.delitButton = new Color(0.5f, 0.5f, 0.5f, 1f);
                psm.characters[i] = cf;
                GameObject badge = UI("Badge" + i, frame.gameObject, 150, 110, 50, 50, typeof(Image));
                // Badges start idle and move to their P1 or P2 state on the ShowP1 or ShowP2
                // trigger. Each badge object starts inactive.
                psm.badges[i] = Anim(badge, Controller("Badge", new string[0], State("BadgeIdle", 1f), State("BadgeP1", 0.3f, "ShowP1"), State("BadgeP2", 0.3f, "ShowP2")));
                badge.SetActive(false);
            }
            // Select and back on this panel call the frames manager's own Action_ handlers, not
            // the screen manager's.
            psm.selectButton = Btn("BtnFrameSelect", framesPanel, psm, "Action_Select", 1060, 0, 200, 60).gameObject;
            Btn("BtnFrameBack", framesPanel, psm, "Action_Back", 20, 0, 200, 60);
            psm.darkener = Fader("FramesDarkener", framesPanel);
            psm.titleText = Txt("FramesTitle", framesPanel, "", 540, 120);
            psm.stripes = new[] { UI("Stripe0", framesPanel, 0, 0, 1280, 10, typeof(Image)).GetComponent<Image>(), UI("Stripe1", framesPanel, 0, 150, 1280, 10, typeof(Image)).GetComponent<Image>() };
            psm.stripColor = new[] { Color.red, Color.white, new Color(0f, 0f, 1f, 1f), Color.white };
        }

        /// <summary>
        /// Builds the final-results panels, the FinalResultsController that drives them, and the
        /// PurchaseManager that BuildShop relies on.
        /// </summary>
        void BuildResults()
        {
            FinalResultsController frc = Add<FinalResultsController>(Obj("FinalResults", managers));

            // Two-player results: the panel's animation counts the award up and adds it (AnimStage),
            // then holds until the doubler video resumes it.
            GameObject mp = Screen(ScreenManager.eScreens.ES_FINAL_RESULTS);
            Add<MultiplayerResultsHelper>(mp);
            AnimatorState shown = State("ResultsShow", 2f, "Show", "ResultsWait");
            // Event returns its state, so the calls chain. The three stages fire at 0.5, 1.2 and
            // 1.9 within the 2-long state, all before it passes to ResultsWait.
            shown.Event(0.5f, "AnimStage", "CountUpCoinsEarned").Event(1.2f, "AnimStage", "SendCoinsToCounter").Event(1.9f, "AnimStage", "AddCoinsToTotal");
            // This state has no trigger, and it leads to ResultsDoubler. HoldAnimator stops the
            // animator as soon as the state is entered.
            AnimatorState wait = State("ResultsWait", 0.1f, null, "ResultsDoubler");
            wait.behaviours.Add(ScriptableObject.CreateInstance<HoldAnimator>());
            AnimatorState doubler = State("ResultsDoubler", 2f);
            // The doubler's three stages fire at 0.2, 0.9 and 1.6 within its 2-long state.
            doubler.Event(0.2f, "AnimStage", "CountUpDoublerCoins").Event(0.9f, "AnimStage", "SendDoublerCoins").Event(1.6f, "AnimStage", "AddDoublerCoinsToTotal");
            frc.panelAnimMP = Anim(mp, Controller("ResultsMP", new string[0], State("ResultsIdle", 1f), shown, wait, doubler));
            frc.titleReport = Txt("ResultsTitle", mp, "", 540, 600);
            frc.scores = new[] { Txt("ScoreP1", mp, "", 340, 450), Txt("ScoreP2", mp, "", 840, 450) };
            frc.coinBonus = Add<NumberText>(Txt("CoinBonus", mp, "", 540, 350).gameObject);
            frc.roundBonusFX = Add<ParticleSystem>(Obj("RoundBonusFX", mp));
            Btn("BtnResultsExit", mp, sm, "Action_FinalResultsExit", 340, 100);
            Btn("BtnResultsSelectCharacter", mp, sm, "Action_FinalResultsSelectCharacter", 760, 100);
            // Created here, under Managers, because both the doubler button below and BuildShop
            // need this same instance.
            PurchaseManager pm = Add<PurchaseManager>(Obj("PurchaseManager", managers));
            Btn("BtnDoubler", mp, pm, "DoublerAdvertButtonClicked", 540, 200);

            // Survival lost: the continue counts down, then locks
            GameObject solo = Screen(ScreenManager.eScreens.ES_FINAL_RESULTS_SOLO);
            AnimatorState soloIdle = State("SoloIdle", 1f);
            EnableOnEnter enable = ScriptableObject.CreateInstance<EnableOnEnter>();
            soloIdle.behaviours.Add(enable);
            // SoloIdle is the first state and carries EnableOnEnter. The CountdownOver trigger
            // moves to SoloCountdownOver.
            frc.panelAnim = Anim(solo, Controller("ResultsSolo", new string[0], soloIdle, State("SoloCountdownOver", 0.5f, "CountdownOver")));
            Txt("SoloTitle", solo, "#FINAL_SURVIVAL_LOST_TITLE", 540, 600);
            frc.roundReportText = Txt("SoloRoundReport", solo, "", 540, 500);
            // One button fills two roles: the advert button and the continue-allowed continue
            // button. It is also the button EnableOnEnter re-enables.
            frc.roundLostAdvertButton = Btn("BtnContinue", solo, sm, "Action_FinalResultsRestart", 540, 300);
            enable.target = frc.roundLostAdvertButton;
            frc.roundLostAdvertButtonText = Txt("ContinueText", frc.roundLostAdvertButton.gameObject, "");
            frc.continueAllowedContinueButton = frc.roundLostAdvertButton.gameObject;
            // The two exit buttons sit at the same spot, 540,200, and both call
            // Action_FinalResultsExit; they differ only in which controller field holds them.
            frc.continueAllowedExitButton = Btn("BtnSoloExit", solo, sm, "Action_FinalResultsExit", 540, 200).gameObject;
            frc.noContinueExitButton = Btn("BtnSoloExitOnly", solo, sm, "Action_FinalResultsExit", 540, 200).gameObject;
        }

        void BuildSurvivalPopups()
        {
            // The round-start popup: its texts and pictures are filled by the screen manager from
            // the round's ball, arena, goal and reward.
            GameObject start = Screen(ScreenManager.eScreens.ES_ROUND_START);
            Txt("RoundStartTitle", start, "#SURVIVAL_ROUND", 540, 620);
            sm.roundNoText = Txt("RoundNo", start, "", 700, 620);
            sm.ballImage = Picture("RoundBallImage", start, 300, 350);
            sm.ballText = Txt("RoundBall", start, "", 300, 300);
            sm.arenaImage = Picture("RoundArenaImage", start, 700, 350);
            sm.arenaText = Txt("RoundArena", start, "", 700, 300);
            sm.roundInfoText = Txt("RoundGoal", start, "", 540, 200);
            sm.roundRewardText = Txt("RoundReward", start, "", 540, 140);

            // Round won: the report's animation events show lines 0 to 5
            GameObject won = Screen(ScreenManager.eScreens.ES_ROUND_WON);
            Add<SurvivalWonHelper>(won);
            AnimatorState report = State("RoundWonReport", 6f, "Show", "RoundWonIdle");
            for (int i = 0; i <= 5; i++) report.Event(0.5f + i, "ReportLineShown", i);
            Anim(won, Controller("RoundWon", new string[0], State("RoundWonIdle", 1f), report));
            Txt("RoundWonTitle", won, "#SURVIVAL_ROUND_WON", 540, 620);
            sm.survivalWonRoundCount = Txt("RoundWonRound", won, "", 700, 620);
            Txt("RoundWonLine1", won, "#SURVIVAL_WON_FINISH", 400, 500);
            sm.survivalWonReport01Value = Txt("RoundWonFinish", won, "", 800, 500);
            Txt("RoundWonLine2", won, "#SURVIVAL_WON_TIME", 400, 440);
            sm.survivalWonReport02Value = Txt("RoundWonTime", won, "", 800, 440);
            Txt("RoundWonLine3", won, "#SURVIVAL_WON_SKILL", 400, 380);
            sm.survivalWonReport03Value = Txt("RoundWonSkill", won, "", 800, 380);
            Txt("RoundWonLineTotal", won, "#SURVIVAL_WON_TOTAL", 400, 300);
            sm.survivalWonReportTotal = Add<NumberText>(Txt("RoundWonTotal", won, "", 800, 300).gameObject);
            sm.coinAwardFX = Add<ParticleSystem>(Obj("CoinAwardFX", won));
            // Without this, the effect would play when the screen wakes at load, since screens
            // start active.
            sm.coinAwardFX.playOnAwake = false;
        }

        void BuildShop(GameObject element)
        {
            // Relies on BuildResults having created an object named "PurchaseManager" under
            // Managers; otherwise Find returns null and this line throws.
            PurchaseManager pm = managers.transform.Find("PurchaseManager").GetComponent<PurchaseManager>();

            GameObject buy = Screen(ScreenManager.eScreens.ES_PURCHASE_BUY);
            pm.itemName = Txt("BuyItemName", buy, "", 540, 600);
            pm.itemDescription = Txt("BuyItemDescription", buy, "", 540, 540);
            pm.itemCost = Txt("BuyItemCost", buy, "", 540, 480);
            pm.itemImage = Picture("BuyItemImage", buy, 540, 250);
            pm.buyButton = Btn("BtnBuy", buy, pm, "BuyButtonClicked", 540, 150).gameObject;
            // The spinner sits exactly over the buy button, at 540,150.
            pm.buySpinner = UI("BuySpinner", buy, 540, 150, 60, 60, typeof(Image));

            GameObject poor = Screen(ScreenManager.eScreens.ES_PURCHASE_NOT_ENOUGH);
            pm.requirementsText = Txt("NotEnoughText", poor, "", 540, 600);
            pm.notEnoughItemImage = Picture("NotEnoughImage", poor, 540, 350);
            pm.advertButton = Btn("BtnVideoCoins", poor, pm, "AdvertShowButtonClicked", 340, 200).gameObject;
            // The label is a child of the advert button itself.
            pm.advertButtonText = Txt("VideoCoinsText", pm.advertButton, "");
            pm.buyCoinsButton = Btn("BtnBuyCoins", poor, sm, "Action_ShowCoinPackBuyPage", 740, 200).gameObject;
            pm.closeNotEnoughPopupButton = Btn("BtnCloseNotEnough", poor, sm, "Action_Back", 540, 100).gameObject;

            GameObject bought = Screen(ScreenManager.eScreens.ES_PURCHASE_BOUGHT);
            pm.boughtItemName = Txt("BoughtItemName", bought, "", 540, 600);
            pm.itemBoughtImage = Picture("BoughtItemImage", bought, 540, 350);
            Btn("BtnBoughtOk", bought, pm, "ClosePurchase", 540, 150);

            // The coin display and its shop button
            GameObject coins = Screen(ScreenManager.eScreens.ES_COINS);
            CoinsManager cm = Add<CoinsManager>(coins);
            // The coin count starts with the text "0" until CoinsManager updates it.
            cm.coinsText = Add<NumberText>(Txt("CoinsText", coins, "0", 1000, 660).gameObject);
            cm.buyCoinPackButton = Btn("BtnCoins", coins, sm, "Action_ShowCoinPackBuyPage", 1200, 660, 60, 60);

            // Coin packs: one button each, from a prefab, with the pack's icon
            GameObject packs = Screen(ScreenManager.eScreens.ES_COIN_PACK_BUY);
            // One template reused for every pack. Its click goes to the button component's
            // PressBuy, by method name.
            GameObject packPrefab = UIPrefab("CoinPackButton", 300, 400, typeof(Image), typeof(Button), typeof(CoinPackBuyButton));
            CoinPackBuyButton cpb = packPrefab.GetComponent<CoinPackBuyButton>();
            packPrefab.GetComponent<Button>().onClick.AddPersistentListener(cpb, "PressBuy");
            cpb.packName = Txt("PackName", packPrefab, "", 0, 350);
            cpb.packCost = Txt("PackCost", packPrefab, "", 0, 50);
            cpb.packCoinCount = Txt("PackCoins", packPrefab, "", 0, 300);
            cpb.coinImage = Add<ImageAccessor>(UI("PackImage", packPrefab, 50, 100, 200, 200, typeof(RawImage)));
            // Both arrays are sized from the product-id list, so there is one button and one icon
            // per id. For example, with three ids the buttons sit at x 140, 480 and 820, each 300
            // wide.
            sm.coinPackButtons = new PrefabInstantiator[Catalog.CoinPackIds.Length];
            sm.coinPackIcons = new Texture2D[Catalog.CoinPackIds.Length];
            for (int i = 0; i < sm.coinPackButtons.Length; i++)
            {
                sm.coinPackButtons[i] = Add<PrefabInstantiator>(UI("CoinPack" + i, packs, 140 + i * 340, 150, 300, 400));
                sm.coinPackButtons[i].prefab = packPrefab;
                // The icon path is "Images/" followed by the product id.
                sm.coinPackIcons[i] = Tex("Images/" + Catalog.CoinPackIds[i]);
            }
            sm.coinPackPurchasing = UI("CoinPackPurchasing", packs, 540, 300, 200, 100, typeof(Image));
            Txt("CoinPackPurchasingText", sm.coinPackPurchasing, "#COINPACK_PURCHASING");
        }

        /// <summary>
        /// Gathers a readable text snapshot of the scene: the active screens with their texts and
        /// buttons, coins and rewards, any message showing, sound and music, and the game state. It
        /// adds the survival part every time, and the world part only once the game state is
        /// neither off nor uninitialised.
        /// </summary>
        string Describe()
        {
            StringBuilder sb = new StringBuilder();
            List<string> shown = new List<string>();
            for (int i = 0; i < screens.Length; i++)
            {
                // activeInHierarchy also accounts for the canvas and root, so nothing is listed
                // while the root is inactive.
                if (screens[i].activeInHierarchy) shown.Add(((ScreenManager.eScreens)i).ToString());
            }
            sb.AppendLine("screens: " + string.Join(", ", shown) + (sm.transitioning ? " (transition)" : "") + "   current: " + sm.currentScreen);
            for (int i = 0; i < screens.Length; i++)
            {
                if (!screens[i].activeInHierarchy) continue;
                List<string> texts = Player.Texts(screens[i]);
                List<string> buttons = Player.Buttons(screens[i]);
                // The purchase popups show the item's picture: its name stands for it.
                if (i >= (int)ScreenManager.eScreens.ES_PURCHASE_BUY && i <= (int)ScreenManager.eScreens.ES_PURCHASE_BOUGHT)
                    foreach (RawImage ri in screens[i].GetComponentsInChildren<RawImage>()) if (ri.texture != null) texts.Add("image " + ri.texture.name);
                // Screens with neither text nor buttons are left out of the detailed list, though
                // they still appear in the first line.
                if (texts.Count == 0 && buttons.Count == 0) continue;
                sb.AppendLine("  " + (ScreenManager.eScreens)i + ": " + string.Join(" | ", texts) + (buttons.Count > 0 ? "   [" + string.Join(", ", buttons) + "]" : ""));
            }
            // Stored coins are mentioned only when above zero, as the count not yet synced.
            sb.AppendLine("coins: " + IAPManager.instance.Coins + (IAPManager.instance.storedCoins > 0 ? " (" + IAPManager.instance.storedCoins + " not synced)" : "")
                + "   rewards: goal " + settings.multiplayerGoalBonus + ", video " + settings.videoCoinReward + ", round won " + settings.survivalRoundWinBonus);
            MessageManager mm = MessageManager.sInst;
            // A message is reported only while the box's animator, on layer 0, is in some state
            // other than MessageIdle.
            if (mm != null && !mm.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("MessageIdle"))
            {
                sb.AppendLine("message: " + mm.transform.Find("MessageText").GetComponent<TextAccessor>().text);
            }
            // The music track is read by field name. If it is null or not playing, the report says
            // "none".
            object music = GetField(SoundManager.sInst, "currMusicTrack");
            sb.AppendLine("sound: " + (agm.soundActive ? "on" : "off") + ", music: " + (music != null && ((AudioSource)music).isPlaying ? ((AudioSource)music).name : "none"));
            // A time scale of exactly 0 is reported as frozen time.
            sb.AppendLine("game: " + agm.gameState + ", " + agm.gameMode + (Time.timeScale == 0 ? ", time frozen" : ""));
            sb.Append(DescribeSurvival());
            if (agm.gameState != AimGameManager.eGameState.EGS_OFF && agm.gameState != AimGameManager.eGameState.EGS_UNINITIALISED) sb.Append(DescribeWorld());
            return sb.ToString();
        }
    }
}
