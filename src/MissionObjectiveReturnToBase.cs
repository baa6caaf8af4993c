/*
 * Objective complete while the ship is landed at a station marked as mission end. It never fails
 * and has no timer. Progress is reported as 0 or 1 of 1. It identifies itself as the
 * return-to-base objective and is required only when SetIsRequired(true) has been called.
 */
using UnityEngine;

public class MissionObjectiveReturnToBase : MissionObjective
{
    /// <summary>
    /// False until SetIsRequired sets it.
    /// </summary>
    private bool m_isRequired;
    
    public ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return ObjectiveManager.MissionObjectiveInProgressDisplayType.Blank;
    }

    public ProcessedLanguageData.ProcessedString GetText()
    {
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_return_to_base").GetProcessed();
    }

    public AreaData GetAssociatedArea()
    {
        // The destination is the current mission's start area.
        return JalreFen.Singleton<MissionManager>.Instance.GetCurrentMission().GetStartArea();
    }

    public void RunUpdateCheck()
    {
    }

    public PhasmidChampionData GetChampion()
    {
        return null;
    }

    public bool GetChampionWasDefeated()
    {
        return false;
    }

    public CrewMemberData GetRescuedCrew(bool isLandedAtBase)
    {
        return null;
    }

    public float GetHealthBar()
    {
        return 0;
    }

    public ObjectiveManager.MissionObjectiveState GetCurrentObjectiveState()
    {
        // The state is read fresh on every call, so taking off returns the objective to
        // InProgress.
        PlayerShipMotionControl.CurrentShipState shipState = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState();
        
        LandableStation landedAt = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().GetLandedAt();

        if (shipState == PlayerShipMotionControl.CurrentShipState.Landed && landedAt != null && landedAt.IsMissionEnd())
        {
            return ObjectiveManager.MissionObjectiveState.Complete;
        }
        else
        {
            return ObjectiveManager.MissionObjectiveState.InProgress;
        }
    }

    public int GetProgressMaxValue()
    {
        return 1;
    }

    /// <summary>
    /// Mirrors the state: 1 of 1 while landed at a mission end, otherwise 0 of 1.
    /// </summary>
    public int GetProgressValue()
    {
        if (GetCurrentObjectiveState() == ObjectiveManager.MissionObjectiveState.Complete)
        {
            return 1;
        }

        return 0;
    }

    public int GetTimer()
    {
        return 0;
    }

    public bool IsCompletionRequired()
    {
        return m_isRequired;
    }

    public bool IsReturnToBaseObjective()
    {
        return true;
    }

    /// <summary>
    /// Set by the caller; this class never sets it itself.
    /// </summary>
    public void SetIsRequired(bool required)
    {
        m_isRequired = required;
    }

    public bool IsFollowUpReturnToBaseObjectiveMandatory()
    {
        return false;
    }

    public bool StopsReturnToBaseObjective()
    {
        return false;
    }

    public bool CategoriseAsOptional()
    {
        return false;
    }

    public ObjectiveManager.OptionalObjectiveCompletion GetOptionalObjectiveCompletion(bool isLandedAtBase)
    {
        return null;
    }
}
