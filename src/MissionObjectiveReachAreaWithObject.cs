/*
 * Objective completed once a tractor-beam object is in the target area, judged by the object's own
 * current area rather than the player's. The completion flag latches, so the objective stays
 * complete even if the object is later moved out of the area.
 */
using UnityEngine;

public class MissionObjectiveReachAreaWithObject : MissionObjectiveBase
{
    [SerializeField] private AreaData m_forArea;
    [SerializeField] private TractorBeamGrabbableObject m_objectToRetrieve;
    /// <summary>
    /// Named-text key for the object's display name; it is looked up again on each GetText call.
    /// </summary>
    [SerializeField] [NamedText] private string m_objectName;
    
    private bool m_isComplete;
    private float m_completionTime;

    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
        if (m_isComplete)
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
        // The text takes two arguments: the area's inline name first, then the processed object
        // name.
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_reach_area_with_object").GetProcessed(
            m_forArea.GetFullNameFormattedInline(), JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText(m_objectName).GetProcessed());
    }

    public override void RunUpdateCheck()
    {
        // Tested on every call, even after completion; a later mismatch never clears the flag.
        if (m_objectToRetrieve.GetCurrentArea() == GetAssociatedArea())
        {
            m_isComplete = true;
        }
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
