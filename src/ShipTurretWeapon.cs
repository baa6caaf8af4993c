/*
 * Runs a ship turret's weapon each frame through the manual update list. Tick gathers power state,
 * speed and damage multipliers and the fire input, then passes them to
 * WeaponFiringMethods.UpdateWeapon along with the per-weapon state it opened. SelectWeapon opens
 * and closes weapon states in pairs, and Awake, OnEnable, OnDisable and OnDestroy call it so that
 * the open state matches the current definition. The ShipTurretWeaponInfo built in Awake carries
 * the fire transforms, animator, muzzle particles and gunner into every update, so Awake must run
 * before any Select or Tick call. An optional sticky fire mode latches a press until a shot goes
 * out, and an optional charge animation is scrubbed by hand to show progress toward the next shot.
 */
using JalreFen;
using System;
using UnityEngine;
using WingroveAudio;

public class ShipTurretWeapon : MonoBehaviour, UpdateList.ManualUpdateable
{
	/// <summary>
	/// Latch states for the sticky fire button. A press moves NotFiring to WaitingForFiring, a shot
	/// moves that to WaitingForNotFiring, and the first later tick without a shot returns to
	/// NotFiring.
	/// </summary>
	private enum StickyFireState
	{
		NotFiring,
		WaitingForFiring,
		WaitingForNotFiring
	}

	[SerializeField]
	private WeaponDefinition m_weaponDefinition;

	[SerializeField]
	private DamageInformation.DamageTeam m_damageTeam;

	[SerializeField]
	private TargetIdentifier m_fromTarget;

	[SerializeField]
	private WingroveAudioVoice m_audioVoice;

	[SerializeField]
	private ShipTurretPowerProviderBase m_powerProvider;

	[SerializeField]
	private bool m_useDifficultyMultiplier;

	[SerializeField]
	private Transform[] m_firingTransforms;

	[SerializeField]
	private Animator m_firingAnimator;

	[SerializeField]
	private Animation m_chargeAnimation;

	[SerializeField]
	private ParticleSystem[] m_muzzleFlashParticles;

	[SerializeField]
	private bool m_useMuzzleFlashParticles;

	[SerializeField]
	private bool m_stickyFireButton;

	[SerializeField]
	private AnimationClip m_chargeWeaponAnimationClip;

	[SerializeField]
	private int m_numParticlesToEmit = 1;

	[SerializeField]
	[AudioEventName]
	private string m_disableEvent;

	private bool m_isFiring;

	private CharacterAvatar m_gunnerOptional;

	private bool m_overrideReactorSetting;

	/// <summary>
	/// Scales the speed passed to UpdateWeapon on every Tick, whether or not the weapon needs
	/// power; 1 leaves it unchanged.
	/// </summary>
	private float m_focusSpeedMultiplier = 1f;

	private float m_damageMultiplier = 1f;

	private float m_powerScale = 1f;

	private WeaponFiringMethods.WeaponState m_currentWeaponState;

	/// <summary>
	/// SelectWeapon keeps this equal to m_currentWeaponDefinition != null, and Tick tests it before
	/// reading the current definition.
	/// </summary>
	private bool m_hasCurrentWeaponDefinition;

	private bool m_hasChargeAnimation;

	private WeaponDefinition m_currentWeaponDefinition;

	private WeaponFiringMethods.ShipTurretWeaponInfo m_weaponInfo;

	private StickyFireState m_stickyFireState;

	public event Action OnFireWeapon;

	private void Awake()
	{
		this.m_weaponInfo = new WeaponFiringMethods.ShipTurretWeaponInfo(this.m_fromTarget, this.m_damageTeam, this.m_audioVoice.GetAudioVoiceTarget());
		this.m_hasChargeAnimation = (this.m_chargeAnimation != null);
		if (this.m_weaponDefinition != null)
		{
			this.SelectWeapon(this.m_weaponDefinition);
		}
		if (this.m_firingTransforms != null)
		{
			this.SelectTransforms(this.m_firingTransforms);
		}
		this.SelectAnimators(this.m_firingAnimator);
		this.SelectParticleSystem(this.m_useMuzzleFlashParticles, this.m_muzzleFlashParticles, this.m_numParticlesToEmit);
		// Starting the clip and then zeroing its speed freezes it at its first frame, so the
		// animation only moves when Tick sets its time directly.
		if (this.m_chargeAnimation != null)
		{
			this.m_chargeAnimation.Rewind();
			this.m_chargeAnimation.Play(this.m_chargeWeaponAnimationClip.name);
			this.m_chargeAnimation.Sample();
			this.m_chargeAnimation[this.m_chargeWeaponAnimationClip.name].speed = 0f;
		}
	}

