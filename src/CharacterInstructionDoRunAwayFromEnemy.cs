/*
 * Runs an avatar to cover from a given enemy. The constructor picks a random free square from
 * those listed as good cover from the enemy's current square. Begin makes the avatar leave any
 * station, and each run walks toward that square until within 0.2 units. The target is fixed at
 * construction and is not re-chosen if the enemy moves.
 */
using UnityEngine;

public class CharacterInstructionDoRunAwayFromEnemy : CharacterInstructionBase {
    private OnBoardCombatShipTacticalGrid.ShipGridSquare m_target;
    private OnBoardTarget m_enemy;
    public CharacterInstructionDoRunAwayFromEnemy(CharacterAvatar avatar, OnBoardTarget enemy) : base(avatar) {
        m_enemy = enemy;
        // The enemy's grid square is read here, so the enemy must already be set when the
        // instruction is built.
        m_target = OnBoardCombatShipTacticalGrid.Instance.GetFreeSquareRandom(m_enemy.GetCurrentGridSquare().m_goodCoverFromThisPositions);
    }
    public override bool CanCancel() {
        return true;
    }
    public override void DoCancel() {
    }
    public override void DoBegin() {
        if (GetAvatar().GetInMissionController().GetCurrentStation() != null) {
            GetAvatar().GetInMissionController().LeaveStation(GetAvatar().GetInMissionController().GetCurrentStation(), false, false);
        }
    }
    public override void DoFinish() {
    }

    public override InstructionBaseRunResult Run() {
        // A null cover square or enemy ends the instruction at once.
        if (m_target == null || m_enemy == null) {
            return InstructionBaseRunResult.IsFinished;
        }
        CharacterMovementController.WalkPath walkPath = GetAvatar().GetMovementController().GetWalkPath(m_target.m_shipLocalCentrePosition, null);
        if (GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(walkPath, 0.2f, this, false)) {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
