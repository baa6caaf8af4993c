using UnityEngine;

/// <summary>
/// An example implementation of a 'stock' playlist which an NPC follows when undertaking combat with the player.
/// This handles the basic behaviours of attack, flee when health is low, idle when there is no target, and
/// allow for a sequential order of attack if applicable
/// </summary>
public class NonPlayerShipStandardAIPlaylist : MonoBehaviour, UpdateList.ManualUpdateable
{
    /// <summary>
    /// Set an idle state to empty if the playlist should be ignore whilst there is no target
    /// </summary>
    [SerializeField]
    NonPlayerShipInstructionBase m_idleInstruction;

    /// <summary>
    /// The instruction to undertake when the ship is destroyed
    /// </summary>
    [SerializeField]
    NonPlayerShipInstructionBase m_destroyInstruction;

    /// <summary>
    /// The playlist undertak when there is a target
    /// </summary>
    [SerializeField]
    NonPlayerShipInstructionBase[] m_playlist;

    /// <summary>
    /// Reference to the associated ship core
    /// </summary>
    [SerializeField]
    NonPlayerShip m_ship;

    /// <summary>
    /// Reference to the ship's primary target finder
    /// </summary>
    [SerializeField]
    TargetFinderBase m_targetFinder;

    /// <summary>
    /// Reference to the Instruction Runner component
    /// </summary>
    [SerializeField]
    InstructionRunner m_instructionRunner;

    /// <summary>
    /// Reference to the ship's damageable hull
    /// </summary>
    [SerializeField]
    DamageableFighterShipHull m_damageableHull;

    /// <summary>
    /// Can this ship return to Idle mode after the playlist is deemed 'complete'
    /// </summary>
    [SerializeField]
    bool m_canReturnToIdle;

    /// <summary>
    /// After the active time exceeds the time set here, the AI will flee. Zero disables this.
    /// </summary>
    [SerializeField]
    float m_expiryTime;

    /// <summary>
    /// When fleeing, follow this instruction until the ship goes off-screen.
    /// </summary>
    [SerializeField]
    NonPlayerShipInstructionBase m_fleeInstruction;

    /// <summary>
    /// When flee is triggered, but ship still has a target, optionally launch / abort the target instead of fleeing.
    /// Use only for missiles / torpedo like aiming behaviours.
    /// </summary>
    [SerializeField]
    NonPlayerShipInstructionBase m_launchInstruction;

    [SerializeField]
    bool m_balanceFleeOnHoldOff = true;

    enum CurrentState
    {
        Idle,
        FollowingPlaylist,
        Destroyed,
        Fleeing,
    }

    /// <summary>
    /// Defaults to Idle, so with no target the idle instruction is queued first.
    /// </summary>
    CurrentState m_currentState;
    int m_currentPlaylistPosition = 0;
    float m_activeTimer = 0.0f;

    void Start()
    {
        // Hooks the hull's destruction so any state can switch to Destroyed.
        m_damageableHull.OnDestroy += DoDestroy;
    }

    public bool IsFleeing()
    {
        return m_currentState == CurrentState.Fleeing;
    }

    public bool IsDestroyed()
    {
        return m_currentState == CurrentState.Destroyed;
    }

    public void DoLaunch()
    {
        m_ship.GetSoftCollider().SetSoftColliderEnabled(false);
        m_instructionRunner.QueueAction(m_launchInstruction, true);
    }

    public bool CanFlee()
    {
        return m_balanceFleeOnHoldOff;
    }

    /// <summary>
    /// Causes the ship to break free of the combat AI and flee to offscreen / no longer target the player.
    /// </summary>
    public void Flee()
    {
        // Destroyed is final; fleeing cannot override it.
        if (m_currentState != CurrentState.Destroyed)
        {
            m_instructionRunner.CancelAll();
            m_currentState = CurrentState.Fleeing;
        }
    }

    /// <summary>
    /// Causes the ship to become destroyed, and stop targeting/attacking 
    /// </summary>
    /// <param name="di"></param>
    public void DoDestroy(DamageInformation di = null)
    {
        m_instructionRunner.CancelAll();
        m_currentState = CurrentState.Destroyed;
    }

    public float GetActiveTimer()
    {
        return m_activeTimer;
    }

    private void OnEnable()
    {
        UpdateList.RegisterUpdate(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterUpdate(this);
    }

    /// <summary>
    /// Will run 'something' when it's time for the AI to do 'something'
    /// </summary>
    public void Tick()
    {
        if (m_currentState == CurrentState.Destroyed)
        {
            // Anything queued other than the destroy instruction is dropped so the destruction
            // routine runs alone.
            if (m_instructionRunner.GetFinalInstruction() != m_destroyInstruction)
            {
                m_instructionRunner.CancelAll();
            }

            if (m_instructionRunner.IsIdle())
            {
                m_instructionRunner.QueueAction(m_destroyInstruction, true);
            }
        }
        else if (m_currentState == CurrentState.Idle)
        {
            // Clears leftovers from another state before queuing idle.
            if (m_instructionRunner.GetFinalInstruction() != m_idleInstruction)
            {
                m_instructionRunner.CancelAll();
            }

            if (m_instructionRunner.IsIdle())
            {
                m_instructionRunner.QueueAction(m_idleInstruction, true);
            }

            // Playlist starts next tick, after the runner is cleared here.
            if (m_targetFinder.HasTarget())
            {
                m_instructionRunner.CancelAll();
                m_currentState = CurrentState.FollowingPlaylist;
            }

            // Idle time counts toward expiry as well as combat time.
            m_activeTimer += Time.deltaTime;

            // An expiry time of zero disables the flee timeout.
            if (m_activeTimer > m_expiryTime && m_expiryTime != 0)
            {
                m_instructionRunner.CancelAll();
                m_currentState = CurrentState.Fleeing;
                return;
            }
        }
        else if (m_currentState == CurrentState.FollowingPlaylist)
        {
            if ((m_instructionRunner.IsIdle()))
            {
                // An empty playlist would throw here; entries are queued one at a time and wrap
                // round after the last.
                m_instructionRunner.QueueAction(m_playlist[m_currentPlaylistPosition], false);

                m_currentPlaylistPosition++;

                if (m_currentPlaylistPosition == m_playlist.Length)
                {
                    m_currentPlaylistPosition = 0;
                }
            }

            // Without m_canReturnToIdle the ship keeps cycling the playlist after losing its
            // target.
            if (m_canReturnToIdle && !m_targetFinder.HasTarget())
            {
                m_currentState = CurrentState.Idle;
            }

            m_activeTimer += Time.deltaTime;

            if (m_activeTimer > m_expiryTime && m_expiryTime != 0)
            {
                m_instructionRunner.CancelAll();
                m_currentState = CurrentState.Fleeing;
                return;
            }
        }
        else if (m_currentState == CurrentState.Fleeing)
        {
            if (m_instructionRunner.IsIdle())
            {
                // Flee is requeued whenever the runner empties, so fleeing never ends from this
                // class.
                m_instructionRunner.QueueAction(m_fleeInstruction, true);
            }
        }
    }
}
