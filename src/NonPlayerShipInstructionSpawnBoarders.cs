/*
 * Docks this enemy ship onto the player ship, opens the player's cargo bay door and spawns a
 * random group of boarders that walk into the ship, then pulls the ship away. DoBegin attaches the
 * ship to the player at m_dockVector and builds the spawn list. Run then drives a timed state
 * machine (PreSpawn, Spawning, WaitForFinish, Finished), and it only moves forward while the
 * attached motion is nearly settled. The door's open request and breach block are held from the
 * first docked frame. WaitForFinish, DoCancel, DoFinish or OnRunnerDisabled releases them, and
 * m_hasRequestedOpen pairs each request with one release.
 */
using UnityEngine;

public class NonPlayerShipInstructionSpawnBoarders : NonPlayerShipInstructionBase
{
    public enum State
    {
        PreSpawn,
        Spawning,
        WaitForFinish,
        Finished
    }
    [SerializeField]
    private NonPlayerShip m_ship;
    [SerializeField]
    private Transform[] m_startingPosition;
    [SerializeField]
    private Transform[] m_walkToPositions;
    [SerializeField]
    private float m_initialDelay = 3f;
    [SerializeField]
    private float m_spawnDelay = 0.2f;
    [SerializeField]
    private float m_finishDelay = 3f;
    [SerializeField]
    private Vector3 m_dockVector;
    [SerializeField]
    private Vector3 m_detachFromOffset;
    [SerializeField]
    private NonPlayerShipAlignmentBookingShare m_alignmentBookingShare;
    [SerializeField]
    private float m_doorOpenDelay = 1.5f;
    [SerializeField]
    private Animator m_dockingAnimator;
    [SerializeField]
    private GameObject m_normalPhasmidPrefab;
    [SerializeField]
    private GameObject[] m_tougherPhasmidPrefab;
    [SerializeField]
    private bool m_debugSpawns;
    /// <summary>
    /// Seconds spent in the current state. It is reset to zero on each state change and after each
    /// spawn, and it only grows on frames where the ship counts as docked.
    /// </summary>
    private float m_time;
    /// <summary>
    /// Index of the next entry of m_toSpawn to create. It also picks the start and walk-to
    /// transforms for that boarder.
    /// </summary>
    private int m_numSpawned;
    private State m_state;
    /// <summary>
    /// True between RequestOpen on the cargo bay door and its matching EndOpenRequest. Every
    /// cleanup path checks it, so the door request is ended once and is never ended without having
    /// been made.
    /// </summary>
    private bool m_hasRequestedOpen;
    private GameObject[] m_toSpawn;
    public bool HasCompleted()
    {
        return m_state == State.Finished;
    }

    public override bool CanCancel()
    {
        return false;
    }

    public override void DoBegin()
    {
        m_dockingAnimator.SetBool("IsDocking", true);
        m_dockingAnimator.SetBool("IsDocked", false);
        m_state = State.PreSpawn;
        m_numSpawned = 0;
        m_time = 0f;
        TargetIdentifier playerShip = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
        // The ship is attached to the player ship's transform, so it moves with the player while
        // docking. DoCancel, DoFinish and OnRunnerDisabled each call ExitParentedMode to undo
        // this.
        m_ship.GetMovementBehaviour().GetGenericMotionController().EnterParentedMode(playerShip.transform, m_dockVector);

        JalreFen.Singleton<CrewMiscSpeechTriggers>.Instance.DoExternalTrigger(CrewMiscSpeechTriggers.SpeechExternalTrigger.EnemyBoarding);

        if (JalreFen.Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam).Count == 0)
        {
            //if no others are alive already, alert player
            JalreFen.Singleton<ShipComputerSpeechHooks>.Instance.DoBoarders();
        }

