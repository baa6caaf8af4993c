/*
 * Drives a crew-operated ship turret. Each fixed step it picks a target, leads it, turns that into
 * yaw and pitch, and steers two rotation nodes toward them at a speed and noise level set by the
 * occupant's aiming skill. It then decides whether to fire based on alignment, the no-fire zone,
 * stealth and a friendly-fire raycast. Four timed skills (focus, overdrive, boost, backup power)
 * change aim, damage and power scale. They are ticked in FixedUpdate and cancelled when the seat
 * is empty. Start must run first, because it hooks the skill events that toggle backup power and
 * schedule overdrive fires.
 */
using System.Collections.Generic;
using UnityEngine;
using JalreFen;

public class WeaponStation : Station
{
	[SerializeField]
	ShipTurretWeapon m_shipTurret;
	[SerializeField]
	TargetFinderPlayerTurret m_targetFinder;
	[SerializeField]
	float m_aimSpeedDegrees = 90.0f;
	[SerializeField]
	float m_aimAcceleration = 180.0f;
	[SerializeField]
	float m_damping = 10.0f;
	[SerializeField]
	float m_maxRotationY;
	[SerializeField]
	float m_maxRotationX;
	[SerializeField]
	float m_minRotationY;
	[SerializeField]
	float m_minRotationX;
	[SerializeField]
	Transform m_rotationNodeY;
	[SerializeField]
	Transform m_rotationNodeX;
	[SerializeField]
	Transform m_currentAimingDirectionNode;
	[SerializeField]
	float m_fovDegrees;
	// overdrive
	[SerializeField]
	float m_overdriveBoost = 0.25f;

	/// <summary>
	/// Each skill is ticked once per FixedUpdate and is read elsewhere through the Get*Recharge
	/// accessors.
	/// </summary>
	SystemTimedSkill m_focusSkillRecharge = new SystemTimedSkill();
	SystemTimedSkill m_overdriveSkillRecharge = new SystemTimedSkill();
	SystemTimedSkill m_boostSkillRecharge = new SystemTimedSkill();
	SystemTimedSkill m_backupPowerRecharge = new SystemTimedSkill();

	/// <summary>
	/// While false, FixedUpdate fetches m_aimSkill from the crew catalogue on every step that the
	/// station is occupied.
	/// </summary>
	bool m_hasAimSkill = false;
	float m_aimSkill = 1f;
	[SerializeField]
	float m_boostBoost = 0.25f;
	[SerializeField]
	float m_boostBoostTwo = 0.25f;

	/// <summary>
	/// Current yaw in wrapped degrees. The "X" limits bound it, and it is applied about the Y axis
	/// of m_rotationNodeY.
	/// </summary>
	[SerializeField]
	float m_angleX = 0f;
	/// <summary>
	/// Current pitch in wrapped degrees. The "Y" limits bound it, and it is applied about the X
	/// axis of m_rotationNodeX.
	/// </summary>
	[SerializeField]
	float m_angleY = 0f;

	/// <summary>
	/// When true, the no-fire rectangle below blocks firing and pushes aim out of it. A max below
	/// its min makes that axis wrap around, as handled in CheckNoFireZone.
	/// </summary>
	[SerializeField]
	bool m_noFireZone = false;
	[SerializeField]
	float m_noFireMinX;
	[SerializeField]
	float m_noFireMaxX;
	[SerializeField]
	float m_noFireMinY;
	[SerializeField]
	float m_noFireMaxY;

	/// <summary>
	/// Test mode: FixedUpdate sweeps the turret, draws a red line while inside the zone, and skips
	/// everything else.
	/// </summary>
	[SerializeField]
	bool m_isNoFireZoneTest = false;

	[SerializeField]
	CrewSkillAbilityFloat m_aimingSkill;
	[SerializeField]
	WeaponPodSelection m_weaponPod;
	[SerializeField]
	ShipReactor m_reactor;
	[SerializeField]
	PlayerShipMotionControl m_shipMotionControl;
	[SerializeField]
	ShipTurretPowerProviderReactor m_powerProvider;
	[SerializeField]
	RadiationSource m_radiationSource;
	[SerializeField]
	LayerMask m_friendlyFireLayer;
	[SerializeField]
	ParticleSystem m_sparksParticleSystem;
	[SerializeField]
	WingroveAudio.WingroveAudioVoice m_audioVoice;
	[SerializeField]
	Transform m_fireSpawnNode;

