/*
 * Maps a fire's state onto three particle effects and a start sound. SetState acts only when the
 * state changes: it plays the effect for the new state, stops the other two, and posts FIRE_START
 * only on entering Burning, so repeated calls with the same state do nothing.
 */
using UnityEngine;
using WingroveAudio;

public class FireEffectController : MonoBehaviour 
{
    [SerializeField]
    private ParticleSystem m_smoulderEffect;

    [SerializeField]
    private ParticleSystem m_bigFireEffect;

    [SerializeField]
    private ParticleSystem m_putOutEffect;

    [SerializeField]
    private WingroveAudioVoice m_audioVoice;

    public enum State
    {
        None,
        Smouldering,
        Burning,
        Extinguished
    }

    /// <summary>
    /// Defaults to None, so an initial SetState(None) is skipped and the effects keep their scene
    /// state.
    /// </summary>
    private State m_state;

    public void SetState(State state)
    {
        if (m_state != state)
        {
            m_state = state;

            switch(m_state) {
            case State.None:
                m_smoulderEffect.Stop(true);
                m_bigFireEffect.Stop(true);
                m_putOutEffect.Stop(true);
                break;
            case State.Smouldering:
                m_smoulderEffect.Play(true);
                m_bigFireEffect.Stop(true);
                m_putOutEffect.Stop(true);
                break;
            case State.Burning:
                m_smoulderEffect.Stop(true);
                m_bigFireEffect.Play(true);
                m_putOutEffect.Stop(true);

                WingroveRoot.Instance.PostEventGO("FIRE_START", m_audioVoice.GetAudioVoiceTarget());
                break;
            case State.Extinguished:
                m_smoulderEffect.Stop(true);
                m_bigFireEffect.Stop(true);
                m_putOutEffect.Play(true);
                break;
            }
        }
    }
}
