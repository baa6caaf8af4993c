/*
 * Implements MissionObjective directly for bringing one rescued character back to base. The
 * objective fails as soon as the character is dead. It completes while the ship is landed at a
 * mission-end station, and otherwise stays in progress. The rescued crew member and the optional
 * completion are handed out only when the caller reports landing at base and the state is
 * Complete. The optional flag decides both the category and whether completion is required.
 */
using UnityEngine;

public class MissionObjectiveReturnRescuedCrewFromPod : MissionObjective
{
    private CharacterAvatar m_character;

    private bool m_shouldAddToRescued;
    private bool m_isOptional;
    private ObjectiveManager.OptionalObjectiveCompletion m_optionalObjective;

    /// <summary>
    /// All settings are fixed here; nothing in this class changes them later.
    /// </summary>
    public MissionObjectiveReturnRescuedCrewFromPod(CharacterAvatar forCharacter, bool shouldAddToRescued, bool isOptional, ObjectiveManager.OptionalObjectiveCompletion optionalObjective)
    {
        m_character = forCharacter;
        m_shouldAddToRescued = shouldAddToRescued;
        m_isOptional = isOptional;
        m_optionalObjective = optionalObjective;
    }
    
    public ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return ObjectiveManager.MissionObjectiveInProgressDisplayType.HealthBar;
    }

    public ProcessedLanguageData.ProcessedString GetText()
    {
        // Only the crew member's second name is inserted into the text.
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_return_crew").GetProcessed(m_character.GetCrewMemberData().GetSecondName());
    }

    public PhasmidChampionData GetChampion()
    {
        return null;
    }

    public bool GetChampionWasDefeated()
    {
        return false;
    }

    public AreaData GetAssociatedArea()
    {
        // The destination is the current mission's start area.
        return JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().GetStartArea();
    }

    public ObjectiveManager.MissionObjectiveState GetCurrentObjectiveState()
    {
        // Death is checked first, so a dead character fails even if the ship is landed at a
        // mission end.
        if (m_character.GetHealthState().GetCurrentState() == CharacterHealthState.CharacterState.Dead)
        {
            return ObjectiveManager.MissionObjectiveState.Failed;
        }
        
        PlayerShipMotionControl.CurrentShipState shipState = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState();
        
        LandableStation landedAt = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetLandedAt();

        // Completion needs all three conditions: landed, at a known station, and that station
        // marked as mission end. Taking off returns the state to InProgress.
        if (shipState == PlayerShipMotionControl.CurrentShipState.Landed && landedAt != null && landedAt.IsMissionEnd())
        {
            return ObjectiveManager.MissionObjectiveState.Complete;
        }
        else
        {
            return ObjectiveManager.MissionObjectiveState.InProgress;
        }
    }

    public CrewMemberData GetRescuedCrew(bool isLandedAtBase)
    {
        // With m_shouldAddToRescued false, no crew is returned even on success.
        if (isLandedAtBase && m_shouldAddToRescued && GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Complete)
        {
            return m_character.GetCrewMemberData();
        }

        return null;
    }

    public void RunUpdateCheck()
    {
    }

    /// <summary>
    /// Progress stays 0 of 0; the health bar is displayed instead.
    /// </summary>
    public int GetProgressMaxValue()
    {
        return 0;
    }

    public int GetProgressValue()
    {
        return 0;
    }

    public int GetTimer()
    {
        return 0;
    }
    
    public bool CategoriseAsOptional()
    {
        return m_isOptional;
    }

    public bool IsReturnToBaseObjective()
    {
        return false;
    }
    
    public bool IsCompletionRequired()
    {
        // The inverse of the optional flag: optional returns are never required.
        return !m_isOptional;
    }

    public float GetHealthBar()
    {
        // Fraction of maximum health; for example 30 of 120 gives 0.25.
        return m_character.GetHealthState().GetCurrentHealthTotal() / m_character.GetHealthState().GetMaxHealth();
    }

    public bool IsFollowUpReturnToBaseObjectiveMandatory()
    {
        return true;
    }

    public bool StopsReturnToBaseObjective()
    {
        return false;
    }
    
    public ObjectiveManager.OptionalObjectiveCompletion GetOptionalObjectiveCompletion(bool isLandedAtBase)
    {
        // Unlike GetRescuedCrew, this does not depend on m_shouldAddToRescued.
        if (isLandedAtBase && GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Complete)
        {
            return m_optionalObjective;
        }

        return null;
    }
}
