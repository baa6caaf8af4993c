/*
 * Each frame it sums and clears the radiation damage every crew member took, turns that into a
 * per-second rate, and posts audio cues. It posts one cue when radiation starts, picked by the
 * high threshold, and one when it stops, with periodic low or high reminders while it continues.
 * One shared timer spaces all cues apart.
 */
using UnityEngine;
using WingroveAudio;

/// <summary>
/// This script is responsible for playing audio effects related to crew radiation damage
/// </summary>
public class RadiationAudioController : MonoBehaviour 
{
    [SerializeField]
    private     float   m_lowThreshold = 0.5f;
    [SerializeField]
    private     float   m_highThreshold = 2.0f;
    [SerializeField]
    private     float   m_audioRepeatDelay = 4.0f;
    [SerializeField]
    private     float   m_audioRepeatDelayInfrequent = 4.0f;
    private     float   m_previous;
    private     float   m_timeSinceAudio;

    private void Update()
    {
        // Frames with no elapsed time are skipped entirely, which also keeps the division below
        // from using zero.
        if ( Time.deltaTime > 0.0f )
        {
            m_timeSinceAudio += Time.fixedDeltaTime;

            float radiationTotal = 0.0f;

            foreach ( var crew in ContextControl.Instance.GetCrewSpawner().GetAllCrew() )
            {
                // The per-crew totals are cleared every frame, even while the delay blocks audio,
                // so only the latest frame's damage counts.
                radiationTotal += crew.GetHealthState().GetAndClearFrameRadiationDamage();
            }
            if ( m_timeSinceAudio > m_audioRepeatDelay )
            {
                // Damage over frame time gives a rate; for example, 0.1 damage in a 0.05 second
                // frame is 2 per second.
                float thisFrame = radiationTotal / Time.deltaTime;

                if ( thisFrame > 0.0f && m_previous == 0.0f )
                {
                    if ( thisFrame > m_highThreshold )
                    { 
                        WingroveRoot.Instance.PostEvent("RADIATIUON_UP_HIGH");
                    }
                    else
                    {
                        WingroveRoot.Instance.PostEvent("RADIATION_UP");
                    }
                    m_timeSinceAudio = 0.0f;
                    // m_previous changes only on start and stop cues, so it records whether
                    // radiation was last announced as on or off.
                    m_previous = thisFrame;
                }
                else if (thisFrame == 0.0f && m_previous > 0.0f )
                {
                    WingroveRoot.Instance.PostEvent("RADIATION_DOWN");
                    m_timeSinceAudio = 0.0f;
                    m_previous = thisFrame;
                }
                else if ( m_timeSinceAudio > m_audioRepeatDelayInfrequent)
                {
                    if (thisFrame > m_highThreshold)
                    {
                        WingroveRoot.Instance.PostEvent("RADIATION_HIGH");
                        m_timeSinceAudio = 0.0f;
                    }
                    else
                    if ( thisFrame > m_lowThreshold )
                    {
                        WingroveRoot.Instance.PostEvent("RADIATION_LOW");
                        m_timeSinceAudio = 0.0f;
                    }
                }
            }
        }
    }

}
