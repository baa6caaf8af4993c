/*
 * Each call to EmitParticles emits a fixed burst of m_emitCount particles from the assigned
 * system.
 */
using JalreFen;
using UnityEngine;
using WingroveAudio;

public class ParticleSystemEmitTrigger : MonoBehaviour
{
    [SerializeField]
    private int m_emitCount = 1;

    [SerializeField]
    private ParticleSystem m_particleSystem;

    public void EmitParticles()
    {
        // Emit spawns the particles immediately, whether or not the system is playing.
        m_particleSystem.Emit(m_emitCount);
    }
}
