/*
 * Orbits the navigation object between the minimum and maximum orbit distances and never finishes
 * by itself. Its Run issues exactly the same AimTowardsOrbit call as NavigationInstructionOrbit.
 */
using UnityEngine;
using JalreFen;

public class NavigationInstructionOrbitAndAttack : NavigationInstructionBase
{
    private float m_minOrbit;
    private float m_maxOrbit;

    public NavigationInstructionOrbitAndAttack(ShipSystems shipSystems,NavigationObject relatedObject, float minOrbit, float maxOrbit) : base(shipSystems,relatedObject)
    {
        m_minOrbit = minOrbit;
        m_maxOrbit = maxOrbit;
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
        GetPlayerShip().GetMotionController().AimTowardsOrbit(GetNavigationObject().transform.position, m_minOrbit, m_maxOrbit, GetNavigationObject(),false,Vector3.zero,false);
        return InstructionBaseRunResult.IsStillRunning;
    }
}
