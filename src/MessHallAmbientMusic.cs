/*
 * Keeps mess hall music playing through WingroveAudio and drives a global filter from the distance
 * between two transforms. Each frame, Update checks the music group found in Start and, when
 * nothing in it is playing, posts a new cue chosen by m_count and the outcome flags. The outcome
 * setters only latch flags, which DoSelectedTone reads on every restart. Start must run before
 * Update, which uses the group it looks up.
 */
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

public class MessHallAmbientMusic : MonoBehaviour
{
    [SerializeField]
    [AudioEventName]
    private string[] m_musicEventNameStandard;

    [SerializeField]
    [AudioEventName]
    private string[] m_musicEventNameDowner;

    [SerializeField]
    [AudioEventName]
    private string[] m_musicEventNamePositive;

    [SerializeField]
    [AudioEventName]
    private string[] m_musicEventNameNeutral;

    [SerializeField]
    [AudioEventName]
    private string m_endEvent;

    [SerializeField]
    private WingroveAudioVoice m_audioVoice;

    [SerializeField]
    private float m_filterDistanceMin;
    [SerializeField]
    private float m_filterDistanceMax;

    [SerializeField]
    private Transform m_filterObjectA;
    [SerializeField]
    private Transform m_filterObjectB;

    /// <summary>
    /// Found by Start through a fixed child path under the WingroveRoot, then polled every frame to
    /// see whether any music is playing.
    /// </summary>
    private WingroveGroupInformation m_musicGroupInfo;

    /// <summary>
    /// Number of restarts so far; it picks the phase in Update: 0 and 1 use the selected tone, 2 is
    /// a coin flip, 3 and above use the standard pool.
    /// </summary>
    private int m_count;

    /// <summary>
    /// These flags are set by the public setters and never cleared here, so the first outcome
    /// reported stays in effect.
    /// </summary>
    private bool m_wasNeutralOutcome;

    private bool m_wasNegativeOutcome;

    private bool m_wasPositiveOutcome;

    public void SetNeutralOutcome()
    {
        m_wasNeutralOutcome = true;
    }

    public void SetPositiveOutcome()
    {
        m_wasPositiveOutcome = true;
    }

    public void SetNegativeOutcome()
    {
        m_wasNegativeOutcome = true;
    }


    // Use this for initialization
    void Start ()
    {
        //set up
        GameObject audioRootObj = ((WingroveRoot.Instance as UnityEngine.Component).transform.Find("MainMixer").Find("MusicMixer").Find("Soundtrack").Find("BattlestationMessHall").gameObject);
        m_musicGroupInfo = audioRootObj.GetComponent<WingroveGroupInformation>();
    }

    private void OnDisable()
    {
        // Posts the end event to the same voice target the music cues use.
        WingroveRoot.Instance.PostEventGO(m_endEvent, m_audioVoice.GetAudioVoiceTarget());
    }

    private void DoFrom(string[] eventNames, List<ActiveCue> cuesOut )
    {
        // The int overload of Random.Range excludes its maximum, so the index is in 0..Length-1;
        // with an empty array the index is 0, and reading it throws.
        WingroveRoot.Instance.PostEventGO(eventNames[UnityEngine.Random.Range(0, eventNames.Length)], m_audioVoice.GetAudioVoiceTarget(), cuesOut);
    }

    private void DoSelectedTone(List<ActiveCue> cuesOut)
    {
        // Positive wins over negative, and negative wins over neutral; with no flag set, the
        // standard pool is used.
        if (m_wasPositiveOutcome)
        {
            DoFrom(m_musicEventNamePositive, cuesOut);
            return;
        }
        if (m_wasNegativeOutcome)
        {
            DoFrom(m_musicEventNameDowner, cuesOut);
            return;
        }
        if (m_wasNeutralOutcome)
        {
            DoFrom(m_musicEventNameNeutral, cuesOut);
            return;
        }

        DoFrom(m_musicEventNameStandard, cuesOut);
    }
    
    private void Update()
    {
        // constant, but play the music when it's not playing
        if (!m_musicGroupInfo.IsAnyPlaying())
        {
            List<ActiveCue> cues = new List<ActiveCue>();

            if (m_count < 2)
            {
                DoSelectedTone(cues);

                foreach (ActiveCue cue in cues)
                {
                    if (cue != null)
                    {
                        // Moves each new cue to a random point between 20% and 50% of its length.
                        cue.SetTimeNormalised(UnityEngine.Random.Range(0.2f, 0.5f));
                    }
                }
            }
            else
            {
                if (m_count < 3)
                {
                    // Random.Range(0, 2) returns 0 or 1, so each branch has even odds.
                    if (UnityEngine.Random.Range(0, 2) == 1)
                    {
                        DoFrom(m_musicEventNameStandard, cues);
                    }
                    else
                    {
                        DoSelectedTone(cues);
                    }
                }
                else
                {
                    DoFrom(m_musicEventNameStandard, cues);
                }
            }

            // Counts only restarts, not frames, so the phases advance once per cue.
            m_count++;
        }

        // update system filter here
        Vector3 diff = m_filterObjectA.position - m_filterObjectB.position;
        float dist = diff.magnitude;

        // InverseLerp clamps to 0..1, so the value runs from 1 at or below the minimum distance to
        // 0 at or beyond the maximum; with min 2, max 10 and a distance of 4, it gives 0.25, and
        // the value sent is 0.75.
        float distanceValue = 1.0f - Mathf.InverseLerp(m_filterDistanceMin, m_filterDistanceMax, dist);

        WingroveRoot.Instance.SetParameterGlobal(AudioNames.MusicAudioEvents.GlobalParameters.CacheVal_BattlestationFilter(),
                                                        distanceValue);
    }
}
