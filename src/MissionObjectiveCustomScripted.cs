/*
 * A script-driven objective that is a plain object, not a component. Callers set its title, area,
 * state, display type and public progress fields directly, and add or remove it from
 * ObjectiveManager through SetObjectiveRegistered. Its state starts InProgress and changes only
 * through SetObjectiveState. An abort request makes it report Failed even when Complete, unlike
 * MissionObjectiveBase, which keeps Complete. The remaining interface members return fixed
 * defaults.
 */
using UnityEngine;

public class MissionObjectiveCustomScripted : MissionObjective
{
    private ObjectiveManager.MissionObjectiveState m_state;
    private ProcessedLanguageData.ProcessedString m_title;
    private ObjectiveManager.MissionObjectiveInProgressDisplayType m_displayType;
    private AreaData m_targetArea;

    /// <summary>
    /// Tracks the last registration request so that SetObjectiveRegistered only calls
    /// ObjectiveManager on a change.
    /// </summary>
    private bool m_registered;

    /// <summary>
    /// Read directly by GetProgressValue, GetProgressMaxValue and GetHealthBar; callers write them
    /// with no validation.
    /// </summary>
    public int m_progressValue;
    public int m_progressMaxValue;
    public float m_progressBarValue;

    public MissionObjectiveCustomScripted(ProcessedLanguageData.ProcessedString title, AreaData targetArea)
    {
        m_title = title;
        m_targetArea = targetArea;
        m_state = ObjectiveManager.MissionObjectiveState.InProgress;
    }

    public void SetTitle(ProcessedLanguageData.ProcessedString title)
    {
        m_title = title;
    }

    public void SetTargetArea(AreaData targetArea)
    {
        m_targetArea = targetArea;
    }

    public void SetObjectiveState(ObjectiveManager.MissionObjectiveState state)
    {
        m_state = state;
    }

    public void SetObjectiveRegistered(bool registered)
    {
        // Repeating the same value does nothing, so calling with true twice registers only once.
        if (m_registered != registered)
        {
            m_registered = registered;

            if (m_registered)
            {
                JalreFen.Singleton<ObjectiveManager>.Instance.RegisterObjective(this);
            }
            else
            {
                JalreFen.Singleton<ObjectiveManager>.Instance.RemoveObjective(this);
            }
        }
    }

    public void SetDisplayType(ObjectiveManager.MissionObjectiveInProgressDisplayType displayType)
    {
        m_displayType = displayType;
    }

    public ObjectiveManager.MissionObjectiveState GetCurrentObjectiveState()
    {
        if (JalreFen.Singleton<ContextControl>.Instance.HasRequestedAbortMission())
        {
            return ObjectiveManager.MissionObjectiveState.Failed;
        }

        return m_state;
    }

    public ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return m_displayType;
    }

    public ProcessedLanguageData.ProcessedString GetText()
    {
        return m_title;
    }

    /// <summary>
    /// Empty, because the state moves only through SetObjectiveState.
    /// </summary>
    public void RunUpdateCheck()
    {

    }

    public AreaData GetAssociatedArea()
    {
        return m_targetArea;
    }

    public int GetProgressValue()
    {
        return m_progressValue;
    }

    public int GetProgressMaxValue()
    {
        return m_progressMaxValue;
    }

    public int GetTimer()
    {
        return 0;
    }

    public bool IsReturnToBaseObjective()
    {
        return false;
    }

    public bool IsCompletionRequired()
    {
        return true;
    }

    public float GetHealthBar()
    {
        return m_progressBarValue;
    }

    public bool IsFollowUpReturnToBaseObjectiveMandatory()
    {
        return false;
    }

    public bool StopsReturnToBaseObjective()
    {
        return true;
    }

    public bool CategoriseAsOptional()
    {
        return false;
    }

    public CrewMemberData GetRescuedCrew(bool isLandedAtBase)
    {
        return null;
    }

    public PhasmidChampionData GetChampion()
    {
        return null;
    }

    public bool GetChampionWasDefeated()
    {
        return false;
    }

    public ObjectiveManager.OptionalObjectiveCompletion GetOptionalObjectiveCompletion(bool isLandedAtBase)
    {
        return null;
    }
}
