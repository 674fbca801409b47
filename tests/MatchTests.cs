// The two-player match (issue 4): player and arena select, play on touches, keys and pads, goals,
// results with the coin award and the doubler, the pause menu and the character frames.
using Host;
using UnityEngine;
using Xunit;
using static Tests.Fresh;
using S = ScreenManager.eScreens;
using GS = AimGameManager.eGameState;

namespace Tests
{
    /// <summary>
    /// Plays the two-player match in scene 0 through its menus. Select opens player select; Playing
    /// also passes arena select with a chosen goal count and optional bales, and waits until the
    /// round is playing. The helpers read the AimGameManager singleton's players, their Animator
    /// states, and the private jumping and specialBar fields by reflection. Tests cover unowned
    /// picks, dressing, arena options, touch, key, pad and mouse input, kicks and specials, bales,
    /// goals, the results award and doubler, pause, and frame picks.
    /// </summary>
    public class MatchTests
    {
        /// <summary>
        /// The default ball's instance name, used by the simulated triggers and collisions.
        /// </summary>
        const string Ball = "BALL_FOOTBALL(Clone)";
        static AimGameManager G { get { return AimGameManager.sInst; } }
        static AimPlayer P(int i) { return G.players[i]; }
        /// <summary>
        /// Checks the llama Animator's base layer (layer 0).
        /// </summary>
        static bool In(int i, string state) { return P(i).__llama.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }
        static bool Is(Player p, string obj, string state) { return p.Find(obj).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }
        static string Jump(int i) { return Kit.GetField(P(i), "jumping").ToString(); }
        static float Bar(int i) { return (float)Kit.GetField(P(i), "specialBar"); }
        static Vector3 BallV { get { return G.ball.GetComponent<Rigidbody>().velocity; } }

        static Player Select()
        {
            Player p = Start();
            // Two seconds let the transition into player select finish.
            Click(p, "Btn2P", 2);
            return p;
        }

        static Player Playing(int goals = 3, bool bales = false)
        {
            Player p = Select();
            Click(p, "BtnSelect");
            while (G.scoreToWin > goals) p.Click("BtnLessRounds");
            if (bales) p.Click("BtnBales");
            // Six seconds cover the intro and the countdown, as in the 1 + 2 + 3 seconds timed in
            // OwnedPicksAndArenaStartTheMatchWithTheLlamasDressed.
            Click(p, "BtnSelect", 6);
            Assert.Equal(GS.EGS_PLAYING, G.gameState);
            return p;
        }

        /// <summary>Clicks, then waits for a page to snap or a transition to end.</summary>
        static void Click(Player p, string button, float wait = 1)
        {
            p.Click(button);
            p.Seconds(wait);
        }

        static void Goal(Player p, string kick, string goal)
        {
            // The kick key is pressed, then the ball entering the goal trigger is simulated.
            p.Key(kick);
            p.Trigger(Ball, goal);
        }

        [Fact]
        public void UnownedPicksShakeAndSayNotOwned()
        {
            Player p = Select();
            Click(p, "P1ItemsNext");
            Assert.Contains("Hector | Sombrero | A wide hat. | $300 | Hector | No costume", p.Describe());
            p.Click("BtnSelect");
            // One unowned pick gives the singular message, and several give the plural one; the
            // unowned elements shake.
            Assert.Equal("You don't own this item yet.", Message());
            Assert.True(Is(p, "P1ItemsContent/ItemElement(Clone)#1", "Shake"));

            foreach (string b in new[] { "P2ItemsNext", "P2ItemsNext", "P2ItemsNext", "BallNext" }) Click(p, b);
            p.Click("BtnSelect");
            Assert.Equal("You don't own these items yet.", Message());
            // No transition starts, so the refused selection keeps the player select screen.
            Assert.True(Is(p, "P2ItemsContent/ItemElement(Clone)#3", "Shake") && Is(p, "BallContent/ItemElement(Clone)#1", "Shake") && !ScreenManager.sInst.transitioning);
        }

