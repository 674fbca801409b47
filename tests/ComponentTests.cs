// Scene components (issue 9), as the host's scenes place them, in a running scene.
using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.Fresh;

namespace Tests
{
    /// <summary>
    /// Each fact builds its own Player, mostly through Start from Tests.Fresh. It drives the game
    /// with clicks, keys, mouse, collisions, triggers and timed steps, then checks object state.
    /// </summary>
    public class ComponentTests
    {
        /// <summary>
        /// Goes from the main menu into a two-player match. It clicks Btn2P and BtnSelect twice,
        /// waiting between clicks so each screen can change, then waits six seconds so the match is
        /// running. It returns p so calls can chain.
        /// </summary>
        static Player Match(Player p)
        {
            p.Click("Btn2P");
            p.Seconds(2);
            p.Click("BtnSelect");
            p.Seconds(1);
            p.Click("BtnSelect");
            p.Seconds(6);
            return p;
        }

        /// <summary>
        /// The spawned ball's clone name. Lookups, collisions and triggers all address the ball by
        /// this name.
        /// </summary>
        const string B = "BALL_FOOTBALL(Clone)";
        /// <summary>
        /// Finds the object by name through the player and returns its T component, or null if it
        /// has none.
        /// </summary>
        static T C<T>(Player p, string name) where T : Component { return p.Find(name).GetComponent<T>(); }
        /// <summary>
        /// Direction of v in the x-y plane, in degrees counter-clockwise from +x, from -180 to 180.
        /// For example, (1, 1, 0) gives 45 and (-1, 1, 0) gives 135.
        /// </summary>
        static float Angle(Vector3 v) { return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg; }
        /// <summary>
        /// Counts live objects with exactly this name, so a spawned effect can be checked both as
        /// created and as destroyed.
        /// </summary>
        static int Count(string name) { int n = 0; foreach (GameObject go in Engine.LiveObjects()) if (go.name == name) n++; return n; }

        [Fact]
        public void AtFourByThreeTheCameraSitsHigherTheSunTurnsTheCloudsDriftAndTheAimArrowSweeps()
        {
            // A 4:3 screen. The default screen used by Start in the ball-contact fact leaves the
            // camera at 4.5, so 1.73 is the raise this shape adds.
            Player p = new Player(Folder(), 1024, 768);
            p.Start(0);
            Match(p);
            Assert.Equal(4.5f + 1.73f, p.Find("GameCamera").transform.position.y, 3);
            Transform sun = p.Find("Sun").transform;
            RawImage clouds = C<RawImage>(p, "Clouds");
            float z = sun.localEulerAngles.z, x = clouds.uvRect.center.x;
            p.Seconds(1);
            // Adding 360 and taking the remainder folds the change into 0..360, so a turn of -20
            // degrees reads as 340.
            Assert.Equal(340f, (sun.localEulerAngles.z - z + 360) % 360, 1);
            // Over one second the cloud rect's centre moves 0.05 in x, while its width stays 3.
            Assert.Equal(0.05f, clouds.uvRect.center.x - x, 3);
            Assert.Equal(3f, clouds.uvRect.width, 3);

            TargeterController aim = C<TargeterController>(p, "Targeter");
            Assert.False(aim.gameObject.activeSelf);
            Vector3 at = p.Find(B).transform.position;
            aim.StartAngle(45, at);
            // The cast to Vector2 drops the screen point's z (the depth), so only the pixel
            // position is compared with the arrow's anchor.
            Assert.Equal((Vector2)Camera.main.WorldToScreenPoint(at), ((RectTransform)aim.transform).anchoredPosition);
            Assert.Equal(75, aim.transform.rotation.eulerAngles.z, 1);
            // A fill of 60/360 is a 60-degree arc, matching the sweep below of 45 plus or minus
            // 30.
            Assert.Equal(60f / 360, aim.baseRange.GetComponent<Image>().fillAmount, 4);
            int[] sweep = new int[4];
            // Samples are taken before each 30-frame step (half a second, as the effect timing
            // below shows). The arrow starts at 75, swings to 15 and is back at 45 on the way up.
            for (int i = 0; i < 4; i++, p.Frames(30)) sweep[i] = Mathf.RoundToInt(aim.arrowAngle);
            Assert.Equal(new[] { 75, 45, 15, 45 }, sweep);
        }

