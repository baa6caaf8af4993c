/*
 * Drives a friendly fighter through a loop against the best target from its ship's target finder:
 * attack, back off, approach, then attack again. DoBegin enters AttackingEnemy directly. Losing
 * the target, or the target going stealthed or fleeing, resets the state and ends the instruction.
 * DoCancel and DoFinish stop the forward weapons.
 */
using JalreFen;
using UnityEngine;
using Rewired;
using System;
using UnityEngine.SceneManagement;

public class NonPlayerShipInstructionFriendlyFighterAttackEnemies : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShip m_ship;

    [SerializeField]
    private ShipTurretWeapon[] m_forwardWeaponsToFire;

    [SerializeField]
    private float m_startAttackDistance;

    [SerializeField]
    private float m_stopAttackDistance;

    [SerializeField]
    private float m_timeToBackoffFor;

    [SerializeField]
    private float m_minDistanceBackedOff;

    /// <summary>
    /// The state persists between Run calls and is reset to AttackingEnemy by DoBegin and by the
    /// lost-target exit.
    /// </summary>
    private State m_currentState;

    /// <summary>
    /// Chosen in DoBegin and chosen again after each back-off, not every frame.
    /// </summary>
    private TargetIdentifier m_targetShip;

    /// <summary>
    /// Direction picked on leaving the attack band and flown for the whole back-off.
    /// </summary>
    private Vector3 m_backoffVector;

    private float m_backoffTime;

    public enum State
    {
        /// <summary>
        /// Values are explicit, so reordering the names does not change their numbers.
        /// </summary>
        ApproachingEnemy = 0, AttackingEnemy = 1, BackingOff = 2
    }

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        m_backoffTime = 0f;
        m_targetShip = m_ship.GetTargetFinder().GetBestTarget();
        m_currentState = State.AttackingEnemy;
    }

    public override void DoCancel()
    {
        foreach(var weapon in m_forwardWeaponsToFire)
        {
            weapon.SetIsFiring(false);
        }
    }

    public override void DoFinish()
    {
        foreach (var weapon in m_forwardWeaponsToFire)
        {
            weapon.SetIsFiring(false);
        }
    }

    public override InstructionBaseRunResult Run()
    {
        if (m_targetShip == null || m_targetShip.IsStealthed() || m_targetShip.IsFleeingMidDistance())
        {
            m_targetShip = m_ship.GetTargetFinder().GetBestTarget();
            m_backoffTime = 0f;
            m_currentState = State.AttackingEnemy;
            return InstructionBaseRunResult.IsFinished;
        }

        switch (m_currentState)
        {
            case State.ApproachingEnemy:

                var distanceFromShip = m_targetShip.GetPosition() - this.transform.position;

                // While closer than m_minDistanceBackedOff, the ship flies away from the target.
                // The ship only switches to attacking after it first gets beyond that distance and
                // then comes inside m_startAttackDistance.
                if (distanceFromShip.magnitude < m_minDistanceBackedOff)
                {
                    m_ship.GetMovementBehaviour().DoFlyAway(m_targetShip.GetPosition(), 1f);
                }
                else
                {
                    m_ship.GetMovementBehaviour().DoFlyTowards(m_targetShip.GetPosition(), 1f);

                    if (distanceFromShip.magnitude < m_startAttackDistance)
                    {
                        m_currentState = State.AttackingEnemy;
                    }
                }
                break;
            case State.AttackingEnemy:

                var predictedWeaponVelocity = m_forwardWeaponsToFire.Length > 0 ? m_forwardWeaponsToFire[0].GetWeaponVelocity() : 0f;

                // Aims ahead using the target's velocity relative to this ship and the first
                // weapon's projectile speed, or 0 with no weapons.
                Vector3 targetPosition = JalreFen.AimingUtils.GetAimAheadTarget(this.transform.position, m_targetShip.GetPosition(), m_targetShip.GetVelocity() - m_ship.GetMovementBehaviour().GetMotionController().GetVelocity(), predictedWeaponVelocity);

                m_ship.GetMovementBehaviour().DoFlyTowards(targetPosition, 0.5f);

                var targetDistance = m_targetShip.GetPosition() - this.transform.position;

                // Weapons fire only inside the band between the stop and start distances and
                // within about 18 degrees of forward (dot above .95). Weapons are only switched on
                // here and are switched off on entering BackingOff.
                if(targetDistance.magnitude < m_startAttackDistance && targetDistance.magnitude > m_stopAttackDistance)
                {
                    if (Vector3.Dot(targetDistance.normalized, this.transform.forward) > .95f)
                    {
                        foreach (var weapon in m_forwardWeaponsToFire)
                        {
                            weapon.SetIsFiring(true);
                        }
                    }
                }
                else
                {
                    // Picks random amounts within plus or minus 100 along the ship's up and right
                    // axes. The result is normalized to a unit sideways vector and added to the
                    // unit forward vector, giving a direction about 45 degrees off forward. If
                    // both random values are 0, the normalized offset is zero and the ship backs
                    // off straight ahead.
                    var randomJitter = 100f;

                    var randomOffset = UnityEngine.Random.Range(-randomJitter, randomJitter) * this.transform.up + UnityEngine.Random.Range(-randomJitter, randomJitter) * this.transform.right;

                    m_backoffVector = this.transform.forward + randomOffset.normalized;

                    m_currentState = State.BackingOff;
                }

                break;
            case State.BackingOff:

                foreach (var weapon in m_forwardWeaponsToFire)
                {
                    weapon.SetIsFiring(false);
                }

                m_ship.GetMovementBehaviour().DoFlyInDirection(m_backoffVector, 1f);

                m_backoffTime += Time.deltaTime;

                // Backs off for m_timeToBackoffFor seconds. Then it picks a target again and
                // approaches rather than attacking at once.
                if(m_backoffTime > m_timeToBackoffFor)
                {
                    m_targetShip = m_ship.GetTargetFinder().GetBestTarget();
                    m_backoffTime = 0f;
                    m_currentState = State.ApproachingEnemy;
                }

                break;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
