// Scene 0's OnGUI debug menu (issue 7): the debug key, the five OPT pages, and the OnGUI scale
// that every scene's debug menu draws under.
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;
using static Tests.Fresh;
using GS = AimGameManager.eGameState;
using GM = AimGameManager.eGameMode;

namespace Tests
{
    /// <summary>
    /// Drives the debug menu through the test Player and reads back what each frame drew from
    /// GUI.drawn, GUI.sliders and GUI.matrices. F1 toggles Global.debugMode, and the "OPT n" button
    /// moves from page n to page n+1, wrapping after the fifth page. Start gives a menu-only game
    /// and Match gives a 2P countdown; Page reaches a page by opening the menu if needed and
    /// clicking OPT upward from page 0. Page 1 holds the ball swaps and ads, page 2 reset, mode,
    /// goals, boxes and sliders, page 3 the image loaders and page 4 the shop. The last test checks
    /// the OnGUI scale matrix that every scene's menu draws under.
    /// </summary>
    public class DebugMenuTests
    {
        /// <summary>
        /// Flattens newlines, trims each drawn label and joins them with " | ", so a whole page
        /// compares as one string; the closed page 0 reads just "OPT 0".
        /// </summary>
        static string Drawn() { return string.Join(" | ", GUI.drawn.ConvertAll(s => s.Replace("\n", " ").Trim())); }
        /// <summary>
        /// Needs an exact match after the same flattening, so "BOXES 1" is not found in a label
        /// such as "BOXES 10".
        /// </summary>
        static bool Drawn(string label) { return GUI.drawn.Exists(s => s.Replace("\n", " ").Trim() == label); }
        static AimGameManager G { get { return AimGameManager.sInst; } }

        /// <summary>F1 if the menu is off, then OPT from page 0 up to the page.</summary>
        static void Page(Player p, int page)
        {
            // F1 is pressed only when the menu is off, since pressing it while on would close the
            // menu.
            if (!Global.debugMode) p.Key("f1");
            // Page assumes the menu sits on page 0: reaching page 2 clicks "OPT 0" and then "OPT
            // 1".
            for (int i = 0; i < page; i++) p.Gui("OPT " + i);
        }

        /// <summary>A 2P match on the default picks, in its countdown.</summary>
        static Player Match()
        {
            Player p = Start();
            // Btn2P opens player select, the first BtnSelect takes the default picks and the
            // second takes the arena; each wait lets a screen transition end.
            p.Click("Btn2P"); p.Seconds(1);
            p.Click("BtnSelect"); p.Seconds(1);
            // Three seconds after the arena pick the intro has ended and the round countdown is
            // running.
            p.Click("BtnSelect"); p.Seconds(3);
            Assert.Equal(GS.EGS_PRE_START, G.gameState);
            return p;
        }

        [Fact]
        public void DebugKeyTogglesTheMenuAndOptStepsThroughFivePagesAndWraps()
        {
            Player p = Start();
            // While debugMode is off, nothing at all is drawn.
            Assert.Empty(GUI.drawn);
            p.Key("f1");
            Assert.Equal("OPT 0", Drawn());
            p.Gui("OPT 0");
            // Page 1 opens with the two ball buttons right after its OPT button.
            Assert.StartsWith("OPT 0 | Football | Beachball", Drawn());
            // OPT 1 to OPT 4 walk the remaining pages, and OPT 4 wraps back to page 0.
            for (int i = 1; i < 5; i++) p.Gui("OPT " + i);
            // The drawn list only reflects the new page after one more frame.
            p.Frames(1);
            Assert.Equal("OPT 0", Drawn());
            p.Key("f1");
            // A second F1 clears debugMode and the menu stops drawing.
            Assert.False(Global.debugMode);
            Assert.Empty(GUI.drawn);
        }

        [Fact]
        public void FootballAndBeachballSwapTheBallOfARunningMatch()
        {
            Player p = Match();
            Page(p, 1);
            // The reference is kept so the old ball can be checked after the swap.
            GameObject football = G.ball;
            p.Gui("Beachball");
            // Unity's overloaded == reports a destroyed object as null, so this shows the old
            // football was destroyed and not merely hidden.
            Assert.True(football == null);
            Assert.Contains("ball: BALL_BEACHBALL(Clone)", p.Describe());
            p.Gui("Football");
            Assert.Equal("BALL_FOOTBALL(Clone)", G.ball.name);
            // Swapping the ball leaves the countdown running.
            Assert.Equal(GS.EGS_PRE_START, G.gameState);
        }

