/*
 * Plays the briefing room computer chatter in random bursts. Each burst has a few bleeps at a
 * fixed spacing, followed by a random pause. Update counts m_timer down. When it runs out with no
 * bleeps left, it picks a new bleep count, a pause and a spacing. Otherwise it plays one bleep and
 * waits one spacing.
 */
using UnityEngine;
using WingroveAudio;

public class BriefingRoomAmbientBleeps : MonoBehaviour
{
    [SerializeField]
    private float m_betweenTimingMin = 0.4f;
    [SerializeField]
    private float m_betweenTimingMax = 0.4f;
    [SerializeField]
    private int m_minBleeps = 3;
    [SerializeField]
    private int m_maxBleeps = 7;
    [SerializeField]
    private float m_postBleepTimeMin = 1.5f;
    [SerializeField]
    private float m_postBleepTimeMax = 3.0f;

    [SerializeField]
    private WingroveAudioVoice m_audioVoice;

    /// <summary>
    /// All three fields start at zero, so the first frame sets up a burst, and the first bleep
    /// comes after the pause.
    /// </summary>
    private int m_bleepsToDo;
    private float m_fixedBleepLength;
    private float m_timer;

    private void Update()
    {
        m_timer -= Time.deltaTime;
        if (m_timer < 0)
        {
            if (m_bleepsToDo == 0)
            {
                // The integer Random.Range leaves out its maximum, so the defaults 3 and 7 give 3
                // to 6 bleeps.
                m_bleepsToDo = Random.Range(m_minBleeps, m_maxBleeps);
                m_timer = Random.Range(m_postBleepTimeMin, m_postBleepTimeMax);
                // One spacing is picked for the whole burst. With the default 0.4 and 0.4 it is
                // always 0.4 s.
                m_fixedBleepLength = Random.Range(m_betweenTimingMin, m_betweenTimingMax);
            }
            else
            {
                --m_bleepsToDo;
                // After the last bleep the count is 0, so the next expiry starts a new pause
                // instead of playing another bleep.
                m_timer = m_fixedBleepLength;
                WingroveRoot.Instance.PostEventGO("SHIPCOMPUTER_JABBER_BRIEFINGROOM", m_audioVoice.GetAudioVoiceTarget());
            }
        }
    }
}
