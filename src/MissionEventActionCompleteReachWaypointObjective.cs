/*
 * Marks the linked waypoint objective's task at the waypoint as complete.
 */
using UnityEngine;

public class MissionEventActionCompleteReachWaypointObjective : MissionEventAction
{
    [SerializeField] private MissionObjectiveReachWaypoint m_waypointObjective;

    public override void PerformAction()
    {
        m_waypointObjective.SetTaskAtWaypointComplete();
    }
}
