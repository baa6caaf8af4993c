/*
 * Objective that counts as complete while the player ship is within m_range of a transform, or for
 * good once SetTaskAtWaypointComplete has been called. With m_reachOnce set, being in range
 * latches on first arrival. Otherwise it is recomputed each check, and the objective can drop back
 * to InProgress when the ship leaves. A wrapper object is shown exactly while one of the two
 * conditions holds.
 */
using UnityEngine;

public class MissionObjectiveReachWaypoint : MissionObjectiveBase
{
    [SerializeField] private Transform m_transformToReach;
    [SerializeField] private float m_range;
    [SerializeField] private bool m_reachOnce;
    [SerializeField] private SetActiveWrapper m_enableWhileInRange;
    
    private bool m_inRange;
    private bool m_completedTaskAtWaypoint;

    private AreaData m_cachedArea;

    private ProcessedLanguageData.ProcessedString m_cachedText;

    /// <summary>
    /// Overrides the range test: once called, the objective is complete wherever the ship is.
    /// </summary>
    public void SetTaskAtWaypointComplete()
    {
        m_completedTaskAtWaypoint = true;
    }
    
    public override ObjectiveManager.MissionObjectiveState GetCurrentObjectiveStateInternal()
    {
        if (m_completedTaskAtWaypoint || m_inRange)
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
        if (m_cachedText == null)
        {
            m_cachedText = JalreFen.Singleton<LanguageCatalogue>.Instance.GetNamedText("mission_objective_reach_waypoint").GetProcessed();
        }

        return m_cachedText;
    }

    public override AreaData GetAssociatedArea()
    {
        // Captured on first request from the area the player is in at that moment, and kept
        // afterwards.
        if (m_cachedArea == null)
        {
            m_cachedArea = JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData();
        }
        
        return m_cachedArea;
    }

    public override bool IsCompletionRequired()
    {
        return true;
    }

    public override void RunUpdateCheck()
    {
        base.RunUpdateCheck();
        
        // Example: with m_reachOnce true and m_inRange already true, the test is skipped and the
        // flag stays set; with m_reachOnce false it is recomputed on every call.
        if (!m_inRange || !m_reachOnce)
        {
            // Straight-line distance and inclusive: with a range of 10, a distance of exactly 10
            // counts as in range.
            m_inRange = (JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform.position - m_transformToReach.position).magnitude <= m_range;
        }

        m_enableWhileInRange.SetActiveFast(m_inRange || m_completedTaskAtWaypoint);
    }
}
