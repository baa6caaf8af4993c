/*
 * Stops and clears the assigned particle system on Start, then plays it again, child systems
 * included, each time EmitSpores is called.
 */
using JalreFen;
using UnityEngine;
using WingroveAudio;

public class PhasmidQueenEmitSporesTrigger : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem m_particleSystem;

    void Start()
    {
        // The true argument also stops and clears the child systems, so no spores show until
        // EmitSpores runs.
        m_particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    public void EmitSpores()
    {
        m_particleSystem.Play(true);
    }
}
