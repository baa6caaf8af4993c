/*
 * Flies the ship straight at the best target at full speed and finishes once it is closer than
 * m_range. It never aims ahead and never fires.
 */
using UnityEngine;
using Rewired;
using UnityEngine.SceneManagement;

public class NonPlayerShipInstructionReachRange : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShip m_ship;

    [SerializeField]
    private float m_range;

    [SerializeField]
    private TargetFinderBase m_targetIdentifier;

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
        
    }

    public override InstructionBaseRunResult Run()
    {
        var targetShip = m_targetIdentifier.GetBestTarget();

        // A missing or stealthed target keeps the instruction running without moving the ship,
        // rather than finishing it.
        if(targetShip == null || targetShip.IsStealthed())
        {
            return InstructionBaseRunResult.IsStillRunning;
        }

        var targetPosition = targetShip.GetPosition();

        var getTargetDirection = targetShip.GetPosition() - this.transform.position;

        m_ship.GetMovementBehaviour().DoFlyTowards(targetPosition, 1f);

        // Uses a strict less-than test against m_range. A range of 0 never finishes this way.
        if(getTargetDirection.magnitude < m_range)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
