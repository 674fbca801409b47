// Survival (issue 5): the select page, round start, play with the sheep, round won and round lost
// with the continue by video. Which sheep comes up is random: tests read it from the level.
using System;
using Host;
using UnityEngine;
using Xunit;
using static Tests.Fresh;
using S = ScreenManager.eScreens;
using G = AimGameManager.eGameState;

namespace Tests
{
    public class SurvivalTests
    {
        /// <summary>
        /// Game shortens AimGameManager.sInst. Text reads a TextAccessor, and InState checks the
        /// current state of animator layer 0 by name.
        /// </summary>
        static AimGameManager Game { get { return AimGameManager.sInst; } }
        static string Text(Player p, string name) { return p.Find(name).GetComponent<TextAccessor>().text; }
        static bool InState(Player p, string name, string state) { return p.Find(name).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }

        /// <summary>Short rounds with a continue from round 1 (the scene's tuning) serve the continue's rules.</summary>
        static Player Playing(int roundTime = 30, int continuesAllowed = 3)
        {
            Player p = Start();
            // roundTime sets soloRoundStartTime. Any value below 30 also sets noContinueUntilRound
            // to 1, so a continue can come up in round 1.
            Settings.sInst.soloRoundStartTime = roundTime;
            if (roundTime < 30) SurvivalSetup.sInst.noContinueUntilRound = 1;
            SurvivalSetup.sInst.continuesAllowedPerGame = continuesAllowed;
            return NewGame(p);
        }

        /// <summary>Main menu → survival select → Select, a press to leave the intro, the countdown.</summary>
        static Player NewGame(Player p)
        {
            // Each wait lets a screen change finish. The 3.1 seconds after the e press cover the
            // countdown, so the state is EGS_PLAYING on return.
            p.Click("Btn1P");
            p.Seconds(1);
            p.Click("BtnSelect");
            p.Seconds(1);
            p.Key("e");
            p.Seconds(3.1f);
            Assert.Equal(G.EGS_PLAYING, Game.gameState);
            return p;
        }

        /// <summary>
        /// Picks the first single pickup that is both active and has an enabled collider, the one
        /// that a hit can reach.
        /// </summary>
        static Pickup Sheep() { return Array.Find(Game.levelData.singlePickups, s => s.gameObject.activeSelf && s.GetComponent<Collider>().enabled); }
        /// <summary>
        /// Reports a collision between the ball and that sheep with the vector (0, -5, 0).
        /// </summary>
        static void HitSheep(Player p) { p.Collide(Game.ball.name, Sheep().name, new Vector3(0, -5, 0)); }

        /// <summary>A kick, the goal set one short (TestKeys' S), and the last sheep.</summary>
        static void WinRound(Player p)
        {
            p.Key("e");
            p.Key("s");
            HitSheep(p);
            Assert.Equal(G.EGS_1P_FINISHED, Game.gameState);
        }

        static void LoseRound(Player p)
        {
            // Waiting the round time plus 3.5 seconds reaches the solo final results.
            p.Seconds(Settings.sInst.soloRoundStartTime + 3.5f);
            Assert.True(Shown(S.ES_FINAL_RESULTS_SOLO));
        }

        [Fact]
        public void SelectPlaysTheLlamasSoundFadesItsCameoShakesAnUnownedItemAndStartsWithOwnedPicks()
        {
            Player p = Start();
            // With 700 coins and a 150 reward, the three cost indicators read afford, need ad and
            // cannot afford, which matches prices of 300, 800 and 2500.
            IAPManager.instance.AddCoins(700, () => { });
            p.Click("Btn1P");
            p.Seconds(1);
            Assert.True(SoundManager.sInst.IsSoundPlaying("Hector_charselect_confirm"));
            p.Click("SoloLlamaNext");
            // Twelve frames into the llama change, the cameo fade is partway, with alpha strictly
            // between 0.01 and 0.99; one second later it reads 1.00.
            p.Frames(12);
            Assert.True(SoundManager.sInst.IsSoundPlaying("Fernando_charselect_confirm"));
            Assert.InRange(Game.pssSurvival.cameoFade.alpha, 0.01f, 0.99f);
            p.Seconds(1);
            Assert.Contains("select: cameo CAMEO_FERNANDO + CAMEO_NAME_FERNANDO (alpha 1.00)", p.Describe());

            string[] costs = { "CoinButtonAfford", "CoinButtonNeedAd", "CoinButtonCannotAfford" };
            for (int i = 1; i <= 3; i++) Assert.True(InState(p, "CostIndicator(Clone)#" + (i - 1), costs[i - 1]));
            p.Click("SoloItemsNext");
            p.Seconds(1);
            Assert.Contains("Fernando | Sombrero | A wide hat. | $300", p.Describe());
            // Select with an unowned item shakes that item, shows a message and stays on the
            // select screen.
            p.Click("BtnSelect");
            Assert.True(InState(p, "SoloItemsContent/ItemElement(Clone)#1", "Shake"));
            Assert.Equal("You don't own this item yet.", Message());
            Assert.Equal(S.ES_PLAYER_SELECT_SURVIVAL, ScreenManager.sInst.currentScreen);

            p.Click("SoloItemsContent/ItemElement(Clone)#1");
            p.Click("BtnBuy");
            p.Click("BtnBoughtOk");
            // After the sombrero is bought (700 less 300), Select starts the game with Fernando
            // wearing ITEM_SOMBRERO.
            p.Click("BtnSelect");
            p.Seconds(1);
            Assert.Equal("Fernando", Game.players[0].GetLlamaName());
            Assert.Equal("ITEM_SOMBRERO", Game.players[0].currentCostume);
            Assert.True(Shown(S.ES_MAIN_GAME) && Shown(S.ES_ROUND_START));
        }