        [Fact]
        public void OwnedPicksAndArenaStartTheMatchWithTheLlamasDressed()
        {
            Player p = Select();
            // Unlocking everything makes the chosen llama, items and ball owned.
            PurchaseManager.sInst.CheatUnlockAll();             // the debug menu's "Unlock all"
            foreach (string b in new[] { "P1LlamaNext", "P1ItemsNext", "P1ItemsNext", "BallNext", "BtnSelect" }) Click(p, b);
            Assert.True(Shown(S.ES_ARENA_SELECT) && !Shown(S.ES_PLAYER_SELECT));
            p.Click("BtnSelect");
            Assert.True(ScreenManager.sInst.transitioning);
            p.Seconds(1);
            string d = p.Describe();
            Assert.True(G.gameState == GS.EGS_INTRO && Shown(S.ES_MAIN_GAME) && !Shown(S.ES_COINS) && !p.Find("Bale0").activeInHierarchy);
            Assert.Contains("match: ARENA_FARM(Clone), EGS_INTRO", d);
            Assert.Contains("ball: BALL_BEACHBALL(Clone)", d);
            Assert.Contains("P1: Fernando in ITEM_SCARF at", d);
            Assert.Equal("Neck_Mid_CTRL", p.Find("SCARF_NECK").transform.parent.name);
            Assert.EndsWith("Fernando_pieces_2048", P(0).__llama.GetComponentInChildren<SkinnedMeshRenderer>().materials[0].mainTexture.name);
            // The camera's orthographic size is 9.5 scaled by the 720/1280 screen ratio: 9.5 * 720
            // / 1280 = 5.34375.
            Assert.Equal(9.5f * 720 / 1280, G.gameCamera.orthographicSize, 3);
            p.Seconds(2);
            // During the countdown the ball is held kinematic, and it is released when play
            // starts.
            Assert.True(G.gameState == GS.EGS_PRE_START && Is(p, "RoundStart", "RoundStart_Countdown") && G.ball.GetComponent<Rigidbody>().isKinematic);
            p.Seconds(3);
            Assert.True(G.gameState == GS.EGS_PLAYING && !G.ball.GetComponent<Rigidbody>().isKinematic);
        }

        [Fact]
        public void ArenaSelectPagesGoalsBalesAndBack()
        {
            Player p = Select();
            Click(p, "BtnSelect");
            Assert.Contains("ES_ARENA_SELECT: Farm | The home field.", p.Describe());
            Click(p, "ArenaNext");
            Assert.Contains("ES_ARENA_SELECT: Beach | Sand and sea.", p.Describe());
            p.Click("BtnSelect");
            Assert.Equal("You don't own this item yet.", Message());
            Assert.True(Is(p, "ArenaContent/ItemElement(Clone)#1", "Shake") && !ScreenManager.sInst.transitioning);

            while (p.Find("BtnMoreRounds").activeSelf) p.Click("BtnMoreRounds");
            // Goals to win range from Settings.minRounds up to 9.
            Assert.Contains("Goals to win | 9", p.Describe());
            while (p.Find("BtnLessRounds").activeSelf) p.Click("BtnLessRounds");
            Assert.True(G.scoreToWin == Settings.sInst.minRounds && p.Find("BtnMoreRounds").activeSelf);
            p.Click("BtnBales");
            // BtnBales toggles useBails and its tick.
            Assert.True(G.useBails && p.Find("BalesTick").activeSelf);
            p.Click("BtnBales");
            Assert.False(G.useBails || p.Find("BalesTick").activeSelf);
            Click(p, "BtnBack");
            Assert.True(Shown(S.ES_PLAYER_SELECT) && !Shown(S.ES_ARENA_SELECT));
        }

