/*
 * Caps the attached rigidbody's speed after each frame's updates by rescaling its velocity to
 * maxVelocity, keeping its direction.
 */
using UnityEngine;

public class ClampVelocity : MonoBehaviour
{
    // Used to clamp the rigidbody's velocity
    [System.NonSerialized] public float maxVelocity;
    private Rigidbody rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    void LateUpdate()
    {
        // Squared magnitudes avoid a square root: with maxVelocity 5, any speed whose square
        // exceeds 25 is clamped.
        if(rb.velocity.sqrMagnitude > maxVelocity * maxVelocity)
        {
            rb.velocity = rb.velocity.normalized * maxVelocity;
        }
    }
}
