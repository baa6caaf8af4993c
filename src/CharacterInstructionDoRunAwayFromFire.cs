/*
 * Makes a burning avatar flee. On begin it leaves any station and picks a target square: it
 * prefers a free square with good cover from its current square and no fire within range 2, and
 * otherwise falls back to a free square in line of sight. It walks there, picks a new target on
 * arrival or when the target fills, and finishes as soon as the avatar is no longer on fire. Each
 * pick also requests a pain yelp.
 */
using UnityEngine;

public class CharacterInstructionDoRunAwayFromFire : CharacterInstructionBase {
    private OnBoardCombatShipTacticalGrid.ShipGridSquare m_target;
    float m_nextDelay;
    private float m_runDelayTimer;
    private float m_runDelayMin = 1.0f;
    private float m_runDelayMax = 3.0f;
    public CharacterInstructionDoRunAwayFromFire(CharacterAvatar avatar) : base(avatar) {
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
        GetTarget();
    }
    private void GetTarget() {
        // The filter skips cover squares where the fire manager reports fire around their grid
        // coordinates, using a range of 2.
        m_target = OnBoardCombatShipTacticalGrid.Instance.GetFreeSquareRandom(GetAvatar().GetSelfTarget().GetCurrentGridSquare().m_goodCoverFromThisPositions,
            x => !ContextControl.Instance.GetShipSpawner().GetShipSystems().GetFireManager().IsAreaOnFire(x.m_gridX, x.m_gridZ, 2));
        // The fallback ignores fire, and its delay is the minimum of 1 second instead of a random
        // value between 1 and 3.
        if (m_target == null) {
            m_target = OnBoardCombatShipTacticalGrid.Instance.GetFreeSquareRandom(GetAvatar().GetSelfTarget().GetCurrentGridSquare().m_lineOfSightToThisPositions);
            m_nextDelay = m_runDelayMin;
        } else {
            m_nextDelay = Random.Range(m_runDelayMin, m_runDelayMax);
        }

        // Integer Random.Range(0, 4) gives 0 to 3, so one of the first four pain lines is used
        // each time a target is picked.
        SpeechPrioritiser.Instance.RequestNewSpeechYelp(StaticSpeechSets.CrewmanPain[Random.Range(0, 4)], GetAvatar());
    }
    public override void DoFinish() {
    }

    public override InstructionBaseRunResult Run() {
        if (OnBoardCombatShipTacticalGrid.Instance.IsSquareFull(m_target, GetAvatar().GetSelfTarget())) {
            GetTarget();
        }
        // This check comes after the full-square check but before walking, so once the fire is out
        // the instruction ends without moving further.
        if (!GetAvatar().GetFireController().IsOnFire()) {
            return InstructionBaseRunResult.IsFinished;
        }
        if (m_target != null) {
            CharacterMovementController.WalkPath walkPath = GetAvatar().GetMovementController().GetWalkPath(m_target.m_shipLocalCentrePosition, null);
            // While the avatar is being extinguished, short-circuiting skips the walk call, so it
            // stands still. On arrival a new square is picked, so it keeps moving while it burns.
            if (!GetAvatar().GetFireController().GetBeingExtinguished() && GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(walkPath, 0.2f, this, false)) {
                GetTarget();
            }
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