	/// <summary>
	/// Friendly-fire ray length. The ray starts m_friendlyFireBlockRaycastDistanceStart units along
	/// the barrel.
	/// </summary>
	[SerializeField]
	float m_friendlyFireBlockRaycastDistance = 60.0f;
	[SerializeField]
	float m_friendlyFireBlockRaycastDistanceStart = 5.0f;
	/// <summary>
	/// Bad-aim thresholds lerped by aim skill; the result is compared against a 0..1 sine phase in
	/// FixedUpdate.
	/// </summary>
	[SerializeField]
	float m_badAimTimeMaxSkill = 0.0f;
	[SerializeField]
	float m_badAimTimeMinSkill = 0.2f;

	[SerializeField]
	Animation m_doorAnimation;

	float m_timeSincePowerComplaint = 0f;

	/// <summary>
	/// Countdown to the next overdrive fire on non-energy weapons; set on overdrive start and after
	/// each fire.
	/// </summary>
	float m_fireAfterTime = 0f;
	float m_sparkingCounter = 0f;

	/// <summary>
	/// Aim jitter strength. It grows with large aim corrections at low skill and decays every step.
	/// </summary>
	float m_aimNoise = 0f;
	float m_aimNoiseT = 0f;

	/// <summary>
	/// Seconds the current target has needed aim past the limits or the zone; above 1 the target is
	/// re-chosen.
	/// </summary>
	float m_reconsiderTargetTimer = 0f;

	float m_aimPhaseT = 0f;

	/// <summary>
	/// Zeroed at the end of every FixedUpdate, so callers must set it each step for it to last.
	/// </summary>
	float m_hiddenAccuracyBoost = 0f;

	private void Start()
	{
        // Offsets where the bad-aim sine wave in FixedUpdate begins.
        m_aimPhaseT = Random.Range(0f, 10f);

        // Gives the target finder the same rotation limits and no-fire rectangle that this class
        // aims with.
        m_targetFinder.Setup(m_maxRotationX, m_minRotationX, m_maxRotationY, m_minRotationY, m_noFireZone, m_noFireMinX, m_noFireMaxX, m_noFireMinY, m_noFireMaxY);

        // Backup power is on only while that skill runs; both cancel and finish switch it off.
        m_backupPowerRecharge.OnStart += () =>
        {
            m_powerProvider.SetBackupPowerEnabled(true);
        };
        m_backupPowerRecharge.OnCancel += () =>
        {
            m_powerProvider.SetBackupPowerEnabled(false);
        };
        m_backupPowerRecharge.OnFinish += () =>
        {
            m_powerProvider.SetBackupPowerEnabled(false);
        };

        m_overdriveSkillRecharge.OnStart += () =>
        {
            // The first overdrive fire comes between 0.1x and 1.5x the skill's maximum run time
            // after it starts.
            m_fireAfterTime = Random.Range(m_overdriveSkillRecharge.GetRunTimerMax() * 0.1f, m_overdriveSkillRecharge.GetRunTimerMax() * 1.5f);
        };

        m_focusSkillRecharge.OnRecharge += DoRechargeSpeech;
        m_overdriveSkillRecharge.OnRecharge += DoRechargeSpeech;
        m_boostSkillRecharge.OnRecharge += DoRechargeSpeech;
        m_backupPowerRecharge.OnRecharge += DoRechargeSpeech;

		// The door animation plays both on entering and on exiting.
		OnStartEnterStation += () =>
		{
			m_doorAnimation.Play();
		};

		OnAnimationExitStation += () =>
		{
			m_doorAnimation.Play();
		};
	}

	public void SetHiddenAccuracyBoost(float amt)
	{
		m_hiddenAccuracyBoost = amt;
	}

	/// <summary>
	/// Sum clamped to 0..1, e.g. skill 0.8 plus hidden boost 0.5 gives 1.
	/// </summary>
	private float GetCombinedAimSkill()
	{
		return Mathf.Clamp01(m_aimSkill + m_hiddenAccuracyBoost);
	}


