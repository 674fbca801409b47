/*
 * Runs the character select screen. SelectPlayerFrame highlights one of three frames,
 * Action_Select gives the highlighted character to the player whose turn it is, and Action_Back
 * steps back. In multiplayer, playerSelecting goes from 0 to 1, and Action_Select returns true
 * once both have picked. In single player the first pick starts gameplay. Reset should run before
 * each use, since it reads the game mode and clears frames, badges and selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSelectManager : MonoBehaviour {
	public static PlayerSelectManager sInst;
	public CharacterFrame[] characters;
	public GameObject selectButton;
	public LinearAnimator darkener;
	public TextAccessor titleText;
	public Image[] stripes;
	public Color[] stripColor;
	public Animator[] badges;
	
	int playerSelecting;
	/// <summary>
	/// -1 means no frame is highlighted. The select button shows only when this is 0 or more, or
	/// mode select is active.
	/// </summary>
	int currSelection = -1;
	
	bool multiSelection;
	bool modeSelectActive;

	void Awake() {
		// One instance per scene, reached by other code through sInst.
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;
	}
	
	void Start () {
		
	}

	public void Reset() {
		multiSelection = AimGameManager.sInst.gameMode == AimGameManager.eGameMode.EGM_MULTIPLAYER;
	
		foreach(CharacterFrame frame in characters)
			frame.Reset();
		
		playerSelecting = 0;
		currSelection = -1;
		SelectPlayerFrame(-1);
	
		modeSelectActive = false;
		
		SetScreen();

		SetStripes();
		foreach(var badge in badges)
			badge.gameObject.SetActive(false);

		if(Global.demoBuild)
			AimGameManager.sInst.useBails = true;
	}

	public void Show() {
		ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_BACK_SET);
		darkener.StartAnimator(1, LinearAnimator.eAnimateAxis.EAA_ALPHA, 0, false, -1);
	}

	public void SetScreen() {
		string screenText;

		switch(playerSelecting)
		{
		case 0:
			screenText = Localization.GetText("#PLAYERSELECT_P1SELECT");
			break;
		case 1:
			screenText = Localization.GetText("#PLAYERSELECT_P2SELECT");
			break;
		default:
			screenText = string.Empty;
			break;
		}

		titleText.text = screenText;
		selectButton.SetActive(currSelection >= 0 || modeSelectActive);
	}

	public void SelectPlayerFrame(int playerIdx) {
		currSelection = playerIdx;
		PickCharacter(currSelection, false);

		// This covers three frames, matching the three character sounds in PickCharacter. Passing
		// -1 deselects all of them.
		for(int i=0; i<3; i++)
			characters[i].Select(i==playerIdx);

		SetScreen();
		if(playerIdx >= 0)
			SoundManager.sInst.PlaySound("UI_tick");
	}

	public bool Action_Select() {
		// currSelection has to be a valid frame index here, since it also indexes characters and
		// badges below.
		AimGameManager.sInst.players[playerSelecting].SelectCharacter(currSelection);

		if(multiSelection)
		{
			characters[currSelection].Pick();
			PickCharacter(currSelection, true);
			badges[currSelection].gameObject.SetActive(true);
			badges[currSelection].SetTrigger(playerSelecting == 0 ? "ShowP1" : "ShowP2");

			playerSelecting++;
			// Both players have chosen. Returning true hands control to the caller and skips the
			// tick sound and the stripe update.
			if(playerSelecting >= 2)
				return true;

			SelectPlayerFrame(-1);
		} else
		{
			ScreenManager.sInst.Action_GamePlay();
			badges[currSelection].gameObject.SetActive(true);
			badges[currSelection].SetTrigger("ShowP1");
		}

		SoundManager.sInst.PlaySound("UI_tick");
		SetStripes();
		return false;
	}

	void SetStripes() 
	{
		// Two colours per player: player 0 uses entries 0 and 1, player 1 uses entries 2 and 3.
		stripes[0].color = stripColor[playerSelecting*2];
		stripes[1].color = stripColor[playerSelecting*2+1];
	}

	void PlayerSelectPlay() {
		ScreenManager.sInst.Action_Select();
	}

	public void Action_Back() {

		if(modeSelectActive)
		{
			ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_MODE_SELECT);
			modeSelectActive = false;
			darkener.StartAnimator(1, LinearAnimator.eAnimateAxis.EAA_ALPHA, 0.5f, false, -1);

			// The last picker is player 1 in multiplayer and player 0 otherwise. Resetting that
			// player's frame lets it be picked again.
			characters[AimGameManager.sInst.players[multiSelection ? 1 : 0].characterIdx].Reset();

			if(multiSelection)
			{
				// Goes back from 2 to player 1's turn and hides the badge on that player's chosen
				// character.
				playerSelecting--;
				badges[AimGameManager.sInst.players[playerSelecting].characterIdx].gameObject.SetActive(false);
				SelectPlayerFrame(-1);
			}
		} else
		{
			// Backing out during player 2's turn restarts the whole selection, while during player
			// 1's turn it leaves the screen.
			if(playerSelecting > 0)
				Reset();
			else
				ScreenManager.sInst.Action_PlayerSelectBack();
		}

		SoundManager.sInst.PlaySound("UI_back");
	}


	void Update () {
		
	}
	
	void PickCharacter(int idx, bool final) {
		switch(idx)
		{
		    case 0:
		    	SoundManager.sInst.PlaySound(final ? "Hector_charselect_confirm" : "Hector_charselect_tap");
		        break;
		    case 1:
		    	SoundManager.sInst.PlaySound(final ? "Fernando_charselect_confirm" : "Fernando_charselect_tap");
		        break;
		    case 2:
		    	SoundManager.sInst.PlaySound(final ? "Raul_charselect_confirm" : "Raul_charselect_tap");
		        break;
		}
	}
}
