/*
 * Builds up a swarm release over m_time seconds while a target is visible, then releases every
 * member in DoFinish. Run holds the ship at m_alignDistance from the target along a side that
 * slowly rotates about a random axis. It also pushes each member back along local minus z with a
 * phase-shifted sine that settles at the full amplitude. m_t counts up while the target is visible
 * and down, not below 0, while it is missing or stealthed, so losing the target rewinds the
 * build-up.
 */
using UnityEngine;
using JalreFen;
using Rewired;
using System;
using UnityEngine.SceneManagement;

public class NonPlayerShipInstructionReleaseSwarm : NonPlayerShipInstructionBase
{
    [SerializeField]
    private SwarmHostController m_swarmHost;

    [SerializeField]
    private float m_alignDistance;

    [SerializeField]
    private TargetFinderBase m_targetIdentifier;

    [SerializeField]
    private NonPlayerShip m_ship;

    [SerializeField]
    private float m_time = 8f;
    [SerializeField]
    private float m_timeOscillateMax = 4f;
    [SerializeField]
    private float m_oscillateRate = 2f;
    [SerializeField]
    private float m_amplitude = 3.5f;

    /// <summary>
    /// Phase offset, random axis and captured target direction are set once per run in DoBegin and
    /// on the first visible frame.
    /// </summary>
    private float m_t;
    private float m_sinOffset;
    private Vector3 m_rotateAxis;

    private Vector3 m_alignmentDelta;

    private bool m_hasAlignmentDelta;
    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        m_sinOffset = UnityEngine.Random.Range(0f, 8f);
        m_rotateAxis = UnityEngine.Random.onUnitSphere;
        m_t = 0f;
        m_hasAlignmentDelta = false;
    }

    public override void DoCancel()
    {
        
    }

    public override void DoFinish()
    {
        foreach (var member in m_swarmHost.GetAllSwarmMembers())
        {
            var getMember = member.GetComponent<SwarmMember>();
            // Each member is released with this ship's own target-identifier velocity.
            getMember.SetReleased(m_ship.GetTargetIdentifier().GetVelocity());
        }
    }

    public override InstructionBaseRunResult Run()
    {
        var target = m_targetIdentifier.GetBestTarget();

        if(target == null || target.IsStealthed())
        {
            m_t -= Time.deltaTime;
            if (m_t < 0)
            {
                m_t = 0;
            }
        }
        else
        {
            m_t += Time.deltaTime;

            var targetPosition = target.GetPosition();

            var getTargetDirection = target.GetPosition() - this.transform.position;

            if(!m_hasAlignmentDelta)
            {
                // Captures the target direction on the first visible frame only. Later frames
                // rotate this stored vector rather than re-reading the target direction.
                m_alignmentDelta = getTargetDirection;
                m_hasAlignmentDelta = true;
            }

            // Rotates the alignment side at 5 degrees per second, so about 40 degrees over the
            // default 8-second run.
            m_alignmentDelta = Quaternion.AngleAxis(5f * Time.deltaTime, m_rotateAxis) * m_alignmentDelta;

            var getFinalDestination = target.GetPosition() - m_alignmentDelta.normalized * m_alignDistance;

            m_ship.GetMovementBehaviour().DoAlign(getFinalDestination, target.GetVelocity(), 15f, 0f, 35f, target.transform.forward, target, false, .5f);
        }

        // sinMod ramps from 0 to 1 over the first m_timeOscillateMax seconds. function ramps from
        // 0 to 1 between m_timeOscillateMax and m_time. With the defaults at m_t 6, sinMod is 1
        // and function is (6-4)/(8-4), or 0.5.
        float sinMod = Mathf.Clamp01(m_t / m_timeOscillateMax);
        float function = Mathf.Clamp01((m_t - m_timeOscillateMax) / (m_time - m_timeOscillateMax));

        int i = 0;
        foreach(var member in m_swarmHost.GetAllSwarmMembers())
        {
            var getMember = member.GetComponent<SwarmMember>();

            // Adding the member index shifts each member by one radian, so the members oscillate
            // out of step.
            float sinE = m_sinOffset + i + m_t * m_oscillateRate;

            // The sine term sits between 0 and 1 and is scaled by sinMod, then blended toward 1 by
            // function and multiplied by m_amplitude. For example, with a sine term of 0.5 at m_t
            // 6: lerp(0.5, 1, 0.5) is 0.75, and times 3.5 gives an offset of 2.625.
            float final = Mathf.Lerp((.5f + Mathf.Sin(sinE) * .5f) * sinMod, 1f, function) * m_amplitude;

            getMember.GetMovementController().SetParentedModeOffset(new Vector3(0, 0, -final));
            i++;
        }

        // Finishes once m_t passes m_time. A target lost for long stretches delays this, because
        // m_t also counts down.
        if (m_t > m_time)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
