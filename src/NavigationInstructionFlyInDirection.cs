/*
 * Flies the ship along a fixed world direction for a set time, with no navigation object, then
 * finishes.
 */
using UnityEngine;
using JalreFen;

public class NavigationInstructionFlyInDirection : NavigationInstructionBase
{
    private Vector3 m_worldDirection;
    private float m_time;
    private float m_timeRunning;

    public NavigationInstructionFlyInDirection(ShipSystems sns, Vector3 worldDirection, float time) : base(sns,null)
    {
        m_worldDirection = worldDirection;
        m_time = time;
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
        // Frame time is summed here. For example, a time of 2 at 60 frames per second finishes
        // after about 120 calls, and a time of zero or less finishes on the first call.
        m_timeRunning += Time.deltaTime;
        if(m_timeRunning >= m_time)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        // The target point is placed 100 units ahead along the direction from the current position
        // on each call, so it keeps moving ahead of the ship. A non-unit direction scales that
        // distance.
        GetPlayerShip().GetMotionController().FlyDirectionBrakeNearUltraStrict(m_worldDirection,GetPlayerShip().transform.position + 100.0f * m_worldDirection);
        return InstructionBaseRunResult.IsStillRunning;
    }
}
