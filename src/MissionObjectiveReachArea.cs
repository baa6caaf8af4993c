/*
 * Objective completed when the player's current area equals the serialized target area. Completion
 * latches in RunUpdateCheck and stays set until Uncomplete clears it, after which the next check
 * can complete it again.
 */
using UnityEngine;

public class MissionObjectiveReachArea : MissionObjectiveBase
{
    [SerializeField] private AreaData m_forArea;
    
    private bool m_hasBeenCompleted;
    private float m_completionTime;

    /// <summary>
    /// Clears the latch only; if the player is still in the target area, the next RunUpdateCheck
    /// sets it again.
    /// </summary>
    public void Uncomplete()
    {
        m_hasBeenCompleted = false;
    }

    /// <summary>
    /// Never reports Failed; only the latch decides between Complete and InProgress.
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
        // The target area's inline formatted name fills the reach-area text.
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_reach_area").GetProcessed(
            m_forArea.GetFullNameFormattedInline());
    }

    public override void RunUpdateCheck()
    {
        if (!m_hasBeenCompleted)
        {
            // Tested only while incomplete, but the base update below runs on every call.
            if (JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData() == GetAssociatedArea())
            {
                m_hasBeenCompleted = true;
            }
        }
        
        base.RunUpdateCheck();
    }

    public override AreaData GetAssociatedArea()
    {
        return m_forArea;
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }
}
