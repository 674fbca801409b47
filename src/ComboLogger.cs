/*
 * Tracks one player's current run of kicks and passes its events to a ComboReportController.
 * LogKick starts a combo if none is active, counts the hit, raises bestCombo and updates the hit
 * text. Floor hits, lost possession, goals and lost goals end the combo, which asks the reporter
 * for its final rating once. The two save methods show a save message when the ball leaves close
 * to the player soon after a kick, no more than once per minimum interval and only during play.
 */
using UnityEngine;
using TMPro;

public class ComboLogger : MonoBehaviour
{
    public ComboReportController reporter;
    private int activePanel;

    /// <summary>
    /// Hits in the current combo, set back to 0 when a new combo starts.
    /// </summary>
    public int hitCount = 0;
    /// <summary>
    /// Highest hitCount seen; it survives Init unless fullInit is set.
    /// </summary>
    public int bestCombo = 0;
    private int playerNo;

    private ComboPanelController.eComboTypes comboType;
    private ComboPanelController.eSuperType superType;
    private ComboPanelController.eComboEnd comboEnd;
    /// <summary>
    /// True from a combo's first kick until FinishLog; LogKick uses it to reset the counters on the
    /// first kick after a finish.
    /// </summary>
    private bool comboActive = false;
    private float lastSaveTime = 0;

    public void Init(int newPlayerNo, bool fullInit)
    {
        playerNo = newPlayerNo;
        if (fullInit)
        {
            bestCombo = 0;
        }
        ResetCombo();
    }

    public void ResetCombo()
    {
        hitCount = 0; 
        comboType = ComboPanelController.eComboTypes.ECT_UNKNOWN; 
        superType = ComboPanelController.eSuperType.EST_OFF;
        comboEnd = ComboPanelController.eComboEnd.ECE_COMBO;
        comboActive = false;
        // Clearing lastSaveTime lets the next save message pass the interval check as long as
        // Time.time exceeds CR_minSaveInterval.
        lastSaveTime = 0;
    }

    public void LogKick(bool airKick, bool reversal)
    {
        if (!comboActive)
        {
            ResetCombo();
            comboActive = true;
        }

        hitCount++;

        if (hitCount > bestCombo)
        {
            bestCombo = hitCount;
        }
        
        // comboType only moves from unknown to volley here and is not passed to the reporter.
        if (comboType == ComboPanelController.eComboTypes.ECT_UNKNOWN)
        {
            comboType = ComboPanelController.eComboTypes.ECT_VOLLEY; 
        }

        SetHitText(airKick, reversal);
    }

    public void LogWallHit()
    {

    }

    public void LogFloorHit()
    {
        FinishLog();
    }

    public void LogLostPossession()
    {
        FinishLog();
    }

    public void LogGainPossession()
    {
        
    }

    public void LogGoal(bool ownedBall)
    {
        FinishLog(); 

        // After closing any combo, a goal plays one of four random goal sounds plus the goal UI
        // sound.
        SoundManager.sInst.PlayRandomSound(new string[]{"Goal_1","Goal_2","Goal_3","Goal_4"});
        SoundManager.sInst.PlaySound("UI_goal");
    }

    public void LogLostGoal(bool ownedBall)
    {
        FinishLog();
    }

    public void LogBallSuperCloseLeave()
    {
        // Three tests must pass: the last kick was less than CR_maxTimeAfterKickForSave ago, the
        // last save message was more than CR_minSaveInterval ago, and the game is in play. For
        // example, a kick at 10.0 s with a 1 s limit passes the first test at 10.5 s.
        if (Time.time - AimGameManager.sInst.ball.GetComponent<BallManager>().lastKickTime < Settings.sInst.CR_maxTimeAfterKickForSave && 
            Time.time - lastSaveTime > Settings.sInst.CR_minSaveInterval &&
            AimGameManager.sInst.gameState == AimGameManager.eGameState.EGS_PLAYING)
        {
            string msg;
            // The message key depends on whether the ball has a special active.
            if (AimGameManager.sInst.ball.GetComponent<BallManager>().specialMode == BallManager.eSpecialMode.ESM_OFF)
            {
                msg = "#COMBO_SUPER_CLOSE_SAVE";
            }
            else
            {
                msg = "#COMBO_SPECIAL_SUPER_CLOSE_SAVE";
            }
            SoundManager.sInst.PlaySound("Sheep_epic_save");
            reporter.SetAuxText(Localization.GetText(msg), Settings.sInst.CR_saveReportDuration);
            lastSaveTime = Time.time;
        }
    }

    public void LogBallCloseLeave()
    {
        // Same tests and flow as the super close save, with the plain save keys and sound.
        if (Time.time - AimGameManager.sInst.ball.GetComponent<BallManager>().lastKickTime < Settings.sInst.CR_maxTimeAfterKickForSave && 
            Time.time - lastSaveTime > Settings.sInst.CR_minSaveInterval &&
            AimGameManager.sInst.gameState == AimGameManager.eGameState.EGS_PLAYING)
        {
            string msg;
            if (AimGameManager.sInst.ball.GetComponent<BallManager>().specialMode == BallManager.eSpecialMode.ESM_OFF)
            {
                msg = "#COMBO_CLOSE_SAVE";
            }
            else
            {
                msg = "#COMBO_SPECIAL_CLOSE_SAVE";
            }
            SoundManager.sInst.PlaySound("Sheep_save");
            reporter.SetAuxText(Localization.GetText(msg), Settings.sInst.CR_saveReportDuration);
            lastSaveTime = Time.time;
        }
    }
    
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }
    
    private void SetHitText(bool airKick, bool reversal)
    {
        reporter.SetHitText(hitCount, airKick, reversal);
    }

    private void FinishLog()
    {
        // Guarded so the reporter gets one finish per combo even when several ending events
        // arrive, such as lost possession followed by a floor hit.
        if (comboActive)
        {
            reporter.FinishReport(Settings.sInst.CR_holdExitDuration);
            comboActive = false;
        }
    }
}
