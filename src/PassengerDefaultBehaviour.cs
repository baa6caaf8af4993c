/*
 * Runs a passenger's default behaviour every frame. It keeps the at-station animation while the
 * passenger is at a station, and picks a response when the instruction runner is idle inside the
 * ship. Evacuation to a free escape pod comes first. Failing that, the passenger flees a found
 * enemy, seeks the medical bay when health is below 80, or claims the first free passenger seat. A
 * station is claimed by creating an interaction contract and queuing an interact instruction, and
 * only stations with no current contracts are taken. Fire and alarm reactions are then checked in
 * the same frame unless the passenger is evacuating.
 */
using UnityEngine;

public class PassengerDefaultBehaviour : MonoBehaviour
{
    [SerializeField]
    private CharacterAvatar m_avatar;
    [SerializeField]
    private float m_panicThresholdToEvacuate;
    [SerializeField]
    private Animator m_animator;



    // Start is called before the first frame update
    void Start()
    {
        // Sets the animator's passenger flag once at start, before any Update.
        m_animator.SetBool("IsPassenger", true);
    }

    // Update is called once per frame
    void Update()
    {       
        if (m_avatar.GetInMissionController().GetCurrentStation() != null)
        {
            m_avatar.GetAnimation().SetAtStation();
            if (m_avatar.GetInMissionController().GetCurrentStation().GetStationType() == ShipStations.StationType.EscapePod)
            {
                // While seated in an escape pod, nothing else is decided this frame.
                return;
            }
        }
        
        if (m_avatar.GetInstructionRunner().IsIdle())
        {
            // Decisions are made only when idle and in Internal or Locked movement modes.
            if (m_avatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.Internal
                || m_avatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.Locked)
            {
                m_avatar.GetTargetFinder().UpdateTarget();

                bool queuedInstruction = false;
                if (m_avatar.GetInMissionController().GetShouldEvacuate())
                {
                    if (m_avatar.GetInMissionController().GetCurrentStation() != null 
                        && m_avatar.GetInMissionController().GetCurrentStation().GetStationType() == ShipStations.StationType.EscapePod)
                    {
                        queuedInstruction = true;
                        m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionLaunchEscapePod(m_avatar, (EscapePodStation)m_avatar.GetInMissionController().GetCurrentStation()));
                    }
                    else
                    {
                        // A free pod is sought, and the current station is left before the
                        // evacuate instruction is queued.
                        EscapePodStation eps = CharacterInstructionEvacuate.GetFreeEscapePod(m_avatar);
                        if (eps != null)
                        {
                            queuedInstruction = true;
                            if (m_avatar.GetInMissionController().GetCurrentStation() != null)
                            {
                                m_avatar.GetInMissionController().LeaveStation(m_avatar.GetInMissionController().GetCurrentStation());
                            }
                            m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionEvacuate(m_avatar, eps));
                        }
                    }

                    // With no pod to go to, the flag is cleared, so later frames stop trying and
                    // the fire checks below run now.
                    if (!queuedInstruction)
                    {
                        m_avatar.GetInMissionController().SetShouldEvacuate(false);
                    }
                }

                if (!queuedInstruction)
                {                                        
                    bool queuedAlternative = false;
                    // Fleeing a found enemy outranks both healing and seating.
                    if (m_avatar.GetTargetFinder().GetCurrentTarget() != null)
                    {
                        queuedAlternative = true;
                        m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoRunAwayFromEnemy(m_avatar, m_avatar.GetTargetFinder().GetCurrentTarget()), false);
                    }
                    else if (m_avatar.GetHealthState().GetCurrentHealthTotal() < 80)
                    {
                        // Health under 80 (for example 79) sends the passenger to the medical bay
                        // only if the bay offers an interaction to this avatar and holds no
                        // current contracts.
                        Station stationMedicalBay = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetMedicalBayStation();
                        InteractiveItem.InteractionOption medicalOption = stationMedicalBay.GetInteraction(m_avatar);
                        if (medicalOption != null
                            && stationMedicalBay.GetNumCurrentContracts() == 0) 
                        {
                            if (m_avatar.GetInMissionController().GetCurrentStation() != null)
                            {
                                m_avatar.GetInMissionController().LeaveStation(m_avatar.GetInMissionController().GetCurrentStation());
                            }
                            queuedAlternative = true;
                           
                            // The current station is left first, then a contract is created and
                            // handed to an interact instruction.
                            InteractiveItem.InteractionContract contract = stationMedicalBay.CreateContract(m_avatar, medicalOption);
                            m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionInteractWithItem(m_avatar, contract));
                        }
                        
                    }
                    // The seat search runs only when the passenger is not already at a passenger
                    // seat and nothing else was queued. For example, at 75 health with the medical
                    // bay busy, queuedAlternative stays false and a seat is sought.
                    if (m_avatar.GetInMissionController().GetCurrentStation() == null
                        || m_avatar.GetInMissionController().GetCurrentStation().GetStationType() != ShipStations.StationType.PassengerSeat)
                    {
                        if (!queuedAlternative)
                        {                   
                            foreach (Station station in JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetShipStations().GetPassengerSeatStations())
                            {
                                InteractiveItem.InteractionOption passengerOption = station.GetInteraction(m_avatar);
                                if (passengerOption != null
                                    && station.GetNumCurrentContracts() == 0)
                                {
                                    queuedAlternative = true;
                                    
                                    InteractiveItem.InteractionContract contract = station.CreateContract(m_avatar, passengerOption);
                                    m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionInteractWithItem(m_avatar, contract));                               
                                    // Only the first free seat is claimed.
                                    break;
                                }
                            }
                        }
                    }
                }                
                
                // These checks can queue a flee even after a seat or medical contract was queued
                // above. A burning passenger flees first. The room-fire check skips corridors, and
                // an alert in the room queues fleeing from the alarm.
                if (!m_avatar.GetInMissionController().GetShouldEvacuate())
                {
                    if (m_avatar.GetFireController().IsOnFire())
                    {
                        m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoRunAwayFromFire(m_avatar));
                    }
                    else if(!m_avatar.GetMovementController().GetRoomArea().IsCorridor() && JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().IsRoomOnFire(m_avatar.GetMovementController().GetRoomArea()))
                    {
                        m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoRunAwayFromFire(m_avatar));
                    }
                    else if (m_avatar.GetMovementController().GetRoomArea().IsShowingAlert())
                    {
                        m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoRunAwayFromAlarm(m_avatar));
                    }
                }
            }
        }
    }
}