        [Fact]
        public void RoundStartShowsThePicksWaitsForAPressInRoundOneThenTheCountdownBlinks()
        {
            Player p = Start();
            p.Click("Btn1P");
            p.Seconds(1);
            p.Click("BtnSelect");
            p.Frames(33);
            // The e press 33 frames after Select does not end the intro: one second later the
            // state is still EGS_INTRO, with goal 3 and score text 30.
            p.Key("e");
            p.Seconds(1);
            Assert.Equal(G.EGS_INTRO, Game.gameState);
            Assert.Contains("ES_ROUND_START: Round | 1 | The classic ball. | Open grass. | Hit 3 sheep | Reward: 50 coins", p.Describe());
            Assert.Equal("3", Game.survivalGoal.text);
            Assert.Equal("30", Game.players[0].scoreText.text);
            p.Seconds(2);
            Assert.Equal(G.EGS_INTRO, Game.gameState);

            // Only this later press ends round one's wait. The countdown then blinks: the timer
            // text is empty after 20 frames and "30" after 40.
            p.Key("e");
            Assert.Equal(G.EGS_PRE_START, Game.gameState);
            Assert.False(Shown(S.ES_ROUND_START) || Shown(S.ES_POPUP_BACKGROUND_ROUND));
            Assert.Contains("on screen: countdown", p.Describe());
            p.Frames(20);
            Assert.Equal("", Game.timerText.text);
            p.Frames(20);
            Assert.Equal("30", Game.timerText.text);
            p.Seconds(2.4f);
            Assert.Equal(G.EGS_PLAYING, Game.gameState);
        }

        [Fact]
        public void SurvivalSetupPicksByWeightAndRepeatsTheLastRoundPastTheEnd()
        {
            Start();
            int footballs = 0;
            // Round 1 is drawn 600 times. The football count must land between 340 and 460, a
            // range centred on 400.
            for (int i = 0; i < 600; i++)
            {
                SurvivalSetup.sInst.SetCurrentRound(1);
                if (SurvivalSetup.sInst.currentBall == "BALL_FOOTBALL") footballs++;
            }
            Assert.InRange(footballs, 340, 460);

            // Round 9 is past the last entry, so it repeats the last round's arena, ball and goal
            // of 8, and Settings.timePerPickup is the same object as rounds[2].timePerPickup.
            SurvivalSetup.sInst.SetCurrentRound(9);
            Assert.Equal("ARENA_SNOW", SurvivalSetup.sInst.currentArena);
            Assert.Equal("BALL_BEACHBALL", SurvivalSetup.sInst.currentBall);
            Assert.Equal(8, Settings.sInst.collectToWin);
            Assert.Same(SurvivalSetup.sInst.rounds[2].timePerPickup, Settings.sInst.timePerPickup);
        }

