using UnityEngine;

public class StartParticles : MonoBehaviour
{
    /// <summary>
    /// Requires a ParticleSystem on this object and replays on every enable.
    /// </summary>
    void OnEnable()
    {
        // This will start when the object is active again in case the object is pooled.
        GetComponent<ParticleSystem>().Play();
    }
}
