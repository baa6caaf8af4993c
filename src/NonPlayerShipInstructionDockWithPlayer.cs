using UnityEngine;

/// <summary>
/// Docking at the end for cuber, trigs an action for undock at the end 'When player calls for them'
/// </summary>
public class NonPlayerShipInstructionDockWithPlayer : NonPlayerShipInstructionBase
{
    // Fields

    [SerializeField]
    private NonPlayerShip m_ship;

    [SerializeField]
    private Vector3 m_alignVector;

    [SerializeField]
    private Vector3 m_dockVector;

    [SerializeField]
    private NonPlayerShipAlignmentBookingShare m_sharedDockingStatus;

    [SerializeField]
    private Animator m_dockingAnimator;

    [SerializeField]
    private float m_minimumTimeBeforeClose = 10.0f;

    private float m_time;
    private bool m_isCloseDock;
    private float m_closeTimer;
    private float m_secondStageDockingTimer;

    /// <summary>
    /// Raised when the ship reaches the dock point; listeners use it to mark the ship as docked.
    /// </summary>
    public event System.Action OnDock;

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {

    }

    public override void DoCancel()
    {
        m_dockingAnimator.SetBool("IsDocking", false);
        m_dockingAnimator.SetBool("IsDocked", false);

        m_closeTimer = 0;
        m_secondStageDockingTimer = 0;

        // The truce with the player's collider is two-sided, so both sides must end it.
        if (m_isCloseDock)
        {
            m_isCloseDock = false;
            //SPECIAL cuber to fighter torus truce so it effectively magnetises to fighters
            m_ship.GetSoftCollider().EndTruce(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetSoftCollider());
            JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetSoftCollider().EndTruce(m_ship.GetSoftCollider());
        }

        if(m_sharedDockingStatus.GetCurrentAlignment() != null)
        {
            m_sharedDockingStatus.ReturnCurrentAlignment();
        }
    }

    public override void OnRunnerDisabled()
    {
        if (m_sharedDockingStatus.GetCurrentAlignment() != null)
        {
            m_sharedDockingStatus.ReturnCurrentAlignment();
        }
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        TargetIdentifier playerShip = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();

        Vector3 deltaPlayerShip = playerShip.transform.position - base.transform.position;

        //Lets cancel if we are stealthed or if player escaping. It wont work anyway and should we break up it can loop back
        if (playerShip.IsStealthed() || JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().IsEffectiveEvasiveManoeuvre())
        {
            m_dockingAnimator.SetBool("IsDocking", false);
            m_dockingAnimator.SetBool("IsDocked", false);
            if(m_sharedDockingStatus.GetCurrentAlignment() != null)
            {
                m_sharedDockingStatus.ReturnCurrentAlignment();
            }
            m_closeTimer = 0;
            m_secondStageDockingTimer = 0;

            if (m_isCloseDock)
            {
                m_isCloseDock = false;
                //SPECIAL cuber to fighter torus truce so it effectively magnetises to fighters
                m_ship.GetSoftCollider().EndTruce(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetSoftCollider());
                JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetSoftCollider().EndTruce(m_ship.GetSoftCollider());
            }
            return InstructionBaseRunResult.IsFinished;
        }

        //Fly to position while slowing down in a preparatory fashion
        if (deltaPlayerShip.magnitude > 100.0f)
        {
            
            m_ship.GetMovementBehaviour().DoFlyTowards(playerShip.transform.position, 1.0f);
            m_dockingAnimator.SetBool("IsDocking", false);
            return InstructionBaseRunResult.IsStillRunning;
        }
        else if(m_sharedDockingStatus.GetCurrentAlignment() == null || m_sharedDockingStatus.GetCurrentAlignment().m_alignmentType != ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock)
        {
            //shouldnt really happen because its checked above but added for later.
            m_sharedDockingStatus.ReturnCurrentAlignment();

            ShipAlignmentSlotBooking.ShipAlignment slot = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking().BookShipAlignment(ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock);

            // Booking fails when the bay is taken, and the instruction gives up.
            if (slot == null)
                return InstructionBaseRunResult.IsFinished;

            m_sharedDockingStatus.SetCurrentAlignment(slot);
        }

        if (m_sharedDockingStatus.GetCurrentAlignment() != null && m_sharedDockingStatus.GetCurrentAlignment().m_alignmentType == ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock)
        {
            bool isInDockingMode = false;

            Vector3 alignPoint =    playerShip.GetPosition() + playerShip.transform.localToWorldMatrix.MultiplyVector(m_alignVector);
            Vector3 dockPoint =     playerShip.GetPosition() + playerShip.transform.localToWorldMatrix.MultiplyVector(m_dockVector);

            Vector3 deltaAlignPos = alignPoint - base.transform.position;
            Vector3 deltaDockPos = dockPoint - base.transform.position;

            bool usingClose = false;

            //Docking
            if(deltaAlignPos.magnitude < 25.0f || (deltaDockPos.magnitude < 45.0f && m_isCloseDock))
            {
                isInDockingMode = true;

                // The ship holds at the align point for the minimum time before moving in.
                if (m_closeTimer < m_minimumTimeBeforeClose)
                {
                    usingClose = false;

                    m_secondStageDockingTimer = 0.0f;
                    m_ship.GetMovementBehaviour().DoAlign(alignPoint, playerShip.GetVelocity(), 15.0f, 0.0f, 100.0f, 
                                                        playerShip.transform.forward, playerShip, false, 2.0f);
                    m_closeTimer += Time.deltaTime;
                }
                else
                {
                    //docking
                    m_ship.GetMovementBehaviour().DoAlign(Vector3.Lerp(alignPoint, dockPoint, Mathf.Clamp01(m_secondStageDockingTimer)), 
                                                          playerShip.GetVelocity(), 15.0f, 0.0f, 100.0f,
                                                        playerShip.transform.forward, playerShip, false, 2.0f);

                    usingClose = true;

                    m_secondStageDockingTimer += Time.deltaTime * 0.5f;

                    // Docked once within 15 units of the dock point.
                    if(deltaDockPos.magnitude < 15.0f)
                    {
                        //State machine to set it to the 'Dock' state no more movement
                        OnDock?.Invoke();
                        return InstructionBaseRunResult.IsFinished;
                    }
                }
            }
            else
            {
                // Leaving the align zone resets the hold timer, so the full wait applies again.
                m_closeTimer = 0;

                //staging align into place on first move even if close to swap between the two
                m_ship.GetMovementBehaviour().DoAlign(alignPoint, playerShip.GetVelocity(), 15.0f, 0.0f, 100.0f,
                                                        playerShip.transform.forward, playerShip, false, 2.0f);
            }

            //switch the truce on or off when we enter or leave close mode
            if(usingClose != m_isCloseDock)
            {
                if (usingClose)
                {
                    //SPECIAL fighter to cuber torus truce so it effectively magnetises to cubers
                    m_ship.GetSoftCollider().ArrangeTruce(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetSoftCollider());
                    JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetSoftCollider().ArrangeTruce(m_ship.GetSoftCollider());
                }
                else
                {
                    m_ship.GetSoftCollider().EndTruce(JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetSoftCollider());
                    JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetSoftCollider().EndTruce(m_ship.GetSoftCollider());
                }
                m_isCloseDock = usingClose;
            }
            
            //Set animation on
            m_dockingAnimator.SetBool("IsDocking", isInDockingMode);

            return InstructionBaseRunResult.IsStillRunning;
        }
        else
        {
            //well cuber booking failed something went wong, cant dock.
            return InstructionBaseRunResult.IsFinished;
        }
    }
}
