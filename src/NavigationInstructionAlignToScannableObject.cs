/*
 * Flies the player ship to a scannable object's navigate-toward node. Once within m_radius it
 * turns the ship toward the align-to node and hands the scannable to the comms station only while
 * the ship faces it closely enough. Run never returns IsFinished, so the instruction only ends
 * from outside, and DoCancel and DoFinish clear the station's scannable.
 */
using UnityEngine;

public class NavigationInstructionAlignToScannableObject : NavigationInstructionBase
{
    private ScannableObject m_scannable;
    private float m_radius;
    public NavigationInstructionAlignToScannableObject(ShipSystems sns, ScannableObject scannable, float radius) : base(sns,scannable)
    {
        m_scannable = scannable;
        m_radius = radius;
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        GetPlayerShip().GetShipStations().GetCommsStation().SetScannable(null);
    }

    public override void DoBegin()
    {
        
    }

    public override void DoFinish()
    {
        GetPlayerShip().GetShipStations().GetCommsStation().SetScannable(null);
    }

    public override InstructionBaseRunResult Run()
    {
        Vector3 vecToMoveTowards = m_scannable.GetNavigateTowardNode().position - GetPlayerShip().GetMotionController().transform.position;
        // Outside the radius the scannable is withdrawn, so scanning is offered only in range. The
        // distance is measured from the motion controller's transform.
        if(vecToMoveTowards.magnitude > m_radius)
        {
            GetPlayerShip().GetShipStations().GetCommsStation().SetScannable(null);
            GetPlayerShip().GetMotionController().FlyTowards(m_scannable.GetNavigateTowardNode().position);
        }else{ //align with the object
            Vector3 alignmentPoint = (m_scannable.GetAlignToNode().position - GetPlayerShip().GetMotionController().transform.position).normalized;
            GetPlayerShip().GetMotionController().RotateToDirection(alignmentPoint);
            // A dot product below 0.6, more than about 53 degrees off, withdraws the scannable
            // again, so turning away cancels the offer on the same call.
            if(Vector3.Dot(alignmentPoint,GetPlayerShip().transform.forward) < 0.6f)
            {
                GetPlayerShip().GetShipStations().GetCommsStation().SetScannable(null);
            }else
            {
                GetPlayerShip().GetShipStations().GetCommsStation().SetScannable(m_scannable);
            }
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