        // The list is built once per run, so the count and mix of boarders stay fixed while
        // Spawning indexes into it.
        m_toSpawn = GetSpawningList();
        
    }

    /// <summary>
    /// Picks a random total and a random tough count from the current difficulty setting and puts
    /// the tough entries first. Integer Random.Range excludes its upper bound, so the +1 lets both
    /// maxima be chosen. Example: a total of 5 and a tough count of 2 give [T, T, N, N, N], with
    /// each T drawn at random from m_tougherPhasmidPrefab. A tough count at or above the total
    /// makes every entry tough.
    /// </summary>
    private GameObject[] GetSpawningList()
    {
        GameDifficultySettings.DifficultySetting setting = JalreFen.Singleton<MissionManager>.Instance.GetCurrentDifficultySetting();
        int numToSpawn = UnityEngine.Random.Range(setting.m_minBoardersTotal, setting.m_maxBoardersTotal+1);
        int tougherCount = UnityEngine.Random.Range(setting.m_minBoardersTougher, setting.m_maxBoardersTougher+1);
        //generate list of from the two prefabs [...TN] where N is normal T is tough
        GameObject[] prefabArray = new GameObject[numToSpawn];
        for(int i = 0; i < numToSpawn; i++)
        {
            if(i < tougherCount)
            {
                //is tougher
                prefabArray[i] = m_tougherPhasmidPrefab[Random.Range(0, m_tougherPhasmidPrefab.Length)];
            }
            else
            {
                //is normal
                prefabArray[i] = m_normalPhasmidPrefab; 
            }
        }
        return prefabArray;
    }

    public override void DoCancel()
    {
        m_dockingAnimator.SetBool("IsDocking", false);
        m_dockingAnimator.SetBool("IsDocked", false);
        m_ship.GetMovementBehaviour().GetGenericMotionController().ExitParentedMode();
        m_alignmentBookingShare.ReturnCurrentAlignment();
        // Ends the door request only if this instruction made one.
        if (m_hasRequestedOpen)
        {
            ShipExternalDoor door = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner()
                .GetShipSystems().GetCargoBayDoor();
            door.SetBreachBlocked(false);
            door.EndOpenRequest();
            m_hasRequestedOpen = false;
        }
    }

    /// <summary>
    /// Same release as DoCancel but without the animator reset, for when the runner is disabled
    /// partway through.
    /// </summary>
    public override void OnRunnerDisabled()
    {
        m_ship.GetMovementBehaviour().GetGenericMotionController().ExitParentedMode();
        m_alignmentBookingShare.ReturnCurrentAlignment();
        
        if (m_hasRequestedOpen)
        {
            ShipExternalDoor door = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner()
                .GetShipSystems().GetCargoBayDoor();
            door.SetBreachBlocked(false);
            door.EndOpenRequest();
            m_hasRequestedOpen = false;
        }
    }

    public override void DoFinish()
    {
        m_dockingAnimator.SetBool("IsDocking", false);
        m_dockingAnimator.SetBool("IsDocked", false);
        m_ship.GetMovementBehaviour().GetGenericMotionController().ExitParentedMode();
        if (m_hasRequestedOpen)
        {
            ShipExternalDoor door = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner()
                .GetShipSystems().GetCargoBayDoor();
            door.SetBreachBlocked(false);
            door.EndOpenRequest();
            m_hasRequestedOpen = false;
        }
    }

    public override InstructionBaseRunResult Run()
    {
        if (m_ship.GetMovementBehaviour().GetGenericMotionController() == null)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        // A GetParentedModeDelta below 0.5 is the docked condition. Until it holds, the state
        // machine does not tick, so no delay elapses and nothing spawns while the ship is still
        // closing in.
        if (m_ship.GetMovementBehaviour().GetGenericMotionController().GetParentedModeDelta() < 0.5f)
        {
            // The door is opened once per docking, and breaching is blocked while it is held open
            // for the boarders.
            if (!m_hasRequestedOpen)
            {
                ShipExternalDoor door = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCargoBayDoor();
                door.SetBreachBlocked(true);
                door.RequestOpen();
                m_hasRequestedOpen = true;
            }
            m_dockingAnimator.SetBool("IsDocking", false);
            m_dockingAnimator.SetBool("IsDocked", true);
            switch (m_state)
            {
                case State.PreSpawn:
                    // Waits m_initialDelay seconds of docked time, 3 by default, before the first
                    // boarder appears.
                    m_time += Time.deltaTime;
                    if (m_time > m_initialDelay)
                    {
                        m_state = State.Spawning;
                        m_time = 0f;
                        
                    }
                    break;
                case State.Spawning:

                    m_time += Time.deltaTime;
                    // Spawns one boarder each m_spawnDelay. With the default 0.2 seconds, five
                    // boarders take a little over one second.
                    if (m_time > m_spawnDelay)
                    {
                        m_time = 0f;
                        GameObject spawned = GameObject.Instantiate(m_toSpawn[m_numSpawned]);
                        // Boarders are placed under the player's ship systems and given its
                        // default nav mesh area, so they path inside the player ship.
                        spawned.transform.parent = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().transform;
                        spawned.GetComponent<CharacterMovementController>().SetNavMeshArea(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetDefaultNavMeshArea());
                        // Spawn points and walk targets are reused in turn, using the spawn index
                        // modulo m_walkToPositions.Length. When there are more boarders than
                        // positions, some boarders share positions.
                        spawned.GetComponent<EnemyBoarderController>().StartBoarding(m_startingPosition[m_numSpawned % m_walkToPositions.Length], m_walkToPositions[m_numSpawned % m_walkToPositions.Length]);
                        m_numSpawned++;
                        // m_time was just reset for this spawn, so the WaitForFinish delay counts
                        // from the last boarder.
                        if (m_numSpawned == m_toSpawn.Length)
                        {
                            m_state = State.WaitForFinish;
                        }
                    }
                    break;
                case State.WaitForFinish:
                    m_time += Time.deltaTime;
                    if (m_time > m_finishDelay)
                    {
                        // Moving the attached offset to m_detachFromOffset pulls the ship away
                        // while it stays attached. ExitParentedMode happens later, in DoFinish.
                        m_ship.GetMovementBehaviour().GetGenericMotionController().SetParentedModeOffset(m_detachFromOffset);
                        m_dockingAnimator.SetBool("IsDocking", false);
                        m_dockingAnimator.SetBool("IsDocked", false);
                        if (m_hasRequestedOpen)
                        {
                            ShipExternalDoor door = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetCargoBayDoor();
                            door.SetBreachBlocked(false);
                            door.EndOpenRequest();
                            m_hasRequestedOpen = false;
                        }
                        
                        m_state = State.Finished;
                    }
                    break;
                case State.Finished:
                    return InstructionBaseRunResult.IsFinished;
            }
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
