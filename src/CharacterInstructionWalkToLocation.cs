using JalreFen;
using UnityEngine;

/// <summary>
/// Walks along a nav path to a location and can be cancelled at any time.
/// </summary>
public class CharacterInstructionWalkToLocation : CharacterInstructionBase
{
	// Token: 0x06000F02 RID: 3842 RVA: 0x00049320 File Offset: 0x00047520
	public CharacterInstructionWalkToLocation(CharacterAvatar avatar, Vector3 navMeshLocation, NavMeshArea targetNavMeshArea, bool doSoftWalk = false) : base(avatar)
	{
		this.m_isSoft = doSoftWalk;
		this.m_navMeshLocation = navMeshLocation;
		this.m_targetNavMeshArea = targetNavMeshArea;
		// Targets inside the ship that are not battle stations are snapped to the centre of their
		// tactical grid square. External and battle-station targets keep their exact point.
		if (!this.m_targetNavMeshArea.IsExternalToShip() && !this.m_targetNavMeshArea.IsBattleStation())
		{
			this.m_navMeshLocation = Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(this.m_navMeshLocation).m_shipLocalCentrePosition;
		}
	}

	// Token: 0x06000F04 RID: 3844 RVA: 0x000497E1 File Offset: 0x000479E1
	public bool DoesWalkExternal()
	{
		return this.m_targetNavMeshArea.IsExternalToShip();
	}

	// Token: 0x06000F06 RID: 3846 RVA: 0x00006529 File Offset: 0x00004729
	public override bool CanCancel()
	{
		return true;
	}

	// Token: 0x06000F09 RID: 3849 RVA: 0x00002B67 File Offset: 0x00000D67
	public override void DoCancel()
	{
	}

	// Token: 0x06000F0A RID: 3850 RVA: 0x00002B67 File Offset: 0x00000D67
	public override void DoBegin()
	{
	}

	// Token: 0x06000F0B RID: 3851 RVA: 0x00002B67 File Offset: 0x00000D67
	public override void DoFinish()
	{
	}

	// Token: 0x06000F0C RID: 3852 RVA: 0x000497F0 File Offset: 0x000479F0
	public override InstructionBaseRunResult Run()
	{
		// The soft walk finishes within 0.1 of the target; the normal walk uses 0.2.
		float finishThreshold = (this.m_isSoft ? 0.1f : 0.2f);
		// The previous path is passed back in so the movement controller can reuse it instead of
		// planning a new one every frame.
		this.m_cachedWalkPath = base.GetAvatar().GetMovementController().GetWalkPath(this.m_navMeshLocation, this.m_targetNavMeshArea, this.m_cachedWalkPath);
		if (base.GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(this.m_cachedWalkPath, finishThreshold, this, this.m_isSoft))
		{
			return InstructionBaseRunResult.IsFinished;
		}
		return InstructionBaseRunResult.IsStillRunning;
	}

	// Token: 0x04000CD6 RID: 3286
	private Vector3 m_navMeshLocation;

	// Token: 0x04000CD7 RID: 3287
	private NavMeshArea m_targetNavMeshArea;

	// Token: 0x04000CD8 RID: 3288
	private bool m_isSoft;

	// Token: 0x04000CD9 RID: 3289
	private CharacterMovementController.WalkPath m_cachedWalkPath;
}