	private void OnDisable()
	{
		if (!string.IsNullOrEmpty(this.m_disableEvent))
		{
			WingroveRoot.Instance.PostEventGO(this.m_disableEvent, this.m_audioVoice.GetAudioVoiceTarget());
		}
		if (this.m_weaponDefinition != null)
		{
			// Closes the open weapon state while disabled. OnEnable then reopens
			// m_weaponDefinition, so a weapon chosen at runtime is replaced after a disable and
			// enable.
			this.SelectWeapon(null);
		}
	}

	private void OnEnable()
	{
		UpdateList.RegisterUpdate(this);
		if (this.m_weaponDefinition != null)
		{
			this.SelectWeapon(this.m_weaponDefinition);
		}
	}

	private void OnDestroy()
	{
		UpdateList.DeregisterUpdate(this);
		this.SelectWeapon(null);
	}

	public void SetOverrideReactorSetting()
	{
		this.m_overrideReactorSetting = true;
	}

	public void SetPowerScale(float scale)
	{
		this.m_powerScale = scale;
	}

	public void SetDamageMultiplier(float mult)
	{
		this.m_damageMultiplier = mult;
	}

	public void SetFocusSpeedMultiplier(float mult)
	{
		this.m_focusSpeedMultiplier = mult;
	}

	public void SetIsFiring(bool firing, CharacterAvatar gunnerOptional = null)
	{
		this.m_isFiring = firing;
		this.m_gunnerOptional = gunnerOptional;
	}

	public float GetWeaponVelocity()
	{
		if (this.m_currentWeaponDefinition != null)
		{
			return this.m_currentWeaponDefinition.GetMovementSpeed();
		}
		return 0f;
	}

	public float GetWeaponAimMultiplier()
	{
		if (this.m_currentWeaponDefinition != null)
		{
			return this.m_currentWeaponDefinition.GetAimMultiplier();
		}
		return 1f;
	}

	public bool GetAimAheadFrame()
	{
		return this.m_currentWeaponDefinition != null && this.m_currentWeaponDefinition.GetAimAheadFrame();
	}

	/// <summary>
	/// Does nothing when wd is already current, so repeated calls never reopen a state. Otherwise
	/// the old state is closed before the new one opens, and null leaves no open state.
	/// </summary>
	public void SelectWeapon(WeaponDefinition wd)
	{
		if (this.m_currentWeaponDefinition != wd)
		{
			if (this.m_currentWeaponDefinition != null)
			{
				WeaponFiringMethods.CloseWeapon(this.m_currentWeaponDefinition, this.m_currentWeaponState, this.m_weaponInfo);
				this.m_hasCurrentWeaponDefinition = false;
			}
			this.m_currentWeaponDefinition = wd;
			if (wd != null)
			{
				this.m_hasCurrentWeaponDefinition = true;
				this.m_currentWeaponState = WeaponFiringMethods.OpenWeapon(wd);
			}
			else
			{
				this.m_hasCurrentWeaponDefinition = false;
				this.m_currentWeaponState = null;
			}
		}
	}

	public void SelectTransforms(Transform[] transforms)
	{
		this.m_weaponInfo.SetFireTransforms(transforms);
	}

	public void SelectAnimators(Animator baseAnimator)
	{
		this.m_weaponInfo.SetAnimator(baseAnimator);
	}

	public void SelectParticleSystem(bool useParticleSystem, ParticleSystem[] particleSystems, int numToEmit)
	{
		this.m_weaponInfo.SetMuzzleFlashParticleSystem(useParticleSystem, particleSystems, numToEmit);
	}

	public WeaponDefinition GetCurrentWeaponDefinition()
	{
		return this.m_currentWeaponDefinition;
	}

