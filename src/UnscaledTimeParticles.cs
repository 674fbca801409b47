/*
 * Advances the attached particles by real frame time while the time scale is near zero.
 */
using UnityEngine;

public class UnscaledTimeParticles : MonoBehaviour
{

    private void Update()
    {
        if (Time.timeScale < .01f)
        {
            GetComponent<ParticleSystem>().Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
