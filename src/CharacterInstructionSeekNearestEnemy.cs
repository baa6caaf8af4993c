/*
 * Moves the character toward the enemy boarder with the shortest walking path. It walks to a free
 * grid square that has line of sight to that enemy's square. It hands over to an attack
 * instruction when it arrives or when its target finder already has a target. It finishes with
 * nothing queued when no enemy has a grid square.
 */
using UnityEngine;

public class CharacterInstructionSeekNearestEnemy : CharacterInstructionBase
{
    private OnBoardTarget m_lastClosestEnemy;
    private CharacterMovementController.WalkPath m_cachedWalkPath;
    public CharacterInstructionSeekNearestEnemy(CharacterAvatar avatar) : base(avatar)
	{
	}

	public override bool CanCancel ()
	{
		return true;
	}

	public override InstructionBaseRunResult Run ()
	{
        OnBoardTarget nearestTarget = null;
        float nearestDistance = float.MaxValue;
		var targets = JalreFen.Singleton<OnBoardTargetManager>.Instance.GetTargetsFor(OnBoardTarget.TargetTeam.EnemyTeam);
        foreach(var target in targets)
        {
            if (target.GetCurrentGridSquare() != null)
            {
                // Enemies are ranked by walking path length rather than straight-line distance,
                // and a fresh path is built for every enemy on every frame.
                var d = GetAvatar().GetMovementController().GetWalkPath(target.GetCurrentGridSquare().m_shipLocalCentrePosition, null).GetPathLength();

                if (nearestTarget == null || d < nearestDistance)
                {
                    nearestTarget = target;
                    nearestDistance = d;
                }
            }
        }

        // The cached path is dropped when the nearest enemy changes, so a path toward the old
        // destination is not reused.
        if(m_lastClosestEnemy != nearestTarget)
        {
            m_cachedWalkPath = null;
        }
        m_lastClosestEnemy = nearestTarget;

        if(nearestTarget != null)
        {
            GetAvatar().GetTargetFinder().UpdateTarget();
            // Chooses the free square nearest the character among those from which the target's
            // square is visible.
            var point = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetFreeSquareNearest(nearestTarget.GetCurrentGridSquare().m_lineOfSightToThisPositions, GetAvatar().GetPositionConverter().GetShipLocalPosition());
            m_cachedWalkPath = GetAvatar().GetMovementController().GetWalkPath(point.m_shipLocalCentrePosition, m_cachedWalkPath);
            // Arrival uses a 0.5 threshold; a target found by the finder ends the walk early and
            // queues the attack.
            if(GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(m_cachedWalkPath, 0.5f, this, true) || GetAvatar().GetTargetFinder().GetCurrentTarget() != null)
            {
                GetAvatar().GetInstructionRunner().QueueAction(new CharacterInstructionAttackEnemyBoarder(GetAvatar(), false), true);
                return InstructionBaseRunResult.IsFinished;
            }
            return  InstructionBaseRunResult.IsStillRunning;
        }
        return InstructionBaseRunResult.IsFinished;
	}
}