	public void Tick()
	{
		bool isPowered = this.m_powerProvider.IsPowered();
		// With a weapon that needs power, a provider multiplier of 0.5 and a focus multiplier of
		// 2, this becomes 1 × 0.5 × 2 = 1; with no weapon it stays 1.
		float speedMultiplier = 1f;
		if (this.m_hasCurrentWeaponDefinition)
		{
			if (this.m_currentWeaponDefinition.RequiresPower())
			{
				speedMultiplier *= this.m_powerProvider.GetSpeedMultiplier() * this.m_focusSpeedMultiplier;
			}
			else
			{
				speedMultiplier *= this.m_focusSpeedMultiplier;
			}
		}
		this.m_weaponInfo.SetCharacterAvatar(this.m_gunnerOptional);
		float difficultyMultiplier = 1f;
		if (this.m_useDifficultyMultiplier)
		{
			difficultyMultiplier = Singleton<MissionManager>.Instance.GetCurrentDifficultySetting().m_enemyDamageMultiplier.GetKickResult();
		}
		// Starts from the raw input; the sticky states below may force it true after the button is
		// released.
		bool isFiring = this.m_isFiring;
		if (this.m_stickyFireButton)
		{
			switch (this.m_stickyFireState)
			{
			case StickyFireState.NotFiring:
				if (!this.m_isFiring)
				{
					break;
				}
				// This tick still fires only from the raw input, which is already true here.
				this.m_stickyFireState = StickyFireState.WaitingForFiring;
				break;
			case StickyFireState.WaitingForFiring:
			case StickyFireState.WaitingForNotFiring:
				isFiring = true;
				break;
			}
		}
		if (this.m_currentWeaponState != null && this.m_hasCurrentWeaponDefinition)
		{
			// Damage passed on is the difficulty multiplier times the set multiplier, e.g. 1.5 × 2
			// = 3. A true result means a shot went out this tick, which advances the sticky latch.
			if (WeaponFiringMethods.UpdateWeapon(this.m_currentWeaponDefinition, this.m_currentWeaponState, difficultyMultiplier * this.m_damageMultiplier, speedMultiplier, isFiring, isPowered, this.m_weaponInfo, this.m_powerScale))
			{
				if (this.OnFireWeapon != null)
				{
					this.OnFireWeapon();
				}
				if (this.m_stickyFireState == StickyFireState.WaitingForFiring)
				{
					this.m_stickyFireState = StickyFireState.WaitingForNotFiring;
				}
			}
			else if (this.m_stickyFireState == StickyFireState.WaitingForNotFiring)
			{
				this.m_stickyFireState = StickyFireState.NotFiring;
			}
			// Treats the timer as time remaining over the longer of the initial and fire delays.
			// With delays of 0.5 and 2 and a timer of 1.5, progress is 1 − 1.5 / 2 = 0.25, clamped
			// to 0..1 and used directly as the clip time.
			float chargeProgress = Mathf.Clamp01(1f - this.m_currentWeaponState.m_currentTimer / Mathf.Max(this.m_currentWeaponDefinition.GetMinInitialDelay(), this.m_currentWeaponDefinition.GetFireDelay()));
			if (isFiring)
			{
				if (this.m_hasChargeAnimation)
				{
					this.m_chargeAnimation[this.m_chargeWeaponAnimationClip.name].enabled = true;
					this.m_chargeAnimation[this.m_chargeWeaponAnimationClip.name].time = chargeProgress;
					this.m_chargeAnimation.Sample();
				}
			}
			else if (this.m_hasChargeAnimation)
			{
				// Not firing resets the charge display to empty.
				this.m_chargeAnimation[this.m_chargeWeaponAnimationClip.name].enabled = true;
				this.m_chargeAnimation[this.m_chargeWeaponAnimationClip.name].time = 0f;
				this.m_chargeAnimation.Sample();
			}
		}
		else if (this.m_hasChargeAnimation)
		{
			// With no open weapon, the charge display also rests at zero.
			this.m_chargeAnimation[this.m_chargeWeaponAnimationClip.name].enabled = true;
			this.m_chargeAnimation[this.m_chargeWeaponAnimationClip.name].time = 0f;
			this.m_chargeAnimation.Sample();
		}
		// An override set by SetOverrideReactorSetting lasts for one Tick only.
		this.m_overrideReactorSetting = false;
	}
}