    /// <summary>
    /// Called only while overdrive runs on a non-energy weapon. When the countdown crosses zero it
    /// spawns a fire on the ship grid square under m_fireSpawnNode, sparks, and reschedules.
    /// Between fires it emits small spark bursts every 0.5 to 1.25 seconds.
    /// </summary>
    void DoFireSparksChance()
    {
        if(m_fireAfterTime >= 0f)
        {
            m_fireAfterTime -= Time.deltaTime;
            if(m_fireAfterTime < 0f)
            {
                Vector3 pos = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().WorldToNavMeshPoint(m_fireSpawnNode.position);
                // Flattened to the grid plane before the square lookup.
                pos.y = 0f;
                OnBoardCombatShipTacticalGrid.ShipGridSquare square = JalreFen.Singleton<OnBoardCombatShipTacticalGrid>.Instance.GetGridSquare(pos);
                JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetFireManager().SpawnFire(square.m_gridX, square.m_gridZ, 0);

                WingroveAudio.WingroveRoot.Instance.PostEventGO("ELECTRICAL_SPARK", m_audioVoice.GetAudioVoiceTarget());
                // The integer Random.Range excludes its upper bound, so each burst is 8 to 11
                // particles.
                m_sparksParticleSystem.Emit(Random.Range(8, 12));

                m_fireAfterTime = Random.Range(m_overdriveSkillRecharge.GetRunTimerMax() * 0.5f, m_overdriveSkillRecharge.GetRunTimerMax() * 1.5f);
                // Suppresses the small bursts for 5 to 6 seconds after a fire.
                m_sparkingCounter = Random.Range(5f, 6f);
            }
            else
            {
                m_sparkingCounter -= Time.deltaTime;
                if(m_sparkingCounter < 0f)
                {
                    m_sparkingCounter = Random.Range(0.5f, 1.25f);
                    WingroveAudio.WingroveRoot.Instance.PostEventGO("ELECTRICAL_SPARK", m_audioVoice.GetAudioVoiceTarget());
                    m_sparksParticleSystem.Emit(Random.Range(8, 12));
                }
            }
        }
    }

    public WeaponPodSelection GetPodSelection()
    {
        return m_weaponPod;
    }

    public SystemTimedSkill GetFocusSkillRecharge()
    {
        return m_focusSkillRecharge;
    }

    public SystemTimedSkill GetOverdriveSkillRecharge()
    {
        return m_overdriveSkillRecharge;
    }

    public SystemTimedSkill GetBoostSkillRecharge()
    {
        return m_boostSkillRecharge;
    }

    public SystemTimedSkill GetBackupPowerSkillRecharge()
    {
        return m_backupPowerRecharge;
    }

    /// <summary>
    /// A weapon that needs power counts as an energy weapon.
    /// </summary>
    public bool IsEnergyWeapon()
    {
        return m_weaponPod.GetWeaponDefinition(m_weaponPod.GetCurrentWeapon()).RequiresPower();
    }

