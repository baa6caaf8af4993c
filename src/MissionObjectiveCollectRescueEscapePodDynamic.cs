/*
 * Rescue objective for dynamic missions. SetUp finds the escape pod's grabbable object in the
 * mission prefab's target area, listens for its tractor-beam release, and takes the mission's crew
 * member off the campaign's rescuable list. The objective turns Complete after a release reported
 * inside the ship, and nothing sets it back.
 */
using UnityEngine;

public class MissionObjectiveCollectRescueEscapePodDynamic : MissionObjectiveDynamic
{
    private MissionDataDynamic m_missionDataDynamic;
    private bool m_isComplete;

    public override void SetUp(MissionDataDynamic missionData, MissionPrefab missionPrefab)
    {
        m_missionDataDynamic = missionData;
        // Takes the first escape pod under the area hierarchy and the first grabbable object under
        // that pod.
        missionPrefab.GetAreaHierarchy(missionData.GetTargetArea()).GetComponentInChildren<TractorBeamEscapePodDynamic>().GetComponentInChildren<TractorBeamGrabbableObject>().OnTractorBeamRelease += OnRelease;
        // The crew member leaves the rescuable list at setup, before any rescue happens and
        // whatever the outcome.
        JalreFen.Singleton<SaveTypeAccess>.Instance.GetCampaignData().GetData().RemoveFromRescuableList(missionData.GetRescueCrewMember());
    }

    private void OnRelease(bool isInShip)
    {
        // Only a release inside the ship completes the objective.
        if (isInShip)
        {
            m_isComplete = true;
        }
    }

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
        // The crew member's second name fills in the localized objective text.
        return JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_collect_escape_pod").GetProcessed(m_missionDataDynamic.GetRescueCrewMember().GetSecondName());
    }

    public override AreaData GetAssociatedArea()
    {
        return m_missionDataDynamic.GetTargetArea();
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }
}