        [Fact]
        public void TouchesKeysAndPadsWalkJumpAndDash()
        {
            Player p = Playing();
            // A touch that begins off every button and then moves onto P1Left does not press it.
            p.Touch(0, TouchPhase.Began, 640, 300);             // off every button, then onto P1Left
            p.Touch(0, TouchPhase.Moved, 80, 80);
            Assert.Equal(FingerDrag.eButtonStates.EBS_OFF, FingerDrag.sInst.ButtonState(0));
            p.Touch(0, TouchPhase.Ended, 80, 80);
            p.Touch(0, TouchPhase.Began, 250, 80);              // P1Right
            p.Seconds(0.3f);
            Assert.True(P(0).transform.position.x > 0 && In(0, "Llama_Walk") && SoundManager.sInst.IsSoundPlaying("P1_walk_forward"));
            p.Touch(0, TouchPhase.Ended, 250, 80);
            // Two quick taps on P1Left make a dash.
            for (int tap = 0; tap < 2; tap++)
            {
                p.Touch(0, TouchPhase.Began, 80, 80);           // P1Left
                p.Touch(0, TouchPhase.Ended, 80, 80);
            }
            Assert.Equal("EJS_DASH", Jump(0));
            // Waiting a second lets the dash end before the jump keys are pressed.
            p.Seconds(1);
            p.Key("r");
            Assert.Equal("EJS_SINGLE_JUMP", Jump(0));
            p.Key("r");
            Assert.Equal("EJS_DOUBLE_JUMP", Jump(0));

            // Player 2 walks on the pad's horizontal axis, which is held at -1 for 0.3 s and then
            // released.
            p.Axis("A2_Horizontal", -1);
            p.Seconds(0.3f);
            p.Axis("A2_Horizontal", 0);
            Assert.True(P(1).transform.position.x < 0 && In(1, "Llama_Walk"));
            p.Key("joystick 2 button 1");
            Assert.Equal("EJS_SINGLE_JUMP", Jump(1));
        }

        [Fact]
        public void KicksFillTheBarAFullBarFiresTheSpecialAndHardHitsBreakBales()
        {
            Player p = Playing(bales: true);
            p.Key("e");
            // One kick sends the ball toward +x, counts a hit and adds to the special bar.
            Assert.True(BallV.x > 0 && P(0).comboLogger.hitCount == 1 && Bar(0) > 0 && In(0, "Llama_Header"));
            // A mouse press on the P2Kick area returns the ball, which is reported as a reversal.
            p.Mouse("down", 1200, 250);                         // P2Kick
            p.Mouse("up", 1200, 250);
            Assert.True(BallV.x < 0 && G.ball.GetComponent<BallManager>().lastPlayerHit == 1);
            Assert.Contains("Reversal!", p.Describe());

            p.Key("m");                                         // both bars full
            // Holding the kick key for 1.1 s with a full bar fires the special.
            p.Press("e");
            p.Seconds(1.1f);
            p.Release("e");
            p.Frames(1);
            // The special freezes time and starts the camera shake; 1.2 s later time runs again,
            // the bar is empty and one special is counted.
            Assert.True(Time.timeScale == 0 && (float)Kit.GetField(CameraShake.sInst, "timeLeft") > 0);
            p.Seconds(1.2f);
            Assert.True(Time.timeScale == 1 && In(0, "Llama_Special_Flip") && Bar(0) == 0 && P(0).specialsUsed == 1);
            Assert.Equal(BallManager.eSpecialMode.ESM_PINGPONG, G.ball.GetComponent<BallManager>().specialMode);

            // A hit with downward speed 1 leaves a bale untouched, while speed 5 counts a hit and
            // a second one breaks the bale.
            p.Collide(Ball, "Bale1", new Vector3(0, -1, 0));
            p.Collide(Ball, "Bale0", new Vector3(0, -5, 0));
            Assert.Contains("bales: Bale0 1 hit, Bale1 0 hits", p.Describe());
            p.Collide(Ball, "Bale0", new Vector3(0, -5, 0));
            Assert.Contains("bales: Bale0 broken, Bale1 0 hits", p.Describe());

            G.ball.GetComponent<Rigidbody>().isKinematic = true;   // held, as in the countdown
            p.Key("e");
            // Kicking a held ball must raise no exception.
            Assert.True(Engine.exceptions.Count == 0 && In(0, "llama_Front_Leg_Kick"));
        }

