/*
 * Holds the static per-frame firing logic for turret weapons. A caller opens a WeaponState for a
 * WeaponDefinition, calls UpdateWeapon every frame with the firing and power flags, and calls
 * CloseWeapon to tear down. UpdateWeapon dispatches on the fire method to beam or projectile
 * firing. Both paths count a cooldown down by frame time times speedMultiplier, fire once it is
 * spent, then add the fire delay, or the burst delay after a full burst. Spin-up and charge-up
 * sounds play on changes of the active flag, and ShipTurretWeaponInfo supplies barrels, animator,
 * muzzle particles, audio voice and damage team.
 */
using UnityEngine;

public static class WeaponFiringMethods
{
	/// <summary>
	/// Returns true on the frame a beam starts or a projectile volley is spawned. A fire method
	/// that is neither beam nor projectile does nothing and returns false.
	/// </summary>
	public static bool UpdateWeapon(WeaponDefinition wd, WeaponFiringMethods.WeaponState ws, float damageMultiplier, float speedMultiplier, bool isFiring, bool isPowered, WeaponFiringMethods.ShipTurretWeaponInfo info, float powerScale)
	{
		WeaponDefinition.WeaponFireMethod fireMethod = wd.GetFireMethod();
		if (fireMethod != WeaponDefinition.WeaponFireMethod.Projectile)
		{
			if (fireMethod == WeaponDefinition.WeaponFireMethod.Beam)
			{
				return WeaponFiringMethods.DoStandardBeamFiring(wd, ws, damageMultiplier, speedMultiplier, isFiring, isPowered, info, powerScale);
			}
		}
		else
		{
			return WeaponFiringMethods.DoStandardProjectileFiring(wd, ws, damageMultiplier, speedMultiplier, isFiring, isPowered, info, powerScale);
		}
		return false;
	}

	/// <summary>
	/// A beam weapon gets one beam slot per projectile fired each shot; a projectile weapon leaves
	/// m_createdBeams null.
	/// </summary>
	public static WeaponFiringMethods.WeaponState OpenWeapon(WeaponDefinition wd)
	{
		WeaponFiringMethods.WeaponState result = new WeaponFiringMethods.WeaponState();
		WeaponDefinition.WeaponFireMethod fireMethod = wd.GetFireMethod();
		if (fireMethod != WeaponDefinition.WeaponFireMethod.Projectile && fireMethod == WeaponDefinition.WeaponFireMethod.Beam)
		{
			result.m_createdBeams = new ShipBeam[wd.GetNumProjectilesToFire()];
		}
		return result;
	}

