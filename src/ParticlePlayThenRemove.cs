using UnityEngine;

//Destroys the object once its particle system has finished playing:
public class ParticlePlayThenRemove : MonoBehaviour
{
    private ParticleSystem particles;
    
    void Awake()
    {
        this.particles = this.GetComponent<ParticleSystem>();
        // A looping system never stops playing, so looping is turned off to let Update destroy it.
        this.particles.loop = false;
    }
    
    void Update()
    {
        if (this.particles.isPlaying) 
			return; // not finished
        Destroy (this.gameObject);
    }
}
