/*
 * Models a crew seat that one character claims through the interaction contract system and then
 * moves through in stages. FinishContractInternal or SetImmediateInStation records the occupant.
 * SetFullyInStation marks them seated, StartLeavingStation clears the seated flag, and
 * FinishLeavingStation releases the occupant and turns off skill effects. Each stage raises its
 * matching event. GetOccupiedBy reports the occupant only while seated, so skill speech and skill
 * highlighting only act for a seated character. Subclasses can override the virtual exit and
 * recharge hooks.
 */
using JalreFen;
using System;
using UnityEngine;

public class Station : InteractiveItem
{
    [SerializeField]
    private float m_crewmemberRootScale = 1;
    [SerializeField]
    private SkillEffectEnabler[] m_skillEffects;
    [SerializeField]
    private string m_stationUIPanelReference;
    [SerializeField]
    private ShipStations.StationType m_stationType;
    [SerializeField]
    private string m_stationIcon;
    [SerializeField]
    private CrewRoleTypeData m_associatedRoleType;
    [SerializeField]
    private ShipRoomArea m_roomOverride;
    [SerializeField]
    private Transform m_stationCrewTransformParentOverride;
    [SerializeField]
    private string m_enterStationTrigger;
    [SerializeField]
    private string m_exitStationTrigger;
    /// <summary>
    /// Last value pushed to the skill effects, so SetSkillHighlighted can skip calls that would not
    /// change anything.
    /// </summary>
    private bool m_isSkillActive;
    /// <summary>
    /// Set only from the moment entry finishes until leaving starts. Outside that window
    /// GetOccupiedBy returns null even though m_occupiedBy may still be set.
    /// </summary>
    private bool m_characterIsFullySeated;
    /// <summary>
    /// Claimed as soon as the contract finishes, so the seat is unavailable to others while its
    /// occupant is still entering or leaving.
    /// </summary>
    private CharacterAvatar m_occupiedBy;
    /// <summary>
    /// When non-empty, replaces the serialized panel reference.
    /// </summary>
    private string m_panelOverride;
    private bool m_isLocked;

    public event Action OnStartEnterStation;
    public event Action OnFinishEnterStation;
    public event Action OnStartExitStation;
    public event Action OnFinishExitStation;
    public event Action OnAnimationExitStation;

