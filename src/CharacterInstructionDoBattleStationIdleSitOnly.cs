/*
 * Seats a crew member in a congregation area at once and keeps them there. On begin it takes any
 * free area, books a slot, warps the avatar onto the slot's position and rotation, and queues a
 * congregate action that never leaves. The instruction cannot be cancelled and never finishes.
 */
using UnityEngine;

public class CharacterInstructionDoBattleStationIdleSitOnly : CharacterInstructionBase {
    private BattleStationCrewIdleNavigation m_idleInfo;
    private NavMeshArea m_navMeshArea;
    private BattleStationCongregationArea m_congregatedArea;
    private BattleStationCongregationArea.SlotInformation m_congregatedSlot;
    private Transform m_currentIdleNavPoint;
    public CharacterInstructionDoBattleStationIdleSitOnly(CharacterAvatar avatar, BattleStationCrewIdleNavigation idleInfo, NavMeshArea navMesh) : base(avatar) {
        m_navMeshArea = navMesh;
        m_idleInfo = idleInfo;
    }
    public override bool CanCancel() {
        return false;
    }
    public override void DoCancel() {
    }
    public override void DoBegin() {
        m_congregatedArea = m_idleInfo.GetAnyFreeConcgregationArea(true);
        m_congregatedSlot = m_congregatedArea.BookSlot(false);
        // Warping rather than walking puts the avatar on the slot immediately, with no path
        // needed.
        GetAvatar().GetMovementController().WarpToPosition(m_congregatedSlot.m_transform.position, m_congregatedSlot.m_transform.rotation);
        // Passing false as the last argument stops the congregate action from ending when the area
        // signals the end of a congregation.
        GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionDoCongregate(GetAvatar(), m_congregatedArea, m_congregatedSlot, false), this);

    }
    public override void DoFinish() {
    }

    public override InstructionBaseRunResult Run() {
        return InstructionBaseRunResult.IsStillRunning;
    }
}
