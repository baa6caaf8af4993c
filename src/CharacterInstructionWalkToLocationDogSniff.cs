using System;
using JalreFen;
using UnityEngine;
using UnityEngine.Events;
using WingroveAudio;

/// <summary>
/// A walk for the dog that alternates between sniffing at quarter speed and walking at full speed.
/// Each phase lasts a random 1 to 6 seconds.
/// </summary>
public class CharacterInstructionWalkToLocationDogSniff : CharacterInstructionBase
{
	// Token: 0x06000E1A RID: 3610 RVA: 0x00044E6C File Offset: 0x0004306C
	public CharacterInstructionWalkToLocationDogSniff(CharacterAvatar avatar, Vector3 navMeshLocation, NavMeshArea targetNavMeshArea, bool doSoftWalk, bool shouldSniff) : base(avatar)
	{
		this.m_shouldSniff = shouldSniff;
		this.m_isSoft = doSoftWalk;
		this.m_navMeshLocation = navMeshLocation;
		this.m_targetNavMeshArea = targetNavMeshArea;
		this.m_sniffTimer = UnityEngine.Random.Range(1f, 6f);
		// The dog starts out sniffing about half the time, and its starting speed matches that
		// phase.
		this.m_isSniffing = UnityEngine.Random.Range(0f, 10f) > 5f;
		this.m_currentWalkSpeed = (this.m_isSniffing ? 0.25f : 1f);
		// The grid-square snapping here is the same as in CharacterInstructionWalkToLocation.
		if (!this.m_targetNavMeshArea.IsExternalToShip() && !this.m_targetNavMeshArea.IsBattleStation())
		{
			this.m_navMeshLocation = Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(this.m_navMeshLocation).m_shipLocalCentrePosition;
		}
	}

	// Token: 0x06000E1C RID: 3612 RVA: 0x000497E1 File Offset: 0x000479E1
	public bool DoesWalkExternal()
	{
		return this.m_targetNavMeshArea.IsExternalToShip();
	}

	// Token: 0x06000E1E RID: 3614 RVA: 0x00006529 File Offset: 0x00004729
	public override bool CanCancel()
	{
		return true;
	}

	// Token: 0x06000E21 RID: 3617 RVA: 0x00002B67 File Offset: 0x00000D67
	public override void DoCancel()
	{
	}

	// Token: 0x06000E22 RID: 3618 RVA: 0x00002B67 File Offset: 0x00000D67
	public override void DoBegin()
	{
	}

	// Token: 0x06000E23 RID: 3619 RVA: 0x00002B67 File Offset: 0x00000D67
	public override void DoFinish()
	{
	}

	public override InstructionBaseRunResult Run()
	{
		float threshold = (this.m_isSoft ? 0.1f : 0.2f);
		this.m_cachedWalkPath = base.GetAvatar().GetMovementController().GetWalkPath(this.m_navMeshLocation, this.m_targetNavMeshArea, this.m_cachedWalkPath);
		// Any path shorter than 5 counts as arrival, so the dog stops well before a close target
		// instead of going all the way.
		if (this.m_cachedWalkPath.GetPathLength() < 5f)
		{
			return InstructionBaseRunResult.IsFinished;
		}
		if (this.m_shouldSniff)
		{
			this.m_sniffTimer -= Time.deltaTime;
			if (this.m_sniffTimer < 0f)
			{
				this.m_sniffTimer = UnityEngine.Random.Range(1f, 6f);
				this.m_isSniffing = !this.m_isSniffing;
				// The first sniff sound plays 0.25 s into each new sniff phase. After that it
				// repeats every 2.5 to 3.5 s.
				this.m_timeUntilSniffAudio = 0.25f;
			}
			if (this.m_isSniffing)
			{
				base.GetAvatar().GetAnimation().SetIsSniffing();
				this.m_timeUntilSniffAudio -= Time.deltaTime;
				if (this.m_timeUntilSniffAudio < 0f)
				{
					WingroveRoot.Instance.PostEventGO("DOG_SNIFF", base.GetAvatar().GetDogVoice().GetAudioVoiceTarget());
					this.m_timeUntilSniffAudio = UnityEngine.Random.Range(2.5f, 3.5f);
				}
			}
			if (this.m_isSniffing)
			{
				// Speed moves toward its target at 1 per second and is clamped to the range 0.25
				// to 1. For example, going from walking to sniffing takes 0.75 s to slow down
				// fully.
				this.m_currentWalkSpeed -= Time.deltaTime;
				if (this.m_currentWalkSpeed < 0.25f)
				{
					this.m_currentWalkSpeed = 0.25f;
				}
			}
			else
			{
				this.m_currentWalkSpeed += Time.deltaTime;
				if (this.m_currentWalkSpeed > 1f)
				{
					this.m_currentWalkSpeed = 1f;
				}
			}
			base.GetAvatar().GetMovementController().SetSpeedMultiplier(this.m_currentWalkSpeed, false);
		}
		else
		{
			// Without sniffing, speed is reset to 1 every frame so a multiplier left over from
			// earlier does not carry into this walk.
			base.GetAvatar().GetMovementController().SetSpeedMultiplier(1f, false);
		}
		if (base.GetAvatar().GetMovementController().WalkTowardsWithThresholdIsFinished(this.m_cachedWalkPath, threshold, this, this.m_isSoft))
		{
			return InstructionBaseRunResult.IsFinished;
		}
		return InstructionBaseRunResult.IsStillRunning;
	}

	// Token: 0x04000C62 RID: 3170
	private Vector3 m_navMeshLocation;

	// Token: 0x04000C63 RID: 3171
	private NavMeshArea m_targetNavMeshArea;

	// Token: 0x04000C64 RID: 3172
	private bool m_isSoft;

	// Token: 0x04000C65 RID: 3173
	private CharacterMovementController.WalkPath m_cachedWalkPath;

	// Token: 0x04000C66 RID: 3174
	private bool m_shouldSniff;

	// Token: 0x04000C67 RID: 3175
	private float m_sniffTimer;

	// Token: 0x04000C68 RID: 3176
	private bool m_isSniffing;

	// Token: 0x04000C69 RID: 3177
	private float m_currentWalkSpeed;

	// Token: 0x04000C6A RID: 3178
	private float m_timeUntilSniffAudio;
}
