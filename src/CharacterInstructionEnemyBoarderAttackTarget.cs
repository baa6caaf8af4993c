/*
 * Drives an enemy boarder to fight its current on-board target. Each run refreshes the target
 * finder and picks a free grid square with line of sight to the target's square. The boarder then
 * strafes to that square and, once there with line of sight, asks the boarder controller to queue
 * an attack. The chosen square is kept between runs and is picked again only when it fills up or
 * when the target or its square changes. The instruction finishes when no target remains or the
 * attack limit is reached.
 */
using UnityEngine;

public class CharacterInstructionEnemyBoarderAttackTarget : CharacterInstructionBase
{
	private OnBoardTarget m_previousTarget;

	private OnBoardCombatShipTacticalGrid.ShipGridSquare m_previousTargetShipGridSquare;

	private OnBoardCombatShipTacticalGrid.ShipGridSquare m_thisTargetShipGridSquare;

	/// <summary>
	/// Zero turns the limit off. Otherwise Run finishes once m_currentAttacks reaches it: with 2,
	/// the run after the second queued attack returns IsFinished.
	/// </summary>
	private int m_maxAttacks;

	private int m_currentAttacks;

	public CharacterInstructionEnemyBoarderAttackTarget(CharacterAvatar ca, int maxAttacks)
		: base(ca)
	{
		m_maxAttacks = maxAttacks;
	}

	public override bool CanCancel()
	{
		return true;
	}

	public override void DoCancel()
	{
	}

	public override void DoBegin()
	{
	}

	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		GetAvatar().GetTargetFinder().UpdateTarget();
		if (m_maxAttacks != 0 && m_currentAttacks >= m_maxAttacks)
		{
			return InstructionBaseRunResult.IsFinished;
		}
		OnBoardTarget currentTarget = GetAvatar().GetTargetFinder().GetCurrentTarget();
		if (currentTarget == null)
		{
			return InstructionBaseRunResult.IsFinished;
		}
		OnBoardCombatShipTacticalGrid.ShipGridSquare currentGridSquare = currentTarget.GetCurrentGridSquare();
		if (currentGridSquare == null)
		{
			// The target is between grid squares; wait until it stands on one again.
			return InstructionBaseRunResult.IsStillRunning;
		}
		bool needsNewSquare = false;
		if (m_thisTargetShipGridSquare != null)
		{
			if (JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.IsSquareFull(m_thisTargetShipGridSquare, GetAvatar().GetSelfTarget()))
			{
				needsNewSquare = true;
			}
		}
		else
		{
			needsNewSquare = true;
		}
		// The previous target and square are compared so that a moving target, or a switch to
		// another target, makes the boarder pick a new square. Distance is measured from this
		// avatar's own ship-local position.
		if (needsNewSquare || currentTarget != m_previousTarget || currentGridSquare != m_previousTargetShipGridSquare)
		{
			m_thisTargetShipGridSquare = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetFreeSquareNearest(currentGridSquare.m_lineOfSightToThisPositions, GetAvatar().GetPositionConverter().GetShipLocalPosition());
		}
		m_previousTarget = currentTarget;
		m_previousTargetShipGridSquare = currentGridSquare;
		Vector3 toTarget = currentTarget.GetAvatar().GetPositionConverter().GetShipLocalPosition() - GetAvatar().GetPositionConverter().GetShipLocalPosition();
		if (m_thisTargetShipGridSquare != null)
		{
			CharacterMovementController.WalkPath walkPath = GetAvatar().GetMovementController().GetWalkPath(m_thisTargetShipGridSquare.m_shipLocalCentrePosition);
			// An attack is counted on each run where the strafe walk reports arrival within 0.2
			// and line of sight holds.
			if (GetAvatar().GetMovementController().StrafeWalkRelativeToTarget(walkPath, 0.2f, toTarget, asFinish: false) && GetAvatar().GetTargetFinder().HasLineOfSight())
			{
				m_currentAttacks++;
				GetAvatar().GetEnemyBoarderController().QueueAttack(this);
			}
		}
		else
		{
			// When no free line-of-sight square exists, the boarder falls back to a free cover
			// square. That square is kept and walked to on later runs until the target or its
			// square changes.
			m_thisTargetShipGridSquare = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetFreeSquareNearest(currentGridSquare.m_goodCoverFromThisPositions, GetAvatar().GetPositionConverter().GetShipLocalPosition());
		}
		return InstructionBaseRunResult.IsStillRunning;
	}
}