	/// <summary>
	/// Targets are yaw (X) and pitch (Y) in degrees. The proportional gain accMulX and the constant
	/// step accMulY start at the unmanned rates. With an occupant, at skill 0.5 and delta 0.02, the
	/// gain is 0.12 and the step is 0.6 degrees.
	/// </summary>
	void UpdateAim(float aimXTarget, float aimYTarget)
	{
		float delta = Time.deltaTime;

		float accMulX = Mathf.Clamp01(16f * delta);
		float accMulY = 1f * delta;

		CharacterAvatar avatar = GetOccupiedBy();
		bool human = false;

        float aimSkillCombined = GetCombinedAimSkill();
        if (avatar != null)
		{
			accMulX = Mathf.Clamp01(1f * (5f + (aimSkillCombined * 2f)) * delta);
			accMulY = (2f + aimSkillCombined) * 12f * delta;
			human = true;

		}

		aimXTarget = AimingUtils.GetWrappedAngle(aimXTarget);
		aimYTarget = AimingUtils.GetWrappedAngle(aimYTarget);

		bool overriddenX = false;
        if (aimXTarget > m_maxRotationX || aimXTarget < m_minRotationX)
        {
            aimXTarget = Mathf.Clamp(aimXTarget, m_minRotationX, m_maxRotationX);
            overriddenX = true;
        }
		bool overriddenY = false;
        if (aimYTarget > m_maxRotationY || aimYTarget < m_minRotationY)
        {
            aimYTarget = Mathf.Clamp(aimYTarget, m_minRotationY, m_maxRotationY);
            overriddenY = true;
        }

		// A target clamped to the limits falls back to the slower unmanned rates.
		if(overriddenX || overriddenY)
		{
			accMulX = Mathf.Clamp01(16f * delta);
			accMulY = 1f * delta;
		}

		float diffX = AimingUtils.GetWrappedAngle(aimXTarget - AimingUtils.GetWrappedAngle(m_angleX));
		float diffY = AimingUtils.GetWrappedAngle(aimYTarget - AimingUtils.GetWrappedAngle(m_angleY));

		float absDiffX = Mathf.Abs(diffX);
		// The factor is 0 below 35 degrees of error and 1 at 180. Blending 30% toward 1 gives 0.3
		// to 1, e.g. 107.5 degrees gives 0.5, then 0.65.
		float diffFactorX = Mathf.Clamp01(Mathf.InverseLerp(35f, 180f, absDiffX));
		float clampFactorX = Mathf.Lerp(diffFactorX, 1f, 0.3f);
		float absDiffY = Mathf.Abs(diffY);
		float diffFactorY = Mathf.Clamp01(Mathf.InverseLerp(35f, 180f, absDiffY));
		float clampFactorY = Mathf.Lerp(diffFactorY, 1f, 0.3f);

		float accMulXWithDifference = Mathf.Clamp01(accMulX * clampFactorX);
		// Both axes use the accMulX gain, each scaled by its own clamp factor.
		float accMulYWithDifference = Mathf.Clamp01(accMulX * clampFactorY);

		if(human)
		{
			// The noise decays by a delta*20 fraction per step and snaps to 0 below 0.1. New noise
			// is the error over 15 degrees (capped at 1), times one minus skill.
			m_aimNoise -= (m_aimNoise * Mathf.Clamp01(delta * 20f));
			if(m_aimNoise < 0.1f)
			{
				m_aimNoise = 0f;
			}

			float aimingNoiseAdd = (Mathf.Clamp01((absDiffX + absDiffY) / 15f)) * Mathf.Clamp01(1f - aimSkillCombined);
			m_aimNoise += aimingNoiseAdd;
			m_aimNoiseT += delta;
		}
		else
		{
			m_aimNoise = 0f;
		}

		// Proportional move plus a constant step in the error's direction, clamped to the error so
		// it never overshoots.
		float applX = Mathf.Clamp(diffX * accMulXWithDifference + Mathf.Sign(diffX) * accMulY * clampFactorX, -absDiffX, absDiffX);
		float applY = Mathf.Clamp(diffY * accMulYWithDifference + Mathf.Sign(diffY) * accMulY * clampFactorY, -absDiffY, absDiffY);

		m_angleX += applX;
		m_angleY += applY;

		// Perlin rows 20 and 0 give independent x and y wobble in -1..1. Only occupied stations
		// advance m_aimNoiseT.
		float noiseX = ((Mathf.PerlinNoise(m_aimNoiseT, 20f) * 2f) - 1f);
		float noiseY = ((Mathf.PerlinNoise(m_aimNoiseT, 0f) * 2f) - 1f);

		float aimNoiseMultiplier = m_shipTurret.GetWeaponAimMultiplier();
		m_angleX += noiseX * 10f * m_aimNoise * delta * aimNoiseMultiplier;
		m_angleY += noiseY * 10f * m_aimNoise * delta * aimNoiseMultiplier;

		// Focus snaps exactly onto an in-range target and discards the eased move and the noise.
		if(m_focusSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running && !overriddenX && !overriddenY)
		{
			m_angleX = aimXTarget;
			m_angleY = aimYTarget;
		}

		m_angleX = AimingUtils.GetWrappedAngle(m_angleX);
		m_angleY = AimingUtils.GetWrappedAngle(m_angleY);

		m_angleX = Mathf.Clamp(m_angleX, m_minRotationX, m_maxRotationX);
		m_angleY = Mathf.Clamp(m_angleY, m_minRotationY, m_maxRotationY);

		// Pitch goes to the X-axis node and yaw to the Y-axis node.
		m_rotationNodeX.localRotation = Quaternion.Euler(m_angleY, 0, 0);
		m_rotationNodeY.localRotation = Quaternion.Euler(0, m_angleX, 0);
	}

