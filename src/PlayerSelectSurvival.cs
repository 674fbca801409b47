/*
 * Single-player setup screen with a character scroller and an item grid. OpenScreen sets the llama
 * materials and flags a refresh that runs in the next Update. Each frame, Update also runs a
 * four-state cameo cycle: it idles until the scroller index differs from the shown cameo, fades
 * both images out, loads the images for the new index, and fades back in. It also plays the
 * character's confirm sound whenever the scroller index changes.
 */
using UnityEngine;

public class PlayerSelectSurvival : MonoBehaviour {
	public UnityEngine.UI.Extensions.ScrollSnap llamaSelector;
	public UnityEngine.UI.Extensions.ScrollSnap itemSelector;

	public CostumeSelector costumeSelector;

	public ImageLoader cameo;
	public AlphaAccessor cameoFade;
	public ImageLoader cameoName;
	public AlphaAccessor cameoNameFade;
	public string[] cameoImages;
	public string[] cameoNameImages;

	public GameObject[] llamas;
	public GridFiller items;
	bool needRefresh;

	/// <summary>
	/// Alpha units per second, so at 4 a full fade from 1 to 0 takes a quarter second.
	/// </summary>
	float cameoFadeRate = 4.0f;
	int cameoFadeState;
	int currentCameoIdx = -1;

	string[] llamaSounds = new string[] {
		"Hector_charselect_confirm",
		"Fernando_charselect_confirm",
		"Raul_charselect_confirm"
	};

	int currCharacter;

	void Awake() {
	}

	void Start() {
		FillItemsGrid();
	}

	public void Refresh() 
	{
	}

	void FillItemsGrid() {
		items.FillGrid(SetupManager.sInst.items);
	}

	void RefreshScrollRects() {
		llamaSelector.Init();
		itemSelector.Init();
	}

	public void RefreshItems() {
		items.UpdateGrid();
	}

	public void OpenScreen() {
		for(int i=0; i<llamas.Length;i++)
		{
			AimPlayer.SetLlamaMaterial(llamas[i], i, false);
		}
		needRefresh = true;
		// Setting -1 forces the current character's sound to play on the first Update after
		// opening.
		currCharacter = -1;
	}

	public void CloseScreen() {
		for(int i=0; i<llamas.Length;i++)
		{
			AimPlayer.SetLlamaMaterial(llamas[i], i, true);
		}
	}

	void Update() {
		if(needRefresh)
		{
			RefreshScrollRects();
			CoinsManager.sInst.UpdateCoins();
			needRefresh = false;
		}

		switch(cameoFadeState)
		{
		case 0:	//idling
			if(currentCameoIdx != llamaSelector.CurrentScreen())
			{
				cameoFadeState = 1;
			}
			break;
		case 1: //fade out state
			bool stillFadingOut = false;

			// The cameo picture may be absent, while the name image is always faded. The fade ends
			// only when every image present has reached 0.
			if(cameoFade != null)
			{
				cameoFade.alpha = Mathf.Clamp01(cameoFade.alpha - Time.deltaTime * cameoFadeRate);
				if(cameoFade.alpha != 0)
					stillFadingOut = true;
			}
			
			cameoNameFade.alpha = Mathf.Clamp01(cameoNameFade.alpha - Time.deltaTime * cameoFadeRate);
			if(cameoNameFade.alpha != 0)
				stillFadingOut = true;

			if(!stillFadingOut)
				cameoFadeState = 2;

			break;
		case 2: //change over
			if(cameo != null)
				cameo.SetImage(cameoImages[llamaSelector.CurrentScreen()]);
			
			cameoName.SetImage(cameoNameImages[llamaSelector.CurrentScreen()]);

			// Recording the index actually loaded lets state 0 catch a later scroller change,
			// including one made during the fade.
			currentCameoIdx = llamaSelector.CurrentScreen();
			cameoFadeState = 3;
			break;
		case 3: //fade in state
			bool stillFadingIn = false;

			if(cameoFade != null)
			{
				cameoFade.alpha = Mathf.Clamp01(cameoFade.alpha + Time.deltaTime * cameoFadeRate);
				if(cameoFade.alpha != 1)
					stillFadingIn = true;
			}

			cameoNameFade.alpha = Mathf.Clamp01(cameoNameFade.alpha + Time.deltaTime * cameoFadeRate);
			if(cameoNameFade.alpha != 1)
				stillFadingIn = true;

			if(!stillFadingIn)
				cameoFadeState = 0;

			break;
		}

		// The index must stay within the three llamaSounds entries. A negative index is skipped.
		if(currCharacter != llamaSelector.CurrentScreen() && llamaSelector.CurrentScreen() >= 0)
		{	
			SoundManager.sInst.PlaySound(llamaSounds[llamaSelector.CurrentScreen()]);
			currCharacter = llamaSelector.CurrentScreen();
		}
	}
}
