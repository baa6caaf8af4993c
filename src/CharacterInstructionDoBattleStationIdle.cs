/*
 * Drives an idle crew member at a battle station. Each run first gives back the congregation slot
 * or walk node that the previous run booked, then queues new sub-actions on the avatar's
 * instruction runner. About one run in five, and never straight after a congregation, it books a
 * slot in a congregation area near the avatar and queues three sub-actions: walk to the slot, face
 * it, then congregate. Otherwise it books a free walk node and queues a walk to it. The
 * instruction never finishes by itself, and cancelling gives back whatever it still holds.
 */
using System;
using UnityEngine.AI;
using UnityEngine;

public class CharacterInstructionDoBattleStationIdle : CharacterInstructionBase {
    private BattleStationCrewIdleNavigation m_idleInfo;
    private NavMeshArea m_navMeshArea;
    private BattleStationCongregationArea m_congregatedArea;
    private BattleStationCongregationArea.SlotInformation m_congregatedSlot;
    private Transform m_currentIdleNavPoint;
    public CharacterInstructionDoBattleStationIdle(CharacterAvatar avatar, BattleStationCrewIdleNavigation idleInfo, NavMeshArea navMesh) : base(avatar) {
        m_navMeshArea = navMesh;
        m_idleInfo = idleInfo;
    }
    public override bool CanCancel() {
        return true;
    }
    public override void DoCancel() {
        // Cancelling returns the booked slot and walk node so other crew can book them. The area
        // reference is cleared along with the slot because it is only kept to return that slot.
        if (m_congregatedSlot != null) {
            m_congregatedArea.ReturnSlot(m_congregatedSlot);
            m_congregatedSlot = null;
            m_congregatedArea = null;
        }
        if (m_currentIdleNavPoint != null) {
            m_idleInfo.ReturnWalkNode(m_currentIdleNavPoint);
            m_currentIdleNavPoint = null;
        }
    }
    public override void DoBegin() {
    }
    public override void DoFinish() {
    }

    public override InstructionBaseRunResult Run() {
        // hasCongregated makes the run right after a congregation take a walk node, so the avatar
        // never chains two congregations back to back.
        bool hasCongregated = false;
        if (m_congregatedSlot != null) {
            m_congregatedArea.ReturnSlot(m_congregatedSlot);
            m_congregatedSlot = null;
            m_congregatedArea = null;
            hasCongregated = true;
        }
        if (m_currentIdleNavPoint != null) {
            m_idleInfo.ReturnWalkNode(m_currentIdleNavPoint);
            m_currentIdleNavPoint = null;
        }
        bool hasWalked = false;
        if (!hasCongregated) {
            // A value from Range(0f, 1f) above 0.8 gives roughly a 20% chance of trying to
            // congregate on this run.
            if (UnityEngine.Random.Range(0f, 1f) > 0.8f) {
                m_congregatedArea = m_idleInfo.GetValidCongregationArea(GetAvatar().transform.position);
                // If no valid area is near the avatar, hasWalked stays false and the walk-node
                // branch below runs instead.
                if (m_congregatedArea != null) {
                    hasWalked = true;
                    m_congregatedSlot = m_congregatedArea.BookSlot(true);
                    // The three sub-actions run in the order queued: walk to the slot, turn to
                    // face along the slot transform, then congregate in the slot.
                    GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionIdleWalkToLocation(GetAvatar(),m_congregatedSlot.m_transform.position, m_navMeshArea), this);
                    GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionFaceDirection(GetAvatar(), m_congregatedSlot.m_transform, true, m_congregatedSlot.m_transform.position, 5.0f, 1.0f), this);

                    GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionDoCongregate(GetAvatar(), m_congregatedArea,m_congregatedSlot, true), this);
                }
            }
        }
        if (!hasWalked) {
            m_currentIdleNavPoint = m_idleInfo.GetAvailableWalkNode();
            // With no free walk node, nothing is queued, and the next run tries again.
            if (m_currentIdleNavPoint != null) {
                GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionIdleWalkToLocation(GetAvatar(), m_currentIdleNavPoint.position, m_navMeshArea), this);
            }
        }
        // Never reports finished, so it keeps choosing new idle moves until it is cancelled.
        return InstructionBaseRunResult.IsStillRunning;
    }
}