	/// <summary>
	/// Reads the node rotations back into m_angleX and m_angleY, overwriting them, then tests the
	/// zone.
	/// </summary>
	public bool EditorCheckNoFireZone()
	{
		m_angleY = m_rotationNodeX.localRotation.eulerAngles.x;
		m_angleX = m_rotationNodeY.localRotation.eulerAngles.y;

		m_angleX = AimingUtils.GetWrappedAngle(m_angleX);
		m_angleY = AimingUtils.GetWrappedAngle(m_angleY);

		return CheckNoFireZone();
	}

	public override bool IsStationReadyForExit()
	{
		// Unoccupied and targetless steps steer toward 0, so exit waits until yaw is within 5
		// degrees of centre.
		return Mathf.Abs(m_angleX) < 5f;
	}

	/// <summary>
	/// Returns false only when both current angles are inside the zone. If an axis has max below
	/// min, inside means at or below max, or at or above min. For example, min 170 and max -170
	/// puts 175 inside.
	/// </summary>
	bool CheckNoFireZone()
	{
		bool falseX = false;
		if(m_noFireMaxX < m_noFireMinX)
		{
			if(m_angleX <= m_noFireMaxX)
			{
				falseX = true;
			}
			if(m_angleX >= m_noFireMinX)
			{
				falseX = true;
			}
		}
		else
		{
			if(m_angleX >= m_noFireMinX && m_angleX <= m_noFireMaxX)
			{
				falseX = true;
			}
		}
		bool falseY = false;
		if(m_noFireMaxY < m_noFireMinY)
		{
			if(m_angleY <= m_noFireMaxY)
			{
				falseY = true;
			}
			if(m_angleY >= m_noFireMinY)
			{
				falseY = true;
			}
		}
		else
		{
			if(m_angleY >= m_noFireMinY && m_angleY <= m_noFireMaxY)
			{
				falseY = true;
			}
		}

		if(falseX && falseY)
		{
			return false;
		}


		return true;
	}

	/// <summary>
	/// Moves the axis whose nearer zone edge is closer onto that edge, keeps the other axis, then
	/// goes 2 degrees further in the direction moved. For example, yaw 10 against edges 0 and 20,
	/// when yaw is the chosen axis, ties to min and returns -2.
	/// </summary>
	void MoveToNearestAimable(float angleX, float angleY, out float angleXOut, out float angleYOut)
	{
		float diffY = Mathf.Min(AimingUtils.GetWrappedAngle(Mathf.Abs(angleY - m_noFireMaxY)), AimingUtils.GetWrappedAngle(Mathf.Abs(angleY - m_noFireMinY)));
		float diffX = Mathf.Min(AimingUtils.GetWrappedAngle(Mathf.Abs(angleX - m_noFireMaxX)), AimingUtils.GetWrappedAngle(Mathf.Abs(angleX - m_noFireMinX)));

		if(Mathf.Abs(diffY) < Mathf.Abs(diffX))
		{
			if(Mathf.Abs(AimingUtils.GetWrappedAngle(Mathf.Abs(angleY - m_noFireMaxY))) <Mathf.Abs( AimingUtils.GetWrappedAngle(Mathf.Abs(angleY - m_noFireMinY))))
			{
				angleYOut = m_noFireMaxY;
			}
			else
			{
				angleYOut = m_noFireMinY;
			}
			angleXOut = angleX;
		}
		else
		{
			if(Mathf.Abs(AimingUtils.GetWrappedAngle(Mathf.Abs(angleX - m_noFireMaxX))) < Mathf.Abs(AimingUtils.GetWrappedAngle(Mathf.Abs(angleX - m_noFireMinX))))
			{
				angleXOut = m_noFireMaxX;
			}
			else
			{
				angleXOut = m_noFireMinX;
			}
			angleYOut = angleY;
		}

		float sdAngleYO = angleYOut - angleY;
		float sdAngleXO = angleXOut - angleX;
		if(sdAngleYO != 0f)
		{
			angleYOut = angleYOut + (Mathf.Sign(sdAngleYO) * 2f);
		}
		if(sdAngleXO != 0f)
		{
			angleXOut = angleXOut + (Mathf.Sign(sdAngleXO) * 2f);
		}
	}

	/// <summary>
	/// True if either wrapped angle lies outside the rotation limits.
	/// </summary>
	bool IsAngleOutOfRange(float angleX, float angleY)
	{
		float ax = AimingUtils.GetWrappedAngle(angleX);
		float ay = AimingUtils.GetWrappedAngle(angleY);
        if (ax > m_maxRotationX || ax < m_minRotationX)
        {
         	return true;
        }
		if (ay > m_maxRotationY || ay < m_minRotationY)
		{
        	return true;
		}
		return false;
	}