        [Fact]
        public void TheMenuLogoTakesTheLanguagesSpriteAndTheBannerKeepsItsTexturesShape()
        {
            Player p = Start();
            // The sprite name carries the language as a suffix.
            Assert.Equal("MAINMENU_LOGO_English", C<Image>(p, "MenuLogo").sprite.name);
            PreserveAspect banner = C<PreserveAspect>(p, "MenuBanner");
            banner.transform.localScale = new Vector3(1, 0.5f, 1);
            banner.PreserveImageAspect();
            // With y held at 0.5, x becomes 2, so x over y is 4.
            Assert.Equal(new Vector3(2, 0.5f, 1), banner.transform.localScale);
        }

        [Fact]
        public void BallContactsSpawnShortLivedEffectsAndASaveSlidesItsReportInAndOut()
        {
            Player p = Match(Start());
            Assert.Equal(4.5f, p.Find("GameCamera").transform.position.y, 3);
            // Posts spark only on a hard hit along the contact normal; the spark is gone once played.
            p.Collide(B, "GoalPost0", new Vector3(0, -8, 0));
            // The first contact, -8 in y, is faster than the second, -4 in x, yet only the second
            // spawns the spark.
            Assert.Equal(0, Count("FX_Kick(Clone)"));
            p.Collide(B, "GoalPost0", new Vector3(-4, 0, 0));
            // The spark appears at the midpoint of the ball's and the post's positions.
            Assert.Equal((p.Find(B).transform.position + p.Find("GoalPost0").transform.position) * 0.5f, p.Find("FX_Kick(Clone)").transform.position);
            p.Seconds(0.5f);
            Assert.Equal(0, Count("FX_Kick(Clone)"));

            BallInTrigger zone = C<BallInTrigger>(p, "SaveZone1");
            p.Trigger("Player1", "SaveZone1");
            // Only the ball sets the zone's flag; a player entering the zone does not.
            Assert.False(zone.__ballInside);
            p.Trigger(B, "SaveZone1");
            Assert.True(zone.__ballInside);
            p.Key("e");
            // Pressing e while the ball is inside the zone plays the impact effect.
            Assert.True(C<ParticleSystem>(p, "FX_MediumImpact(Clone)").isPlaying);
            p.Trigger(B, "SaveZone1", "exit");
            Assert.False(zone.__ballInside);
            ReportController line = C<ReportController>(p, "ReportAux1");
            TextAccessor text = line.GetComponent<TextAccessor>();
            // Leaving the zone after that reports on ReportAux1. The line starts right of its rest
            // spot and reaches x 0 within 0.4 seconds.
            Assert.True(text.text == "Close save!" && line.transform.localPosition.x > 0);
            p.Seconds(0.4f);
            Assert.Equal(0, line.transform.localPosition.x, 3);
            // Queued while shown: it slides out and the newest queued one slides in.
            line.ShowText("A", 5, false);
            line.ShowText("B", 5, false);
            // Neither queued text replaces the shown one at once. A is never shown.
            Assert.Equal("Close save!", text.text);
            p.Seconds(0.4f);
            Assert.Equal("B", text.text);
            p.Seconds(0.4f);
            // With the last argument true, C takes the line at once rather than queueing behind B.
            // Its 0.1-second time then leaves the line inactive and empty half a second later.
            line.ShowText("C", 0.1f, true);
            Assert.Equal("C", text.text);
            p.Seconds(0.5f);
            Assert.True(!line.IsActive() && text.text == "");
            C<ReportController>(p, "ReportAux2").ShowText("X", 1, false);
            p.Frames(9);
            // ReportAux2 is at x -200, to the nearest unit, nine frames after showing, on the
            // other side from ReportAux1.
            Assert.Equal(-200, p.Find("ReportAux2").transform.localPosition.x, 0);
        }

