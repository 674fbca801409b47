/*
 * Runs the game's screen flow: every menu, popup and game view is a GameObject in the screens
 * array, indexed by its eScreens value. It shows and hides those screens directly or through an
 * animated full-screen transition, keeps a history for back navigation, and sets which navigation
 * overlays are visible. A transitioned show stores its target and an optional one-shot callback;
 * Trigger_TransitionOn swaps the screens and runs the callback, and Trigger_TransitionOff ends the
 * transition. Button handlers named Action_ block while transitioning is set and hand game,
 * purchase and coin work to the other singleton managers. It also fills the arena, round-start and
 * round-won report screens.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Security.Cryptography;
using PlayFab;

public class ScreenManager : MonoBehaviour
{
	/// <summary>
	/// Each value is an index into screens and screenIndependant, so the arrays must be laid out in
	/// this order; ES_NONE means no pending transition target.
	/// </summary>
	public enum eScreens
	{
		ES_MAIN_MENU,						// 0
		ES_PLAYER_SELECT,				// 1
		ES_MAIN_GAME, 					// 2
		ES_FINAL_RESULTS,				// 3
		ES_PAUSE_MENU,					// 4
		ES_SETTINGS,						// 5
		ES_MODE_SELECT,					// 6
		ES_HELP,								// 7
		ES_TANDC,								// 8
		ES_PRIVACYPOLICY,				// 9
		ES_BACK_SET,						// 10
		ES_FINAL_RESULTS_SOLO,  // 11
		ES_HELP_BACK,						// 12
		ES_COINS,								// 13
		ES_ARENA_SELECT,                // 14
		ES_SELECT_SET,                  // 15
		ES_POPUP_BACKGROUND,            // 16
        ES_ROUND_START,                 // 17
        ES_ROUND_WON,                   // 18
        ES_PLAYER_SELECT_SURVIVAL,      // 19
        ES_POPUP_BACKGROUND_CREST,      // 20
        ES_POPUP_BACKGROUND_ROUND,      // 21
        ES_PURCHASE_BUY,                // 22
        ES_PURCHASE_NOT_ENOUGH,         // 23
        ES_PURCHASE_BOUGHT,             // 24
        ES_COIN_PACK_BUY,               // 25
        ES_NONE                         // 26
	}

	/// <summary>
	/// Singleton handle set in Awake; other managers reach this component through it.
	/// </summary>
	public static ScreenManager sInst;

	public delegate void OnTransitionOn();
	/// <summary>
	/// Holds one pending callback. It is set just before a transitioned ShowScreen and is cleared
	/// after Trigger_TransitionOn runs it once.
	/// </summary>
	private OnTransitionOn callbackOnTransitionOn = null;

	public Animator transitionScreen;
	/// <summary>
	/// While true, most Action_ handlers return at once, so a second transition cannot start before
	/// Trigger_TransitionOff clears this.
	/// </summary>
	public bool transitioning = false;
	public eScreens transitionTargetScreen = eScreens.ES_NONE;

	public GameObject[] screens;
	/// <summary>
	/// A true entry keeps that screen visible when ShowScreenFinal hides the other screens. Awake
	/// rebuilds the array with every entry false.
	/// </summary>
	public bool[] screenIndependant;
	public LinearAnimator pauseLAFrame;
	public LinearAnimator settingsLAFrame;
	public LinearAnimator mainMenuDarkener;
    public GameObject leftScoreToWinArrow;
    public GameObject rightScoreToWinArrow;
    public Image[] soundTickBox;
	public GameObject settingsFrame;
	/// <summary>
	/// True while the terms or privacy page replaces the settings frame, so Action_SettingsBack
	/// closes that page first.
	/// </summary>
	private bool pageActive = false;
	public Image[] bailsTickBox;
	public TextAccessor roundCount;
	public TextAccessor arenaName;
	public TextAccessor arenaDescription;
	public ScrollSnap arenaSelector;

    // Round Start
    public ImageLoader ballImage;
    public TextAccessor ballText;
    public ImageLoader arenaImage;
    public TextAccessor arenaText;
    public TextAccessor roundNoText;
    public TextAccessor roundInfoText;
    public TextAccessor roundRewardText;

    // Round Won
    public TextAccessor survivalWonRoundCount;
    public TextAccessor survivalWonReport01Value;
    public TextAccessor survivalWonReport02Value;
    public TextAccessor survivalWonReport03Value;
    public NumberText survivalWonReportTotal;
    public ParticleSystem coinAwardFX;
    /// <summary>
    /// Holds the finish, time and skill bonuses, at indexes 0, 1 and 2. StartReportLine adds them
    /// one at a time into survivalWonTotal.
    /// </summary>
    private int[] survivalWonReportValue = new int[3];
    private int survivalWonTotal = 0;

    // Pause Menu
    public GameObject pauseMenuSurvivalButtons;
    public GameObject pauseMenuMultiplayerButtons;

    // Coin packs
    public PrefabInstantiator[] coinPackButtons;
    public Texture2D[] coinPackIcons;
    public GameObject coinPackPurchasing;

    void Awake()
	{
		// A second instance trips the assert, and this assignment still replaces the first.
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;
        screenHistory = new List<eScreens>();

		// Any values set in the inspector are replaced here, and the array takes the same length
		// as screens.
		screenIndependant = new bool[screens.Length];
	}

    void Start()
    {
        // The coin display stays up across transitioned screen changes. It is hidden only by
        // explicit calls, such as the one in Action_GamePlay.
        SetIndependant(eScreens.ES_COINS, true);
    }

    public void SetTransitionOnCallback(OnTransitionOn callback)
	{
		callbackOnTransitionOn = callback;
	}

    /// <summary>
    /// Grows by one entry on each SetCurrentScreen call. Action_Back reads and trims its last entry
    /// to go back from help or the coin pack page.
    /// </summary>
    List<eScreens> screenHistory;
	public eScreens currentScreen;

    /// <summary>
    /// Unlike a transitioned ShowScreenFinal, this pushes the previous screen onto the history
    /// before it changes currentScreen.
    /// </summary>
    public void SetCurrentScreen(eScreens newScreen)
    {
        screenHistory.Add(currentScreen);
        currentScreen = newScreen;
        UpdateNavButtons();
        Debug.Log("ADDED " + newScreen);
    }

	public void ShowScreen(eScreens newScreen, bool transition)
	{
		// A new ShowScreen call during a transition that has a pending callback would overwrite
		// that callback's target, so it is asserted against.
		Global.Assert(callbackOnTransitionOn == null || !transitioning, "Interrupting a transition with a callback");
		Global.DebugLog(" === Show Screen: " + newScreen);

		// A transitioned show only starts the overlay animation and stores the target. The screen
		// swap happens later in Trigger_TransitionOn.
		if (transition)
		{
			transitioning = true;
			transitionScreen.gameObject.SetActive(true);
			transitionScreen.SetTrigger("TransitionIn");
			transitionScreen.speed = 1.0f;
			transitionTargetScreen = newScreen;
		}
		else
		{
			// With no transition the swap is immediate: other screens are hidden and currentScreen
			// is set, but no callback runs.
			ShowScreenFinal(newScreen, true);
		}
	}

    public void SetIndependant(eScreens screen, bool independant)
    {
        screenIndependant[(int)screen] = independant;
    }

	/// <summary>
	/// Shows the screen on top of the current ones; it does not hide other screens or change
	/// currentScreen.
	/// </summary>
	public void ShowScreenSingle(eScreens newScreen)
	{
		Global.DebugLog(" === Show Screen Single: " + newScreen);
		ShowScreenFinal(newScreen, false);
	}

	public void HideScreenSingle(eScreens newScreen)
	{
		Global.DebugLog(" --- Hide Screen Single: " + newScreen);
		HideScreenSingle(newScreen, false);
	}

	/// <summary>
	/// The transitioned flag is true only when the hide comes from ShowScreenFinal during a full
	/// screen swap.
	/// </summary>
	public void HideScreenSingle(eScreens newScreen, bool transitioned)
	{
		// Hiding a screen that is already inactive does nothing, so repeated hides are harmless.
		if (!screens[(int)newScreen].activeSelf)
		{
			return;
		}

		// A screen whose Animator has a Hide or HideTransition parameter is hidden by its
		// animation, and its GameObject is left active here. Any other screen is deactivated
		// straight away.
		if (screens[(int)newScreen].GetComponent<Animator>() != null && 
			(Global.AnimatorHasParameter(screens[(int)newScreen].GetComponent<Animator>(), "Hide") ||
			 Global.AnimatorHasParameter(screens[(int)newScreen].GetComponent<Animator>(), "HideTransition")))
		{
			// During a full swap, a screen with HideTransition is switched off at once rather than
			// animated.
			if (transitioned)
			{
				if (Global.AnimatorHasParameter(screens[(int)newScreen].GetComponent<Animator>(), "HideTransition"))
				{
					// Special hide case for Additive Screenspace canvases
					screens[(int)newScreen].SetActive(false);
				}
				else
				{
					screens[(int)newScreen].GetComponent<Animator>().SetTrigger("Hide");
					screens[(int)newScreen].GetComponent<Animator>().speed = 1.0f;
				}
			}
			else
			{
				// Outside a full swap the Hide trigger is set even when only HideTransition
				// exists.
				screens[(int)newScreen].GetComponent<Animator>().SetTrigger("Hide");
				screens[(int)newScreen].GetComponent<Animator>().speed = 1.0f;
			}
		}
		else
		{
			screens[(int)newScreen].SetActive(false);
		}
	}

    /// <summary>
    /// The transitioned value of true performs a full swap and sets currentScreen. A value of false
    /// only adds newScreen on top of the current screens.
    /// </summary>
    void ShowScreenFinal(eScreens newScreen, bool transitioned)
    {
        if (transitioned)
        {
            // hide all other screens
            for (int s = 0; s < screens.Length; s++)
            {
                // Skips the new screen itself, empty slots, independent screens and screens that
                // are already inactive.
                if (s != (int)newScreen &&
                    screens[s] != null &&
                    !screenIndependant[s] &&
                    screens[s].activeSelf)
                {
                    HideScreenSingle((eScreens)s, transitioned);
                }
            }

            // Set directly, without the history push that SetCurrentScreen does.
            currentScreen = newScreen;
            UpdateNavButtons();
        }
        else
        {
            // Activate any current screens
            screens[(int)newScreen].SetActive(true);
        }

        // Animate and Show new screen
        if (screens[(int)newScreen].GetComponent<Animator>() != null &&
            Global.AnimatorHasParameter(screens[(int)newScreen].GetComponent<Animator>(), "Show"))
        {
            // The object must be active before the Show trigger can play its animation.
            screens[(int)newScreen].SetActive(true);
            screens[(int)newScreen].GetComponent<Animator>().SetTrigger("Show");
            screens[(int)newScreen].GetComponent<Animator>().speed = 1.0f;
        }
        else
        {
            screens[(int)newScreen].SetActive(true);
        }

        // Any visit to the main menu, by transition or direct show, clears a pending forced game
        // start and restarts the menu music.
        switch (newScreen)
        {
            case eScreens.ES_MAIN_MENU:
                // Returning to the main menu clears any pending forced start and runs the
                // darkener's animator set 1 with zero duration.
                AimGameManager.sInst.forceGameStart = false;
                mainMenuDarkener.StartAnimator(1, LinearAnimator.eAnimateAxis.EAA_ALPHA, 0.0f);
                SoundManager.sInst.PlayMusic("LL_Menu_Music");
                break;
        }
    }

	/// <summary>
	/// A screen counts as active only when its object is active and, if it has a CanvasGroup, that
	/// group is interactable. A screen without a CanvasGroup is judged on activeSelf alone.
	/// </summary>
	public bool IsScreenActive(eScreens scr)
	{
        bool interactable = true;
        if (screens[(int)scr].GetComponent<CanvasGroup>() != null)
        {
            interactable = screens[(int)scr].GetComponent<CanvasGroup>().interactable;
        }

        return screens[(int)scr].activeSelf && interactable;
	}

	/// <summary>
	/// Polls every frame while arena select is current, so the name and description follow the
	/// ScrollSnap page as it is dragged.
	/// </summary>
	void Update()
	{
		switch (currentScreen)
		{
			case eScreens.ES_ARENA_SELECT:
				// The ScrollSnap index is used only when it falls inside arenasMP, so a page past
				// the arena list leaves the old text in place.
				if (arenaSelector.CurrentScreen() >= 0 &&
				    arenaSelector.CurrentScreen() < SetupManager.sInst.arenasMP.Length)
				{
					arenaName.text = Localization.GetText(SetupManager.sInst.arenasMP[arenaSelector.CurrentScreen()].itemName);
					arenaDescription.text = Localization.GetText(SetupManager.sInst.arenasMP[arenaSelector.CurrentScreen()].itemDescription);
				}
				break;
		}
	}

	/// <summary>
	/// Sets three things from currentScreen: the select button set, the back button set and whether
	/// the coin pack buy button responds. ShowScreenSingle does not call back into this method.
	/// </summary>
	public void UpdateNavButtons()
	{
		switch (currentScreen)
		{
			case eScreens.ES_PLAYER_SELECT:
			case eScreens.ES_ARENA_SELECT:
			case eScreens.ES_PLAYER_SELECT_SURVIVAL:
				ShowScreenSingle(eScreens.ES_SELECT_SET);
				break;

			default:
				HideScreenSingle(eScreens.ES_SELECT_SET);
				break;
		}

		// The back set shows on the selection, purchase, settings and help screens, and hides
		// everywhere else.
		switch (currentScreen)
		{
			case eScreens.ES_PLAYER_SELECT_SURVIVAL:
			case eScreens.ES_PURCHASE_BUY:
            case eScreens.ES_PURCHASE_NOT_ENOUGH:
            case eScreens.ES_SETTINGS:
			case eScreens.ES_HELP:
			case eScreens.ES_PLAYER_SELECT:
			case eScreens.ES_ARENA_SELECT:
				ShowScreenSingle(eScreens.ES_BACK_SET);
				break;

			default:
				HideScreenSingle(eScreens.ES_BACK_SET);
				break;
		}

        // Coin packs can be bought only from the main menu and the selection screens.
        switch (currentScreen)
        {
            case eScreens.ES_MAIN_MENU:
            case eScreens.ES_PLAYER_SELECT:
            case eScreens.ES_ARENA_SELECT:
            case eScreens.ES_PLAYER_SELECT_SURVIVAL:
                CoinsManager.sInst.buyCoinPackButton.interactable = true;
                break;

            default:
                CoinsManager.sInst.buyCoinPackButton.interactable = false;
                break;
        }
    }

	public void Action_RequestPauseMenu()
	{
        // ignore if we're in a menu, inactive game, or round over / game over screens
        if (!PauseMenuActive())
        {
            // The pause menu opens only before the start or during play. A request on any other
            // game state, or while paused, is ignored.
            if (AimGameManager.sInst.gameState == AimGameManager.eGameState.EGS_PRE_START ||
                AimGameManager.sInst.gameState == AimGameManager.eGameState.EGS_PLAYING)
            {
                ShowPauseMenu();
                SoundManager.sInst.PlaySound("UI_tick");
            }
        }
	}

	// PAUSE MENU
	public void Action_ClosePauseMenu()
	{
		// ClosePauseMenu restores time and makes the main game current again.
		ClosePauseMenu();
		SoundManager.sInst.PlaySound("UI_back");
	}

	public void Action_PauseMenuRestart()
	{
		if (transitioning) { return; }

		SetTransitionOnCallback(Action_PauseMenuRestartCallback);

		// ShowPauseMenu set timeScale to zero, so normal time is restored before the transition
		// and round restart begin.
		Time.timeScale = 1.0f;
		ShowScreen(eScreens.ES_MAIN_GAME, true);

        SoundManager.sInst.PlaySound("UI_tick");
	}
	
	/// <summary>
	/// Runs from Trigger_TransitionOn after the main game screen is back in place.
	/// </summary>
	void Action_PauseMenuRestartCallback()
	{
		AimGameManager.sInst.RestartRound(true);
	}

	public void Action_PauseMenuExit()
	{
		if (transitioning) { return; }
		SetTransitionOnCallback(Action_PauseMenuExitCallback);

		Time.timeScale = 1.0f;
		ShowScreen(eScreens.ES_MAIN_MENU, true);

        SoundManager.sInst.PlaySound("UI_tick");
    }

	/// <summary>
	/// Coins were hidden for play, so they are shown again once the game is closed.
	/// </summary>
	public void Action_PauseMenuExitCallback()
	{
		AimGameManager.sInst.CloseGame();
		ShowScreenSingle(eScreens.ES_COINS);
	}

	// only accessible in game, not main menu
	public void Action_PauseMenuHelp()
	{
		// Help is reachable here only from the pause menu. The pause menu is pushed onto the
		// history, so Action_Back from help returns to it.
		if (transitioning) { return; }
		if (currentScreen != eScreens.ES_PAUSE_MENU) { return; }

		pauseLAFrame.StartAnimator(1, LinearAnimator.eAnimateAxis.EAA_IMAGE_FILL, 0.5f);
		
		HideScreenSingle(eScreens.ES_PAUSE_MENU);
		ShowScreenSingle(eScreens.ES_HELP);
		// Makes help current and pushes ES_PAUSE_MENU onto the history.
		SetCurrentScreen(eScreens.ES_HELP);

        SoundManager.sInst.PlaySound("UI_tick");
	}

	// END GAME
	public void Action_FinalResultsExit()
	{
		// Goes back to the main menu by transition. The callback then closes the game after the
		// swap.
		if (transitioning) { return; }
		SetTransitionOnCallback(Action_FinalResultsExitCallback);

		ShowScreen(eScreens.ES_MAIN_MENU, true);

        SoundManager.sInst.PlaySound("UI_tick");
    }

	/// <summary>
	/// Runs after the transition: closes the game and shows the coin display again.
	/// </summary>
	void Action_FinalResultsExitCallback()
	{
		AimGameManager.sInst.CloseGame();
		ShowScreenSingle(eScreens.ES_COINS);
	}

	/// <summary>
	/// A continue costs an ad view. The restart happens only in OnAdvertWatched, and if the ad
	/// cannot be shown an error message is queued instead.
	/// </summary>
	public void Action_FinalResultsRestart()
	{
		if (transitioning) { return; }

        SoundManager.sInst.PlaySound("UI_tick");
		// A false result means no ad was started, so OnAdvertWatched may not be called.
		if (!AdManager.sInst.ShowVideo(OnAdvertWatched)) {
            MessageManager.sInst.QueueMessage(Localization.GetText("#ERROR_ADVERT_FAIL"));
        }

        // The request is tracked whether or not the ad started.
        UnityAnalyticsIntegration.Track("ContinueAdRequested", null);
	}

    /// <summary>
    /// Called with the ad result. A completed view grants a continue and restarts the round by
    /// transition; any other result sends the player to the main menu.
    /// </summary>
    void OnAdvertWatched(bool rewardPlayer)
    {
        if (rewardPlayer)
        {
            UnityAnalyticsIntegration.Track("ContinueAdViewCompleted", null);
            // The continue is counted before the transition, so RestartRound in the callback sees
            // the new count.
            AimGameManager.sInst.continues++;
            SetTransitionOnCallback(Action_FinalResultsRestartCallback);
            ShowScreen(eScreens.ES_MAIN_GAME, true);
        }
        else
        {
            UnityAnalyticsIntegration.Track("ContinueAdViewFailed", null);
            // Returns at once if another transition is already running.
            Action_FinalResultsExit();
        }
    }

    void Action_FinalResultsRestartCallback()
	{
		AimGameManager.sInst.RestartRound(true);
	}

	/// <summary>
	/// Returns to player select by transition. The callback then closes the game and resets the
	/// selection.
	/// </summary>
	public void Action_FinalResultsSelectCharacter()
	{
		if (transitioning) { return; }
		SetTransitionOnCallback(Action_FinalResultsSelectCharacterCallback);

		ShowScreen(eScreens.ES_PLAYER_SELECT, true);

        SoundManager.sInst.PlaySound("UI_tick");
    }

    /// <summary>
    /// Closes the game, clears the previous selection and shows the coin display.
    /// </summary>
    void Action_FinalResultsSelectCharacterCallback()
	{
		AimGameManager.sInst.CloseGame();
		PlayerSelectManager.sInst.Reset();
		ShowScreenSingle(eScreens.ES_COINS);
	}

	/// <summary>
	/// Sets multiplayer mode and clears earlier choices before the transition. The selector panels
	/// are opened in the callback after the swap.
	/// </summary>
	public void Action_MainMenu2PPlay()
	{
		if (transitioning) { return; }

		AimGameManager.sInst.SetGame(AimGameManager.eGameMode.EGM_MULTIPLAYER);
		PlayerSelectManager.sInst.Reset();

		SetTransitionOnCallback(Action_ShowPlayerSelectMPCallback);
		ShowScreen(eScreens.ES_PLAYER_SELECT, true);

        SoundManager.sInst.PlaySound("UI_tick");
	}

	// synced up with the on screen animator, and cannot be interrupted once triggered by screen manager
	public void Action_ShowPlayerSelectMPCallback()
	{
        // Also reused by Action_Back when it leaves arena select, so the panels reopen on that
        // path too.
        ShowScreenSingle(eScreens.ES_BACK_SET);
        ShowScreenSingle(eScreens.ES_SELECT_SET);
        AimGameManager.sInst.pssMultiplayer[0].OpenScreen();
		AimGameManager.sInst.pssMultiplayer[1].OpenScreen();
		AimGameManager.sInst.pssMultiplayerSet.OpenScreen();
	}

	/// <summary>
	/// Sets survival mode before the transition. The survival selector opens in the callback.
	/// </summary>
	public void Action_MainMenu1PPlay()
	{
		if (transitioning) { return; }

		AimGameManager.sInst.SetGame(AimGameManager.eGameMode.EGM_SURVIVAL);

		SetTransitionOnCallback(Action_ShowPlayerSelectSurvivalCallback);

		ShowScreen(eScreens.ES_PLAYER_SELECT_SURVIVAL, true);

        SoundManager.sInst.PlaySound("UI_tick");
    }

	// synced up with the on screen animator, and cannot be interrupted once triggered by screen manager
    public void Action_ShowPlayerSelectSurvivalCallback()
    {
        // The nav sets are shown explicitly after the swap, and then the single survival selector
        // panel opens.
        ShowScreenSingle(eScreens.ES_BACK_SET);
        ShowScreenSingle(eScreens.ES_SELECT_SET);
        AimGameManager.sInst.pssSurvival.OpenScreen();
	}

	// main menu actions

	public void Action_MainMenuSettings()
	{
		// Settings opens as a popup over the main menu with no transition, and the darkener fades
		// in over half a second.
		if (transitioning) { return; }

		// The tick box must match soundActive before the screen appears.
		UpdateSoundIcons();
		ShowScreenSingle(eScreens.ES_POPUP_BACKGROUND_CREST);
		ShowScreenSingle(eScreens.ES_SETTINGS);
		SetCurrentScreen(eScreens.ES_SETTINGS);
		mainMenuDarkener.StartAnimator(0, LinearAnimator.eAnimateAxis.EAA_ALPHA, 0.5f);

        SoundManager.sInst.PlaySound("UI_tick");
	}

	// settings menu actions

	public void Action_SettingsBack()
	{
		// Closes one level per call: first an open terms or privacy page, then help, and only then
		// settings itself.
		if (transitioning) { return; }

		// The settings frame was hidden when the page opened, so it is shown again here.
		if (pageActive)
		{
			HideScreenSingle(eScreens.ES_PRIVACYPOLICY);
			HideScreenSingle(eScreens.ES_TANDC);
			settingsFrame.SetActive(true);
			pageActive = false;
		}
		else if (IsScreenActive(eScreens.ES_HELP))
        {
            // Only help is hidden on this path; the settings screen is not shown again here.
            Action_HelpBack();
		}
		else
		{
			// Settings are saved when the popup closes, and main menu becomes current again
			// through SetCurrentScreen.
			SerializeSystem.Serialize(true);
			HideScreenSingle(eScreens.ES_SETTINGS);
			HideScreenSingle(eScreens.ES_POPUP_BACKGROUND_CREST);
			SetCurrentScreen(eScreens.ES_MAIN_MENU);
			mainMenuDarkener.StartAnimator(1, LinearAnimator.eAnimateAxis.EAA_ALPHA, 0.5f);
		}

        SoundManager.sInst.PlaySound("UI_back");
	}

	/// <summary>
	/// Flips the flag, copies it into SoundManager.soundMode and refreshes the tick box.
	/// </summary>
	public void Action_SettingsSoundToggle()
	{
		AimGameManager.sInst.soundActive = !AimGameManager.sInst.soundActive;
		// soundMode 1 means sound is on and 0 means it is off.
		SoundManager.soundMode = (AimGameManager.sInst.soundActive) ? 1 : 0;
		UpdateSoundIcons();
        SoundManager.sInst.PlaySound("UI_tick");
    }

	/// <summary>
	/// Settings is hidden and help made current, so ES_SETTINGS goes onto the history for
	/// Action_Back to return to.
	/// </summary>
	public void Action_SettingsHelp()
	{
		if (transitioning) { return; }

		HideScreenSingle(eScreens.ES_SETTINGS);
		ShowScreenSingle(eScreens.ES_HELP);
		SetCurrentScreen(eScreens.ES_HELP);

        SoundManager.sInst.PlaySound("UI_tick");
    }

	public void Action_SettingsTAndC()
	{
		if (transitioning) { return; }

		// The page replaces the settings frame rather than stacking on it. currentScreen stays
		// ES_SETTINGS, so Back reaches Action_SettingsBack.
		settingsFrame.SetActive(false);
		pageActive = true;
		ShowScreenSingle(eScreens.ES_TANDC);
        SoundManager.sInst.PlaySound("UI_tick");
    }

    public void Action_SettingsPrivacyPolicy()
	{
		if (transitioning) { return; }

		settingsFrame.SetActive(false);
		pageActive = true;
		ShowScreenSingle(eScreens.ES_PRIVACYPOLICY);
        SoundManager.sInst.PlaySound("UI_tick");
    }

    // help screen actions
    public void Action_HelpBack()
    {
        // Hides help only. It does not change currentScreen or show another screen.
        if (transitioning) { return; }
        HideScreenSingle(eScreens.ES_HELP);
        SoundManager.sInst.PlaySound("UI_back");
    }


    public void Action_BackToSettings()
	{
		if (transitioning) { return; }
		ShowScreen(eScreens.ES_SETTINGS, true);
        SoundManager.sInst.PlaySound("UI_back");
    }

    // Player select screen

    public void Action_PlayerSelectBack()
	{
		// Returns to the main menu by transition, with no callback.
		if (transitioning) { return; }
		ShowScreen(eScreens.ES_MAIN_MENU, true);

        SoundManager.sInst.PlaySound("UI_back");
    }

	public void Action_PlayerSelectPlay()
	{
		Global.DebugLogError("NO!");
        SoundManager.sInst.PlaySound("UI_tick");
    }

	public void Action_ModeSelectPlay()
	{
		Action_GamePlay();
	}

	/// <summary>
	/// Every path into play goes through here: Action_Select, Action_ModeSelectPlay and so on.
	/// </summary>
	public void Action_GamePlay()
	{
		if (transitioning) { return; }
		SetTransitionOnCallback(Action_GamePlayCallback);

		// Saves before play starts.
		SerializeSystem.Serialize(true);
        // ES_COINS is independent, so the transition's screen swap would not hide it; it is hidden
        // here.
        HideScreenSingle(eScreens.ES_COINS);
        ShowScreen(eScreens.ES_MAIN_GAME, true);
		SoundManager.sInst.PlayMusic("LL_Game_Music");
        // Passes true for multiplayer, which shows the multiplayer pause buttons and hides the
        // survival ones.
        SetPauseMenuMode(AimGameManager.sInst.gameMode == AimGameManager.eGameMode.EGM_MULTIPLAYER);
        SoundManager.sInst.PlaySound("UI_tick");
    }

	void Action_GamePlayCallback()
	{
		// In survival mode the selector panel is closed only now, after the swap.
		if (AimGameManager.sInst.gameMode == AimGameManager.eGameMode.EGM_SURVIVAL)
		{
			// delay animation until play starts
			AimGameManager.sInst.pssSurvival.CloseScreen();
		}

		// InitGame runs before OpenGame. Action_NextRound calls OpenGame without InitGame to carry
		// on an existing game.
		AimGameManager.sInst.InitGame();
		AimGameManager.sInst.OpenGame();
	}

    /// <summary>
    /// Saves, then reopens the main game by transition; the callback opens the next round without
    /// setting up a new game.
    /// </summary>
    public void Action_NextRound()
    {
        if (transitioning) { return; }
        SetTransitionOnCallback(Action_NextRoundCallback);

        SerializeSystem.Serialize(true);

        ShowScreen(eScreens.ES_MAIN_GAME, true);
    }

    void Action_NextRoundCallback()
    {
        AimGameManager.sInst.OpenGame();
    }

	/// <summary>
	/// Clears the player selection and transitions back to player select with no callback, so the
	/// selector panels are not reopened here.
	/// </summary>
	public void Action_ModeSelectBack()
	{
		if (transitioning) { return; }

		PlayerSelectManager.sInst.Reset();
		ShowScreen(eScreens.ES_PLAYER_SELECT, true);

        SoundManager.sInst.PlaySound("UI_back");
    }

	public void Action_ModeSelectLessRounds()
	{
		// Steps the target score down, kept within Settings' limits. For example, with minRounds 3
		// and scoreToWin 3 the value stays 3.
		AimGameManager.sInst.scoreToWin = Mathf.Clamp(AimGameManager.sInst.scoreToWin - 1, Settings.sInst.minRounds, Settings.sInst.maxRounds);
		UpdateArenaSelectScreen();
        SoundManager.sInst.PlaySound("UI_tick");
    }

    public void Action_ModeSelectMoreRounds()
    {
        AimGameManager.sInst.scoreToWin = Mathf.Clamp(AimGameManager.sInst.scoreToWin + 1, Settings.sInst.minRounds, Settings.sInst.maxRounds);
		UpdateArenaSelectScreen();
        SoundManager.sInst.PlaySound("UI_tick");
    }

    // help screen page turners
    public void Action_NextTutorialPage()
    {
        // Only the sound plays here.
        SoundManager.sInst.PlaySound("UI_tick");
    }

    public void Action_PreviousTutorialPage()
    {
        SoundManager.sInst.PlaySound("UI_tick");
    }

    /// <summary>
    /// Flips the bails option and refreshes the tick box through UpdateArenaSelectScreen.
    /// </summary>
    public void Action_ModeSelectToggleBails()
	{
		AimGameManager.sInst.useBails = !AimGameManager.sInst.useBails;
		UpdateArenaSelectScreen();
        SoundManager.sInst.PlaySound("UI_tick");
    }

	/// <summary>
	/// Confirms the selection on the current screen. It moves on only when every selected item is
	/// owned; each unowned item shakes, and one message is queued.
	/// </summary>
	public void Action_Select()
	{
		if (transitioning) { return; }

        // Counts unowned selections. For example, two unowned player items and an owned ball give
        // 2, and the plural message is queued.
        int missingItemCount = 0;

		switch (currentScreen)
		{
			case eScreens.ES_PLAYER_SELECT:

                // Every check is run even after a failure, so each unowned item on screen shakes.
                if(!CheckItemOwned(SetupManager.sInst.items, 
                                   AimGameManager.sInst.pssMultiplayer[0].costumeSelector.costumeSelector))
                    ++missingItemCount;
                if(!CheckItemOwned(SetupManager.sInst.items,
                                   AimGameManager.sInst.pssMultiplayer[1].costumeSelector.costumeSelector))
                    ++missingItemCount;
                if(!CheckItemOwned(SetupManager.sInst.balls,
                                   AimGameManager.sInst.pssMultiplayerSet.ballSelector))
                    ++missingItemCount;

                // The transition is started before SetLlamaSettings runs, and the callback runs
                // only later in Trigger_TransitionOn.
                if (missingItemCount == 0)
                {
                    SetTransitionOnCallback(Action_ShowArenaSelectCallback);
                    ShowScreen(eScreens.ES_ARENA_SELECT, true);
                    AimGameManager.sInst.pssMultiplayer[0].costumeSelector.SetLlamaSettings();
                    AimGameManager.sInst.pssMultiplayer[1].costumeSelector.SetLlamaSettings();
                    SoundManager.sInst.PlaySound("UI_tick");
                }
				break;

			case eScreens.ES_PLAYER_SELECT_SURVIVAL:

                // Survival checks only one selection, taken from the shared items array, and
                // starts play straight away.
                if(!CheckItemOwned(SetupManager.sInst.items,
                                   AimGameManager.sInst.pssSurvival.itemSelector))
                    ++missingItemCount;

                if(missingItemCount == 0)
                {
                AimGameManager.sInst.pssSurvival.costumeSelector.SetLlamaSettings();
                Action_GamePlay();
                }
				break;

			case eScreens.ES_ARENA_SELECT:

                // The arena ScrollSnap page is checked against arenasMP, the same list that Update
                // reads.
                if(!CheckItemOwned(SetupManager.sInst.arenasMP,
                                   arenaSelector))
                ++missingItemCount;
                
                if(missingItemCount == 0)
                {
                    Action_GamePlay();
                }
				break;
		}

        // Nothing is queued when all items are owned or when the current screen has no check.
        if(missingItemCount > 0)
        {
            if(missingItemCount == 1)
            MessageManager.sInst.QueueMessage(Localization.GetText("#ERROR_ITEM_NOT_OWNED"));
            else if(missingItemCount > 1)
            MessageManager.sInst.QueueMessage(Localization.GetText("#ERROR_ITEMS_NOT_OWNED"));
        }
	}

    /// <summary>
    /// Relies on the ScrollSnap page index matching both the item array index and the child order
    /// in screensContainer. No bounds check is made.
    /// </summary>
    bool CheckItemOwned(ItemData[] items, ScrollSnap scrollSnap)
    {
        int screenIndex = scrollSnap.CurrentScreen();
        ItemData itemData = items[screenIndex];

        if (itemData.bought)
            return true;

        // Unowned items play their Shake trigger, so each page child needs an Animator.
        Transform child = scrollSnap.screensContainer.GetChild(screenIndex);
        Animator animator = child.GetComponent<Animator>();
        animator.SetTrigger("Shake");
        Global.DebugLog(itemData.prefabName + " not owned");
        return false;
    }

	/// <summary>
	/// Runs after the swap to arena select. It closes the three player-select panels, then
	/// refreshes the rounds and bails controls, the arena manager and the coin count.
	/// </summary>
	void Action_ShowArenaSelectCallback()
	{
        ShowScreenSingle(eScreens.ES_BACK_SET);
        ShowScreenSingle(eScreens.ES_SELECT_SET);
        AimGameManager.sInst.pssMultiplayer[0].CloseScreen();
		AimGameManager.sInst.pssMultiplayer[1].CloseScreen();
		AimGameManager.sInst.pssMultiplayerSet.CloseScreen();

		UpdateArenaSelectScreen();
		ArenaSelectManager.sInst.Init();
        CoinsManager.sInst.UpdateCoins();
    }

	/// <summary>
	/// Back behaviour depends on currentScreen. Screens with no case here ignore Back.
	/// </summary>
	public void Action_Back()
	{
		if (transitioning) { return; }

		switch (currentScreen)
		{
		    case ScreenManager.eScreens.ES_PLAYER_SELECT_SURVIVAL:
		    case eScreens.ES_PLAYER_SELECT:
				ShowScreen(eScreens.ES_MAIN_MENU, true);
                SoundManager.sInst.PlaySound("UI_back");
		        break;

			// Going back from arena select reuses the multiplayer callback, so the player panels
			// reopen after the swap.
			case eScreens.ES_ARENA_SELECT:
				SetTransitionOnCallback(Action_ShowPlayerSelectMPCallback);
				ShowScreen(eScreens.ES_PLAYER_SELECT, true);
                SoundManager.sInst.PlaySound("UI_back");
				break;

            // Purchase popups are closed by PurchaseManager rather than hidden here.
            case eScreens.ES_PURCHASE_BUY:
            case eScreens.ES_PURCHASE_NOT_ENOUGH:
                PurchaseManager.sInst.ClosePurchase();
                SoundManager.sInst.PlaySound("UI_back");
                break;

            // Needs at least one history entry; an empty history would make the index negative.
            case eScreens.ES_COIN_PACK_BUY:
                HideScreenSingle(ScreenManager.eScreens.ES_COIN_PACK_BUY);
                // SetCurrentScreen pushes ES_COIN_PACK_BUY before the RemoveAt. The RemoveAt then
                // drops that pushed entry, and the screen returned to stays at the end of the
                // history.
                SetCurrentScreen(screenHistory[screenHistory.Count - 1]);
                SoundManager.sInst.PlaySound("UI_back");
                screenHistory.RemoveAt(screenHistory.Count - 1);

                // Coming back to a not-enough-coins popup retries the purchase when the coin
                // balance now covers the item cost.
                if (currentScreen == eScreens.ES_PURCHASE_NOT_ENOUGH)
                {
                    if (IAPManager.instance.Coins >= PurchaseManager.sInst.currentPurchaseItem.cost)
                    {
                        HideScreenSingle(ScreenManager.eScreens.ES_PURCHASE_NOT_ENOUGH);
                        PurchaseManager.sInst.ItemPurchase();
                    }
                    else
                    {
                        Global.DebugLog("User does not have enough coins to buy item");
                    }
                }
                break;

            case ScreenManager.eScreens.ES_SETTINGS:
				Action_SettingsBack();
				break;

			// Same history handling as the coin pack case: the screen under help is shown again
			// and made current, and the entry pushed for help is removed.
			case ScreenManager.eScreens.ES_HELP:
                HideScreenSingle(eScreens.ES_HELP);
				ShowScreenSingle(screenHistory[screenHistory.Count - 1]);
				SetCurrentScreen(screenHistory[screenHistory.Count - 1]);
                screenHistory.RemoveAt(screenHistory.Count - 1);
                SoundManager.sInst.PlaySound("UI_back");
                break;
        }
    }

    /// <summary>
    /// The coin pack page opens only after IAPManager initialises. A failure leaves the current
    /// screen as it is and queues a not-connected message.
    /// </summary>
    public void Action_ShowCoinPackBuyPage()
    {
        // Makes the page current with only Back available, refreshes the store items and fills the
        // pack buttons.
        Action OnSuccess = () =>
        {
            ShowScreenSingle(eScreens.ES_COIN_PACK_BUY);
            SetCurrentScreen(eScreens.ES_COIN_PACK_BUY);
            ShowScreenSingle(eScreens.ES_BACK_SET);
            HideScreenSingle(eScreens.ES_SELECT_SET);
            PurchaseManager.sInst.UpdateIAPs();
            InitCoinBuyPage();
        };

        Action<PlayFabError> OnFailure = (e) =>
        {
            MessageManager.sInst.QueueMessage(Localization.GetText("#ERROR_NOT_CONNECTED"));
        };

        // Whether the success or failure action runs is left to IAPManager.
        IAPManager.instance.Initialise(OnSuccess, OnFailure);
    }

    /// <summary>
    /// Called at the middle of a transition. It swaps to the stored target, starts the out
    /// animation, then runs the pending callback once. The callback therefore sees the new screen
    /// as current.
    /// </summary>
    public void Trigger_TransitionOn()
    {
        // The target is cleared after use, so a repeated call does not swap screens again.
        if (transitionTargetScreen != eScreens.ES_NONE)
        {
            ShowScreenFinal(transitionTargetScreen, true);
            transitionTargetScreen = eScreens.ES_NONE;
        }

        transitionScreen.SetTrigger("TransitionOut");
        transitionScreen.speed = 1.0f;

        // The callback is cleared after it returns; a callback set from inside it would be lost.
        if (callbackOnTransitionOn != null)
        {
            callbackOnTransitionOn();
            callbackOnTransitionOn = null;
        }

        // The navigation sets are refreshed again after the callback, because callbacks show and
        // hide screens themselves.
        UpdateNavButtons();
        ImageLoaderManager.sInst.RefreshStatuses();
    }

	/// <summary>
	/// Ends the transition: hides the overlay and lets the Action_ handlers run again.
	/// </summary>
	public void Trigger_TransitionOff()
	{
		transitionScreen.gameObject.SetActive(false);
		transitioning = false;
	}

	/// <summary>
	/// Based on currentScreen alone, not on whether the pause object is visible.
	/// </summary>
	public bool PauseMenuActive()
	{
		return currentScreen == eScreens.ES_PAUSE_MENU;
	}

	/// <summary>
	/// Stops game time with timeScale 0 and resets score floaters and finger drag, so no input or
	/// effect carries over while paused.
	/// </summary>
	void ShowPauseMenu()
	{
		ShowScreenSingle(eScreens.ES_POPUP_BACKGROUND_CREST);
		ShowScreenSingle(eScreens.ES_PAUSE_MENU);
        SetCurrentScreen(eScreens.ES_PAUSE_MENU);
		// Every way out of the pause menu must set timeScale back to 1.
		Time.timeScale = 0.0f;
		AimGameManager.sInst.GetComponent<ScoreFloaterManager>().Reset();
		FingerDrag.sInst.Reset();
	}

	/// <summary>
	/// currentScreen is set to ES_MAIN_GAME whatever screen was current before the pause.
	/// </summary>
	void ClosePauseMenu()
	{
		Time.timeScale = 1.0f;
		HideScreenSingle(eScreens.ES_POPUP_BACKGROUND_CREST);
		HideScreenSingle(eScreens.ES_PAUSE_MENU);
        SetCurrentScreen(eScreens.ES_MAIN_GAME);
	}

	public void UpdateSoundIcons()
	{
		// Only element 1 of the tick box array is toggled; it shows when sound is on.
		soundTickBox[1].gameObject.SetActive((AimGameManager.sInst.soundActive) ? true: false);
	}

	/// <summary>
	/// Shows the target score and hides an arrow once its limit is reached. For example, with
	/// minRounds 1, maxRounds 5 and a score of 1, only the right arrow shows.
	/// </summary>
	public void UpdateArenaSelectScreen()
	{
        roundCount.text = AimGameManager.sInst.scoreToWin.ToString();

        leftScoreToWinArrow.SetActive(AimGameManager.sInst.scoreToWin > Settings.sInst.minRounds);
        rightScoreToWinArrow.SetActive(AimGameManager.sInst.scoreToWin < Settings.sInst.maxRounds);

        // As with the sound box, element 1 of the bails tick box shows the on state.
        bailsTickBox[1].gameObject.SetActive((AimGameManager.sInst.useBails) ? true : false);
	}

    /// <summary>
    /// Ball and arena are looked up by name through SetupManager, and their images and descriptions
    /// are filled in.
    /// </summary>
    public void UpdateRoundStartScreen(string ball, string arena, int round, int sheepGoal)
    {
        ItemData ballData = SetupManager.sInst.GetItemData(ball);
        ItemData arenaData = SetupManager.sInst.GetItemData(arena);

        ballImage.SetImage(ballData.imageName);
        ballText.text = Localization.GetText(ballData.itemDescription);

        arenaImage.SetImage(arenaData.imageName);
        arenaText.text = Localization.GetText(arenaData.itemDescription);

        // round is zero-based, so round 0 is displayed as 1. SurvivalSetup.rounds is indexed with
        // the same zero-based value, using the last round past the end, as SetCurrentRound does.
        roundNoText.text = (round + 1).ToString();

        // The goal count is put into the localized format string.
        roundInfoText.text = string.Format(Localization.GetText("#SURVIVAL_GOAL"), sheepGoal);
        roundRewardText.text = string.Format(Localization.GetText("#SURVIVAL_REWARD"), SurvivalSetup.sInst.rounds[Mathf.Min(round, SurvivalSetup.sInst.rounds.Length - 1)].roundCompleteCoinAward);
    }

    /// <summary>
    /// Fills the three bonus lines and stores their values. The running total and its counter start
    /// at 0, ready for StartReportLine to add them one by one.
    /// </summary>
    public void UpdateRoundWonScreen(int round, int finishBonus, int timeBonus, int skillBonus)
    {
        survivalWonRoundCount.text = (round + 1).ToString();
        survivalWonReport01Value.text = finishBonus.ToString();
        survivalWonReport02Value.text = timeBonus.ToString();
        survivalWonReport03Value.text = skillBonus.ToString();

        survivalWonReportValue[0] = finishBonus;
        survivalWonReportValue[1] = timeBonus;
        survivalWonReportValue[2] = skillBonus;
        survivalWonTotal = 0;

        survivalWonReportTotal.SetNumber(0, true);
    }

    public void StartReportLine(int line)
    {
        switch (line)
        {
            // For example, bonuses of 100, 50 and 25 make the total 100, then 150, then 175, and
            // each step counts up over half a second.
            default:
                survivalWonTotal += survivalWonReportValue[line];
                survivalWonReportTotal.SetNumber(survivalWonTotal, 0.5f);
                break;

            case 3:
                // The rate is set so that about survivalWonTotal particles are emitted over the
                // effect's duration. For example, a total of 300 over 2 seconds gives 150 per
                // second. The counter then runs down to 0.
                coinAwardFX.emissionRate = survivalWonTotal / coinAwardFX.duration;
                coinAwardFX.Play();
                survivalWonReportTotal.SetNumber(0, 1.5f);
                break;

            case 4:
                // The whole report total is added through IAPManager; OnAddedCoinsSuccess only
                // logs.
                IAPManager.instance.AddCoins(survivalWonTotal, OnAddedCoinsSuccess);
                break;

            case 5:
                // The round counter is advanced before Action_NextRound starts the transition into
                // the next round.
                AimGameManager.sInst.round++;
                Action_NextRound();
                break;
        }
    }

    void OnAddedCoinsSuccess()
    {
        Global.DebugLog("Successfully added coins to account");
    }

    /// <summary>
    /// Pairs coinPackButtons[i] with SetupManager's coinPacks[i] and coinPackIcons[i]. Both of
    /// those arrays must be at least as long as the button array.
    /// </summary>
    void InitCoinBuyPage()
    {
        // The purchasing indicator starts hidden each time the page opens.
        coinPackPurchasing.SetActive(false);

        for (int i = 0; i < coinPackButtons.Length; i++)
        {
            coinPackButtons[i].obj.GetComponent<CoinPackBuyButton>().SetButton(SetupManager.sInst.coinPacks[i].productId, 
                Localization.GetText(SetupManager.sInst.coinPacks[i].name),
                SetupManager.sInst.coinPacks[i].price,
                SetupManager.sInst.coinPacks[i].coinsAwarded,
                coinPackIcons[i]);
        }
    }

    public void CoinPackBuy_Start()
    {
        coinPackPurchasing.SetActive(true);
        // The back set is hidden while a purchase is in progress, so the page cannot be left
        // through those buttons.
        HideScreenSingle(ScreenManager.eScreens.ES_BACK_SET);
    }

    public void CoinPackBuy_OnSuccess()
    {
        coinPackPurchasing.SetActive(false);
        IAPManager.instance.callStatus = "Pack bought! Coins now at: " + IAPManager.instance.Coins;
        // Leaves through Action_Back while ES_COIN_PACK_BUY is current. That closes the page and
        // may finish a pending item purchase that was short of coins.
        Action_Back();
    }

    public void CoinPackBuy_OnFailure(PlayFabError e)
    {
        // A null error is handled separately so that a message is still recorded.
        if (e != null)
        {
            Debug.LogWarning("Error purchasing coins: " + e.ErrorMessage);
            IAPManager.instance.callStatus = e.ErrorMessage;
        }
        else
        {
            Debug.LogWarning("Error purchasing coins: null object returned");
            IAPManager.instance.callStatus = "Error purchasing coins: null object returned";
        }

        coinPackPurchasing.SetActive(false);
        MessageManager.sInst.QueueMessage(Localization.GetText("#ERROR_IAP_FAILED"));
        Action_Back();
    }

    /// <summary>
    /// Exactly one of the two pause button groups is active.
    /// </summary>
    public void SetPauseMenuMode(bool multiplayer)
    {
        pauseMenuSurvivalButtons.SetActive(!multiplayer);
        pauseMenuMultiplayerButtons.SetActive(multiplayer);
    }
}
