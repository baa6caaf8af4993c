/*
 * Moves a freighter along its route while it is in an area ahead of the player, placing it by
 * interpolation instead of flying it. DoBegin recovers its position from the planner's stored
 * progress and works out how long the rest takes at a quarter of top speed. Run spawns enemies,
 * advances position and progress, and hands the freighter into the next area when the time runs
 * out. It also finishes as soon as the freighter's area matches the player's.
 */
using UnityEngine;

public class FreighterInstructionUpdateAheadOfPlayer : FreighterInstructionBase
{
    [SerializeField] private FreighterEnemySpawner m_enemySpawner = null;
    [SerializeField] private FreighterInstructionRoutePlanner m_routePlannerInstruction = null;

    private Vector3 m_initialPosition;
    private Vector3 m_destination;

    private float m_timeElapsed;
    private float m_timeToNextGate;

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
        m_timeElapsed = 0.0f;
        Vector3 startPosition = transform.position;
        if (m_routePlannerInstruction.GetPreviousArea() != null)
        {
            HyperspaceWaypoint nextWaypoint = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(GetFreighter().GetObjectTracker().GetCurrentAreaData()).FindWaypoint(m_routePlannerInstruction.GetPreviousArea());
            // This uses the same start rule as on-screen navigation: the previous area's arrival
            // spawn, pulled back 100 units.
            startPosition = nextWaypoint.GetIncomingSpawnPosition() - nextWaypoint.GetForwardDirection() * 100f;
        }

        if (m_routePlannerInstruction.GetNextArea() != null)
        {
            HyperspaceWaypoint nextWaypoint = JalreFen.Singleton<AreaManager>.Instance.GetAreaInformation(GetFreighter().GetObjectTracker().GetCurrentAreaData()).FindWaypoint(m_routePlannerInstruction.GetNextArea());
            m_destination = nextWaypoint.GetIncomingSpawnPosition();
        }
        else
        {
            m_destination = startPosition;
        }

        // Resumes from saved progress. Example: progress 0.4 places the freighter 40% of the way
        // from the start to the destination.
        m_initialPosition = Vector3.Lerp(startPosition, m_destination, m_routePlannerInstruction.GetCurrentAreaProgress());

        // Time is the remaining distance over a quarter of max speed. Example: 600 units at max
        // speed 40 gives 600 / 10 = 60 seconds.
        m_timeToNextGate = Vector3.Distance(m_initialPosition, m_destination) / (0.25f * GetFreighter().GetShip().GetMovementBehaviour().GetMotionController().GetMaxSpeed());

        m_enemySpawner.StartSpawning();
    }

    public override void DoFinish()
    {
        m_enemySpawner.StopSpawning();
    }

    public override InstructionBaseRunResult Run()
    {
        m_enemySpawner.ManualSpawnerUpdate();

        m_timeElapsed += Time.deltaTime;

        // Progress written here runs from 0 to 1 over the remaining segment only, so it restarts
        // at 0 instead of continuing from the saved value.
        if (m_timeElapsed < m_timeToNextGate)
        {
            float modifier = Mathf.Clamp01(m_timeElapsed / m_timeToNextGate);
            m_routePlannerInstruction.SetCurrentAreaProgress(modifier);
            GetFreighter().transform.position = Vector3.Lerp(m_initialPosition, m_destination, modifier);
        }
        else
        {
            // In the last area GetNextArea is null, so the freighter waits at the destination
            // until the player's area matches.
            AreaData nextArea = m_routePlannerInstruction.GetNextArea();
            if (nextArea != null)
            {
                m_routePlannerInstruction.MoveToNextArea();
                m_routePlannerInstruction.SetCurrentAreaProgress(0.0f);
                GetFreighter().GetObjectTracker().SetCurrentAreaData(nextArea);
                // The ship is reparented under the next area's spawning hierarchy, together with
                // the tracker and path index changes above.
                GetFreighter().GetShip().transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetSpawningHierarchy(nextArea, true);
                return InstructionBaseRunResult.IsFinished;
            }
        }

        if (GetFreighter().GetObjectTracker().GetCurrentAreaData() == JalreFen.Singleton<AreaManager>.Instance.GetCurrentAreaInformation().GetAreaData())
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
