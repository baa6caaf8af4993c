/*
 * Moves a freighter through an area behind the player by sliding it along a straight line to the
 * waypoint for the next area. At that point it queues the hyperjump-arrive instruction. Enemy
 * spawning runs while this instruction is active, and the instruction ends early if the
 * freighter's area becomes the player's.
 */
using UnityEngine;

public class FreighterInstructionUpdateBehindPlayer : FreighterInstructionBase
{
    [SerializeField] private FreighterInstructionHyperjumpArrive m_hyperjumpArrive = null;
    [SerializeField] private FreighterInstructionRoutePlanner m_routePlannerInstruction = null;
    [SerializeField] private FreighterEnemySpawner m_enemySpawner = null;

    private Vector3 m_initialPosition;
    private Vector3 m_targetPosition;
    private float m_timeUntilCatchup;
    private float m_timeElapsed;

    private HyperspaceWaypoint m_arrivalWaypoint;

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoCancel()
    {
        m_enemySpawner.StopSpawning();
    }

    public override void DoBegin()
    {
        m_enemySpawner.StartSpawning();

        // The arrival waypoint is the one in the next area that links back to the current area,
        // where the freighter appears after the jump.
        m_arrivalWaypoint = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(m_routePlannerInstruction.GetNextArea()).FindWaypoint(m_routePlannerInstruction.GetCurrentArea());

        m_timeElapsed = 0.0f;
        m_initialPosition = GetFreighter().transform.position;

        HyperspaceWaypoint nextWaypoint = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(GetFreighter().GetObjectTracker().GetCurrentAreaData()).FindWaypoint(m_routePlannerInstruction.GetNextArea());
        m_targetPosition = nextWaypoint.transform.position; 

        float distanceToWaypoint = Vector3.Distance(m_initialPosition, m_targetPosition);
        // Catch-up time is the distance minus 200, divided by max speed. Example: 1000 units at
        // speed 50 gives 800 / 50 = 16 seconds.
        m_timeUntilCatchup = Mathf.Max(distanceToWaypoint - 200f) / GetFreighter().GetShip().GetMovementBehaviour().GetMotionController().GetMaxSpeed();
    }

    public override void DoFinish()
    {
        m_enemySpawner.StopSpawning();
    }

    public override InstructionBaseRunResult Run()
    {
        m_enemySpawner.ManualSpawnerUpdate();

        if (GetFreighter().GetObjectTracker().GetCurrentAreaData() == JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData())
        {
            return InstructionBaseRunResult.IsFinished;
        }

        m_timeElapsed += Time.deltaTime;
        // Vector3.Lerp clamps its factor, so once time runs out the freighter stays on the target
        // point.
        GetFreighter().transform.position = Vector3.Lerp(m_initialPosition, m_targetPosition, m_timeElapsed / m_timeUntilCatchup);

        if (m_timeElapsed >= m_timeUntilCatchup)
        {
            m_hyperjumpArrive.UseWaypoint(m_arrivalWaypoint);
            GetFreighter().GetInstructionRunner().QueueAction(m_hyperjumpArrive, false);
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
