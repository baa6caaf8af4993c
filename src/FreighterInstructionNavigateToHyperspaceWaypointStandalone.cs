/*
 * Flies a ship straight at a given hyperspace waypoint until it is within a serialized distance,
 * then queues a fake hyperjump instruction. It tracks no area or progress, so DoBegin does
 * nothing. SetWaypoint must be called before Run, because Run reads the waypoint every tick.
 */
using UnityEngine;

public class FreighterInstructionNavigateToHyperspaceWaypointStandalone : FreighterInstructionBase
{
    [SerializeField] private NonPlayerShip m_ship = null;
    [SerializeField] private float m_distanceThreshold;
    [SerializeField] private FreighterInstructionHyperjumpFakeStandalone m_fakeJumpInstruction = null;

    private HyperspaceWaypoint m_waypoint;

    private ShipAlignmentSlotBooking.ShipAlignment m_currentBooking;

    public void SetWaypoint(HyperspaceWaypoint waypoint)
    {
        m_waypoint = waypoint;
        // The fake jump instruction is pointed at the same waypoint here, so DoFinish can read it
        // back later as that instruction's current waypoint.
        m_fakeJumpInstruction.UseWaypoint(m_waypoint);
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        
    }

    public override void DoCancel()
    {
    }

    public override void DoFinish()
    {
        if (GetFreighter().GetTaggableItem().IsTagComplete())
        {
            GetFreighter().GetTaggableItem().ClearTag();
            m_fakeJumpInstruction.GetCurrentWaypoint().GetTaggableItem().InstantTag();
        }

        GetFreighter().GetInstructionRunner().QueueAction(m_fakeJumpInstruction, true);
    }

    public override InstructionBaseRunResult Run()
    {
        m_ship.GetMovementBehaviour().DoFlyTowards(m_waypoint.transform.position, 1.0f);

        // Unlike the steering target, distance here is measured from the ship's transform rather
        // than this component's transform.
        if (Vector3.Distance(m_waypoint.transform.position, m_ship.transform.position) < m_distanceThreshold)
        {
            m_ship.GetMovementBehaviour().Stop();
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
