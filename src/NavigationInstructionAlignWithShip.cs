/*
 * Keeps the player ship aligned with a point on another ship through the motion controller's
 * DoAlign. It passes the target ship's velocity and forward on each call, and finishes only when
 * the target transform or the target ship is null.
 */
using UnityEngine;
using JalreFen;

public class NavigationInstructionAlignWithShip : NavigationInstructionBase
{
    private Transform m_targetPosition;
    private Vector3 m_startingFaceDirection;
    private TargetIdentifier m_targetShip;

    public NavigationInstructionAlignWithShip(ShipSystems shipSystems, NavigationObject relatedObject, Transform targetPosition, TargetIdentifier targetShip) : base(shipSystems, relatedObject)
    {
        m_targetPosition = targetPosition;
        m_targetShip = targetShip;
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        
    }

    public override void DoBegin()
    {
        m_startingFaceDirection = m_targetPosition.position - GetPlayerShip().transform.position;
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        // For the Transform, Unity's overloaded equality also treats a destroyed object as null,
        // so a removed target ends the instruction instead of throwing.
        if(m_targetPosition == null || m_targetShip == null)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        // Velocity and forward are read fresh on every call, so the alignment follows the target
        // ship as it moves and turns.
        GetPlayerShip().GetMotionController().DoAlign(m_targetPosition.position, m_targetShip.GetVelocity(), 35.0f, 125.0f, m_targetShip.transform.forward);
        return InstructionBaseRunResult.IsStillRunning;
    }
}
