/*
 * Turns ship events into crew voice lines: it picks which crew member speaks and limits how often
 * each line repeats. External events come in through DoExternalTrigger. It looks up the entries
 * that Start registered for the enum value, picks one at random, applies a 15 second cooldown
 * shared by every entry of that value, chooses a speaker and forwards the request to
 * SpeechPrioritiser. Internal triggers are polled every frame in Update against the ship systems
 * and speak once on each rising edge of their condition. Update also advances every external
 * entry's cooldown clock, so cooldowns count only while this component updates.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JalreFen;
using UnityEngine;

public class CrewMiscSpeechTriggers : Singleton<CrewMiscSpeechTriggers>
{
    /// <summary>
    /// Polled conditions, filled in Start and evaluated by Update in list order each frame.
    /// </summary>
    private List<SpeechTrigger> m_allSpeechTriggers = new List<SpeechTrigger>();
    /// <summary>
    /// Flat list of every external entry, so Update can advance all cooldown clocks in one pass; it
    /// holds the same instances as the lists in m_fastLookUp.
    /// </summary>
    private List<SpeechExternalTriggerCtr> m_speechExternalCounters = new List<SpeechExternalTriggerCtr>();
    /// <summary>
    /// Maps each trigger to its registered entries. Because the lists share instances with
    /// m_speechExternalCounters, a cooldown reset through one is seen by the other. A value with no
    /// key is silently ignored by DoExternalTrigger.
    /// </summary>
    private Dictionary<SpeechExternalTrigger, List<SpeechExternalTriggerCtr>> m_fastLookUp = new Dictionary<SpeechExternalTrigger, List<SpeechExternalTriggerCtr>>();

    /// <summary>
    /// The values suffixed __UNUSED, and any other value Start does not register, have no entry in
    /// m_fastLookUp, so raising them does nothing.
    /// </summary>
    public enum SpeechExternalTrigger
    {
        OnReactorTakeDamage,
        ReactorSubcritical,
        ReactorVerySubcritical,
        ReactorCritical,

        EnginesDamaged,

        AsteroidWarning,
        TractorBeamAligned,
        HyperspaceAligned,
        HyperspaceAlignedStrapIn,

        NavigationBeaconTagged,
        NavigationBeaconCleared,

        EnemyBoarding,
        EnemyBoarderAttackingSystem,
        EnemyBoarderEngaging,
        EnemyBoarderKilled,
        FireSpotted,

        PurgeAtmosphereCrewInArea,
        PurgeAtmosphere,

        SystemUnreliable,

        AllocatePower__UNUSED,

        CrewJettisonedNoSuit__UNUSED,
        CrewJettisonedWithSuit__UNUSED,

        ArmourDestroyedForward,
        ArmourDestroyedRear,
        ArmourDestroyedUpper,
        ArmourDestroyedLower,
        ShieldForward33,
        ShieldForward0,
        ShieldForwardRecharged,
        ShieldRear33,
        ShieldRear0,
        ShieldRearRecharged,
        ShieldUpper33,
        ShieldUpper0,
        ShieldUpperRecharged,
        ShieldLower33,
        ShieldLower0,
        ShieldLowerRecharged,
        ShieldMultipleDown,
        ShieldMultipleLow,
        ShieldMultipleRecharged,
        ShieldAllDown,
        ShieldAllRecharged
    }

    /// <summary>
    /// Result of a condition check; m_shouldFire and m_usePosition default to false. When
    /// m_usePosition is true, the positional GetCrewmanFor picks the crew member nearest m_position
    /// instead of a random one.
    /// </summary>
    private class SpeechFuncReturn
    {
        public bool m_shouldFire;
        public bool m_usePosition;
        public Vector3 m_position;
    };

    /// <summary>
    /// One configured response to an external trigger: who may speak, which speech template to
    /// request, and how the triggering crewman is used.
    /// </summary>
    private class SpeechExternalTriggerCtr
    {
        public SpeechExternalTrigger m_forTrigger;
        /// <summary>
        /// Starts at 0 and grows by Time.deltaTime in Update, and DoExternalTrigger speaks only
        /// above 15, so nothing registered in Start can speak during roughly its first 15 seconds.
        /// </summary>
        public float m_timeSinceTriggered;
        public SpeechPrioritiser.SpeechRequestTemplate m_speechToFire;
        public string[] m_allowedSkillTypes;
        public ShipStations.StationType[] m_allowedStations;
        /// <summary>
        /// When true, the crewman passed to DoExternalTrigger is the speaker and the skill and
        /// station filters are ignored; such an entry cannot be chosen when no crewman is passed.
        /// </summary>
        public bool m_useTriggerer;
        /// <summary>
        /// When true, the triggering crewman is passed to RequestNewSpeech as the crewman whose
        /// name is inserted.
        /// </summary>
        public bool m_insertTriggererName;
        /// <summary>
        /// When no healthy crew member passes the skill and station filters, any other healthy crew
        /// member may speak instead.
        /// </summary>
        public bool m_allowAnyStation;

        public SpeechExternalTriggerCtr(SpeechExternalTrigger trigger, string[] skills, ShipStations.StationType[] stations, SpeechPrioritiser.SpeechRequestTemplate srt, bool useTriggerer, bool insertName, bool allowAnyStation)
        {
            m_forTrigger = trigger;
            m_speechToFire = srt;
            m_allowedSkillTypes = skills;
            m_allowedStations = stations;
            m_useTriggerer = useTriggerer;
            m_insertTriggererName = insertName;
            m_allowAnyStation = allowAnyStation;
        }
    }

    /// <summary>
    /// Condition polled each frame. m_isCurrentlyActive remembers the last state that was acted on,
    /// so Update speaks once when the condition turns true rather than every frame it holds.
    /// </summary>
    private class SpeechTrigger
    {
        protected System.Func<ShipSystems, SpeechFuncReturn> m_shouldFireSpeech;
        public string[] m_allowedSkillTypes;
        public bool m_isCurrentlyActive = false;
        public bool m_allowAnyStation;
        public SpeechPrioritiser.SpeechRequestTemplate m_speechToFire;
        public ShipStations.StationType[] m_allowedStations;

        public SpeechTrigger(System.Func<ShipSystems, SpeechFuncReturn> function, string[] skills, ShipStations.StationType[] stations, SpeechPrioritiser.SpeechRequestTemplate srt, bool allowAnyStation)
        {
            m_speechToFire = srt;
            m_allowedStations = stations;
            m_shouldFireSpeech = function;
            m_allowedSkillTypes = skills;
            m_allowAnyStation = allowAnyStation;
        }

        /// <summary>
        /// Virtual so a subclass can filter the raw condition result before Update sees it.
        /// </summary>
        public virtual SpeechFuncReturn ShouldFireSpeech(ShipSystems s)
        {
            return m_shouldFireSpeech(s);
        }
    }

    /// <summary>
    /// Debounces a condition: it reports true only after the raw condition has held for longer than
    /// m_verifyLength seconds without a break.
    /// </summary>
    private class SpeechTriggerTimeVerify : SpeechTrigger
    {
        private float m_timer = 0f;
        private float m_verifyLength = 0f;

        public override SpeechFuncReturn ShouldFireSpeech(ShipSystems s)
        {
            SpeechFuncReturn fRet = m_shouldFireSpeech(s);

            // Any frame where the raw condition is false restarts the count. For example, with
            // m_verifyLength 3 at a steady 0.02 s per frame, the 151st consecutive true frame
            // brings m_timer to 3.02 and the result turns true; it stays true on each later frame
            // while the condition holds.
            if (fRet.m_shouldFire)
            {
                m_timer += Time.deltaTime;
            }
            else
            {
                m_timer = 0f;
            }

            if (m_timer > m_verifyLength)
            {
                fRet.m_shouldFire = true;
            }
            else
            {
                fRet.m_shouldFire = false;
            }

            return fRet;
        }

        public SpeechTriggerTimeVerify(System.Func<ShipSystems, SpeechFuncReturn> function, string[] skills, ShipStations.StationType[] stations, SpeechPrioritiser.SpeechRequestTemplate srt, bool allowAnyStation, float verifyLength) : base(function, skills, stations, srt, allowAnyStation)
        {
            m_verifyLength = verifyLength;
        }
    }

    /// <summary>
    /// Registers every external response and the polled internal trigger. It must run before
    /// DoExternalTrigger is called, or every call returns without speaking.
    /// </summary>
    void Start()
    {
        // These strings are compared with the role type of a crew member's primary or secondary
        // role in CheckEligibility.
        string[] allEngineers = new string[3] { "CrewRole_Engineer", "CrewRole_Captain", "CrewRole_SecurityOfficer" };
        string[] engAndCaptain = new string[2] { "CrewRole_Engineer", "CrewRole_Captain" };
        string[] engCombatComms = new string[3] { "CrewRole_Engineer", "CrewRole_Combat", "CrewRole_Comms" };

        // NEW STUFF - EXTERNALISED

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.OnReactorTakeDamage, engAndCaptain, null, StaticSpeechSets.OnReactorTakeDamage, false, false, true));
        // Argument order: trigger, allowed skills, allowed stations, speech template,
        // useTriggerer, insertTriggererName, allowAnyStation. A null skills array allows any role,
        // and a null stations array allows any station.
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ReactorSubcritical, engAndCaptain, null, StaticSpeechSets.ReactorSubcritical, false, false, true));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ReactorVerySubcritical, engAndCaptain, null, StaticSpeechSets.ReactorVerySubcritical, false, false, true));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ReactorCritical, engAndCaptain, null, StaticSpeechSets.ReactorCritical, false, false, true));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.EnginesDamaged, engCombatComms, null, StaticSpeechSets.EnginesDamaged, false, false, true));

        // Station-filtered entries with allowAnyStation false stay silent when nobody healthy is
        // at one of the listed station types.
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.AsteroidWarning, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Comms}, StaticSpeechSets.AsteroidWarning, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.HyperspaceAligned, null, new ShipStations.StationType[] {ShipStations.StationType.Captain}, StaticSpeechSets.HyperspaceAligned, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.HyperspaceAlignedStrapIn, null, new ShipStations.StationType[] {ShipStations.StationType.Captain}, StaticSpeechSets.HyperspaceAlignedStrapIn, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.TractorBeamAligned, null, new ShipStations.StationType[] {ShipStations.StationType.Captain}, StaticSpeechSets.TractorBeamAligned, false, false, false));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.NavigationBeaconTagged, null, new ShipStations.StationType[] {ShipStations.StationType.Captain}, StaticSpeechSets.NavigationBeaconTagged, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.NavigationBeaconCleared, null, new ShipStations.StationType[] {ShipStations.StationType.Captain}, StaticSpeechSets.NavigationBeaconCleared, false, false, false));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.EnemyBoarding, null, new ShipStations.StationType[] {ShipStations.StationType.Security}, StaticSpeechSets.EnemyBoarding, false, false, true));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.EnemyBoarderAttackingSystem, null, new ShipStations.StationType[] {ShipStations.StationType.Security}, StaticSpeechSets.BoarderAttackingSystem, false, false, true));
        // For these three entries the triggering crewman is the speaker. A call that passes no
        // crewman is dropped by the guard in DoExternalTrigger, since each of these triggers has
        // only this one entry.
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.EnemyBoarderEngaging, null, null, StaticSpeechSets.EngagingBoarder, true, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.EnemyBoarderKilled, null, null, StaticSpeechSets.KilledBoarder, true, false, false));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.FireSpotted, null, null, StaticSpeechSets.FireSpotted, true, false, false));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.PurgeAtmosphereCrewInArea, null, new ShipStations.StationType[] {ShipStations.StationType.Security}, StaticSpeechSets.PurgeAtmosphereCrewInArea, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.PurgeAtmosphere, null, new ShipStations.StationType[] {ShipStations.StationType.Security}, StaticSpeechSets.PurgeAtmosphere, false, false, false));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.SystemUnreliable, null, new ShipStations.StationType[] {ShipStations.StationType.Engineering}, StaticSpeechSets.SystemUnreliable, false, false, true));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ArmourDestroyedForward, null, new ShipStations.StationType[] {ShipStations.StationType.Security}, StaticSpeechSets.ArmourDestroyedForward, false, false, true));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ArmourDestroyedRear, null, new ShipStations.StationType[] {ShipStations.StationType.Security}, StaticSpeechSets.ArmourDestroyedRear, false, false, true));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ArmourDestroyedUpper, null, new ShipStations.StationType[] {ShipStations.StationType.Security}, StaticSpeechSets.ArmourDestroyedUpper, false, false, true));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ArmourDestroyedLower, null, new ShipStations.StationType[] {ShipStations.StationType.Security}, StaticSpeechSets.ArmourDestroyedLower, false, false, true));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldForward33, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.ForwardShieldHealthLow, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldForward0, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.ForwardShieldsDown, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldForwardRecharged, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.ForwardShieldsRecharged, false, false, false));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldRear33, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.RearShieldHealthLow, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldRear0, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.RearShieldsDown, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldRearRecharged, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.RearShieldsRecharged, false, false, false));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldUpper33, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.UpperShieldHealthLow, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldUpper0, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.UpperShieldsDown, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldUpperRecharged, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.UpperShieldsRecharged, false, false, false));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldLower33, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.LowerShieldHealthLow, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldLower0, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.LowerShieldsDown, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldLowerRecharged, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.LowerShieldsRecharged, false, false, false));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldAllDown, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.ShieldAllDown, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldAllRecharged, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.ShieldAllRecharged, false, false, false));

        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldMultipleDown, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.ShieldMultipleDown, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldMultipleRecharged, null, new ShipStations.StationType[] {ShipStations.StationType.Captain, ShipStations.StationType.Engineering}, StaticSpeechSets.ShieldMultipleRecharged, false, false, false));
        AddExternalTrigger(new SpeechExternalTriggerCtr(SpeechExternalTrigger.ShieldMultipleLow, null, new ShipStations.StationType[] { ShipStations.StationType.Captain, ShipStations.StationType.Engineering }, StaticSpeechSets.ShieldMultipleLow, false, false, false));

        // NEW STUFF - INTERNALISED

        SpeechTrigger newShieldParams = new SpeechTriggerTimeVerify(CheckShieldPowerLow, allEngineers, null, StaticSpeechSets.ShieldsNoPower, true, 3.0f);
        // The shield-power check must hold for more than 3 seconds before a crew member with one
        // of the allEngineers roles reports it. Any healthy crew member may report it when no one
        // with those roles is available.
        m_allSpeechTriggers.Add(newShieldParams);
    }

    /// <summary>
    /// Reports true when the reactor system at index 0 has zero functional power units and the
    /// system at index 2 is not locked. It never sets a position, so the speaker is chosen at
    /// random.
    /// </summary>
    private SpeechFuncReturn CheckShieldPowerLow(ShipSystems systems)
    {
        SpeechFuncReturn ret = new SpeechFuncReturn();
        ret.m_usePosition = false;
        if (systems.GetShipReactor().GetAllSystems()[0].GetCurrentFunctionalPowerUnits() == 0 && systems.GetShipReactor().GetAllSystems()[2].IsLocked() == false)
        {
            ret.m_shouldFire = true;
        }
        return ret;
    }

    /// <summary>
    /// Entries for the same trigger are appended, not replaced, and the extra ones become
    /// alternatives for DoExternalTrigger's random pick.
    /// </summary>
    private void AddExternalTrigger(SpeechExternalTriggerCtr ctr)
    {
        m_speechExternalCounters.Add(ctr);

        List<SpeechExternalTriggerCtr> reference = null;
        m_fastLookUp.TryGetValue(ctr.m_forTrigger, out reference);

        if (reference == null)
        {
            reference = new List<SpeechExternalTriggerCtr>();
            m_fastLookUp[ctr.m_forTrigger] = reference;
        }

        reference.Add(ctr);
    }

    /// <summary>
    /// Raises an external trigger. It picks one eligible entry at random, speaks it only if that
    /// trigger's shared cooldown exceeds 15 seconds, and hands the template, speaker and optional
    /// inserted text to SpeechPrioritiser. Calls that fall inside the cooldown are dropped, not
    /// queued.
    /// </summary>
    public void DoExternalTrigger(SpeechExternalTrigger set, [CanBeNull] CharacterAvatar fromCrewmanOptional = null, [CanBeNull] ProcessedLanguageData.ProcessedString insertText = null)
    {
        List<SpeechExternalTriggerCtr> forTrigger = null;
        m_fastLookUp.TryGetValue(set, out forTrigger);
        if (forTrigger == null || forTrigger.Count <= 0)
        {
            return;
        }

        // When no crewman is passed, only entries with m_useTriggerer false can be chosen. This
        // guard makes sure at least one such entry exists, which the search loop below needs in
        // order to end.
        if (fromCrewmanOptional == null && forTrigger.TrueForAll(ctr => ctr.m_useTriggerer))
        {
            return;
        }

        int maxLength = forTrigger.Count;
        // The random index counts eligible entries, but it is drawn over all entries, so it can
        // exceed the number of eligible ones. The loop then wraps around with the modulo and keeps
        // counting.
        int selectedRandom = Random.Range(0, maxLength);
        int k = 0;

        SpeechExternalTriggerCtr firingRef = null;
        // Example: three entries where only the one at index 1 is eligible and selectedRandom is
        // 2. Visits to index 1 count it down 2, 1, 0, so the entry is chosen on the third lap.
        while (true)
        {
            if (m_fastLookUp[set][k].m_useTriggerer == false || fromCrewmanOptional != null)
            {
                if (selectedRandom == 0)
                {
                    firingRef = m_fastLookUp[set][k];
                    break;
                }

                selectedRandom--;
            }

            k = (k + 1) % maxLength;
        }

        // Every entry of this trigger is reset, not just the chosen one. The reset happens before
        // a speaker is found, so a call with no available speaker still starts a new 15 second
        // wait.
        if (firingRef != null && firingRef.m_timeSinceTriggered > 15f)
        {
            foreach (var item in forTrigger)
            {
                item.m_timeSinceTriggered = 0f;
            }

            CharacterAvatar crewmanTalking = null;
            if (firingRef.m_useTriggerer)
            {
                crewmanTalking = fromCrewmanOptional;
            }
            else
            {
                // The triggering crewman is excluded here, so someone else reports on the event.
                crewmanTalking = GetCrewmanFor(firingRef.m_allowedSkillTypes, firingRef.m_allowedStations, fromCrewmanOptional, firingRef.m_allowAnyStation);
            }

            CharacterAvatar insertCrewman = null;
            if (firingRef.m_insertTriggererName)
            {
                insertCrewman = fromCrewmanOptional;
            }

            // No speech is requested when no one is found.
            if (crewmanTalking != null)
            {
                // insertText is always wrapped in a one-element array, which holds null when the
                // caller gave none.
                Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(firingRef.m_speechToFire, crewmanTalking, insertCrewman, insertText: new ProcessedLanguageData.ProcessedString[]{insertText});
            }

            return;
        }
    }

    /// <summary>
    /// True when the crew member passes both filters. The skill filter is met when allowedSkills is
    /// null or contains the role type of the primary or secondary role. The station filter is met
    /// when stationTypes is null or the crew member is at a station of a listed type. A crew member
    /// at no station fails any non-null station filter.
    /// </summary>
    private bool CheckEligibility(string[] allowedSkills, ShipStations.StationType[] stationTypes, CharacterAvatar cap)
    {
        if (allowedSkills == null || allowedSkills.Contains(cap.GetCrewMemberData().GetRolePrimary().GetRoleType()) || (cap.GetCrewMemberData().GetRoleSecondary() != null && allowedSkills.Contains(cap.GetCrewMemberData().GetRoleSecondary().GetRoleType())))
        {
            if (stationTypes == null)
            {
                return true;
            }

            Station station = cap.GetInMissionController().GetCurrentStation();
            if (station != null)
            {
                Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
                foreach (ShipStations.StationType stType in stationTypes)
                {
                    if (stType == station.GetStationType())
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Picks a speaker for an external entry. Healthy crew who pass CheckEligibility are chosen at
    /// random first. Only when none qualify, and allowAnyStation is set, is another healthy crew
    /// member chosen at random. Otherwise the result is null.
    /// </summary>
    private CharacterAvatar GetCrewmanFor(string[] allowedSkills, ShipStations.StationType[] stationTypes, CharacterAvatar avoidCrewman, bool allowAnyStation)
    {
        CrewSpawner spawner = Singleton<ContextControl>.Instance.GetCrewSpawner();

        List<CharacterAvatar> cap = new List<CharacterAvatar>();
        List<CharacterAvatar> backups = new List<CharacterAvatar>();

        foreach (CharacterAvatar crewMember in spawner.GetAllCrew())
        {
            // Only crew whose health state is Normal are considered, and avoidCrewman is always
            // skipped.
            if (crewMember != avoidCrewman && crewMember.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Normal)
            {
                if (CheckEligibility(allowedSkills, stationTypes, crewMember) == true)
                {
                    cap.Add(crewMember);
                }
                else if (allowAnyStation == true)
                {
                    backups.Add(crewMember);
                    continue;
                }
            }
        }

        // Random.Range with integer bounds excludes the upper bound, so the index stays in range.
        if (cap.Count > 0)
        {
            return cap[Random.Range(0, cap.Count)];
        }

        if (backups.Count > 0)
        {
            return backups[Random.Range(0, backups.Count)];
        }

        return null;
    }

    /// <summary>
    /// Speaker selection for polled triggers. It uses the same filters as the overload above but
    /// also honours the position in the condition result.
    /// </summary>
    private CharacterAvatar GetCrewmanFor(SpeechTrigger genTrigger, SpeechFuncReturn sr, CharacterAvatar avoidCrewman)
    {
        CrewSpawner spawner = Singleton<ContextControl>.Instance.GetCrewSpawner();

        List<CharacterAvatar> cap = new List<CharacterAvatar>();
        List<CharacterAvatar> backups = new List<CharacterAvatar>();

        foreach (CharacterAvatar crewMember in spawner.GetAllCrew())
        {
            if (crewMember != avoidCrewman && crewMember.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Normal)
            {
                if (CheckEligibility(genTrigger.m_allowedSkillTypes, genTrigger.m_allowedStations, crewMember) == true)
                {
                    cap.Add(crewMember);
                }
                else if (genTrigger.m_allowAnyStation == true)
                {
                    backups.Add(crewMember);
                    continue;
                }
            }
        }

        // With a position, the nearest crew member across both the eligible and backup lists wins,
        // so a backup can be picked over an eligible crew member who is farther away. The result
        // is null when both lists are empty.
        if (sr.m_usePosition == true)
        {
            float closest = Mathf.Infinity;
            CharacterAvatar selected = null;

            foreach (CharacterAvatar characterAvatar in cap)
            {
                Vector3 diff = sr.m_position - characterAvatar.transform.position;
                if (diff.magnitude < closest)
                {
                    closest = diff.magnitude;
                    selected = characterAvatar;
                }
            }

            foreach (CharacterAvatar characterAvatar in backups)
            {
                Vector3 diff = sr.m_position - characterAvatar.transform.position;
                if (diff.magnitude < closest)
                {
                    closest = diff.magnitude;
                    selected = characterAvatar;
                }
            }

            return selected;
        }

        if (cap.Count > 0)
        {
            return cap[Random.Range(0, cap.Count)];
        }

        if (backups.Count > 0)
        {
            return backups[Random.Range(0, backups.Count)];
        }

        return null;
    }

    /// <summary>
    /// Polls each internal trigger against the current ship systems, then advances the cooldown
    /// clocks that DoExternalTrigger checks.
    /// </summary>
    private void Update()
    {
        ShipSystems shipSystems = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();

        foreach (var trigger in m_allSpeechTriggers)
        {
            SpeechFuncReturn ret = trigger.ShouldFireSpeech(shipSystems);

            // Only a change from the last acted-on state is handled, which gives one speech per
            // rising edge.
            if (ret.m_shouldFire != trigger.m_isCurrentlyActive)
            {
                if (ret.m_shouldFire == true)
                {
                    CharacterAvatar crewmanTalking = GetCrewmanFor(trigger, ret, null);
                    if (crewmanTalking != null)
                    {
                        Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(trigger.m_speechToFire, crewmanTalking);
                        // The active flag is set only after a speaker is found. If no one is
                        // available, the next frame sees the same edge and tries again.
                        trigger.m_isCurrentlyActive = ret.m_shouldFire;
                    }
                }
                else
                {
                    // Clearing the flag re-arms the trigger, so the next time the condition turns
                    // true it speaks again.
                    trigger.m_isCurrentlyActive = ret.m_shouldFire;
                }
            }
        }

        // Cooldowns grow by frame time, so they advance only while this component is updating.
        foreach (SpeechExternalTriggerCtr speechExternalCounter in m_speechExternalCounters)
        {
            speechExternalCounter.m_timeSinceTriggered += Time.deltaTime;
        }
    }
}