        [Fact]
        public void GoalsScoreForTheOtherSideAndRestartOnTheConcedingSide()
        {
            Player p = Playing();
            Goal(p, "e", "Goal1");
            // A P1 kick into Goal1 scores for P1 and plays the win and lose animations.
            Assert.True(G.gameState == GS.EGS_GOAL_SCORED && Is(p, "GoalAnim", "GoalAnim_Goal") && In(0, "Llama_Win") && In(1, "Llama_Lose"));
            // A second goal trigger during the goal state adds nothing to P2.
            p.Trigger(Ball, "Goal0");
            Assert.Equal(0, P(1).score);
            p.Seconds(2.2f);
            Assert.True(ScreenManager.sInst.transitioning);
            p.Seconds(1);
            Assert.True(G.gameState == GS.EGS_PRE_START && In(0, "Llamas_Idle"));
            // The round restarts with the ball one unit left of P2, the side that conceded.
            Assert.Equal(P(1).transform.position.x - 1, G.ball.transform.position.x, 3);

            p.Seconds(3);
            Goal(p, "[", "Goal1");
            // P2's kick key into Goal1 is an own goal, so P1 reaches 2 and the animation is not
            // flagged for player 1.
            Assert.True(P(0).score == 2 && Is(p, "GoalAnim", "GoalAnim_OwnGoal") && !G.goalAnim.GetBool("IsPlayer1"));
        }

        [Fact]
        public void ResultsAddTheAwardAndAWatchedDoublerAddsItOnce()
        {
            Player p = Playing(goals: 1);
            Goal(p, "[", "Goal0");
            p.Seconds(2.2f);
            Assert.Contains("ES_FINAL_RESULTS: Player 2 wins! | 0 | 1 | 0", p.Describe());
            // The award adds the finish bonus and one goal bonus, and it reaches the coins two
            // seconds after the results show.
            int award = Settings.sInst.multiplayerFinishBonus + Settings.sInst.multiplayerGoalBonus;
            p.Seconds(2);
            Assert.Equal(award, IAPManager.instance.Coins);
            Heyzap.HZIncentivizedAd.StandInViewerSkips = true;
            Click(p, "BtnDoubler", 2);
            // A skipped video shows a message and adds no coins.
            Assert.True(Message() == "The video could not be shown." && IAPManager.instance.Coins == award);
            Heyzap.HZIncentivizedAd.StandInViewerSkips = false;
            Click(p, "BtnDoubler", 2);
            // A second click after a watched doubler adds nothing, so the total is twice the
            // award.
            Click(p, "BtnDoubler", 2);
            Assert.Equal(2 * award, IAPManager.instance.Coins);
            Assert.Contains("Player 2 wins! | 0 | 1 | " + 2 * award, p.Describe());
        }

        [Theory]
        [InlineData("BtnResultsExit", S.ES_MAIN_MENU)]
        [InlineData("BtnExit", S.ES_MAIN_MENU)]
        [InlineData("BtnResultsSelectCharacter", S.ES_PLAYER_SELECT)]
        public void LeavingResultsOrPauseClosesTheGame(string button, S to)
        {
            Player p = Playing(goals: 1);
            // The exit button is reached through pause; the other buttons are reached by winning a
            // one-goal match and waiting for the results.
            if (button == "BtnExit") p.Click("BtnPause");
            else Goal(p, "e", "Goal1");
            p.Seconds(3);
            Click(p, button);
            Assert.True(ScreenManager.sInst.currentScreen == to && Shown(S.ES_COINS) && !Shown(S.ES_MAIN_GAME) && !Shown(S.ES_FINAL_RESULTS));
            // Leaving tears the match down: the game is off, the ball is gone, the set is hidden
            // and time runs normally.
            Assert.True(G.gameState == GS.EGS_OFF && G.ball == null && !G.set.activeSelf && Time.timeScale == 1);
        }