        [Fact]
        public void AKickedBallHittingASheepAddsItsTimeAndScoreShowsAFloaterAndLowersTheGoal()
        {
            Player p = Playing();
            Pickup sheep = Sheep();
            Assert.Equal(1, Game.activePickupsCount);
            p.Seconds(4);
            // After four seconds the timer shows 30 − 4 = 26, and the sheep's own countdown is
            // between 3.7 and 4.1.
            Assert.Equal("26", Game.timerText.text);
            Assert.InRange(sheep.countdownTime, 3.7f, 4.1f);

            p.Key("e");
            // Values are saved before the hit. The hit adds the sheep's remaining countdownTime to
            // gameTime (up to 0.05 lower, for the frame) and to the score. The score text shows
            // the integer part and the floater the ceiling, so 3.8 left shows +4.
            float time = Game.gameTime, score = Game.players[0].score, left = sheep.countdownTime;
            HitSheep(p);
            Assert.InRange(Game.gameTime, time + left - 0.05f, time + left);
            Assert.Equal(score + left, Game.players[0].score, 3);
            Assert.Equal(((int)(score + left)).ToString(), Game.players[0].scoreText.text);
            Assert.Equal("2", Game.survivalGoal.text);
            Assert.Contains("floater +" + Mathf.CeilToInt(left), p.Describe());
            Assert.True(InState(p, sheep.name, "Sheep_Hit"));
            // A new sheep takes its place at once; the hit one is gone within a second.
            Assert.NotSame(sheep, Sheep());
            p.Seconds(1);
            Assert.False(sheep.gameObject.activeSelf);
        }

        [Fact]
        public void ASheepHitBeforeAnyKickGoesWithoutTimeOrScoreAndOneLeftAloneTimesOut()
        {
            // No kick comes before this hit, so the goal stays 3 and gameTime gains nothing.
            Player p = Playing();
            p.Seconds(2);
            float time = Game.gameTime;
            HitSheep(p);
            Assert.Equal("3", Game.survivalGoal.text);
            Assert.InRange(Game.gameTime, time - 0.05f, time);

            Pickup sheep = Sheep();
            // A sheep left past its countdown plays Sheep_Exit with one pickup still counted, then
            // turns inactive.
            p.Seconds(sheep.countdownTime + 0.1f);
            Assert.True(InState(p, sheep.name, "Sheep_Exit"));
            Assert.Equal(1, Game.activePickupsCount);
            p.Seconds(1);
            Assert.False(sheep.gameObject.activeSelf);
        }

        [Fact]
        public void TheTimerPulsesNearTheEndAndRoundOneLostOffersNoContinueOnlyExit()
        {
            Player p = Playing();
            // With nine seconds left the timer pulses. At 30.2 seconds the round ends showing
            // "00", and 3.1 seconds later the results offer only the exit, as round 1 allows no
            // continue.
            p.Seconds(21);
            Assert.Contains("timer pulsing", p.Describe());
            p.Seconds(9.2f);
            Assert.Equal(G.EGS_1P_FINISHED, Game.gameState);
            Assert.Equal("00", Game.timerText.text);
            p.Seconds(3.1f);
            Assert.Contains("ES_FINAL_RESULTS_SOLO: Round lost | You reached round 1   [BtnSoloExitOnly]", p.Describe());
            p.Click("BtnSoloExitOnly");
            p.Seconds(1);
            Assert.True(Shown(S.ES_MAIN_MENU) && Shown(S.ES_COINS));
            Assert.Equal(G.EGS_OFF, Game.gameState);
        }

        [Fact]
        public void ARoundWonCountsTheBonusesIntoTheCoinsAndOpensTheNextRoundOnTheTimer()
        {
            Player p = Playing();
            // After a win, 1.1 seconds bring the slump state with PlayerWon set, and two more show
            // the round won screen.
            WinRound(p);
            p.Seconds(1.1f);
            Assert.Equal(G.EGS_1P_FINISHED_SLUMP, Game.gameState);
            Assert.True(Game.players[0].__llama.GetComponent<Animator>().GetBool("PlayerWon"));
            p.Seconds(2);
            Assert.True(Shown(S.ES_ROUND_WON));
            // The time bonus is the score truncated and the skill bonus is specialBarTotal × 10
            // truncated. The total counts up from the finish bonus of 50 to 50 + time + skill.
            int time = (int)Game.players[0].score, skill = (int)(Game.players[0].specialBarTotal * 10);
            Assert.Contains("Round won! | 1 | Finish bonus | 50 | Time bonus | " + time + " | Skill bonus | " + skill, p.Describe());

            p.Seconds(1.1f);
            Assert.Equal("50", Text(p, "RoundWonTotal"));
            p.Seconds(2);
            Assert.Equal("" + (50 + time + skill), Text(p, "RoundWonTotal"));
            Assert.DoesNotContain("coin effect", p.Describe());
            p.Seconds(0.5f);
            Assert.Contains("round won: coin effect", p.Describe());
            // The coin effect shows before any coins are paid. The balance changes from 0 to the
            // total only one second later.
            Assert.Equal(0, IAPManager.instance.Coins);
            p.Seconds(1);
            Assert.Equal(50 + time + skill, IAPManager.instance.Coins);
            p.Seconds(1);
            // Game.round is one behind the number shown: it is 1 here while the next screen reads
            // Round 2.
            Assert.Equal(1, Game.round);
            Assert.True(ScreenManager.sInst.transitioning);

            p.Seconds(1);
            Assert.Contains("ES_ROUND_START: Round | 2 |", p.Describe());
            Assert.Contains("Hit 5 sheep | Reward: 100 coins", p.Describe());
            p.Seconds(1.5f);
            Assert.Equal(G.EGS_PRE_START, Game.gameState);
        }

