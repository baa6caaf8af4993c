using UnityEngine;


/// <summary>
/// Decide whether docking with player or flying in general brownian motion while we're in the slot before we go off to do something else.
/// </summary>
public class NonPlayerShipInstructionDockingDecision : NonPlayerShipInstructionBase
{
    // Fields

    [SerializeField]
    private NonPlayerShipInstructionDockWithPlayer m_dockInstruction;

    [SerializeField]
    private NonPlayerShipInstructionBase m_waitInstruction;
    
    [SerializeField]
    private NonPlayerShipInstructionBase m_escapeInstruction;

    [SerializeField]
    private NonPlayerShipInstructionUndockFromPlayer m_undockInstruction;
    
    [SerializeField]
    private NonPlayerShipInstructionSpawnBoarders m_unloadWhileDockedInstruction;

    [SerializeField]
    private InstructionRunner m_instructionRunner;

    [SerializeField]
    private NonPlayerShipAlignmentBookingShare m_alignmentBookingShare;

    [SerializeField]
    private NonPlayerShipStandardAIPlaylist m_playlist;

    private bool m_isDocked;

    private bool m_hasFinishedUnload;

    //Must be done on start because their setup is done on the Awake If done on awake would trigger without the setup of those instructions being complete.
    #region Start
    private void Start()
    {
        //Extra Funcs Setup Without polluting the instruction interface
        m_dockInstruction.OnDock += () => 
        {
            m_isDocked = true;
        };

        m_undockInstruction.OnDockRelease += () => 
        {
            m_isDocked = false;
        };
    }
    #endregion




    public override bool CanCancel()
    {
        // While docked the decision cannot be cancelled, so the ship is never pulled away
        // mid-dock.
        return !m_isDocked;
    }

    public override void DoBegin()
    {

    }

    public override void DoCancel()
    {
        // Frees the booked slot on cancel or runner shutdown, so the player's slot is not left
        // held.
        m_alignmentBookingShare.ReturnCurrentAlignment();
    }

    public override void OnRunnerDisabled()
    {
        m_alignmentBookingShare.ReturnCurrentAlignment();
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        // Fleeing or destroyed ships stop making docking decisions.
        if(m_playlist.IsFleeing() || m_playlist.IsDestroyed())
        {
            return InstructionBaseRunResult.IsFinished;
        }


        if (!m_isDocked)
        {
            // Unloading already finished and not docked, so run the escape instruction instead of
            // docking again.
            if(m_unloadWhileDockedInstruction.HasCompleted())
            {
                m_instructionRunner.QueueSubAction(m_escapeInstruction, this);
                return InstructionBaseRunResult.IsFinished;
            }


            bool playerFrameStats = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetCurrentState() == PlayerShipMotionControl.CurrentShipState.NormalFlight;
            //run test and if we're the only cuber or the first cuber' go to the player instruction
            bool isFirstCuber = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetAlignmentBooking().IsAlignmentAvailable(ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock, false);
            bool isCurrentCuber = m_alignmentBookingShare.GetCurrentAlignment() != null && m_alignmentBookingShare.GetCurrentAlignment().m_alignmentType == ShipAlignmentSlotBooking.ShipAlignmentHintType.CargoBayDock;

            // Docking only starts while the player is in normal flight.
            if (playerFrameStats && (isFirstCuber || isCurrentCuber))
            {
                m_instructionRunner.QueueSubAction(m_dockInstruction, this);
                return InstructionBaseRunResult.IsFinished;
            }
            else
            {
                m_instructionRunner.QueueSubAction(m_waitInstruction, this);
                return InstructionBaseRunResult.IsFinished;
            }
        }
        else
        {
            //docked
            if (m_unloadWhileDockedInstruction.HasCompleted())
            {
                m_instructionRunner.QueueSubAction(m_undockInstruction, this);
                return InstructionBaseRunResult.IsFinished;
            }
            else
            {
                //Unload while docked
                m_instructionRunner.QueueSubAction(m_unloadWhileDockedInstruction, this);
            }
        }

        // Each path queues exactly one sub-action and ends this decision, so it runs again after
        // that sub-action finishes.
        return InstructionBaseRunResult.IsFinished;
    }
}
