/*
 * Sends an enemy boarder to hack the hackable player-ship system nearest to it when the
 * instruction is built. It walks to a free grid square with line of sight to that system, and on
 * arriving sets the system's disabled flag and starts the hack beam. The target is never
 * re-chosen, so the instruction runs until that system is gone or no longer targetable. Finish,
 * cancel and runner-disabled all clear the disabled flag and stop the beam.
 */
using UnityEngine;

public class CharacterInstructionEnemyBoarderDisableSystem : CharacterInstructionBase
{
	private OnBoardSystemTarget m_currentTarget;

	private OnBoardCombatShipTacticalGrid.ShipGridSquare m_targetsGridSquare;

	private bool m_startedWalking;

	public CharacterInstructionEnemyBoarderDisableSystem(CharacterAvatar ca)
		: base(ca)
	{
		m_currentTarget = GetNearestSystemTarget();
	}

	public override bool CanCancel()
	{
		return true;
	}

	/// <summary>
	/// Scans the player ship's systems by straight-line distance to the avatar. The first hackable
	/// system seeds the minimum, so an exact tie keeps the earlier one. Returns null when none can
	/// be hacked.
	/// </summary>
	private OnBoardSystemTarget GetNearestSystemTarget()
	{
		float nearestDistance = 0f;
		OnBoardSystemTarget result = null;
		foreach (OnBoardSystemTarget systemTarget in JalreFen.Singleton<OnBoardTargetManager>.Instance.GetPlayerShipSystemTarget())
		{
			if (systemTarget.CanHack())
			{
				float distance = Vector3.Distance(systemTarget.transform.position, GetAvatar().transform.position);
				if (result == null || distance < nearestDistance)
				{
					result = systemTarget;
					nearestDistance = distance;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Maps the system's world position to nav-mesh space and finds its grid square. It then asks
	/// for the free square nearest that square's centre among the squares with line of sight to it.
	/// </summary>
	private OnBoardCombatShipTacticalGrid.ShipGridSquare GetGridSquare()
	{
		Vector3 systemNavMeshPoint = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_currentTarget.transform.position);
		OnBoardCombatShipTacticalGrid.ShipGridSquare gridSquare = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(systemNavMeshPoint);
		return JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetFreeSquareNearest(gridSquare.m_lineOfSightToThisPositions, gridSquare.m_shipLocalCentrePosition);
	}

	public override InstructionBaseRunResult Run()
	{
		if (m_currentTarget == null || !m_currentTarget.IsTargetable())
		{
			return InstructionBaseRunResult.IsFinished;
		}
		// A new square is picked only when there is none yet or the current one has filled up.
		if (m_targetsGridSquare == null || JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.IsSquareFull(m_targetsGridSquare, GetAvatar().GetSelfTarget()))
		{
			m_targetsGridSquare = GetGridSquare();
		}
		if (m_targetsGridSquare != null)
		{
			CharacterMovementController.WalkPath walkPath = GetAvatar().GetMovementController().GetWalkPath(m_targetsGridSquare.m_shipLocalCentrePosition, m_currentTarget.GetNavMeshArea());
			Vector3 toSystem = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_currentTarget.transform.position) - GetAvatar().GetPositionConverter().GetShipLocalPosition();
			// While the avatar is in position, each run applies the disable flag and calls
			// StartHacking again. The vector toward the system orients the strafe.
			if (GetAvatar().GetMovementController().StrafeWalkRelativeToTarget(walkPath, 0.2f, toSystem, asFinish: false))
			{
				m_currentTarget.GetSystemHealth().SetDisabled(disable: true);
				GetAvatar().GetEnemyBoarderController().GetHackBeam().StartHacking(m_currentTarget.GetHackBeamTransform());
			}
		}
		return InstructionBaseRunResult.IsStillRunning;
	}

	/// <summary>
	/// Does the same cleanup as DoFinish and DoCancel, so the system is not left disabled if the
	/// runner stops.
	/// </summary>
	public override void OnRunnerDisabled()
	{
		base.OnRunnerDisabled();
		if (m_currentTarget != null)
		{
			m_currentTarget.GetSystemHealth().SetDisabled(disable: false);
		}
		GetAvatar().GetEnemyBoarderController().GetHackBeam().StopHacking();
	}

	public override void DoFinish()
	{
		base.DoFinish();
		if (m_currentTarget != null)
		{
			m_currentTarget.GetSystemHealth().SetDisabled(disable: false);
		}
		GetAvatar().GetEnemyBoarderController().GetHackBeam().StopHacking();
	}

	public override void DoCancel()
	{
		base.DoCancel();
		if (m_currentTarget != null)
		{
			m_currentTarget.GetSystemHealth().SetDisabled(disable: false);
		}
		GetAvatar().GetEnemyBoarderController().GetHackBeam().StopHacking();
	}
}