        [Fact]
        public void RoundsPastTheLastRepeatItsSetupAndReward()
        {
            Player p = Playing();
            // Setting round 2 and winning leads to Round 4, which uses the last round's setup with
            // 8 sheep and a 200 reward.
            Game.round = 2;
            WinRound(p);
            p.Seconds(10);
            Assert.Contains("ES_ROUND_START: Round | 4 | Light and bouncy. | Cold and slippery. | Hit 8 sheep | Reward: 200 coins", p.Describe());
            GameObject level = Game.levelData.gameObject;
            p.Seconds(5);
            WinRound(p);
            p.Seconds(10);
            Assert.Contains("ES_ROUND_START: Round | 5 |", p.Describe());
            // Round 5 repeats the same setup and keeps the very same level object.
            Assert.Same(level, Game.levelData.gameObject);
        }

        [Fact]
        public void ARoundLostInRoundTwoCountsTheContinueDownAndAWatchedVideoRestartsTheRoundCounted()
        {
            Player p = Playing();
            WinRound(p);
            p.Seconds(48.5f);
            // The results open with Continue (9). Four seconds later it reads 5, so the count
            // drops one per second.
            Assert.Contains("Round lost | You reached round 2 | Continue (9)   [BtnContinue, BtnSoloExit]", p.Describe());
            p.Seconds(4);
            Assert.Equal("Continue (5)", Text(p, "ContinueText"));
            p.Click("BtnContinue");
            // A watched video uses one continue and restarts the round that was shown: round index
            // 1, the intro state and a full 30 seconds.
            Assert.Equal(1, Game.continues);
            p.Seconds(1);
            Assert.True(Game.gameState == G.EGS_INTRO && Game.round == 1 && Game.gameTime == 30);
            Assert.True(Shown(S.ES_ROUND_START) && !Shown(S.ES_FINAL_RESULTS_SOLO));
        }

        [Fact]
        public void NoAdSaysTheAdvertFailedTheContinueLocksAtZeroUntilTheNextGameAndASkippedVideoExits()
        {
            Player p = Playing(2);
            LoseRound(p);
            // Playing(2) gives two-second rounds. When no ad fills, the continue reports the
            // failure and stays on results.
            Heyzap.HZIncentivizedAd.StandInNoFill = true;
            p.Click("BtnContinue");
            Assert.Equal("The video could not be shown.", Message());
            Heyzap.HZIncentivizedAd.StandInNoFill = false;
            p.Seconds(10);
            // Once the count reaches 0 and SoloCountdownOver plays, a continue press changes
            // nothing.
            Assert.Equal("Continue (0)", Text(p, "ContinueText"));
            Assert.True(InState(p, "ES_FINAL_RESULTS_SOLO", "SoloCountdownOver"));
            p.Click("BtnContinue");
            p.Seconds(1);
            Assert.True(Game.continues == 0 && Shown(S.ES_FINAL_RESULTS_SOLO));

            p.Click("BtnSoloExit");
            p.Seconds(1);
            // A new game starts its count again at 10. A skipped video then ends at the main menu
            // with the game off.
            LoseRound(NewGame(p));
            Assert.Contains("Continue (10)   [BtnContinue, BtnSoloExit]", p.Describe());
            Heyzap.HZIncentivizedAd.StandInViewerSkips = true;
            p.Click("BtnContinue");
            p.Seconds(1);
            Assert.True(Game.continues == 0 && Shown(S.ES_MAIN_MENU) && Game.gameState == G.EGS_OFF);
        }

        [Fact]
        public void NoContinueIsOfferedOnceTheGamesContinuesAreUsed()
        {
            // Only one continue is allowed per game. After it is used, the next loss shows neither
            // BtnContinue nor BtnSoloExit.
            Player p = Playing(2, 1);
            LoseRound(p);
            p.Click("BtnContinue");
            p.Seconds(1);
            p.Key("e");
            p.Seconds(3.1f);
            LoseRound(p);
            Assert.False(p.Find("BtnContinue").activeSelf || p.Find("BtnSoloExit").activeSelf);
        }
    }
}
