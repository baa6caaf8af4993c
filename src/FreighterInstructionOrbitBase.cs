/*
 * Keeps the freighter orbiting the station returned by ContextControl, at a radius between the two
 * serialized bounds. It finishes once the route planner reports it has not arrived and the
 * player's navigation system has taken off at least once.
 */
using UnityEngine;

public class FreighterInstructionOrbitBase : FreighterInstructionBase
{
    [SerializeField] private float m_orbitMin = 250f;
    [SerializeField] private float m_orbitMax = 350f;

    [SerializeField] private FreighterInstructionRoutePlanner m_routePlannerInstruction = null;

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
        Vector3 targetPoint = JalreFen.Singleton<ContextControl>.Instance.GetAthenaStation().transform.position;
        GetFreighter().GetShip().GetMovementBehaviour().DoOrbit(targetPoint, Vector3.zero, m_orbitMin, m_orbitMax, 1f);

        // HasArrived is also false while the planner has no path, so a freighter with no route can
        // still finish here once takeoff has happened.
        if (!m_routePlannerInstruction.HasArrived() && JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetNavigationSystem().HasEverTakenOff())
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
