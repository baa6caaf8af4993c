using JalreFen;
using UnityEngine;

/// <summary>
/// Walks toward a transform's grid square. The target is worked out again on every Run, so a
/// transform that moves is followed.
/// </summary>
public class CharacterInstructionWalkToTransform : CharacterInstructionBase
{
	// Token: 0x06000DFD RID: 3581 RVA: 0x0004440F File Offset: 0x0004260F
	public CharacterInstructionWalkToTransform(CharacterAvatar avatar, Transform t, CharacterInstructionWalkToTransform.Mode m) : base(avatar)
	{
		this.m_targetTransform = t;
		this.m_walkMode = m;
	}

	// Token: 0x06000DF4 RID: 3572 RVA: 0x00006529 File Offset: 0x00004729
	public override bool CanCancel()
	{
		return true;
	}

	// Token: 0x06000DF6 RID: 3574 RVA: 0x00044454 File Offset: 0x00042654
	public override InstructionBaseRunResult Run()
	{
		Vector3 endPos = Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(this.m_targetTransform.position);
		OnBoardCombatShipTacticalGrid.ShipGridSquare gridSquare = Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(endPos);
		if (this.m_walkMode == CharacterInstructionWalkToTransform.Mode.ToNearestGridSquare)
		{
			// ToNearestGridSquare goes to the square containing the target. The other mode picks
			// the free square with line of sight to it that is nearest the avatar.
			this.m_cachedWalkPath = base.GetAvatar().GetMovementController().GetWalkPath(gridSquare.m_shipLocalCentrePosition, this.m_cachedWalkPath);
		}
		else
		{
			OnBoardCombatShipTacticalGrid.ShipGridSquare freeSquareNearest = Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetFreeSquareNearest(gridSquare.m_lineOfSightToThisPositions, base.GetAvatar().GetPositionConverter().GetShipLocalPosition());
			this.m_cachedWalkPath = base.GetAvatar().GetMovementController().GetWalkPath(freeSquareNearest.m_shipLocalCentrePosition, this.m_cachedWalkPath);
		}
		// Arrival uses a looser threshold of 0.5 than the location walks.
		if (base.GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(this.m_cachedWalkPath, 0.5f, this, true))
		{
			return InstructionBaseRunResult.IsFinished;
		}
		return InstructionBaseRunResult.IsStillRunning;
	}

	// Token: 0x04000C49 RID: 3145
	private Transform m_targetTransform;

	// Token: 0x04000C4A RID: 3146
	private CharacterInstructionWalkToTransform.Mode m_walkMode;

	// Token: 0x04000C4B RID: 3147
	private CharacterMovementController.WalkPath m_cachedWalkPath;

	// Token: 0x020002B0 RID: 688
	public enum Mode
	{
		// Token: 0x04000C4D RID: 3149
		ToVisibleGridSquare,
		// Token: 0x04000C4E RID: 3150
		ToNearestGridSquare
	}
}
