using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

/// <summary>
/// Plays speech as jabber: a start event, a run of jabber syllables paced by a JabberSpeechSetting,
/// then a stop event. One jabber runs per target object; a new one on the same target replaces it.
/// </summary>
public class Jabberer : JalreFen.Singleton<Jabberer>
{
    private class ActiveJabber
    {
        public GameObject m_target;
        public string m_jabberEvent;
        public string m_firstEvent;
        public string m_stopEvent;
        public JabberSpeechSetting m_setting;
        public int m_syllablesLeft;
        public float m_timeToNext;
        public bool m_isFirst = true;
    }

    [SerializeField]
    private JabberSpeechSetting m_standardSetting;
    [SerializeField]
    private JabberSpeechSetting m_standardExternalSetting;
    [SerializeField]
    private JabberSpeechSetting m_shipComputerSetting;
    [SerializeField]
    private JabberSpeechSetting m_yelpSetting;
    [SerializeField]
    private JabberSpeechSetting m_phasmidChampionSetting;
    [SerializeField]
    private JabberSpeechSetting m_phasmidChampionSettingSlow;

    private List<ActiveJabber> m_activeJabbers = new List<ActiveJabber>();

    public JabberSpeechSetting GetStandardSetting()
    {
        return m_standardSetting;
    }

    public JabberSpeechSetting GetStandardExternalSetting()
    {
        return m_standardExternalSetting;
    }

    public JabberSpeechSetting GetShipComputerSetting()
    {
        return m_shipComputerSetting;
    }

    public JabberSpeechSetting GetYelpSetting()
    {
        return m_yelpSetting;
    }

    public JabberSpeechSetting GetPhasmidChampionSetting()
    {
        return m_phasmidChampionSetting;
    }

    public JabberSpeechSetting GetPhasmidChampionSettingSlow()
    {
        return m_phasmidChampionSettingSlow;
    }

    public void StartJabber(string jabberEvent, string startEvent, string stopEvent, GameObject target, JabberSpeechSetting setting)
    {
        Begin(jabberEvent, jabberEvent, startEvent, stopEvent, target, setting);
    }

    /// <summary>
    /// As StartJabber, but the first sound is the yelp event rather than a jabber syllable.
    /// </summary>
    public void StartJabberYelp(string jabberEvent, string startEvent, string yelpEvent, string stopEvent, GameObject target, JabberSpeechSetting setting)
    {
        Begin(jabberEvent, yelpEvent, startEvent, stopEvent, target, setting);
    }

    private void Begin(string jabberEvent, string firstEvent, string startEvent, string stopEvent, GameObject target, JabberSpeechSetting setting)
    {
        for (int i = m_activeJabbers.Count - 1; i >= 0; i--)
        {
            if (m_activeJabbers[i].m_target == target)
            {
                Post(m_activeJabbers[i].m_stopEvent, target);
                m_activeJabbers.RemoveAt(i);
            }
        }

        Post(startEvent, target);

        ActiveJabber jabber = new ActiveJabber();
        jabber.m_target = target;
        jabber.m_jabberEvent = jabberEvent;
        jabber.m_firstEvent = firstEvent;
        jabber.m_stopEvent = stopEvent;
        jabber.m_setting = setting;
        jabber.m_syllablesLeft = setting != null ? Mathf.Max(1, setting.GetSyllables()) : 1;
        jabber.m_timeToNext = setting != null ? setting.GetPacing(true) : 0f;
        m_activeJabbers.Add(jabber);
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        for (int i = m_activeJabbers.Count - 1; i >= 0; i--)
        {
            ActiveJabber jabber = m_activeJabbers[i];
            jabber.m_timeToNext -= dt;
            while (jabber.m_timeToNext <= 0f && jabber.m_syllablesLeft > 0)
            {
                Post(jabber.m_isFirst ? jabber.m_firstEvent : jabber.m_jabberEvent, jabber.m_target);
                jabber.m_isFirst = false;
                jabber.m_syllablesLeft--;
                // Pacing of zero would post every syllable in one frame, so at least a frame passes.
                jabber.m_timeToNext += jabber.m_setting != null ? Mathf.Max(jabber.m_setting.GetPacing(false), dt) : dt;
            }

            if (jabber.m_syllablesLeft == 0)
            {
                Post(jabber.m_stopEvent, jabber.m_target);
                m_activeJabbers.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Posts on the target's audio voice when it has one, otherwise as a plain event. Null or
    /// empty event names are skipped.
    /// </summary>
    private void Post(string eventName, GameObject target)
    {
        if (string.IsNullOrEmpty(eventName))
        {
            return;
        }

        WingroveAudioVoice voice = target != null ? target.GetComponent<WingroveAudioVoice>() : null;
        if (voice != null)
        {
            WingroveRoot.Instance.PostEventGO(eventName, voice.GetAudioVoiceTarget());
        }
        else
        {
            WingroveRoot.Instance.PostEvent(eventName);
        }
    }
}
