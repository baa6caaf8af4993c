/*
 * Circles the ship around its best target for a fixed time. Each frame the stored offset to the
 * target is turned a little about an axis picked at random in DoBegin, and the ship aligns to a
 * point at a set distance from the target along that offset. It finishes once the timer runs out
 * or the target is missing or stealthed.
 */
using UnityEngine;

/// <summary>
/// Done by the swarm
/// </summary>
public class NonPlayerShipInstructionControlSwarm : NonPlayerShipInstructionBase
{
    // Fields
    [SerializeField]
    private NonPlayerShip m_ship;
    
    [SerializeField]
    private TargetFinderBase m_targetIdentifier;


    [SerializeField]
    private float m_swarmDuration = 40.0f;

    [SerializeField]
    private float m_alignDistance = 250.0f;

    //Private
    private float m_timer;
    private Vector3 m_rotateAxis;
    private Vector3 m_alignmentDelta;
    private bool m_hasAlignmentDelta;

    public override bool CanCancel()
    {
        return true;
    }

    public override void DoBegin()
    {
        m_timer = m_swarmDuration;
        m_rotateAxis = Random.onUnitSphere;
        m_hasAlignmentDelta = false;
    }

    public override void DoCancel()
    {
        
    }

    public override void DoFinish()
    {
        
    }


    public override InstructionBaseRunResult Run()
    {
        m_timer -= Time.deltaTime;

        TargetIdentifier targetShip = m_targetIdentifier.GetBestTarget();

        if (targetShip != null && !targetShip.IsStealthed())
        {
            Vector3 targetShipPos = targetShip.GetPosition();
            Vector3 randomTargetOffsetDelta = targetShip.GetPosition() - base.transform.position;

            // The first frame with a visible target seeds the offset with the current
            // ship-to-target vector, so the circling starts from the ship's own side.
            if(!m_hasAlignmentDelta)
            {
                m_alignmentDelta = randomTargetOffsetDelta;
                m_hasAlignmentDelta = true;
            }

            // Turns 5 degrees per second, so a full circle would take 72 seconds, longer than the
            // 40-second default duration.
            m_alignmentDelta = Quaternion.AngleAxis(5 * Time.deltaTime, m_rotateAxis) * m_alignmentDelta;

            // Stepping back from the target against the offset keeps the aim point m_alignDistance
            // away, 250 units by default, on the ship's side.
            Vector3 randomTargetOffset = targetShip.GetPosition() - (m_alignmentDelta.normalized * m_alignDistance);

            m_ship.GetMovementBehaviour().DoAlign(randomTargetOffset, targetShip.GetVelocity(), 15.0f, 0.0f, 35.0f,
                                                    targetShip.transform.forward, targetShip, false, 0.5f);
        }

        if (m_timer < 0 || targetShip == null || targetShip.IsStealthed())
        {
            return InstructionBaseRunResult.IsFinished;
        }
        else
        {
            return InstructionBaseRunResult.IsStillRunning;
        }
    }
}
