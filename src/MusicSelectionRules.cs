/*
 * Picks and plays one music cue at a time from the catalogue of MusicSelection rules, driven by
 * named trigger counts. Game state (area hint, hazard level, objectives, difficulty adjust) and
 * public Trigger/Untrigger calls raise or lower counts in m_currentTriggerPoints. RefreshValidity
 * turns those counts, plus silence and mission time, into each rule's canStart/canContinue flags.
 * Update then chooses the best startable rule, waits for that choice to hold for over 3 seconds
 * unless it can interrupt, and posts audio events to stop and start music. Hold and End freeze
 * selection, but only after the triggers and flags have been refreshed.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using WingroveAudio;

public class MusicSelectionRules : JalreFen.Singleton<MusicSelectionRules>
{
    /// <summary>
    /// When set, OnGUI lists every selection with its start flag, or its continue flag for the
    /// current one.
    /// </summary>
    [SerializeField]
    private bool m_debug;
    [SerializeField]
    private MusicSelectionRuleTriggerName m_areaIsHuman;
    [SerializeField]
    private MusicSelectionRuleTriggerName m_areaIsAlien;
    [SerializeField]
    private MusicSelectionRuleTriggerName m_areaIsMysterious;
    [SerializeField]
    private MusicSelectionRuleTriggerName m_areaIsHazardous;
    [SerializeField]
    private MusicSelectionRuleTriggerName m_areaIsSafe;
    [SerializeField]
    private MusicSelectionRuleTriggerName m_onReturnJourneyGood;
    [SerializeField]
    private MusicSelectionRuleTriggerName m_goingBadly;

    /// <summary>
    /// One live entry per catalogue rule, built once in Awake. It carries the flags recomputed by
    /// RefreshValidity.
    /// </summary>
    private List<MusicSelectionLive> m_allMusicSelectionsLive = new List<MusicSelectionLive>();
    private MusicSelectionLive m_currentlyPlaying;
    /// <summary>
    /// Best candidate from the last Update. m_stabilityTimer counts how long the same candidate has
    /// been chosen.
    /// </summary>
    private MusicSelectionLive m_toNextPlayingStable;
    /// <summary>
    /// With m_noRepeats set, a rule is skipped as a candidate while it is the last one started.
    /// </summary>
    private MusicSelectionLive m_lastPlayed;
    private float m_stabilityTimer;
    /// <summary>
    /// Seconds with no current track. It is reset to 0 on every frame that has a track and is
    /// compared with m_silencePreviousRequired.
    /// </summary>
    private float m_timeSinceMusic;
    private List<ActiveTimedTrigger> m_activeTriggers = new List<ActiveTimedTrigger>(16);

    /// <summary>
    /// Count per trigger hash name. A rule treats a trigger as on when its count is above 0, and a
    /// missing key reads as 0 (off).
    /// </summary>
    private Dictionary<string, int> m_currentTriggerPoints = new Dictionary<string, int>(32);

    /// <summary>
    /// Both timers reset when a rule starts. The loopable one also resets on each forced retrigger,
    /// so m_minPlayTime is still measured from the first start.
    /// </summary>
    private float m_beenPlayingFor;
    private float m_beenPlayingForLoopable;

    bool m_internalRuleReturnJourneyCloseToHome;
    bool m_internalRuleHumanArea;
    bool m_internalRuleAlienArea;
    bool m_internalRuleMysteriousArea;
    bool m_internalRuleReturnJourneyGood;
    /// <summary>
    /// The completion and fail stings each fire at most once for this component, and whichever
    /// fires first blocks the other.
    /// </summary>
    bool m_hasPlayedCompleteString;
    bool m_hasPlayedFailSting;

    bool m_internalRuleHazardous;
    bool m_internalRuleSafe;
    bool m_internalRuleStandard;

    bool m_shouldHold;
    /// <summary>
    /// No shown code clears this flag, so after End() Update never selects, stops or retriggers
    /// music again. Hold(false) does undo a hold.
    /// </summary>
    bool m_shouldEnd;

    bool m_internalRuleGoingBadly;

    public void Hold(bool shouldHold)
    {
        m_shouldHold = shouldHold;
    }

    public void End()
    {
        m_shouldEnd = true;
    }

    /// <summary>
    /// Compared with &gt; in Update, so later members outrank earlier ones.
    /// </summary>
    public enum MusicPriority
    {
        LowAmbient,
        NormalAction,
        HighEvent
    }

    private class MusicSelectionLive
    {
        public MusicSelection m_selectionRule;

        public bool m_canStart;
        public bool m_canContinue;
    }

    private class ActiveTimedTrigger
    {
        public MusicSelectionRuleTriggerName m_trigger;
        public float m_timer;
    }

    /// <summary>
    /// Set by every trigger change and at the end of each unheld Update, so RefreshValidity runs on
    /// the next frame.
    /// </summary>
    bool m_shouldRefreshValid;

    public void TriggerHyperjumpStandard()
    {
        WingroveRoot.Instance.PostEvent("MUSIC_HYPERJUMP_STANDARD");
    }

    public void TriggerHyperjumpAlien()
    {
        WingroveRoot.Instance.PostEvent("MUSIC_HYPERJUMP_ALIEN");
    }

    public void TriggerHyperjumpMysterious()
    {
        WingroveRoot.Instance.PostEvent("MUSIC_HYPERJUMP_MYSTERIOUS");
    }

    public void TriggerHyperjumpAction()
    {
        WingroveRoot.Instance.PostEvent("MUSIC_HYPERJUMP_ACTION");
    }

    public void TriggerHyperjumpHazardous()
    {
        WingroveRoot.Instance.PostEvent("MUSIC_HYPERJUMP_HAZARDOUS");
    }

    public void TriggerHyperjumpGood()
    {
        WingroveRoot.Instance.PostEvent("MUSIC_HYPERJUMP_GOOD");
    }

    /// <summary>
    /// Forces the count to exactly 1, and the untrigger below forces it to 0, whatever
    /// Trigger/Untrigger calls came before. Suited to on/off states owned by one source.
    /// </summary>
    public void TriggerNonSymmettrical(MusicSelectionRuleTriggerName triggerName)
    {
        m_currentTriggerPoints[triggerName.GetHashName()] = 1;
        m_shouldRefreshValid = true;
    }

    public void UntriggerNonSymmettrical(MusicSelectionRuleTriggerName triggerName)
    {
        m_currentTriggerPoints[triggerName.GetHashName()] = 0;
        m_shouldRefreshValid = true;
    }

    /// <summary>
    /// Adds 1, so overlapping sources stack. For example, two Trigger calls and one Untrigger leave
    /// a count of 1, and the trigger stays on.
    /// </summary>
    public void Trigger(MusicSelectionRuleTriggerName triggerName)
    {
        int current = 0;
        m_currentTriggerPoints.TryGetValue(triggerName.GetHashName(), out current);
        current++;
        m_currentTriggerPoints[triggerName.GetHashName()] = current;
        m_shouldRefreshValid = true;
    }

    /// <summary>
    /// The trigger counts at once. UpdateInternalRules applies the matching Untrigger after the
    /// time runs out, so each timed call holds its own +1.
    /// </summary>
    public void TriggerTimed(MusicSelectionRuleTriggerName triggerName, float time)
    {
        Trigger(triggerName);
        ActiveTimedTrigger att = new ActiveTimedTrigger();
        att.m_trigger = triggerName;
        att.m_timer = time;
        m_activeTriggers.Add(att);
    }

    /// <summary>
    /// The count can go below 0. From -1, a later Trigger only brings it to 0, which is still off.
    /// </summary>
    public void Untrigger(MusicSelectionRuleTriggerName triggerName)
    {
        int current = 0;
        m_currentTriggerPoints.TryGetValue(triggerName.GetHashName(), out current);
        current--;
        m_currentTriggerPoints[triggerName.GetHashName()] = current;
        m_shouldRefreshValid = true;
    }

    float m_timeInMission;

    /// <summary>
    /// Reads the catalogue once, so rules registered after this Awake never get a live entry.
    /// </summary>
    void Awake()
    {
        foreach(MusicSelection ms in JalreFen.Singleton<MusicSelectionRulesCatalogue>.Instance.GetAllSelections())
        {
            MusicSelectionLive live = new MusicSelectionLive();
            live.m_selectionRule = ms;
            m_allMusicSelectionsLive.Add(live);
        }

        // Each Find result is used directly, so MainMixer/MusicMixer/Soundtrack must exist under
        // the audio root.
        m_musicGroupInfo = WingroveRoot.Instance.transform.Find("MainMixer").Find("MusicMixer").Find("Soundtrack").GetComponent<WingroveGroupInformation>();
    }

    void OnDisable()
    {
        WingroveRoot.Instance.PostEvent("STOP_MUSIC");
    }

    /// <summary>
    /// Turns game state into trigger changes only on transitions, tracked by the m_internalRule
    /// flags, so each state is asserted once and not on every frame.
    /// </summary>
    private void UpdateInternalRules()
    {
        // With no current area, the area and hazard triggers keep whatever state they last had.
        if (AreaManager.Instance.GetCurrentAreaInformation() != null)
        {
            AreaData.AreaMusicTypeHint hint = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetMusicTypeHint();
            // Human, alien and mysterious are mutually exclusive: entering one clears the other
            // two. A hint outside these three leaves all of them unchanged.
            if (hint == AreaData.AreaMusicTypeHint.Human && !m_internalRuleHumanArea)
            {
                m_internalRuleHumanArea = true;
                m_internalRuleMysteriousArea = false;
                m_internalRuleAlienArea = false;
                UntriggerNonSymmettrical(m_areaIsAlien);
                UntriggerNonSymmettrical(m_areaIsMysterious);
                TriggerNonSymmettrical(m_areaIsHuman);
            }
            if (hint == AreaData.AreaMusicTypeHint.Alien && !m_internalRuleAlienArea)
            {
                m_internalRuleHumanArea = false;
                m_internalRuleMysteriousArea = false;
                m_internalRuleAlienArea = true;
                TriggerNonSymmettrical(m_areaIsAlien);
                UntriggerNonSymmettrical(m_areaIsMysterious);
                UntriggerNonSymmettrical(m_areaIsHuman);
            }
            if (hint == AreaData.AreaMusicTypeHint.Mysterious && !m_internalRuleMysteriousArea)
            {
                m_internalRuleHumanArea = false;
                m_internalRuleMysteriousArea = true;
                m_internalRuleAlienArea = false;
                UntriggerNonSymmettrical(m_areaIsAlien);
                TriggerNonSymmettrical(m_areaIsMysterious);
                UntriggerNonSymmettrical(m_areaIsHuman);
            }
            AreaData.AreaMusicTypeHazardous haz = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData().GetHazardousInformation();
            if (haz == AreaData.AreaMusicTypeHazardous.Hazardous && !m_internalRuleHazardous)
            {
                m_internalRuleStandard = false;
                m_internalRuleSafe = false;
                m_internalRuleHazardous = true;
                TriggerNonSymmettrical(m_areaIsHazardous);
                UntriggerNonSymmettrical(m_areaIsSafe);
            }
            if (haz == AreaData.AreaMusicTypeHazardous.Safe && !m_internalRuleSafe)
            {
                m_internalRuleStandard = false;
                m_internalRuleSafe = true;
                m_internalRuleHazardous = false;
                UntriggerNonSymmettrical(m_areaIsHazardous);
                TriggerNonSymmettrical(m_areaIsSafe);
            }
            // Standard has no trigger of its own; it only clears the hazardous and safe triggers.
            if (haz == AreaData.AreaMusicTypeHazardous.Standard && !m_internalRuleStandard)
            {
                m_internalRuleStandard = true;
                m_internalRuleSafe = false;
                m_internalRuleHazardous = false;
                UntriggerNonSymmettrical(m_areaIsHazardous);
                UntriggerNonSymmettrical(m_areaIsSafe);
            }
        }

        // Tracks objective completion both ways, turning the good-journey trigger on and off as
        // the result changes.
        bool shouldGoodJourneyBe = JalreFen.Singleton<ObjectiveManager>.Instance.IsCompleteExcludingReturnToBase();
        if (shouldGoodJourneyBe != m_internalRuleReturnJourneyGood)
        {
            if (shouldGoodJourneyBe)
            {
                TriggerNonSymmettrical(m_onReturnJourneyGood);
                m_internalRuleReturnJourneyGood = true;
            }
            else
            {
                UntriggerNonSymmettrical(m_onReturnJourneyGood);
                m_internalRuleReturnJourneyGood = false;
            }
        }

        // Expired entries are collected in m_cachedToRemove and removed after this loop, since
        // removing from a list inside foreach over it throws.
        foreach (ActiveTimedTrigger att in m_activeTriggers)
        {
            att.m_timer -= Time.deltaTime;
            if (att.m_timer < 0)
            {
                Untrigger(att.m_trigger);
                m_cachedToRemove.Add(att);
                m_shouldRefreshValid = true;
            }
        }

        bool shouldGoingBadly = false;

        // Strictly above 0.2: an adjust of 0.25 turns going-badly on, while exactly 0.2 leaves it
        // off.
        if (JalreFen.Singleton<BalanceReactionState>.Instance.GetDifficultyAdjust() > 0.2f)
        {
            shouldGoingBadly = true;
        }

        if (shouldGoingBadly != m_internalRuleGoingBadly)
        {
            if (shouldGoingBadly)
            {
                TriggerNonSymmettrical(m_goingBadly);
            }
            else
            {
                UntriggerNonSymmettrical(m_goingBadly);
            }
            m_internalRuleGoingBadly = shouldGoingBadly;
        }

        if (!m_hasPlayedCompleteString && !m_hasPlayedFailSting)
        {
            if (JalreFen.Singleton<ObjectiveManager>.Instance.ShouldShowCompletionUI())
            {
                m_hasPlayedCompleteString = true;
                // The completion sting counts as played even when the mission blocks its audio, so
                // the fail sting still cannot follow.
                if (!JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().BlockCompletionAudio())
                {
                    WingroveRoot.Instance.PostEvent("STING_MISSION_COMPLETE");
                }
            }
        }

        if (!m_hasPlayedFailSting && !m_hasPlayedCompleteString)
        {
            if (JalreFen.Singleton<ObjectiveManager>.Instance.ShouldShowLoseUI())
            {
                m_hasPlayedFailSting = true;
                WingroveRoot.Instance.PostEvent("STING_MISSION_FAILED");
            }
        }

        foreach(ActiveTimedTrigger att in m_cachedToRemove)
        {
            m_activeTriggers.Remove(att);
        }
        m_cachedToRemove.Clear();
    }

    /// <summary>
    /// The current track shows an arrow and its continue flag; every other rule shows its start
    /// flag.
    /// </summary>
    void OnGUI()
    {
        if (m_debug)
        {
            GUILayout.BeginArea(new Rect(0, 0, 500, 1000));
            foreach (MusicSelectionLive msl in m_allMusicSelectionsLive)
            {
                if (msl == m_currentlyPlaying)
                {
                    GUILayout.Label("--> " + msl.m_selectionRule.GetIdentifierName() + ": " + msl.m_canContinue);
                }
                else
                {
                    GUILayout.Label(msl.m_selectionRule.GetIdentifierName() + ": " + msl.m_canStart);
                }
            }
            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// For each rule, any unmet requirement clears the flag. Required-on needs a count above 0 and
    /// required-off needs a count of 0 or less. For example, a trigger marked m_requiredToStart
    /// with a count of 0 stops the rule starting but does not affect whether it continues.
    /// </summary>
    void RefreshValidity()
    {
        foreach (MusicSelectionLive msl in m_allMusicSelectionsLive)
        {
            bool canStart = true;
            bool canContinue = true;
            foreach (MusicSelection.TriggerNamePair trigger in msl.m_selectionRule.m_respondToTriggers)
            {
                int count = 0;
                m_currentTriggerPoints.TryGetValue(trigger.m_triggerName.GetHashName(), out count);
                if (trigger.m_requiredToStart && count <= 0)
                {
                    canStart = false;
                }
                if (trigger.m_requiredOffToStart && count > 0)
                {
                    canStart = false;
                }
                if (trigger.m_requiredToContinue && count <= 0)
                {
                    canContinue = false;
                }
                if (trigger.m_requiredOffToContinue && count > 0)
                {
                    canContinue = false;
                }
                
            }
            // Silence and mission time gate starting only. For example, with
            // m_silencePreviousRequired of 5 and 3 seconds of silence, the rule cannot start yet.
            if (m_timeSinceMusic < msl.m_selectionRule.m_silencePreviousRequired)
            {
                canStart = false;
            }
            if (m_timeInMission < msl.m_selectionRule.m_timeInMissionRequired)
            {
                canStart = false;
            }
            msl.m_canStart = canStart;
            msl.m_canContinue = canContinue;
        }
    }

    List<ActiveTimedTrigger> m_cachedToRemove = new List<ActiveTimedTrigger>(10);

    WingroveGroupInformation m_musicGroupInfo;

    /// <summary>
    /// Order matters: triggers and flags are updated before the hold check, so they stay current
    /// while held, but the timers at the end do not advance.
    /// </summary>
    void Update()
    {
        UpdateInternalRules();

        if (m_shouldRefreshValid)
        {
            RefreshValidity();
            m_shouldRefreshValid = false;
        }

        if (m_shouldHold || m_shouldEnd)
        {
            return;
        }

        MusicSelectionLive best = null;
        MusicPriority p = MusicPriority.LowAmbient;
        int subP = 0;

        // The first startable rule becomes best. A later one replaces it only with higher
        // priority, or equal priority and higher subPriority, so ties keep list order. Example:
        // A(NormalAction, 1), B(NormalAction, 2) and C(LowAmbient, 5) give B.
        foreach (MusicSelectionLive msl in m_allMusicSelectionsLive)
        {
            if (msl.m_canStart)
            {
                bool should = false;
                if (best == null)
                {
                    should = true;
                }
                else if (msl.m_selectionRule.m_priority > p)
                {
                    should = true;
                }
                else if (msl.m_selectionRule.m_priority == p && msl.m_selectionRule.m_subPriority > subP)
                {
                    should = true;
                }
                if (msl.m_selectionRule.m_noRepeats && msl == m_lastPlayed)
                {
                    should = false;
                }
                if (should)
                {
                    best = msl;
                    p = msl.m_selectionRule.m_priority;
                    subP = msl.m_selectionRule.m_subPriority;
                }
            }
        }

        // Any change of candidate, including to or from null, restarts the stability count.
        if (m_toNextPlayingStable != best)
        {
            m_toNextPlayingStable = best;
            m_stabilityTimer = 0.0f;
        }
        else
        {
            m_stabilityTimer += Time.deltaTime;
        }

        // Nothing playing in the Soundtrack group means the track ended by itself. Clearing the
        // current track lets the silence timer run.
        if (!m_musicGroupInfo.IsAnyPlaying())
        {
            m_currentlyPlaying = null;
        }

        if (m_currentlyPlaying == null)
        {
            m_timeSinceMusic += Time.deltaTime;
        }
        else
        {
            m_timeSinceMusic = 0.0f;
            // A current rule that can no longer continue is dropped and the music stopped.
            if (!m_currentlyPlaying.m_canContinue)
            {
                m_currentlyPlaying = null;
                WingroveRoot.Instance.PostEvent("STOP_MUSIC");
            }
            else if (m_currentlyPlaying.m_selectionRule.m_forceRetriggerAfterTime != 0.0f && m_beenPlayingForLoopable > m_currentlyPlaying.m_selectionRule.m_forceRetriggerAfterTime)
            {
                // Runs when m_forceRetriggerAfterTime is nonzero and has been passed. For example,
                // with 60, the cue is fast-stopped and fired again after about 60 s, and only the
                // loopable timer resets.
                WingroveRoot.Instance.PostEvent("STOP_MUSIC_FAST");
                WingroveRoot.Instance.PostEvent(m_currentlyPlaying.m_selectionRule.m_cueToFire);
                m_beenPlayingForLoopable = 0.0f;
            }
        }
        
        if (m_currentlyPlaying != best && best != null)
        {
            // With nothing current, a switch needs only the stability check below. With a current
            // track, it needs (min play time passed, or best interrupts while current does not)
            // and best's priority strictly above current's, so an equal-priority candidate never
            // replaces the current track.
            bool should = m_currentlyPlaying == null || m_beenPlayingFor > m_currentlyPlaying.m_selectionRule.m_minPlayTime;
            if (m_currentlyPlaying != null)
            {
                if (best.m_selectionRule.m_interruptAny && !m_currentlyPlaying.m_selectionRule.m_interruptAny)
                {
                    should = true;
                }
                should &= best.m_selectionRule.m_priority > m_currentlyPlaying.m_selectionRule.m_priority;
            }
            // The candidate must have stayed the same for over 3 seconds unless it has
            // m_interruptAny.
            if (((m_stabilityTimer > 3f) || best.m_selectionRule.m_interruptAny) && should)
            {
                m_lastPlayed = best;
                m_currentlyPlaying = best;
                // Fast-stops whatever is playing before firing the new cue, so two cues never
                // overlap.
                WingroveRoot.Instance.PostEvent("STOP_MUSIC_FAST");
                WingroveRoot.Instance.PostEvent(best.m_selectionRule.m_cueToFire);
                m_beenPlayingFor = 0.0f;
                m_beenPlayingForLoopable = 0.0f;
            }
        }

        m_beenPlayingFor += Time.deltaTime;
        m_beenPlayingForLoopable += Time.deltaTime;
        m_timeInMission += Time.deltaTime;
        // Setting this every frame keeps the time-based start checks current.
        m_shouldRefreshValid = true;
    }

}
