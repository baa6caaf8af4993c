/*
 * Drives a character's Animator from gameplay calls, acting as a buffer between the two. Public
 * Set methods only record a wish in one of the Animator setter objects, and Tick, run by
 * UpdateList while the component is enabled, pushes every setter into m_animator in one fixed
 * pass. A few calls (triggers, repair speed, hologram index) write to the Animator at once and
 * skip that pass. Animator state enter and exit notifications come back in through SetEnterState
 * and SetExitState and go out to subscribers as events. After a disable, OnEnable resets the
 * setters before ticking starts again.
 */
using System;
using UnityEngine;
using UnityEngine.Animations;

public class CharacterAnimation : MonoBehaviour, UpdateList.ManualUpdateable
{
	[SerializeField]
	private Animator m_animator;

	[SerializeField]
	private ParticleSystem m_holsterParticleSystem;

	[SerializeField]
	private bool m_doHolsterParticles;

	[SerializeField]
	private float m_walkSpeedBias = 1.2f;

	/// <summary>
	/// Each setter wraps one Animator parameter or layer name. Apart from the two forced-off cases
	/// in SetIsHoldingHolsterItem and Tick, no code in this class writes false to any of them.
	/// </summary>
	private AnimatorBoolSetter m_isOnFire = new AnimatorBoolSetter("IsOnFire");

	private AnimatorBoolSetter m_isWalking = new AnimatorBoolSetter("IsMoving");

	private AnimatorBoolSetter m_isZeroGravity = new AnimatorBoolSetter("ZeroG");

	private AnimatorBoolSetter m_isAtStation = new AnimatorBoolSetter("AtStation");

	private AnimatorBoolSetter m_isCollapsed = new AnimatorBoolSetter("IsCollapsed");

	private AnimatorBoolSetter m_isFlippedAnimator = new AnimatorBoolSetter("MirrorTransition");

	private AnimatorFloatSetter m_effort = new AnimatorFloatSetter("Effort");

	private AnimatorFloatSetterSmoothing m_turnAmount = new AnimatorFloatSetterSmoothing("TurnAmount");

	private AnimatorLayerWeightSetter m_isStrafing = new AnimatorLayerWeightSetter("Strafe", on: true);

	private AnimatorBoolSetter m_isAttackingMelee = new AnimatorBoolSetter("IsAttackingMelee");

	private AnimatorFloatSetter m_strafingLocalMovementX = new AnimatorFloatSetter("VelocityX", setEveryTick: false);

	private AnimatorFloatSetter m_strafingLocalMovementZ = new AnimatorFloatSetter("VelocityZ", setEveryTick: false);

	private AnimatorBoolSetter m_isFiring = new AnimatorBoolSetter("IsAttackingRifle");

	private AnimatorBoolSetter m_isFiringHolster = new AnimatorBoolSetter("IsAttackingPistol");

	private AnimatorLayerWeightSetter m_isHoldingRifle = new AnimatorLayerWeightSetter("HoldRifle", on: true);

	private AnimatorLayerWeightSetter m_isHoldingExtinguisher = new AnimatorLayerWeightSetter("HoldExtinguisher", on: true);

	/// <summary>
	/// The holster-item layer is the only one built with an extra 0.5f argument. Its meaning lives
	/// inside AnimatorLayerWeightSetter.
	/// </summary>
	private AnimatorLayerWeightSetter m_isHoldingHolsterItem = new AnimatorLayerWeightSetter("HoldPistol", on: true, 0.5f);

	private AnimatorBoolSetter m_isHoldingHolsterItemBool = new AnimatorBoolSetter("IsHoldingHolsterItem");

	private AnimatorBoolSetter m_isRepairing = new AnimatorBoolSetter("IsRepairing");

	private AnimatorBoolSetter m_isRepairingFloor = new AnimatorBoolSetter("IsRepairingFloor");

	private AnimatorBoolSetter m_isHealing = new AnimatorBoolSetter("IsHealing");

	private AnimatorBoolSetter m_isUsingExtinguisher = new AnimatorBoolSetter("IsUsingExtinguisher");

	private AnimatorFloatSetter m_walkSpeed = new AnimatorFloatSetter("MoveSpeed", setEveryTick: false);

	private AnimatorBoolSetter m_isSitting = new AnimatorBoolSetter("IsSitting");

	private AnimatorBoolSetter m_isChatting = new AnimatorBoolSetter("IsChatting");

	private AnimatorBoolSetter m_isListening = new AnimatorBoolSetter("IsListening");

	private AnimatorBoolSetter m_isSniffing = new AnimatorBoolSetter("IsSniffing");

	private AnimatorBoolSetter m_isThrowingGrenade = new AnimatorBoolSetter("IsThrowingGrenade");

	private AnimatorBoolSetter m_isAtStationSittingActive = new AnimatorBoolSetter("AtStationActive");

	/// <summary>
	/// A value of -1 means no memorial pose has been chosen, so OnEnable leaves the Animator's
	/// integer alone.
	/// </summary>
	private int m_hologramIndexPose = -1;

