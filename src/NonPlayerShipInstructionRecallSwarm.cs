/*
 * Recalls a swarm. DoBegin sets the host's recalling flag, and DoCancel and DoFinish clear it.
 * DoFinish can also regenerate drones. Each frame, Run holds the ship at m_alignDistance from a
 * visible target on the side the ship is approaching from. It also lowers every unreleased
 * member's local height toward zero. The instruction finishes only when no member is released and
 * every member sits at height zero.
 */
using UnityEngine;
using Rewired;
using UnityEngine.SceneManagement;

public class NonPlayerShipInstructionRecallSwarm : NonPlayerShipInstructionBase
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
    private bool m_regenerateOnRecalled = false;

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        m_swarmHost.SetRecalling(true);
    }

    public override void DoCancel()
    {
        m_swarmHost.SetRecalling(false);
    }

    public override void DoFinish()
    {
        m_swarmHost.SetRecalling(false);

        if(m_regenerateOnRecalled)
        {
            m_swarmHost.RegenerateDrones();
        }
    }

    public override InstructionBaseRunResult Run()
    {
        var target = m_targetIdentifier.GetBestTarget();

        if (target != null && !target.IsStealthed())
        {
            var targetPosition = target.GetPosition();

            var getTargetDirection = target.GetPosition() - this.transform.position;

            // Point on the line from the target back toward this ship, m_alignDistance from the
            // target. For example, with the ship 1000 units away and m_alignDistance 300, the
            // point is 300 units from the target toward the ship.
            var getFinalDestination = target.GetPosition() - getTargetDirection.normalized * m_alignDistance;

            m_ship.GetMovementBehaviour().DoAlign(getFinalDestination, target.GetVelocity(), 15f, 0f, 125f, target.transform.forward, target, false, 1f);
        }

        // An empty member list leaves this true, so the recall finishes on its first Run.
        bool isFinished = true;

        foreach (var member in m_swarmHost.GetAllSwarmMembers())
        {
            var getMember = member.GetComponent<SwarmMember>();
            if (!getMember.IsReleased())
            {
                // Lowers height by 1 unit per second, so a member at local y 2 takes about 2
                // seconds to reach 0. Writing the new position also zeroes local x and z.
                float pos = getMember.transform.localPosition.y;
                pos -= Time.deltaTime;

                if (pos <= 0)
                {
                    pos = 0;
                }
                else
                {
                    isFinished = false;
                }

                getMember.transform.localPosition = new Vector3(0, pos, 0);
            }
            else
            {
                // Any member still released keeps the recall running.
                isFinished = false;
            }
        }

        if (isFinished)
        {
            return InstructionBaseRunResult.IsFinished;
        }

        return InstructionBaseRunResult.IsStillRunning;
    }
}
