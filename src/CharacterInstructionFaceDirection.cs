/*
 * Turns a character to match the forward direction of a given transform, optionally blending its
 * position toward a target point at the same time. It finishes when the facing matches (and the
 * position is reached, if blending) or once m_blendTimeMax seconds have passed.
 */
using UnityEngine;

public class CharacterInstructionFaceDirection : CharacterInstructionBase
{
    private Transform m_direction;
    private bool m_blendPosition;
    private Vector3 m_blendTarget;
    private float m_blendTimer;
    private float m_blendSpeed;
    private float m_blendTimeMax;

    public CharacterInstructionFaceDirection(CharacterAvatar avatar, Transform direction, bool blendPos, Vector3 blendPosition, float blendSpeed, float blendTimeMax) : base(avatar)
    {
        m_blendTimeMax = blendTimeMax;
        m_blendSpeed = blendSpeed;
        m_blendTarget = blendPosition;
        m_blendPosition = blendPos;
        m_direction = direction;
    }

    public override bool CanCancel ()
    {
        return true;
    }

    public override void DoCancel ()
    {
        
    }

    public override void DoBegin ()
    {
        m_blendTimer = 0f;
    }

    public override void DoFinish ()
    {
        
    }

    public override InstructionBaseRunResult Run ()
    {
        // Rotation toward the node is applied every frame, including the frame on which the
        // timeout ends the instruction.
        GetAvatar().GetMovementController().RotateBasedOnNode(m_direction);

        // The timeout is checked before the timer advances, so the instruction runs for slightly
        // longer than m_blendTimeMax.
        if(m_blendTimer > m_blendTimeMax)
        {
            return InstructionBaseRunResult.IsFinished;
        }
        m_blendTimer += Time.deltaTime;
        var directionXZ = this.GetAvatar().transform.forward;
        directionXZ.y = 0;
        var targetDirectionXZ = m_direction.transform.forward;
        targetDirectionXZ.y = 0;

        bool directionsSimilar = false;
        // Horizontal facings count as matching when the dot product is above 0.995, which is
        // within about 5.7 degrees.
        if(Vector3.Dot( directionXZ.normalized,  targetDirectionXZ.normalized) > 0.995f)
        {
            directionsSimilar = true;
        }

        if(m_blendPosition)
        {
            // The fraction passed to BlendTo is deltaTime × speed, clamped to 0..1; for example,
            // speed 10 at 0.016 s gives 0.16 per frame. The instruction finishes only when the
            // agent is within 0.01 units of the target and facing matches.
            GetAvatar().GetMovementController().BlendTo(m_blendTarget, Mathf.Clamp01(Time.deltaTime * m_blendSpeed));
            if ((GetAvatar().GetMovementController().GetNavMeshAgentPosition() - m_blendTarget).magnitude < 0.01f
                && directionsSimilar)
            {
                return InstructionBaseRunResult.IsFinished;
            }
            else
            {
                return InstructionBaseRunResult.IsStillRunning;
            }
        }
        else
        {
            if (directionsSimilar)
            {
                return InstructionBaseRunResult.IsFinished;
            }
            else
            {
                return InstructionBaseRunResult.IsStillRunning;
            }
        }
    }
}
