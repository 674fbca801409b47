/*
 * Ball picker for multiplayer. OpenScreen only sets a flag, and the next Update rebuilds the
 * scroll snap, grid and coins, snapping to the first ball only on the first open. CloseScreen
 * stores the ball at the current snap index as the active ball.
 */
using UnityEngine;

public class PlayerSelectMultiplayer : MonoBehaviour {
	public UnityEngine.UI.Extensions.ScrollSnap ballSelector;
	public GridFiller balls;
	bool needRefresh;

	bool initPosition = true;

	void Awake() {
	}

	void Start() {
		FillBallGrid();
	}

	void FillBallGrid() {
		balls.FillGrid(SetupManager.sInst.balls);
	}

	void RefreshScrollRects() {
		ballSelector.Init();

		ballSelector.SetIndex(-1);
	}

	public void RefreshItems() {
		balls.UpdateGrid();
	}

	public void OpenScreen() {
		needRefresh = true;
	}

	public void CloseScreen() {
		AimGameManager.sInst.activeBall = SetupManager.sInst.balls[ballSelector.CurrentScreen()].prefabName;
	}

	void Update() {
		if(needRefresh)
		{
			RefreshScrollRects();
			balls.UpdateGrid();
			CoinsManager.sInst.UpdateCoins();
			if(initPosition)
			{
				ballSelector.SetIndex(0);
				initPosition = false;
			}
			needRefresh = false;
		}
	}
}
