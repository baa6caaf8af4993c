/*
 * Orbits the ship around the navigation object between the minimum and maximum orbit distances.
 * Run never returns IsFinished, so the instruction only ends from outside.
 */
using UnityEngine;
using JalreFen;

public class NavigationInstructionOrbit : NavigationInstructionBase
{
    private float m_minOrbit;
    private float m_maxOrbit;

    public NavigationInstructionOrbit(ShipSystems shipSystems,NavigationObject relatedObject, float minOrbit, float maxOrbit) : base(shipSystems,relatedObject)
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
        // A zero vector and false flags are passed, unlike NavigationInstructionOrbitToAlignment,
        // which passes a direction and true flags.
        GetPlayerShip().GetMotionController().AimTowardsOrbit(GetNavigationObject().transform.position, m_minOrbit, m_maxOrbit, GetNavigationObject(),false,Vector3.zero,false);
        return InstructionBaseRunResult.IsStillRunning;
    }
}