        [Fact]
        public void KickersLaunchTheBallAlongTheirSwingAndTheSpecialFreezeRunsItsEffectOnRealTime()
        {
            Player p = Start();
            // The special's effect stays hidden until released.
            Assert.False(p.Find("SpecialReleaseFX").activeSelf);
            Match(p);
            Kicker k = C<Kicker>(p, "Kicker1");
            Rigidbody ball = p.Find(B).GetComponent<Rigidbody>();
            Vector3 v = ball.velocity;
            p.Trigger("Kicker1", B, "stay");
            // A stay contact while the kicker is idle leaves the ball's velocity as it was.
            Assert.Equal(v, ball.velocity);
            k.StartKick();
            p.Frames(9);
            // Nine frames into a kick the pivot is at 45 degrees about x.
            Assert.Equal(45, k.kickPivot.transform.localEulerAngles.x, 1);
            k.StartKick();
            p.Frames(3);
            p.Trigger("Kicker1", B, "stay");
            // Restarted and only three frames in, the kick launches the ball at 60 degrees from
            // +x, while Kicker2 nine frames in gives 135.
            Assert.Equal(60, Angle(ball.velocity), 1);
            p.Seconds(0.3f);
            // By 0.3 seconds later the kick has ended and the pivot is back at rest.
            Assert.True(!k.kickerActive && k.kickPivot.transform.localRotation == Quaternion.identity);
            C<Kicker>(p, "Kicker2").StartKick();
            p.Frames(9);
            p.Trigger("Kicker2", B, "stay");
            Assert.Equal(135, Angle(ball.velocity), 1);

            p.Key("m");
            p.Press("e");
            p.Seconds(1.2f);
            p.Release("e");
            p.Frames(1);
            ParticleSystem fx = C<ParticleSystem>(p, "SpecialReleaseFX");
            // Holding e for 1.2 seconds after m, then releasing, stops time and shows the effect.
            Assert.True(Time.timeScale == 0 && fx.gameObject.activeSelf);
            float t = fx.time;
            p.Frames(30);
            // Thirty frames advance the effect by half a second although timeScale is 0. The
            // effect runs on real time at 60 frames a second.
            Assert.Equal(0.5f, fx.time - t, 2);
            Assert.True(fx.particleCount > 0 && fx.GetComponent<Renderer>().sortingLayerName == "Foreground");
            p.Seconds(1);
            // A second later time runs again and the effect is hidden.
            Assert.False(Time.timeScale == 0 || fx.gameObject.activeSelf);
        }

        [Fact]
        public void FadesCountsAndLinearAnimationsRunTheirCurvesOverTheirTime()
        {
            Player p = Start();
            p.Seconds(0.6f);
            Image fader = C<Image>(p, "Fader");
            Assert.False(fader.gameObject.activeSelf);
            UIFader.SetFader(true);
            p.Frames(15);
            // Fifteen frames is half the fade, so alpha is 0.5 and the full fade takes half a
            // second.
            Assert.Equal(0.5f, fader.color.a, 2);
            p.Frames(16);
            Assert.True(UIFader.IsFinished() && fader.gameObject.activeSelf && fader.color.a == 1);
            UIFader.SetFader(false);
            p.Seconds(0.6f);
            Assert.True(!fader.gameObject.activeSelf && UIFader.IsFinished());
            UIFader.SetFader(false, 0, 1f, true);
            p.Seconds(0.6f);
            // With these arguments the fade out is still running at 0.6 seconds and ends before
            // 1.1.
            Assert.True(fader.gameObject.activeSelf && !UIFader.IsFinished());
            p.Seconds(0.5f);
            Assert.True(!fader.gameObject.activeSelf && UIFader.IsFinished());

            NumberText coins = C<NumberText>(p, "CoinsText");
            TextAccessor shown = coins.GetComponent<TextAccessor>();
            coins.SetNumber(100, 1f);
            p.Frames(20);
            // Twenty frames is a third of the second, and 33 is a third of 100.
            Assert.Equal("33", shown.text);
            coins.SetNumber(10);
            p.Frames(30);
            // Retargeting to 10 mid-count turns the count downward; 30 frames later it reads 21.
            Assert.Equal("21", shown.text);
            p.Seconds(1);
            // On reaching its target the counter disables itself.
            Assert.True(shown.text == "10" && !coins.enabled);
            coins.SetNumber(7, true);
            // The true flag shows the number at once, with no count.
            Assert.Equal("7", shown.text);

            p.Click("BtnSettings");
            LinearAnimator dark = C<LinearAnimator>(p, "MenuDarkener");
            AlphaAccessor alpha = dark.GetComponent<AlphaAccessor>();
            p.Frames(14);
            Assert.Equal(0.5f, alpha.alpha, 2);
            p.Frames(16);
            // When done, the alpha is 1, no animation is active and the current animation time
            // reads -1.
            Assert.True(alpha.alpha == 1 && dark.AnimationsActive() == 0 && dark.GetCurrentAnimTime() == -1);
            dark.StartAnimator(1, LinearAnimator.eAnimateAxis.EAA_SCALE, 1);
            p.Frames(30);
            Vector3 s = dark.transform.localScale;
            Assert.True(s.x == s.y && s.y == s.z);
            // Thirty frames into the scale animation the scale is a uniform 0.5.
            Assert.Equal(0.5f, s.x, 3);
            dark.Finish(1);
            p.Frames(1);
            // Finish jumps to the end, which for this animation is a scale of zero, on the next
            // frame.
            Assert.True(dark.transform.localScale == Vector3.zero && dark.AnimationsActive() == 0);
        }

