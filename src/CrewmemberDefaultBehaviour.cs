/*
 * Drives a crew member's default decisions whenever its instruction runner is idle, and is ticked
 * through UpdateList while enabled. Each Tick runs three stages that can each queue instructions.
 * First comes evacuation, which heads to a free escape pod or launches from the current one. Next
 * come targeting and idle positioning when the character moves inside the ship, and last come
 * reactions to fire and to recent on-board attacks. The queuedInstruction flag carries the
 * evacuation outcome into the later stages. The evacuate flag is cleared when no pod can be used,
 * which lets the fire stage run in the same tick.
 */
using UnityEngine;

public class CrewmemberDefaultBehaviour : MonoBehaviour, UpdateList.ManualUpdateable
{
    [SerializeField]
    private CharacterAvatar m_avatar;
    private Station m_returnToStation;

    private void OnEnable()
    {
        UpdateList.RegisterUpdate(this);
    }

    private void OnDisable()
    {
        UpdateList.DeregisterUpdate(this);
    }

    public void Tick()
    {
        // Nothing is decided while an instruction is still running. The stages below can each
        // queue actions in the same Tick, so one idle tick may add more than one instruction.
        if (m_avatar.GetInstructionRunner().IsIdle())
        {
            bool queuedInstruction = false;
            if (m_avatar.GetInMissionController().GetShouldEvacuate())
            {
                // Launch only when already seated in an escape pod whose state is Normal; otherwise
                // look for another free pod.
                if (m_avatar.GetInMissionController().GetCurrentStation() != null
                    && m_avatar.GetInMissionController().GetCurrentStation().GetStationType() == ShipStations.StationType.EscapePod
                    && ((EscapePodStation)m_avatar.GetInMissionController().GetCurrentStation()).GetState() == EscapePodStation.State.Normal)
                {
                    queuedInstruction = true;
                    m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionLaunchEscapePod(m_avatar, (EscapePodStation)m_avatar.GetInMissionController().GetCurrentStation()));
                }
                else
                {
                    // The character is not seated at a ready pod. Its current station, of any
                    // kind, is left before the evacuate instruction is queued.
                    EscapePodStation eps = CharacterInstructionEvacuate.GetFreeEscapePod(m_avatar);
                    if (eps != null)
                    {
                        queuedInstruction = true;
                        CharacterInstructionEvacuate instructionEvacuate = new CharacterInstructionEvacuate(m_avatar, eps);
                        if (m_avatar.GetInMissionController().GetCurrentStation() != null)
                        {
                            m_avatar.GetInMissionController().LeaveStation(m_avatar.GetInMissionController().GetCurrentStation());
                        }
                        m_avatar.GetInstructionRunner().QueueAction( instructionEvacuate);
                    }
                }

                // With no pod available, the evacuate flag is dropped. Later ticks then stop
                // searching, and the fire checks at the end of this Tick already run.
                if (!queuedInstruction)
                {
                    m_avatar.GetInMissionController().SetShouldEvacuate( false);
                }
            }

            // Targeting and idle handling run only in Internal or Locked movement modes.
            if (m_avatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.Internal
                || m_avatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.Locked)
            {
                // The target is refreshed before the checks below read it.
                m_avatar.GetTargetFinder().UpdateTarget();
                if (!queuedInstruction)
                {
                    // If evacuation queued nothing, the priorities are: stay at a current station,
                    // else attack a found target, else try to return to a station.
                    if (m_avatar.GetInMissionController().GetCurrentStation() != null)
                    {
                        m_avatar.GetAnimation().SetAtStation();
                    }
                    else if (m_avatar.GetTargetFinder().GetCurrentTarget() != null)
                    {
                        m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionAttackEnemyBoarder(m_avatar));
                    }
                    else
                    {
                        bool queuedReturnInstruction = m_avatar.GetInMissionController().TryReturnToStation();
                        // Even when returning succeeded, a full square that SquareHasDoubleIdle
                        // reports also queues an avoid move. Either outcome skips centring.
                        if (JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.IsSquareFull(m_avatar.GetSelfTarget().GetCurrentGridSquare(), m_avatar.GetSelfTarget())
                            && JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.SquareHasDoubleIdle(m_avatar.GetSelfTarget().GetCurrentGridSquare()))
                        {
                            queuedReturnInstruction = true;
                            m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoIdleAvoid(m_avatar));
                        }
                        if (!queuedReturnInstruction)
                        {
                            bool isAccessibleCurrent = m_avatar.GetSelfTarget().GetCurrentGridSquare().m_accessible;
                            // Centring needs the square to be accessible and the character to be
                            // more than 0.4 ship-local units from the square centre. For example,
                            // centre (1, 0, 0) and position (1.3, 0, 0.3) are about 0.42 apart, so
                            // a centre move is queued.
                            if ((m_avatar.GetSelfTarget().GetCurrentGridSquare().m_shipLocalCentrePosition - m_avatar.GetPositionConverter().GetShipLocalPosition()).magnitude > 0.4f && isAccessibleCurrent)
                            {
                                m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoIdleCentre(m_avatar));
                            }
                        }                
                    }
                }
            }
            else if (m_avatar.GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.EscapePod)
            {
                // In escape pod movement mode, the character only keeps the at-station animation.
                m_avatar.GetAnimation().SetAtStation();
            }

            // Skipped while evacuating. Fire comes first: touching fire within the last 0.2 while
            // holding an extinguisher queues extinguishing. Being on fire queues extinguishing or
            // fleeing, depending on the held item.
            if (!m_avatar.GetInMissionController().GetShouldEvacuate())
            {
                CarryableItem carriedItem = m_avatar.GetInMissionController().GetCurrentCarriedItem();

                if (m_avatar.GetFireController().GetTimeSinceLastTouchedFire() < 0.2f 
                    && carriedItem != null
                    && carriedItem.GetItemCategory() ==  CarryableItem.CarryableItemCategory.FireExtinguisher)
                {
                    m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionExtinguishFire(m_avatar, true));
                }
                else if (m_avatar.GetFireController().IsOnFire())
                {
                    if (carriedItem != null && carriedItem.GetItemCategory() == CarryableItem.CarryableItemCategory.FireExtinguisher)
                    {
                        m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionExtinguishFire(m_avatar, true));
                    }
                    else
                    {
                        m_avatar.GetInstructionRunner().QueueAction(new CharacterInstructionDoRunAwayFromFire(m_avatar));
                    }
                }
                else if (m_avatar.GetHealthState().GetTimeSinceOnBoardAttack() < 0.2f
                    && !m_avatar.GetInMissionController().EnteredWhilePhasmidsNearby()
                    && !JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetPurgeSystem().IsPurgingRoom(m_avatar.GetMovementController().GetRoomArea()))
                {
                    // An on-board attack within the last 0.2 makes the character leave its
                    // station, unless it entered while phasmids were nearby or its room is being
                    // purged. No instruction is queued for this.
                    if (m_avatar.GetInMissionController().GetCurrentStation() != null)
                    {
                        m_avatar.GetInMissionController().LeaveStation(m_avatar.GetInMissionController().GetCurrentStation(), false, true);
                    }
                }
            }
        }
    }
}
