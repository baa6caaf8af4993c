/*
 * Flies the ship straight at a target transform and finishes once within 30 units, with no setup
 * or cleanup.
 */
using UnityEngine;
using JalreFen;

public class NavigationInstructionReachPosition : NavigationInstructionBase
{
    private Transform m_targetPosition;

    public NavigationInstructionReachPosition(ShipSystems shipSystems,NavigationObject relatedObject, Transform targetPosition) : base(shipSystems,relatedObject)
    {
        m_targetPosition = targetPosition;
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
        
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        // Distance is taken from the motion controller's transform. At 29 units the instruction
        // finishes before another FlyTowards call is issued.
        Vector3 dragToAlignment = GetPlayerShip().GetMotionController().transform.position - m_targetPosition.position;
        if(dragToAlignment.magnitude < 30.0f)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        GetPlayerShip().GetMotionController().FlyTowards(m_targetPosition.position);
        return InstructionBaseRunResult.IsStillRunning;
    }
}