        [Fact]
        public void DraggedHelpSettlesOnTheNearestPageAndSetIndexSnapsToTheClampedPage()
        {
            Player p = Start();
            p.Click("BtnSettings");
            p.Click("BtnHelp");
            ScrollRectSnap snap = C<ScrollRectSnap>(p, "Help");
            snap.SetIndex(2);                                   // from the first page, at rest
            p.Seconds(2);
            // The snap and the help selector agree on the page.
            Assert.True(snap.index == 2 && AimGameManager.sInst.helpSelector.CurrentScreen() == 2);
            Assert.True(p.Drag("HelpPage2", 300, 0));
            p.Seconds(3);
            // A 300-pixel drag to the right from page 2 settles one page back, on 1.
            Assert.True(snap.index == 1 && AimGameManager.sInst.helpSelector.CurrentScreen() == 1);
            snap.SetIndex(5);
            p.Seconds(2);
            // An index past the end clamps to 2, the last page.
            Assert.True(snap.index == 2 && AimGameManager.sInst.helpSelector.CurrentScreen() == 2);
        }

        [Fact]
        public void OnlyTheSelectPageInViewShowsItsModelAndItemTextsAndTakesTouches()
        {
            Player p = Start();
            p.Click("Btn1P");
            p.Seconds(1);
            Assert.True(p.Find("SoloHector/HectorModel").activeSelf && !p.Find("SoloFernando/FernandoModel").activeSelf);
            p.Click("SoloLlamaNext");
            p.Seconds(1.5f);
            // Only the select page in view shows its model.
            Assert.True(!p.Find("SoloHector/HectorModel").activeSelf && p.Find("SoloFernando/FernandoModel").activeSelf);

            Transform items = p.Find("SoloItemsContent").transform;
            PrefabInstantiator cost = items.GetChild(0).Find("Cost").GetComponent<PrefabInstantiator>();
            // The instantiator's clone is parented under its own Cost object.
            Assert.True(cost.obj.transform.parent == cost.transform && cost.obj.name == "CostIndicator(Clone)");
            AlphaAccessor name0 = items.GetChild(0).Find("Name").GetComponent<AlphaAccessor>(), name1 = items.GetChild(1).Find("Name").GetComponent<AlphaAccessor>();
            Touchable drag0 = items.GetChild(0).Find("DragArea").GetComponent<Touchable>(), drag1 = items.GetChild(1).Find("DragArea").GetComponent<Touchable>();
            // Only the item in view has a visible name and a drag area that takes touches.
            Assert.True(name0.alpha == 1 && name1.alpha == 0 && drag0.enabled && !drag1.enabled);
            // Screen point (640, 190) falls on the drag area of the item in view.
            Assert.Contains(drag0.gameObject, Hits(640, 190));
            p.Click("SoloItemsNext");
            p.Frames(5);
            // Five frames after Next, the second name is partway through its fade in.
            Assert.InRange(name1.alpha, 0.01f, 0.99f);
            p.Seconds(1.5f);
            Assert.True(name0.alpha < 0.001f && name1.alpha > 0.999f && !drag0.enabled && drag1.enabled);
            Assert.DoesNotContain(drag0.gameObject, Hits(640, 190));
            Assert.Contains(drag1.gameObject, Hits(640, 190));
        }

        /// <summary>
        /// Returns every UI object under screen point (x, y), found by asking the current
        /// EventSystem to raycast through all its raycasters. The pointer event carries only a
        /// position.
        /// </summary>
        static List<GameObject> Hits(float x, float y)
        {
            List<RaycastResult> hits = new List<RaycastResult>();
            EventSystem.current.RaycastAll(new PointerEventData(null) { position = new Vector2(x, y) }, hits);
            return hits.ConvertAll(h => h.gameObject);
        }

        [Fact]
        public void NeckSegmentsLieMidwayAlongTheLineBetweenTheirJoints()
        {
            Player p = Start(2);
            p.Mouse("down", 320, 360);
            p.Mouse("move", 356, 300);
            Transform seg = p.Find("Neck1Seg1").transform;
            Vector3 a = p.Find("Neck1Mid").transform.position, d = p.Find("Neck1Head").transform.position - a;
            // The segment sits at the midpoint of the Mid and Head joints, with z 0.
            Assert.Equal(new Vector3(a.x + d.x / 2, a.y + d.y / 2, 0), seg.position);
            // The segment's z rotation is the line's angle plus 90, folded into 0..360. For a line
            // at -30 degrees that gives 420 % 360 = 60.
            Assert.Equal((Angle(d) + 90 + 360) % 360, seg.eulerAngles.z, 1);
        }
    }
}
