/*
 * Steps an idle avatar aside to a random free grid square next to its current one, walking until
 * within 0.2 units of that square's centre. It picks a new neighbour whenever the grid reports the
 * chosen square full for this avatar, and finishes when no neighbour is available or on arrival.
 */
using UnityEngine;

public class CharacterInstructionDoIdleAvoid : CharacterInstructionBase {
    private OnBoardCombatShipTacticalGrid.ShipGridSquare m_target;
    
    public CharacterInstructionDoIdleAvoid(CharacterAvatar avatar) : base(avatar) {
    }
    public override bool CanCancel() {
        return true;
    }
    public override void DoCancel() {
    }
    public override void DoBegin() {
        GetTarget();
    }

    private void GetTarget() {
        m_target = OnBoardCombatShipTacticalGrid.Instance.FindRandomFreeAdjacent(GetAvatar().GetSelfTarget().GetCurrentGridSquare());
    }

    public override void DoFinish() {
    }

    public override InstructionBaseRunResult Run() {
        // A full target is replaced before the null check, so a failed re-pick ends the
        // instruction on this same run.
        if (OnBoardCombatShipTacticalGrid.Instance.IsSquareFull(m_target, GetAvatar().GetSelfTarget()) ) {
            GetTarget();
        }
        // A null target means no free adjacent square was found.
        if(m_target == null) {
            return InstructionBaseRunResult.IsFinished;
        }
        CharacterMovementController.WalkPath walkPath = GetAvatar().GetMovementController().GetWalkPath(m_target.m_shipLocalCentrePosition, null);
        if (GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(walkPath, 0.2f, this, false)) {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
