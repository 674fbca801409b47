// Scene 1, the llama test scene (issue 8): GameManager's debug menu and the llamas' two-key controls.
using System;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Loads scene 1 with Fresh.Start(1) and drives its OPTIONS, RESET and NEXT MODE debug buttons
    /// and each llama's two keys. State reads LlamaController's private state field through
    /// Kit.GetField, and Body gives the Rigidbody whose velocity the tests compare. A tap kicks,
    /// holding a key past KEY_HELD_TIME charges, holding both keys double-charges, releasing jumps,
    /// and keys are ignored while the llama is in the air.
    /// </summary>
    public class LlamaTestSceneTests
    {
        /// <summary>
        /// The private enum field is read by reflection and compared by its name.
        /// </summary>
        static string State(Player p, string llama) { return Kit.GetField(p.Find(llama).GetComponent<LlamaController>(), "state").ToString(); }
        static Rigidbody Body(Player p, string name) { return p.Find(name).GetComponent<Rigidbody>(); }

        [Fact]
        public void StartsWithWallsOnNetOffAndStartGravity()
        {
            Player p = Fresh.Start(1);
            Assert.True(p.Find("Walls").activeSelf);
            Assert.False(p.Find("Net").activeSelf);
            Assert.Equal(GameManager.sInst.startGravity, Physics.gravity.y);
        }

        [Fact]
        public void ResetStopsAndDropsTheBallAndResetsTheLlamas()
        {
            Player p = Fresh.Start(1);
            p.Gui("OPTIONS");
            // Slider 1 is the ball-speed cap, set here to 100.
            p.Slider(1, 100);
            Body(p, "Ball").velocity = new Vector3(20, -30, 0);
            p.Find("Ball").transform.localPosition = new Vector3(8, 0.5f, 0);
            // A short press and release of P1's left key before the reset.
            p.Press("P1_L"); p.Seconds(0.3f); p.Release("P1_L"); p.Frames(1);
            p.Find("Llama1").transform.rotation = Quaternion.Euler(0, 0, 30);
            p.Gui("RESET");
            Vector3 ball = p.Find("Ball").transform.localPosition;
            // RESET drops the ball from height 5 at an x between -5 and 5 with almost no speed.
            Assert.Equal(5, ball.y);
            Assert.InRange(ball.x, -5, 5);
            Assert.True(Body(p, "Ball").velocity.magnitude <= 1);
            // RESET puts Llama1 back at (-4, 0.5, 0), upright and still.
            Assert.Equal(new Vector3(-4, 0.5f, 0), p.Find("Llama1").transform.position);
            Assert.Equal(0, p.Find("Llama1").transform.eulerAngles.z, 3);
            Assert.Equal(Vector3.zero, Body(p, "Llama1").velocity);
        }

        [Fact]
        public void OptionsTogglesWallsAndNetAndSetsTheSliders()
        {
            Player p = Fresh.Start(1);
            p.Gui("OPTIONS");
            // The sliders follow this label order: gravity, ball speed, animation speed, jump
            // strength and hop strength, which are sliders 0 to 4 below.
            foreach (string label in new[] { "WALLS", "NET", "G:-20", "BALLV:", "ANIM SPEED:2", "JUMP STR:300", "HOP STR:100" })
                Assert.Contains(GUI.drawn, s => s.Trim().StartsWith(label));
            p.Gui("WALLS");
            p.Gui("NET");
            Assert.False(p.Find("Walls").activeSelf);
            Assert.True(p.Find("Net").activeSelf);
            p.Slider(0, -30); p.Slider(1, 50); p.Slider(2, 5); p.Slider(3, 500); p.Slider(4, 50);
            Assert.Equal(-30, Physics.gravity.y);
            Assert.Equal(50, p.Find("Ball").GetComponent<ClampVelocity>().maxVelocity);
            Assert.Equal(new[] { 5f, 500f, 50f }, new[] { LlamaController.FRAME_POSE_TRANSITION_TIME, LlamaController.jumpStrength, LlamaController.hopStrength });
        }

        [Fact]
        public void BallLeavingThePlayAreaResetsTheGame()
        {
            Player p = Fresh.Start(1);
            p.Find("Ball").transform.localPosition = new Vector3(30, -2, 0);
            // Leaving the PlayArea trigger resets the game, which drops the ball from height 5.
            p.Trigger("Ball", "PlayArea", "exit");
            Assert.Equal(5, p.Find("Ball").transform.localPosition.y);
        }

        [Fact]
        public void NextModeStepsThroughTheScenesAndWraps()
        {
            Player p = Fresh.Start(1);
            p.Gui("NEXT MODE");
            // NEXT MODE goes from scene 1 to 2 and then wraps to 0; the frame lets scene 2 start
            // before its button is clicked.
            Assert.Equal(2, Engine.loadedLevel);
            p.Frames(1);
            p.Gui("NEXT MODE");
            Assert.Equal(0, Engine.loadedLevel);
        }

        [Fact]
        public void TapKicksWithAHopThenIdleStateReturnsToIdle()
        {
            Player p = Fresh.Start(1);
            p.Key("P1_L");
            Assert.Equal("ELS_REAR_KICK", State(p, "Llama1"));
            // P1's left key does a rear kick with a hop backward and up.
            Assert.True(Body(p, "Llama1").velocity.x < 0 && Body(p, "Llama1").velocity.y > 0);
            p.Key("P2_L");
            Assert.Equal("ELS_FORWARD_KICK", State(p, "Llama2"));
            // P2's left key is a forward kick, yet it also moves toward -x.
            Assert.True(Body(p, "Llama2").velocity.x < 0, "player 2 faces the other way");
            // After 0.6 s the kick has ended and the llama is idle again.
            p.Seconds(0.6f);
            Assert.Equal("ELS_IDLE", State(p, "Llama1"));
            Assert.Equal("Idle", LlamaTestScene.AnimState(p.Find("Llama1").GetComponent<Animator>()));
        }

        [Fact]
        public void HoldChargesBothKeysDoubleChargeAndReleaseJumps()
        {
            Player p = Fresh.Start(1);
            p.Press("P1_L");
            // At half of KEY_HELD_TIME a held key is still idle; 0.2 s more passes the threshold
            // and the rear charge starts.
            p.Seconds(LlamaController.KEY_HELD_TIME * 0.5f);
            Assert.Equal("ELS_IDLE", State(p, "Llama1"));
            p.Seconds(0.2f);
            Assert.Equal("ELS_REAR_CHARGE", State(p, "Llama1"));
            p.Press("P1_R");
            p.Seconds(0.3f);
            Assert.Equal("ELS_DOUBLE_CHARGE", State(p, "Llama1"));
            Assert.Equal("DoubleBent_Frame", LlamaTestScene.AnimState(p.Find("Llama1").GetComponent<Animator>()));
            // Releasing one key while both are held makes the llama jump with +x and +y speed.
            p.Release("P1_L");
            p.Frames(1);
            Assert.Equal("ELS_FORWARD_CHARGE", State(p, "Llama1"));
            Vector3 jump = Body(p, "Llama1").velocity;
            Assert.True(jump.y > 0 && jump.x > 0);
            // Releasing the other key in the air returns the state to idle and leaves the jump
            // speed unchanged.
            p.Release("P1_R");
            p.Frames(1);
            Assert.Equal("ELS_IDLE", State(p, "Llama1"));
            Assert.Equal(jump, Body(p, "Llama1").velocity);
        }

        [Fact]
        public void InTheAirKeysDoNothingAndTheBodyIsKeptUpright()
        {
            Player p = Fresh.Start(1);
            p.Gui("OPTIONS");
            // Slider 3 raises jump strength to 1000, so the llama stays in the air for the checks
            // below.
            p.Slider(3, 1000);
            p.Press("P1_R"); p.Seconds(0.3f); p.Release("P1_R"); p.Frames(1);
            Vector3 jump = Body(p, "Llama1").velocity;
            // In the air a tap and a held key change neither the state nor the velocity.
            p.Key("P1_L");
            p.Press("P1_R"); p.Seconds(0.3f);
            Assert.Equal("ELS_IDLE", State(p, "Llama1"));
            Assert.Equal(jump, Body(p, "Llama1").velocity);
            p.Release("P1_R");
            // Airborne Llama1 tilted to 40° eases back under 20° within 10 frames, while Llama2 on
            // the floor stays above 30°.
            p.Find("Llama1").transform.rotation = Quaternion.Euler(0, 0, 40);
            p.Find("Llama2").transform.rotation = Quaternion.Euler(0, 180, 40);
            p.Frames(10);
            Assert.InRange(p.Find("Llama1").transform.eulerAngles.z, 0.1f, 20);
            Assert.True(p.Find("Llama2").transform.eulerAngles.z > 30, "on the floor it eases only in frames without a physics step");
            // After two seconds Llama1 has landed, and its keys work again.
            p.Seconds(2);
            p.Key("P1_L");
            Assert.Equal("ELS_REAR_KICK", State(p, "Llama1"));
        }
    }
}
