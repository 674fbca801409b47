// Scene 2, the neck test scene (issue 8): dragging the heads, the balls and GameManagerNecker's debug menu.
using System;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class NeckTestSceneTests
    {
        static LlamaNeck Neck(Player p, string name) { return p.Find(name).GetComponent<LlamaNeck>(); }
        static Vector3 Head(Player p, string neck) { return Neck(p, neck).headNodePhysics.transform.position; }
        static int InPlay(Player p) { return Array.FindAll(new[] { "Ball1", "Ball2", "Ball3" }, b => p.Find(b).activeSelf).Length; }

        [Fact]
        public void MouseOnTheLeftDragsPlayerOnesHeadAndTheBonesFollow()
        {
            Player p = Fresh.Start(2);
            // Player two's head position is saved before any input, so the later check can show
            // that a drag on the left half leaves it exactly where it was.
            Vector3 head2 = Head(p, "Neck2");
            // A press at x 320 and a move to x 356 on the same row must put Neck1's head at
            // exactly (-3.5, 2.5, 0).
            p.Mouse("down", 320, 360);
            p.Mouse("move", 356, 360);
            Assert.Equal(new Vector3(-3.5f, 2.5f, 0), Head(p, "Neck1"));
            // The pointer then moves far to the right, to x 1200, but Neck2 must still not move,
            // because the side of the screen where the press began chooses the neck.
            p.Mouse("move", 1200, 360);
            p.Mouse("up", 1200, 360);
            Assert.Equal(head2, Head(p, "Neck2"));
            // At least one bone in modelNeckParts must have turned away from Quaternion.identity,
            // which shows that the bones follow the dragged head.
            Assert.Contains(Neck(p, "Neck1").modelNeckParts, b => b.transform.localRotation != Quaternion.identity);
        }

        [Fact]
        public void TouchOnTheRightDragsPlayerTwosHeadWithinNeckLength()
        {
            Player p = Fresh.Start(2);
            Vector3 head1 = Head(p, "Neck1");
            // A touch that begins at (960, 360) on the right half and moves up 36 pixels to y 324
            // must put Neck2's head at exactly (4, 2, 0).
            p.Touch(0, TouchPhase.Began, 960, 360);
            p.Touch(0, TouchPhase.Moved, 960, 324);
            Assert.Equal(new Vector3(4, 2, 0), Head(p, "Neck2"));
            // Pulling the touch far out to (100, 1000) holds the head at neckLength, to 3 decimal
            // places, and keeps its x below 4.
            p.Touch(0, TouchPhase.Moved, 100, 1000);
            p.Touch(0, TouchPhase.Ended, 100, 1000);
            Assert.Equal(Neck(p, "Neck2").neckLength, NeckTestScene.Reach(Neck(p, "Neck2")), 3);
            Assert.True(Head(p, "Neck2").x < 4);
            Assert.Equal(head1, Head(p, "Neck1"));

            // Two fingers, one a side: the left one lifts, and the right one still drags player two.
            Touch left = new Touch { fingerId = 0, phase = TouchPhase.Began, position = new Vector2(320, 360) };
            Touch right = new Touch { fingerId = 1, phase = TouchPhase.Began, position = new Vector2(960, 360) };
            // Two frames are fed in order: both fingers down, then the left finger Ended while the
            // right one is Stationary.
            Input.SetTouches(left, right);
            p.Frames(1);
            left.phase = TouchPhase.Ended;
            right.phase = TouchPhase.Stationary;
            Input.SetTouches(left, right);
            p.Frames(1);
            // The head is read after the left finger has lifted, so the NotEqual below can only
            // come from the right finger's move.
            Vector3 head2 = Head(p, "Neck2");
            right.phase = TouchPhase.Moved;
            right.position = new Vector2(960, 324);
            // Only the right touch is passed here, so the frame no longer has the left finger at
            // all.
            Input.SetTouches(right);
            p.Frames(1);
            Assert.Equal(head1, Head(p, "Neck1"));
            Assert.NotEqual(head2, Head(p, "Neck2"));
        }

        [Fact]
        public void ResetDropsTheBallsInPlay()
        {
            Player p = Fresh.Start(2);
            // Ball1 is moved to local (6, 0.2, 0); RESET must drop it back at y 5 with x between
            // -1 and 1.
            p.Find("Ball1").transform.localPosition = new Vector3(6, 0.2f, 0);
            p.Gui("RESET");
            Assert.Equal(5, p.Find("Ball1").transform.localPosition.y);
            Assert.InRange(p.Find("Ball1").transform.localPosition.x, -1, 1);
        }

        [Fact]
        public void BallsCyclesHowManyBallsAreInPlay()
        {
            Player p = Fresh.Start(2);
            // The scene starts with one ball in play, and each BALLS press steps the count 1 → 2 →
            // 3, then wraps back to 1.
            Assert.Equal(1, InPlay(p));
            p.Gui("BALLS");
            Assert.Equal(2, InPlay(p));
            p.Gui("BALLS");
            Assert.Equal(3, InPlay(p));
            p.Gui("BALLS");
            Assert.Equal(1, InPlay(p));
        }

        [Fact]
        public void OptionsTogglesWallsAndNetAndSetsGravityAndEveryBallsSpeed()
        {
            Player p = Fresh.Start(2);
            p.Gui("OPTIONS");
            // The labels are read from GUI.drawn after trimming, so padding around WALLS and NET
            // doesn't matter.
            Assert.Contains(GUI.drawn, s => s.Trim() == "WALLS");
            Assert.Contains(GUI.drawn, s => s.Trim() == "NET");
            p.Slider(0, -5);
            p.Slider(1, 60);
            Assert.Equal(-5, Physics.gravity.y);
            // All three balls get maxVelocity 60, including Ball2 and Ball3, which are inactive at
            // the start.
            Assert.All(new[] { "Ball1", "Ball2", "Ball3" }, b => Assert.Equal(60, p.Find(b).GetComponent<ClampVelocity>().maxVelocity));
            // One press each of WALLS and NET turns its object off.
            p.Gui("WALLS");
            p.Gui("NET");
            Assert.False(p.Find("Walls").activeSelf);
            Assert.False(p.Find("Net").activeSelf);
        }

        [Fact]
        public void NextModeLoadsTheNextScene()
        {
            Player p = Fresh.Start(2);
            p.Gui("NEXT MODE");
            // NEXT MODE must leave level 0 loaded.
            Assert.Equal(0, Engine.loadedLevel);
        }
    }
}
