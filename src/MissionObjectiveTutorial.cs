/// <summary>
/// Objective made by a tutorial step. The step sets its value; it reads complete once the value
/// reaches the maximum. It is guidance only, so it never holds back mission completion.
/// </summary>
public class MissionObjectiveTutorial : MissionObjective
{
    private ObjectiveManager.MissionObjectiveInProgressDisplayType m_displayType;
    private int m_maxValue;
    private int m_value;
    private float m_healthBar;
    private ProcessedLanguageData.ProcessedString m_text;

    public MissionObjectiveTutorial(ObjectiveManager.MissionObjectiveInProgressDisplayType displayType, int maxValue, ProcessedLanguageData.ProcessedString text)
    {
        m_displayType = displayType;
        m_maxValue = maxValue;
        m_text = text;
    }

    public void SetValue(int value)
    {
        m_value = value;
    }

    public void SetHealthBar(float value)
    {
        m_healthBar = value;
    }

    public ObjectiveManager.MissionObjectiveState GetCurrentObjectiveState()
    {
        if (m_value >= m_maxValue)
        {
            return ObjectiveManager.MissionObjectiveState.Complete;
        }
        return ObjectiveManager.MissionObjectiveState.InProgress;
    }

    public ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return m_displayType;
    }

    public void RunUpdateCheck()
    {
    }

    public int GetProgressMaxValue()
    {
        return m_maxValue;
    }

    /// <summary>
    /// The area the ship is in: a tutorial objective is done where the player is, so it never adds
    /// jumps to the mission's route.
    /// </summary>
    public AreaData GetAssociatedArea()
    {
        return AreaManager.Instance.GetCurrentAreaInformation().GetAreaData();
    }

    public int GetProgressValue()
    {
        return m_value;
    }

    public int GetTimer()
    {
        return 0;
    }

    public ProcessedLanguageData.ProcessedString GetText()
    {
        return m_text;
    }

    public bool IsReturnToBaseObjective()
    {
        return false;
    }

    public bool IsCompletionRequired()
    {
        return false;
    }

    public float GetHealthBar()
    {
        return m_healthBar;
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
