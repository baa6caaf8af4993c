/*
 * Watches the reactor's power allocations and, once they have stayed unchanged for two seconds
 * after a change, has the seated crew member comment on the new balance. Update keeps a snapshot
 * of the first four systems' allocated units plus a settle timer, and DoEngineeringStationSpeech
 * reads that snapshot to pick a speech template and system-name tokens. The station also starts
 * the reactor's self-destruct and reports a boost level from the occupant's crew skills.
 */
using System;
using UnityEngine;

public class EngineerStation : Station
{
    [SerializeField]
    private CrewSkillAbilityBool m_boost2;

    [SerializeField]
    private CrewSkillAbilityBool m_boost3;

    public event Action OnSelfDestructActivated;
    /// <summary>
    /// Last seen allocation for systems 0 to 3, starting at zero and compared against the reactor
    /// on each occupied frame, so the reactor must list at least four systems.
    /// </summary>
    private int[] m_lastPowerSettings = new int[4];
    private float m_sameForTimer;
    /// <summary>
    /// Starts true so the first settle is consumed silently instead of announced.
    /// </summary>
    private bool m_isFirstSet = true;
    /// <summary>
    /// Starts true so nothing is announced until an allocation differs from the snapshot.
    /// </summary>
    private bool m_hasAnnounced = true;

    private bool m_hasSetUp;
    public void InitiateSelfDestructSequence()
    {
        JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipReactor().GetHealthStatus().ActivateSelfDestruct();
        JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.SelfDestructInitiated, GetOccupiedBy());
        if (OnSelfDestructActivated != null)
        {
            OnSelfDestructActivated();
        }
    }
    public int GetCurrentBoostLevel()
    {
        CharacterAvatar avatar = GetOccupiedBy();
        int currentBoost = 2;
        // Checked highest first, so an occupant with both skills gets 4; with neither the level is
        // 2.
        if (JalreFen.Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_boost3, avatar))
        {
            currentBoost = 4;
        }
        else if (JalreFen.Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(m_boost2, avatar))
        {
            currentBoost = 3;
        }
        return currentBoost;
    }

    private void Update()
    {
        if (GetOccupiedBy() != null)
        {
            ShipSystems systems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
            bool resetTimer = true;
            for (int i = 0; i < 4; ++i)
            {
                int currentAllocation = systems.GetShipReactor().GetAllSystems()[i].GetCurrentAllocatedUnits();
                if (currentAllocation != m_lastPowerSettings[i])
                {
                    m_lastPowerSettings[i] = currentAllocation;
                    resetTimer = false;
                }
            }

            // A change this frame restarts the settle timer and re-arms the announcement; an
            // unchanged frame adds to the timer, and past 2 seconds the announcement fires once
            // until the next change, e.g. a change at t = 0 then none gives speech on the first
            // frame after t = 2.
            if (resetTimer)
            {
                if (!m_hasSetUp)
                {
                    m_hasSetUp = true;
                }
                m_sameForTimer += Time.deltaTime;
                if (m_sameForTimer > 2.0f && !m_hasAnnounced)
                {
                    m_hasAnnounced = true;
                    if (m_isFirstSet)
                    {
                        m_isFirstSet = false;
                    }
                    else
                    {
                        DoEngineeringStationSpeech();
                    }
                }
            }
            else
            {
                m_hasAnnounced = false;
                m_sameForTimer = 0.0f;
            }

        }

    }

    private void DoEngineeringStationSpeech()
    {
        CharacterAvatar avatar = GetOccupiedBy();
        ShipSystems systems = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems();
        // Only the first three systems are compared; index 3 only selects the no-gravity variants
        // when it is zero.
        int[] synth = new int[3] { m_lastPowerSettings[0], m_lastPowerSettings[1], m_lastPowerSettings[2] };
        int maxVal = Mathf.Max(synth);
        int minVal = Mathf.Min(synth);
        SpeechPrioritiser.SpeechRequestTemplate templateToUse = null;
        ProcessedLanguageData.ProcessedString[] tokens = null;
        // All three equal, e.g. 2, 2, 2, gives a balanced report with no tokens.
        if (maxVal == minVal)
        {
            if (m_lastPowerSettings[3] == 0)
            {
                templateToUse = StaticSpeechSets.PowerBalancedNoGravity;
            }
            else
            {
                templateToUse = StaticSpeechSets.PowerBalanced;
            }
        }
        else
        {
            int numOfMax = 0;
            int numOfMin = 0;
            int indexOfMin = -1;
            int indexOfMaxOne = -1;
            int indexOfMaxTwo = -1;

            // indexOfMaxOne and indexOfMaxTwo take the first and second index holding the top
            // value, indexOfMin the last holding the lowest.
            for(int i = 0; i < 3; ++i)
            {
                if (m_lastPowerSettings[i] == maxVal)
                {
                    if (indexOfMaxOne == -1)
                    {
                        indexOfMaxOne = i;
                    }
                    else
                    {
                        indexOfMaxTwo = i;
                    }
                    numOfMax++;
                }
                if (m_lastPowerSettings[i] == minVal)
                {
                    indexOfMin = i;
                    numOfMin++;
                }
            }
            // One top value names that system, e.g. 4, 2, 2 names system 0; two tied tops with a
            // non-zero third, e.g. 3, 3, 1, name systems 0 and 1.
            if (numOfMax == 1)
            {
                templateToUse = StaticSpeechSets.PowerPrioritySingle;
                tokens = new ProcessedLanguageData.ProcessedString[1] { systems.GetShipReactor().GetAllSystems()[indexOfMaxOne].GetSystemName() };
            }
            else if (numOfMax == 2 && (minVal != 0))
            {
                templateToUse = StaticSpeechSets.PowerPriorityDouble;
                tokens = new ProcessedLanguageData.ProcessedString[2] { systems.GetShipReactor().GetAllSystems()[indexOfMaxOne].GetSystemName(), systems.GetShipReactor().GetAllSystems()[indexOfMaxTwo].GetSystemName() };
            }
            else if (numOfMin == 1)
            {
                // Reached with two tied tops and the third at zero, e.g. 3, 3, 0, naming system 2
                // as unpowered, with the gravity variant when index 3 is also zero.
                if (m_lastPowerSettings[3] == 0)
                {
                    if (numOfMin == 1)
                    {
                        templateToUse = StaticSpeechSets.PowerNoneOnSystemGravity;
                        tokens = new ProcessedLanguageData.ProcessedString[1] { systems.GetShipReactor().GetAllSystems()[indexOfMin].GetSystemName() };
                    }
                    else
                    {
                        templateToUse = StaticSpeechSets.PowerBalancedNoGravity;
                    }
                }
                else
                {
                    templateToUse = StaticSpeechSets.PowerNoneOnSystem;
                    tokens = new ProcessedLanguageData.ProcessedString[1] { systems.GetShipReactor().GetAllSystems()[indexOfMin].GetSystemName() };
                }
            }
        }
        // Balanced templates leave tokens null and use the request without a token array.
        if (tokens == null)
        {
            JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(templateToUse, avatar);
        }
        else
        {
            JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(templateToUse, avatar, tokens);
        }
    }
}
