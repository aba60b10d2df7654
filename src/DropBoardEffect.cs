/*
 * Exposes one call that starts the assigned particle system.
 */
using UnityEngine;

public class DropBoardEffect : MonoBehaviour {
    public ParticleSystem particle;
    
    public void PlayEffect()
    {
        particle.Play();
    }
}
