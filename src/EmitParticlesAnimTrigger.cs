/*
 * Keeps a particle system's emission off from Start until an animation event or other caller
 * invokes EmitParticles, which enables emission and plays the system.
 */
using UnityEngine;

public class EmitParticlesAnimTrigger : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem m_particles;

    private ParticleSystem.EmissionModule m_particleEmission;

    private void Start()
    {
        m_particleEmission = m_particles.emission;
        m_particleEmission.enabled = false;
    }

    public void EmitParticles()
    {
        m_particleEmission.enabled = true;
        m_particles.Play();
    }
}
