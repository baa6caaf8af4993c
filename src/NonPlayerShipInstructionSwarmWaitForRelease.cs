/*
 * Holds a swarm member in place, issuing no movement, until its swarm member reports it has been
 * released, then finishes. If the swarm host no longer exists, the ship keeps its last speed and
 * direction and is destroyed through its playlist instead. Begin, cancel and finish need no setup
 * or cleanup.
 */
using UnityEngine;

public class NonPlayerShipInstructionSwarmWaitForRelease : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShip m_ship;
    [SerializeField]
    private SwarmMember m_swarmMember;
    [SerializeField]
    private FighterWingMember m_wingMember;
    [SerializeField]
    private NonPlayerShipStandardAIPlaylist m_playlist;

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        
    }

    public override void DoCancel()
    {
        
    }

    public override void DoFinish()
    {
        
    }

    public override InstructionBaseRunResult Run()
    {
        TargetIdentifier player = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();
        SwarmMember.SwarmFormationInfo info = m_swarmMember.GetSwarmInfo();
        if (m_swarmMember.GetSwarmHost() == null)
        {
            m_ship.GetComponent<NonDirectionalShipMotionController>().ForceCurrentSpeedAndDirectionFromLast();
            m_playlist.DoDestroy();
            return InstructionBaseRunResult.IsFinished;
        }
        if (m_swarmMember.IsReleased())
        {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