    public void DoRechargeSpeech(CrewSkillAbilityBool abilityData)
    {
        CharacterAvatar charOccupying = GetOccupiedBy();
        // Speech is requested only for a seated occupant who has the skill. The ability's title
        // becomes the single name passed to the SkillReady speech set.
        if (charOccupying != null && abilityData != null 
            && Singleton<CrewRoleCatalogue>.Instance.DoesCharacterHaveSkill(abilityData, charOccupying))
        {
            ProcessedLanguageData.ProcessedString[] names =
                {
                    Singleton<LanguageCatalogue>.Instance.GetNamedText(abilityData.GetTitleNamedText())
                        .GetProcessed(),
                };
            Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.SkillReady, charOccupying, names);
        }
    }

    public void SetLocked(bool locked)
    {
        m_isLocked = locked;
    }
    public void SetPanelOverride(string panelOverride)
    {
        m_panelOverride = panelOverride;
    }
    public string GetEnterStationTrigger()
    {
        return m_enterStationTrigger;
    }
    public float GetCrewMemberRootScale()
    {
        return m_crewmemberRootScale;
    }
    public string GetExitStationTrigger()
    {
        return m_exitStationTrigger;
    }
    public Transform GetStationCrewParentOverrideTransform()
    {
        return m_stationCrewTransformParentOverride;
    }
    public string GetUIPanelReference()
    {
        // Null or empty falls back to the serialized reference, so SetPanelOverride(null) restores
        // the default panel.
        if (string.IsNullOrEmpty(m_panelOverride)) return m_stationUIPanelReference;
        return m_panelOverride;
    }
    public string GetStationIcon()
    {
        return m_stationIcon;
    }
    public ShipStations.StationType GetStationType()
    {
        return m_stationType;
    }
    public ShipRoomArea GetRoomAreaOverride()
    {
        return m_roomOverride;
    }
    public CrewRoleTypeData GetAssociatedRoleType()
    {
        return m_associatedRoleType;
    }

    public override InteractionOption GetInteraction(CharacterAvatar forCharacter)
    {
        // Offered only when nobody has claimed the seat and it is unlocked; null means no
        // interaction.
        if (m_occupiedBy == null && !m_isLocked)
        {
            return new InteractionOption(true);
        }
        return null;
    }

    public override bool IsContractStillValid(InteractionContract ic)
    {
        // Only occupancy is consulted here; the lock flag is not.
        if (m_occupiedBy == null)
        {
            return true;
        }
        return false;
    }

    public override void FinishContractInternal(InteractionContract ic, InteractionPosition ip)
    {
        // The claim is recorded before EnterStation runs, so other characters see the seat as
        // taken. The seated flag stays false until SetFullyInStation.
        m_occupiedBy = ic.m_forCharacter;
        m_characterIsFullySeated = false;
        ic.m_forCharacter.GetInMissionController().EnterStation(this, false, ip);
        if(OnStartEnterStation != null)
        {
            OnStartEnterStation();
        }
    }

    public virtual bool CanLeaveStation()
    {
        return true;
    }

    public virtual bool IsStationReadyForExit()
    {
        return true;
    }

    public void SetImmediateInStation(CharacterAvatar av)
    {
        m_occupiedBy = av;
        // Skips the entering phase, but still raises both the start and finish events in the same
        // order as a normal entry.
        m_characterIsFullySeated = true;
        if(OnStartEnterStation != null)
        {
            OnStartEnterStation();
        }
        if(OnFinishEnterStation != null)
        {
            OnFinishEnterStation();
        }
    }

    public void SetFullyInStation(CharacterAvatar ca)
    {
        // Calls for any character other than the occupant are ignored; the leaving methods use the
        // same guard.
        if(ca == m_occupiedBy)
        {
            m_characterIsFullySeated = true;
            if(OnFinishEnterStation != null)
            {
                OnFinishEnterStation();
            }
        }
    }

    public bool IsFullyInStation(CharacterAvatar ca)
    {
        return ca == m_occupiedBy && m_characterIsFullySeated;
    }

    public void StartLeavingStation(CharacterAvatar ca)
    {
        if(ca == m_occupiedBy)
        {
            if(OnStartExitStation != null)
            {
                OnStartExitStation();
            }
            // From here GetOccupiedBy returns null, but the seat stays claimed until
            // FinishLeavingStation.
            m_characterIsFullySeated = false;
        }
    }

    public void StartLeavingAnimation(CharacterAvatar ca)
    {
        if (ca == m_occupiedBy)
        {
            if (OnAnimationExitStation != null)
            {
                OnAnimationExitStation();
            }
        }
    }

    public void FinishLeavingStation(CharacterAvatar ca)
    {
        if(ca == m_occupiedBy)
        {
            if(OnFinishExitStation != null)
            {
                OnFinishExitStation();
            }
            // Each skill effect is switched off before the occupant is released.
            foreach (SkillEffectEnabler se in m_skillEffects)
            {
                m_isSkillActive = false;
                se.SetSkillEnabled(m_isSkillActive);
            }
            // Releasing the occupant lets GetInteraction offer the seat again, if it is unlocked.
            m_occupiedBy = null;
            m_characterIsFullySeated = false;
        }
    }

    public CharacterAvatar GetOccupiedBy()
    {
        if (m_characterIsFullySeated)
        {
            return m_occupiedBy;
        }
        return null;
    }

    public virtual bool CanRechargeSkill()
    {
        // Base stations cannot recharge; subclasses override this.
        return false;
    }

    public virtual void RechargeSkill()
    {

    }

    public void SetSkillHighlighted(bool active)
    {
        // This does nothing when nobody is seated or the state is unchanged. For example, calling
        // it with true twice updates the effects only once.
        if(GetOccupiedBy() != null && m_isSkillActive != active)
        {
            m_isSkillActive = active;
            foreach (SkillEffectEnabler se in m_skillEffects)
            {
                se.SetSkillEnabled(m_isSkillActive);
            }
        }
    }
}