        [Fact]
        public void PauseFreezesTimeWithHelpResumeAndRestart()
        {
            Player p = Select();
            Click(p, "BtnSelect");
            Click(p, "BtnSelect");
            p.Click("BtnPause");
            // Pause is ignored during the intro.
            Assert.False(Shown(S.ES_PAUSE_MENU));              // not in the intro
            p.Seconds(2);
            p.Click("BtnPause");
            // The pause menu shows over its crest background and freezes time.
            Assert.True(Shown(S.ES_PAUSE_MENU) && Shown(S.ES_POPUP_BACKGROUND_CREST) && Time.timeScale == 0);
            p.Click("BtnPauseHelp");
            Assert.True(Shown(S.ES_HELP) && !Shown(S.ES_PAUSE_MENU));
            p.Click("BtnBack");
            Assert.True(Shown(S.ES_PAUSE_MENU) && !Shown(S.ES_HELP));
            p.Click("BtnResume");
            Assert.True(!Shown(S.ES_PAUSE_MENU) && Time.timeScale == 1 && ScreenManager.sInst.currentScreen == S.ES_MAIN_GAME);

            p.Seconds(3);
            p.Key("e");
            p.Click("BtnPause");
            Click(p, "BtnRestart");
            // Restart goes back to the intro and clears P1's hit count and special bar.
            Assert.True(G.gameState == GS.EGS_INTRO && !Shown(S.ES_PAUSE_MENU) && P(0).comboLogger.hitCount == 0 && Bar(0) == 0);
        }

        [Fact]
        public void FramesPickForPlayerOneThenTwoAndBackStartsOver()
        {
            Player p = Select();
            // The frame select button stays hidden until a frame is chosen.
            Assert.False(p.Find("BtnFrameSelect").activeSelf);
            p.Click("Frame1");
            Assert.True(p.Find("LitFace1").activeSelf && p.Find("DimFace0").activeSelf && SoundManager.sInst.IsSoundPlaying("Fernando_charselect_tap"));
            p.Click("BtnFrameSelect");
            // The first selection goes to player 1, and then player 2 is asked to pick.
            Assert.True(P(0).characterIdx == 1 && Is(p, "Badge1", "BadgeP1"));
            Assert.Contains("Player 2, pick your llama   [", p.Describe());
            p.Click("Frame2");
            p.Click("BtnFrameSelect");
            Assert.True(P(1).characterIdx == 2 && Is(p, "Badge2", "BadgeP2"));

            p.Click("BtnFrameBack");
            // The first back clears both badges and makes the frames clickable again; the second
            // back returns to the main menu.
            Assert.False(p.Find("Badge1").activeSelf || p.Find("Badge2").activeSelf || !p.Find("Frame1").GetComponent<UnityEngine.UI.Button>().interactable);
            Click(p, "BtnFrameBack");
            Assert.True(Shown(S.ES_MAIN_MENU));
        }

        [Fact]
        public void InOnePlayerModeAFramePickStartsTheGame()
        {
            // No screen of this build resets the frames in one-player mode: set it as the menu's 1P does.
            Player p = Select();
            G.SetGame(AimGameManager.eGameMode.EGM_SURVIVAL);
            PlayerSelectManager.sInst.Reset();
            p.Click("Frame2");
            p.Click("BtnFrameSelect");
            // In one-player mode a single pick starts the transition, with badge 2 shown as P1's
            // and Raul as P1's llama.
            Assert.True(ScreenManager.sInst.transitioning && Is(p, "Badge2", "BadgeP1"));
            p.Seconds(1);
            Assert.True(G.gameState == GS.EGS_INTRO && P(0).GetLlamaName() == "Raul");
        }
    }
}
