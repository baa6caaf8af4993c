/*
 * Keeps a swarm fighter in its slot of a rotating swarm formation around the player ship. It fires
 * its turret weapon once it is near its slot, while facing a random point on the player. Each Run
 * places the ship using the swarm info and rotates the formation if this member leads the wing.
 * The instruction ends when the swarm host is gone or has been recalling for over half a second.
 */
using UnityEngine;

public class NonPlayerShipInstructionSwarmFormation : NonPlayerShipInstructionBase
{
    [SerializeField]
    private NonPlayerShip m_ship;
    [SerializeField]
    private SwarmMember m_swarmMember;
    [SerializeField]
    private FighterWingMember m_wingMember;
    [SerializeField]
    private NonDirectionalShipMotionController m_shipMotionController;
    [SerializeField]
    private ShipTurretWeapon m_weapon;
    [SerializeField]
    private NonPlayerShipStandardAIPlaylist m_playlist;

    private int m_index;
    private float m_fireDelay;
    private float m_t;
    private Vector3 m_offset;
    /// <summary>
    /// Speed multiplier passed to DoAlign. It rises from 1 at 2 per second and stops at 5, so it
    /// reaches full speed after two seconds.
    /// </summary>
    private float m_swarmSpeed = 1f;
    /// <summary>
    /// Seconds the host has been recalling. Any value above zero also blocks firing.
    /// </summary>
    private float m_coolOff;
    
    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        m_index = m_wingMember.GetIndex();
        m_swarmSpeed = 1f;
        if (m_wingMember.GetFighterWing().GetLeadMember() == m_wingMember)
        {
            m_swarmMember.ResetSwarm();
        }
        m_fireDelay = Random.Range(0f, 1f);
        m_t = 0f;
        m_coolOff = 0f;
    }

    public override void DoCancel()
    {
        m_weapon.SetIsFiring(false, null);   
    }

    public override void DoFinish()
    {
        m_weapon.SetIsFiring(false, null);
    }

    public override InstructionBaseRunResult Run()
    {
        TargetIdentifier player = JalreFen.Singleton<TargetManager>.Instance.GetPlayerShip();

        SwarmMember.SwarmFormationInfo info = m_swarmMember.GetSwarmInfo();

        // With no host, the ship keeps its last speed and direction and is destroyed through the
        // playlist.
        if (m_swarmMember.GetSwarmHost() == null)
        {
            m_ship.GetComponent<NonDirectionalShipMotionController>().ForceCurrentSpeedAndDirectionFromLast();
            m_playlist.DoDestroy();
            return InstructionBaseRunResult.IsFinished;
        }
        m_swarmSpeed += Time.deltaTime * 2f;
        if (m_swarmSpeed > 5f)
        {
            m_swarmSpeed = 5f;
        }
        Vector3 hostRelativePosition = m_swarmMember.GetOffsetFromSwarmInfo(info, m_index, 10f);
        // The slot offset is in the player's local space, so the formation moves and turns with
        // the player.
        Vector3 swarmPos = player.transform.localToWorldMatrix.MultiplyPoint(hostRelativePosition);
        m_ship.GetMovementBehaviour().DoAlign(swarmPos, player.GetVelocity(), 5f, 0f, 90f, player.transform.forward, player, true, m_swarmSpeed);
        Vector3 toOurPos = swarmPos - transform.position;
        if (toOurPos.magnitude < 30f)
        {
            m_fireDelay -= Time.deltaTime;
            // After the random 0 to 1 second delay, the weapon fires every frame. Setting the
            // delay to zero stops it from drifting further negative. Leaving the 30 unit radius
            // draws a new delay.
            if (m_fireDelay < 0f && m_coolOff == 0f)
            {
                m_weapon.SetIsFiring(true, null);
                m_fireDelay = 0f;
            }
            else
            {
                m_weapon.SetIsFiring(false, null);
            }
        }
        else
        {
            m_fireDelay = Random.Range(0f, 1f);
            m_weapon.SetIsFiring(false, null);
        }

        m_t -= Time.deltaTime;
        // Every 1 to 2 seconds, a new random point within the player is chosen as the facing
        // target.
        if (m_t < 0f)
        {
            m_t = Random.Range(1f, 2f);
            m_offset = player.GetRandomPositionWithin();
        }
        Vector3 playerRelativePosition = player.transform.localToWorldMatrix.MultiplyPoint(m_offset);
        m_shipMotionController.SetFacingDirectionForFrame(playerRelativePosition - transform.position);
        // Only the lead member rotates the shared swarm, so it turns once per frame rather than
        // once per member.
        if (m_wingMember.GetFighterWing().GetLeadMember() == m_wingMember)
        {
            m_swarmMember.RotateSwarm(5f * Time.deltaTime);
        }
        if (m_swarmMember.GetSwarmHost().IsRecalling())
        {
            m_coolOff += Time.deltaTime;
            if(m_coolOff > 0.5f)
                return InstructionBaseRunResult.IsFinished;
        }
        return InstructionBaseRunResult.IsStillRunning;
    }
}
