/*
 * Moves a character through a ship airlock as one instruction that cannot be cancelled. DoBegin
 * fixes the direction from the avatar's movement mode. The first Run that finds the airlock free
 * claims it and queues an animation sub-action. That sub-action locks movement, fires the enter or
 * exit trigger, cycles the airlock and calls DoFinishState to warp the avatar to the far side. The
 * Run call after queuing finishes the instruction, and DoFinish then releases the airlock.
 */
using System;
using JalreFen;
using UnityEngine;
using WingroveAudio;

public class CharacterInstructionTraverseAirlock : CharacterInstructionBase
{
	// Token: 0x06000DE3 RID: 3555 RVA: 0x0004434E File Offset: 0x0004254E
	public CharacterInstructionTraverseAirlock(CharacterAvatar avatar, ShipTraversableAirlock airlock) : base(avatar)
	{
		this.m_airlock = airlock;
	}

	// Token: 0x06000DE6 RID: 3558 RVA: 0x0000B36B File Offset: 0x0000956B
	public override bool CanCancel()
	{
		return false;
	}

	// Token: 0x06000DE9 RID: 3561 RVA: 0x00002B67 File Offset: 0x00000D67
	public override void DoCancel()
	{
	}

	// Token: 0x06000DEA RID: 3562 RVA: 0x0004435E File Offset: 0x0004255E
	public override void DoBegin()
	{
		// Exit mode means the avatar is heading outside; every other mode counts as going inside,
		// which picks the animation, start transform and destination used later.
		if (base.GetAvatar().GetMovementController().GetCurrentMovementMode() == CharacterMovementController.MovementMode.Exit)
		{
			this.m_movingToOutside = true;
			return;
		}
		this.m_movingToOutside = false;
	}

	// Token: 0x06000DEB RID: 3563 RVA: 0x00044389 File Offset: 0x00042589
	public override void DoFinish()
	{
		// Releases the claim that Run took with StartUse.
		this.m_airlock.EndUse();
		if (base.GetAvatar().GetHealthState().GetCurrentState() != CharacterHealthState.CharacterState.Incapacitated)
		{
			base.GetAvatar().GetMovementController().DetachIfOutside(true);
		}
	}

	// Token: 0x06000DEC RID: 3564 RVA: 0x000443CC File Offset: 0x000425CC
	private void DoFinishState()
	{
		if (this.m_movingToOutside)
		{
			Transform externalTransform = this.m_airlock.GetExternalTransform();
			// The airlock's world position is converted to a nav-mesh point before warping.
			base.GetAvatar().GetMovementController().WarpToPosition(Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(externalTransform.position), externalTransform, true);
			// Outside, the avatar is set to external laddering; the inside branch instead unlocks
			// movement to its default.
			base.GetAvatar().GetMovementController().SetExternalLaddering();
			base.GetAvatar().GetMovementController().SetNavMeshArea(this.m_airlock.GetExternalNavMeshArea());
			return;
		}
		Transform internalTransform = this.m_airlock.GetInternalTransform();
		base.GetAvatar().GetMovementController().WarpToPosition(Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(internalTransform.position), internalTransform, true);
		base.GetAvatar().GetMovementController().UnlockMovementToDefault();
		base.GetAvatar().GetMovementController().SetNavMeshArea(this.m_airlock.GetInternalNavMeshArea());
	}

	// Token: 0x06000DED RID: 3565 RVA: 0x000444AC File Offset: 0x000426AC
	public override InstructionBaseRunResult Run()
	{
		// Once the sub-action has been queued, the next Run call ends this instruction.
		if (this.m_waitingOnAnimation)
		{
			this.m_waitingOnAnimation = false;
			return InstructionBaseRunResult.IsFinished;
		}
		// While the airlock is busy, nothing is queued and Run keeps reporting still running, so
		// the character waits.
		if (!this.m_airlock.InUse())
		{
			this.m_airlock.StartUse();
			string animTrigger = (this.m_movingToOutside ? this.m_airlock.GetExitAirlockAnim() : this.m_airlock.GetEnterAirlockAnim());
			// The animation starts from the side the avatar is leaving: the internal transform
			// going out, the external one coming in.
			Transform transformForAnim = (this.m_movingToOutside ? this.m_airlock.GetInternalTransform() : this.m_airlock.GetExternalTransform());
			base.GetAvatar().GetInstructionRunner().QueueSubAction(new CharacterInstructionAnimationNonInterruptable(base.GetAvatar(), new Action(this.DoFinishState), null, delegate
			{
				if (this.m_movingToOutside)
				{
					this.m_airlock.CycleFromInside();
					return;
				}
				this.m_airlock.CycleFromOutside();
			}, delegate(CharacterAvatar av)
			{
				// Movement is locked before the trigger fires so the avatar stays put during the
				// animation.
				base.GetAvatar().GetMovementController().LockMovement(null, null);
				base.GetAvatar().GetAnimation().DoTrigger(animTrigger);
			}, animTrigger, transformForAnim, 0.25f, false, 1f, 1f), this);
			this.m_waitingOnAnimation = true;
		}
		return InstructionBaseRunResult.IsStillRunning;
	}

	// Token: 0x04000C37 RID: 3127
	private ShipTraversableAirlock m_airlock;

	// Token: 0x04000C38 RID: 3128
	private bool m_movingToOutside;

	// Token: 0x04000C39 RID: 3129
	private bool m_waitingOnAnimation;
}
