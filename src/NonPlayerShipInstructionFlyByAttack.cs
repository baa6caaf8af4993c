/*
 * Steers a non-player ship on an attack run at the best target. It aims ahead of the target so the
 * forward weapons' shots meet it, and fires only while the target is inside firing range and
 * almost straight ahead. DoBegin picks a random offset from the player ship's
 * GetRandomPositionWithin. Each frame, Run turns that offset through the target's current
 * rotation, so the aim point turns with the target. Run ends the instruction when the target is
 * lost or stealthed, the ship gets close enough, the firing-time cap passes, or the wing checks
 * fail. DoCancel and DoFinish both stop all weapons, disable all turrets and clear the wing
 * registration.
 */
using JalreFen;
using UnityEngine;
using Rewired;
using UnityEngine.SceneManagement;

public class NonPlayerShipInstructionFlyByAttack : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShip m_ship;

    /// <summary>
    /// Distance to the target's centre below which weapons and turrets switch on, provided the ship
    /// is also facing the target.
    /// </summary>
    [SerializeField]
    private float m_firingRange = 600f;
    /// <summary>
    /// Seconds of firing, counted only on frames where weapons fire, after which the run ends. A
    /// value of 0 turns the cap off.
    /// </summary>
    [SerializeField]
    private float m_maxFiringTime = 4f;
    /// <summary>
    /// The run finishes once the target is closer than this. At 0 the strict less-than test can
    /// never pass, so this exit is off.
    /// </summary>
    [SerializeField]
    private float m_maxRangeToReach;

    [SerializeField]
    private ShipTurretWeapon[] m_forwardWeaponsToFire;

    /// <summary>
    /// Speed factor passed to DoFlyTowards while firing. Frames spent closing in without firing use
    /// 1.
    /// </summary>
    [SerializeField]
    private float m_attackSpeedMultiplier = 0.5f;

    [SerializeField]
    private TargetFinderBase m_targetIdentifier;

    [SerializeField]
    private EvasivenessHelpers m_evasivenessHelpers;

    [SerializeField]
    private bool m_useEnemyInaccuracyScaling = true;

    [SerializeField]
    private ShipStandaloneTurret[] m_turretsToToggle;

    [SerializeField]
    private bool m_cancelIfWingForming;
    [SerializeField]
    private FighterWingMember m_fighterWingDetails;

    [SerializeField]
    private bool m_countTowardsWingCount;

    /// <summary>
    /// Counts up only on firing frames and is reset by DoBegin, DoCancel and DoFinish.
    /// </summary>
    private float m_firingTime = 0f;

    /// <summary>
    /// Offset in the target's local frame, captured once per run in DoBegin.
    /// </summary>
    private Vector3 m_randomOffset;
    /// <summary>
    /// Latches after the lead member's first wing-count check, so that check runs once per run
    /// rather than every frame.
    /// </summary>
    private bool m_isRegistered;
    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        TargetIdentifier targetShip = TargetManager.Instance.GetPlayerShip();
        m_firingTime = 0f;
        m_randomOffset = targetShip.GetRandomPositionWithin();
        if (m_evasivenessHelpers != null)
        {
            m_evasivenessHelpers.StartAttackRun();
        }
    }

    public override void DoCancel()
    {
        m_firingTime = 0f;

        foreach (var weapon in m_forwardWeaponsToFire)
        {
            weapon.SetIsFiring(false);
        }

        foreach (var turret in m_turretsToToggle)
        {
            turret.SetAttackEnabled(false);
        }

        m_isRegistered = false;
    }

    public override void DoFinish()
    {
        m_firingTime = 0f;

        foreach (var weapon in m_forwardWeaponsToFire)
        {
            weapon.SetIsFiring(false);
        }

        foreach (var turret in m_turretsToToggle)
        {
            turret.SetAttackEnabled(false);
        }

        m_isRegistered = false;
    }

    public override string GetDebugInfo()
    {
        return "firing time: " + m_firingTime;
    }

    public override InstructionBaseRunResult Run()
    {
        TargetIdentifier targetShip = m_targetIdentifier.GetBestTarget();

        if (targetShip == null || targetShip.IsStealthed())
        {
            return InstructionBaseRunResult.IsFinished;
        }

        // Lead speed for aim-ahead comes from the first forward weapon only. With no forward
        // weapons it is 0.
        var predictedWeaponVelocity = m_forwardWeaponsToFire.Length > 0 ? m_forwardWeaponsToFire[0].GetWeaponVelocity() : 0f;

        var randomOffset = targetShip.transform.TransformDirection(m_randomOffset);
        // Passes the target's velocity relative to this ship, so the aim-ahead point accounts for
        // the ship's own motion.
        Vector3 targetPosition = JalreFen.AimingUtils.GetAimAheadTarget(this.transform.position, targetShip.GetPosition() + randomOffset, targetShip.GetVelocity() - m_ship.GetMovementBehaviour().GetMotionController().GetVelocity(), predictedWeaponVelocity);

        // A scale of 1 leaves the evasiveness offset unscaled when difficulty-based inaccuracy is
        // off.
        float enemyAccuracyScaling = 1;

        if (m_useEnemyInaccuracyScaling)
        {
            enemyAccuracyScaling = MissionManager.Instance.GetCurrentDifficultySetting().m_enemyAccuracy.GetKickResult();
        }

        if (m_evasivenessHelpers != null)
        {
            targetPosition += m_evasivenessHelpers.GetAttackRunOffset(targetShip, enemyAccuracyScaling);
        }

        var getTargetDirection = targetShip.GetPosition() - this.transform.position;

        // A dot above .95 means the target's centre lies within about 18 degrees of the ship's
        // forward axis. The range and angle use the true centre, not the offset aim point.
        if (getTargetDirection.magnitude < m_firingRange && Vector3.Dot(getTargetDirection.normalized, this.transform.forward) > .95f)
        {
            foreach (var turret in m_turretsToToggle)
            {
                turret.SetAttackEnabled(true);
            }
            m_ship.GetMovementBehaviour().DoFlyTowards(targetPosition, m_attackSpeedMultiplier);
            foreach (var weapon in m_forwardWeaponsToFire)
            {
                weapon.SetIsFiring(true);
            }

            // At 60 frames per second, the default 4-second cap is reached after about 240 firing
            // frames.
            m_firingTime += Time.deltaTime;
        }
        else
        {
            foreach (var weapon in m_forwardWeaponsToFire)
            {
                weapon.SetIsFiring(false);
            }
            foreach (var turret in m_turretsToToggle)
            {
                turret.SetAttackEnabled(false);
            }

            m_ship.GetMovementBehaviour().DoFlyTowards(targetPosition, 1f);
        }

        if (getTargetDirection.magnitude < m_maxRangeToReach)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        if (m_firingTime > m_maxFiringTime && m_maxFiringTime != 0f)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        if (m_cancelIfWingForming)
        {
            // Only the wing's lead member registers, and only once per run. It bails out when the
            // attacking-wing count is strictly above the difficulty's m_maxWingsDirect.
            if (m_countTowardsWingCount && m_fighterWingDetails.GetFighterWing().GetLeadMember() == m_fighterWingDetails && !m_isRegistered)
            {
                m_isRegistered = true;
                if (TargetManager.Instance.GetCurrentAttackingWings() > MissionManager.Instance.GetCurrentDifficultySetting().m_maxWingsDirect)
                {
                    return InstructionBaseRunResult.IsFinished;
                }
            }

            // Every wing member, lead or not, stops attacking as soon as its wing is in any state
            // other than BreakFormation.
            if(m_fighterWingDetails.GetFighterWing().GetFormationState() != FighterWing.WingFormationState.BreakFormation)
            {
                return InstructionBaseRunResult.IsFinished;
            }
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
