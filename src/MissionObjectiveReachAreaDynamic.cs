/*
 * Latched reach-area objective whose target comes from mission data passed to SetUp rather than
 * from a serialized field. SetUp must run before GetText, GetAssociatedArea or RunUpdateCheck,
 * because each reads m_missionData. Once completed, nothing in this class clears the flag.
 */
using UnityEngine;

public class MissionObjectiveReachAreaDynamic : MissionObjectiveDynamic
{
    private bool m_hasBeenCompleted;
    private float m_completionTime;

    private MissionDataDynamic m_missionData;
    
    public override void SetUp(MissionDataDynamic missionData, MissionPrefab missionPrefab)
    {
        m_missionData = missionData;
    }

    /// <summary>
    /// Never reports Failed; the latch alone chooses between Complete and InProgress.
    /// </summary>
    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
        if (m_hasBeenCompleted)
        {
            return ObjectiveManager.MissionObjectiveState.Complete;
        }

        return ObjectiveManager.MissionObjectiveState.InProgress;
    }
    
    public override ObjectiveManager.MissionObjectiveInProgressDisplayType GetDisplayType()
    {
        return ObjectiveManager.MissionObjectiveInProgressDisplayType.Blank;
    }
    
    public override ProcessedLanguageData.ProcessedString GetText()
    {
        // The target area is read from the mission data on every call, so the text follows any
        // change to it.
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_reach_area").GetProcessed(
            m_missionData.GetTargetArea().GetFullNameFormattedInline());
    }

    public override void RunUpdateCheck()
    {
        if (!m_hasBeenCompleted)
        {
            // Compares the player's current area with the mission's target area, and only while
            // not yet complete.
            if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == GetAssociatedArea())
            {
                m_hasBeenCompleted = true;
            }
        }
        
        // The base check runs after the flag update, so it sees this call's result.
        base.RunUpdateCheck();
    }

    public override AreaData GetAssociatedArea()
    {
        return m_missionData.GetTargetArea();
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }
}
