/*
 * Inspector values that BallManager reads for the ball's bounciness and scale, and for the
 * ping-pong special's duration and speed.
 */
using UnityEngine;

public class BallSettings : MonoBehaviour 
{
    public float maxSpeed;
    public float ballBounciness = 0.6f;
    public float ballScale = 0.72f;
    public float pingPongDuration = 3;
    public float pingPongBallSpeed = 15;
}
