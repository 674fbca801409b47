/*
 * Holds the game's tunable values as a scene singleton, which other classes read through sInst.
 * Most fields are set in the inspector, but some are overwritten at run time.
 * SurvivalSetup.SetCurrentRound copies each round's collect target and curves into collectToWin
 * and the three curve fields. UpdateServerSideGameData replaces several bonuses and the coin pack
 * amounts with remote title data from IAPManager. Awake must run before anything reads sInst.
 */
using UnityEngine;

public class Settings : MonoBehaviour {

	/// <summary>
	/// Null until Awake runs; a second instance trips the assert in Awake before it overwrites
	/// this.
	/// </summary>
	static public Settings sInst;
	
	public int							minRounds;
	public int							maxRounds;
	public float						ballMaxVelocity;
	public Gradient						BottleColours1P;

	[Header("P1 Game")]
	public float						timeToHardestSetting;

	/// <summary>
	/// SetCurrentRound assigns the round's curve object here, and AnimationCurve is a reference
	/// type, so edits to this field also change that round's entry.
	/// </summary>
	[Tooltip("These are the current values for the active round. Don't set.")]
	public AnimationCurve				numActivePickups;
	[Tooltip("These are the current values for the active round. Don't set.")]
	public AnimationCurve				timePerPickup;
	[Tooltip("These are the current values for the active round. Don't set.")]
	public AnimationCurve				upperPickupsInclusion;

	/// <summary>
	/// Overwritten from the active survival round each time SetCurrentRound runs.
	/// </summary>
	public int							collectToWin;
	public int							survivalRoundWinBonus;
	public float						roundWinTimeScalar;
	public float						roundWinSpecilScalar;

	[Header("Multiplayer")]
	public int							multiplayerFinishBonus;	
	public int							multiplayerGoalBonus;

	[Header("Combo Reporting")]
	public float						CR_slideInDuration;
	public float						CR_comboRatingDuration;
	public float						CR_holdExitDuration;
	public float						CR_exitDuration;
	public int							CR_MainTextSize;
	public int							CR_AuxTextSize;
	public float						CR_AuxTextDuration;
	public float						CR_reversalMsgDuration;
	public float						CR_PunchDuration;
	public float						CR_FlashDuration;
	[Tooltip("Minimum time before we can show a save message again")]
	public float						CR_minSaveInterval;
	public float						CR_saveReportDuration;
	public float						CR_maxTimeAfterKickForSave;

	[Tooltip("Delay at very start of game only")]

	[Header("Game Reporting")]
	public float						GR_introDuration;
	public float						GR_survivalIntroDuration;
	public float						GR_getReadyDuration;
	public float						GR_scoredDuration;

	[Header("UI")]
	public float						pickedCharacterDim;	
	public float						keyDiagramWaitTime;
	public float						keyDiagramFadeOutTime;

	[Header("Gameplay")]
	public float						arrowMaxLength					= 2.0f;
	public float						sidewaysDampenLerp				= 0.8f;
	public float						doubleTapTime					= 0.4f;		
	public float						gravity							= -7.0f;
	public float						llamasGravity					= -10.0f;
	public float						jumpStrength					= 6.0f;
	public float						jumpStrengthSecond				= 4.5f; // strength of second jump when the first was a small jump
	public float						minKickStrength					= 30;
	public float						maxKickStrength					= 60;
	public float						ballBounciness					= 0.6f;
	public float						ballScale						= 0.72f;
	public float						llamasSize						= 1.0f;
	/// <summary>
	/// A ball must hit a bail with relative speed above this to count; any other contact plays its
	/// impact sound above half of it.
	/// </summary>
	public float						minBailHitForce					= 2.0f;
	/// <summary>
	/// TargetDamager compares its hit count against this and also divides by it to pick the damage
	/// colour, so it must stay above zero.
	/// </summary>
	public int							bailHitsToDestroy				= 2;
	public float						dashJumpSpeed					= 1.0f;
	public float						dashSpeed						= 25.0f;
	public float						dashSlowdownLerp				= 0.7f;
	public bool							useSpecialFor2P					= true;
	public bool							useSpecialFor1P					= true;

	public int							destroyedHayBailEmitAmount		= 20;
	/// <summary>
	/// Multiplied by impact speed to get a particle count: at speed 4 and rate 10 a bail emits 40
	/// particles.
	/// </summary>
	public float						hayParticleEmitRate				= 10;	// per force of impact

	public float						specialReleasePause				= 1.0f;
	public int							videoCoinReward					= 500;
	public float						continueDuration				= 10.0f;
	public float						soloRoundStartTime				= 30;
	public float						maxTimerValue					= 30;
	public int							soloFinishChoirCount			= 8;
	public float						finishPauseBeforeSlump			= 1.0f;	// 1P round
	public float						finishPauseAfterSlump			= 2.0f;	// 1P round
	public float						timeLeftWarning					= 10.0f;
	public float						timeLeftCritical				= 5.0f;

	[Header("Special")]
	[Tooltip("The kick strength is multiplied by this to calculate amount to add to the special bar")]
	public float						specialBuildScale				= 0.10f;
	[Tooltip("Amount the special is multiplied by per hit, so for 0.25, 4 hits would double the awarded special amount.")]
	public float						multiHitSpecialMultiplier		= 0.25f;

	public float						specialPingPongDurationX		= 3.0f;
	public float						specialPingPongSpeedX			= 15.0f;
	public float						specialChargeTime				= 1.0f;

	[Header("Balls")]
	public float						football_ballBounciness			= 0.6f;
	public float						football_ballSize				= 0.72f;

	[Space(10)]
	public float						beachball_ballBounciness		= 0.99f;
	public float						beachball_ballSize				= 1.0f;
	
	private void	Awake			()	
	{ 
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;
	}

	/// <summary>
	/// Each key is looked up on its own; a key that is missing leaves the inspector value in place.
	/// int.Parse throws on text that is not an integer, which ends the method and skips any keys
	/// after it. Needs IAPManager.instance and SetupManager.sInst to exist.
	/// </summary>
	public void UpdateServerSideGameData()
	{
		string val;
		if (IAPManager.instance.TryGetTitleData("MULTIPLAYER_GOAL_BONUS", out val))
		{
			multiplayerGoalBonus = int.Parse(val);
		}

		if (IAPManager.instance.TryGetTitleData("VIDEO_COIN_REWARD", out val))
		{
			videoCoinReward = int.Parse(val);
		}

		if (IAPManager.instance.TryGetTitleData("SURVIVAL_ROUND_WIN_BONUS", out val))
		{
			survivalRoundWinBonus = int.Parse(val);
		}

		// Coin pack values
		for (int idx=0; idx < SetupManager.sInst.coinPacks.Length; idx++)
		{
			if (IAPManager.instance.TryGetTitleData(SetupManager.sInst.coinPacks[idx].productId + "_COINS", out val))
			{
				SetupManager.sInst.coinPacks[idx].coinsAwarded = int.Parse(val);
			}			
		}
	}
}