	void FixedUpdate()
	{
		// Highlighted while any of the four skills is running.
		SetSkillHighlighted(m_focusSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running
			|| m_overdriveSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running
			|| m_boostSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running
			|| m_backupPowerRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running);

		float delta = Time.deltaTime;

		bool wantsToFire = false;
		if(m_isNoFireZoneTest)
		{
			// Sweeps 20 degrees per second of yaw and 10 of pitch. The return skips firing, skill
			// updates and turret settings.
			UpdateAim(m_angleX + (20 * delta), m_angleY + (10 * delta));

			if(!CheckNoFireZone())
			{
				Debug.DrawLine(transform.position, transform.position + (Vector3.up * 10), Color.red);
			}

			return;
		}

		CharacterAvatar avatar = GetOccupiedBy();
		if (avatar == null)
		{
			// An empty seat recentres the turret, cancels any running skill and zeroes aim skill.
			UpdateAim(0f, 0f);

			if(m_focusSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
			{
				m_focusSkillRecharge.CancelSkill();
			}
			if(m_overdriveSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
			{
				m_overdriveSkillRecharge.CancelSkill();
			}
			if(m_boostSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
			{
				m_boostSkillRecharge.CancelSkill();
			}
			if(m_backupPowerRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
			{
				m_backupPowerRecharge.CancelSkill();
			}
			m_hasAimSkill = false;
			m_aimSkill = 0f;
		}
		else
		{
			m_aimPhaseT += delta;

			if(!m_hasAimSkill)
			{
				m_aimSkill = JalreFen.Singleton<CrewRoleCatalogue>.Instance.GetBoostForSkill(m_aimingSkill, avatar);
			}
			// The phase oscillates 0..1 with a period of about 21 seconds. With the defaults, a
			// combined skill of 0.55 gives GetAimSkill 0.6, then a threshold of 0.08, so aim is
			// bad while the phase is below 0.08. Focus gives threshold 0, so aim is never bad.
			float aimPhase = 0.5f + (Mathf.Sin(m_aimPhaseT * 0.3f) * 0.5f);
			float badAimHumanTimer = Mathf.Lerp(m_badAimTimeMinSkill, m_badAimTimeMaxSkill, GetAimSkill(GetCombinedAimSkill())) * m_shipTurret.GetWeaponAimMultiplier();
			bool badAimHuman = aimPhase < badAimHumanTimer;

			// This timer is reset only when the speech is requested. Once past 20 seconds, the
			// complaint fires as soon as the reactor conditions hold.
			m_timeSincePowerComplaint += delta;
			if(m_timeSincePowerComplaint > 20f)
			{
				if(m_shipTurret.GetCurrentWeaponDefinition() != null && m_shipTurret.GetCurrentWeaponDefinition().RequiresPower())
				{
					if(m_reactor.GetAllSystems()[1].GetCurrentFunctionalPowerUnits() == 0)
					{
						if(!m_reactor.GetAllSystems()[2].IsLocked())
						{
							JalreFen.Singleton<SpeechPrioritiser>.Instance.RequestNewSpeech(StaticSpeechSets.WeaponsNoPower, GetOccupiedBy());
							m_timeSincePowerComplaint = 0f;
						}
					}
				}
			}

			// Set only after more than one second of out-of-range aim; the finder is cleared and
			// re-evaluated.
			if(m_reconsiderTargetTimer > 1f)
			{
				m_targetFinder.Clear();
				m_targetFinder.DoTargetUpdate();
				m_reconsiderTargetTimer = 0f;
			}
			TargetIdentifier target = m_targetFinder.GetBestTarget();
			if(target == null)
			{
				UpdateAim(0f, 0f);
				m_reconsiderTargetTimer = 0f;
			}
			else
			{
				Vector3 holderVelocity2 = JalreFen.Singleton<ContextControl>.Instance.GetShipSpawner().GetShipSystems().GetMotionController().GetVelocity();
				// Leads a point 0.75 units along the target's forward using velocity relative to
				// this ship.
				Vector3 offsetPoint = target.GetPosition() + (target.transform.forward * 0.75f);
				Vector3 aimingP = AimingUtils.GetAimAheadTarget(m_currentAimingDirectionNode.position, offsetPoint, target.GetPredictVelocity() - holderVelocity2, m_shipTurret.GetWeaponVelocity(), m_shipTurret.GetAimAheadFrame());
				if(badAimHuman)
				{
					// Bad aim adds a wobble of up to 5 units per axis, and up to 10 on z.
					aimingP += new Vector3(Mathf.Sin(m_aimPhaseT), Mathf.Cos(m_aimPhaseT), Mathf.Sin(m_aimPhaseT * 0.25f) + Mathf.Cos(m_aimPhaseT * 0.7f)) * 5f;
				}

				Debug.DrawLine(m_currentAimingDirectionNode.position, target.GetPosition(), Color.red);
				Debug.DrawLine(m_currentAimingDirectionNode.position, m_currentAimingDirectionNode.position + m_currentAimingDirectionNode.forward * 1000f, Color.cyan);
				Debug.DrawLine(m_currentAimingDirectionNode.position, aimingP, Color.blue);

				Vector3 worldRotationV = (aimingP - m_currentAimingDirectionNode.position);
				Vector3 localRotationV = worldRotationV;
				Vector3 localRotationPlayer = transform.worldToLocalMatrix.MultiplyVector(localRotationV);

				// The pitch sign is negated so a point below the turret gives positive pitch. Yaw
				// is measured from local forward (+z) toward +x.
				float toXAngle = Mathf.Atan2(-localRotationPlayer.y, new Vector3(localRotationPlayer.x, 0f, localRotationPlayer.z).magnitude) * Mathf.Rad2Deg;
				float toYAngle = Mathf.Atan2(localRotationPlayer.x, localRotationPlayer.z) * Mathf.Rad2Deg;

				bool pastLimit = false;

				if(!(float.IsNaN(toYAngle) || float.IsNaN(toXAngle)))
				{
					// This tests the turret's current angles, not the new target ones. The
					// arguments are yaw first, matching MoveToNearestAimable's angleX.
					if(m_noFireZone && !CheckNoFireZone())
					{
						float toYAngleO, toXAngleO;

						MoveToNearestAimable(toYAngle, toXAngle, out toYAngleO, out toXAngleO);
						toYAngle = toYAngleO;
						toXAngle = toXAngleO;
						pastLimit = true;
					}

					if(IsAngleOutOfRange(toYAngle, toXAngle))
					{
						pastLimit = true;
					}

					UpdateAim(toYAngle, toXAngle);
				}
				if(pastLimit)
				{
					m_reconsiderTargetTimer += delta;
				}
				else
				{
					m_reconsiderTargetTimer = 0f;
				}

				// Fires within 1000 units when about 18 degrees off, or within 300 units when
				// about 26 degrees off.
				float dot = Vector3.Dot(worldRotationV.normalized, m_currentAimingDirectionNode.forward);
				if(worldRotationV.magnitude < 1000f && dot > 0.95f)
				{
					wantsToFire = true;
				}
				else if(worldRotationV.magnitude < 300f && dot > 0.9f)
				{
					wantsToFire = true;
				}

				if(m_noFireZone)
				{
					wantsToFire = wantsToFire && CheckNoFireZone();
				}

				if(m_shipMotionControl.GetCurrentState() == PlayerShipMotionControl.CurrentShipState.Stealth)
				{
					wantsToFire = false;
				}
			}

			// The ray starts 5 units out along the barrel and runs 60 units by default. Any hit on
			// the friendly layer blocks firing.
			if(wantsToFire && Physics.Raycast(
				m_currentAimingDirectionNode.position + (m_currentAimingDirectionNode.forward * m_friendlyFireBlockRaycastDistanceStart),
				m_currentAimingDirectionNode.forward,
				m_friendlyFireBlockRaycastDistance,
				m_friendlyFireLayer))
			{
				wantsToFire = false;
			}


			if(wantsToFire)
			{
				avatar.GetAnimation().SetAtStationSittingActive();
			}
		}

		bool focusActive = m_focusSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running;

		// Base 1 to 2 from skill. Boost adds the level-two value only when started from level
		// index 1, then overdrive is added, and focus multiplies by 1.1. Skill 0.5 with both
		// boosts at 0.25 and focus gives 2.2.
		float dmgMul = 1f + GetCombinedAimSkill();
		if(m_boostSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
		{
			if(m_boostSkillRecharge.GetStartedFromSkill().GetLevelIndex() == 1)
			{
				dmgMul += m_boostBoostTwo;
			}
			else
			{
				dmgMul += m_boostBoost;
			}
		}
		if(m_overdriveSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
		{
			dmgMul += m_overdriveBoost;
		}

		if(focusActive)
		{
			dmgMul *= 1.1f;
		}

		m_shipTurret.SetDamageMultiplier(dmgMul);
		m_shipTurret.SetFocusSpeedMultiplier(1f);
		m_shipTurret.SetIsFiring(wantsToFire, GetOccupiedBy());

		// Only effectiveness above 1 counts, scaled so 1.8 or more is full, e.g. 1.5 gives 0.625.
		// Values of 1 or less give 0.
		float effMul = GetEffectivenessMultiplier() - 1f;
		effMul /= 0.8f;
		m_shipTurret.SetPowerScale(Mathf.Clamp01(effMul));

		// Skills tick after the turret settings, so a state change shows up on the next step.
		m_focusSkillRecharge.Update();
		m_overdriveSkillRecharge.Update();
		m_boostSkillRecharge.Update();
		m_backupPowerRecharge.Update();

		m_hiddenAccuracyBoost = 0f;

		if(m_overdriveSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
		{
			bool doRadiation = false;
			bool doFireChance = false;
			// Overdrive on an energy weapon enables radiation; on others it runs the fire and
			// spark countdown.
			if(m_weaponPod.GetWeaponDefinition(m_weaponPod.GetCurrentWeapon()).RequiresPower())
			{
				doRadiation = true;
			}
			else
			{
				doFireChance = true;
			}
			if(doFireChance)
			{
				DoFireSparksChance();
			}
			m_radiationSource.SetDamageEnabled(doRadiation);
		}
		else
		{
			m_radiationSource.SetDamageEnabled(false);
		}
	}

	/// <summary>
	/// Boost always adds m_boostBoost here, even at level two. For energy weapons, the result is
	/// scaled by the provider's speed, or is 0 when unpowered; non-energy weapons ignore power.
	/// </summary>
	public float GetEffectivenessMultiplier()
	{
		float effectiveness = 1f;

		if(m_boostSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
		{
			effectiveness += m_boostBoost;
		}
		if(m_overdriveSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
		{
			effectiveness += m_overdriveBoost;
		}

		if(m_shipTurret.GetCurrentWeaponDefinition() != null && m_shipTurret.GetCurrentWeaponDefinition().RequiresPower())
		{
			if(m_powerProvider.IsPowered())
			{
				effectiveness *= m_powerProvider.GetSpeedMultiplier();
			}
			else
			{
				effectiveness = 0f;
			}
		}

		return effectiveness;
	}

	public float GetAimSkill(float aimSkillBase)
	{
		// Maps base 0..1.1 onto 0.3..0.9, and Lerp clamps so 1.1 and above stays 0.9. Focus
		// overrides this to 1.
		float skillMod = Mathf.Lerp(0.3f, 0.9f, aimSkillBase / 1.1f);
		if(m_focusSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Running)
		{
			return 1f;
		}
		return skillMod;
	}

	public override bool CanRechargeSkill()
	{
		return m_focusSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging
			|| m_overdriveSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging
			|| m_boostSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging
			|| m_backupPowerRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging;
	}

	/// <summary>
	/// Collects every skill in Recharging and skips the recharge of one chosen uniformly at random.
	/// It does nothing when none are recharging.
	/// </summary>
	public override void RechargeSkill()
	{
		List<SystemTimedSkill> canRecharge = new List<SystemTimedSkill>();
		if(m_focusSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
		{
			canRecharge.Add(m_focusSkillRecharge);
		}
		if(m_overdriveSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
		{
			canRecharge.Add(m_overdriveSkillRecharge);
		}
		if(m_boostSkillRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
		{
			canRecharge.Add(m_boostSkillRecharge);
		}
		if(m_backupPowerRecharge.GetCurrentState() == SystemTimedSkill.SkillState.Recharging)
		{
			canRecharge.Add(m_backupPowerRecharge);
		}
		if(canRecharge.Count > 0)
		{
			canRecharge[Random.Range(0, canRecharge.Count)].SkipRecharge();
		}
	}
}