	/// <summary>
	/// Set only by OnDisable, so that the first OnEnable after creation skips the reset block.
	/// </summary>
	private bool m_hasBeenDisabled;

	/// <summary>
	/// A one-tick request flag. Tick reads it and then clears it, so callers must re-request every
	/// tick to keep emission on.
	/// </summary>
	private bool m_holsterParticlesEnabled;

	/// <summary>
	/// The emission state last written to the particle system. It lets Tick touch the emission
	/// module only when the requested state changes.
	/// </summary>
	private bool m_previousHolsterParticlesEnabled;

	public event Action<AnimatorStateInfo> OnExitState;

	public event Action<AnimatorStateInfo> OnEnterState;

	/// <summary>
	/// Called by CharacterAnimationStateBehaviour when the Animator leaves a state. The null check
	/// means that with no subscribers nothing happens.
	/// </summary>
	public void SetExitState(AnimatorStateInfo asi)
	{
		if (this.OnExitState != null)
		{
			this.OnExitState(asi);
		}
	}

	public void SetEnterState(AnimatorStateInfo asi)
	{
		if (this.OnEnterState != null)
		{
			this.OnEnterState(asi);
		}
	}

	public void SetOnFire()
	{
		m_isOnFire.SetValue(value: true);
	}

	public void SetAttackingMelee()
	{
		m_isAttackingMelee.SetValue(value: true);
	}

	/// <summary>
	/// The holster item takes priority over the extinguisher. Choosing it clears the extinguisher
	/// layer, and SetIsHoldingExtinguisher refuses while the holster layer is set. Within a tick, a
	/// holster call therefore wins whichever order the two calls come in.
	/// </summary>
	public void SetIsHoldingHolsterItem()
	{
		m_isHoldingHolsterItem.SetValue(value: true);
		m_isHoldingHolsterItemBool.SetValue(value: true);
		if (m_isHoldingExtinguisher.GetValue())
		{
			m_isHoldingExtinguisher.SetValue(value: false);
		}
	}

	public void SetFiring()
	{
		m_isFiring.SetValue(value: true);
	}

	public void SetFiringHolster()
	{
		m_isFiringHolster.SetValue(value: true);
	}

	public void SetThrowingGrenade()
	{
		m_isThrowingGrenade.SetValue(value: true);
	}

	public void SetIsHoldingRifle()
	{
		m_isHoldingRifle.SetValue(value: true);
	}

	public void SetIsHoldingExtinguisher()
	{
		if (!m_isHoldingHolsterItem.GetValue())
		{
			m_isHoldingExtinguisher.SetValue(value: true);
		}
	}

	public void SetIsUsingFireExtinguisher()
	{
		m_isUsingExtinguisher.SetValue(value: true);
	}

	public void SetFlipped()
	{
		m_isFlippedAnimator.SetValue(value: true);
	}

	/// <summary>
	/// The speed sent to the Animator is scaled by the serialized bias. For example, walkSpeed 2
	/// with the default bias 1.2 stores 2.4 in "MoveSpeed".
	/// </summary>
	public void SetWalking(float walkSpeed)
	{
		m_walkSpeed.SetValue(walkSpeed * m_walkSpeedBias);
		m_isWalking.SetValue(value: true);
	}

	/// <summary>
	/// Only the X and Z of the local movement vector are used, and Y is dropped.
	/// </summary>
	public void SetStrafing(Vector3 localMovement)
	{
		m_isStrafing.SetValue(value: true);
		m_strafingLocalMovementX.SetValue(localMovement.x);
		m_strafingLocalMovementZ.SetValue(localMovement.z);
	}

	public void SetAtStationSittingActive()
	{
		m_isAtStationSittingActive.SetValue(value: true);
	}

	public void SetAtStation()
	{
		m_isAtStation.SetValue(value: true);
	}

	public void SetZeroGravity()
	{
		m_isZeroGravity.SetValue(value: true);
	}

	public void SetCollapsed()
	{
		m_isCollapsed.SetValue(value: true);
	}

	public void SetEffort(float effort)
	{
		m_effort.SetValue(effort);
	}

	public void SetIsRepairing()
	{
		m_isRepairing.SetValue(value: true);
	}

	public void SetIsRepairingFloor()
	{
		m_isRepairingFloor.SetValue(value: true);
	}

	public void SetIsHealing()
	{
		m_isHealing.SetValue(value: true);
	}

	/// <summary>
	/// Unlike the Set methods, this and the other direct m_animator calls below take effect
	/// immediately rather than at the next Tick.
	/// </summary>
	public void DoTrigger(string trigger)
	{
		m_animator.SetTrigger(trigger);
	}

	public void SetRepairSpeedMultiplier(float mult)
	{
		m_animator.SetFloat("RepairSpeedMultiplier", mult);
	}

	public void SetIsSitting()
	{
		m_isSitting.SetValue(value: true);
	}

	public void SetIsChatting()
	{
		m_isChatting.SetValue(value: true);
	}

	public void SetIsListening()
	{
		m_isListening.SetValue(value: true);
	}

