/*
 * Fills in and drives the end-of-game results panel for multiplayer and survival play. SetResults
 * works out the coin reward and shows the scores. The panel animation then calls MP_AnimStage with
 * stage names to count the coins up, emit coin particles and credit the account. SetSoloResult
 * decides whether a continue is offered, and UpdateLostAdvertButton, given an elapsed time, counts
 * that offer down and closes it.
 */
using UnityEngine;
using UnityEngine.UI;


public class FinalResultsController : MonoBehaviour
{
    public static FinalResultsController sInst;

    public TextAccessor[] scores;
    
    public TextAccessor titleReport;

    public NumberText coinBonus;

    public TextAccessor roundReportText;

    public TextAccessor roundLostAdvertButtonText;
    public Button roundLostAdvertButton;

    public ParticleSystem roundBonusFX;

    public Animator panelAnim;
    public Animator panelAnimMP;

    public GameObject continueAllowedExitButton;
    public GameObject continueAllowedContinueButton;
    public GameObject noContinueExitButton;

    int coinsEarned = 0;

    bool showContinue; 

    void Awake()
    {
        Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
        sInst = this;
    }

    public void SetResults (int scoreP1, int scoreP2, int bestComboP1, int bestComboP2)
    {
        // The reward is a fixed finish bonus plus a per-goal bonus for every goal by either
        // player; a finish bonus of 50, a goal bonus of 10 and scores of 3 and 2 give 50 + 10*5 =
        // 100.
        coinsEarned = Settings.sInst.multiplayerFinishBonus + Settings.sInst.multiplayerGoalBonus * (scoreP1 + scoreP2);

        scores[0].text = scoreP1.ToString();
        scores[1].text = scoreP2.ToString();


        // Equal scores take the else branch and show the second player's title.
        if (scoreP1 > scoreP2)
        {
            titleReport.text = Localization.GetText("#FINAL_RESULTS_P1_WINS");
        }
        else
        {
            titleReport.text = Localization.GetText("#FINAL_RESULTS_P2_WINS");
        }

        // Starts the counter from zero so the animation stage can count up from it.
        coinBonus.SetNumber(0, true);
    }

    //Panel animation triggers these functions to activate the coin counter + bonus emitter
    public void MP_AnimStage (string stage)
    {
        switch (stage)
        {
            case "CountUpCoinsEarned":
                coinBonus.SetNumber(coinsEarned, 1.5f);
                break;
            case "SendCoinsToCounter":
                // The rate is coins per second over one run of the system, so about one particle
                // per coin: 100 coins over a 2 second duration gives 50 per second.
                roundBonusFX.emissionRate = (this.coinsEarned / roundBonusFX.duration);
                roundBonusFX.Play();
                break;
            case "AddCoinsToTotal":
                IAPManager.instance.AddCoins(coinsEarned, OnAddedCoinsSuccess);
                break;


            case "CountUpDoublerCoins":
                // Shows twice the base reward, while the later stage credits coinsEarned a second
                // time, so the account also ends up with twice the base.
                coinBonus.SetNumber(2*coinsEarned, 1.5f);
                break;
            case "SendDoublerCoins":
                roundBonusFX.emissionRate = (this.coinsEarned / roundBonusFX.duration);
                roundBonusFX.Play();
                break;
            case "AddDoublerCoinsToTotal":
                IAPManager.instance.AddCoins(coinsEarned, OnAddedCoinsSuccess);
                break;
        }
    }

    public void DoubleCoinsEarned ()
    {
        SoundManager.sInst.PlaySound("UI_coins_doubled");
        panelAnimMP.speed = 1;
    }

    void OnAddedCoinsSuccess ()
    {
        Global.DebugLog("Successfully added coins to account");
    }

    public void SetSoloResult(float round, int collected, int numberNeeded)
    {
        showContinue = true;
        // No continue is offered once the allowed continues are used up, or while round+1 is still
        // below noContinueUntilRound.
        if (AimGameManager.sInst.continues >= SurvivalSetup.sInst.continuesAllowedPerGame)
        {
            showContinue = false;
        }
        if ((AimGameManager.sInst.round+1) < SurvivalSetup.sInst.noContinueUntilRound)
        {
            showContinue = false;
        }

        Debug.Log("-------------------------------------SHOW CONTINUE: " + showContinue.ToString());
            continueAllowedExitButton.SetActive(showContinue);
            continueAllowedContinueButton.SetActive(showContinue);
            noContinueExitButton.SetActive(!showContinue);


        titleReport.text = Localization.GetText("#FINAL_SURVIVAL_LOST_TITLE");

        // Rounds count from zero, so the report shows round+1.
        roundReportText.text = string.Format(Localization.GetText("#FINAL_SURVIVAL_LOST_REPORT_LINE"), round+1f);
    }

    public void UpdateLostAdvertButton(float time)
    {
        if(!showContinue){ return; }
        if (time > Settings.sInst.continueDuration)
        {
            // The interactable check makes the text update, the button disable and the
            // CountdownOver trigger happen only once after time runs out.
            if (roundLostAdvertButton.interactable)
            {
                roundLostAdvertButtonText.text = string.Format(Localization.GetText("#FINAL_SURVIVAL_LOST_CONTINUE"), 0);
                roundLostAdvertButton.interactable = false;
                panelAnim.SetTrigger("CountdownOver");
            }
        }
        else
        {
            // Adding 0.99 before truncating rounds the remaining time up: with a 10 s duration,
            // 3.5 s elapsed gives 6.5 → 7 and 9.2 s gives 1.
            int secondsLeft = (int)(Settings.sInst.continueDuration - time + 0.99f);
            roundLostAdvertButtonText.text = string.Format(Localization.GetText("#FINAL_SURVIVAL_LOST_CONTINUE"), secondsLeft);
        }
    }
}
