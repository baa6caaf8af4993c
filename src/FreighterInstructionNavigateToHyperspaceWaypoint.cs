/*
 * Flies a freighter toward a hyperspace waypoint in its current area and reports how far through
 * that area it has got. DoBegin fixes a start point and an end point from the route planner's
 * previous and next areas. Run steers the ship each tick and writes its progress back into the
 * shared route planner. DoFinish then queues the hyperjump instruction to take over.
 * SetNavigationTarget must be called before Run, because Run reads the waypoint every tick.
 */
using UnityEngine;

public class FreighterInstructionNavigateToHyperspaceWaypoint : FreighterInstructionBase
{
    [SerializeField] private NonPlayerShip m_ship = null;
    [SerializeField] private FreighterInstructionHyperjump m_hyperjumpBehaviour = null;
    [SerializeField] private FreighterInstructionRoutePlanner m_routePlanner = null;

    private Transform m_waypoint;
    private float m_distanceThreshold;

    private Vector3 m_startPosition;
    private Vector3 m_endPosition;

    private ShipAlignmentSlotBooking.ShipAlignment m_currentBooking;

    /// <summary>
    /// The route planner calls this before it queues this instruction. Run dereferences the
    /// waypoint, so the target has to be set first.
    /// </summary>
    public void SetNavigationTarget(Transform target, float distanceThreshold)
    {
        m_waypoint = target;
        m_distanceThreshold = distanceThreshold;
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        // The start point is the previous area's arrival waypoint spawn, pulled back 100 units
        // along that waypoint's forward direction. With no previous area, the freighter's own
        // position is used.
        if (m_routePlanner.GetPreviousArea() != null)
        {
            HyperspaceWaypoint previousWaypoint = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(GetFreighter().GetObjectTracker().GetCurrentAreaData()).FindWaypoint(m_routePlanner.GetPreviousArea());
            m_startPosition = previousWaypoint.GetIncomingSpawnPosition() - previousWaypoint.GetForwardDirection() * 100f;
        }
        else
        {
            m_startPosition = transform.position;
        }

        // The end point is the spawn position of the waypoint that leads to the next area. With no
        // next area it falls back to the current position, so start and end are nearly equal.
        if (m_routePlanner.GetNextArea() != null)
        {
            HyperspaceWaypoint nextWaypoint = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(GetFreighter().GetObjectTracker().GetCurrentAreaData()).FindWaypoint(m_routePlanner.GetNextArea());
            m_endPosition = nextWaypoint.GetIncomingSpawnPosition();
        }
        else
        {
            m_endPosition = transform.position;
        }
    }

    public override void DoCancel()
    {
    }

    public override void DoFinish()
    {
        // A completed tag on the freighter is moved onto the waypoint it is about to jump through.
        if (GetFreighter().GetTaggableItem().IsTagComplete())
        {
            GetFreighter().GetTaggableItem().ClearTag();
            m_hyperjumpBehaviour.GetCurrentWaypoint().GetTaggableItem().InstantTag();
        }

        GetFreighter().GetInstructionRunner().QueueAction(m_hyperjumpBehaviour, true);
    }

    public override InstructionBaseRunResult Run()
    {
        // Once the freighter's tracked area is no longer the player's area, the ship stops and the
        // instruction ends.
        if (GetFreighter().GetObjectTracker().GetCurrentAreaData() != JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData())
        {
            m_ship.GetMovementBehaviour().Stop();
            return InstructionBaseRunResult.IsFinished;
        }

        // Progress is 1 minus the clamped ratio of remaining distance to total distance, where the
        // total is shortened by 250. Example: start to end of 1250 gives a total of 1000, and 400
        // units from the end gives progress 0.6.
        float totalDistance = (m_startPosition - m_endPosition).magnitude - 250f;
        float currentDistance = (transform.position - m_endPosition).magnitude;
        float currentProgress = 1.0f - Mathf.Clamp01(currentDistance / totalDistance);
        m_routePlanner.SetCurrentAreaProgress(currentProgress);

        m_ship.GetMovementBehaviour().DoFlyTowards(m_waypoint.transform.position, 1.0f);

        // Arrival is measured to the waypoint transform, not to the end point that is used for
        // progress.
        if (Vector3.Distance(m_waypoint.transform.position, transform.position) < m_distanceThreshold)
        {
            m_ship.GetMovementBehaviour().Stop();
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
