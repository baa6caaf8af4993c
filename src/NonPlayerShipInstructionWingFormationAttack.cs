/*
 * Flies one member of a fighter wing on an attack run against its best target. It either keeps up
 * with the wing leader by flocking or flies its own approach, and it turns forward weapons and
 * turrets on or off by range and facing. DoBegin picks a random aim offset on the player and a
 * formation direction around the target. Each Run decides whether to flock, steers and fires. It
 * returns IsFinished when the target is lost or stealthed, comes within m_maxRangeToReach, the
 * wing breaks formation, or the firing time runs out. DoFinish breaks the wing's formation, which
 * ends this instruction on any other member running it, through the BreakFormation check.
 */
using System;
using UnityEngine;

public class NonPlayerShipInstructionWingFormationAttack : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShip m_ship;
    [SerializeField]
    private ShipTurretWeapon[] m_forwardWeaponsToFire;
    [SerializeField]
    private TargetFinderBase m_targetIdentifier;
    [SerializeField]
    private float m_maxRangeToReach = 250f;
    [SerializeField]
    private float m_maxDistFromWingLeader = 120f;
    [SerializeField]
    private float m_maxDistFromWingLeaderWhileJoining = 80f;
    [SerializeField]
    private float m_firingRange = 600f;
    [SerializeField]
    private float m_formDistance = 500f;
    [SerializeField]
    private EvasivenessHelpers m_evasivenessHelpers;
    
    [SerializeField]
    private float m_maxFiringTime = 4f;
    [SerializeField]
    private ShipStandaloneTurret[] m_turretsToToggle;
    [SerializeField]
    private float m_attackSpeedMultiplier = 0.5f;
    [SerializeField]
    private bool m_useEnemyInaccuracyScaling = true;

    [SerializeField]
    private FighterWingMember m_wingDetails;
    [SerializeField]
    private bool m_countTowardsWingCount = false;
    [SerializeField]
    private float m_verticalityOffset = 0.75f;
    
    
    private float m_time;
    private float m_firingTime;
    /// <summary>
    /// Random point within the player ship, chosen once in DoBegin. Later it is rotated by the
    /// target's transform and used as an aim offset.
    /// </summary>
    private Vector3 m_randomOffset;

    /// <summary>
    /// Switch for members other than the leader. It is true while catching up to the leader, clears
    /// within m_maxDistFromWingLeaderWhileJoining, and is set again beyond m_maxDistFromWingLeader.
    /// </summary>
    private bool m_isJoiningLeader;
    /// <summary>
    /// Unit direction from the target along which the ship forms up when it is farther than
    /// m_formDistance.
    /// </summary>
    private Vector3 m_formOffsetNormalised;
    /// <summary>
    /// Makes the attacking-wings limit check happen once per run of the instruction.
    /// </summary>
    private bool m_isRegistered;
    
    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        TargetIdentifier identifier = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
        m_time = 0f;
        m_firingTime = 0f;
        m_randomOffset = identifier.GetRandomPositionWithin();
        if (m_evasivenessHelpers != null)
        {
            m_evasivenessHelpers.StartAttackRun();
        }
        m_isJoiningLeader = true;
        m_wingDetails.SetStateIfLeader(FighterWing.WingFormationState.FormedAttacking);

        // The formation direction is the player-to-ship direction, tilted up by up to
        // m_verticalityOffset if the ship is above the player and down otherwise. Example: from
        // (1, 0, 0) with a random tilt of 0.5, y is not above zero, so it becomes (1, -0.5, 0),
        // normalised to about (0.894, -0.447, 0).
        Vector3 toUsFromPlayer = transform.position - identifier.transform.position;
        if (toUsFromPlayer.y > 0f)
        {
            m_formOffsetNormalised = (toUsFromPlayer.normalized + new Vector3(0, UnityEngine.Random.Range(0,m_verticalityOffset), 0)).normalized;
        }
        else
        {
            m_formOffsetNormalised = (toUsFromPlayer.normalized - new Vector3(0, UnityEngine.Random.Range(0,m_verticalityOffset), 0)).normalized;
        }
        m_isRegistered = false;
        
    }

    public override void DoCancel()
    {
        m_time = 0f;
        m_firingTime = 0f;
        foreach (ShipTurretWeapon weapon in m_forwardWeaponsToFire)
        {
            weapon.SetIsFiring(false, null);
        }

        foreach (ShipStandaloneTurret turret in m_turretsToToggle)
        {
            turret.SetAttackEnabled(false);
        }
        m_isRegistered = false;
    }
    
    /// <summary>
    /// Reports this ship's current speed.
    /// </summary>
    public override string GetDebugInfo()
    {
        return m_ship.GetTargetIdentifier().GetVelocity().magnitude.ToString();
    }

    public override void DoFinish()
    {
        m_time = 0f;
        m_firingTime = 0f;
        foreach (ShipTurretWeapon weapon in m_forwardWeaponsToFire)
        {
            weapon.SetIsFiring(false, null);
        }

        foreach (ShipStandaloneTurret turret in m_turretsToToggle)
        {
            turret.SetAttackEnabled(false);
        }

        // SetStateAny lets any member, not just the leader, break the wing's formation.
        m_wingDetails.SetStateAny(FighterWing.WingFormationState.BreakFormation);
        m_isRegistered = false;
    }

    public override InstructionBaseRunResult Run()
    {
        FighterWing ourWing = m_wingDetails.GetFighterWing();
        FighterWingMember leadMember = ourWing.GetLeadMember();
        bool useFlock = false;

        // The leader never flocks. Other members flock to the leader while joining until they are
        // within 80 units by default, then fly freely until they drift beyond 120. The gap between
        // the two limits stops them switching back and forth every frame.
        if (leadMember != m_wingDetails)
        {
            Vector3 toLeader = leadMember.transform.position - transform.position;
            if (m_isJoiningLeader)
            {
                if (toLeader.magnitude > m_maxDistFromWingLeaderWhileJoining)
                {
                    useFlock = true;
                }
                else
                {
                    m_isJoiningLeader = false;
                    //fully joined, stop using to leader
                }
            }
            else
            {
	            if (toLeader.magnitude > m_maxDistFromWingLeader)
	            {
		            useFlock = true;
		            m_isJoiningLeader = true;
	            }
            }
        }
        TargetIdentifier target;
        
            target = m_targetIdentifier.GetBestTarget();

        // A missing or stealthed target ends the run at once, before any steering this frame.
        if (target == null || target.IsStealthed())
        {
            return InstructionBaseRunResult.IsFinished;
        }

        if (!useFlock)
        {
            // Lead is worked out from the first forward weapon's projectile speed, or zero when
            // there are no forward weapons, against the target's velocity relative to this ship.
            float weaponSpeed = m_forwardWeaponsToFire.Length > 0 ? m_forwardWeaponsToFire[0].GetWeaponVelocity() : 0f;
            Vector3 localOffset = target.transform.TransformDirection(m_randomOffset);
            Vector3 point = JalreFen.AimingUtils.GetAimAheadTarget(transform.position, target.GetPosition()+localOffset, target.GetVelocity() - m_ship.GetMovementBehaviour().GetMotionController().GetVelocity(), weaponSpeed, false);
            float enemyAccuracy = 1f;
            if (m_useEnemyInaccuracyScaling)
            {
                // enemyAccuracy comes from the difficulty setting's kick result. Its only use is
                // the evasiveness offset below.
                enemyAccuracy = JalreFen.Singleton<MissionManager>.Instance.GetCurrentDifficultySetting().m_enemyAccuracy.GetKickResult();
            }

            if (m_evasivenessHelpers != null)
            {
                point += m_evasivenessHelpers.GetAttackRunOffset(target, enemyAccuracy);
            }

            Vector3 toEnemy = target.GetPosition() - transform.position;
            // Beyond m_formDistance, the ship flies to a point at 0.8 of that distance from the
            // target along m_formOffsetNormalised: 400 units with the default 500.
            if (toEnemy.magnitude > m_formDistance)
            {
                m_ship.GetMovementBehaviour().DoFlyTowards(target.transform.position + m_formOffsetNormalised*m_formDistance*0.8f);
            }
            else if (toEnemy.magnitude < m_firingRange && Vector3.Dot(transform.forward, toEnemy.normalized) > 0.95f)
            {
                // Firing needs the target inside m_firingRange and a facing within about 18
                // degrees (dot above 0.95). Firing time builds up only here and in the matching
                // flocking branch.
                foreach (ShipStandaloneTurret turret in m_turretsToToggle)
                {
                    turret.SetAttackEnabled(true);
                }
                m_ship.GetMovementBehaviour().DoFlyTowards(point, m_attackSpeedMultiplier);
                foreach (ShipTurretWeapon weapon in m_forwardWeaponsToFire)
                {
                    weapon.SetIsFiring(true, null);
                }

                m_firingTime += Time.deltaTime;
            }
            else
            {
                foreach (ShipTurretWeapon weapon in m_forwardWeaponsToFire)
                {
                    weapon.SetIsFiring(false, null);
                }

                foreach (ShipStandaloneTurret turret in m_turretsToToggle)
                {
                    turret.SetAttackEnabled(false);
                }
                // Out of range or off angle, the ship still steers to the aim point, with weapons
                // off.
                m_ship.GetMovementBehaviour().DoFlyTowards(point, m_attackSpeedMultiplier);
            }
            m_time += Time.deltaTime;
            // Getting within m_maxRangeToReach, 250 by default, ends the run only in this
            // non-flocking branch.
            if (toEnemy.magnitude < m_maxRangeToReach)
            {
                return InstructionBaseRunResult.IsFinished;
            }
        }
        else
        {
            Vector3 toEnemy = target.GetPosition() - transform.position;
            // Flocks on the leader's position, facing and velocity. With the defaults, the
            // distances passed are 20 and 80 units: a quarter of the join distance, then its full
            // value.
            m_ship.GetMovementBehaviour().DoFlock(leadMember.transform.position, leadMember.transform.forward, leadMember.GetVelocity(), m_maxDistFromWingLeaderWhileJoining*0.25f, m_maxDistFromWingLeaderWhileJoining); 
            // While flocking, the facing test is looser: dot above 0.9, about 26 degrees.
            if (toEnemy.magnitude < m_firingRange && Vector3.Dot(transform.forward, toEnemy.normalized) > 0.9f)
            {
                foreach (ShipStandaloneTurret turret in m_turretsToToggle)
                {
                    turret.SetAttackEnabled(true);
                }
                foreach (ShipTurretWeapon weapon in m_forwardWeaponsToFire)
                {
                    weapon.SetIsFiring(true, null);
                }
                m_firingTime += Time.deltaTime;
            }
            else
            {
                foreach (ShipTurretWeapon weapon in m_forwardWeaponsToFire)
                {
                    weapon.SetIsFiring(false, null);
                }
                foreach (ShipStandaloneTurret turret in m_turretsToToggle)
                {
                    turret.SetAttackEnabled(false);
                }
            }
            // Only wings marked to count are checked, and only once per run. If the number of
            // attacking wings already exceeds the difficulty's m_maxWingsDirect, this member ends
            // the instruction.
            if (!m_isRegistered && m_countTowardsWingCount)
            {
                m_isRegistered = true;
                if (JalreFen.Singleton<TargetManager>.Instance.GetCurrentAttackingWings() >
                    JalreFen.Singleton<MissionManager>.Instance
                        .GetCurrentDifficultySetting().m_maxWingsDirect)
                {
                    //too many wings, break off
                    return InstructionBaseRunResult.IsFinished;
                }
            }
        }

        if (ourWing.GetFormationState() == FighterWing.WingFormationState.BreakFormation)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        // An m_maxFiringTime of zero turns the cap off. Otherwise the run ends once the built-up
        // firing time passes it, 4 seconds by default.
        if (m_firingTime > m_maxFiringTime && m_maxFiringTime != 0f)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
