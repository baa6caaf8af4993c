using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Decides what each crew member is saying. A request from a template picks one of its texts; it
/// replaces the speaker's current line unless that line has a higher priority, and the template
/// cannot fire again until its cooldown has passed.
/// </summary>
public class SpeechPrioritiser : JalreFen.Singleton<SpeechPrioritiser>
{
    public class SpeechRequestTemplate
    {
        private string[] m_namedTexts;
        private int m_priority;
        private float m_cooldown;
        private float m_lastFiredTime = float.NegativeInfinity;

        public SpeechRequestTemplate(string[] namedTexts, int priority, float cooldown)
        {
            m_namedTexts = namedTexts;
            m_priority = priority;
            m_cooldown = cooldown;
        }

        public int GetPriority()
        {
            return m_priority;
        }

        public string GetRandomNamedText()
        {
            return m_namedTexts[Random.Range(0, m_namedTexts.Length)];
        }

        /// <summary>
        /// The templates are static and outlive a run; a time fired later than now is from an earlier
        /// run of the clock and does not hold this one back.
        /// </summary>
        public bool IsCoolingDown(float time)
        {
            return time >= m_lastFiredTime && time - m_lastFiredTime < m_cooldown;
        }

        public void SetFired(float time)
        {
            m_lastFiredTime = time;
        }
    }

    public class SpeechRequestActive
    {
        private ProcessedLanguageData.ProcessedString m_text;
        private int m_priority;
        private bool m_isYelp;
        private float m_timeRemaining;

        public SpeechRequestActive(ProcessedLanguageData.ProcessedString text, int priority, bool isYelp, float duration)
        {
            m_text = text;
            m_priority = priority;
            m_isYelp = isYelp;
            m_timeRemaining = duration;
        }

        public ProcessedLanguageData.ProcessedString GetText()
        {
            return m_text;
        }

        public bool IsYelp()
        {
            return m_isYelp;
        }

        public int GetPriority()
        {
            return m_priority;
        }

        public bool Tick(float deltaTime)
        {
            m_timeRemaining -= deltaTime;
            return m_timeRemaining > 0f;
        }
    }

    [SerializeField]
    private float m_speechDuration = 3f;
    [SerializeField]
    private float m_yelpDuration = 1.5f;

    private Dictionary<CrewMemberData, SpeechRequestActive> m_currentSpeech = new Dictionary<CrewMemberData, SpeechRequestActive>();
    private List<CrewMemberData> m_finished = new List<CrewMemberData>();

    public void RequestNewSpeech(SpeechRequestTemplate template, CharacterAvatar speaker, params ProcessedLanguageData.ProcessedString[] insertText)
    {
        DoRequest(template, speaker, null, insertText, false);
    }

    /// <summary>
    /// insertName's first name goes in as the first substitution, ahead of insertText.
    /// </summary>
    public void RequestNewSpeech(SpeechRequestTemplate template, CharacterAvatar speaker, CharacterAvatar insertName, ProcessedLanguageData.ProcessedString[] insertText)
    {
        DoRequest(template, speaker, insertName, insertText, false);
    }

    public void RequestNewSpeechYelp(SpeechRequestTemplate template, CharacterAvatar speaker)
    {
        DoRequest(template, speaker, null, null, true);
    }

    /// <summary>
    /// The line this crew member is saying now, or null.
    /// </summary>
    public SpeechRequestActive GetCurrentSpeechFor(CrewMemberData crewMember)
    {
        SpeechRequestActive active = null;
        m_currentSpeech.TryGetValue(crewMember, out active);
        return active;
    }

    private void DoRequest(SpeechRequestTemplate template, CharacterAvatar speaker, CharacterAvatar insertName, ProcessedLanguageData.ProcessedString[] insertText, bool isYelp)
    {
        if (template == null || speaker == null)
        {
            return;
        }

        float time = Time.time;
        if (template.IsCoolingDown(time))
        {
            return;
        }

        CrewMemberData crewMember = speaker.GetCrewMemberData();
        SpeechRequestActive current = GetCurrentSpeechFor(crewMember);
        if (current != null && current.GetPriority() > template.GetPriority())
        {
            return;
        }

        // Null substitutions are dropped, so {insertText} with a null entry reads as no text.
        List<ProcessedLanguageData.ProcessedString> substitutions = new List<ProcessedLanguageData.ProcessedString>();
        if (insertName != null)
        {
            substitutions.Add(insertName.GetCrewMemberData().GetFirstName());
        }
        if (insertText != null)
        {
            foreach (ProcessedLanguageData.ProcessedString s in insertText)
            {
                if (s != null)
                {
                    substitutions.Add(s);
                }
            }
        }

        ProcessedLanguageData.ProcessedString text = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(template.GetRandomNamedText()).GetProcessed(substitutions.ToArray());

        template.SetFired(time);
        m_currentSpeech[crewMember] = new SpeechRequestActive(text, template.GetPriority(), isYelp, isYelp ? m_yelpDuration : m_speechDuration);
    }

    private void Update()
    {
        m_finished.Clear();
        foreach (KeyValuePair<CrewMemberData, SpeechRequestActive> pair in m_currentSpeech)
        {
            if (!pair.Value.Tick(Time.deltaTime))
            {
                m_finished.Add(pair.Key);
            }
        }
        foreach (CrewMemberData crewMember in m_finished)
        {
            m_currentSpeech.Remove(crewMember);
        }
    }
}