	/// <summary>
	/// Disengages every live beam and posts the beam-close sound once. It posts spin-down if
	/// spin-up was active, then clears the animator firing flag.
	/// </summary>
	public static void CloseWeapon(WeaponDefinition wd, WeaponFiringMethods.WeaponState ws, WeaponFiringMethods.ShipTurretWeaponInfo info)
	{
		WeaponDefinition.WeaponFireMethod fireMethod = wd.GetFireMethod();
		if (fireMethod != WeaponDefinition.WeaponFireMethod.Projectile && fireMethod == WeaponDefinition.WeaponFireMethod.Beam)
		{
			if (ws.m_beamIsActive)
			{
				for (int i = 0; i < ws.m_createdBeams.Length; i++)
				{
					ShipBeam shipBeam = ws.m_createdBeams[i];
					if (shipBeam != null)
					{
						shipBeam.Disengage();
						info.SetBarrelBeamBool(i, false);
					}
					ws.m_createdBeams[i] = null;
				}
				WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetBeamCloseAudioEventName(), info.GetVoice());
				info.SetBeamBool(false);
			}
			ws.m_beamIsActive = false;
		}
		if (ws.m_isSpinUpActive)
		{
			if (wd.UseSpinUpEvents())
			{
				WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetSpinDownEvent(), info.GetVoice());
			}
			ws.m_isSpinUpActive = false;
		}
		info.SetFiringBool(false);
	}

	/// <summary>
	/// Returns true only on the frame beams are spawned. The cooldown ticks only while no beam is
	/// live. A live beam instead accumulates m_beamTime and ends once it passes the max duration,
	/// and the delay added when it spawned then has to elapse before the next beam.
	/// </summary>
	private static bool DoStandardBeamFiring(WeaponDefinition wd, WeaponFiringMethods.WeaponState ws, float damageMultiplier, float speedMultiplier, bool isFiring, bool isPowered, WeaponFiringMethods.ShipTurretWeaponInfo info, float powerScale)
	{
		bool result = false;
		bool beamStarted = false;
		// A weapon that needs no power is treated as always powered.
		if (!wd.RequiresPower())
		{
			isPowered = true;
		}
		bool isActive = isFiring && isPowered;
		if (ws.m_isSpinUpActive != isActive)
		{
			if (wd.UseSpinUpEvents())
			{
				if (isActive)
				{
					WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetSpinUpEvent(), info.GetVoice());
				}
				else
				{
					WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetSpinDownEvent(), info.GetVoice());
				}
			}
			// On any change of the active flag the timer is raised to at least the minimum initial
			// delay and never lowered. For example, with a 0.5 delay a timer of 0 becomes 0.5,
			// while 0.8 stays 0.8.
			ws.m_currentTimer = Mathf.Max(ws.m_currentTimer, wd.GetMinInitialDelay());
			ws.m_isSpinUpActive = isActive;
		}
		// Charge-up runs while the weapon is active and no beam exists yet.
		bool chargeUpActive = isActive && !ws.m_beamIsActive;
		if (ws.m_isChargeUpActive != chargeUpActive)
		{
			if (wd.UseChargeUpEvents())
			{
				if (isActive)
				{
					WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetChargeUpEvent(), info.GetVoice());
				}
				else
				{
					WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetChargeEndEvent(), info.GetVoice());
				}
			}
			ws.m_isChargeUpActive = chargeUpActive;
		}
		if (isPowered)
		{
			if (ws.m_beamIsActive)
			{
				// The idle carry-over is discarded while a beam is live.
				ws.m_excessTimer = 0f;
				ws.m_beamTime += Time.deltaTime;
				// Passing the max duration forces result to false, which shuts the beam further
				// down; the beam time resets for the next beam.
				if (ws.m_beamTime > wd.GetMaxBeamDuration())
				{
					result = false;
					ws.m_beamTime = 0f;
				}
				else
				{
					result = isFiring;
				}
			}
			else
			{
				ws.m_currentTimer -= Time.deltaTime * speedMultiplier;
				if (ws.m_currentTimer < 0f)
				{
					result = isFiring;
					// Overshoot below zero is kept as negative excess. For example, a timer at 0.1
					// with a 0.3 step leaves an excess of -0.2.
					ws.m_excessTimer += ws.m_currentTimer;
					ws.m_currentTimer = 0f;
				}
				// Excess grows more negative on each ready frame without a shot. Once it drops
				// below fire delay minus burst delay, the burst restarts: fire delay 0.1 and burst
				// delay 1.0 give -0.9, so 0.9 s idle resets it.
				if (ws.m_excessTimer < wd.GetFireDelay() - wd.GetBurstDelay())
				{
					ws.m_excessTimer = 0f;
					ws.m_burstIndex = 0;
				}
			}
		}
		info.SetFiringBool(isPowered && isFiring);
		// Only changes of result act here: a rise spawns beams and a fall disengages them.
		if (result != ws.m_beamIsActive)
		{
			if (result)
			{
				// Spawning ends the charge-up, so its end event is posted here and not by the edge
				// check above.
				ws.m_isChargeUpActive = false;
				if (wd.UseChargeUpEvents())
				{
					WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetChargeEndEvent(), info.GetVoice());
				}
				beamStarted = true;
				ws.m_beamIsActive = true;
				ws.m_beamTime = 0f;
				// One pooled beam per projectile count, each on the next barrel transform with
				// wrap-around. With 3 transforms and the index at 2, beams go to 2, then 0.
				for (int i = 0; i < wd.GetNumProjectilesToFire(); i++)
				{
					GameObject beamObject = JalreFen.Singleton<PoolManager>.Instance.GetFromPoolNoReparent(wd.GetProjectile(), wd.GetProjectileObjectId());
					Transform firingTransform = info.GetFiringTransforms()[ws.m_transformIndex];
					int transformIndex = ws.m_transformIndex;
					ws.m_transformIndex++;
					if (ws.m_transformIndex == info.GetFiringTransforms().Length)
					{
						ws.m_transformIndex = 0;
					}
					beamObject.transform.parent = firingTransform;
					beamObject.transform.localPosition = Vector3.zero;
					beamObject.transform.localRotation = Quaternion.identity;
					ShipBeam beam = beamObject.GetComponent<ShipBeam>();
					beam.SetUp(wd, damageMultiplier, info.GetDamageTeam(), info.GetCharacter(), powerScale);
					info.SetBarrelBeamBool(transformIndex, true);
					info.SetMuzzleFlash(transformIndex);
					ws.m_createdBeams[i] = beam;
				}
				WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetFireAudioEventName(), info.GetVoice());
				info.SetBeamBool(true);
				// When alternating, the index skips one more barrel. With 3 transforms and one
				// projectile per shot, shots start on barrels 0, 2, 1.
				if (wd.UseAlternatingTransforms())
				{
					ws.m_transformIndex++;
					if (ws.m_transformIndex == info.GetFiringTransforms().Length)
					{
						ws.m_transformIndex = 0;
					}
				}
				// After GetBurstCount shots the burst delay is added instead of the fire delay,
				// and a count of 0 always uses the fire delay. For example, a count of 3 adds
				// fire, fire, then burst delay.
				ws.m_burstIndex++;
				if (ws.m_burstIndex >= wd.GetBurstCount() && wd.GetBurstCount() != 0)
				{
					ws.m_currentTimer += wd.GetBurstDelay();
					ws.m_excessTimer = 0f;
					ws.m_burstIndex = 0;
				}
				else
				{
					ws.m_currentTimer += wd.GetFireDelay();
					ws.m_excessTimer = 0f;
				}
			}
			else
			{
				// The beam ended because the trigger was released, power was lost or it timed out;
				// every slot is disengaged and its barrel flag cleared.
				ws.m_beamIsActive = false;
				for (int j = 0; j < ws.m_createdBeams.Length; j++)
				{
					ShipBeam shipBeam = ws.m_createdBeams[j];
					if (shipBeam != null)
					{
						shipBeam.Disengage();
						info.SetBarrelBeamBool(j, false);
					}
					WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetBeamCloseAudioEventName(), info.GetVoice());
					ws.m_createdBeams[j] = null;
					info.SetBeamBool(false);
				}
			}
		}
		return beamStarted;
	}

	/// <summary>
	/// Returns true on frames a volley is spawned. Unlike the beam path, the clamp at zero and the
	/// burst reset run even when unpowered, and spin-up and charge-up share one change check.
	/// </summary>
	private static bool DoStandardProjectileFiring(WeaponDefinition wd, WeaponFiringMethods.WeaponState ws, float damageMultiplier, float speedMultiplier, bool isFiring, bool isPowered, WeaponFiringMethods.ShipTurretWeaponInfo info, float powerScale)
	{
		bool result = false;
		if (!wd.RequiresPower())
		{
			isPowered = true;
		}
		if (isPowered)
		{
			ws.m_currentTimer -= Time.deltaTime * speedMultiplier;
		}
		if (ws.m_currentTimer < 0f)
		{
			ws.m_excessTimer += ws.m_currentTimer;
			ws.m_currentTimer = 0f;
		}
		if (ws.m_excessTimer < wd.GetFireDelay() - wd.GetBurstDelay())
		{
			ws.m_excessTimer = 0f;
			ws.m_burstIndex = 0;
		}
		info.SetFiringBool(isFiring && isPowered);
		bool isActive = isFiring && isPowered;
		if (ws.m_isSpinUpActive != isActive)
		{
			if (wd.UseSpinUpEvents())
			{
				if (isActive)
				{
					WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetSpinUpEvent(), info.GetVoice());
				}
				else
				{
					WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetSpinDownEvent(), info.GetVoice());
				}
			}
			if (wd.UseChargeUpEvents())
			{
				if (isActive)
				{
					WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetChargeUpEvent(), info.GetVoice());
				}
				else
				{
					WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetChargeEndEvent(), info.GetVoice());
				}
			}
			ws.m_currentTimer = Mathf.Max(ws.m_currentTimer, wd.GetMinInitialDelay());
			ws.m_isSpinUpActive = isActive;
		}
		// The cooldown must be spent, so at most one volley fires per frame.
		if (isFiring && isPowered && ws.m_currentTimer <= 0f)
		{
			result = true;
			WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetFireAudioEventName(), info.GetVoice());
			// Posting charge end and then charge up restarts the charge sound for the next shot.
			if (wd.UseChargeUpEvents())
			{
				WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetChargeEndEvent(), info.GetVoice());
				WingroveAudio.WingroveRoot.Instance.PostEventGO(wd.GetChargeUpEvent(), info.GetVoice());
			}
			for (int i = 0; i < wd.GetNumProjectilesToFire(); i++)
			{
				GameObject projectileObject = JalreFen.Singleton<PoolManager>.Instance.GetFromPoolNoReparent(wd.GetProjectile(), wd.GetProjectileObjectId());
				Transform firingTransform = info.GetFiringTransforms()[ws.m_transformIndex];
				int transformIndex = ws.m_transformIndex;
				ws.m_transformIndex++;
				if (ws.m_transformIndex == info.GetFiringTransforms().Length)
				{
					ws.m_transformIndex = 0;
				}
				// Each projectile gets the barrel's position and forward direction plus the firing
				// target's velocity.
				projectileObject.GetComponent<ShipProjectile>().SetUp(wd, firingTransform.position, firingTransform.forward, info.GetFromTarget().GetVelocity(), damageMultiplier, info.GetDamageTeam(), info.GetCharacter(), powerScale);
				// Parenting under the spawning hierarchy and not the barrel keeps the projectile
				// from moving with the turret.
				projectileObject.transform.parent = JalreFen.Singleton<AreaManager>.Instance.GetCurrentSpawningHierarchy(false);
				if (info.HasAnimator())
				{
					// The per-barrel trigger name is picked by transform index, so that index must
					// stay below the six names in s_fireBarrel.
					info.GetFiringAnimator().SetTrigger(WeaponFiringMethods.s_fireBarrel[transformIndex]);
				}
				info.SetMuzzleFlash(transformIndex);
			}
			if (info.HasAnimator())
			{
				info.GetFiringAnimator().SetTrigger("FireBarrel");
			}
			ws.m_burstIndex++;
			if (ws.m_burstIndex >= wd.GetBurstCount() && wd.GetBurstCount() != 0)
			{
				ws.m_currentTimer += wd.GetBurstDelay();
				ws.m_excessTimer = 0f;
				ws.m_burstIndex = 0;
			}
			else
			{
				ws.m_currentTimer += wd.GetFireDelay();
				ws.m_excessTimer = 0f;
			}
			if (wd.UseAlternatingTransforms())
			{
				ws.m_transformIndex++;
				if (ws.m_transformIndex == info.GetFiringTransforms().Length)
				{
					ws.m_transformIndex = 0;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Animator trigger names indexed by barrel.
	/// </summary>
	private static string[] s_fireBarrel = new string[]
	{
		"FireBarrel0",
		"FireBarrel1",
		"FireBarrel2",
		"FireBarrel3",
		"FireBarrel4",
		"FireBarrel5"
	};

	/// <summary>
	/// Mutable state for one weapon, created by OpenWeapon and carried by the caller between
	/// UpdateWeapon calls.
	/// </summary>
	public class WeaponState
	{
		/// <summary>
		/// Seconds until the next shot; zero or less means ready.
		/// </summary>
		public float m_currentTimer;

		public int m_burstIndex;

		/// <summary>
		/// Next barrel in the firing transforms; it wraps to 0 at the array length.
		/// </summary>
		public int m_transformIndex;

		public ShipBeam[] m_createdBeams;

		public bool m_beamIsActive;

		public bool m_isSpinUpActive;

		public bool m_isChargeUpActive;

		public float m_beamTime;

		/// <summary>
		/// Zero or negative; it measures how long the weapon has been ready without firing.
		/// </summary>
		public float m_excessTimer;
	}

	/// <summary>
	/// Per-turret firing context. Firing transforms, animator, character and muzzle particles are
	/// supplied through setters after construction.
	/// </summary>
	public class ShipTurretWeaponInfo
	{
		public ShipTurretWeaponInfo(TargetIdentifier fromTarget, DamageInformation.DamageTeam fromTeam, WingroveAudio.WingroveAudioVoiceTarget voice)
		{
			this.m_voice = voice;
			this.m_fromTarget = fromTarget;
			this.m_fromTeam = fromTeam;
			this.m_firingSetter = new AnimatorBoolSetter("Firing", false);
			this.m_beamSetter = new AnimatorBoolSetter("BeamBarrel", false);
			// There are four per-barrel beam flags, so SetBarrelBeamBool takes indices 0 to 3.
			this.m_beamBarrelSetter = new AnimatorBoolSetter[]
			{
				new AnimatorBoolSetter("BeamBarrel0", false),
				new AnimatorBoolSetter("BeamBarrel1", false),
				new AnimatorBoolSetter("BeamBarrel2", false),
				new AnimatorBoolSetter("BeamBarrel3", false)
			};
		}

		public TargetIdentifier GetFromTarget()
		{
			return this.m_fromTarget;
		}

		public void SetFireTransforms(Transform[] ts)
		{
			this.m_fromFireTransforms = ts;
		}

		public void SetMuzzleFlashParticleSystem(bool doMuzzle, ParticleSystem[] ps, int numParticles)
		{
			this.m_numParticlesToEmit = numParticles;
			this.m_doMuzzleFlash = doMuzzle;
			this.m_muzzleFlashParticleSystem = ps;
		}

		public void SetAnimator(Animator a)
		{
			this.m_firingAnimator = a;
			// The null check is stored once so that the animator setters test a plain bool.
			this.m_hasFiringAnimator = (a != null);
		}

		public void SetCharacterAvatar(CharacterAvatar ca)
		{
			this.m_fromCharacter = ca;
			this.m_hasCharacter = (ca != null);
		}

		public bool HasCharacterAvatar()
		{
			return this.m_hasCharacter;
		}

		public bool HasAnimator()
		{
			return this.m_hasFiringAnimator;
		}

		public Animator GetFiringAnimator()
		{
			return this.m_firingAnimator;
		}

		public WingroveAudio.WingroveAudioVoiceTarget GetVoice()
		{
			return this.m_voice;
		}

		public Transform[] GetFiringTransforms()
		{
			return this.m_fromFireTransforms;
		}

		public DamageInformation.DamageTeam GetDamageTeam()
		{
			return this.m_fromTeam;
		}

		public CharacterAvatar GetCharacter()
		{
			return this.m_fromCharacter;
		}

		public void SetBeamBool(bool value)
		{
			if (this.m_hasFiringAnimator)
			{
				this.m_beamSetter.SetValue(value);
				this.m_beamSetter.Update(this.m_firingAnimator);
			}
		}

		public void SetFiringBool(bool value)
		{
			if (this.m_hasFiringAnimator)
			{
				this.m_firingSetter.SetValue(value);
				this.m_firingSetter.Update(this.m_firingAnimator);
			}
		}

		public void SetBarrelBeamBool(int index, bool value)
		{
			if (this.m_hasFiringAnimator)
			{
				this.m_beamBarrelSetter[index].SetValue(value);
				this.m_beamBarrelSetter[index].Update(this.m_firingAnimator);
			}
		}

		/// <summary>
		/// Emits from the system at index modulo count; barrel 5 with 2 systems uses system 1.
		/// Nothing happens when disabled, null or empty.
		/// </summary>
		public void SetMuzzleFlash(int index)
		{
			if (this.m_doMuzzleFlash && this.m_muzzleFlashParticleSystem != null)
			{
				int count = this.m_muzzleFlashParticleSystem.Length;
				if (count != 0)
				{
					this.m_muzzleFlashParticleSystem[index % count].Emit(this.m_numParticlesToEmit);
				}
			}
		}

		private WingroveAudio.WingroveAudioVoiceTarget m_voice;

		private Transform[] m_fromFireTransforms;

		private DamageInformation.DamageTeam m_fromTeam;

		private TargetIdentifier m_fromTarget;

		private CharacterAvatar m_fromCharacter;

		private bool m_hasCharacter;

		private Animator m_firingAnimator;

		private bool m_hasFiringAnimator;

		private AnimatorBoolSetter[] m_beamBarrelSetter;

		private AnimatorBoolSetter m_firingSetter;

		private AnimatorBoolSetter m_beamSetter;

		private ParticleSystem[] m_muzzleFlashParticleSystem;

		private bool m_doMuzzleFlash;

		private int m_numParticlesToEmit;
	}
}
