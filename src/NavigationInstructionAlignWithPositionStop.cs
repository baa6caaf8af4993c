/*
 * Flies the ship toward a target transform using the motion controller's brake-near steering. It
 * finishes once within 10 units; m_ultraStrict chooses the strict variant of that steering.
 */
using UnityEngine;
using JalreFen;

public class NavigationInstructionAlignWithPositionStop : NavigationInstructionBase
{
    private Transform m_targetPosition;
    private Vector3 m_startingFaceDirection;
    private Transform m_extensionPosition;
    private bool m_ultraStrict;

    public NavigationInstructionAlignWithPositionStop(ShipSystems shipSystems,NavigationObject relatedObject, Transform targetPosition, Transform extensionPosition, bool ultraStrict) :base(shipSystems,relatedObject)
    {
        m_ultraStrict = ultraStrict;
        m_targetPosition = targetPosition;
        m_extensionPosition = extensionPosition;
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
        // This vector points from the target to the ship, so its negation away is the direction
        // from the ship to the target. Example: target at (0,0,50) and ship at the origin give
        // away = (0,0,50), and 50 units keeps it running.
        Vector3 distance = GetPlayerShip().GetMotionController().transform.position - m_targetPosition.position;
        if(distance.magnitude < 10.0f)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        Vector3 away = -distance;

        // Both branches aim at the same point; only the braking call differs.
        if(m_ultraStrict)
        {
            GetPlayerShip().GetMotionController().FlyDirectionBrakeNearUltraStrict(away,m_targetPosition.position);
        }else
        {
            GetPlayerShip().GetMotionController().FlyDirectionBrakeNear(away,m_targetPosition.position);
        }
        
        return InstructionBaseRunResult.IsStillRunning;
    }
}
