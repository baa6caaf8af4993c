/*
 * Flies a swarm member back to its rejoin transform on its swarm host, then hands it to the host
 * when it arrives. Run aims for a point 6 units along the rejoin transform's local z axis. It
 * turns the soft collider off within 30 units and finishes within 4 units, after which DoFinish
 * calls Rejoin. DoCancel turns the soft collider back on.
 */
using UnityEngine;

public class NonPlayerShipInstructionSwarmReturnToCarrier : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShip m_ship;
    [SerializeField]
    private SwarmMember m_swarmMember;
    [SerializeField]
    private FighterWingMember m_wingMember;
    [SerializeField]
    private NonDirectionalShipMotionController m_movementController;
    [SerializeField]
    private NonPlayerShipStandardAIPlaylist m_playlist;

    private int m_index;
    
    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        m_index = m_wingMember.GetIndex();
    }

    public override void DoCancel()
    {
        m_ship.GetSoftCollider().SetSoftColliderEnabled(true);
    }

    public override void DoFinish()
    {
        Transform transformShaieet = m_swarmMember.GetSwarmHost().GetReJoinTransformFor(m_swarmMember);
        m_swarmMember.Rejoin(transformShaieet);
    }

    public override InstructionBaseRunResult Run()
    {
        SwarmMember.SwarmFormationInfo info = m_swarmMember.GetSwarmInfo();
        if (m_swarmMember.GetSwarmHost() == null)
        {
            m_ship.GetComponent<NonDirectionalShipMotionController>().ForceCurrentSpeedAndDirectionFromLast();
            m_playlist.DoDestroy();
            return InstructionBaseRunResult.IsFinished;
        }
        SwarmHostController host = m_swarmMember.GetSwarmHost();
        // The velocity of the host's target identifier is used to match speed while aligning.
        TargetIdentifier playerShip = host.GetTargetIdentifier();
        Transform rejoin = host.GetReJoinTransformFor(m_swarmMember);
        Vector3 offsetVector = new Vector3(0f, 0f, 6f);

        Vector3 worldOffset = rejoin.transform.localToWorldMatrix.MultiplyPoint(offsetVector);
        m_ship.GetMovementBehaviour().DoAlign(worldOffset, playerShip.GetVelocity(), 3f, 0f, 90f,
            playerShip.GetVelocity().normalized, playerShip,true, 2f);
        
        Vector3 toPlayer = worldOffset - transform.position;
        if (toPlayer.magnitude < 30f)
        {
            m_ship.GetSoftCollider().SetSoftColliderEnabled(false);
        }
        // The 4 unit limit lies inside the 30 unit one, so the soft collider is already off when
        // DoFinish runs.
        if (toPlayer.magnitude < 4f)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