        [Fact]
        public void ShowIncentivisedAdPlaysAVideoAndLastAdReadsWatchedSkippedOrNone()
        {
            Player p = Start();
            Page(p, 1);
            Assert.True(Drawn("Last Ad: False"));
            p.Gui("Show Incentivised Ad");
            // The "Last Ad" label is redrawn only on the next frame.
            p.Frames(1);
            Assert.True(Drawn("Last Ad: True"));

            // With this flag set the video plays but counts as skipped, so Last Ad goes back to
            // False.
            Heyzap.HZIncentivizedAd.StandInViewerSkips = true;     // `ad skip`
            p.Gui("Show Incentivised Ad");
            p.Frames(1);
            Assert.True(Drawn("Last Ad: False"));

            Heyzap.HZIncentivizedAd.StandInViewerSkips = false;    // `ad watch`, then `ad none`
            p.Gui("Show Incentivised Ad");
            p.Frames(1);
            Assert.True(Drawn("Last Ad: True"));
            // With this flag no ad is available, and Last Ad reads False.
            Heyzap.HZIncentivizedAd.StandInNoFill = true;
            p.Gui("Show Incentivised Ad");
            p.Frames(1);
            Assert.True(Drawn("Last Ad: False"));
            // The menu music is still playing after all the ad attempts.
            Assert.Contains("music: LL_Menu_Music", p.Describe());
        }

        [Fact]
        public void MediationTestReachesTheAdSdkAndTestMenuOffHidesTheMenuForTheRun()
        {
            Player p = Start();
            Page(p, 1);
            List<string> log = new List<string>();
            // The log hook is swapped to capture lines and is restored in finally, so later tests
            // keep their logging even if the click throws.
            Action<LogType, string> before = Debug.onLog;
            Debug.onLog = (type, line) => log.Add(line);
            try { p.Gui("Mediation Test"); }
            finally { Debug.onLog = before; }
            Assert.Contains("Heyzap stand-in: mediation test suite shown", log);

            // TEST MENU OFF hides the menu for the rest of the run: two F1 presses below turn
            // debugMode back on, yet nothing is drawn.
            p.Gui("TEST MENU OFF");
            p.Frames(1);
            Assert.Empty(GUI.drawn);
            p.Key("f1");
            p.Key("f1");
            Assert.True(Global.debugMode);
            Assert.Empty(GUI.drawn);
        }

        [Fact]
        public void ResetRestartsTheRoundAndGoesBackToPageZero()
        {
            Player p = Match();
            // Four more seconds end the countdown and the round is playing.
            p.Seconds(4);
            Assert.Equal(GS.EGS_PLAYING, G.gameState);
            Vector3 start = G.ball.transform.position;
            // The ball is moved away so that its return to the start position after RESET can be
            // seen.
            G.ball.transform.position = start + new Vector3(3, -2, 0);
            Page(p, 2);
            p.Gui("RESET");
            // RESET acts at once: the intro restarts, the ball is back at its start position, and
            // it is held kinematic.
            Assert.Equal(GS.EGS_INTRO, G.gameState);
            Assert.Equal(start, G.ball.transform.position);
            Assert.True(G.ball.GetComponent<Rigidbody>().isKinematic);
            p.Frames(1);
            // After RESET the menu shows page 0 again.
            Assert.Equal("OPT 0", Drawn());
        }

        [Fact]
        public void GameStepsTheModeAndWrapsGoalsTogglesAndBoxesCountToThreeAndWrap()
        {
            Player p = Match();
            Page(p, 2);
            // Each button's label shows the current value, so clicking "GAME: EGM_MULTIPLAYER"
            // switches to survival and restarts the intro.
            p.Gui("GAME: EGM_MULTIPLAYER");
            Assert.Equal(GM.EGM_SURVIVAL, G.gameMode);
            Assert.Equal(GS.EGS_INTRO, G.gameState);
            Page(p, 2);
            p.Gui("GAME: EGM_SURVIVAL");
            Assert.Equal(GM.EGM_MULTIPLAYER, G.gameMode);

            Page(p, 2);
            // Goals are on in a default match.
            Assert.True(G.useGoals);
            p.Gui("GOALS True");
            Assert.False(G.useGoals);
            List<int> boxes = new List<int>();
            // Each click reads the current box count into the label first; starting from 1, four
            // clicks give 2, 3, 0, 1, so the count cycles 0 to 3.
            for (int i = 0; i < 4; i++) { p.Gui("BOXES " + G.useBoxes); boxes.Add(G.useBoxes); }
            Assert.Equal(new[] { 2, 3, 0, 1 }, boxes);
            // The labels show the new values only after a frame.
            p.Frames(1);
            Assert.True(Drawn("GOALS False") && Drawn("BOXES 1"));
        }

