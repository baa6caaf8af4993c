/*
 * Nudges an idle avatar to the centre of the grid square it stood on when the instruction began,
 * strafing while keeping its ship-local forward facing. It finishes when the avatar is within 0.2
 * units of the centre horizontally, or as soon as it has moved into another square.
 */
using UnityEngine;

public class CharacterInstructionDoIdleCentre : CharacterInstructionBase {
    private OnBoardCombatShipTacticalGrid.ShipGridSquare m_startingSquare;
    public CharacterInstructionDoIdleCentre(CharacterAvatar avatar) : base(avatar) {
    }
    public override bool CanCancel() {
        return true;
    }
    public override void DoCancel() {
    }
    public override void DoBegin() {
        m_startingSquare = GetAvatar().GetSelfTarget().GetCurrentGridSquare();
    }
    public override void DoFinish() {
    }

    public override InstructionBaseRunResult Run() {
        if(m_startingSquare == null || m_startingSquare != GetAvatar().GetSelfTarget().GetCurrentGridSquare()) {
            // we have left the starting square.. we should do something different.. 
            return InstructionBaseRunResult.IsFinished;
        }

        // The ship-local offset from the avatar to the square centre is used directly as the
        // strafe direction.
        Vector3 targetPosition = m_startingSquare.m_shipLocalCentrePosition - GetAvatar().GetPositionConverter().GetShipLocalPosition();
        GetAvatar().GetMovementController().StrafeWalkInDirection(targetPosition, GetAvatar().GetPositionConverter().GetShipLocalFowardDirection());
        // The height is zeroed only after the strafe call, so only horizontal distance is compared
        // with 0.2. For example, an offset of (0.1, 1, 0.1) has a horizontal magnitude of about
        // 0.14 and finishes.
        targetPosition.y = 0;

        if (targetPosition.magnitude < 0.2f) {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
