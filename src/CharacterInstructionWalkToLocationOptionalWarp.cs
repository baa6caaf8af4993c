using JalreFen;
using UnityEngine;

/// <summary>
/// Walks to a location and teleports once to a warp transform. The warp only happens while neither
/// the avatar nor the warp point can be seen by the main camera.
/// </summary>
public class CharacterInstructionWalkToLocationOptionalWarp : CharacterInstructionBase
{
	// Token: 0x06000F15 RID: 3861 RVA: 0x00049D04 File Offset: 0x00047F04
	public CharacterInstructionWalkToLocationOptionalWarp(CharacterAvatar avatar, Vector3 navMeshLocation, NavMeshArea targetNavMeshArea, Transform warpPosition, Camera mainCamera) : base(avatar)
	{
		this.m_mainCamera = mainCamera;
		this.m_warpPosition = warpPosition;
		this.m_navMeshLocation = navMeshLocation;
		this.m_targetNavMeshArea = targetNavMeshArea;
		if (!this.m_targetNavMeshArea.IsExternalToShip() && !this.m_targetNavMeshArea.IsBattleStation())
		{
			this.m_navMeshLocation = Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(this.m_navMeshLocation).m_shipLocalCentrePosition;
		}
	}

	// Token: 0x06000F17 RID: 3863 RVA: 0x00006529 File Offset: 0x00004729
	public override bool CanCancel()
	{
		return true;
	}

	// Token: 0x06000F1A RID: 3866 RVA: 0x00002B67 File Offset: 0x00000D67
	public override void DoCancel()
	{
	}

	// Token: 0x06000F1B RID: 3867 RVA: 0x00002B67 File Offset: 0x00000D67
	public override void DoBegin()
	{
	}

	// Token: 0x06000F1C RID: 3868 RVA: 0x00049DB3 File Offset: 0x00047FB3
	public override void DoFinish()
	{
		// On finish the avatar is blended onto the exact target over 1 second.
		base.GetAvatar().GetMovementController().BlendTo(this.m_navMeshLocation, 1f);
	}

	// Token: 0x06000F1D RID: 3869 RVA: 0x00049DD0 File Offset: 0x00047FD0
	private bool CheckIsVisible(Vector3 pos)
	{
		// Returns true when a point is inside the camera's field of view plus a 10 degree margin
		// and no PlayerTeamDamageReceiver collider blocks the ray to it.
		Vector3 toPoint = pos - this.m_mainCamera.transform.position;
		Vector3 direction = toPoint.normalized;
		// The test compares the dot product against the cosine of the angle. For example, FOV 60
		// gives cos(70°) ≈ 0.34.
		if (Vector3.Dot(direction, this.m_mainCamera.transform.forward) > Mathf.Cos(Mathf.Deg2Rad * (this.m_mainCamera.fieldOfView + 10f)))
		{
			Debug.DrawLine(this.m_mainCamera.transform.position, this.m_mainCamera.transform.position + toPoint, Color.red);
			if (Physics.Raycast(this.m_mainCamera.transform.position, direction, toPoint.magnitude, 1 << LayerMask.NameToLayer("PlayerTeamDamageReceiver")))
			{
				return false;
			}
			return true;
		}
		return false;
	}

	// Token: 0x06000F1E RID: 3870 RVA: 0x00049EC0 File Offset: 0x000480C0
	public override InstructionBaseRunResult Run()
	{
		this.m_cachedWalkPath = base.GetAvatar().GetMovementController().GetWalkPath(this.m_navMeshLocation, this.m_targetNavMeshArea, this.m_cachedWalkPath);
		// Arrival is checked before the warp, so an avatar already at the target never warps.
		if (base.GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(this.m_cachedWalkPath, 0.2f, this, true))
		{
			return InstructionBaseRunResult.IsFinished;
		}
		if (!this.m_hasWarped)
		{
			bool avatarVisible = this.CheckIsVisible(base.GetAvatar().transform.position);
			bool warpPointVisible = this.CheckIsVisible(this.m_warpPosition.position);
			// Both ends must be hidden from the camera, so the player never sees the avatar vanish
			// or appear.
			if (!avatarVisible && !warpPointVisible)
			{
				base.GetAvatar().GetMovementController().WarpToPosition(this.m_warpPosition.position, this.m_warpPosition.rotation);
				base.GetAvatar().GetAnimation().BattlestationWarp();
				this.m_hasWarped = true;
			}
		}
		return InstructionBaseRunResult.IsStillRunning;
	}

	// Token: 0x04000CDB RID: 3291
	private Vector3 m_navMeshLocation;

	// Token: 0x04000CDC RID: 3292
	private NavMeshArea m_targetNavMeshArea;

	// Token: 0x04000CDD RID: 3293
	private Transform m_warpPosition;

	// Token: 0x04000CDE RID: 3294
	private Camera m_mainCamera;

	// Token: 0x04000CDF RID: 3295
	private CharacterMovementController.WalkPath m_cachedWalkPath;

	// Token: 0x04000CE0 RID: 3296
	private bool m_hasWarped;
}