	public void BattlestationWarp()
	{
		m_animator.SetTrigger("Warp");
	}

	public void SetTurnAmount(float turnAmount)
	{
		m_turnAmount.SetValue(turnAmount);
	}

	/// <summary>
	/// Removing the component from UpdateList here pairs with the registration in OnEnable, so Tick
	/// only runs while the component is enabled.
	/// </summary>
	private void OnDisable()
	{
		m_hasBeenDisabled = true;
		UpdateList.DeregisterUpdate(this);
	}

	public void SetIsSniffing()
	{
		m_isSniffing.SetValue(value: true);
	}

	private void OnEnable()
	{
		// The flags are cleared only on a re-enable, so state requested before the first enable is
		// kept. m_turnAmount is not part of this list.
		if (m_hasBeenDisabled)
		{
			m_hasBeenDisabled = false;
			m_isWalking.Reset();
			m_isZeroGravity.Reset();
			m_isAtStation.Reset();
			m_isCollapsed.Reset();
			m_isFlippedAnimator.Reset();
			m_effort.Reset();
			m_walkSpeed.Reset();
			m_isHoldingRifle.Reset();
			m_isStrafing.Reset();
			m_strafingLocalMovementX.Reset();
			m_strafingLocalMovementZ.Reset();
			m_isAttackingMelee.Reset();
			m_isFiring.Reset();
			m_isRepairing.Reset();
			m_isRepairingFloor.Reset();
			m_isHealing.Reset();
			m_isOnFire.Reset();
			m_isSitting.Reset();
			m_isChatting.Reset();
			m_isListening.Reset();
			m_isThrowingGrenade.Reset();
			m_isAtStationSittingActive.Reset();
			m_isHoldingHolsterItem.Reset();
			m_isHoldingHolsterItemBool.Reset();
			m_isFiringHolster.Reset();
			m_isHoldingExtinguisher.Reset();
			m_isUsingExtinguisher.Reset();
			m_isSniffing.Reset();
		}
		// The stored pose index is applied again on every enable, so a pose chosen earlier is sent
		// back to the Animator after a disable/enable cycle.
		if (m_hologramIndexPose != -1)
		{
			m_animator.SetInteger("MemorialHologramIndex", m_hologramIndexPose);
		}
		UpdateList.RegisterUpdate(this);
	}

	public void EnableHolsterParticleSystem()
	{
		m_holsterParticlesEnabled = true;
	}

	public void Tick()
	{
		// This check runs before the updates, so while repairing, the rifle layer is forced off in
		// the same tick it would otherwise have been applied.
		if (m_isRepairing.GetCurrentValue() || m_isRepairingFloor.GetCurrentValue())
		{
			m_isHoldingRifle.SetValue(value: false);
		}
		m_isWalking.Update(m_animator);
		m_isZeroGravity.Update(m_animator);
		m_isAtStation.Update(m_animator);
		m_isCollapsed.Update(m_animator);
		m_isFlippedAnimator.Update(m_animator);
		m_effort.Update(m_animator);
		m_walkSpeed.Update(m_animator);
		m_isHoldingRifle.Update(m_animator);
		m_isStrafing.Update(m_animator);
		m_strafingLocalMovementX.Update(m_animator);
		m_strafingLocalMovementZ.Update(m_animator);
		m_isAttackingMelee.Update(m_animator);
		m_isFiring.Update(m_animator);
		m_isRepairing.Update(m_animator);
		m_isRepairingFloor.Update(m_animator);
		m_isHealing.Update(m_animator);
		m_isOnFire.Update(m_animator);
		m_isSitting.Update(m_animator);
		m_isChatting.Update(m_animator);
		m_isListening.Update(m_animator);
		m_isThrowingGrenade.Update(m_animator);
		m_isAtStationSittingActive.Update(m_animator);
		m_isHoldingHolsterItem.Update(m_animator);
		m_isHoldingHolsterItemBool.Update(m_animator);
		m_isFiringHolster.Update(m_animator);
		m_isHoldingExtinguisher.Update(m_animator);
		m_isUsingExtinguisher.Update(m_animator);
		m_isSniffing.Update(m_animator);
		m_turnAmount.Update(m_animator);
		// Example: EnableHolsterParticleSystem is called before tick 1, so emission switches on
		// and the flag is cleared. With no call before tick 2, the flag (false) differs from the
		// previous value (true), so emission switches off.
		if (m_doHolsterParticles)
		{
			if (m_holsterParticlesEnabled != m_previousHolsterParticlesEnabled)
			{
				ParticleSystem.EmissionModule emission = m_holsterParticleSystem.emission;
				emission.enabled = m_holsterParticlesEnabled;
				m_previousHolsterParticlesEnabled = m_holsterParticlesEnabled;
			}
			m_holsterParticlesEnabled = false;
		}
	}

	/// <summary>
	/// The index is stored as well as sent, so OnEnable can apply it again later.
	/// </summary>
	public void SetMemorialHologramIndex(int index)
	{
		m_hologramIndexPose = index;
		m_animator.SetInteger("MemorialHologramIndex", index);
	}
}