        [Fact]
        public void GravityAndBallSpeedSlidersShowOnlyWithABallAndSetPhysicsAndTheBallsCap()
        {
            Player p = Start();
            Page(p, 2);
            // Without a match page 2 has only two sliders and no gravity label; in a match it has
            // four, with gravity and ball speed first.
            Assert.Equal(2, GUI.sliders.Count);
            Assert.DoesNotContain("G:", Drawn());

            p = Match();
            Page(p, 2);
            Assert.Equal(4, GUI.sliders.Count);
            p.Slider(0, -20);
            p.Slider(1, 30);
            p.Frames(1);
            Assert.Equal(-20, Physics.gravity.y);
            // The ball-speed slider sets the cap on the ball's ClampVelocity component.
            Assert.Equal(30, G.ball.GetComponent<ClampVelocity>().maxVelocity);
            Assert.True(Drawn("G:-20") && Drawn("BALLV:30"));
        }

        [Fact]
        public void OutsideTheOldModeTheSlidersSetJumpSpeedAndSpecialRateAndHoldThem()
        {
            Player p = Start();
            // Opening page 2 alone must leave the special build rate unchanged.
            float rate = Settings.sInst.specialBuildScale;
            Page(p, 2);
            Assert.Equal(rate, Settings.sInst.specialBuildScale);
            p.Slider(0, 3);
            p.Slider(1, 0.5f);
            // After two frames the sliders still hold the set values.
            p.Frames(2);
            Assert.Equal(3, Settings.sInst.jumpStrength);
            Assert.Equal(0.5f, Settings.sInst.specialBuildScale);
            Assert.True(Drawn("JUMP SPEED:3") && Drawn("SP Build rate:0.5"));
        }

        [Fact]
        public void InTheOldModeTheSlidersSetAnimationJumpAndHop()
        {
            Player p = Start();
            // Storing multiplayer's value in oldGameMode switches page 2's sliders to the llama's
            // static animation, jump and hop values.
            AimGameManager.oldGameMode = (int)AimGameManager.eGameMode.EGM_MULTIPLAYER;
            Page(p, 2);
            p.Slider(0, 5);
            p.Slider(1, 500);
            p.Slider(2, 50);
            // Sliders 0 to 2 write FRAME_POSE_TRANSITION_TIME, jumpStrength and hopStrength in
            // that order.
            Assert.Equal(new[] { 5f, 500f, 50f }, new[] { LlamaController.FRAME_POSE_TRANSITION_TIME, LlamaController.jumpStrength, LlamaController.hopStrength });
            Assert.True(Drawn("ANIM SPEED:5") && Drawn("JUMP STR:500") && Drawn("HOP STR:50"));
            Assert.False(Drawn("JUMP SPEED:6"));
        }

        [Fact]
        public void PageThreeListsEveryImageLoaderWithItsLoadedState()
        {
            Player p = Start();
            Page(p, 3);
            // After its OPT button, page 3 draws one "L: name  Loaded: state" label per loader
            // (two spaces before Loaded), in the order of ImageLoaderManager.loaders.
            Assert.Equal(ImageLoaderManager.loaders.ConvertAll(l => "L: " + l.name + "  Loaded: " + l.imageLoaded), GUI.drawn.GetRange(1, GUI.drawn.Count - 1));
            Assert.True(Drawn("L: P1Cameo  Loaded: False"));
            // Opening player select loads the P1Cameo image.
            p.Click("Btn2P");
            p.Seconds(1);
            Assert.True(Drawn("L: P1Cameo  Loaded: True"));
        }

        [Fact]
        public void PageFourCallsTheShopAndShowsItsStatusWithTheCoinPackUnpaid()
        {
            // Booting with the server offline leaves the shop uninitialised until the server is
            // turned on and Init is clicked.
            Player p = Start(online: false);
            Page(p, 4);
            Assert.False(IAPManager.instance.isInitialized);
            PlayFab.StandInServer.Online = true;                    // `server on`
            p.Gui("Init");
            Assert.True(IAPManager.instance.isInitialized);
            // Each button is paired with the callStatus it leaves after one frame, and that text
            // is also the last label drawn. For example, 100 Coins takes the balance from 0 to
            // 100, 1000 Coins takes it to 1100, and the unpaid Small Coin Pack adds nothing.
            string[] steps = { "Title Data", "100 Coins", "1000 Coins", "Buy Football", "Small Coin Pack", "IAP Sync" };
            string[] status = { "VIDEO_COIN_REWARD: 150", "current coin balance: 100", "current coin balance: 1100", "item: BALL_FOOTBALL bought", "Purchase not paid", "COIN_PACK_SMALL coins: 1000 0.99 USD" };
            for (int i = 0; i < steps.Length; i++)
            {
                p.Gui(steps[i]);
                p.Frames(1);
                Assert.Equal(status[i], IAPManager.instance.callStatus);
                Assert.Equal(status[i], GUI.drawn[GUI.drawn.Count - 1]);
            }
            Assert.Contains("coins: 1100", p.Describe());
            p.Gui("Unlock all");
            SetupManager s = SetupManager.sInst;
            // Unlock all marks every entry of the items, balls and both arena lists as bought.
            foreach (ItemData[] list in new[] { s.items, s.balls, s.arenas1P, s.arenasMP }) Assert.All(list, i => Assert.True(i.bought));
        }

        [Fact]
        public void PageFourShowsTheServersErrorAndAPaidPackOnlyWhenTheStorePays()
        {
            Player p = Start();
            Page(p, 4);
            // With the server off the purchase fails, and the error text is drawn on the page.
            PlayFab.StandInServer.Online = false;
            p.Gui("Buy Football");
            Assert.NotEqual("item: BALL_FOOTBALL bought", IAPManager.instance.callStatus);
            Assert.True(Drawn(IAPManager.instance.callStatus));
            PlayFab.StandInServer.Online = true;
            // With the store set to pay, the small pack's 1000 coins take the fresh balance from 0
            // to 1000.
            Prime31.IAP.StandInSetPaysForTests(true);
            p.Gui("Small Coin Pack");
            Assert.Equal("Pack bought! Coins now at: 1000", IAPManager.instance.callStatus);
        }

        [Fact]
        public void EveryDebugMenuDrawsScaledToThe640WideLayoutAndTheScaleIsUndoneAfter()
        {
            Player p = Start();
            Page(p, 4);
            // On the default 1280-wide screen, every label on page 4 was drawn under a matrix
            // scaling x and y by 1280/640 = 2.
            Assert.All(GUI.matrices, m => Assert.Equal(new[] { 2f, 2f, 1f }, new[] { m.m00, m.m11, m.m22 }));
            // One matrix is recorded per drawn label.
            Assert.Equal(GUI.drawn.Count, GUI.matrices.Count);

            foreach (int scene in new[] { 1, 2 })
            {
                // Scenes 1 and 2 on a 960x540 screen scale by 960/640 = 1.5.
                p = new Player(Folder(), 960, 540);
                p.Start(scene);
                p.Gui("OPTIONS");
                Assert.True(Drawn("WALLS"));
                Assert.All(GUI.matrices, m => Assert.Equal(new[] { 1.5f, 1.5f }, new[] { m.m00, m.m11 }));
            }

            // The earlier matrix carries a translation of (5, 7), so both the replacement and the
            // restore can be seen.
            Matrix4x4 before = Matrix4x4.TRS(new Vector3(5, 7, 0), Quaternion.identity, Vector3.one);
            GUI.matrix = before;
            Global.OnGUIScale();
            // OnGUIScale replaces the matrix with a pure scale, with translation 0.
            Assert.Equal(new[] { 1.5f, 0f }, new[] { GUI.matrix.m00, GUI.matrix.m03 });
            Global.OnGUIScaleEnd();
            // OnGUIScaleEnd puts back the matrix that was there before, translation included.
            Assert.Equal(new[] { 1f, 5f, 7f }, new[] { GUI.matrix.m00, GUI.matrix.m03, GUI.matrix.m13 });
            // GUI.matrix is static, so it is reset to identity for later tests.
            GUI.matrix = Matrix4x4.identity;
        }
    }
}
